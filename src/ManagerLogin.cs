/*
 * Drives the login scene: a main email and password form plus overlay panels for password reset
 * and account deletion, each shown or hidden by setting a CanvasGroup's alpha, interactable and
 * blocksRaycasts together. Login, reset and deletion each run as a coroutine that posts JSON to
 * the Firebase Identity Toolkit REST API, using the API key from the environment asset that Awake
 * prepares. A successful login stores the returned tokens in ApiManager and loads nextSceneName;
 * deletion first signs in the same way and then asks ApiManager to delete the account. The
 * isInLoginScreen flag and the loading overlay decide when Enter submits the main form.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections;

public class ManagerLogin : MonoBehaviour
{

    /// <summary>
    /// Every use is guarded by a null check, so when this is unassigned the dialog-style errors are
    /// simply not shown.
    /// </summary>
    public ErrorController errorController;

    public TMP_InputField emailInputField;
    public TMP_InputField passwordInputField;
    public TextMeshProUGUI messageText;
    public Button loginButton;
    public Button resetScreenButton;
    public Button loginScreenButton;
    public Button showHidePasswordButton;
    public Button showHideDeletePasswordButton;
    
    public Button registerButton;

    public Button deleteAccountButton;
    public Button comfirmDeleteAccountButton;
    public Button deleteAccountCancelButton;
    /// <summary>
    /// Awake calls SetUrls on it, and every request URL in this class reads CurrentFirebaseApiKey
    /// from it.
    /// </summary>
    [SerializeField] private EnviromentSO environment;
    /// <summary>
    /// Receives the signed-in email after a successful login.
    /// </summary>
    [SerializeField] private LoginDataSO loginDataSO;

    [SerializeField] private SelectionGenderUIController genderController;
    
    /// <summary>
    /// The Open and Close methods switch these three handlers so that only one form is active at a
    /// time: the main form here, the recovery form or the deletion form.
    /// </summary>
    [SerializeField] private InputFieldActivatorHandler inputFieldActivatorHandler;
    [SerializeField] private InputFieldActivatorHandler inputEmailRecoverActivatorHandler;
    [SerializeField] private InputFieldActivatorHandler inputDeleteActivatorHandler;

    /// <summary>
    /// Set, together with the UserEmail PlayerPrefs key, as soon as a login request starts and
    /// before the server answers, so it also holds the email of a failed attempt.
    /// </summary>
    public static string UserEmail { get; private set; }

    public string nextSceneName;
    
    public string registerSceneName;

    public string deleteAccountURL;

    /// <summary>
    /// Cleared by OpenResetScreen, OpenDeleteAccountScreen and OnPasswordResetRequest and set again
    /// by both Close methods; Update reads it to decide whether Enter submits the login form.
    /// </summary>
    public bool isInLoginScreen = true;
    /// <summary>
    /// Static, so handlers registered anywhere are invoked; it is raised only after the scene load
    /// for nextSceneName has been requested.
    /// </summary>
    public static System.Action OnLoginSuccess;

    [Header("Reset Screen")]
    public CanvasGroup resetScreen;
    /// <summary>
    /// The blocksRaycasts value of this overlay also serves as the pending-login flag read in
    /// Update, so its three properties must always be changed together.
    /// </summary>
    public CanvasGroup loadingScreen;
    public CanvasGroup deleteScreen;
    public Button resetButton;
    public TMP_InputField emailInputResetField;
    public TMP_InputField emailInputDeleteField;
    public TMP_InputField passwordInputDeleteField;

    public TextMeshProUGUI messageResetText;
    public TextMeshProUGUI messageDeleteText;

    //for testing purposes
    public bool isTesting = false;

    //Variables para la verificación
    private bool isPasswordVisible = false;
    /// <summary>
    /// Kept separate from isPasswordVisible so each password field toggles on its own; both start
    /// false to match the masked content type set in Start.
    /// </summary>
    private bool isDeletePasswordVisible = false;
    /// <summary>
    /// Awake runs before Start and before any button can be pressed, so the URLs and key are ready
    /// before the first request is built.
    /// </summary>
    private void Awake()
    {
        environment.SetUrls();
    }

    /// <summary>
    /// Hides the loading overlay, masks both password fields, wires every button and input listener
    /// and subscribes to session expiry. It then closes both panels, which also marks the main
    /// screen as active and activates its form.
    /// </summary>
    void Start()
    {
        loadingScreen.alpha = 0;
        loadingScreen.blocksRaycasts = false;
        loadingScreen.interactable = false;

        passwordInputField.contentType = TMP_InputField.ContentType.Password;
        passwordInputDeleteField.contentType = TMP_InputField.ContentType.Password;
        passwordInputField.ForceLabelUpdate();

        //Verificación
        showHidePasswordButton.GetComponentInChildren<TextMeshProUGUI>().text = "Mostrar";
        showHideDeletePasswordButton.GetComponentInChildren<TextMeshProUGUI>().text = "Mostrar";

        loginButton.onClick.AddListener(LoginButtonClicked);
        showHidePasswordButton.onClick.AddListener(TogglePasswordVisibility);
        showHideDeletePasswordButton.onClick.AddListener(ToggleDeletePasswordVisibility);
        registerButton.onClick.AddListener(RegisterButtonClicked);
        resetButton.onClick.AddListener(OnPasswordResetRequest);
        resetScreenButton.onClick.AddListener(OpenResetScreen);
        loginScreenButton.onClick.AddListener(CloseResetScreen);

        inputFieldActivatorHandler.SetActiveForm();

        emailInputField.onValueChanged.AddListener(email =>
        {
            EmailInputMethod(email);
        });
        deleteAccountButton.onClick.AddListener(OpenDeleteAccountScreen);
        comfirmDeleteAccountButton.onClick.AddListener(DeleteAccountConfirmed);
        deleteAccountCancelButton.onClick.AddListener(CloseDeleteScreen);

        // Paired with the removal in OnDestroy, so the ApiManager instance stops calling this
        // component once it is destroyed.
        ApiManager.Instance.SessionExpired += OnSessionExpired;

        CloseResetScreen();
        CloseDeleteScreen();
    }
    private void OnDestroy()
    {
        ApiManager.Instance.SessionExpired -= OnSessionExpired;
    }

    void Update()
    {
        //comprobar si está en la pantalla principal
        if (!isInLoginScreen)
            return;

        // Enter submits the login form only while the main screen is showing and no login is
        // pending (the loading overlay is up).
        if (!loadingScreen.blocksRaycasts && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
        {
            LoginButtonClicked();
        }
    }


    /// <summary>
    /// Clears the login message as soon as the email field holds text; emptying the field leaves
    /// any message in place.
    /// </summary>
    void EmailInputMethod(string text)
    {

        if(!string.IsNullOrEmpty(text)){
            messageText.text = "";
        }

    }
    /// <summary>
    /// Marking the main screen inactive keeps Enter from submitting the hidden login form while the
    /// reset panel is up. The main and reset messages are both cleared so that no stale text shows.
    /// </summary>
    void OpenResetScreen(){
        
        isInLoginScreen = false;

        inputFieldActivatorHandler.DesactiveForm();

        inputEmailRecoverActivatorHandler.SetActiveForm();

        inputDeleteActivatorHandler.DesactiveForm();

        string message = "";
        
        messageText.text = message;
        messageResetText.text = message;

        resetScreen.alpha =  1f;
        resetScreen.interactable = true;
        resetScreen.blocksRaycasts = true;
    }
    /// <summary>
    /// Performs the same switch as OpenResetScreen, but for the deletion panel, and also clears the
    /// deletion message.
    /// </summary>
    void OpenDeleteAccountScreen(){
        
        isInLoginScreen = false;

        inputFieldActivatorHandler.DesactiveForm();

        inputEmailRecoverActivatorHandler.DesactiveForm();

        inputDeleteActivatorHandler.SetActiveForm();


        string message = string.Empty;
        
        messageText.text = message;
        messageResetText.text = message;
        messageDeleteText.text = message;

        deleteScreen.alpha =  1f;
        deleteScreen.interactable = true;
        deleteScreen.blocksRaycasts = true;
    }

    /// <summary>
    /// Clears the reset email field but leaves messageResetText, which OpenResetScreen clears the
    /// next time the panel opens.
    /// </summary>
    void CloseResetScreen(){

        isInLoginScreen = true;

        inputFieldActivatorHandler.SetActiveForm();

        inputEmailRecoverActivatorHandler.DesactiveForm();

        inputDeleteActivatorHandler.DesactiveForm();

        emailInputResetField.text = string.Empty;

        resetScreen.alpha =  0f;
        resetScreen.interactable = false;
        resetScreen.blocksRaycasts = false;
    }
    /// <summary>
    /// Empties both deletion fields, so a typed password does not remain after the panel is hidden.
    /// </summary>
    void CloseDeleteScreen(){

        isInLoginScreen = true;

        inputFieldActivatorHandler.SetActiveForm();

        inputEmailRecoverActivatorHandler.DesactiveForm();

        inputDeleteActivatorHandler.DesactiveForm();

        emailInputDeleteField.text = string.Empty;

        passwordInputDeleteField.text = string.Empty;

        deleteScreen.alpha =  0f;
        deleteScreen.interactable = false;
        deleteScreen.blocksRaycasts = false;
    }

    /// <summary>
    /// An empty email or password shows an inline message and sends nothing. Otherwise the loading
    /// overlay goes up before the coroutine starts. This blocks clicks on the form and stops Update
    /// from submitting again on Enter until Login hides the overlay.
    /// </summary>
    private void LoginButtonClicked()
    {
        //for testing purposes
        if (isTesting)
        {
            SceneManager.LoadScene(nextSceneName);

        }

        string email = emailInputField.text;
        string password = passwordInputField.text;

        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
        {
            messageText.text = "El correo electrónico y la contraseña son obligatorios";
            return;
        }
        loadingScreen.alpha =  1f;
        loadingScreen.blocksRaycasts = true;
        loadingScreen.interactable = true;
        
        StartCoroutine(Login(email, password));
    }

    /// <summary>
    /// The empty-email check happens inside SendPasswordResetEmail, which writes its message into
    /// messageResetText.
    /// </summary>
    public void OnPasswordResetRequest()
    {
        isInLoginScreen = false;

        string email = emailInputResetField.text;

        StartCoroutine(SendPasswordResetEmail(email));
    }
    /// <summary>
    /// Field validation is left to SubDeleteAccount, so its messages appear in messageDeleteText.
    /// </summary>
    private void DeleteAccountConfirmed(){
        string email = emailInputDeleteField.text;

        string password = passwordInputDeleteField.text;

        StartCoroutine(SubDeleteAccount(email,password));
    }

    /// <summary>
    /// Posts a PASSWORD_RESET request for the email. On failure the body is parsed as a Firebase
    /// error: EMAIL_NOT_FOUND gets an inline message, TOO_MANY_ATTEMPTS_TRY_LATER and any other
    /// message go to the error dialog, and a parse exception shows a generic dialog. If the body
    /// parses without an error object, only the log lines record the failure. No loading overlay is
    /// shown during this request.
    /// </summary>
    private IEnumerator SendPasswordResetEmail(string email)
    {
        if (string.IsNullOrEmpty(email))
        {
            messageResetText.text = "Por favor, introduce tu correo electrónico.";
            yield break;
        }

        string url = $"https://identitytoolkit.googleapis.com/v1/accounts:sendOobCode?key={environment.CurrentFirebaseApiKey}";

        var data = new ResetPasswordData
        {
            requestType = "PASSWORD_RESET",
            email = email,
        };

        string json = JsonUtility.ToJson(data);
        // UploadHandlerRaw sends these bytes unchanged, so the Content-Type header set below is
        // what marks the body as JSON.
        byte[] rawData = System.Text.Encoding.UTF8.GetBytes(json);

        // The using block disposes the request when the coroutine finishes or breaks out of it.
        using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(rawData);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error sending password reset email: " + www.error);
                Debug.LogError("Response: " + www.downloadHandler.text);

                string errorMessage = "Error al enviar el correo de restablecimiento de contraseña.";

                try
                {
                    // JsonUtility fills only the fields that match the FirebaseErrorResponse
                    // shape, which is how error.message is read from the body.
                    FirebaseErrorResponse errorResponse = JsonUtility.FromJson<FirebaseErrorResponse>(www.downloadHandler.text);

                    if (errorResponse != null && errorResponse.error != null)
                    {
                        switch (errorResponse.error.message)
                        {
                            case "EMAIL_NOT_FOUND":
                                messageResetText.text = "No se encontró una cuenta asociada a este correo electrónico.";
                                yield break; // No se muestra diálogo de error
                            case "TOO_MANY_ATTEMPTS_TRY_LATER":
                                errorMessage = "Has solicitado demasiados restablecimientos en poco tiempo. Inténtalo más tarde.";
                                if (errorController != null)
                                    errorController.ShowError(errorMessage, www.error);
                                yield break;
                            default:
                                errorMessage = "Error inesperado: " + errorResponse.error.message;
                                if (errorController != null)
                                    errorController.ShowError(errorMessage, www.error);
                                break;
                        }
                    }

                }
                catch (Exception e)
                {
                    Debug.LogError("Error al procesar la respuesta del servidor: " + e.Message);
                    if (errorController != null)
                        errorController.ShowError("Error al procesar la respuesta del servidor.", e.Message);
                }
            }
            else
            {
                Debug.Log("Password reset email sent successfully.");
                messageResetText.text = "Correo de restablecimiento de contraseña enviado exitosamente. Revisa tu bandeja de entrada.";
            }
        }
    }




/// <summary>
/// Checks both fields, then disables the confirm and cancel buttons so the request cannot be
/// repeated and the panel cannot be closed partway through. It signs in with the entered
/// credentials to obtain an idToken, stores the tokens through ApiManager and issues the delete
/// request with OnAccountDeleted as the callback. Every failure path here turns both buttons back
/// on; on the success path they stay disabled until OnAccountDeleted runs.
/// </summary>
private IEnumerator SubDeleteAccount(string email, string password)
{
    if (string.IsNullOrEmpty(email))
    {
        messageDeleteText.text = "Por favor, introduce tu correo electrónico.";
        yield break;
    }
    if (string.IsNullOrEmpty(password))
    {
        messageDeleteText.text = "Por favor, introduce tu contraseña.";
        yield break;
    }

    string firebaseUrl = $"https://identitytoolkit.googleapis.com/v1/accounts:signInWithPassword?key={environment.CurrentFirebaseApiKey}";
     string deleteAccountEndpoint = "user/delete";

    string method = "POST";

    comfirmDeleteAccountButton.interactable = false;
    deleteAccountCancelButton.interactable = false;
    messageDeleteText.text = string.Empty;

    var loginData = new LoginData
    {
        email = email,
        password = password,
        returnSecureToken = true
    };

    string loginJson = JsonUtility.ToJson(loginData);
    using (UnityWebRequest www = new UnityWebRequest(firebaseUrl, method))
    {
        byte[] rawData = System.Text.Encoding.UTF8.GetBytes(loginJson);
        www.uploadHandler = new UploadHandlerRaw(rawData);
        www.downloadHandler = new DownloadHandlerBuffer();
        www.SetRequestHeader("Content-Type", "application/json");

        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError("Error en la solicitud: " + www.error);
            Debug.LogError("Respuesta del servidor: " + www.downloadHandler.text);

            // Status 400 and 404 write inline text and skip the dialog. Status 403, 500 and 0 fill
            // this message for the dialog. Any other status shows the dialog with this
            // single-space default; for example, code 401 gives a blank message with "401" as the
            // detail.
            string message = " ";

            if (www.responseCode == 400)
            {
                messageDeleteText.text = "Correo o contraseña incorrectos.";

            }
            else if (www.responseCode == 403)
            {
                message = "No tienes permisos para eliminar esta cuenta.";
            }
            else if (www.responseCode == 404)
            {
                messageDeleteText.text = "No se encontró una cuenta con este correo electrónico.";

            }
            else if (www.responseCode == 500)
            {
                message = "Error interno del servidor. Inténtalo más tarde.";
            }
            else if (www.responseCode == 0)
            {
                // UnityWebRequest reports code 0 when no HTTP response was received at all, such
                // as on a connection failure.
                message = "No se pudo conectar con el servidor. Verifica tu conexión.";
            }

            if (errorController != null && www.responseCode != 400 && www.responseCode != 404)
            {
                errorController.ShowError(message, $"{www.responseCode}");
            }
            
            comfirmDeleteAccountButton.interactable = true;
            deleteAccountCancelButton.interactable = true;
            
            yield break;
        }

        try
        {
            var responseData = JsonUtility.FromJson<LoginResponse>(www.downloadHandler.text);
            if (responseData == null || string.IsNullOrEmpty(responseData.idToken))
            {
                if (errorController != null)
                {
                    errorController.ShowError("Error al procesar la respuesta del servidor.", "responseData.idToken null");
                }
                comfirmDeleteAccountButton.interactable = true;
                deleteAccountCancelButton.interactable = true;
                yield break;
            }

            string bearerToken = responseData.idToken;
            // Stored before DeleteRequest is called, so the tokens from this sign-in are in
            // ApiManager when that request is made.
            ApiManager.Instance.SaveBearerToken(bearerToken, responseData.refreshToken);

            ApiManager.Instance.DeleteRequest(deleteAccountEndpoint, OnAccountDeleted, true);

        }
        catch (Exception e)
        {
            Debug.LogError("Error al parsear la respuesta: " + e.Message);
            if (errorController != null)
            {
                errorController.ShowError("Error al procesar la respuesta del servidor.", e.Message);
            }
            comfirmDeleteAccountButton.interactable = true;
            deleteAccountCancelButton.interactable = true;
        }
    }
}

/// <summary>
/// Turns back on the buttons that SubDeleteAccount disabled, empties both fields and shows a fixed
/// success text.
/// </summary>
private void OnAccountDeleted(string message)
{
    comfirmDeleteAccountButton.interactable = true;
    deleteAccountCancelButton.interactable = true;

    string empty = "";

    emailInputDeleteField.text = empty;
    passwordInputDeleteField.text = empty;

    messageDeleteText.text = "Cuenta eliminada correctamente";
}  
 
   
    /// <summary>
    /// Signs in with email and password, asking for tokens through returnSecureToken. Any transport
    /// or HTTP failure ends with one generic message and the loading overlay hidden, whatever the
    /// error body says. A response with an idToken stores both tokens in ApiManager and loads the
    /// next scene. A missing token or a body that cannot be parsed shows the error dialog instead.
    /// </summary>
    IEnumerator Login(string email, string password)
    {
        Debug.Log($"Email: {email}");

        string url = $"https://identitytoolkit.googleapis.com/v1/accounts:signInWithPassword?key={environment.CurrentFirebaseApiKey}";

        // Persisted before the request is sent, whatever its outcome.
        PlayerPrefs.SetString("UserEmail", email);
        UserEmail = email;

        var data = new LoginData
        {
            email = email,
            password = password,
            returnSecureToken = true
        };

        string json = JsonUtility.ToJson(data);
        
        using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
        {
            byte[] rawData = System.Text.Encoding.UTF8.GetBytes(json);
            www.uploadHandler = new UploadHandlerRaw(rawData);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");
            yield return www.SendWebRequest();


            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("Error logging in: " + www.error);
                Debug.Log("Response: " + www.downloadHandler.text); // Log de respuesta completa

                // Intentar interpretar la respuesta como un error de Firebase
                if (!string.IsNullOrEmpty(www.downloadHandler.text))
                {
                    try
                    {
                        JsonUtility.FromJson<FirebaseErrorResponse>(www.downloadHandler.text);
                    }
                    catch (Exception e)
                    {
                        Debug.Log("Error parsing Firebase error response: " + e.Message);
                    }
                }

                messageText.text = "Inicio de sesión fallido. Intentalo nuevamente.";

                loadingScreen.alpha =  0f;
                loadingScreen.blocksRaycasts = false;
                loadingScreen.interactable = false;
            }
            else
            {
                Debug.Log("Response Data received.");

                try
                {
                    LoginResponse responseData = JsonUtility.FromJson<LoginResponse>(www.downloadHandler.text);
                    if (responseData != null && !string.IsNullOrEmpty(responseData.idToken))
                    {
                        Debug.Log("Login successful.");

                        messageText.text = "Inicio de sesión exitoso";
                        ApiManager.Instance.SaveBearerToken(responseData.idToken, responseData.refreshToken);
                        // SceneManager.LoadScene finishes loading in the next frame, so the lines
                        // after it still run on this object before the scene changes.
                        SceneManager.LoadScene(nextSceneName);
                        
                        loginDataSO.userEmail = email;
                        genderController.Initialize();
                        OnLoginSuccess?.Invoke();
                        yield break;
                    }
                    else
                    {
                        //Validación id_token error
                        Debug.Log("Error: La respuesta de Firebase no contiene un idToken.");
                        
                        //Llamar a controlador de errores
                        if (errorController != null)
                        {
                            errorController.ShowError("Error desconocido al iniciar sesión.", "La respuesta no contiene un token.");
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Error parsing response: " + e.Message);
                    
                    if (errorController != null)
                    {
                        errorController.ShowError("Error desconocido al iniciar sesión.", "No se pudo procesar la respuesta del servidor.");
                    }
                }

                // Runs only after a failed login; a successful one leaves above with the overlay up
                // until the scene changes.
                messageText.text = "Inicio de sesión fallido";
                loadingScreen.alpha =  0f;
                loadingScreen.blocksRaycasts = false;
                loadingScreen.interactable = false;
            }
        }
    }

    /// <summary>
    /// Flips the flag and switches between the Standard and Password content types.
    /// ForceLabelUpdate redraws the text so the change shows at once, and the button label follows
    /// the new state.
    /// </summary>
    private void TogglePasswordVisibility()
    {
        isPasswordVisible = !isPasswordVisible;
        passwordInputField.contentType = isPasswordVisible ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
        passwordInputField.ForceLabelUpdate();
        // Cambiar el texto del botón según el estado
        showHidePasswordButton.GetComponentInChildren<TextMeshProUGUI>().text = isPasswordVisible ? "Ocultar" : "Mostrar";
    }
    /// <summary>
    /// The same toggle for the deletion password field, using its own flag.
    /// </summary>
    private void ToggleDeletePasswordVisibility()
    {
        isDeletePasswordVisible = !isDeletePasswordVisible;
        passwordInputDeleteField.contentType = isDeletePasswordVisible ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
        passwordInputDeleteField.ForceLabelUpdate();
        // Cambiar el texto del botón según el estado
        showHideDeletePasswordButton.GetComponentInChildren<TextMeshProUGUI>().text = isDeletePasswordVisible ? "Ocultar" : "Mostrar";
    }

    public void RegisterButtonClicked()
    {
        SceneManager.LoadScene(registerSceneName);
    }
    /// <summary>
    /// JsonUtility serialises public fields by name, so these names are the JSON keys of the
    /// sign-in body; setting returnSecureToken to true requests idToken and refreshToken in the
    /// response.
    /// </summary>
    [Serializable]
    class LoginData
    {
        public string email;
        public string password;
        public bool returnSecureToken;
    }

    /// <summary>
    /// Only these two fields are read from the sign-in response; JsonUtility skips any key that has
    /// no matching field.
    /// </summary>
    [Serializable]
    class LoginResponse
    {
        public string idToken;
        public string refreshToken;
    }

    /// <summary>
    /// Body of the reset request; SendPasswordResetEmail sets requestType to PASSWORD_RESET.
    /// </summary>
    [Serializable]
    public class ResetPasswordData
    {
        public string requestType;
        public string email;
    }
    [Serializable]
    public class DeleteAccountData
    {
        public string token;
    }

    /// <summary>
    /// Matches an error body of the form {"error":{"code":...,"message":...}};
    /// SendPasswordResetEmail switches on error.message.
    /// </summary>
    [Serializable]
    public class FirebaseErrorResponse
    {
        public FirebaseError error;
    }

    [Serializable]
    public class FirebaseError
    {
        public int code;
        public string message;
    }
    /// <summary>
    /// Raised by ApiManager through SessionExpired. It only logs and, when errorController is set,
    /// shows a dialog; it does not change screens here.
    /// </summary>
    private void OnSessionExpired()
    {
        // Loguear que la sesión expiró
        Debug.Log("Session has expired. Please log in again.");

        // Usar el ErrorController para mostrar el error al usuario
        if (errorController != null)
        {
            errorController.ShowError("Session has expired.", "Please log in again.");
        }
    }


}
