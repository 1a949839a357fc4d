/*
 * Declares small contracts: an AI decision trigger, generic save and load, minimap interior
 * toggling, a reaction to the time-of-day switch, and tutorial steps with completion and closed
 * flags.
 */
using System;
using UnityEngine;

public interface IAIDecisionMaker
{
    Action ActivateDecision { set; get; }
    void ActivateDecisionMethod();
}

public interface IElementSaver
{
    void Save<T>(T data);
    void Load<T>(T data);
    
}

public interface IMinimapInsides
{
    void SetActiveInside(bool isActive);
}

public interface ITimeOfDayEventElement
{
    void TimeofDaySwitch(TimeOfDay timeofDay);
}

public interface ITutorialStep
{
     
    void Execute();

    bool IsComplete { set; get; }
    bool IsClosed {set;get;}
}
