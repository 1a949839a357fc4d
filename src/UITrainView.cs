/*
 * Shows the train travel panel on a "TrainEntered" game event and hides it on "TrainExited".
 * Showing activates the first child and rebuilds one button for every kingdom except this
 * station's own kingdomName. Each button gets the action asset mapped to its kingdom. The confirm
 * screen and warning text are switched on and off by UITrainController.
 */
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UITrainView : ViewBase, MMEventListener<MMGameEvent>
{
    /// <summary>
    /// This is the kingdom this station belongs to, and it gets no travel button.
    /// </summary>
    public KingdomName kingdomName;
    [SerializeField]
    private ButtonTextElementInteractable levelBtn;
    [SerializeField]
    ButtonInteractableActionSO[] buttonsActions;
    [SerializeField]
    private Transform buttonsContainer;

    [SerializeField]
    private RectTransform confirmScreen;
    [SerializeField]
    private Text kingdomTargetText;
    [SerializeField]
    private Text warningText;

    [SerializeField]
    ButtonTextElementInteractable[] confirmScreenBtns;

    private void Start()
    {
        // The view subscribes in Start and unsubscribes in OnDestroy, so it keeps receiving events
        // while its content is hidden.
        this.MMEventStartListening<MMGameEvent>();
        this.Disable();
        foreach (var item in confirmScreenBtns)
        {
            item.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        this.MMEventStopListening<MMGameEvent>();
    }

    public void OnMMEvent(MMGameEvent gameEvent)
    {
        switch (gameEvent.EventName)
        {
            case ("TrainEntered"):
                {
                    ShowTrainView();
                    break;
                }
            case ("TrainExited"):
                {
                    Disable();
                    break;
                }
        }
    }
    public void ShowTrainView()
    {
        if (transform != null)
        {
            // Only the first child is toggled, holding the visible content, so this component
            // stays active and keeps listening.
            transform.GetChild(0).gameObject.SetActive(true);
        }
        Initialize();
    }

    public override void Disable()
    {
        if (transform != null)
            transform.GetChild(0).gameObject.SetActive(false);
    }

    public override void Initialize()
    {

        CloseConfirmScreen();
        foreach (Transform child in buttonsContainer)
        {
            // Unity's Destroy takes effect at the end of the frame, so the old buttons are still
            // children while the new ones are added.
            Destroy(child.gameObject);
        }
        // buttonsActions needs at least four entries in the order Earth, Fire, Sun, Water. With
        // fewer entries, building this map throws.
        var buttonActionMap = new System.Collections.Generic.Dictionary<KingdomName, ButtonInteractableActionSO>
        {
            { KingdomName.EarthKingdom, buttonsActions[0]},
            { KingdomName.FireKingdom, buttonsActions[1]},
            { KingdomName.SunKingdom, buttonsActions[2]},
            { KingdomName.WaterKingdom, buttonsActions[3]}
        };

        // For example, with kingdomName set to FireKingdom, buttons are made for Earth, Sun and
        // Water. An enum value with no map entry still gets a labelled button, but no action.
        foreach (KingdomName kingdom in System.Enum.GetValues(typeof(KingdomName)))
        {
            if (kingdom != kingdomName)
            {
                var btn = Instantiate(levelBtn, buttonsContainer);
                btn.SetActive(true);
                btn.name = kingdom.ToString();
                TextMeshProUGUI textComponent = btn.GetComponentInChildren<TextMeshProUGUI>();
                if (textComponent != null)
                {
                    textComponent.text = kingdom.ToString();
                }

                if (buttonActionMap.TryGetValue(kingdom, out var action))
                {
                    btn.SetButtonAction(action);
                }
            }
        }
    }

    public void ShowConfirmScreen(string text)
    {
        confirmScreen.gameObject.SetActive(true);
        // The warning is hidden each time a destination is chosen, so it shows only after a failed
        // confirm.
        warningText.gameObject.SetActive(false);
        kingdomTargetText.text = text;
    }

    public void CloseConfirmScreen()
    {
        confirmScreen.gameObject.SetActive(false);
        warningText.gameObject.SetActive(false);
    }

    public void ShowWarningMessage()
    {
        warningText.gameObject.SetActive(true);
    }
}
