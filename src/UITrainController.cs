/*
 * Handles train-travel UI events. Each Travel event stores a scene name and entry-point index on
 * the GoToLevelEntryPoint and opens the confirm screen with that kingdom's name.
 * ConfirmDestination then checks the player's coin inventory and either shows a warning or
 * travels. The coin inventory is looked up on the first destination choice, so ConfirmDestination
 * depends on a Travel event having arrived first.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UITrainController : ControllerBase, MMEventListener<UIEvent>
{
    #region INSPECTOR
    [Header("Dependencies")]
    [SerializeField]
    protected UITrainView UITrainView;

    [SerializeField]
    private GoToLevelEntryPoint goToLevelEntryPoint;

    [SerializeField]
    private BlacksmithSettingsSO settings;
    #endregion

    private Inventory _coinInventory;
    private Character _character;
    public override void OnDisable()
    {
        this.MMEventStopListening<UIEvent>();
    }

    public override void OnEnable()
    {
        this.MMEventStartListening<UIEvent>();
    }

    private void Start()
    {

    }

    public void SetDestinationData(string _levelName, int pointIndex, KingdomName kingdomName)
    {
        _character = LevelManager.Instance.Players[0];
        string playerId = _character.PlayerID;
        if (_coinInventory == null)
        {
            // The inventory is found by name and player ID once and then cached, and later calls
            // reuse it without checking the player ID again.
            _coinInventory = Inventory.FindInventory(settings.coinsInventoryName, playerId);
        }
        goToLevelEntryPoint.LevelName = _levelName;
        goToLevelEntryPoint.PointOfEntryIndex = pointIndex;
        this.UITrainView.ShowConfirmScreen(kingdomName.ToString());
    }

    public void ConfirmDestination()
    {
        // A quantity of zero or less blocks travel. The coins are only checked here, and nothing
        // is deducted.
        if(_coinInventory.GetQuantity(settings.coins.ItemID) <= 0)
        {
            this.UITrainView.ShowWarningMessage();
            return;
        }
        goToLevelEntryPoint.GoToNextLevel();
    }

    public void OnMMEvent(UIEvent eventType)
    {
        switch(eventType.EventType)
        {
            case (UIEventTypes.TravelToEarth):
            SetDestinationData("GarsaTo_Dev_Level3", 0, KingdomName.EarthKingdom);
            break;
            case (UIEventTypes.TravelToFire):
            SetDestinationData("GarsaTo_Dev_Level5", 0,KingdomName.FireKingdom);
            break;
            case (UIEventTypes.TravelToSun):
            // The second argument selects the arrival point in the target scene. For example, the
            // Sun kingdom arrives at entry point 2 and Earth at 0.
            SetDestinationData("GarsaTo_Dev_Level1", 2, KingdomName.SunKingdom);
            break;
            case (UIEventTypes.TravelToWater):
            SetDestinationData("GarsaTo_Dev_Level2", 3, KingdomName.WaterKingdom);
            break;
            case (UIEventTypes.ConfirmDestination):
            ConfirmDestination();
            break;
            case (UIEventTypes.Close):
                {
                    this.UITrainView.CloseConfirmScreen();
                    break;
                }
        }
    }
}
