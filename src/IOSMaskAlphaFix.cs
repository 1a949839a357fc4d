using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fix: UI.Mask can fail to render on some iOS builds when the mask's Image color alpha is fully 0.
/// Attach this to the exact GameObject that has the Mask + Image used by the ScrollRect.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Image))]
public class IOSMaskAlphaFix : MonoBehaviour
{
    [Tooltip("Alpha value to apply to the mask Image color on iOS builds. 0.02 is a common sweet spot.")]
    [Range(0f, 0.1f)]
    public float iosAlpha = 0.02f;

    [Tooltip("Apply the fix when the object becomes enabled.")]
    public bool applyOnEnable = true;

    [Tooltip("Re-apply the fix every frame (use only if another script/animation changes this Image color).")]
    public bool forceEveryFrame = false;

    [Tooltip("For testing in Editor: apply the iOS alpha even in the Editor.")]
    public bool simulateInEditor = false;

    private Image _img;
    private Color _originalColor;
    private bool _originalSaved;

    void Awake()
    {
        _img = GetComponent<Image>();
        _originalColor = _img.color;
        _originalSaved = true;
    }

    void OnEnable()
    {
        if (applyOnEnable) ApplyIfNeeded();
    }

    void Update()
    {
        if (forceEveryFrame) ApplyIfNeeded();
    }

    void OnDisable()
    {
        if (_originalSaved) _img.color = _originalColor; // restore on disable (optional)
    }

    private void ApplyIfNeeded()
    {
#if UNITY_IOS
        ApplyIOSAlpha();
#else
        if (simulateInEditor)
        {
            ApplyIOSAlpha();
        }
#endif
    }

    private void ApplyIOSAlpha()
    {
        var c = _img.color;
        if (c.a < iosAlpha || simulateInEditor)
        {
            c.a = Mathf.Clamp01(iosAlpha);
            _img.color = c;
        }
    }
}
