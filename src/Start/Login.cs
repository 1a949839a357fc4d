/*
 * Builds the login scene in code: the API manager and the cloud save loader get the environment
 * asset and Main's two gender assets, then the login canvas receives the error dialog, the gender
 * view with its controller, and ManagerLogin. ManagerLogin is wired to the form's fields and
 * buttons and to three canvas-group panels (reset, delete account, loading) that sit beside the
 * form under the canvas. ErrorDialog is static so Register builds the same dialog on its own
 * canvas.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The login scene: the login form with its reset and delete panels, the error dialog, the API queue,
/// the gender controller that a successful login initialises and the cloud save loader.
/// </summary>
public class Login : SceneFile
{
    public override void Build()
    {
        Add<ApiManager>("ApiManager").enviroment = Asset<EnviromentSO>();

        // The save loader gets the same GenderNameSO instances that Main.SetAssets created, as
        // does the gender controller below, so both hold references to one shared pair of assets.
        var loader = Add<GameDataSaveLoaderController>("GameDataSaveLoaderController");
        loader.enviroment = Asset<EnviromentSO>();
        Set(loader, "maleReference", Main.Male);
        Set(loader, "femaleReference", Main.Female);

        var canvas = Object("LoginCanvas").transform;

        var error = ErrorDialog(canvas);

        var genderView = Add<SelectGenderUIView>("SelectGenderUIView", canvas);
        // The CanvasGroup is added to the view's own object and handed to the view through Set,
        // which fills a field by its name.
        Set(genderView, "selectGenderCanvasGroup", genderView.gameObject.AddComponent<CanvasGroup>());
        var gender = Add<SelectionGenderUIController>("SelectionGenderUIController");
        Set(gender, "selectGenderView", genderView);
        Set(gender, "maleReference", Main.Male);
        Set(gender, "femaleReference", Main.Female);

        var login = Add<ManagerLogin>("ManagerLogin", canvas);
        // Both names match scene classes that Main adds to the player's build order,
        // GarsaTo_Dev_MainMenu and Register.
        login.nextSceneName = "GarsaTo_Dev_MainMenu";
        login.registerSceneName = "Register";
        login.errorController = error;
        Set(login, "genderController", gender);

        var form = Object("LoginForm", canvas).transform;
        login.emailInputField = Input("emailInputField", form);
        login.passwordInputField = Input("passwordInputField", form);
        login.showHidePasswordButton = Button("showHidePasswordButton", form, "");
        login.messageText = Text("messageText", form);
        login.loginButton = Button("loginButton", form, "Iniciar sesión");
        login.resetScreenButton = Button("resetScreenButton", form, "¿Olvidaste tu contraseña?");
        login.registerButton = Button("registerButton", form, "Registrarse");
        login.deleteAccountButton = Button("deleteAccountButton", form, "Eliminar cuenta");

        // Group yields a CanvasGroup (Register sets alpha on one), so each of these panels is a
        // canvas group placed on the canvas beside the form rather than inside it.
        login.resetScreen = Group("resetScreen", canvas);
        login.emailInputResetField = Input("emailInputResetField", login.resetScreen.transform);
        login.resetButton = Button("resetButton", login.resetScreen.transform, "Enviar");
        login.loginScreenButton = Button("loginScreenButton", login.resetScreen.transform, "Volver");
        login.messageResetText = Text("messageResetText", login.resetScreen.transform);

        login.deleteScreen = Group("deleteScreen", canvas);
        login.emailInputDeleteField = Input("emailInputDeleteField", login.deleteScreen.transform);
        login.passwordInputDeleteField = Input("passwordInputDeleteField", login.deleteScreen.transform);
        login.showHideDeletePasswordButton = Button("showHideDeletePasswordButton", login.deleteScreen.transform, "");
        login.comfirmDeleteAccountButton = Button("comfirmDeleteAccountButton", login.deleteScreen.transform, "Eliminar");
        login.deleteAccountCancelButton = Button("deleteAccountCancelButton", login.deleteScreen.transform, "Cancelar");
        login.messageDeleteText = Text("messageDeleteText", login.deleteScreen.transform);

        login.loadingScreen = Group("loadingScreen", canvas);
        // This label is not handed to ManagerLogin; it only sits inside the loading panel with a
        // fixed text.
        Text("loadingText", login.loadingScreen.transform, "Cargando...");
    }

    /// <summary>The error dialog that the login and register screens share.</summary>
    public static ErrorController ErrorDialog(Transform canvas)
    {
        // The panel is a child of the controller's object and holds the title, message and close
        // button; the caller hands the returned controller to its own manager, as Login and
        // Register both do.
        var error = Add<ErrorController>("ErrorController", canvas);
        var errorPanel = Object("errorPanel", error.transform);
        Set(error, "errorPanel", errorPanel);
        Set(error, "errorTitle", Text("errorTitle", errorPanel.transform));
        Set(error, "errorMessage", Text("errorMessage", errorPanel.transform));
        Set(error, "closeButton", Button("closeButton", errorPanel.transform, "Cerrar"));
        return error;
    }
}
