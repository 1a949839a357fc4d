using MoreMountains.Tools;
using UnityEngine;


/// <summary>
/// The minimap's interface: its view and its interest locations, which it initialises with their settings. The close
/// button's CloseMinimap closes the map; hovering a location (its MinimapLocationElementInteractable) shows its name.
/// </summary>
public class MinimapUIController : MonoBehaviour, MMEventListener<UIEvent>
{
    [SerializeField] private MinimapView minimapView;
    [SerializeField] private MinimapInterestHandler minimapInterestHandler;
    [SerializeField] private MinimapInterestSettingsSO interestSettings;

    public MinimapView MinimapView => minimapView;
    public MinimapInterestHandler MinimapInterestHandler => minimapInterestHandler;

    private void OnEnable()
    {
        this.MMEventStartListening<UIEvent>();
    }

    /// <summary>
    /// In Start, once the locations' own Awake has placed them.
    /// </summary>
    private void Start()
    {
        minimapInterestHandler.Initialize(interestSettings);

        foreach (MinimapLocationElementInteractable location in minimapInterestHandler.GetComponentsInChildren<MinimapLocationElementInteractable>(true))
        {
            location.SetActive(true);
        }
    }

    public void OnMMEvent(UIEvent eventType)
    {
        switch (eventType.EventType)
        {
            case UIEventTypes.CloseMinimap:
                MMGameEvent.Trigger("MinimapClosing");
                break;

            case UIEventTypes.HoverIn:
            case UIEventTypes.HoverExit:
                if (eventType.EventSender is MinimapLocationElementInteractable location)
                {
                    location.GetComponent<MinimapInterestLocation>().ActivateLocationName(eventType.EventType == UIEventTypes.HoverIn);
                }
                break;
        }
    }

    private void OnDisable()
    {
        this.MMEventStopListening<UIEvent>();
    }
}
