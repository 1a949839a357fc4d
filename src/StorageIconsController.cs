/*
 * Shows a cloud or local storage icon when any code raises the static SetStorageIcons action, and
 * hides both on StorageIcons.None. Each view gets the same display and cooldown durations in
 * Awake.
 */
using System;
using UnityEngine;


public class StorageIconsController : MonoBehaviour
{
    /// <summary>
    /// Static, so callers need no reference to the controller; it reaches only controllers that
    /// have run Awake and have not been destroyed.
    /// </summary>
    public static Action<StorageIcons> SetStorageIcons;

    [SerializeField]
    private StorageIconView cloudView;
    [SerializeField]
    private StorageIconView localView;
    [SerializeField]
    private float displayDuration = 2f;
    [SerializeField]
    private float cooldownDuration = 3f;

    private void Awake()
    {
        // Initialize with configurable durations
        cloudView.Initialize(displayDuration, cooldownDuration);
        localView.Initialize(displayDuration, cooldownDuration);

        // Subscribe to SetStorageIcons event
        SetStorageIcons += OnSetStorageIcon;
    }

    private void OnDestroy()
    {
        // Unsubscribe from the event
        SetStorageIcons -= OnSetStorageIcon;
    }

    private void OnSetStorageIcon(StorageIcons icon)
    {
        switch (icon)
        {
            case StorageIcons.CloudIcon:
                cloudView.Trigger();
                break;
            case StorageIcons.LocalIcon:
                localView.Trigger();
                break;
            case StorageIcons.None:
                cloudView.ForceHide();
                localView.ForceHide();
                break;
        }
    }
}
