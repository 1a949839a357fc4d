/*
 * Counts the chests opened in the level against the number of chests under chestParent and shows
 * it in the HUD as "count/max". Open and OpenSave chest events raise the count, and OpenSave also
 * triggers an autosave through bedController. InventoryFilled shows a pop-up that a coroutine
 * hides after settings.timeShowingPopUp seconds. Awake sets the total that Start's first UpdateUI
 * displays, so the HUD opens at "0/max".
 */
using GallaTix.GarsaTo.Gameplay;
using MoreMountains.Tools;
using UnityEngine;
using System.Collections.Generic;
using MoreMountains.InventoryEngine;
using System.Collections;

public class ChestsManager : MonoBehaviour, MMEventListener<ChestEvent>
{
    [Header("Dependencies")]
    [SerializeField] protected ChestsHUDView hudView;
    [SerializeField] protected Transform chestParent;
    [SerializeField] protected BedController bedController;

    [Header("Settings")] 
    [SerializeField] protected ChestManagerSettingsSO settings;
    
    protected Chest[] _levelChests;  
    
    protected int _maxChest;
    protected int _chestCount;
    protected bool _showingChestPopUp;
    
    protected void Awake()
    {
        // GetComponentsInChildren without arguments skips inactive children, and the total is
        // fixed here, so chests added or activated later are not counted.
        _levelChests = chestParent.GetComponentsInChildren<Chest>();
        _maxChest = _levelChests.Length;

        _chestCount = 0;
        
        hudView.SetChestIconImage(settings.chestSprite);

        _showingChestPopUp = false;
    }

    protected void Start()
    {
        UpdateUI();
    }

    protected void OnEnable()
    {
        this.MMEventStartListening<ChestEvent>();
    }
    
    protected void UpdateChestCounter(Chest chestOpened)
    {
        _chestCount++;   
        // The clamp stops the counter at the total; with 3 chests, a fourth open event still shows
        // "3/3".
        _chestCount = Mathf.Clamp(_chestCount, 0,_maxChest);
        
        UpdateUI();
    }
    
    #region Setters
    
    protected void UpdateUI()
    {
        string chestValues = string.Format("{0}/{1}", _chestCount, _maxChest);

        hudView.SetChestCounterText(chestValues);
    }
    
    protected void ShowChestPopUp()
    {
        // While the pop-up is showing, further InventoryFilled events are ignored, so only one
        // hide coroutine runs at a time.
        if(!_showingChestPopUp)
        {
            _showingChestPopUp = true;
            
            hudView.ShowChestPopUp();
            HideChestPopUp();
        }
    }

    protected void HideChestPopUp()
    {
        StartCoroutine(SubHidePopUp());
    }

    protected IEnumerator SubHidePopUp()
    {
        yield return new WaitForSeconds(settings.timeShowingPopUp);
        
        hudView.HideChestPopUp();
        // Clearing the flag only after hiding lets the next InventoryFilled event show the pop-up
        // again.
        _showingChestPopUp = false;
    }

    #endregion
    
    #region EventListeners
    public void OnMMEvent(ChestEvent eventType)
    {
        switch (eventType.EventType)
        {    
            case ChestActionType.Open:
                UpdateChestCounter(eventType.ItemChest);
                break;
            case ChestActionType.OpenSave:
                UpdateChestCounter(eventType.ItemChest);
                bedController.AutoSave();
                break;
            case ChestActionType.InventoryFilled:
                ShowChestPopUp();
                break;
            case ChestActionType.Closed:
                break;
        }
    }
    protected void OnDisable()
    {
        this.MMEventStopListening<ChestEvent>();
    }
    #endregion
}
