/*
 * On Start, enables the Image on this GameObject only on mobile platforms and disables it
 * elsewhere; if there is no Image, it logs a warning and stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlatformImageToggle : MonoBehaviour
{
    [SerializeField] private bool forceMobileInEditor = false;

    private Image targetImage;

    void Start()
    {
        targetImage = GetComponent<Image>();
        if(targetImage == null)
        {
            Debug.LogWarning("No image founded");
            return;
        }

        bool isMobile = Application.isMobilePlatform;

        targetImage.enabled = isMobile;

    }
}
