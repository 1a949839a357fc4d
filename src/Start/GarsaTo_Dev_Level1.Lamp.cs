using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>
    /// An oil lamp and oil on the ground, the light equipment inventory and its display, the player's light (a Light2D
    /// child that turns with the facing, lit by CharacterLighting while the lamp is equipped) and the HUD's fuel bar.
    /// </summary>
    void BuildLamp()
    {
        const string LightInventory = "KoalaLightInventory";
        var lamp = Item<LightingItem>("Lamp", "Lámpara de aceite", MainInventory, 1);
        lamp.Equippable = true;
        lamp.TargetEquipmentInventoryName = LightInventory;
        var oil = Item<OilLightingItem>("Oil", "Aceite", MainInventory, 10);
        oil.Usable = true;
        availableItems.Add(lamp);
        availableItems.Add(oil);
        Pickup("Lamp", lamp, 1, new Vector3(-20, -2), items).gameObject.AddComponent<PickableItem>();
        Pickup("Oil", oil, 2, new Vector3(-17, -2), items).gameObject.AddComponent<PickableItem>();
        AddInventory(LightInventory, 1, Inventory.InventoryTypes.Equipment, mainInventory.transform.parent);
        Display(LightInventory, inventoryPanel);

        var player = handleWeapon.gameObject;
        var light = Add<Light2D>("PlayerLight", player.transform);
        light.intensity = 0; // dark until the lamp burns
        var settings = ScriptableObject.CreateInstance<CharacterLightSettingsSO>();
        settings.minLightValue = 0;
        settings.maxLightValue = 1; // the fuel is the light's intensity
        settings.maxInnerRadius = 0.5f;
        settings.timeEquipingLight = 1;
        settings.dropValueMultiplier = 0.1f; // a full lamp burns for 10 seconds
        settings.addValueMultiplier = 0.5f; // and refills in 2
        settings.limitToRechargeFuel = 0.25f;
        settings.oilFuelItem = oil;
        settings.lightItem = lamp;
        var lighting = player.AddComponent<CharacterLighting>();
        Set(lighting, "lampLight", light);
        Set(lighting, "settings", settings);
        Set(clock, "lampLight", light);

        // a spot light points along its y axis
        var orientation = player.AddComponent<CharacterLightOrientation>();
        Set(orientation, "coneOfVision", light.transform);
        Set(orientation, "lightPositions", new List<LightPositionerData>
        {
            new LightPositionerData { direction = Character.FacingDirections.North, angle = new Vector3(0, 0, 0) },
            new LightPositionerData { direction = Character.FacingDirections.West, angle = new Vector3(0, 0, 90) },
            new LightPositionerData { direction = Character.FacingDirections.South, angle = new Vector3(0, 0, 180) },
            new LightPositionerData { direction = Character.FacingDirections.East, angle = new Vector3(0, 0, 270) },
        });

        var fuelBar = Add<Image>("FuelBar", hudGroup.transform);
        fuelBar.sprite = new Sprite { name = "fuel" };
        fuelBar.type = Image.Type.Filled;
        fuelBar.fillAmount = 0;
        guiExtended.FuelBars = new[] { fuelBar };
    }
}
