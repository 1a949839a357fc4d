/*
 * On start, reads the chosen gender index from a settings asset. When the Dialogue System manager
 * exists, it sets the player's dialogue actor portrait to the sprite at that index and passes the
 * sprite to an optional view. Nothing happens when the actor name is empty, the actor is not
 * found, or the index is outside the portrait list.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Serialization;

public class CharacterDialoguePortraitSelector : MonoBehaviour
{
    [Header("Dependencies")] 
    [SerializeField] protected CharacterGenderPortraitView characterPortraitView;
    [Header("Settings")]
    [SerializeField] protected CharacterGenderSelectedSO settings;
    
    protected Actor _characterActor;
    protected int _genderSelected;
    
    private void Start()
    {
        // Read once at Start; later changes to the setting are not picked up here.
        _genderSelected = settings.genderSelection;
        if(DialogueManager.instance != null)
            SetCharacterDialoguePortrait();
    }

    protected virtual void SetCharacterDialoguePortrait()
    {
        if (!string.IsNullOrEmpty(settings.playerActorName))
        {
            _characterActor = DialogueManager.MasterDatabase.GetActor(settings.playerActorName);
            // With two portraits, index 1 picks the second one and index 2 is skipped.
            if (_characterActor != null && _genderSelected >=0 && _genderSelected < _characterActor.spritePortraits.Count)
            {
               Sprite genderPortrait = _characterActor.spritePortraits[_genderSelected];
               _characterActor.AssignPortraitSprite(sprite => { 
                   sprite = _characterActor.spritePortraits[_genderSelected];
               }); 
              
                _characterActor.spritePortrait = genderPortrait;

                if (characterPortraitView != null)
                {
                    characterPortraitView?.SetPortrait(genderPortrait);
                }
            }
           
        }
    }
    
}
