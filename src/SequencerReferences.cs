/*
 * Wraps the Image on its own object, cached in Awake, so that its sprite and visibility can be
 * set. referenceType is exposed read-only. Calls made before Awake find no image.
 */
using UnityEngine;
using UnityEngine.UI;

public class SequencerReferences : MonoBehaviour
{
    [Header("Settings")] 
    [SerializeField] private ReferenceForSequencer referenceType;

    public ReferenceForSequencer ReferenceType => referenceType;

    private Image _image;

    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    public void SetImageSprite(Sprite sprite)
    {
        _image.sprite = sprite;
    }

    public void SetEnableSprite(bool enable)
    {
        _image.enabled = enable;
    }
}
