/*
 * Asset that holds chest settings: a popup display time and a chest sprite.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "ChestSettings",
    menuName = "ScriptableObjects/Chests/Settings")]
public class ChestManagerSettingsSO : ScriptableObject
{
    public float timeShowingPopUp;
    public Sprite chestSprite;
}
