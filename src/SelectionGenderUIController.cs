/*
 * Drives the gender-selection screen from UI events. Open shows the view, and Close hides it and
 * loads the "Login" scene. The male and female selections look up a gender index in the UI
 * settings asset, play a click sound and persist the choice through genderSettings. They also
 * write a fixed 0 or 1 to the "LastGender" preference and to the static genderId. OnEnable resets
 * the gender and login assets before listening, and Initialize binds persistence to the login
 * email.
 */
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SelectionGenderUIController : ControllerBase, MMEventListener<UIEvent>
{
    #region INSPECTOR
    [Header("Dependencies")]
    [SerializeField]
    protected SelectGenderUIView selectGenderView;


    [Header("Settings")]
    [SerializeField]
    protected CharacterGenderSelectedSO genderSettings;

    [SerializeField]
    protected SelectGenderUISettingsSO genderUISettings;

    [SerializeField]
    protected LoginDataSO loginData;

    [SerializeField]
    protected GenderNameSO maleReference;
    [SerializeField]
    protected GenderNameSO femaleReference;

    [Header("Effects")]
    [SerializeField]
    protected AudioSource _audioSource;
    [SerializeField]
    protected AudioClip _audioButton;

    /// <summary>
    /// This value is static, so it is shared by all instances and survives scene loads. It is null
    /// until a selection is made, then 0 for male and 1 for female, independent of the genderIndex
    /// read from the settings asset.
    /// </summary>
    public static int? genderId = null;

    #endregion
    public override void OnEnable()
    {
        RestartGenderData();
        this.MMEventStartListening<UIEvent>();
    }

    public override void OnDisable()
    {
        this.MMEventStopListening<UIEvent>();
    }

    #region EVENTS

    public virtual void RestartGenderData()
    {
        genderSettings.RestartData();
        loginData.RestartData();
    }

    public virtual void Initialize()
    {
        //Carga y guarda el genero seleccionado en playerpref para usar 
        genderSettings.InitializeSaver(loginData.userEmail);
        // After SaveGender has set genderSelected, the choice is written under the email key.
        // Otherwise the value stored for that email is loaded instead.
        if (genderSettings.genderSelected)
        {
            genderSettings.SaveData();
        }
        else
        {
            genderSettings.LoadData();
        }
    }

    public virtual void LoadData()
    {
        genderSettings.LoadData();
    }

    public virtual void MaleGenderSelected()
    {
        // The saved index comes from the UI settings for the male reference and can differ from
        // the fixed 0 written to "LastGender" below.
        int genderSelection = genderUISettings.GetGenderData(maleReference).genderIndex;

        _audioSource.PlayOneShot(_audioButton);
        SaveGender(genderSelection);

        PlayerPrefs.SetInt("LastGender", 0);


        genderId = 0;

    }

    public virtual void FemaleGenderSelected()
    {
        int genderSelection = genderUISettings.GetGenderData(femaleReference).genderIndex;

        _audioSource.PlayOneShot(_audioButton);
        SaveGender(genderSelection);

        PlayerPrefs.SetInt("LastGender", 1);

        genderId = 1;
    }

    /// <summary>
    /// Shows the select gender view
    /// </summary>
    public virtual void ShowSelectGenderView()
    {
        if (selectGenderView != null)
            selectGenderView.ShowSelectGenderView();
    }

    /// <summary>
    /// Hides the select gender view
    /// </summary>
    public virtual void HideSelectGenderView()
    {
        if (selectGenderView != null)
            selectGenderView.Disable();

        // The Login scene is loaded even when no view is assigned.
        SceneManager.LoadScene("Login");
    }

    /// <summary>
    /// Save the selected gender  
    /// </summary>
    /// <param name="selection"></param>
    protected virtual void SaveGender(int selection)
    {
        genderSettings.genderSelection = selection;
        // Setting genderSelected makes a later Initialize take its save branch instead of loading.
        genderSettings.genderSelected = true;
        genderSettings.SaveData();
    }

    #endregion

    #region MM_METHOD_INTERFACE
    public void OnMMEvent(UIEvent eventType)
    {
        switch (eventType.EventType)
        {
            case (UIEventTypes.Open):
                {
                    ShowSelectGenderView();
                    break;
                }
            case (UIEventTypes.Close):
                {
                    HideSelectGenderView();
                    break;
                }
            case (UIEventTypes.SelectMale):
                {
                    MaleGenderSelected();
                    break;
                }
            case (UIEventTypes.SelectFemale):
                {
                    FemaleGenderSelected();
                    break;
                }
        }
    }
    #endregion
}
