/*
 * A character ability that lets other code register animator parameters by name and then set them
 * by hash, with the value's conversion chosen by the parameter type. Before each update it wipes
 * the animator: every layer weight goes to zero, and every parameter returns to false, zero or an
 * unset trigger. As a result, only the parameter just written keeps a value. Both the update and
 * the reset do nothing when the ability has no animator.
 */
using System;
using MoreMountains.Feedbacks;
using UnityEngine;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;

/// <summary>
/// CharacterAnimtion is adding /removing parameters
/// </summary>
public class CharacterAnimationHandler : CharacterAbility
{
    /// <summary>
    /// The incoming int serves only as the out target, and the hash produced by registration is
    /// returned, so callers must store the return value.
    /// </summary>
    public virtual int RegisterAnimationParameterFromState(string animatorParameterName, AnimatorControllerParameterType animationType, int animatorParameterInt)
    {
        RegisterAnimatorParameter(animatorParameterName, animationType, out animatorParameterInt);
        return animatorParameterInt;
    }

    /// <summary>
    /// The value passes through Convert, so an int 1 for a Bool parameter becomes true and a value
    /// that cannot convert throws; for Trigger the value is not read.
    /// </summary>
    public virtual void UpdateAnimationParameterFromState<T>(int animationParameterHash, AnimatorControllerParameterType animationType, T value)
    {
        if (_animator == null)
        {
            return;
        }
        
        // Resetting first means each call zeroes every other parameter and every layer weight.
        RestartAnimatorParameter();
        switch (animationType)
        {
            case AnimatorControllerParameterType.Bool:
                _animator.UpdateAnimatorBool(animationParameterHash ,Convert.ToBoolean(value), _character._animatorParameters, _character.RunAnimatorSanityChecks);
                break;
            case AnimatorControllerParameterType.Float:
                _animator.UpdateAnimatorFloat(animationParameterHash, Convert.ToSingle(value), _character._animatorParameters, _character.RunAnimatorSanityChecks);
                break;
            case AnimatorControllerParameterType.Int:
                _animator.UpdateAnimatorInteger(animationParameterHash, Convert.ToInt32(value), _character._animatorParameters, _character.RunAnimatorSanityChecks);
                break;
            case AnimatorControllerParameterType.Trigger:
                _animator.SetAnimatorTrigger(animationParameterHash, _character._animatorParameters, _character.RunAnimatorSanityChecks);
                break;
        }
    }
    
    public virtual void RestartAnimatorParameter()
    {
        if (_animator == null)
        {
            return;
        }
        
        // Every layer, index 0 included, is set to weight zero.
        int layers = _animator.layerCount;

        for (int i = 0; i < layers; i++)
        {
            _animator.SetLayerWeight(i, 0);
        }
        
        // Parameters are reset by name, covering all four parameter types.
        foreach (var animatorParameter in _animator.parameters)
        {
            switch (animatorParameter.type)
            {
                case AnimatorControllerParameterType.Trigger:
                    _animator.ResetTrigger(animatorParameter.name);
                    break;
                case AnimatorControllerParameterType.Bool:
                    _animator.SetBool(animatorParameter.name, false);
                    break;
                case AnimatorControllerParameterType.Float:
                    _animator.SetFloat(animatorParameter.name, 0);
                    break;
                case AnimatorControllerParameterType.Int:
                    _animator.SetInteger(animatorParameter.name, 0);
                    break;
            }
        }
    }
    
}
