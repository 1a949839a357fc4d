using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pause menu's event buttons and art, in every level: Continue raises the engine's UnPause; Inventory raises the game
/// event that opens the inventory over the paused game, and the inventory panel's Close the one that closes it and
/// resumes; an image whose sprites cycle in real time, so that it moves while the game is paused.
/// </summary>
public abstract partial class LevelBase
{
    void BuildPauseMenuButtons()
    {
        Set(EventButton<ElementInteractableTDEEvent>("ResumeButton", pauseScreen.transform, "Continuar", "UnPause"),
            "eventType", TopDownEngineEventTypes.UnPause);
        EventButton<ElementInteractableGameEvent>("InventoryButton", pauseScreen.transform, "Inventario", "inventoryOpenning");
        EventButton<ElementInteractableGameEvent>("CloseInventoryButton", inventoryPanel, "Cerrar", "inventoryClosing");

        var art = Add<Image>("PauseAnimation", pauseScreen.transform);
        Set(art.gameObject.AddComponent<UIImageAnimator>(), "sprites",
            new[] { new Sprite { name = "pause-1" }, new Sprite { name = "pause-2" }, new Sprite { name = "pause-3" } });
    }

    /// <summary>A button that raises its event; a game event's name is its action's name.</summary>
    static T EventButton<T>(string name, Transform parent, string label, string actionName) where T : BaseElementInteractable
    {
        var button = Add<T>(name, parent);
        var so = ScriptableObject.CreateInstance<ButtonInteractableActionSO>();
        so.actionName = actionName;
        button.SetButtonAction(so);
        UIText(name + "Text", button.transform, label);
        return button;
    }
}
