using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One destination in the teleport panel: a click picks its point, hovering shows its name box.
/// </summary>
public class TeleportButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private TeleportNameSO teleportReference;
    [SerializeField] private GameObject textBox;

    public Action<TeleportNameSO> ButtonPressed;
    public Action<TeleportNameSO> ButtonExited;
    public TeleportNameSO TeleportReference => teleportReference;

    public void SetActiveTextBox(bool isActive) => textBox.SetActive(isActive);

    public void OnPointerClick(PointerEventData eventData) => ButtonPressed?.Invoke(teleportReference);

    public void OnPointerEnter(PointerEventData eventData) => SetActiveTextBox(true);

    public void OnPointerExit(PointerEventData eventData) => ButtonExited?.Invoke(teleportReference);
}
