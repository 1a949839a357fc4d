using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>The teleport pads: each one's name (the key of its panel button, its saved state and its place) and where
    /// it stands. The first two have their own interior sound.</summary>
    static readonly (string name, float x, float y)[] TeleportPads = { ("Bosque", 13, 7), ("Lago", 23, 7), ("Colina", 18, 13) };

    /// <summary>The pads' settings: one entry per name of TeleportPads, in that order, all locked at the start.</summary>
    TeleportSettingsSO teleportSettings;

    /// <summary>The teleport pads: Interact on one (by day) unlocks it and opens the panel of the unlocked pads; a pick
    /// moves the player there a second later. The interior sound follows the pad that moved the player last.</summary>
    void BuildTeleports()
    {
        teleportSettings = ScriptableObject.CreateInstance<TeleportSettingsSO>();
        teleportSettings.fadeID = 1;
        teleportSettings.teleportData = new List<TeleportData>();

        var manager = Add<TeleportManager>("TeleportManager");
        var panel = Add<TeleporterUIView>("TeleportPanel", canvas);
        var frame = Object("TeleportFrame", panel.transform);
        UIText("TeleportTitle", frame.transform, "¿A dónde quieres ir?");
        var buttons = Object("TeleportButtons", frame.transform).transform;
        Set(panel, "teleportCanvas", frame.transform);
        Set(panel, "teleportButtonParent", buttons);
        Set(panel, "teleportButtonTemplate", Object("TeleportButtonTemplate", prefabs.transform).transform);
        Set(panel, "closeTeleportFrame", UIButton("CloseTeleportButton", frame.transform, "Cerrar"));
        var panelController = panel.gameObject.AddComponent<TeleporterUIController>();
        Set(panelController, "teleportButtonParent", buttons);

        var pads = Object("TeleportPads").transform;
        var padList = new List<TeleporterOnLevelsExtended>();
        foreach (var (padName, x, y) in TeleportPads)
        {
            var teleportName = ScriptableObject.CreateInstance<TeleportNameSO>();
            teleportName.name = teleportName.teleportName = padName;
            teleportSettings.teleportData.Add(new TeleportData { teleportName = teleportName, teleportID = teleportSettings.teleportData.Count });

            var pad = Placed<TeleporterOnLevelsExtended>("Teleport" + padName, x, y, pads);
            padList.Add(pad);
            pad.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            pad.ButtonPromptText = "Teletransportarse";
            Set(pad, "teleportReference", teleportName);
            pad.gameObject.AddComponent<TeleporterTimeElement>();
            // the scene's UnityEvents: the pad becomes the current and an unlocked one, then the panel opens
            pad.OnActivation.AddListener(() =>
            {
                manager.SetCurrentTeleport(pad);
                manager.SetActiveTeleport(teleportName);
                MMGameEvent.Trigger("TeleportEntered");
            });
            pad.OnExit.AddListener(() => MMGameEvent.Trigger("TeleportExited"));

            var button = Add<TeleportButton>("TeleportButton" + padName, buttons);
            UIText("TeleportButton" + padName + "Text", button.transform, padName);
            Set(button, "teleportReference", teleportName);
            Set(button, "textBox", UIText("TeleportName" + padName, button.transform, padName).gameObject);
        }
        Set(manager, "teleporterUIController", panelController);
        Set(manager, "inventoryInputManager", inventoryInput);
        Set(manager, "teleporPointsParent", pads);
        Set(manager, "settings", teleportSettings);

        // the pads work by day only
        Set(Add<TimeOfDayLevelEventsHandler>("TeleportTimeEvents"), "timeEventElements", padList.Select(p => p.transform).ToArray());

        var ambience = Add<AudioSoundManager>("InteriorAmbience");
        ambience.gameObject.AddComponent<AudioSource>().loop = true;
        Set(ambience, "teleporters", padList.ToArray<Teleporter>());
        Set(ambience, "audioClips", TeleportPads.Take(2).Select(p => new AudioClip { name = "interior-" + p.name }).ToArray());
    }
}
