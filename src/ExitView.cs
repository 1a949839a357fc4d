/*
 * Exit dialog view. The confirm button raises OnExit, shows the saving message and hides the
 * buttons. The cancel button closes the dialog and raises OnCancel, or, once the retry prompt is
 * up, quits the application instead. TryAgain shows the buttons again with a failure message and
 * relabels the first two as retry and quit without cloud save.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ExitView : MonoBehaviour
{
    public Action OnExit;
    public Action OnCancel;
    
    [SerializeField] private Text titleText;
    [SerializeField] private Transform buttons;

    private Text[] textButtons;
    private bool inTryAgain = false;

    private const string savingText = "Guardando... no cierres el juego.";
    private const string closeWebGlText = "El guardado ha terminado. Puedes cerrar la pestaña";
    private const string tryTitleText = "No se pudo guardar en la nube pero si en local revisa tu conexión a internet ¿Deseas reintentar?.";
    private const string tryButtonSave = "Reintentar y salir";
    private const string tryButtonExitWithNoSaving = "Salir sin guardar en nube";
    

    private void Awake()
    {
        // Inactive children are included, so labels are found even while the buttons are hidden
        // during saving.
        textButtons = buttons.GetComponentsInChildren<Text>(true);
    }

    public void EditorExitAndSaveButtonPressed()
    {
        OnExit?.Invoke();
        titleText.text = savingText;
        buttons.gameObject.SetActive(false);
    }
    
    public void EditorCancelButtonPressed()
    {
        if (!inTryAgain)
        {
            SetEnable(false);
            OnCancel?.Invoke();
        }
        else
        {
            Application.Quit();
        }
    }

    public void SetWebGlCloseMode()
    {
        titleText.text = closeWebGlText;
    }

    public void SetEnable(bool enable)
    {
        gameObject.SetActive(enable);
    }

    public void TryAgain()
    {
        inTryAgain = true;
        buttons.gameObject.SetActive(true);
        titleText.text = tryTitleText;
        // Needs at least two Text children under buttons; the first becomes the retry label, the
        // second the quit without cloud save label.
        textButtons[0].text = tryButtonSave;
        textButtons[1].text = tryButtonExitWithNoSaving;
    }
}
