/*
 * Shows an error panel with a title and a message, and hides it when the close button is clicked.
 * Awake wires the button and hides the panel, so it stays hidden until ShowError is called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ErrorController : MonoBehaviour
{
    [Header("UI Elements")]
    [SerializeField] private GameObject errorPanel;
    [SerializeField] private TextMeshProUGUI errorTitle;
    [SerializeField] private TextMeshProUGUI errorMessage;
    [SerializeField] private Button closeButton;

    private void Awake()
    {
        closeButton.onClick.AddListener(HideError);
        errorPanel.SetActive(false); // Ocultar el panel de error al principio
    }

    public void ShowError(string title, string message)
    {
        // The texts are written before the panel is shown, so the message never appears with stale
        // content.
        errorTitle.text = title;
        errorMessage.text = message;

        if (errorPanel != null)
        {
            errorPanel.SetActive(true);
        }
    }

    private void HideError()
    {
        if (errorPanel != null)
        {
            errorPanel.SetActive(false);
        }
    }
}
