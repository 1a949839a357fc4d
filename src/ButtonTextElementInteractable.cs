/*
 * On Awake, a clickable element copies its action asset's actionName into the first
 * TextMeshProUGUI among its children.
 */
using TMPro;
using UnityEngine;

public class ButtonTextElementInteractable : BaseElementInteractable
{
    private TextMeshProUGUI _buttontext;

    private void Awake()
    {
        _buttontext = GetComponentInChildren<TextMeshProUGUI>();
        if(buttonAction != null)
            SetButtonText(buttonAction.actionName);
    }

    private void SetButtonText(string text) =>
        _buttontext.text = text;
}
