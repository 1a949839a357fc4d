/*
 * Items, keys, settings and scene objects are built first and joined at the end. The arrow keys
 * become ButtonReferenceSO instances shared by the point's waves, the prompt sprites and the
 * mobile buttons. The point settings tie the fish and the rod to those waves. The FishingManager
 * is wired last to the points' parent, the panel's controller and its layer settings.
 */
using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level 1's fishing: a fishing rod on the ground, a fishing point whose zone starts the minigame (with the rod), the
/// fish it gives, and the fishing panel with its key prompts, time gauge and mobile key buttons.
/// </summary>
public partial class GarsaTo_Dev_Level1
{
    void BuildFishing()
    {
        var rod = Item<InventoryItem>("FishingRod", "Caña de pescar", MainInventory, 1);
        var fish = Item<InventoryItem>("Fish", "Pez", MainInventory, 99);
        availableItems.Add(rod);
        availableItems.Add(fish);
        // Only the rod lies on the ground; the fish comes from the point's givenItem.
        Pickup("FishingRod", rod, 1, new Vector3(3, -3), items).gameObject.AddComponent<PickableItem>();

        // the keys of the waves, with their prompt sprites
        var keys = new Dictionary<string, ButtonReferenceSO>();
        var sprites = ScriptableObject.CreateInstance<SequencerTemplateSettingsSO>();
        sprites.buttonSprites = new List<ButtonSpriteData>();
        foreach (var key in new[] { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow })
        {
            var reference = ScriptableObject.CreateInstance<ButtonReferenceSO>();
            // The name is key.ToString(), for example "UpArrow". The same string keys the
            // dictionary, so both the keys["UpArrow"] lookups below and the button name
            // "FishingButtonUpArrow" come from it.
            reference.buttonName = key.ToString();
            reference.buttonKeyCode = key;
            keys[key.ToString()] = reference;
            sprites.buttonSprites.Add(new ButtonSpriteData
            {
                buttonReference = reference, buttonSprite = new Sprite { name = "key-" + key },
                buttonSelectedSprite = new Sprite { name = "key-" + key + "-selected" },
            });
        }

        var pointSettings = ScriptableObject.CreateInstance<FishingPointSettingsSO>();
        pointSettings.givenItem = fish;
        pointSettings.itemQuantity = 1;
        pointSettings.fishingRod = rod;
        // There are two waves with sequenceTime 4: Up then Left, and Right, Down, Up. The longer
        // one has three keys, the view's maxButtonTemplates.
        pointSettings.fishingData = new List<FishingData>
        {
            new FishingData { sequenceTime = 4, buttonReferences = new List<ButtonReferenceSO> { keys["UpArrow"], keys["LeftArrow"] } },
            new FishingData { sequenceTime = 4, buttonReferences = new List<ButtonReferenceSO> { keys["RightArrow"], keys["DownArrow"], keys["UpArrow"] } },
        };
        var settings = ScriptableObject.CreateInstance<FishingSettingsSO>();
        // Each layer is one bit: if the player's object is on layer 8, the mask is 1 << 8 = 256.
        settings.characterLayerMask = 1 << handleWeapon.gameObject.layer; // the player's layer

        // created before the panel, so that it reaches the mobile buttons before the view hides them
        var manager = Add<FishingManager>("FishingManager");
        var points = Object("FishingPoints").transform;
        var point = Placed<FishingPoint>("FishingPoint", 6, -6, points);
        Set(point, "settings", pointSettings);
        // The handler and the sequence controller sit on the point's own object, beside its
        // settings.
        point.gameObject.AddComponent<FishingHandler>();
        point.gameObject.AddComponent<FishingSequenceController>();
        Zone(point.gameObject, "Pescar", point.StartFishing);
        Set(point.gameObject.AddComponent<FishingPopUp>(), "fishingIcon", Add<SpriteRenderer>("FishingIcon", point.transform).gameObject);

        // ---------- the fishing panel ----------
        var view = Add<FishingUIView>("FishingUI", canvas);
        var ui = view.gameObject.AddComponent<FishingUIController>();
        var panel = Object("FishingPanel", view.transform);
        Set(view, "fishingPanel", panel.transform);
        Set(view, "fishingSequenceCompletedText", Text("FishingMessage", panel.transform));
        var gauge = Add<Image>("FishingTimeGauge", panel.transform);
        gauge.sprite = new Sprite { name = "time-gauge" };
        // The image is Filled, so the gauge's fillAmount changes how much of the sprite shows.
        gauge.type = Image.Type.Filled;
        Set(view, "timeGauge", gauge.gameObject.AddComponent<FishingTimerGauge>());
        var prompts = Object("FishingPrompts", panel.transform);
        Set(view, "templateParent", prompts.transform);
        Set(view, "maxButtonTemplates", 3);
        // This is the single prompt under templateParent. Its key image and effect image each
        // carry SequencerReferences, and it takes the key sprites from the settings built above.
        var prompt = Add<FishingSequenceTemplate>("FishingPrompt", prompts.transform);
        Set(prompt, "_buttonImage", Add<Image>("PromptKey", prompt.transform).gameObject.AddComponent<SequencerReferences>());
        Set(prompt, "_buttonImageEffect", Add<Image>("PromptEffect", prompt.transform).gameObject.AddComponent<SequencerReferences>());
        Set(prompt, "settings", sprites);
        var mobile = Object("FishingMobileButtons", panel.transform);
        Set(view, "mobileFishingButton", mobile.transform);
        // the view's one switch for its mobile buttons: on, as the only way here to press them
        Set(view, "isTesting", true);
        // There are four buttons, one per dictionary entry, each named from its key's name, for
        // example FishingButtonLeftArrow.
        foreach (var key in keys.Values)
        {
            var button = Add<SimulateKeyPress>("FishingButton" + key.buttonName, mobile.transform);
            Set(button, "keyToSimulate", key);
            button.gameObject.AddComponent<Image>().sprite = new Sprite { name = "button-" + key.buttonName };
        }

        // The manager is wired last, once the points, the panel's controller and the layer
        // settings all exist.
        Set(manager, "fishingPointParent", points);
        Set(manager, "fishingUIController", ui);
        Set(manager, "settings", settings);
    }
}
