/*
 * Shows the destination buttons and reports the player's choices. Initialize registers all
 * buttons, hidden, in a map keyed by name asset, and hides the canvas. ShowTeleportButtons then
 * shows each button whose entry is unlocked. A button press or the close button is passed on
 * through ButtonPressed or TeleportFrameClosed, and every press, exit or close hides all button
 * name boxes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;

public class TeleporterUIView : MonoBehaviour
{
    [Header("Dependencies")]
    [SerializeField] private Transform teleportCanvas;
    
    [Header("ButtonTemplate")]
    [SerializeField] private Transform teleportButtonTemplate;
    [SerializeField] private Transform teleportButtonParent;

    [SerializeField] private Button closeTeleportFrame;

    private List<TeleportButton> _teleportButtons;
    private Dictionary<TeleportNameSO, TeleportButton> _teleportButtonsMap;

    public System.Action<TeleportNameSO> ButtonPressed;
    public System.Action TeleportFrameClosed;

    private void Awake()
    {
        closeTeleportFrame.onClick.AddListener(CloseTeleportFrameMethod);
    }

    public void Initialize(List<TeleportButton> teleporters) 
    {
        // Both collections start anew, so calling Initialize again rebuilds them instead of adding
        // to them.
        _teleportButtons = new List<TeleportButton>();
        _teleportButtonsMap = new Dictionary<TeleportNameSO, TeleportButton>();
        teleportButtonTemplate.gameObject.SetActive(false);
        SetTeleportPoints(teleporters);
        SetActiveTeleportCanvas(false);
        DesactiveTeleportNames();
    }

    private void SetTeleportPoints(List<TeleportButton> teleporters) 
    {       
        foreach (TeleportButton teleporter in teleporters)
        {   
            teleporter.gameObject.SetActive(false);
            // Removing before adding keeps a button from calling the handler twice when Initialize
            // runs again.
            teleporter.ButtonPressed -= OnButtonPressed;
            teleporter.ButtonPressed += OnButtonPressed;

            teleporter.ButtonExited -= OnButtonExited;
            teleporter.ButtonExited += OnButtonExited;

            _teleportButtons.Add(teleporter);
            // Add throws if two buttons share a name asset.
            _teleportButtonsMap.Add(teleporter.TeleportReference, teleporter);
        }
    }

    public void ShowTeleportButtons(List<TeleportData> teleportData) 
    {
        foreach (TeleportData teleportDatum in teleportData)
        {
            // Entries with no button are skipped, and buttons with no entry keep their current
            // state.
            if (_teleportButtonsMap.TryGetValue(teleportDatum.teleportName,  out TeleportButton teleport)) 
            {
                teleport.gameObject.SetActive(teleportDatum.isActived);
            }
        }   
    }

    public void SetActiveTeleportCanvas(bool isActive) 
    {
        teleportCanvas.gameObject.SetActive(isActive);
    }

    private void DesactiveTeleportNames() 
    {
        foreach (TeleportButton teleport in _teleportButtons)
        {
            teleport.SetActiveTextBox(false);
        }
    }

    private void CloseTeleportFrameMethod() 
    {
        // Listeners hear the close before the canvas is hidden here.
        TeleportFrameClosed?.Invoke();
        SetActiveTeleportCanvas(false);
        DesactiveTeleportNames();
    }

    private void OnButtonPressed(TeleportNameSO buttonID) 
    {
        ButtonPressed?.Invoke(buttonID);
        DesactiveTeleportNames();
    }

    private void OnButtonExited(TeleportNameSO obj) 
    {
        DesactiveTeleportNames();
    }
}
