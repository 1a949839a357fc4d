/*
 * Coordinates quitting the game. EditorExitPressed opens the exit dialog, and confirming it
 * requests an autosave and then waits for the cloud-save result. A successful save unhooks the
 * handlers and quits after one second of unscaled time. A failed save switches the view to its
 * retry prompt.
 */
using UnityEngine;

public class ExitController : MonoBehaviour
{
    [SerializeField] private ExitView exitView;
    private const int delayExitTime = 1;
    private bool isEnabled = false;

    private void Awake()
    {
        exitView.OnExit += OnExitPressed;
        exitView.OnCancel += OnCancelPressed;
        GameDataSaveLoaderController.OnGameSavedInCloud += OnGameSavedInCloud;
        exitView.SetEnable(false);
    }

    private void OnDestroy()
    {
        GameDataSaveLoaderController.OnGameSavedInCloud -= OnGameSavedInCloud;
    }

    private void OnCancelPressed()
    {
        isEnabled = false;
    }

    private void OnExitPressed()
    {
        BedController.SetAutoSave?.Invoke();
    }

    private void OnGameSavedInCloud(bool success)
    {
        // Results arriving while the dialog is closed are ignored; cancel clears isEnabled, so a
        // save that finishes after the player backed out does not quit the game.
        if (!isEnabled)
            return;
        if (success)
        {
            exitView.OnExit -= OnExitPressed;
            GameDataSaveLoaderController.OnGameSavedInCloud -= OnGameSavedInCloud;
            LeanTween.delayedCall(delayExitTime, OnCompleteSaveDelay)
                .setIgnoreTimeScale(true);
            
        }
        else
        {
            exitView.TryAgain();
        }

    }

    private void OnCompleteSaveDelay()
    {
        Application.Quit();
    }
    

    public void EditorExitPressed()
    {
        exitView.SetEnable(true);
        isEnabled = true;
    }
}
