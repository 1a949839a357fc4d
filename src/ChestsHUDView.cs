/*
 * Drives a chest HUD made of a counter text, an icon image and an optional alert popup that shows
 * a message and sprite set in the Inspector. Awake clears the counter and hides the popup. Later
 * calls show or hide the popup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChestsHUDView : MonoBehaviour
{
    [Header("Text Box")]
    [SerializeField] protected TextMeshProUGUI chestsCounterText;

    [Header("Chest Icon")]
    [SerializeField] protected Image chestIconImage;

    [Header("PopUp")]
    [SerializeField] protected AlertUI chestPopup;

    [SerializeField] protected string chestMessage;
    [SerializeField] protected Sprite chestIcon;
    protected void Awake()
    {
        // Passing null leaves the counter empty until a caller sets text.
        SetChestCounterText(null);

        if (chestPopup != null)
        {
            chestPopup.gameObject.SetActive(false);
        }
    }

    public void SetChestIconImage(Sprite image)
    {
        chestIconImage.sprite = image;
    }

    public void SetChestCounterText(string text)
    {
        chestsCounterText.text = text;
    }

    public void ShowChestPopUp()
    {
        if (chestPopup != null)
        {
            chestPopup.gameObject.SetActive(true);
            chestPopup.SetAlert(chestMessage, chestIcon);
            chestPopup.ShowAlert();
        }
    }

    public void HideChestPopUp()
    {
        // Only HideAlert is called here, so the popup's GameObject stays active.
        if(chestPopup != null)
        {
            chestPopup.HideAlert();
        }
    }
}
