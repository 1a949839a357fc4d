/*
 * Path follower that raises ActivateDecision whenever it finishes a pass over its points, so an AI
 * decision such as the loop counter can react to completed patrols. Initialization copies points
 * from a reference path when that path has any, optionally rebases the object onto the first
 * point, sets the direction and primes the enumerator. GetPathEnumerator yields point positions in
 * order and raises the event at the end of the list in Loop, BackAndForth and OnlyOnce cycles.
 */
using MoreMountains.Tools;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Clase extendida que implementa la interface IAIDecisionMaker para hacer uso de la simulación de 
/// actions y decisions
/// </summary>
public class MMPathMovementExtended : MMPath, IAIDecisionMaker
{
    /// <summary>
    /// Sirve para activar una decision a traves de un evento
    /// </summary>
    public Action ActivateDecision { get; set; }

    /// <summary>
    /// Activa/desactiva la opción de partir siempre desde la misma posición
    /// </summary>
    [Header("InitialPosition")]
    [Tooltip("Select if agent goes to path position or stays in his initial position")]
    public bool initialPositionSet;

    /// <summary>
    /// On init, we start our movement
    /// </summary>
    public override void Initialization()
    {
        _active = true;
        _endReached = false;
        CanMove = true;

        if (ReferenceMMPath != null)
        {
            if (ReferenceMMPath.PathElements != null && ReferenceMMPath.PathElements.Count > 0)
            {
                if (AbsoluteReferencePath)
                {
                    transform.position = ReferenceMMPath.transform.position;
                }
                PathElements = ReferenceMMPath.PathElements;
            }
        }

        // With no points, initialization stops before the direction, enumerator and starting
        // position are set.
        if (PathElements == null || PathElements.Count < 1)
        {
            return;
        }

        if (PathElements[0].PathElementPosition != Vector3.zero)
        {
            Vector3 firstPointPosition = PathElements[0].PathElementPosition;

            // The object moves by the first point's offset, and each point is rebased so the first
            // lies at zero; for example, points (2,0,0) and (5,0,0) become (0,0,0) and (3,0,0),
            // and the object shifts by (2,0,0).
            if (initialPositionSet)
            {
                transform.position += firstPointPosition;
                foreach (MMPathMovementElement element in PathElements)
                {
                    element.PathElementPosition -= firstPointPosition;
                }
            }
        }

        // we initialize our current direction
        if (LoopInitialMovementDirection == MovementDirection.Ascending)
        {
            _direction = 1;
        }
        else
        {
            _direction = -1;
        }

        _initialPosition = transform.position;
        _currentPoint = GetPathEnumerator();
        _previousPoint = _currentPoint.Current;
        // An iterator's Current before its first MoveNext is the default value, so _previousPoint
        // gets Vector3.zero; MoveNext then makes Current the first point.
        _currentPoint.MoveNext();

        if (!_originalTransformPositionStatus)
        {
            _originalTransformPositionStatus = true;
            _originalTransformPosition = transform.position;
        }
        // The original position is recorded only on the first Initialization, so later calls place
        // the object relative to that position plus the first point.
        if (initialPositionSet)
        {
            transform.position = _originalTransformPosition + _currentPoint.Current;
        }
    }

    /// <summary>
    /// Initializes and returns the path enumerator.
    /// </summary>
    /// <returns>The path enumerator.</returns>
    public override IEnumerator<Vector3> GetPathEnumerator()
    {
        if (PathElements == null || PathElements.Count < 1)
        {
            yield break;
        }

        int index = 0;
        _currentIndex = index;

        while (true)
        {
            _currentIndex = index;

            yield return PathElements[index].PathElementPosition;

            // With a single point, the same position is yielded forever and the event is never
            // raised.
            if (PathElements.Count > 1)
            {
                if (CycleOption == CycleOptions.Loop)
                {
                    index += _direction;

                    if (index < 0)
                    {
                        index = PathElements.Count - 1;
                    }
                    else if (index > PathElements.Count - 1)
                    {
                        index = 0;
                        // Loop fires only when ascending wraps past the last point back to 0; with
                        // 3 points, the indexes go 0, 1, 2 and the event fires on stepping past 2.
                        ActivateDecisionMethod();
                    }
                }

                if (CycleOption == CycleOptions.BackAndForth)
                {
                    if (index <= 0)
                    {
                        _direction = 1;
                    }
                    else if (index >= PathElements.Count - 1)
                    {
                        _direction = -1;
                        // Raised each time the last point has just been yielded, so once per round
                        // trip.
                        ActivateDecisionMethod();
                    }
                    index += _direction;
                }

                if (CycleOption == CycleOptions.OnlyOnce)
                {
                    if (index <= 0)
                    {
                        _direction = 1;
                    }
                    else if (index >= PathElements.Count - 1)
                    {
                        // Direction 0 keeps the last point repeating, so the event fires again on
                        // every later step.
                        _direction = 0;
                        _endReached = true;
                        ActivateDecisionMethod();
                    }
                    index += _direction;
                }
            }
        }
    }

    /// <summary>
    /// Exceuta la decision
    /// </summary>
    public void ActivateDecisionMethod()
    {
        ActivateDecision?.Invoke();
    }
}
