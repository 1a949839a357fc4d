/*
 * Serializable pairing of an AI state name with an animator parameter name, type and integer
 * value; the AIState itself is assigned at runtime through SetState and is not serialized.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class AnimationStateData
{
    public string stateName;
    public string animatorParameterName;
    public AnimatorControllerParameterType animationType;
    public int animatorParameterInt;

    private MoreMountains.Tools.AIState _state;
    public MoreMountains.Tools.AIState State { get => _state; }

    public void SetState(MoreMountains.Tools.AIState state)
    {
        _state = state;
    }
}
