/*
 * Represents one button slot in the fishing UI: a base image showing the sprite for its
 * ButtonReferenceSO, and an effect image drawn on top for highlighting. SetButtonSprite must run
 * before the effect setters, because they look up sprite data by the reference it stores. With no
 * match, GetCurrentSpriteData returns null.
 */
using UnityEngine;
using UnityEngine.UI;

public class FishingSequenceTemplate : MonoBehaviour
{
    [Header("Dependencies")] 
    [SerializeField] private SequencerReferences _buttonImage;
    [SerializeField] private SequencerReferences _buttonImageEffect;

    [Header("Settings")] 
    [SerializeField] private SequencerTemplateSettingsSO settings;
    
    private ButtonReferenceSO currentButtonReference;

    public void SetButtonSprite(ButtonReferenceSO reference)
    {
        currentButtonReference = reference;
        _buttonImage.SetImageSprite(settings.GetSprite(reference));
    }

    public void SetEffectSpriteSelected()
    {
        _buttonImageEffect.SetImageSprite(settings.GetCurrentSpriteData(currentButtonReference).buttonSelectedSprite);
    }

    public void SetEffectSpritePressed()
    {
        _buttonImageEffect.SetImageSprite(settings.GetCurrentSpriteData(currentButtonReference).buttonSelectedSprite);
    }

    public void SetEnableEffectSprite(bool enable)
    {
        _buttonImageEffect.SetEnableSprite(enable);
    }
}
