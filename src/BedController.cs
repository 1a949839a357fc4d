/*
 * Handles sleeping in a bed and coalesces autosave requests. SetSleep freezes the first player and
 * plays the fade feedback. When the fade completes, or at once if there is no feedback,
 * ExecuteSleepActions advances the time of day, saves the selected slot, revives and unfreezes the
 * player, then starts a counter that re-arms the bed. Every save goes through SaveGame, which
 * raises the shared in-flight flags; FinishSaveCo clears them half a second later and replays any
 * autosave that arrived meanwhile.
 */
using System.Collections;
using GallaTix.GarsaTo.Handlers;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using PixelCrushers;
using UnityEngine;

public class BedController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] TimeOfDayHandler timeOfDayHandler;
    [SerializeField] SaveSystemMethods saveSystemMethods;
    [SerializeField] MMF_Player feedback;
    [SerializeField] SaveSlotSelectorSO slotSelectorSO;

    [Header("Sleep Settings")]
    [Tooltip("Game hours to pass when the player sleeps.")]
    [SerializeField] float passTimeInBed = 12f;

    [Header("Autosave Coalescing")]
    [Tooltip("Min seconds between autosaves; multiple requests in this window coalesce into a single save.")]
    [SerializeField] float autosaveCooldown = 0.25f;

    /// <summary>
    /// Cleared by SetSleep and set again only when PassTimeCounter finishes or OnEnable runs, so a
    /// second sleep cannot start during the fade or the 240-second lockout.
    /// </summary>
    bool                 canUse = true;
    Character            _character;
    /// <summary>
    /// Static, so any code can request an autosave without a reference; each enabled instance adds
    /// AutoSave in OnEnable, so one invoke runs AutoSave once per enabled bed.
    /// </summary>
    public static System.Action SetAutoSave;

    float passTime = 0f;
    const float RealTimePerGameHour = 60f;
    const float RealTimeToPassInBed = 240f;

    /// <summary>
    /// These three are static, so the cooldown, the queued request and the in-flight flag are
    /// shared by all beds. NegativeInfinity makes the first AutoSave pass the cooldown check.
    /// </summary>
    static double _lastAutosaveTime = double.NegativeInfinity;
    static bool   _pendingAutosave;
    static bool   _isSavingCloud;

    void OnEnable()
    {
        canUse = true;
        passTime = 0f;
        SetAutoSave += AutoSave;
        // A save whose debounce was stopped by OnDisable finishes now.
        if (_isSavingCloud) StartCoroutine(FinishSaveCo());
    }

    void OnDisable()
    {
        SetAutoSave -= AutoSave;
        // Stopping PassTimeCounter here does not leave the bed locked, because OnEnable sets
        // canUse back to true.
        StopAllCoroutines();
        if (feedback != null)
        {
            feedback.Events.OnComplete.RemoveAllListeners();
        }
    }

    void OnDestroy()
    {
        SetAutoSave -= AutoSave;
        // Clear shared save-in-flight state.
        GameDataSaveLoaderController.IsSaving = false;
        _isSavingCloud = false;
        _pendingAutosave = false;
    }

    // Plays the bed fade, then runs the actual save+pass-time path in ExecuteSleepActions.
    public void SetSleep()
    {
        if (!canUse) return;
        canUse = false;

        // Bind the Character lazily if it wasn't bound yet.
        if (_character == null && LevelManager.Instance != null
            && LevelManager.Instance.Players != null
            && LevelManager.Instance.Players.Count > 0)
        {
            _character = LevelManager.Instance.Players[0];
        }

        if (_character != null)
        {
            _character.Freeze();
        }

        if (feedback != null)
        {
            feedback.PlayFeedbacks();
            feedback.Events.OnComplete.RemoveAllListeners();
            // Removing listeners before adding keeps a single ExecuteSleepActions subscription
            // even if an earlier sleep never completed.
            feedback.Events.OnComplete.AddListener(ExecuteSleepActions);
        }
        else
        {
            ExecuteSleepActions();
        }
    }

    // Coalesces requests inside an autosave cooldown window. Sleep itself still saves
    // unconditionally via ExecuteSleepActions.
    public void AutoSave()
    {
        double now = Time.realtimeSinceStartupAsDouble;
        // A request is deferred when it comes within the cooldown or while any save is in flight.
        // With the default 0.25, last save at 10.00 and a request at 10.10 give 0.10 < 0.25, so
        // only _pendingAutosave is set and FinishSaveCo replays it later.
        if (now - _lastAutosaveTime < autosaveCooldown || _isSavingCloud || GameDataSaveLoaderController.IsSaving)
        {
            _pendingAutosave = true;
            return;
        }
        _lastAutosaveTime = now;
        _pendingAutosave = false;

        if (slotSelectorSO != null)
        {
            saveSystemMethods.SaveSlot(slotSelectorSO.slotSelected);
        }
        SaveGame();
    }

    void ExecuteSleepActions()
    {
        // Unsubscribe to prevent multiple subscriptions
        if (feedback != null)
        {
            feedback.Events.OnComplete.RemoveAllListeners();
        }

        // Add time
        float newTime = timeOfDayHandler.ElapsedTime + passTimeInBed * RealTimePerGameHour;
        timeOfDayHandler.SetTime(newTime);

        if (slotSelectorSO != null)
        {
            saveSystemMethods.SaveSlot(slotSelectorSO.slotSelected);
        }
        // Returns early inside SaveGame if another save is still in flight, though SaveSlot above
        // has already run.
        SaveGame();

        if (_character != null)
        {
            // Revive character
            _character.CharacterHealth.Revive();

            _character.UnFreeze();
        }

        passTime = 0;
        StartCoroutine(PassTimeCounter());
    }

    void SaveGame()
    {
        // The flag stays raised until FinishSaveCo clears it, so a second save within the next
        // half second returns here without triggering.
        if (GameDataSaveLoaderController.IsSaving) return;

        GameDataSaveLoaderController.IsSaving = true;
        _isSavingCloud = true;
        if (slotSelectorSO != null)
        {
            slotSelectorSO.gameSaved = true;
        }
        MMGameEvent.Trigger("Save");
        StorageIconsController.SetStorageIcons?.Invoke(StorageIcons.LocalIcon);
        GameDataSaveLoaderController.SaveGameInCloud?.Invoke();
        // IsSaving is cleared after a small debounce window so back-to-back saves queue.
        StartCoroutine(FinishSaveCo());
    }

    IEnumerator FinishSaveCo()
    {
        yield return new WaitForSeconds(0.5f);
        GameDataSaveLoaderController.IsSaving = false;
        _isSavingCloud = false;

        // Drain any autosave that was coalesced while we were saving. Wait out the
        // remaining cooldown window so we don't fire back-to-back uploads.
        if (_pendingAutosave)
        {
            _pendingAutosave = false;
            double sinceLast = Time.realtimeSinceStartupAsDouble - _lastAutosaveTime;
            // With the last autosave at 10.00 and this line reached at 10.50, sinceLast is 0.50,
            // so waitFor is max(0, 0.25 - 0.50) = 0 and AutoSave runs at once.
            float waitFor = Mathf.Max(0f, autosaveCooldown - (float)sinceLast);
            if (waitFor > 0f) yield return new WaitForSeconds(waitFor);
            AutoSave();
        }
    }

    IEnumerator PassTimeCounter()
    {
        // Adds fixedDeltaTime once per physics step until 240 seconds are counted, then re-arms
        // the bed; passTime is reset in OnEnable and ExecuteSleepActions.
        while (passTime < RealTimeToPassInBed)
        {
            passTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        canUse = true;
    }
}
