/*
 * Builds the part of every level scene that the levels share, then lets the level add its own
 * part. Build runs BuildBase, then the subclass's BuildLevel, and only then deactivates the pause
 * screen and prefabs. That way anything a level parents under prefabs is also hidden and used only
 * as a template. BuildBase goes from managers to items, player, inventories, HUD, inventory panel,
 * alerts, pause menu, saving and the exit dialog, each step using objects made earlier. Its fields
 * hand those objects to the level's partial files. Saving runs through game events found by name,
 * "Save" and "Load", which GameEvent creates and GameEventResponse listens for.
 */
using System.Collections.Generic;
using GallaTix.GarsaTo.Entities;
using GallaTix.GarsaTo.Gameplay;
using GallaTix.GarsaTo.Handlers;
using GallaTix.GarsaTo.UI;
using MoreMountains.Feedbacks;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using PixelCrushers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What every level scene rests on, built once for all of them: the managers, the items, the player with its
/// inventories (main, weapon, armour, coins, keys), the HUD (clock, day/night icon, coins, health bar), the money and
/// the clock, the inventory panel, the pick-up alerts and the pause menu with its controls panel and audio sliders; the bed that saves, the storage icons,
/// the local save of the player's data, the player's position saver and the exit dialog. Each level adds its own
/// objects in BuildLevel; the parents Items, Chests and NPCs are the local save's.
/// </summary>
public abstract partial class LevelBase : SceneFile
{
    /// <summary>
    /// Items, displays, details and the player's CharacterInventoryExtended find their inventories
    /// by these names, so the strings must match exactly.
    /// </summary>
    protected const string MainInventory = "KoalaMainInventory", WeaponInventory = "KoalaWeaponInventory",
        ArmorInventory = "KoalaArmorInventory", CoinInventory = "KoalaCoinInventory", KeyInventory = "KoalaKeyInventory";

    // What the levels' own objects join to.
    protected InventoryItem coin, orcCoin;
    /// <summary>
    /// The potion, sword and armor are the three items listed in availableItems.
    /// </summary>
    protected InventoryEngineHealth potion;
    protected WeaponInventory sword;
    protected ArmorItemExtended armor;
    /// <summary>Templates that Instantiate copies (dropped items, alerts, the equipped weapon); hidden at the end.</summary>
    protected GameObject prefabs;
    /// <summary>
    /// items, chests and npcs are the parents the local save reads; canvas holds all the UI.
    /// </summary>
    protected Transform canvas, items, chests, npcs, inventoryPanel;
    protected CanvasGroup hudGroup;
    protected CharacterHandleWeapon handleWeapon;
    protected InventoryExtended mainInventory;
    /// <summary>
    /// Created before the LevelManager in BuildBase; see the comment there.
    /// </summary>
    protected TimeOfDayHandler clock;
    protected TimeOfDayLevelEventsHandler timeEvents;
    protected MoneyHandler money;
    protected LocalStorageHandler localStorage;
    protected BedController bed;
    protected InventoryInputManager inventoryInput;
    protected LevelManager levelManager;
    /// <summary>The items that the local save restores into the main inventory.</summary>
    protected List<InventoryItem> availableItems;
    /// <summary>
    /// Starts with an empty mainMissions list and reads the main inventory.
    /// </summary>
    protected MissionsManager missions;
    protected UI_Quests uiQuests;
    protected GUIManagerExtended guiExtended;
    /// <summary>
    /// Set by BuildBase and used by BuildPauseMenuButtons, which must therefore run after it.
    /// </summary>
    GameObject pauseScreen;

    public override void Build()
    {
        BuildBase();
        BuildLevel();
        // Hidden only after BuildLevel, so everything added to these objects is built while they
        // are active.
        pauseScreen.SetActive(false);
        prefabs.SetActive(false);
    }

    /// <summary>The level's own objects.</summary>
    protected abstract void BuildLevel();

    void BuildBase()
    {
        // Opened from the main menu the menu's persistence manager is kept (this one destroys itself); opened directly
        // the level has its own. First, so that every saver's folder is this user's.
        Add<MMPersistanceManagerExtended>("MMPersistenceManager").loginDataSO = Asset<LoginDataSO>();
        // Opened from the login scene the login's API queue is kept (this one destroys itself); opened directly
        // the level has its own, which reads the stored tokens.
        Add<ApiManager>("ApiManager").enviroment = Asset<EnviromentSO>();
        // Makes the new EventSystem the current one for UI input.
        EventSystem.current = Add<EventSystem>("EventSystem");
        // The clock starts before the LevelManager raises "Load": a time loaded at night raises the night event at the
        // clock's next step, once every part of the level has started (the investments settle on it).
        clock = Add<TimeOfDayHandler>("TimeOfDayHandler");
        // EntryPoint fills this manager's PointsOfEntry.
        levelManager = Add<LevelManager>("LevelManager");
        Add<InputManager>("InputManager");

        // Made before the items, because their pickup templates are parented to it.
        prefabs = Object("Prefabs");

        // ---------- items ----------
        coin = Item<InventoryItem>("Coin", "Moneda", CoinInventory, 99999);
        // Both coin kinds share the coin inventory, whose two slots hold one stack of each, up to
        // 99999 apiece.
        orcCoin = Item<InventoryItem>("Orc_Coin", "Moneda orco", CoinInventory, 99999);
        // Up to ten per stack in the main inventory.
        potion = Item<InventoryEngineHealth>("Potion", "Poción", MainInventory, 10);
        potion.Usable = true;
        potion.HealthBonus = 25;
        potion.Description = "Recupera 25 de vida";
        // The template for a dropped potion: a pickup of one potion at the origin of prefabs.
        potion.Prefab = Pickup("PotionPickup", potion, 1, Vector3.zero, prefabs.transform).gameObject;

        // The sword's own hit reaches no layer: while it is in use CharacterBattle's damage sensor deals the game's
        // (LevelBase.Fighting); its damage is the attack that the profile shows and the boost food raises.
        var weapon = Add<MeleeWeapon>("SwordWeapon", prefabs.transform);
        // Equal bounds make the weapon's own damage a fixed 10.
        weapon.MinDamageCaused = weapon.MaxDamageCaused = 10;
        weapon.TargetLayerMask = 0;
        sword = Item<WeaponInventory>("Sword", "Espada", MainInventory, 1);
        sword.Equippable = true;
        sword.Usable = true; // using it sets the attack level (CharacterBattle.DamageLevel) to its weaponDamage
        // Not consumed on use, so the sword stays after Usable is triggered.
        sword.Consumable = false;
        sword.ItemClass = ItemClasses.Weapon;
        // Equipping it moves it into the one-slot weapon inventory.
        sword.TargetEquipmentInventoryName = WeaponInventory;
        sword.EquippableWeapon = weapon;
        sword.weaponDamage = 10;
        sword.Prefab = Pickup("SwordPickup", sword, 1, Vector3.zero, prefabs.transform).gameObject;

        armor = Item<ArmorItemExtended>("Armor", "Armadura", MainInventory, 1);
        armor.Equippable = true;
        armor.ItemClass = ItemClasses.Armor;
        armor.TargetEquipmentInventoryName = ArmorInventory;
        // The armor index that this item equips.
        armor.ArmorIndex = 1;
        armor.Prefab = Pickup("ArmorPickup", armor, 1, Vector3.zero, prefabs.transform).gameObject;
        // Handed to the local save below.
        availableItems = new List<InventoryItem> { potion, sword, armor };

        items = Object("Items").transform;
        chests = Object("Chests").transform;
        npcs = Object("NPCs").transform;

        // ---------- player and inventories ----------
        handleWeapon = BuildPlayer();
        BuildPlayerFighting();
        var inventories = Object("Inventories").transform;
        // The main inventory's items are kept by the local save, written on "Save" (LocalStorageHandler restores them at
        // the start, as it does the attack level); the other inventories save on "Save" and load on "Load".
        mainInventory = AddInventory(MainInventory, 8, Inventory.InventoryTypes.Main, inventories);
        mainInventory.Persistent = false;
        // Slot counts: the weapon and armor inventories hold one item each, the coins two stacks,
        // the keys four.
        AddInventory(WeaponInventory, 1, Inventory.InventoryTypes.Equipment, inventories);
        AddInventory(ArmorInventory, 1, Inventory.InventoryTypes.Equipment, inventories);
        AddInventory(CoinInventory, 2, Inventory.InventoryTypes.Main, inventories);
        AddInventory(KeyInventory, 4, Inventory.InventoryTypes.Main, inventories);

        canvas = Object("Canvas").transform;

        // ---------- HUD ----------
        hudGroup = Group("HUD", canvas);
        var hudView = hudGroup.gameObject.AddComponent<HUDView>();
        var hud = hudGroup.gameObject.AddComponent<HUDController>();
        Set(hud, "hudView", hudView);
        Set(hudView, "timeOfDayText", Text("TimeText", hudGroup.transform));
        // The icon starts with the day sprite; the view has both day and night sprites to switch
        // between.
        var day = new Sprite { name = "day" };
        var icon = Add<Image>("DayNightIcon", hudGroup.transform);
        icon.sprite = day;
        Set(hudView, "iconDayAndNight", icon);
        Set(hudView, "iconDay", day);
        Set(hudView, "iconNight", new Sprite { name = "night" });
        Set(hudView, "coinText", Text("CoinsText", hudGroup.transform));
        Set(hudView, "orcCoinText", Text("OrcCoinsText", hudGroup.transform));
        // One bar serves as GUIManager's health bar and as the profile's progressBar.
        var healthBar = Add<MMProgressBar>("HealthBar", hudGroup.transform);
        // Its click opens the controls panel through the pause controller, and its transform is
        // guiExtended's pauseButton.
        var pauseButton = Button("PauseButton", hudGroup.transform, "Pausa");

        // Reads the two coin items and reports to the same HUDController as the clock.
        money = Add<MoneyHandler>("MoneyHandler");
        Set(money, "hudController", hud);
        Set(money, "coinReference", coin);
        Set(money, "orcCoinReference", orcCoin);

        Set(clock, "hudController", hud);
        Set(clock, "initialTime", 8 * 60); // 08:00; a minute of the clock is an hour of the day
        Set(clock, "timeCountingMultiplier", 1);
        Set(clock, "_NightColour", new Color(0.3f, 0.3f, 0.5f));
        // Persistent, so it takes part in the "Save"/"Load" events.
        Set(clock, "persistent", true);
        timeEvents = Add<TimeOfDayLevelEventsHandler>("TimeOfDayLevelEventsHandler");

        // ---------- inventory panel ----------
        var panel = Group("InventoryPanel", canvas);
        inventoryPanel = panel.transform;
        // The panel starts fully transparent; the inventory input manager has it as its container.
        panel.alpha = 0;
        // The main display is the input manager's target, and the weapon display goes to the
        // profile.
        var mainDisplay = Display(MainInventory, panel.transform);
        var weaponDisplay = Display(WeaponInventory, panel.transform);
        Display(ArmorInventory, panel.transform);

        var itemDetails = Add<InventoryDetails>("ItemDetails", panel.transform);
        // Details chooses the quantity text's name from the prefix: "Item" gives ItemQuantity,
        // "Weapon" gives WeaponDamage, and "Armor" gives ArmorValue.
        Details(itemDetails, MainInventory, "Item");
        var weaponDetails = Add<InventoryDetailsWeaponExtended>("WeaponDetails", panel.transform);
        Details(weaponDetails, WeaponInventory, "Weapon");
        Set(weaponDetails, "attackText", UIText("WeaponAttack", weaponDetails.transform));
        Details(Add<InventoryDetailsArmorExtended>("ArmorDetails", panel.transform), ArmorInventory, "Armor");

        // The profile's texts and bar show health, attack and the equipped weapon's name, and it
        // reads currentWeapon from the player.
        var profileView = Add<CashProfileView>("CashProfile", panel.transform);
        Set(profileView, "healthTxt", UIText("ProfileHealth", profileView.transform));
        var profile = profileView.gameObject.AddComponent<CashProfileController>();
        Set(profile, "cashProfileView", profileView);
        Set(profile, "attackText", UIText("ProfileAttack", profileView.transform));
        Set(profile, "weaponNameText", UIText("ProfileWeaponName", profileView.transform));
        Set(profile, "currentWeapon", handleWeapon);
        Set(profile, "progressBar", healthBar);
        Set(profile, "weaponInventoryDisplay", weaponDisplay);

        inventoryInput = Add<InventoryInputManager>("InventoryInputManager");
        inventoryInput.TargetInventoryContainer = panel;
        inventoryInput.TargetInventoryDisplay = mainDisplay;
        var selection = Add<InventorySelectionHandler>("InventorySelectionHandler");

        // ---------- alerts ----------
        var alert = Add<AlertUI>("Alert", prefabs.transform);
        Set(alert, "alertText", UIText("AlertText", alert.transform));
        Set(alert, "alertIcon", Add<Image>("AlertIcon", alert.transform));
        Set(alert, "animator", alert.gameObject.AddComponent<Animator>());
        var alerts = Add<AlertsUIManager>("Alerts", canvas);
        Set(alerts, "alertPrefab", alert.gameObject);
        Set(alerts, "alertContainer", alerts.transform);
        Set(alerts, "startLine", Add<Image>("AlertsLine", alerts.transform));

        // ---------- pause menu ----------
        pauseScreen = Object("PauseScreen", canvas);
        UIText("PauseTitle", pauseScreen.transform, "Pausa");
        // Needs pauseScreen and inventoryPanel, both already set at this point.
        BuildPauseMenuButtons();
        var controlsButton = Button("ControlsButton", pauseScreen.transform, "Controles");
        // Interactable uses each label as the action name too.
        var audioButton = Interactable("AudioButton", pauseScreen.transform, "Sonido", UIEventTypes.OpenAudio);
        var quitButton = Interactable("QuitButton", pauseScreen.transform, "Salir", UIEventTypes.CloseGame);

        var controlsPanel = Group("ControlsPanel", pauseScreen.transform);
        // Starts transparent; the pause controller and the tutorial control it.
        controlsPanel.alpha = 0;
        var tutorialView = controlsPanel.gameObject.AddComponent<TutorialView>();
        var keyboard = Group("KeyboardControls", controlsPanel.transform);
        UIText("MoveControls", keyboard.transform, "Caminar: flechas");
        UIText("InventoryControls", keyboard.transform, "Inventario: I (usar: Fin, equipar: Inicio, soltar: Supr)");
        Set(tutorialView, "backgroundCanvasGroup", controlsPanel);
        Set(tutorialView, "platformCanvasGroup", keyboard);
        // The mobile group is left empty; only keyboard controls are written.
        Set(tutorialView, "mobileCanvasGroup", Group("MobileControls", controlsPanel.transform));
        Set(tutorialView, "closeBtn", Button("CloseControlsButton", controlsPanel.transform, "Cerrar"));
        var tutorial = controlsPanel.gameObject.AddComponent<TutorialController>();
        Set(tutorial, "tutorialView", tutorialView);

        var soundFrame = Object("SoundFrame", pauseScreen.transform);
        var closeAudioButton = Interactable("CloseAudioButton", soundFrame.transform, "Volver", UIEventTypes.CloseAudio);
        var audio = Add<UIAudioController>("UIAudioController");
        Set(audio, "soundFrame", soundFrame.transform);
        // The Sonido button and the Volver button both belong to the audio controller's buttons.
        Set(audio, "soundButtons", new BaseElementInteractable[] { audioButton, closeAudioButton });
        // Three sliders, for the Master, Music and Sfx tracks, each ranging from 0 to 1.
        Set(audio, "audioButtons", new[]
        {
            AudioSlider("Master", "General", MMSoundManager.MMSoundManagerTracks.Master, soundFrame.transform),
            AudioSlider("Music", "Música", MMSoundManager.MMSoundManagerTracks.Music, soundFrame.transform),
            AudioSlider("Sfx", "Efectos", MMSoundManager.MMSoundManagerTracks.Sfx, soundFrame.transform),
        });

        var gui = Add<GUIManager>("GUIManager");
        gui.PauseScreen = pauseScreen;
        gui.HealthBars = new[] { healthBar };
        guiExtended = Add<GUIManagerExtended>("GUIManagerExtended");
        guiExtended.canvasGroupHUD = hudGroup;
        // An empty array: no mobile HUD buttons.
        guiExtended.buttonMobileHUD = new CanvasGroup[0];
        guiExtended.pauseButton = pauseButton.transform;

        var pause = Add<PauseMenuController>("PauseMenuController");
        Set(pause, "inventorySelectionHandler", selection);
        Set(pause, "closeGameButton", quitButton);
        Set(pause, "tutorialView", tutorialView);
        Set(pause, "inventoryInputManager", inventoryInput);
        Set(pause, "_controlsPanel", controlsPanel);
        Set(pause, "loginSceneName", "Login");
        // The HUD pause button calls ShowControlsPanel; the menu's controls button calls
        // HandleControlsPanel and then enables the tutorial, in that listener order.
        pauseButton.onClick.AddListener(pause.ShowControlsPanel);
        controlsButton.onClick.AddListener(pause.HandleControlsPanel);
        controlsButton.onClick.AddListener(() => tutorial.SetEnableTutorial(true));

        var breaks = Add<PauseGameEventListener>("PauseGameEventListener");
        // Names that match the action names EventButton gives the Inventory and Close buttons,
        // "inventoryOpenning" and "inventoryClosing".
        Set(breaks, "inventoryOpenEvent", GameEvent("inventoryOpenning"));
        Set(breaks, "inventoryClosesEvent", GameEvent("inventoryClosing"));
        Add<InventoryEventListener>("InventoryEventListener");
        Add<HealthEventListener>("HealthEventListener");

        // ---------- saving ----------
        var icons = Add<StorageIconsController>("StorageIcons", hudGroup.transform);
        Set(icons, "localView", StorageIcon("LocalStorageIcon", "local", icons.transform));
        Set(icons, "cloudView", StorageIcon("CloudStorageIcon", "cloud", icons.transform));

        // The quest message panel starts inactive and is shared with the local save through
        // uiQuests.
        var quests = uiQuests = Add<UI_Quests>("QuestMessages", canvas);
        var questPanel = Object("QuestPanel", quests.transform);
        Set(quests, "questsPanel", (RectTransform)questPanel.transform);
        Set(quests, "questText", UIText("QuestText", questPanel.transform));
        questPanel.SetActive(false);

        // saved on "Save" as the coin inventory is: where the player is
        Set(Add<ElementPositionSaver>("PlayerPositionSaver"), "elementsToSaveState", new[] { handleWeapon.transform });

        missions = Add<MissionsManager>("MissionsManager");
        Set(missions, "mainMissions", new List<Mission>());
        Set(missions, "gameInventory", mainInventory);
        var equipables = Add<EquipablesHandler>("EquipablesHandler");
        Set(equipables, "defaultItems", new InventoryItem[0]);
        // Reads the clock, money, missions, main inventory, equipables, quest messages and the
        // three parents set above.
        localStorage = Add<LocalStorageHandler>("LocalStorageHandler");
        Set(localStorage, "availableItems", availableItems);
        Set(localStorage, "timeOfDayHandler", clock);
        Set(localStorage, "moneyHandler", money);
        Set(localStorage, "missionsManager", missions);
        Set(localStorage, "inventory", mainInventory);
        Set(localStorage, "equipablesHandler", equipables);
        Set(localStorage, "uiQuests", quests);
        Set(localStorage, "chestsParent", chests);
        Set(localStorage, "npcsParent", npcs);
        Set(localStorage, "pickableItemsParent", items);

        // Every save ("Save": the sleep, the autosaves, the level's end) also writes the local save.
        OnGameEvent(localStorage.gameObject, "Save", localStorage.SaveAllGame);
        // The bed: Interact in its zone sleeps; its fade's end is the save.
        bed = Placed<BedController>("Bed", 6, 0);
        var sleepFeedback = Add<MMF_Player>("SleepFeedback", bed.transform);
        Set(bed, "timeOfDayHandler", clock);
        // The bed's save methods live on its own object.
        Set(bed, "saveSystemMethods", bed.gameObject.AddComponent<SaveSystemMethods>());
        Set(bed, "feedback", sleepFeedback);
        Set(bed, "slotSelectorSO", Asset<SaveSlotSelectorSO>());
        Zone(bed.gameObject, "Dormir", bed.SetSleep);

        // Holds the "Save" and "Load" events as new assets looked up by name, the same names the
        // local save and the persistent parts answer to.
        var saveData = Add<SaveDataManager>("SaveDataManager");
        Set(saveData, "saveGameEventReference", GameEvent("Save"));
        Set(saveData, "loadGameEventReference", GameEvent("Load"));

        // ---------- exit dialog: saves in the cloud, then quits ----------
        var exitView = Add<ExitView>("ExitDialog", canvas);
        Set(exitView, "titleText", UIText("ExitTitle", exitView.transform, "¿Guardar y salir del juego?"));
        var exitButtons = Object("ExitButtons", exitView.transform);
        Set(exitView, "buttons", exitButtons.transform);
        // The dialog's save and cancel buttons call the view directly; the HUD's Salir button
        // opens the dialog through the controller.
        UIButton("ExitSaveButton", exitButtons.transform, "Guardar y salir").onClick.AddListener(exitView.EditorExitAndSaveButtonPressed);
        UIButton("ExitCancelButton", exitButtons.transform, "Cancelar").onClick.AddListener(exitView.EditorCancelButtonPressed);
        var exit = Add<ExitController>("ExitController");
        Set(exit, "exitView", exitView);
        UIButton("ExitButton", hudGroup.transform, "Salir").onClick.AddListener(exit.EditorExitPressed);
    }

    /// <summary>The player character: movement, pause, health, inventories, weapon and the gendered models.</summary>
    protected static CharacterHandleWeapon BuildPlayer()
    {
        // Tagged Player and placed on the player layer.
        var player = Object("New_Player_Cash");
        player.tag = "Player";
        player.layer = LayerManager.PlayerLayer;
        var character = player.AddComponent<Character>();
        character.CharacterType = Character.CharacterTypes.Player;
        character.PlayerID = "Player1";
        player.AddComponent<BoxCollider2D>();
        player.AddComponent<TopDownController2D>();
        player.AddComponent<CharacterMovement>();
        player.AddComponent<CharacterOrientation2DWeaponHandler>();
        player.AddComponent<CharacterPause>();
        var health = player.AddComponent<CharacterHealth>();
        // Starts at 60 of a possible 100.
        health.InitialHealth = 60;
        health.MaximumHealth = 100;
        var damageFeedbacks = Add<MMF_Player>("DamageFeedbacks", player.transform);
        // Taking damage plays a flicker.
        damageFeedbacks.FeedbacksList.Add(new MMF_Flicker());
        health.DamageMMFeedbacks = damageFeedbacks;
        var inventory = player.AddComponent<CharacterInventoryExtended>();
        inventory.MainInventoryName = MainInventory;
        inventory.WeaponInventoryName = WeaponInventory;
        var handleWeapon = player.AddComponent<CharacterHandleWeaponExtended>();
        // The weapon attaches to the player's own transform.
        handleWeapon.WeaponAttachment = player.transform;
        player.AddComponent<CharacterWeaponAttackBoost>();
        player.AddComponent<CharacterBattle>();
        var gender = player.AddComponent<CharacterGenderSelection>();
        // Male first, then female, the same order as the Player actor's portraits.
        gender.CharacterModels = new[] { Model("MaleModel", player.transform), Model("FemaleModel", player.transform) };
        Set(gender, "settings", Asset<CharacterGenderSelectedSO>());
        return handleWeapon;
    }

    protected static GameObject Model(string name, Transform parent)
    {
        var model = Add<SpriteRenderer>(name, parent).gameObject;
        model.AddComponent<Animator>();
        return model;
    }

    protected static T Item<T>(string id, string itemName, string inventory, int maximumStack) where T : InventoryItem
    {
        var item = ScriptableObject.CreateInstance<T>();
        // The asset's name and ItemID are both the id, and the icon sprite carries the same name.
        item.name = item.ItemID = id;
        item.ItemName = itemName;
        item.TargetInventoryName = inventory;
        item.MaximumStack = maximumStack;
        item.Icon = new Sprite { name = id };
        return item;
    }

    protected static ItemPickerExtended Pickup(string name, InventoryItem item, int quantity, Vector3 at, Transform parent)
    {
        var picker = Add<ItemPickerExtended>(name, parent);
        picker.transform.localPosition = at;
        picker.Item = item;
        picker.Quantity = quantity;
        // A 0.5 by 0.5 trigger, so the item is picked up when something enters it.
        var box = picker.gameObject.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(0.5f, 0.5f);
        return picker;
    }

    protected static InventoryExtended AddInventory(string name, int slots, Inventory.InventoryTypes type, Transform parent)
    {
        var inventory = Add<InventoryExtended>(name, parent);
        // All slots start empty.
        inventory.Content = new InventoryItem[slots];
        inventory.InventoryType = type;
        return inventory;
    }

    protected static T Placed<T>(string name, float x, float y, Transform parent = null) where T : Component
    {
        // With no parent given, the object sits at the scene root, and x and y are local.
        var c = Add<T>(name, parent);
        c.transform.localPosition = new Vector3(x, y);
        return c;
    }

    /// <summary>The level's point of entry INDEX, where a GoToLevelEntryPoint with that index puts the player; lower indexes
    /// that the level has no point for stay empty.</summary>
    protected void EntryPoint(string name, int index, float x, float y)
    {
        while (levelManager.PointsOfEntry.Count <= index) levelManager.PointsOfEntry.Add(null);
        // At this point the list has at least index + 1 entries: for index 2 on an empty list the
        // loop added three nulls, and the last of them is now replaced.
        var entry = Object(name).transform;
        entry.localPosition = new Vector3(x, y);
        levelManager.PointsOfEntry[index] = entry;
    }

    /// <summary>A ButtonActivated zone on the object: Interact inside it runs the action.</summary>
    protected static void Zone(GameObject go, string prompt, UnityAction action)
    {
        // A trigger collider marks where Interact counts.
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        var zone = go.AddComponent<ButtonActivated>();
        zone.ButtonPromptText = prompt;
        zone.OnActivation.AddListener(action);
    }

    protected static StorageIconView StorageIcon(string name, string sprite, Transform parent)
    {
        var image = Add<Image>(name, parent);
        image.sprite = new Sprite { name = sprite };
        return image.gameObject.AddComponent<StorageIconView>();
    }

    protected static Button UIButton(string name, Transform parent, string label)
    {
        var button = Add<Button>(name, parent);
        UIText(name + "Text", button.transform, label);
        return button;
    }

    protected static InventoryDisplay Display(string inventory, Transform parent)
    {
        // Named after the inventory, for example KoalaMainInventoryDisplay.
        var display = Add<InventoryDisplay>(inventory + "Display", parent);
        display.TargetInventoryName = inventory;
        return display;
    }

    protected static void Details(InventoryDetails details, string inventory, string prefix)
    {
        details.TargetInventoryName = inventory;
        details.Title = UIText(prefix + "Name", details.transform);
        details.ShortDescription = UIText(prefix + "ShortDescription", details.transform);
        details.Description = UIText(prefix + "Description", details.transform);
        // The quantity text gets the name Quantity for items, Damage for weapons and Value for any
        // other prefix.
        details.Quantity = UIText(prefix + (prefix == "Item" ? "Quantity" : prefix == "Weapon" ? "Damage" : "Value"), details.transform);
        details.Icon = Add<Image>(prefix + "Icon", details.transform);
    }

    protected static Text UIText(string name, Transform parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>A pause-menu button that raises a UIEvent, with its label.</summary>
    protected static BaseElementInteractable Interactable(string name, Transform parent, string label, UIEventTypes action)
    {
        var button = Add<BaseElementInteractable>(name, parent);
        var so = ScriptableObject.CreateInstance<ButtonInteractableActionSO>();
        // Here the label is also the action name, while EventButton uses the game event's name as
        // its action name.
        so.actionName = label;
        so.buttonAction = action;
        button.SetButtonAction(so);
        UIText(name + "Text", button.transform, label);
        return button;
    }

    protected static AudioSliderHandlerInteractable AudioSlider(string name, string label, MMSoundManager.MMSoundManagerTracks track, Transform parent)
    {
        var handler = Add<AudioSliderHandlerInteractable>(name + "Volume", parent);
        var settings = ScriptableObject.CreateInstance<AudioSliderSettingsSO>();
        settings.minValue = 0;
        settings.maxValue = 1;
        // The track's display name is the slider's label.
        settings.track = new SoundTracksToString { trackName = label, track = track };
        Set(handler, "settings", settings);
        Set(handler, "slider", Add<Slider>(name + "Slider", handler.transform));
        Set(handler, "audioSliderTagText", Text(name + "Tag", handler.transform));
        Set(handler, "audioPercentageText", Text(name + "Percentage", handler.transform));
        return handler;
    }

    protected static SaveDataEventsSO GameEvent(string eventName)
    {
        // Each call makes a separate asset; two calls with the same name give two assets that
        // share only the name.
        var so = ScriptableObject.CreateInstance<SaveDataEventsSO>();
        so.eventName = eventName;
        return so;
    }

    protected static void OnGameEvent(GameObject go, string eventName, UnityAction action)
    {
        // One object can hold several responses, one per call.
        var response = go.AddComponent<GameEventResponse>();
        response.EventName = eventName;
        response.Response.AddListener(action);
    }

    /// <summary>The level scene's listener that runs its UnityEvent when the game event of its name is raised.</summary>
    public class GameEventResponse : MonoBehaviour, MMEventListener<MMGameEvent>
    {
        public string EventName;
        public UnityEvent Response = new UnityEvent();

        /// <summary>
        /// Registered only while enabled, so a disabled object misses events.
        /// </summary>
        void OnEnable() => this.MMEventStartListening<MMGameEvent>();
        void OnDisable() => this.MMEventStopListening<MMGameEvent>();

        public void OnMMEvent(MMGameEvent gameEvent)
        {
            // An exact, case-sensitive match on the name.
            if (gameEvent.EventName == EventName) Response.Invoke();
        }
    }
}
