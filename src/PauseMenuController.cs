/*
 * Coordinates the pause screen, inventory and character freeze through three event channels that
 * it listens to only while enabled. TopDownEngine Pause and UnPause events set the paused flag,
 * hide the tutorial view and raise minigame instruction events. Cinematic, minimap, store and
 * inventory game events hide the pause panel, block the inventory or toggle it, freeze the
 * character and forbid pausing. The matching close events reverse these steps and trigger UnPause.
 * Two Lua functions are registered so dialogue sequences can raise the cinematic events, and a
 * CloseGame UI event quits the application.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class PauseMenuController : MonoBehaviour, MMEventListener<TopDownEngineEvent>,
                                                  MMEventListener<MMGameEvent>,
                                                  MMEventListener<UIEvent>
{
    #region INSPECTOR
    [Header("Dependencies")]
    [SerializeField]
    private InventorySelectionHandler inventorySelectionHandler;

    [SerializeField]
    private BaseElementInteractable closeGameButton;

    [SerializeField]
    private TutorialView tutorialView;

    [Header("InventoryInput")]
    [SerializeField]
    private InventoryInputManager inventoryInputManager;

    [Header("Control")]
    [SerializeField]
    private CanvasGroup _controlsPanel;

    [Header("Settings")]
    [SerializeField]
    private string loginSceneName;
    #endregion

    /// <summary>
    /// Both are resolved lazily by GetCharacter from the first player in the LevelManager and are
    /// cached after that.
    /// </summary>
    private Character _character;
    private CharacterPause _characterPause;

    [Header("Debug")]
    [MMReadOnly]
    [SerializeField]
    private bool _isPaused;
    [MMReadOnly]
    [SerializeField]
    private bool _inventoryCanOpen;
    [MMReadOnly]
    [SerializeField]
    private bool _inputManagerEnable;

    public UnityEvent OnUnPause { get; private set; }

    #region EVENTS
    void OnEnable()
    {
        this.MMEventStartListening<TopDownEngineEvent>();
        this.MMEventStartListening<MMGameEvent>();
        this.MMEventStartListening<UIEvent>();

        // These let Dialogue System Lua call into this component. Each call becomes a
        // ShowCinematic or CloseCinematic game event, handled in OnMMEvent below. OnDisable
        // unregisters them under the same names.
        Lua.RegisterFunction("PlayingCinematic", this, SymbolExtensions.GetMethodInfo(() => PlayingCinematic()));
        Lua.RegisterFunction("CinematicStopped", this, SymbolExtensions.GetMethodInfo(() => CinematicStopped()));

        SetActiveExitButton(true);
    }

    public void PlayingCinematic()
    {
        MMGameEvent.Trigger("ShowCinematic");
    }

    public void CinematicStopped()
    {
        MMGameEvent.Trigger("CloseCinematic");
    }

    public void HandleControlsPanel()
    {
        _controlsPanel.alpha = 1;
        _controlsPanel.interactable = true;
        _controlsPanel.blocksRaycasts = true;
    }

    public void ShowControlsPanel()
    {
        // This does not touch the panel directly. The Pause event comes back through
        // OnMMEvent(TopDownEngineEvent) and runs ShowingPanel there.
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.Pause, null);
    }

    void ShowingPanel()
    {
        SetIsPaused(true);
        HideTutorialView();
        MinigameTutorialEvent.Trigger(MinigameTutorialType.ShowInstructions);
    }

    public void HideControlsPanel()
    {
        TopDownEngineEvent.Trigger(TopDownEngineEventTypes.UnPause, null);
    }

    void HidingPanel()
    {
        HideTutorialView();
        SetIsPaused(false);
        // HidingPanel switches the GUIManager pause screen off, while ShowingPanel never switches
        // it on.
        SetActivePausePanel(false);
        MinigameTutorialEvent.Trigger(MinigameTutorialType.HideInstructions);
    }

    private void HideTutorialView()
    {
        tutorialView.Show(false);
    }

    public void EquipOrUseItem()
    {
        InventorySlot currentSlot = inventorySelectionHandler.CurrentItemSelected;
        if (currentSlot == null)
            return;

        // An item that is both equippable and usable gets Equip and then Use, because the two
        // checks are independent.
        if (currentSlot.Equippable())
        {
            currentSlot.Equip();
        }

        if (currentSlot.Usable())
        {
            currentSlot.Use();
        }
    }

    public void DropItem()
    {
        InventorySlot currentSlot = inventorySelectionHandler.CurrentItemSelected;
        if (currentSlot == null)
            return;

        if (currentSlot.Droppable())
        {
            currentSlot.Drop();
        }
    }

    void SetActivePausePanel(bool active)
    {
        GUIManager.Instance.SetPauseScreen(active);
    }

    void SetIsPaused(bool isPaused)
    {
        _isPaused = isPaused;
    }
    #endregion

    #region INVENTORY
    void UpdateInventoryInputState()
    {
        // This snapshot only feeds the read-only debug fields.
        _inventoryCanOpen = inventoryInputManager.canOpenInventory;
        _inputManagerEnable = InputManager.Instance.enabled;
    }

    /// <summary>
    /// Set if user can open inventory
    /// </summary>
    /// <param name="isActive"></param>
    void SetInventoryInputActive(bool isActive)
    {
        if (inventoryInputManager == null)
            return;

        inventoryInputManager.SetCanOpenInventory(isActive);
    }

    #endregion

    #region EXIT
    void SetActiveExitButton(bool isActive)
    {
        if (closeGameButton == null)
            return;

        closeGameButton.SetActive(isActive);
    }
    #endregion

    #region CHARACTER
    void FreezeCharacter()
    {
        // The character is frozen only when both the character and its CharacterPause ability were
        // found. Otherwise the method returns silently.
        GetCharacter();
        if (_character == null)
            return;

        if (_characterPause == null)
            return;

        _character.Freeze();
    }

    void UnFreezeCharacter()
    {
        GetCharacter();

        if (_character == null)
            return;

        if (_characterPause == null)
            return;

        _character.UnFreeze();
    }

    private void GetCharacter()
    {
        if (_character == null)
        {
            // This requires LevelManager to list at least one player. The player found is also
            // registered with GameManager as the persistent character.
            _character = LevelManager.Instance.Players[0];
            GameManager.Instance.SetPersistentCharacter(_character);
        }

        if (_characterPause == null)
        {
            // If the character has no CharacterPause ability, this stays null, and Freeze and
            // UnFreeze become no-ops.
            _characterPause = _character.FindAbility<CharacterPause>();
        }
    }
    #endregion

    #region APP EXIT
    public void HandleQuit()
    {
        // En build, cerrar la aplicaciï¿½n
        Application.Quit();
    }

    private void ReturnToLogin()
    {
        // LevelManager's level transition is used when an instance exists. Otherwise the scene is
        // loaded through MMSceneLoadingManager. In both cases the persistent character is
        // destroyed right after the load is requested.
        if (LevelManager.HasInstance)
        {
            LevelManager.Instance.GotoLevel("Login");
        }
        else
        {
            // Usar el sistema de carga de escenas de MoreMountains si estï¿½ disponible
            MMSceneLoadingManager.LoadScene("Login");
        }

        GameManager.Instance.DestroyPersistentCharacter();
    }
    #endregion

    #region MM_METHOD_INTERFACE
    public void OnMMEvent(TopDownEngineEvent eventType)
    {
        switch (eventType.EventType)
        {
            case TopDownEngineEventTypes.Pause:
                ShowingPanel();
                break;
            case TopDownEngineEventTypes.UnPause:
                HidingPanel();
                break;
        }
        // The debug snapshot is refreshed after every engine event, not only Pause and UnPause.
        UpdateInventoryInputState();
    }

    public void OnMMEvent(MMGameEvent eventType)
    {
        switch (eventType.EventName)
        {
            case "ShowCinematic":
            case "MinimapOpened":
            case "StoreOpens":
                {
                    SetActivePausePanel(false);
                    SetInventoryInputActive(false);
                    ShowingPanel();
                    FreezeCharacter();
                    // Pausing through the character's ability stays off until a matching close
                    // event sets canPause back to true.
                    _characterPause.canPause = false;
                    break;
                }

            case "inventoryOpenning":
                {
                    SetActivePausePanel(false);
                    ShowingPanel();
                    GetCharacter();
                    // Unlike the cinematic, minimap and store branch, opening the inventory does
                    // not freeze the character or block inventory input. The input manager toggles
                    // the inventory open.
                    inventoryInputManager.ToggleInventory();
                    _characterPause.canPause = false;
                    break;
                }

            case "CloseCinematic":
            case "MinimapClosed":
            case "StoreCloses":
                {
                    SetInventoryInputActive(true);
                    HidingPanel();
                    // HidingPanel has already run, and this UnPause comes back through
                    // OnMMEvent(TopDownEngineEvent), which runs HidingPanel a second time.
                    TopDownEngineEvent.Trigger(TopDownEngineEventTypes.UnPause, null);
                    UnFreezeCharacter();
                    _characterPause.canPause = true;
                    break;
                }
            case "inventoryClosing":
                {
                    // The inventory is toggled closed before the panel is hidden and pausing is
                    // allowed again.
                    inventoryInputManager.ToggleInventory();
                    HidingPanel();
                    GetCharacter();
                    _characterPause.canPause = true;
                    TopDownEngineEvent.Trigger(TopDownEngineEventTypes.UnPause, null);
                    break;
                }
        }
        UpdateInventoryInputState();
    }

    public void OnMMEvent(UIEvent eventType)
    {
        switch (eventType.EventType)
        {
            // CloseGame is the only UI event handled here, and all other UI event types are
            // ignored.
            case (UIEventTypes.CloseGame):
                {
                    HandleQuit();
                    break;
                }
        }
    }

    void OnDisable()
    {
        this.MMEventStopListening<TopDownEngineEvent>();
        this.MMEventStopListening<MMGameEvent>();
        this.MMEventStopListening<UIEvent>();

        Lua.UnregisterFunction("PlayingCinematic");
        Lua.UnregisterFunction("CinematicStopped");

        // The exit button stays inactive while this component is disabled and is switched back on
        // in OnEnable.
        SetActiveExitButton(false);

    }
    #endregion
}
