using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>The train station of this level, the Sun kingdom's (the train's stations are its kingdoms).</summary>
    static readonly (KingdomName kingdom, float x, float y) TrainStation = (KingdomName.SunKingdom, 18, 9.5f);

    /// <summary>The train: Interact at the station (saved as reached on the next save) shows one button per other kingdom;
    /// a pick shows the confirm screen with its name; confirming loads that kingdom's level at its point of entry, but
    /// a player with no coins gets the warning and stays.</summary>
    void BuildTrain()
    {
        // the train's own stations' settings: one per kingdom; ids from 1, as 0 is the current station's before any is entered
        var stations = ScriptableObject.CreateInstance<TeleportSettingsSO>();
        stations.teleportData = System.Enum.GetValues(typeof(KingdomName)).Cast<KingdomName>().Select(k =>
        {
            var stationName = ScriptableObject.CreateInstance<TeleportNameSO>();
            stationName.name = stationName.teleportName = k.ToString();
            return new TeleportData { teleportName = stationName, teleportID = (int)k + 1 };
        }).ToList();
        var trainManager = Add<TrainManager>("TrainManager");
        Set(trainManager, "settings", stations);
        Set(trainManager, "persistent", true);

        var view = Add<UITrainView>("TrainView", canvas);
        view.kingdomName = TrainStation.kingdom;
        var frame = Object("TrainFrame", view.transform); // the first child: the view shows and hides it
        UIText("TrainTitle", frame.transform, "Tren: elige un reino");
        Set(view, "buttonsContainer", Object("TrainButtons", frame.transform).transform);
        Set(view, "levelBtn", TrainButton("TrainKingdomButton", prefabs.transform, null));
        // ordered Earth, Fire, Sun, Water, as the view maps them
        Set(view, "buttonsActions", new[] { UIEventTypes.TravelToEarth, UIEventTypes.TravelToFire, UIEventTypes.TravelToSun, UIEventTypes.TravelToWater }
            .Select(e => TrainAction(e.ToString(), e)).ToArray());
        var confirm = Object("TrainConfirm", frame.transform);
        Set(view, "confirmScreen", (RectTransform)confirm.transform);
        Set(view, "kingdomTargetText", UIText("TrainDestination", confirm.transform));
        Set(view, "warningText", UIText("TrainWarning", confirm.transform, "No tienes monedas para viajar"));
        Set(view, "confirmScreenBtns", new[]
        {
            TrainButton("TrainConfirmButton", confirm.transform, TrainAction("Viajar", UIEventTypes.ConfirmDestination)),
            TrainButton("TrainCancelButton", confirm.transform, TrainAction("Cancelar", UIEventTypes.Close)),
        });

        var coins = ScriptableObject.CreateInstance<BlacksmithSettingsSO>();
        coins.coinsInventoryName = CoinInventory;
        coins.coins = coin;
        var controller = Add<UITrainController>("TrainController");
        Set(controller, "UITrainView", view);
        Set(controller, "goToLevelEntryPoint", Add<GoToLevelEntryPoint>("TrainDestination"));
        Set(controller, "settings", coins);

        // the scene's UnityEvents: the station is the current one, then the view opens; leaving closes it
        var station = Placed<ButtonActivated>("TrainStation", TrainStation.x, TrainStation.y);
        station.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        station.ButtonPromptText = "Tomar el tren";
        station.OnActivation.AddListener(() =>
        {
            trainManager.SetCurrentTeleport((int)TrainStation.kingdom + 1);
            MMGameEvent.Trigger("TrainEntered");
        });
        station.OnExit.AddListener(() => MMGameEvent.Trigger("TrainExited"));
    }

    static ButtonInteractableActionSO TrainAction(string label, UIEventTypes action)
    {
        var so = ScriptableObject.CreateInstance<ButtonInteractableActionSO>();
        so.actionName = label;
        so.buttonAction = action;
        return so;
    }

    /// <summary>A button that labels itself with its action's name.</summary>
    static ButtonTextElementInteractable TrainButton(string name, Transform parent, ButtonInteractableActionSO action)
    {
        var button = Add<ButtonTextElementInteractable>(name, parent);
        button.SetButtonAction(action);
        Text(name + "Text", button.transform);
        return button;
    }
}
