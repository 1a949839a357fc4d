/*
 * Pauses and resumes enemy AI while something takes the player out of combat. Awake collects the
 * AIBrain components under enemiesParent once. Dialogue System conversation start and end, and
 * matching pairs of MMGameEvent names, all call the same two methods. Pausing deactivates each
 * living enemy's GameObject. Resuming reactivates it and resets its brain, so the enemy carries on
 * from a fresh brain state.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace GallaTix.GarsaTo.Handlers
{
    public class EnemiesManager : MonoBehaviour, MMEventListener<MMGameEvent>
    {
        [SerializeField]
        private MissionsManager missionsManager;
        [SerializeField]
        private Transform enemiesParent;
        private AIBrain[] enemies;
        private void Awake()
        {
            // The array is filled once here, so enemies added under the parent later are never
            // paused or resumed.
            enemies = enemiesParent.GetComponentsInChildren<AIBrain>();
        }
        private void OnEnable()
        {
            // The handlers are hooked only if a DialogueManager instance exists at enable time;
            // otherwise only the MMGameEvent path pauses enemies.
            if (DialogueManager.instance != null)
            {
                DialogueManager.instance.conversationStarted += OnConversationStarted;
                DialogueManager.instance.conversationEnded += OnConversationEnded;
            }
            this.MMEventStartListening();
        }
        public void OnConversationEnded(Transform t)
        {
            foreach (AIBrain brain in enemies)
            {
                // Dead characters are left alone, so resuming never revives them; a brain without
                // a Character component is skipped as well.
                if (brain.TryGetComponent(out Character character) && character.ConditionState.CurrentState != CharacterStates.CharacterConditions.Dead)
                {
                    brain.gameObject.SetActive(true);
                    brain.ResetBrain();
                }
            }
        }

        public void OnConversationStarted(Transform t)
        {
            foreach (AIBrain brain in enemies)
            {
                if (brain.TryGetComponent(out Character character) && character.ConditionState.CurrentState != CharacterStates.CharacterConditions.Dead)
                    brain.gameObject.SetActive(false);
            }
        }
        private void OnDisable()
        {
            if (DialogueManager.instance != null)
            {
                DialogueManager.instance.conversationStarted -= OnConversationStarted;
                DialogueManager.instance.conversationEnded -= OnConversationEnded;
            }
            this.MMEventStopListening();
        }

        public void OnMMEvent(MMGameEvent eventType)
        {
            switch (eventType.EventName)
            {
                case "MinimapOpened":
                case "TeleportEntered":
                case "PuzzleStarted":
                    // Passing null works because neither conversation handler reads its Transform.
                    OnConversationStarted(null);
                    break;
                case "MinimapClosed":
                case "TeleportExited":
                case "PuzzleEnded":
                    OnConversationEnded(null);
                    break;
            }
        }
    }
}
