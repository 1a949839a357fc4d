/*
 * Puts a given sprite into one portrait Image, and subclasses may override SetPortrait; Initialize
 * and Disable do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterGenderPortraitView : ViewBase
{
	[Header("Image")]
    [SerializeField] protected Image characterInventoryPortrait;

    public override void Disable() { }

	public override void Initialize() { }

	public virtual void SetPortrait(Sprite sprite)
    {
		characterInventoryPortrait.sprite = sprite;
    }
}
