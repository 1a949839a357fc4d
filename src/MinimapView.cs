using MoreMountains.Tools;
using TMPro;
using UnityEngine;


/// <summary>
/// The minimap panel, on the panel's own object: the kingdom's name, the close button and the pause panel. Shown by
/// anything but SetActiveMinimapPanel (MapInteractor.ShowMap), it raises its opening event, so that the map opens.
/// </summary>
public class MinimapView : MonoBehaviour
{
    [SerializeField] private TMP_Text kingdomNameText;
    [SerializeField] private BaseElementInteractable closeButton;
    [SerializeField] private GameObject pausePanel;
    [SerializeField] private MinimapEventSO openingEvent;

    private bool _settingPanel;

    public bool IsActive => gameObject.activeSelf;

    private void OnEnable()
    {
        if (!_settingPanel)
        {
            MMGameEvent.Trigger(openingEvent.eventName);
        }
    }

    public void SetActiveMinimapPanel(bool isActive)
    {
        _settingPanel = true;
        gameObject.SetActive(isActive);
        _settingPanel = false;
    }

    public void SetActivePausePanel(bool isActive)
    {
        pausePanel.SetActive(isActive);
    }

    /// <summary>
    /// The close button reacts to clicks only while active.
    /// </summary>
    public void SetActiveCloseButton(bool isActive)
    {
        closeButton.SetActive(isActive);
    }

    public void SetKingdomName(string kingdomName)
    {
        kingdomNameText.text = kingdomName;
    }
}
