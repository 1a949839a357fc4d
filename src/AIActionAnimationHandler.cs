/*
 * An AI action that, when its brain enters a state, sets a character animator parameter configured
 * for that state. On first entry it builds a map from the brain's states to the serialized
 * AnimationStateData entries whose stateName matches a state's StateName. Each matched entry
 * registers its parameter with the character's CharacterAnimationHandler ability. PlayAnimation
 * then looks up the current state and pushes a value through that handler, and OnEnterState passes
 * true.
 */
using System;
using System.Collections.Generic;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class AIActionAnimationHandler :  AIAction
{
   [SerializeField] protected List<AnimationStateData> animationData;
   
   protected Character _character;
   protected CharacterAnimationHandler _characterAnimationHandler;
   protected AIState[] _brainStates;
   protected Dictionary<AIState, AnimationStateData> _statesMap;

   public override void OnEnterState()
   {
      base.OnEnterState();
      CreateDictionary();
      PlayAnimation(_brain.CurrentState, true);
   }

   public override void PerformAction()
   {
      
   }

   protected virtual void CreateDictionary()
   {
      // The map is built once per component, and every later OnEnterState reuses it.
      if (_statesMap == null)
      {
         _statesMap = new Dictionary<AIState, AnimationStateData>();
         _brainStates = new AIState[_brain.States.Count];

         for (int i = 0; i < _brain.States.Count; i++)
         {
            _brainStates[i] = _brain.States[i];
         }

         foreach (AnimationStateData stateData in animationData)
         {
            // Matching is by name, and an entry whose name fits no state is skipped. If two states
            // share a name, Array.Find returns only the first.
            AIState aIState = Array.Find(_brainStates, (obj) => obj.StateName == stateData.stateName);
            if (aIState != null)
            {
               stateData.SetState(aIState);
               RegisterAnimationParameter(stateData);
               // Two entries that name the same state make Add throw, because a Dictionary rejects
               // a duplicate key.
               _statesMap.Add(aIState, stateData);
            }
         }
      // _characterAnimationHandler is set only when at least one state matched.
      _characterAnimationHandler?.RestartAnimatorParameter();

      }
   }

   protected virtual void RegisterAnimationParameter(AnimationStateData data)
   {
      // The character and its animation handler are fetched on the first registration, so they
      // stay null when no entry matched.
      if (_character == null)
      {
         _character = GetComponent<Character>();
         _characterAnimationHandler = _character.FindAbility<CharacterAnimationHandler>();
      }
      // The returned value is stored back on the entry, and PlayAnimation later passes it to
      // UpdateAnimationParameterFromState.
      data.animatorParameterInt = _characterAnimationHandler.RegisterAnimationParameterFromState(data.animatorParameterName, data.animationType, data.animatorParameterInt);
   }

   protected virtual void PlayAnimation<T>(AIState currentState, T value)
   {
      // States with no configured entry are ignored, so entering them changes no animator
      // parameter.
      if (_statesMap.ContainsKey(currentState))
      {
         AnimationStateData data = _statesMap[currentState];
         _characterAnimationHandler.UpdateAnimationParameterFromState(data.animatorParameterInt, data.animationType, value);
      }
   }
}
