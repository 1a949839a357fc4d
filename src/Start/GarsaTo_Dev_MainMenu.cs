/*
 * Builds the main menu scene from code: first the persistence, save slot, Dialogue System saver
 * and level loader objects, then the menu canvas, whose view gets its parts by field name through
 * Set. The level selection panel makes one button per entry of LevelScenes, and its start button
 * calls the same GoToLevelEntryPoint that the controller is given. The credits view gets its own
 * panel on the same canvas. The MainMenuController is created last, once every object it is handed
 * already exists.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu scene, which the login scene opens on success: the per-user persistence manager, the save slot,
/// the Dialogue System saver, the level entry point, the menu (scrolling background layers, loading bar, intro images,
/// menu buttons, level selection), the game's version, the credits and the controller that starts a new or loaded game
/// once the cloud save is in.
/// </summary>
public class GarsaTo_Dev_MainMenu : SceneFile
{
    /// <summary>
    /// Each button's label and name come from the last character of its scene name, so each name
    /// here must end in a single digit; the order here is the buttons' order.
    /// </summary>
    static readonly string[] LevelScenes = { "GarsaTo_Dev_Level1", "GarsaTo_Dev_Level2", "GarsaTo_Dev_Level3", "GarsaTo_Dev_Level5" };

    public override void Build()
    {
        Add<MMPersistanceManagerExtended>("MMPersistenceManager").loginDataSO = Asset<LoginDataSO>();
        var slot = Set(Add<SaveSlotSelector>("SaveSlotSelector"), "_slotSelected", Asset<SaveSlotSelectorSO>());
        var saver = Add<DialogueSystemSaver>("DialogueSystemSaver");
        var goToLevel = Add<GoToLevelEntryPoint>("GoToLevelEntryPoint");
        // Levels load through the additive loading manager, which shows the scene named on the
        // next line while the level loads.
        goToLevel.LoadingSceneMode = MMLoadScene.LoadingSceneModes.MMAdditiveSceneLoadingManager;
        goToLevel.LoadingSceneName = "MMAdditiveLoadingScreen";

        var canvas = Object("MainMenuCanvas").transform;
        var view = Add<MainMenuView>("MainMenuView", canvas);
        var v = view.transform;
        // the menu's background layers, scrolling left and wrapping round behind everything
        Set(Add<UIParallaxScroller>("parallaxLayers", v), "parallaxObjects", new[] { Layer("parallaxLayer1", v, 0), Layer("parallaxLayer2", v, 1920) });
        Set(view, "mainMenuBg", Image("mainMenuBg", v, true));
        // The loading bar starts hidden; its title and value texts are its children, so they show
        // and hide with it.
        var slider = Add<Slider>("loadingSlider", v);
        slider.gameObject.SetActive(false);
        Set(view, "loadingSlider", slider);
        Set(view, "loadingTitleTxt", Text("loadingTitleTxt", slider.transform));
        Set(view, "loadingValueTxt", Text("loadingValueTxt", slider.transform));
        Set(view, "loadingTime", 3f);
        // The intro images are created inactive, unlike the background and the game's name image,
        // which start visible.
        Set(view, "nalaImage", Image("nalaImage", v, false));
        Set(view, "mountainsImage", new[] { Image("mountainLeft", v, false), Image("mountainRight", v, false) });
        Set(view, "townImage", Image("townImage", v, false));
        var menu = Image("menuImage", v, false);
        Set(view, "menuImage", menu);
        Set(view, "gameNameImg", Image("gameNameImg", menu, true));
        Set(view, "menuButtons", new[]
        {
            Button("newGameButton", menu, "Nuevo juego"), Button("loadGameButton", menu, "Cargar partida"), Button("creditsButton", menu, "Créditos"),
        });
        // The selection button is kept out of menuButtons, as it also opens the level panel below.
        var selection = Button("levelSelectionButton", menu, "Niveles");
        Set(view, "selectionButton", selection);
        Set(view, "selectionLevelTesting", true);
        Set(view, "selectGenderButton", Add<BaseElementInteractable>("selectGenderButton", menu));
        Set(view, "alert", Group("alert", v));

        // The level selection panel that the selection button opens: picking a level shows the start button.
        var panel = Object("levelSelectionPanel", v);
        panel.SetActive(false);
        // The panel is opened by this listener directly; nothing shown here closes it again.
        selection.onClick.AddListener(() => panel.SetActive(true));
        var levelsContent = Group("levelsContent", panel.transform);
        var levels = new List<Levels>();
        for (int i = 0; i < LevelScenes.Length; i++)
        {
            // For "GarsaTo_Dev_Level5", Length - 1 picks "5", giving the button "level5Button"
            // labelled "Nivel 5".
            string number = LevelScenes[i].Substring(LevelScenes[i].Length - 1);
            levels.Add(new Levels { LevelButton = Button("level" + number + "Button", levelsContent.transform, "Nivel " + number), SceneName = LevelScenes[i] });
        }
        Set(view, "levels", levels);
        Set(view, "levelsContent", levelsContent);
        var startContent = Group("startLevelContent", panel.transform);
        Set(view, "startLevelContent", startContent);
        // The start button loads the next level through goToLevel, the same object the controller
        // holds.
        Button("startLevelButton", startContent.transform, "Jugar").onClick.AddListener(goToLevel.GoToNextLevel);

        Text("versionText", canvas).gameObject.AddComponent<VersionText>();

        var credits = Add<CreditsView>("CreditsView", canvas);
        var creditsPanel = Group("creditsPanel", credits.transform);
        Set(credits, "canvasGroup", creditsPanel);
        Set(credits, "cashIcon", Image("cashIcon", creditsPanel.transform, true));
        Set(credits, "credits", (RectTransform)Text("creditsText", creditsPanel.transform, "Créditos").transform);
        // Given an empty UnityEvent with no listeners.
        Set(credits, "leanTweenType", LeanTweenType.easeOutQuad);
        Set(credits, "OnComplete", new UnityEngine.Events.UnityEvent());

        var controller = Add<MainMenuController>("MainMenuController");
        Set(controller, "mainMenuView", view);
        Set(controller, "creditsView", credits);
        Set(controller, "dialogueSystemSaver", saver);
        Set(controller, "goToLevel", goToLevel);
        Set(controller, "saveSlotSelector", slot);
        // An array holding a single teleport settings asset.
        Set(controller, "teleportSettingsSO", new[] { Asset<TeleportSettingsSO>() });
        Set(controller, "videoData", Asset<IntroVideosDataSO>());
    }

    /// <summary>
    /// An active background image moved to x on its anchor; the layers at 0 and 1920 sit side by
    /// side, one layer's width apart.
    /// </summary>
    static RectTransform Layer(string name, Transform parent, float x)
    {
        var layer = Image(name, parent, true);
        layer.anchoredPosition = new Vector2(x, 0);
        return layer;
    }

    /// <summary>
    /// Returns the RectTransform, not the Image, so callers can position the element; active sets
    /// whether it is visible at the start.
    /// </summary>
    static RectTransform Image(string name, Transform parent, bool active)
    {
        var image = Add<Image>(name, parent);
        image.gameObject.SetActive(active);
        return (RectTransform)image.transform;
    }
}
