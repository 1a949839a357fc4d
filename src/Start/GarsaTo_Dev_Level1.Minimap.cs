/*
 * Builds the minimap from settings made in memory and objects made in code, then joins them in a
 * MinimapManager. The manager receives the UI controller, the camera controller, the missions
 * view, the room locations, the quest-location parent, the character icon and the settings. The
 * MinimapUIController sits on the root above the panel and holds the view and the interest
 * handler; PauseGameInputManagerEvent and the map board also point at that UI or its panel. The
 * panel is hidden last. Any later showing other than through SetActiveMinimapPanel runs
 * MinimapView's OnEnable, which raises its opening event.
 */
using System.Linq;
using MoreMountains.TopDownEngine;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>The rooms (stages) of the level, where the player's icon stands on the map: the village around the start
    /// and the meadows of the pads and the train station.</summary>
    static readonly (string name, float x, float y, float width, float height)[] MinimapRooms =
        { ("Aldea", 0, 1.5f, 26, 13), ("Praderas", 25, 10, 22, 8) };

    /// <summary>The minimap, which SwitchWeapon opens and closes: its manager in the Sun kingdom; the camera that centres
    /// on the player's icon (arrows pan it, PageUp/PageDown zoom); the panel with the kingdom's name, the close button,
    /// the player's gender icon at the room the player is in and the missions (the quests with their state's icon, the
    /// SlimCows quest marked at the farmer); a place per teleport pad, whose name shows when clicked or hovered; the
    /// rooms; and a map board whose Interact opens the map (MapInteractor).</summary>
    void BuildMinimap()
    {
        var settings = ScriptableObject.CreateInstance<MinimapSettingsSO>();
        // GetKingdomName indexes this array by (int)KingdomName, so the order must follow the
        // enum's; the manager's SunKingdom reads its entry here.
        settings.kingdomNames = new[] { "Reino del Sol", "Reino del Agua", "Reino de la Tierra", "Reino del Fuego" };
        settings.coolDownToggle = 0.5f;
        settings.movementSpeed = 10;
        // The zoom range, 16 to 48, is four steps of 8. The camera's assetsPPU of 32 below is two
        // steps from each end.
        settings.cameraStepZoom = 8;
        settings.minCameraZoom = 16;
        settings.maxCameraZoom = 48;
        settings.limitX = 6;
        settings.limitY = 4;
        settings.characterLayerMask = LayerManager.PlayerLayerMask;
        settings.minimapZoomIn = KeyCode.PageUp;
        settings.minimapZoomOut = KeyCode.PageDown;
        settings.maleIcon = new Sprite { name = "minimap-male" };
        settings.femaleIcon = new Sprite { name = "minimap-female" };

        var cameraObject = Object("MinimapCamera");
        // A z of -10 puts the camera behind the sprites at z 0, which a Unity camera looking along
        // +z can see.
        cameraObject.transform.position = new Vector3(0, 0, -10);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<PixelPerfectCamera>().assetsPPU = 32;
        var cameraController = cameraObject.AddComponent<MinimapCameraController>();

        // ---------- the panel ----------
        var root = Object("Minimap", canvas).transform;
        var panel = Add<MinimapView>("MinimapPanel", root);
        var opening = ScriptableObject.CreateInstance<MinimapEventSO>();
        // MinimapView's OnEnable raises this exact string through MMGameEvent. Closing the map
        // raises "MinimapClosing" from MinimapUIController.
        opening.eventName = "MinimapOpenning";
        Set(panel, "openingEvent", opening);
        Set(panel, "kingdomNameText", Text("MinimapKingdomName", panel.transform));
        Set(panel, "closeButton", Interactable("MinimapCloseButton", panel.transform, "Cerrar", UIEventTypes.CloseMinimap));
        var pausePanel = Object("MinimapPausePanel", panel.transform);
        // The pause panel starts hidden; the view's SetActivePausePanel shows it.
        pausePanel.SetActive(false);
        Set(panel, "pausePanel", pausePanel);
        // One renderer serves as minimapCharacterIcon and, through its transform, as
        // minimapLevelIcon.
        var icon = Add<SpriteRenderer>("MinimapCharacterIcon", panel.transform);

        var missions = Add<MinimapMissionUIView>("MinimapMissions", panel.transform);
        // The button raises OpenMissionsPanel; the menu beside it starts hidden.
        Set(missions, "openButton", Interactable("MissionsButton", missions.transform, "Misiones", UIEventTypes.OpenMissionsPanel));
        var menu = Object("MissionMenu", missions.transform);
        menu.SetActive(false);
        Set(missions, "missionMenu", menu);
        Set(missions, "missionTitle", Text("MissionTitle", menu.transform));
        Set(missions, "missionParent", Object("MissionList", menu.transform).transform);
        Set(missions, "missionTemplate", MissionTemplate());
        var missionSettings = ScriptableObject.CreateInstance<MinimapMissionSettingsSO>();
        missionSettings.missionTitle = "Misiones";
        missionSettings.backgroundSprite = new Sprite { name = "mission-background" };
        // There is one icon per QuestState, five in all. Each tuple's suffix names its sprite, so
        // QuestState.Active gets "quest-active".
        missionSettings.missionsData = new[] { (QuestState.Unassigned, "unassigned"), (QuestState.Active, "active"),
            (QuestState.ReturnToNPC, "return"), (QuestState.Success, "success"), (QuestState.Failure, "failure") }
            .Select(s => new MinimapMissionData { questState = s.Item1, questStateIcon = new Sprite { name = "quest-" + s.Item2 } }).ToArray();
        Set(missions, "settings", missionSettings);

        var questLocations = Object("MinimapQuestLocations").transform;
        // The reference's Awake copies questName and questMarker into its MinimapData and hides
        // the marker.
        var slimCows = Placed<MinimapQuestLocationReference>("MinimapQuestSlimCows", -9, 3, questLocations);
        var marker = Add<SpriteRenderer>("MinimapQuestSlimCowsMarker", slimCows.transform);
        marker.sprite = new Sprite { name = "quest-marker" };
        Set(slimCows, "questName", "SlimCows");
        Set(slimCows, "questMarker", marker.gameObject);

        // ---------- the places: one per teleport pad, where the pad is ----------
        var interests = Add<MinimapInterestHandler>("MinimapInterests");
        var places = Object("MinimapPlaces", interests.transform).transform;
        Set(interests, "interestLocationParent", places);
        var interestSettings = ScriptableObject.CreateInstance<MinimapInterestSettingsSO>();
        interestSettings.locationPointSprite = new Sprite { name = "place-point" };
        interestSettings.locationNameSprite = new Sprite { name = "place-label" };
        // Here teleportName is an object that has its own teleportName string. Each pad gives one
        // place, named MinimapPlace plus that string.
        foreach (var pad in teleportSettings.teleportData.Select(d => d.teleportName))
        {
            var name = "MinimapPlace" + pad.teleportName;
            var place = Add<MinimapInterestLocation>(name, places);
            // Hover events from this component reach MinimapUIController, which shows or hides the
            // place's name. The controller's Start activates every such component under the
            // handler.
            place.gameObject.AddComponent<MinimapLocationElementInteractable>().SetButtonAction(Action(UIEventTypes.MinimapInterestLocation));
            Set(place, "interestLocationSprite", Add<Image>(name + "Point", place.transform));
            var label = Add<Image>(name + "Label", place.transform);
            Set(place, "interestLocationNameSprite", label);
            Set(place, "interestName", Text(name + "Name", label.transform));
            // GameObject.Find matches only active objects with the exact name, so a pad object
            // named "Teleport" plus the name must exist and be active. Otherwise Find returns null
            // and .transform throws.
            Set(place, "interestTransform", GameObject.Find("Teleport" + pad.teleportName).transform);
            Set(place, "locationSettings", pad);
        }

        var rooms = Object("MinimapRooms").transform;
        // ToArray runs the lazy Select once, so each room's stage and collider are made a single
        // time.
        var locations = MinimapRooms.Select(r =>
        {
            var stage = Placed<MinimapStage>("Room" + r.name, r.x, r.y, rooms);
            var area = stage.gameObject.AddComponent<BoxCollider2D>();
            area.isTrigger = true;
            // The box is centred on the stage. Aldea spans x -13 to 13 and y -5 to 8; Praderas
            // spans x 14 to 36 and y 6 to 14, so the two rooms do not overlap in x.
            area.size = new Vector2(r.width, r.height);
            // The player's icon stands at the stage's own position.
            return new MinimapStageLocation { minimapStage = stage, minimapLocation = stage.transform };
        }).ToArray();

        // The controller is on the root, not the panel, so it stays enabled and keeps listening to
        // UIEvents while the panel is hidden.
        var ui = root.gameObject.AddComponent<MinimapUIController>();
        Set(ui, "minimapView", panel);
        Set(ui, "minimapInterestHandler", interests);
        Set(ui, "interestSettings", interestSettings);

        var manager = Add<MinimapManager>("MinimapManager");
        Set(manager, "minimapUIcontroller", ui);
        Set(manager, "cameraController", cameraController);
        Set(manager, "missionUIview", missions);
        Set(manager, "minimapLocations", locations);
        Set(manager, "minimapQuestLocationParent", questLocations);
        Set(manager, "minimapCharacterIcon", icon);
        Set(manager, "minimapLevelIcon", icon.transform);
        Set(manager, "settings", settings);
        Set(manager, "characterGenderSelected", Asset<CharacterGenderSelectedSO>());
        Set(manager, "currentKingdom", KingdomName.SunKingdom);
        // It gets the same UI controller that the manager holds.
        Set(Add<PauseGameInputManagerEvent>("PauseGameInputManagerEvent"), "minimapUIController", ui);

        // The board is at (30, 11), inside the Praderas box (x 14 to 36, y 6 to 14).
        var board = Placed<MapInteractor>("MapBoard", 30, 11);
        Set(board, "mapUI", panel.gameObject);
        Zone(board.gameObject, "Ver el mapa", board.ShowMap);

        // The panel is hidden after everything under it is built, so the map starts closed.
        panel.gameObject.SetActive(false);
    }

    /// <summary>A quest's entry in the missions menu: a click raises MissionClicked and opens its description.</summary>
    MinimapMissionsTemplate MissionTemplate()
    {
        // The template is kept under prefabs rather than in the mission list.
        var template = Add<MinimapMissionsTemplate>("MissionTemplate", prefabs.transform);
        template.SetButtonAction(Action(UIEventTypes.MissionClicked));
        // Hover-out raises HoverOutMinimap through its own action instance.
        Set(template, "hoverOutAction", Action(UIEventTypes.HoverOutMinimap));
        var templateSettings = ScriptableObject.CreateInstance<MinimapMissionTemplateSettingsSO>();
        templateSettings.minHeight = 40;
        templateSettings.heightScaler = 2;
        Set(template, "settings", templateSettings);
        // The LayoutElement's minHeight matches the settings' minHeight of 40.
        template.gameObject.AddComponent<LayoutElement>().minHeight = 40;
        Set(template, "backgroundMissionIcon", Add<Image>("MissionBackground", template.transform));
        Set(template, "missionText", Text("MissionName", template.transform));
        Set(template, "missionIcon", Add<Image>("MissionIcon", template.transform));
        var description = Object("MissionDescriptionPanel", template.transform);
        description.AddComponent<LayoutElement>();
        var descriptionText = Text("MissionDescription", description.transform);
        // A new sprite asset named "bullet" is made for the description text.
        descriptionText.spriteAsset = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
        descriptionText.spriteAsset.name = "bullet";
        Set(template, "descriptionPanel", description);
        Set(template, "missionDescriptionText", descriptionText);
        return template;
    }

    static ButtonInteractableActionSO Action(UIEventTypes action)
    {
        // Each call makes a new instance, so every place and template gets its own action object.
        var so = ScriptableObject.CreateInstance<ButtonInteractableActionSO>();
        so.buttonAction = action;
        return so;
    }
}
