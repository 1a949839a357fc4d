using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System;


/// <summary>
/// A class to define the minimap interest locations in the minimap menu view.
/// </summary>
public class MinimapInterestLocation : MonoBehaviour, IPointerClickHandler
{
    #region Variables

    /// <summary>
    /// Raises the clicked location's asset rather than the component, so the handler looks the
    /// location up by key.
    /// </summary>
    public System.Action<TeleportNameSO> ElementClicked;

    [Header("Dependencies")]
    [SerializeField] protected Image interestLocationSprite;
    [SerializeField] protected Image interestLocationNameSprite;
    [SerializeField] protected TextMeshProUGUI interestName;
    [SerializeField] protected Transform interestTransform;

    [Header("Settings")]
    [SerializeField] protected TeleportNameSO locationSettings;

    public TeleportNameSO LocationSettings => locationSettings;

    #endregion Variables


    #region Methods

    protected virtual void Awake()
    {
        // Names start hidden; the handler reveals one only when it is clicked.
        ActivateLocationName(false);

        // Runs in Awake, so the marker follows interestTransform as it is at load, not later
        // moves.
        SetMinimapLocation();
    }

    /// <summary>
    /// Initializes the minimap location with the specified settings.
    /// </summary>
    /// <param name="settings">The settings containing the location point sprite and name sprite.</param>
    public virtual void Initialize(MinimapInterestSettingsSO settings)
    {
        SetLocationImage(settings.locationPointSprite);

        SetLocationNameImage(settings.locationNameSprite);

        SetInterestLocationName();
    }

    /// <summary>
    /// Activates or deactivates the interest location name sprite.
    /// </summary>
    /// <param name="isActivate">Whether to activate or deactivate the sprite.</param>
    public virtual void ActivateLocationName(bool isActivate)
    {
        if (interestLocationNameSprite != null)
        {
            interestLocationNameSprite.gameObject.SetActive(isActivate);
        }
    }

    /// <summary>
    /// Sets the location sprite.
    /// </summary>
    /// <param name="sprite">The new location sprite to set.</param>
    protected virtual void SetLocationImage(Sprite sprite)
    {
        if(interestLocationSprite != null)
        {
            interestLocationSprite.sprite = sprite;
        }
    }

    /// <summary>
    /// Sets the location name sprite.
    /// </summary>
    /// <param name="sprite">The new location name sprite to set.</param>
    protected virtual void SetLocationNameImage(Sprite sprite)
    {
        if (interestLocationNameSprite != null)
        {
            interestLocationNameSprite.sprite = sprite;
        }
    }

    /// <summary>
    /// Sets the interest location name.
    /// </summary>
    protected virtual void SetInterestLocationName()
    {
        if (interestName != null)
        {
            // Assumes locationSettings is assigned; a null asset throws here although the UI
            // fields are null-checked.
            interestName.text = locationSettings.teleportName;
        }
    }

    /// <summary>
    /// Sets the minimap location based on the interest transform.
    /// </summary>
    protected virtual void SetMinimapLocation()
    {
        if(interestTransform == null)
        {
            return;
        }

        // Z is forced to 0 so the marker sits on the minimap plane whatever depth the source
        // transform has.
        transform.position = new Vector3(interestTransform.position.x, interestTransform.position.y, 0);
    }

    /// <summary>
    /// Handles the click event on the minimap element.
    /// </summary>
    /// <param name="eventData">The pointer event data.</param>
    public void OnPointerClick(PointerEventData eventData)
    {
        ElementClickedMethod();
    }

    /// <summary>
    /// Invokes the ElementClicked event.
    /// </summary>
    protected virtual void ElementClickedMethod()
    {
        ElementClicked?.Invoke(locationSettings);
    }

    #endregion Methods
}
