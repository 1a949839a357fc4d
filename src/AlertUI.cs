/*
 * A single alert entry. SetAlert writes the message into both text components but leaves visible
 * only the one chosen by usingTextMeshPro, and it sets the icon. ShowAlert and HideAlert fire the
 * animator's "Show" and "Hide" triggers, and OnHideAnimationEnd destroys the whole alert object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AlertUI : MonoBehaviour
{
    [SerializeField] private Text alertText;
    [SerializeField] private Image alertIcon;
    [SerializeField] private Animator animator;
    [SerializeField] private TextMeshProUGUI textMeshAlertText;
    [SerializeField] private bool usingTextMeshPro;

    public void SetAlert(string message, Sprite icon)
    {
        SelectingMessageText();
        if (alertText != null)
        {
            alertText.text = message;
        }
        if (textMeshAlertText != null)
        {
            textMeshAlertText.text = message;
        }
        alertIcon.sprite = icon;
    }

    public void ShowAlert()
    {
        animator.SetTrigger("Show");
    }

    public void HideAlert()
    {
        animator.SetTrigger("Hide");
    }

    public void OnHideAnimationEnd()
    {
        Destroy(gameObject);
    }

    private void SelectingMessageText()
    {
        if(alertText != null) 
        {
            // Either text may be left unassigned; a missing one is skipped.
            alertText.gameObject.SetActive(!usingTextMeshPro);
        }

        if(textMeshAlertText != null) 
        {
            textMeshAlertText.gameObject.SetActive(usingTextMeshPro);
        }
    }
}
