/*
 * Fills HUD widgets: it shows or hides named CanvasGroups, sets the time-of-day text and a day or
 * night icon, and sets two coin counters from strings the caller has already formatted. Initialize
 * applies each HUD item's show flag and enables the quests button; Disable only disables that
 * button.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDView : ViewBase
{
    [Header("HUD items")]
    [SerializeField] private List<HudItems> hudItems = new List<HudItems>();

    [Header("Time")]
    [SerializeField] private TMP_Text timeOfDayText;
    [SerializeField] private Image iconDayAndNight;
    [SerializeField] private Sprite iconDay;
    [SerializeField] private Sprite iconNight;

    [Header("Coin")]
    [SerializeField] private TMP_Text coinText;
    [SerializeField] private TMP_Text orcCoinText;

    [Header("Buttons")]
    [SerializeField] private BaseElementInteractable showQuestsButton;

    public override void Initialize()
    {
        foreach (var item in hudItems)
        {
            // Show and hide change only alpha, so a hidden group still blocks raycasts and stays
            // interactive.
            if (!item.show) HideCanvasGroup(item.nameType);
            else ShowCanvasGroup(item.nameType);
        }
        showQuestsButton.SetActive(true);
    }


    public override void Disable()
    {
        showQuestsButton.SetActive(false);
    }

    public void ShowCanvasGroup(CanvasGroupType type)
    {
        foreach (var item in hudItems)
        {
            // Every item with a matching type changes, so duplicate entries move together; a type
            // with no entry changes nothing.
            if(item.nameType == type)
            {
                item.canvasGroup.alpha = 1;
            }
        }
    }

    public void HideCanvasGroup(CanvasGroupType type)
    {
        foreach (var item in hudItems)
        {
            if(item.nameType == type)
            {
                item.canvasGroup.alpha = 0;
            }
        }
    }

    public void SetTime(string newTime)
    {
        timeOfDayText.text = newTime;
    }

    public void SetDayOrNight(TimeOfDay timeOfDay)
    {
        // Every value other than Day shows the night icon.
        if(timeOfDay == TimeOfDay.Day)
        {
            iconDayAndNight.sprite = iconDay;
        }
        else
        {
            iconDayAndNight.sprite = iconNight;
        }
    }

    public void SetCoins(string amount)
    {
        coinText.text = amount;
    }
    public void SetOrcCoins(string amount)
    {
        orcCoinText.text = amount;
    }
}
/// <summary>
/// One Inspector entry pairing a HUD type with its CanvasGroup; show defaults to true, so a new
/// entry is visible after Initialize.
/// </summary>
[System.Serializable]
public class HudItems
{
    public CanvasGroupType nameType;
    public CanvasGroup canvasGroup;
    public bool show = true;
}
