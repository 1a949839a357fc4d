using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A class to define the handler in charge of the interest locations of the minimap menu view.
/// </summary>
public class MinimapInterestHandler : MonoBehaviour
{
    #region Variables

    [Header("Dependencies")]
    [SerializeField] protected Transform interestLocationParent;
    /// <summary>
    /// Filled from the children of interestLocationParent; includes inactive children only if
    /// GetComponentsInChildren finds them, which by default it does not.
    /// </summary>
    protected MinimapInterestLocation[] _interestLocations;
    protected MinimapInterestSettingsSO _settings;
    /// <summary>
    /// One entry per TeleportNameSO; two locations sharing the same asset make Add throw during
    /// GetReferences.
    /// </summary>
    protected Dictionary<TeleportNameSO, MinimapInterestLocation> _locationsMinimapMap;
    protected MinimapInterestLocation _locationSelected;

    protected bool _isActive;

    #endregion Variables


    #region Methods

    /// <summary>
    /// Initializes the interest handler with the specified settings.
    /// </summary>
    /// <param name="settings">The MinimapInterestSettingsSO to initialize with.</param>
    public virtual void Initialize(MinimapInterestSettingsSO settings)
    {
        _settings = settings;

        // References must exist before SetIsActive, since hiding the parent would keep later child
        // lookups from finding inactive locations.
        GetReferences();

        // Starts hidden so locations ignore clicks until the minimap opens.
        SetIsActive(false);
    }

    /// <summary>
    /// Sets the active state of the specified element.
    /// </summary>
    /// <param name="isActive">Whether the element should be active.</param>
    public virtual void SetIsActive(bool isActive)
    {
        _isActive = isActive;

        interestLocationParent.gameObject.SetActive(_isActive);
    }

    /// <summary>
    /// Deactivates the minimap interest locations.
    /// </summary>
    public void DesactivateLocations()
    {
        // Throws if called before Initialize, because _interestLocations is only assigned in
        // GetReferences.
        foreach(MinimapInterestLocation location in _interestLocations)
        {
            location.ActivateLocationName(false);
        }
    }

    /// <summary>
    /// Gets references for the minimap interest locations.
    /// </summary>
    protected virtual void GetReferences()
    {
        _interestLocations = interestLocationParent.GetComponentsInChildren<MinimapInterestLocation>();

        _locationsMinimapMap = new Dictionary<TeleportNameSO, MinimapInterestLocation>();
        foreach (MinimapInterestLocation location in _interestLocations)
        {
            location.Initialize(_settings);

            // Subscribed once per Initialize; calling Initialize twice would route each click
            // through this handler twice.
            location.ElementClicked += ElementInteractableClicked;

            // Add throws on a duplicate or null LocationSettings, so every location needs its own
            // asset.
            _locationsMinimapMap.Add(location.LocationSettings, location);
        }
    }

    /// <summary>
    /// Gets the MinimapLocation corresponding to the specified TeleportNameSO.
    /// </summary>
    /// <param name="location">The TeleportNameSO representing the minimap location.</param>
    /// <returns>The corresponding MinimapLocation.</returns>
    protected MinimapInterestLocation GetMinimapLocation(TeleportNameSO location)
    {
        // An unknown key falls back to the first location; this throws when the parent has no
        // locations.
        MinimapInterestLocation defaultLocation = _interestLocations[0];

        if (_locationsMinimapMap.TryGetValue(location, out MinimapInterestLocation element))
        {
            defaultLocation = element;
        }

        return defaultLocation;
    }

    /// <summary>
    /// Activates the selected interest location.
    /// </summary>
    protected virtual void ActivateLocation()
    {
        if(_locationSelected == null)
        {
            return;
        }

        _locationSelected.ActivateLocationName(true);
    }

    /// <summary>
    /// Handles the click event on an interactable minimap element.
    /// </summary>
    /// <param name="locationSettings">The location settings associated with the clicked interactable.</param>
    protected virtual void ElementInteractableClicked(TeleportNameSO locationSettings)
    {
        // Clicks while the minimap is closed are ignored, so names never appear on a hidden map.
        if(!_isActive)
        {
            return;
        }

        // Only one name is shown at a time: all are hidden before the clicked one is revealed.
        DesactivateLocations();

        _locationSelected = GetMinimapLocation(locationSettings);
        ActivateLocation();
    }

    #endregion Methods
}
