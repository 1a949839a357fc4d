using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;
using System.Text.RegularExpressions;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;

#region Data type classes
[Serializable]
public class DateData
{
    public string[] days;
    public Month[] months;
    public string[] years;
}

[Serializable]
public class Month
{
    public string title;
    public string id;
}
#endregion

public class ManagerRegister : MonoBehaviour
{
    public bool IsTesting = false;
    [Header("Register Configuration")]
    public bool IsPC_Web_Register = true; // Configurable desde el Inspector
    [Header("Dependencies")]
    [SerializeField] private SelectGenderUIView _genderUIView;
    [SerializeField] private SelectionGenderUIController _genderController;
    [SerializeField] private LoginDataSO loginDataSO;
    [SerializeField] private OpenLInk openConsentURL;
    [SerializeField] private ErrorController errorController;

    [Space]
    [Header("Initial Birth Date")]
    public TMP_Dropdown childBirthDayInputField;
    public TMP_Dropdown childBirthMonthInputField;
    public TMP_Dropdown childBirthYearInputField;

    [Space]
    [Header("Child Data")]
    public TMP_InputField childFirstNameInputField;
    public TMP_InputField childLastNameInputField;
    public TMP_InputField childIdNumberInputField;
    public TMP_InputField childEmailInputField;
    public TMP_Dropdown childIdTypeDropdown;
    public TMP_Dropdown childGenderDropdown;

    [Space]
    [Header("Parent Birth Date")]
    public TMP_Dropdown parentBirthDayInputField;
    public TMP_Dropdown parentBirthMonthInputField;
    public TMP_Dropdown parentBirthYearInputField;

    [Space]
    [Header("Parent Data")]
    public TMP_InputField parentNumber;
    public TMP_InputField parentFirstNameInputField;
    public TMP_InputField parentLastNameInputField;
    public TMP_InputField parentIdNumberInputField;
    public TMP_Dropdown parentIdTypeDropdown;
    public TMP_Dropdown representativeRelationshipDropdown;
    public TMP_Dropdown parentGenderDropdown;

    [Space]
    [Header("Country Data")]
    public TMP_InputField countryInput;

    [Space]
    [Header("Mobile data")]
    public TMP_InputField EmailInputField;
    public TMP_InputField PasswordInputField;
    public TMP_InputField ConfirmPasswordInputField;
    public TMP_InputField NameInputField;
    public Button ShowHidePasswordButton;


    [Space]
    [Header("Other Data")]
    public TextMeshProUGUI currentDayTime;
    public TMP_InputField parentEmailInputField;
    public TMP_InputField passwordInputField;
    public TMP_InputField confirmPasswordInputField;
    public Toggle dataConsentToggle;
    public TextMeshProUGUI messageText;
    public Button continueButton;
    public Button backButton;
    public Button showHidePasswordButton;
    public Button goToLogin;

    [Space]
    [Header("Pages")]
    public GameObject[] pages;
    public GameObject[] mobilesPage;

    [Space]
    [Header("Forms Activators")]
    public InputFieldActivatorHandler[] inputFieldActivators;
    public DropdownActivatorHandler[] dropDownActivators;

    [Header("Numeric Input Fields")]
    public TMP_InputField[] inputNumericFields;

    [Space]
    [Header("Settings")]
    [SerializeField] EnviromentSO environment;

    [Space]
    [Header("Bearer Token")]
    public string bearerToken = "YOUR_BEARER_TOKEN"; // Configura esto con el token Bearer necesario
    private string emailErrorMessage = "";
    private Dictionary<string, string> idTypeTranslation;
    private Dictionary<string, string> genderTranslation;
    private Dictionary<string, string> relationshipTranslation;

    #region String literal constants
    const string ShowPasswordText = "Mostrar contraseña";

    const string nameIncomplete = "Escribe tu nombre para continuar";
    const string HidePasswordText = "Ocultar contraseña";
    const string EmailPasswordRequiredMessage = "El correo electrónico y la contraseña son obligatorios";
    const string PasswordsDoNotMatchMessage = "Las contraseñas no coinciden";
    const string PasswordsIncorrectLenght = "La contraseña debe contener al menos 6 caracteres.";
    const string PasswordsContainsAccents = "La contraseña no debe contener acentos.";
    const string PasswordsContainsSpaces = "La contraseña no debe contener espacios en blanco.";
    const string RegistrationFailedMessage = "Registro fallido";
    const string UserAlreadyExistsMessage = "El usuario ya existe";

    const string ContinueText = "Continuar";
    const string RegisterText = "Registrarse";
    #endregion

    private TMP_Dropdown.OptionData removedOption;
    private DateData dateData;
    private CountryData countryData;
    private CityData cityData;

    [Header("Debug")]
    [MMReadOnly]
    [SerializeField] int currentPage = 0;
    private bool isPasswordVisible = false;
    private bool optionRemoved = false;
    private bool optionAdded = false;

    void Awake()
    {
        if (!IsTesting)
        {
            ConfigurePlatform();
        }

        // Deshabilitar todas las páginas al inicio
        if (!IsPC_Web_Register)
        {
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < mobilesPage.Length; i++)
            {
                mobilesPage[i].SetActive(false);
            }
        }
        ShowPage(0);

    }

    void Start()
    {

        GetCurrentDay();
        if (childIdTypeDropdown.options.Count > 3)
        {
            removedOption = childIdTypeDropdown.options[3];    
        }
        continueButton.interactable = true;

        idTypeTranslation = new Dictionary<string, string>
        {
            {"C.C", "C.C"},
            {"T.I", "T.I"},
            {"C.E", "C.E"},
            {"PEP", "PEP"},
            {"Pasaporte", "Passport"}
        };

        genderTranslation = new Dictionary<string, string>
        {
            {"Masculino", "Male"},
            {"Femenino", "Female"},
            {"No binario", "Non-binary"},
            {"Otro", "Other"}
        };

        relationshipTranslation = new Dictionary<string, string>
        {
            {"Madre", "Mother"},
            {"Padre", "Father"},
            {"Abuela", "Grandmother"},
            {"Abuelo", "Grandfather"},
            {"Tia", "Aunt"},
            {"Tio", "Uncle"},
            {"Hermana", "Sister"},
            {"Hermano", "Brother"},
            {"Primo", "Cousin"},
            {"Prima", "Cousin"},
            {"Tutor", "Guardian"}
        };

        LoadDateDataFromJson();
        LoadCitiesFromJSON();

        passwordInputField.contentType = TMP_InputField.ContentType.Password;
        confirmPasswordInputField.contentType = TMP_InputField.ContentType.Password;
        passwordInputField.ForceLabelUpdate();
        confirmPasswordInputField.ForceLabelUpdate();

        PasswordInputField.contentType = TMP_InputField.ContentType.Password;
        ConfirmPasswordInputField.contentType = TMP_InputField.ContentType.Password;
        PasswordInputField.ForceLabelUpdate();
        ConfirmPasswordInputField.ForceLabelUpdate();

        // Adding input field validation for numeric characters
        foreach (var inputField in inputNumericFields)
        {
            inputField.onValueChanged.AddListener(ValidateInput);
        }

        // Añadir eventos a los botones
        showHidePasswordButton.GetComponentInChildren<TextMeshProUGUI>().text = ShowPasswordText;
        showHidePasswordButton.onClick.AddListener(TogglePasswordVisibility);

        ShowHidePasswordButton.GetComponentInChildren<TextMeshProUGUI>().text = ShowPasswordText;
        ShowHidePasswordButton.onClick.AddListener(TogglePasswordVisibility2);
        continueButton.onClick.AddListener(ContinueButtonClicked);
        backButton.onClick.AddListener(BackButtonClicked);

        goToLogin.onClick.AddListener(GoToLogin);
    }
    
    private void ConfigurePlatform()
    {
        #if UNITY_WEBGL || UNITY_WEBPLAYER
                    IsPC_Web_Register = true;
        #elif UNITY_STANDALONE || UNITY_STANDALONE_WIN
          IsPC_Web_Register = false;
        #elif UNITY_IOS || UNITY_ANDROID
                    IsPC_Web_Register = false;
        #endif
    }
    
    void GetCurrentDay()
    {
        // Obtén la fecha y hora actuales
        DateTime now = DateTime.Now;

        // Extrae el año, mes y día
        int year = now.Year;
        int month = now.Month;
        int day = now.Day;

        currentDayTime.text = day + "/" + month + "/" + year;
    }

    void LoadDateDataFromJson()
    {
        Debug.Log("GetData");
        string filePath = Path.Combine(Application.streamingAssetsPath, "dates.json");

        string endPoint = "calendar";

        StartCoroutine(SubGettingData(endPoint, (data) =>
        {
            if (data != null)
            {
                dateData = new DateData();
                dateData = JsonUtility.FromJson<DateData>(data);

                PopulateDateDropdowns();
            }
        }));
    }

    void ValidateInput(string input)
    {
        string validInput = "";
        foreach (char c in input)
        {
            if (char.IsDigit(c))
            {
                validInput += c;
            }
        }

        // Si la entrada es diferente a la válida, actualiza el campo que la tiene
        if (input != validInput)
        {
            foreach (var inputField in inputNumericFields)
            {
                if (inputField.text == input) inputField.text = validInput;
            }
        }
    }


    void PopulateDateDropdowns()
    {
        // Clear existing options
        parentBirthDayInputField.ClearOptions();
        parentBirthMonthInputField.ClearOptions();
        parentBirthYearInputField.ClearOptions();
        childBirthDayInputField.ClearOptions();
        childBirthMonthInputField.ClearOptions();
        childBirthYearInputField.ClearOptions();

        // Populate days
        foreach (var day in dateData.days)
        {
            parentBirthDayInputField.options.Add(new TMP_Dropdown.OptionData(day));
            childBirthDayInputField.options.Add(new TMP_Dropdown.OptionData(day));
        }

        // Populate months
        foreach (var month in dateData.months)
        {
            parentBirthMonthInputField.options.Add(new TMP_Dropdown.OptionData(month.id));
            childBirthMonthInputField.options.Add(new TMP_Dropdown.OptionData(month.id));
        }

        // Populate years
        foreach (var year in dateData.years)
        {
            parentBirthYearInputField.options.Add(new TMP_Dropdown.OptionData(year));
            childBirthYearInputField.options.Add(new TMP_Dropdown.OptionData(year));
        }

        parentBirthDayInputField.RefreshShownValue();
        parentBirthMonthInputField.RefreshShownValue();
        parentBirthYearInputField.RefreshShownValue();

        childBirthDayInputField.RefreshShownValue();
        childBirthMonthInputField.RefreshShownValue();
        childBirthYearInputField.RefreshShownValue();


        Debug.Log($"DataGetted {childBirthDayInputField.options.Count}");
    }

    #region Prefilled Data Section

    void LoadCitiesFromJSON()
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, "cities.json");
        string endPoint = "departments";

        StartCoroutine(SubGettingData(endPoint, (data) =>
        {
            if (data != null)
            {
                cityData = new CityData();
                cityData = JsonUtility.FromJson<CityData>(data);
            }
        }));
    }

    #endregion

    IEnumerator SubGettingData(string endPoint, System.Action<string> ServerResponse)
    {
        string serverUrl = $"{environment.CurrentServerUrl}/{endPoint}";
        Debug.Log("URL: " + serverUrl);
        using (UnityWebRequest webRequest = UnityWebRequest.Get(serverUrl))
        {
            yield return webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                string errorMessage = $"Error al obtener datos: {webRequest.error}";

                // Análisis específico del error según el código de respuesta
                switch (webRequest.responseCode)
                {
                    case 400:
                        errorMessage = "Solicitud incorrecta. Verifica los datos enviados.";
                        break;
                    case 401:
                        errorMessage = "No autorizado. Verifica tus credenciales.";
                        break;
                    case 403:
                        errorMessage = "Acceso denegado. No tienes permisos para esta acción.";
                        break;
                    case 404:
                        errorMessage = "El recurso solicitado no existe en el servidor.";
                        break;
                    case 500:
                        errorMessage = "El servidor encontró un error inesperado.";
                        break;
                    default:
                        errorMessage = $"Error HTTP {webRequest.responseCode}: {webRequest.error}";
                        break;
                }

                Debug.LogError(errorMessage);

                // Mostrar el error en la interfaz si hay un controlador de errores
                if (errorController != null)
                {
                    errorController.ShowError(errorMessage, $"{webRequest.responseCode}");
                }

                ServerResponse?.Invoke(null); // callers take null as no data
            }
            else
            {
                string responseContent = webRequest.downloadHandler.text;

                // Validar que la respuesta no sea nula o vacía
                if (string.IsNullOrEmpty(responseContent))
                {
                    ServerResponse?.Invoke(null); // an empty body is no data too
                }
                else
                {
                    // Retornar los datos al cliente
                    ServerResponse?.Invoke(responseContent);
                }
            }
        }
    }




    void OnServerResponse(UnityWebRequest webRequest, System.Action<string> OnServerResponse)
    {
        if (webRequest.result != UnityWebRequest.Result.Success)
        {
            Debug.Log($"Error: {webRequest.result}");
            OnServerResponse.Invoke(null);
        }
        else
        {
            OnServerResponse.Invoke(webRequest.downloadHandler.text);
        }
    }

    public void ContinueButtonClickeds()
    {
        int age = CalculateAge();
        Debug.Log($"Age: {age}");

        Debug.Log($"Current Page: {currentPage}");

        if (IsPC_Web_Register)
        {
            if (currentPage < pages.Length - 1)
            {
                if (currentPage == 1)
                {
                    if (age >= 18)
                    {
                        ShowPage(currentPage + 2);
                        SetActiveInputFieldForms(1);
                    }
                    else
                    {
                        ShowPage(currentPage + 1);
                        SetActiveInputFieldForms(0);
                    }
                }
                else if (currentPage == 0) //muestra consentimientoss
                {
                    if (dataConsentToggle.isOn)
                    {
                        ShowPage(currentPage + 1);
                        SetActiveDropdownForms(0);
                    }
                }
                else if (currentPage == 2) //activa y descativa opciones del combobox
                {
                    if (age < 18 && !optionRemoved)
                    {
                        if (childIdTypeDropdown.options.Count > 3)
                        {
                            childIdTypeDropdown.options.RemoveAt(3);
                            childIdTypeDropdown.RefreshShownValue();
                            optionRemoved = true;
                            optionAdded = false;
                        }
                    }
                    else if (age >= 18 && !optionAdded && removedOption != null)
                    {
                        childIdTypeDropdown.options.Insert(3, removedOption);
                        childIdTypeDropdown.RefreshShownValue();
                        optionAdded = true;
                        optionRemoved = false;
                    }


                    if (!string.IsNullOrEmpty(parentNumber.text) && // prefijo o lada en el celular
                        !string.IsNullOrEmpty(parentFirstNameInputField.text) &&
                        !string.IsNullOrEmpty(parentLastNameInputField.text) &&
                        !string.IsNullOrEmpty(parentIdNumberInputField.text) &&
                        !string.IsNullOrEmpty(parentEmailInputField.text) &&
                        parentIdTypeDropdown.value != -1 && // -1 significa que no se ha seleccionado ninguna opción
                        representativeRelationshipDropdown.value != -1 &&
                        parentGenderDropdown.value != -1)
                    {
                        if(!EmailValidator.IsValidStrict(parentEmailInputField.text, out emailErrorMessage))
                        {
                            messageText.text = emailErrorMessage;
                            return;
                        }
                        ShowPage(currentPage + 1);
                        SetActiveInputFieldForms(1);
                        messageText.text = "";
                    }
                    else
                    {
                        messageText.text = "Falta algún dato por registrarse";
                    }
                }
                else if (currentPage == 3)
                {
                    if (!string.IsNullOrEmpty(childFirstNameInputField.text) &&
                        !string.IsNullOrEmpty(childLastNameInputField.text) &&
                        !string.IsNullOrEmpty(childIdNumberInputField.text) &&
                        !string.IsNullOrEmpty(childEmailInputField.text) &&
                        childIdTypeDropdown.value != -1 && // -1 significa que no se ha seleccionado ninguna opción
                        childGenderDropdown.value != -1)
                    {
                        if(!EmailValidator.IsValidStrict(childEmailInputField.text, out emailErrorMessage))
                        {
                            messageText.text = emailErrorMessage;
                            return;
                        }
                        ShowPage(currentPage + 1);
                        SetActiveDropdownForms(1);
                        messageText.text = "";
                    }
                    else
                    {
                        messageText.text = "Falta algún dato por registrarse";
                    }
                }
                else if (currentPage == 4)
                {
                    if (!string.IsNullOrEmpty(countryInput.text))
                    {
                        ShowPage(currentPage + 1);
                        SetActiveInputFieldForms(2);
                        messageText.text = "";
                    }
                    else
                    {
                        messageText.text = "Falta algún dato por registrarse";
                    }
                }
                else
                {
                    ShowPage(currentPage + 1);
                    SetActiveInputFieldForms(0);
                }
            }
            else
            {
                RegisterButtonClicked();
            }
        }
        else
        {
            if (currentPage == -1)
            {
                if (dataConsentToggle.isOn)
                {
                    currentPage = 0;
                    ShowPage(currentPage + 1);
                }
            }
            else if (currentPage == 1)
            {
                RegisterButtonClicked2();
            }
        }
    }

    public void ContinueButtonClicked()
    {
        int age = CalculateAge();

        if (currentPage < pages.Length)
        {
            if (IsPC_Web_Register)
            {
                switch (currentPage)
                {
                    case 0:
                        ShowPage(1);
                        SetActiveDropdownForms(0);
                        if (age >= 18)
                        {
                            openConsentURL.SetIsParent();
                        }
                        else
                        {
                            openConsentURL.SetIsChild();
                        }
                        break;

                    case 1:
                        if (!dataConsentToggle.isOn) return;

                        if (age >= 18)
                        {
                            ShowPage(3);
                            SetActiveInputFieldForms(1);
                        }
                        else
                        {
                            ShowPage(2);
                            SetActiveInputFieldForms(0);
                        }
                        break;

                    case 2:
                        // Lógica de ajuste dinámico del dropdown
                        if (age < 18 && !optionRemoved)
                        {
                            if (childIdTypeDropdown.options.Count > 3)
                            {
                                childIdTypeDropdown.options.RemoveAt(3);
                                childIdTypeDropdown.RefreshShownValue();
                                optionRemoved = true;
                                optionAdded = false;
                            }
                        }
                        else if (age >= 18 && !optionAdded && removedOption != null)
                        {
                            childIdTypeDropdown.options.Insert(3, removedOption);
                            childIdTypeDropdown.RefreshShownValue();
                            optionAdded = true;
                            optionRemoved = false;
                        }

                        // Validaciones del formulario del tutor/representante
                        if (!string.IsNullOrEmpty(parentNumber.text) &&
                            !string.IsNullOrEmpty(parentFirstNameInputField.text) &&
                            !string.IsNullOrEmpty(parentLastNameInputField.text) &&
                            !string.IsNullOrEmpty(parentIdNumberInputField.text) &&
                            !string.IsNullOrEmpty(parentEmailInputField.text) &&
                            parentIdTypeDropdown.value != -1 &&
                            representativeRelationshipDropdown.value != -1 &&
                            parentGenderDropdown.value != -1)
                        {
                            if (!EmailValidator.IsValidStrict(parentEmailInputField.text, out emailErrorMessage))
                            {
                                messageText.text = emailErrorMessage;
                                return;
                            }
                            ShowPage(3);
                            messageText.text = "";
                        }
                        else
                        {
                            messageText.text = "Falta algún dato por registrarse";
                        }
                        break;

                    case 3:
                        if (!string.IsNullOrEmpty(childFirstNameInputField.text) &&
                            !string.IsNullOrEmpty(childLastNameInputField.text) &&
                            !string.IsNullOrEmpty(childIdNumberInputField.text) &&
                            !string.IsNullOrEmpty(childEmailInputField.text) &&
                            childIdTypeDropdown.value != -1 &&
                            childGenderDropdown.value != -1)
                        {
                            if (!EmailValidator.IsValidStrict(childEmailInputField.text, out emailErrorMessage))
                            {
                                messageText.text = emailErrorMessage;
                                return;
                            }
                            ShowPage(4);
                            messageText.text = "";
                        }
                        else
                        {
                            messageText.text = "Falta algún dato por registrarse";
                        }
                        break;

                    case 4:
                        if (!string.IsNullOrEmpty(countryInput.text))
                        {
                            ShowPage(5);
                            SetActiveInputFieldForms(2);
                            messageText.text = "";
                        }
                        else
                        {
                            messageText.text = "Falta algún dato por registrarse";
                        }
                        break;

                    case 5:
                        RegisterButtonClicked();
                        break;
                }
            }
            else
            {
                // Lógica para dispositivos móviles
                switch (currentPage)
                {
                    case 0:
                        if (!dataConsentToggle.isOn) return;
                        ShowPage(1);
                        break;

                    case 1:
                        RegisterButtonClicked2();
                        break;
                }
            }
        }
    }

    void ShowPage(int pageIndex)
    {
        if(IsPC_Web_Register)
        {
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].SetActive(i == pageIndex);
            }
            currentPage = pageIndex;

            if(currentPage == pages.Length - 1)
            {
                continueButton.GetComponentInChildren<TextMeshProUGUI>().text = RegisterText;
            }
            else
            {
                continueButton.GetComponentInChildren<TextMeshProUGUI>().text = ContinueText;
            }
        }
        else
        {
            for (int i = 0; i < mobilesPage.Length; i++)
            {
                mobilesPage[i].SetActive(i == pageIndex);
            }
            currentPage = pageIndex;
        }
    }

    public void BackButtonClicked()
    {
        int age = CalculateAge();
        messageText.text = "";

        switch (currentPage)
        {
            case 3:
                if (age >= 18)
                {
                    ShowPage(1);
                }
                else
                {
                    ShowPage(2);
                }
                break;
            case 4:
                if (age >= 18)
                {
                    ShowPage(3);
                }
                else
                {
                    ShowPage(2);
                }
                break;
            case 5:
                ShowPage(4);
                break;
            case 0:
                break;
            default:
                ShowPage(currentPage - 1);
                break;
        }
    }

    public void BackButtonClickeds()
    {
        int age = CalculateAge();
        messageText.text = "";

        if (currentPage == 0)
        {
            return;
        }

        if (currentPage > 0)
        {
            if (age >= 18)
            {
                if (currentPage == 3)
                {
                    ShowPage(currentPage - 2);
                }
                else
                {
                    ShowPage(currentPage - 1);
                }

            }
            else
            {
                ShowPage(currentPage - 1);
            }
        }
    }

    private int CalculateAge()
    {
        // Obtener valores seleccionados del dropdown
        string dayStr = "";
        string monthStr = "";
        string yearStr = "";

        // Validar que hay opciones disponibles y que el value es válido antes de acceder a options
        if (childBirthDayInputField.value >= 0 && childBirthDayInputField.value < childBirthDayInputField.options.Count)
        {
            dayStr = childBirthDayInputField.options[childBirthDayInputField.value].text;
        }
        if (childBirthMonthInputField.value >= 0 && childBirthMonthInputField.value < childBirthMonthInputField.options.Count)
        {
            monthStr = childBirthMonthInputField.options[childBirthMonthInputField.value].text;
        }
        if (childBirthYearInputField.value >= 0 && childBirthYearInputField.value < childBirthYearInputField.options.Count)
        {
            yearStr = childBirthYearInputField.options[childBirthYearInputField.value].text;
        }

        // Continúa con tu lógica actual pero asegúrate de que tienes todos los datos
        if (string.IsNullOrEmpty(dayStr) || string.IsNullOrEmpty(monthStr) || string.IsNullOrEmpty(yearStr))
        {
            return -1; // datos incompletos
        }

        int day, month, year;
        if (!int.TryParse(dayStr, out day) ||
            !int.TryParse(monthStr, out month) ||
            !int.TryParse(yearStr, out year))
        {
            return -1; // error al analizar los datos
        }

        DateTime birthDate;
        try
        {
            birthDate = new DateTime(year, month, day);
        }
        catch (Exception e)
        {
            Debug.Log($"Fecha es: {year}/{month}/{day}");
            Debug.Log($"Fecha inválida: {e.Message}");
            return -1; // Fecha inválida
        }

        DateTime today = DateTime.Now;
        int age = today.Year - birthDate.Year;
        if (today.Month < birthDate.Month || (today.Month == birthDate.Month && today.Day < birthDate.Day))
        {
            age--;
        }
        return age;
    }


    public void RegisterButtonClicked()
    {
        string email = childEmailInputField.text;
        string password = passwordInputField.text;
        string confirmPassword = confirmPasswordInputField.text;

        // Validate email and password
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
        {
            messageText.text = EmailPasswordRequiredMessage;
            return;
        }

        // Validate password confirmation
        if (password != confirmPassword)
        {
            messageText.text = PasswordsDoNotMatchMessage;
            return;
        }

        //validar contraseña
        if (password.Length < 6)
        {
            messageText.text = PasswordsIncorrectLenght;
            return;
        }

        //validar acentos
        if (ContainsAccents(password))
        {
            messageText.text = PasswordsContainsAccents;
            return;
        }

        //validar espacios
        if (ContainsSpaces(password))
        {
            messageText.text = PasswordsContainsSpaces;
            return;
        }

        //desactivar boton
        continueButton.interactable = false;


        // Call IEnumerator to register user
        StartCoroutine(Register());
    }

    public void RegisterButtonClicked2()
    {
        string name = NameInputField.text;
        string email = EmailInputField.text;
        string password = PasswordInputField.text;
        string confirmPassword = ConfirmPasswordInputField.text;

        // Validate email and password
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
        {
            messageText.text = nameIncomplete;
            return;
        }
        // Validate email and password
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
        {
            messageText.text = EmailPasswordRequiredMessage;
            return;
        }

        if (!EmailValidator.IsValidStrict(email, out emailErrorMessage))
        {
            messageText.text = emailErrorMessage;
            return;
        }

        // Validate password confirmation
        if (password != confirmPassword)
        {
            messageText.text = PasswordsDoNotMatchMessage;
            return;
        }

        //validar contraseña
        if (password.Length < 6)
        {
            messageText.text = PasswordsIncorrectLenght;
            return;
        }

        //validar acentos
        if (ContainsAccents(password))
        {
            messageText.text = PasswordsContainsAccents;
            return;
        }

        //validar espacios
        if (ContainsSpaces(password))
        {
            messageText.text = PasswordsContainsSpaces;
            return;
        }

        //desactivar boton
        continueButton.interactable = false;


        // Call IEnumerator to register user
        StartCoroutine(Register2());
    }

    void TogglePasswordVisibility()
    {
        isPasswordVisible = !isPasswordVisible;

        if (isPasswordVisible)
        {
            passwordInputField.contentType = TMP_InputField.ContentType.Standard;
            confirmPasswordInputField.contentType = TMP_InputField.ContentType.Standard;
            showHidePasswordButton.GetComponentInChildren<TextMeshProUGUI>().text = HidePasswordText;
        }
        else
        {
            passwordInputField.contentType = TMP_InputField.ContentType.Password;
            confirmPasswordInputField.contentType = TMP_InputField.ContentType.Password;
            showHidePasswordButton.GetComponentInChildren<TextMeshProUGUI>().text = ShowPasswordText;
        }

        // Force label update
        passwordInputField.ForceLabelUpdate();
        confirmPasswordInputField.ForceLabelUpdate();
    }

    void TogglePasswordVisibility2()
    {
        isPasswordVisible = !isPasswordVisible;

        if (isPasswordVisible)
        {
            PasswordInputField.contentType = TMP_InputField.ContentType.Standard;
            ConfirmPasswordInputField.contentType = TMP_InputField.ContentType.Standard;
            ShowHidePasswordButton.GetComponentInChildren<TextMeshProUGUI>().text = HidePasswordText;
        }
        else
        {
            PasswordInputField.contentType = TMP_InputField.ContentType.Password;
            ConfirmPasswordInputField.contentType = TMP_InputField.ContentType.Password;
            ShowHidePasswordButton.GetComponentInChildren<TextMeshProUGUI>().text = ShowPasswordText;
        }

        // Force label update
        PasswordInputField.ForceLabelUpdate();
        ConfirmPasswordInputField.ForceLabelUpdate();
    }

    void GoToLogin()
    {
        SceneManager.LoadScene("Login");
    }

    void SetActiveInputFieldForms(int index)
    {
        for (int i = 0; i < inputFieldActivators.Length; i++)
        {
            if (i == index)
            {
                inputFieldActivators[i].SetActiveForm();
            }
            else
            {
                inputFieldActivators[i].DesactiveForm();
            }
        }
    }

    void SetActiveDropdownForms(int index)
    {
        for (int i = 0; i < dropDownActivators.Length; i++)
        {
            if (i == index)
            {
                dropDownActivators[i].SetActiveForm();
            }
            else
            {
                dropDownActivators[i].DesactiveForm();
            }
        }
    }

    bool ContainsSpaces(string input)
    {
        return input.Contains(" ");
    }

    bool ContainsAccents(string input)
    {
        string pattern = @"[áéíóúÁÉÍÓÚñÑ]";
        return Regex.IsMatch(input, pattern);
    }

    #region Backend Methods    

    IEnumerator Register()
    {
        // Construct registration data for the selected user

        string birthdate = $"{childBirthYearInputField.options[childBirthYearInputField.value].text}-{childBirthMonthInputField.options[childBirthMonthInputField.value].text.PadLeft(2, '0')}-{childBirthDayInputField.options[childBirthDayInputField.value].text.PadLeft(2, '0')}";
        string selectedTypeIdToSend = idTypeTranslation[childIdTypeDropdown.options[childIdTypeDropdown.value].text];
        string selectedGenderToSend = genderTranslation[childGenderDropdown.options[childGenderDropdown.value].text];

        string selectedSocioeconomicStatusArray = null;

        int age = CalculateAge();
        string userData;
        try
        {
            if (age >= 18)
            {
                // Adult
                userData = JsonUtility.ToJson(new UserOlder
                {
                    //Parent Data
                    password = passwordInputField.text,

                    //Child Data
                    child_last_name = childLastNameInputField.text,
                    child_id_number = childIdNumberInputField.text,
                    child_date = birthdate,
                    child_email = childEmailInputField.text,
                    child_id_type = selectedTypeIdToSend,
                    child_gender = selectedGenderToSend,
                    socioeconomic_status = selectedSocioeconomicStatusArray,
                    child_first_name = childFirstNameInputField.text,
                    country = countryInput.text,
                    state = null,
                    city = null,
                    data_consent = dataConsentToggle.isOn
                });
            }
            else
            {
                // Minor
                string parentBirthdate = $"{parentBirthYearInputField.options[parentBirthYearInputField.value].text}-{parentBirthMonthInputField.options[parentBirthMonthInputField.value].text.PadLeft(2, '0')}-{parentBirthDayInputField.options[parentBirthDayInputField.value].text.PadLeft(2, '0')}";
                string parentSelectedTypeIdToSend = idTypeTranslation[parentIdTypeDropdown.options[parentIdTypeDropdown.value].text];
                string parentSelectedRelationshipToSend = relationshipTranslation[representativeRelationshipDropdown.options[representativeRelationshipDropdown.value].text];
                string parentSelectedGenderToSend = genderTranslation[parentGenderDropdown.options[parentGenderDropdown.value].text];

                userData = JsonUtility.ToJson(new User
                {
                    //Parent data
                    parent_email = parentEmailInputField.text,
                    parent_phone = parentNumber.text,
                    parent_date = parentBirthdate,
                    parent_first_name = parentFirstNameInputField.text,
                    parent_last_name = parentLastNameInputField.text,
                    parent_id_number = parentIdNumberInputField.text,
                    parent_id_type = parentSelectedTypeIdToSend,
                    representative_relationship = parentSelectedRelationshipToSend,
                    parent_gender = parentSelectedGenderToSend,
                    password = passwordInputField.text,

                    //Child data
                    child_last_name = childLastNameInputField.text,
                    child_id_number = childIdNumberInputField.text,
                    child_date = birthdate,
                    child_email = childEmailInputField.text,
                    child_id_type = selectedTypeIdToSend,
                    child_gender = selectedGenderToSend,
                    socioeconomic_status = selectedSocioeconomicStatusArray,
                    child_first_name = childFirstNameInputField.text,
                    country = countryInput.text,
                    state = null,
                    city = null,
                    data_consent = dataConsentToggle.isOn
                });
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error en la serialización de datos: " + e.Message);
            if (errorController != null)
            {
                errorController.ShowError("Error en la serialización de datos:", e.Message);
            }
            yield break;
        }

        string serverUrl = $"{environment.CurrentServerUrl}/register";


        // POST request
        Debug.Log("Sending POST request to " + serverUrl);

        using (UnityWebRequest webRequest = new UnityWebRequest(serverUrl, "POST"))
        {
            byte[] bodyRaw = new UTF8Encoding().GetBytes(userData);
            webRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            webRequest.SetRequestHeader("Content-Type", "application/json");

            yield return webRequest.SendWebRequest();

            Debug.Log($"Result: {webRequest.result}");

            if (webRequest.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError("Request failed: " + webRequest.error);
                if (errorController != null)
                {
                    errorController.ShowError("Request failed:", webRequest.error);
                }
                messageText.text = RegistrationFailedMessage;
                continueButton.interactable = true;
            }
            else if (webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log("Request: " + webRequest.error);
                messageText.text = UserAlreadyExistsMessage;
                continueButton.interactable = true;
            }
            else
            {
                RegisterResponse response = JsonUtility.FromJson<RegisterResponse>(webRequest.downloadHandler.text);
                if (response != null)
                {
                    Debug.Log(response.message);
                    if (response.message == "USER_ALREADY_EXISTS")
                    {
                        messageText.text = UserAlreadyExistsMessage;
                        continueButton.interactable = true;
                    }
                    else if (!string.IsNullOrEmpty(response.message))
                    {
                        messageText.text = response.message;
                        loginDataSO.userEmail = childEmailInputField.text;
                        _genderController.Initialize();
                        _genderUIView.ShowSelectGenderView();
                    }
                    else
                    {
                        messageText.text = RegistrationFailedMessage;
                        continueButton.interactable = true;
                    }
                }
                else
                {
                    messageText.text = RegistrationFailedMessage;
                    continueButton.interactable = true;
                }
            }
        }
    }

    IEnumerator Register2()
    {
        // Construct registration data for the selected user
        string userData = JsonUtility.ToJson(new UserBasicInfo
        {
            child_first_name = NameInputField.text,
            child_email = EmailInputField.text,
            password = PasswordInputField.text
        });

        string serverUrl = $"{environment.CurrentServerUrl}/register";


        // POST request
        Debug.Log("Sending POST request to " + serverUrl);

        using (UnityWebRequest webRequest = new UnityWebRequest(serverUrl, "POST"))
        {
            byte[] bodyRaw = new UTF8Encoding().GetBytes(userData);
            webRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            webRequest.SetRequestHeader("Content-Type", "application/json");

            yield return webRequest.SendWebRequest();

            if (webRequest.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError("Request failed: " + webRequest.error);
                if (errorController != null)
                {
                    errorController.ShowError("Request failed:", webRequest.error);
                }
                messageText.text = RegistrationFailedMessage;
                continueButton.interactable = true;
            }
            else if (webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log("Request: " + webRequest.error);
                messageText.text = UserAlreadyExistsMessage;
                continueButton.interactable = true;
            }
            else
            {
                RegisterResponse response = JsonUtility.FromJson<RegisterResponse>(webRequest.downloadHandler.text);
                if (response != null)
                {
                    Debug.Log(response.message);
                    if (response.message == "USER_ALREADY_EXISTS")
                    {
                        messageText.text = UserAlreadyExistsMessage;
                        continueButton.interactable = true;
                    }
                    else if (!string.IsNullOrEmpty(response.message))
                    {
                        messageText.text = response.message;
                        loginDataSO.userEmail = EmailInputField.text;
                        _genderController.Initialize();
                        _genderUIView.ShowSelectGenderView();
                    }
                    else
                    {
                        messageText.text = RegistrationFailedMessage;
                        continueButton.interactable = true;
                    }
                }
                else
                {
                    messageText.text = RegistrationFailedMessage;
                    continueButton.interactable = true;
                }
            }
        }
    }

    #endregion

    void OnDestroy()
    {
        StopAllCoroutines();
    }


}
