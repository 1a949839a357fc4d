// Stand-in for TopDownEngine's interaction zones: ButtonActivated (Interact inside the zone), ButtonPrompt, Teleporter/Room, FinishLevel/GoToLevelEntryPoint, DialogueZone, KeyOperatedZone, PickableItem.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;

namespace MoreMountains.TopDownEngine
{
    /// <summary>A trigger zone: while a player character is inside, its Interact button (or AutoActivation on entry) activates it — OnActivation runs.
    /// `show` prints its prompt while shown.</summary>
    public class ButtonActivated : MonoBehaviour, IShown
    {
        public bool Activable = true;
        public bool AutoActivation = false;
        public bool RequiresPlayerType = true;
        public LayerMask TargetLayerMask = ~0;
        public bool UnlimitedActivations = true;
        public int MaxNumberOfActivations = 0;
        public bool UseVisualPrompt = true;
        public bool AlwaysShowPrompt = false;
        public string ButtonPromptText = "Interact";
        public UnityEvent OnActivation = new UnityEvent();
        /// <summary>Runs when the last player collider leaves the zone.</summary>
        public UnityEvent OnExit = new UnityEvent();

        protected GameObject _collidingObject;
        protected int _numberOfActivationsLeft;
        protected bool _promptShown;
        protected int _handledFrame = -1;
        readonly List<Collider2D> _inside = new List<Collider2D>();
        GameObject _ignoreUntilExit;

        protected virtual void Awake()
        {
            _numberOfActivationsLeft = MaxNumberOfActivations;
            if (AlwaysShowPrompt) ShowPrompt();
        }

        // after every Update: an activation already made this frame by other code is not repeated
        protected virtual void LateUpdate()
        {
            if (_collidingObject == null || AutoActivation || _handledFrame == Time.frameCount) return;
            var character = _collidingObject.GetComponentInParent<Character>();
            var input = character != null && character.LinkedInputManager != null ? character.LinkedInputManager : InputManager.Instance;
            if (input.InteractButton.State.CurrentState == MMInput.ButtonStates.ButtonDown) TriggerButtonAction();
        }

        public virtual void TriggerButtonAction()
        {
            if (!CheckNumberOfUses()) { PromptError(); return; }
            ActivateZone();
        }

        protected virtual void ActivateZone()
        {
            if (!Activable) return;
            _handledFrame = Time.frameCount;
            if (!UnlimitedActivations) _numberOfActivationsLeft--;
            OnActivation?.Invoke();
        }

        public virtual bool CheckNumberOfUses() => Activable && (UnlimitedActivations || _numberOfActivationsLeft > 0);

        public virtual void PromptError()
        {
            _handledFrame = Time.frameCount;
            // Only prints a console line here. TopDownEngine's ButtonActivated instead plays its
            // refusal feedback and triggers the error animation on its button prompt.
            Console.WriteLine($"[prompt] {name}: can't be used");
        }

        /// <summary>
        /// Here showing or hiding the prompt only sets the flag that ShownText reads.
        /// TopDownEngine's version instantiates and positions a ButtonPrompt object instead.
        /// </summary>
        public virtual void ShowPrompt() => _promptShown = true;
        public virtual void HidePrompt() => _promptShown = false;

        string IShown.Show() => ShownText();
        protected virtual string ShownText() => _promptShown && UseVisualPrompt ? $"{name}: [prompt] {ButtonPromptText}" : null;

        /// <summary>The zone ignores this object until it leaves (a teleported arrival).</summary>
        internal void IgnoreUntilExit(GameObject go) { _ignoreUntilExit = go; _inside.Clear(); _collidingObject = null; }

        protected virtual bool CheckConditions(GameObject collider)
        {
            if (!isActiveAndEnabled || (TargetLayerMask & (1 << collider.layer)) == 0) return false;
            if (_ignoreUntilExit != null && collider.transform.IsChildOf(_ignoreUntilExit.transform)) return false;
            var character = collider.GetComponentInParent<Character>();
            return !RequiresPlayerType || (character != null && character.CharacterType == Character.CharacterTypes.Player);
        }

        protected virtual void OnTriggerEnter2D(Collider2D collider)
        {
            if (!CheckConditions(collider.gameObject)) return;
            _inside.Add(collider);
            if (_collidingObject != null) return;
            _collidingObject = collider.gameObject;
            if (Activable) ShowPrompt();
            if (AutoActivation) TriggerButtonAction();
        }

        protected virtual void OnTriggerExit2D(Collider2D collider)
        {
            if (_ignoreUntilExit != null && collider.transform.IsChildOf(_ignoreUntilExit.transform)) { _ignoreUntilExit = null; return; }
            _inside.Remove(collider);
            _inside.RemoveAll(c => c == null || !c.enabled);
            if (_inside.Count > 0) { _collidingObject = _inside[0].gameObject; return; }
            if (_collidingObject == null) return;
            _collidingObject = null;
            if (!AlwaysShowPrompt) HidePrompt();
            OnExit?.Invoke();
        }
    }

    /// <summary>A prompt object; `show` prints its text while shown.</summary>
    public class ButtonPrompt : MonoBehaviour, IShown
    {
        public string PromptText = "Interact";
        bool _shown = true;
        public virtual void Show() { _shown = true; if (!gameObject.activeSelf) gameObject.SetActive(true); }
        public virtual void Hide() { _shown = false; if (gameObject.activeSelf) gameObject.SetActive(false); }
        string IShown.Show() => _shown ? $"{name}: [prompt] {PromptText}" : null;
    }

    public class Room : MonoBehaviour { }

    /// <summary>Activated, moves the object inside to Destination (fade in / out on FaderID around it) and plays EnterFeedback.</summary>
    public class Teleporter : ButtonActivated
    {
        [NonSerialized] public Teleporter Destination;
        [NonSerialized] public Room CurrentRoom;
        [NonSerialized] public Room TargetRoom;
        public MMFeedbacks EnterFeedback;
        public bool TriggerFade = true;
        public int FaderID = 0;
        public float FadeDuration = 0.2f;
        /// <summary>True for the teleporter that moved someone last (until another one does).</summary>
        public bool isActive { get; protected set; }

        public override void TriggerButtonAction()
        {
            if (!CheckNumberOfUses()) { PromptError(); return; }
            base.TriggerButtonAction();
            Teleport(_collidingObject);
        }

        protected virtual void Teleport(GameObject collider)
        {
            if (collider == null || Destination == null || !isActiveAndEnabled) return;
            var character = collider.GetComponentInParent<Character>();
            StartCoroutine(TeleportSequence(character != null ? character.transform : collider.transform));
        }

        protected virtual IEnumerator TeleportSequence(Transform target)
        {
            if (TriggerFade) MMFadeInEvent.Trigger(FadeDuration, new MMTweenType(), FaderID, true, transform.position);
            if (EnterFeedback != null) EnterFeedback.PlayFeedbacks();
            if (TriggerFade && FadeDuration > 0) yield return new WaitForSecondsRealtime(FadeDuration);
            var destination = Destination;
            if (destination == null || target == null) yield break;
            var p = destination.transform.position;
            target.position = new Vector3(p.x, p.y, target.position.z);
            var controller = target.GetComponent<TopDownController>();
            if (controller != null) controller.SetMovement(Vector3.zero);
            destination.IgnoreUntilExit(target.gameObject);
            foreach (var t in FindObjectsOfType<Teleporter>(true)) t.isActive = false;
            isActive = true;
            if (TriggerFade) MMFadeOutEvent.Trigger(FadeDuration, new MMTweenType(), FaderID, true, transform.position);
        }
    }

    /// <summary>Activated (or GoToNextLevel), ends the level and loads LevelName as LoadingSceneMode says.</summary>
    public class FinishLevel : ButtonActivated
    {
        public string LevelName;
        public MMLoadScene.LoadingSceneModes LoadingSceneMode = MMLoadScene.LoadingSceneModes.MMSceneLoadingManager;
        public string LoadingSceneName = "MMAdditiveLoadingScreen";

        public override void TriggerButtonAction()
        {
            if (!CheckNumberOfUses()) { PromptError(); return; }
            base.TriggerButtonAction();
            GoToNextLevel();
        }

        public virtual void GoToNextLevel() => LevelManager.ChangeLevel(LevelName, LoadingSceneMode, LoadingSceneName);
    }

    /// <summary>A FinishLevel that also tells the next level which of its points of entry the player starts at.</summary>
    public class GoToLevelEntryPoint : FinishLevel
    {
        public int PointOfEntryIndex;
        public Character.FacingDirections FacingDirection = Character.FacingDirections.East;

        public override void GoToNextLevel()
        {
            GameManager.Instance.StorePointsOfEntry(LevelName, PointOfEntryIndex, FacingDirection);
            base.GoToNextLevel();
        }
    }

    [Serializable]
    public class DialogueElement
    {
        [Multiline] public string DialogueLine;
    }

    /// <summary>Activated, shows its lines one at a time (printed as "[dialogue] NAME: line"); Interact (or MessageDuration when not ButtonHandled) moves on; then OnDialogueFinished.</summary>
    public class DialogueZone : ButtonActivated
    {
        public DialogueElement[] Dialogue = new DialogueElement[0];
        public bool ButtonHandled = true;
        public float MessageDuration = 3f;
        public UnityEvent OnDialogueFinished = new UnityEvent();
        protected bool _playing;
        protected int _currentIndex = -1;
        float _lineStart;

        public override void TriggerButtonAction()
        {
            if (_playing) { NextLine(); return; }
            if (!CheckNumberOfUses()) { PromptError(); return; }
            base.TriggerButtonAction();
            StartDialogue();
        }

        public virtual void StartDialogue()
        {
            _playing = true;
            _currentIndex = -1;
            HidePrompt();
            NextLine();
        }

        protected virtual void NextLine()
        {
            _handledFrame = Time.frameCount;
            _currentIndex++;
            if (_currentIndex < Dialogue.Length)
            {
                _lineStart = Time.time;
                // Each line is only written to the console here. TopDownEngine's DialogueZone
                // displays it in a dialogue box object that it creates.
                Console.WriteLine($"[dialogue] {name}: {Dialogue[_currentIndex]?.DialogueLine}");
                return;
            }
            _playing = false;
            if (_collidingObject != null || AlwaysShowPrompt) ShowPrompt();
            OnDialogueFinished?.Invoke();
        }

        protected override void LateUpdate()
        {
            if (_playing && !ButtonHandled && Time.time - _lineStart >= MessageDuration) NextLine();
            base.LateUpdate();
        }

        protected override string ShownText() => _playing && _currentIndex < Dialogue.Length ? $"{name}: {Dialogue[_currentIndex]?.DialogueLine}" : base.ShownText();
    }

    /// <summary>A zone that needs the key KeyID (its subclass looks for it); TriggerKeyAction runs KeyAction.</summary>
    public class KeyOperatedZone : ButtonActivated
    {
        public bool RequiresKey = true;
        public string KeyID;
        public UnityEvent KeyAction = new UnityEvent();
        /// <summary>
        /// RequiresKey and KeyID are never read in this stub, and activation goes through the
        /// inherited TriggerButtonAction with no key check. TopDownEngine's KeyOperatedZone checks
        /// the character's inventory for the key before it runs KeyAction.
        /// </summary>
        public virtual void TriggerKeyAction() => KeyAction?.Invoke();
    }

    /// <summary>Picked when a player character touches it: marked picked and hidden (the ItemPicker on it gives the item).</summary>
    public class PickableItem : MonoBehaviour
    {
        public bool DisableObjectOnPick = true;
        public UnityEvent OnPicked = new UnityEvent();
        public bool IsPicked { get; protected set; }
        bool _disablePending;

        public virtual void OnTriggerEnter2D(Collider2D collider)
        {
            if (IsPicked || collider == null) return;
            var character = collider.GetComponentInParent<Character>();
            if (character == null || character.CharacterType != Character.CharacterTypes.Player) return;
            IsPicked = true;
            OnPicked?.Invoke();
            _disablePending = DisableObjectOnPick;
        }

        // hidden after this frame's Update, so the ItemPicker on the same object still gets its trigger
        protected virtual void LateUpdate() { if (_disablePending) { _disablePending = false; gameObject.SetActive(false); } }

        /// <summary>Marks it picked (a loaded save) and hides it.</summary>
        public virtual void SetPicked()
        {
            IsPicked = true;
            if (DisableObjectOnPick) gameObject.SetActive(false);
        }
    }
}
