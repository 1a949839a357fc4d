/*
 * Maps each ButtonReferenceSO to the sprites for its slot: normal, selected and failed. GetSprite
 * builds a dictionary on first use and answers from it, while GetCurrentSpriteData scans the list
 * on every call.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ButtonSpriteData
{
    public ButtonReferenceSO buttonReference;
    public Sprite buttonSprite;
    public Sprite buttonSelectedSprite;
    public Sprite buttonFailedSprite;
}

[CreateAssetMenu(fileName = "FishingSequencer", menuName = "ScriptableObjects/Fishing/SequencerTemplate")]
public class SequencerTemplateSettingsSO : ScriptableObject
{
    public Sprite spriteButtonToPress;
    public Sprite spriteButtonPressed;
    public List<ButtonSpriteData> buttonSprites;
 
    private Dictionary<ButtonReferenceSO, ButtonSpriteData> _buttonSpritesMap;
    
    public Sprite GetSprite(ButtonReferenceSO reference)
    {
        Sprite sprite = null;

        // The map is built once, so GetSprite never sees entries added to buttonSprites later. A
        // duplicate buttonReference makes Add throw, and so does a null one, because a Dictionary
        // rejects null keys.
        if (_buttonSpritesMap == null)
        {
            _buttonSpritesMap = new Dictionary<ButtonReferenceSO, ButtonSpriteData>(); 
            foreach (var buttonSprite in buttonSprites)
            {
                _buttonSpritesMap.Add(buttonSprite.buttonReference , buttonSprite);
            }
        }

        if (_buttonSpritesMap.ContainsKey(reference))
        {
            sprite = _buttonSpritesMap[reference].buttonSprite;
        }   
        else
        {
            // An unknown reference falls back to the first entry's sprite, so the list must not be
            // empty.
            sprite = buttonSprites[0].buttonSprite;
        }

        return sprite;
    }
    
    public ButtonSpriteData GetCurrentSpriteData(ButtonReferenceSO reference)
    {
        foreach (ButtonSpriteData buttonSpriteData in  buttonSprites)
        {
            if (buttonSpriteData.buttonReference == reference)
            {
                return buttonSpriteData;
            }
        }
        // No match returns null, unlike the fallback in GetSprite.
        return null;
    }
}
