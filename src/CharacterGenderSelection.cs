/*
 * A model-switching ability that, on initialization, loads the saved gender index from a settings
 * asset and shows the matching model, hiding the rest. Showing a model rebinds what depends on it:
 * the damage flicker's renderer and, when animator auto-binding is on, the character animator, its
 * weapon abilities and any receivers of the bind message. Input handling is empty, so the model
 * changes only through SelectGender.
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class CharacterGenderSelection : CharacterSwitchModel
{
    [Header("Settings")] 
    [SerializeField] protected CharacterGenderSelectedSO settings;
    
    protected MMF_Player _damageFeedbacks;
    protected CharacterHandleWeapon _characterHandleWeapon;

    protected override void Initialization()
    {
        base.Initialization();
        // The loaded value is stored on the asset before selection, so it stays there even when
        // the index turns out to be invalid.
        int genderSelected = settings.LoadData();
        settings.genderSelection = genderSelected;
        SelectGender(settings.genderSelection);
    }
    protected override void HandleInput() { }

    public virtual void SelectGender(int currentIndex)
    {
        SelectingCharacterModel(currentIndex);
    }

    protected virtual void SelectingCharacterModel(int selection)
    {
        // With one model or none, nothing changes, not even the stored index.
        if (CharacterModels.Length <= 1)
            return;
        
        // All models are hidden before the range check, so an out-of-range index leaves every
        // model hidden.
        for (int i = 0; i < CharacterModels.Length; i++)
        {
            CharacterModels[i].gameObject.SetActive(false);
        }

        CurrentIndex = selection;
        if (CurrentIndex >= 0 && CurrentIndex < CharacterModels.Length)
        {
            // The requested index is saved before the random option can override it, so the asset
            // keeps the request rather than the model actually shown.
            settings.genderSelection = CurrentIndex;
            if (NextCharacterChoice == NextModelChoices.Random)
            {
                // The random pick may land on any model, including the requested one.
                CurrentIndex = Random.Range(0, CharacterModels.Length);
            }

            CharacterModels[CurrentIndex].gameObject.SetActive(true);
            _character.CharacterModel = CharacterModels[CurrentIndex];

            // AutoBind
            AssigningSpriteToFlicker();

            if (AutoBindAnimator)
            {
                _character.CharacterAnimator = CharacterModels[CurrentIndex].gameObject.MMGetComponentNoAlloc<Animator>();
                _character.AssignAnimator(true);
                AssignCharacterHandlerWeaponAnimator();
                SendMessage(_bindAnimatorMessage, SendMessageOptions.DontRequireReceiver);
                // Each handle-weapon ability that binds its animator automatically and holds a
                // weapon gets the new animator, and its weapon's owner is set again.
                CharacterHandleWeapon[] characterHandleWeaponAbilities = _character.FindAbilities<CharacterHandleWeapon>();
                foreach(CharacterHandleWeapon characterHandleWeaponAbility in characterHandleWeaponAbilities)
                {
                    if (characterHandleWeaponAbility.AutomaticallyBindAnimator && (characterHandleWeaponAbility.CurrentWeapon != null))
                    {
                        characterHandleWeaponAbility.CharacterAnimator = _character.CharacterAnimator;
                        characterHandleWeaponAbility.CurrentWeapon.SetOwner(_character, characterHandleWeaponAbility);
                    }
                }
            }
            

            if (_instantiatedVFX != null)
            {
                _instantiatedVFX.gameObject.SetActive(true);
                _instantiatedVFX.transform.position = this.transform.position;
                _instantiatedVFX.Play();
            } 
            
            PlayAbilityStartFeedbacks();
        }
    }

    protected virtual void AssigningSpriteToFlicker()
    {
        if(_damageFeedbacks == null)
            _damageFeedbacks = _character.CharacterHealth.DamageMMFeedbacks as MMF_Player;
        
        if (_damageFeedbacks != null)
        {
            // Assumes the damage feedback player contains a flicker feedback and the model has a
            // SpriteRenderer on its own GameObject.
            _damageFeedbacks.GetFeedbackOfType<MMF_Flicker>().BoundRenderer =  CharacterModels[CurrentIndex].GetComponent<SpriteRenderer>();
        }
    }

    protected virtual void AssignCharacterHandlerWeaponAnimator()
    {
        // The ability is looked up once and cached; the assignment below assumes the character has
        // one.
        if(_characterHandleWeapon == null)
            _characterHandleWeapon = _character.FindAbility<CharacterHandleWeapon>();
        
        _characterHandleWeapon.CharacterAnimator = _character.CharacterAnimator;
    }

}
