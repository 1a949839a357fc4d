/*
 * Lets a scene object announce a finished quest step: CompletedStep raises OnCompletedStep with
 * this object, Clear drops every subscriber at once, and Setup activates the object only when
 * enableOnStart is set.
 */
using System;
using GallaTix.GarsaTo.Gameplay;
using MoreMountains.Tools;
using UnityEngine;

namespace GallaTix.GarsaTo.Handlers
{
    public class QuestItem : MonoBehaviour
    {
        [SerializeField] private bool enableOnStart;

        /// <summary>
        /// Cuando debe de ir al siguiente quest
        /// </summary>
        public event Action<QuestItem> OnCompletedStep;


        void Start()
        {
        }

        public void CompletedStep()
        {
            OnCompletedStep?.Invoke(this);
        }

        public void Clear()
        {
            OnCompletedStep = null;
        }
        
        public void Setup()
        {
            if (enableOnStart)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
