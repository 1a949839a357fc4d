using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using UnityEngine;

public class TeleporterUIController : MonoBehaviour
{
    [Header("Dependencies")]
    [SerializeField] private Transform teleportButtonParent;
    public System.Action<TeleportNameSO> ButtonPressed;
    public System.Action TeleportFrameClosed;

    private TeleporterUIView _teleporterUIView;
    private List<TeleportButton> _teleportButtonList;

    private void Awake()
    {
        _teleporterUIView = GetComponent<TeleporterUIView>();
        _teleporterUIView.ButtonPressed += OnButtonPressed;
        _teleporterUIView.TeleportFrameClosed += TeleportFrameClosedMethod;

        _teleportButtonList = new List<TeleportButton>();
        // Buttons are collected once here; buttons added later are not known to the view.
        _teleportButtonList = teleportButtonParent.GetComponentsInChildren<TeleportButton>().ToList();
    }

    /// <summary>
    /// Hands the buttons found in Awake to the view, then shows those of the unlocked points in the list.
    /// </summary>
    public void Initialize(List<TeleportData> teleportData) 
    {
        // Initialize may run before this object's Awake, so the view and the buttons (inactive
        // ones too, as an object not yet woken may be inactive) are fetched here if still missing.
        if (!_teleporterUIView) 
        {
            _teleporterUIView = GetComponent<TeleporterUIView>();
        }
        _teleportButtonList ??= teleportButtonParent.GetComponentsInChildren<TeleportButton>(true).ToList();

        _teleporterUIView.Initialize(_teleportButtonList);
        SetTeleportPoints(teleportData);
    }

    /// <summary>
    /// Only buttons whose name appears in the list change visibility; the rest keep their state.
    /// </summary>
    public void SetTeleportPoints(List<TeleportData> teleportData) 
    {
        _teleporterUIView.ShowTeleportButtons(teleportData);
    }

    public void SetActiveTeleportCanvas(bool isActive) 
    {
        _teleporterUIView.SetActiveTeleportCanvas(isActive);
    }

    /// <summary>
    /// Re-raises the view's event so listeners bind to the controller, not the view.
    /// </summary>
    private void OnButtonPressed(TeleportNameSO buttonID) 
    {
        ButtonPressedMethod(buttonID);
    }

    private void ButtonPressedMethod(TeleportNameSO buttonID) 
    {
        ButtonPressed?.Invoke(buttonID);
    }

    private void TeleportFrameClosedMethod() 
    {
        TeleportFrameClosed?.Invoke();
    }
}
