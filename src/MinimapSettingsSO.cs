using UnityEngine;


/// <summary>
/// The minimap's settings: the kingdoms' names (one per KingdomName, in its order), the toggle cooldown, the camera's
/// pan speed, pan limits and zoom (the pixel-perfect PPU: step, range and keys), the layers of the characters that the
/// stages react to, and the player's icon for each gender.
/// </summary>
[CreateAssetMenu(fileName = "MinimapSettings", menuName = "ScriptableObjects/Minimap/Settings")]
public class MinimapSettingsSO : ScriptableObject
{
    public string[] kingdomNames;
    public float coolDownToggle;
    public float movementSpeed;
    public float cameraStepZoom;
    public float maxCameraZoom;
    public float minCameraZoom;
    public float limitX;
    public float limitY;
    public LayerMask characterLayerMask;
    public KeyCode minimapZoomIn;
    public KeyCode minimapZoomOut;
    public Sprite maleIcon;
    public Sprite femaleIcon;

    /// <summary>
    /// The name shown for the kingdom.
    /// </summary>
    public string GetKingdomName(KingdomName kingdom)
    {
        return kingdomNames[(int)kingdom];
    }
}
