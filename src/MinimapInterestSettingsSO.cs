using UnityEngine;


/// <summary>
/// Represents the settings for interest locations in the minimap interface.
/// </summary>
[CreateAssetMenu(fileName = "MinimapInterestSettings", menuName = "ScriptableObjects/Minimap/InterestSettings")]
public class MinimapInterestSettingsSO : ScriptableObject
{
    /// <summary>
    /// None of these fields except the two sprites are used by the interest handler.
    /// </summary>
    public int raycastLength;
    public LayerMask minimapLayerMask;
    public Vector2 offset;
    public Vector2 offsetMobile;
    public Vector2 offsetWebGL;
    public Vector2 offsetLocationParent;
    public Sprite locationPointSprite;
    public Sprite locationNameSprite;
}
