/// <summary>The login scene's jobs, run from the first scene as ./play does.</summary>
public class LoginTests
{
    /// <summary>
    /// One account serves every test that signs in. AddUser registers it before Play, so the right
    /// password can sign in and any other is refused.
    /// </summary>
    const string Email = "ana@example.com", Password = "secreto1";

    [Fact]
    public void LogInChecksTheFormThenStoresTheTokensAndOpensTheMainMenu()
    {
        using var run = new GameRun();
        run.AddUser(Email, Password);
        // There are three attempts, read in order through screens[0] to screens[2]. The first has
        // both fields empty, the second a wrong password, and the third the right password
        // submitted with the Return key instead of the button.
        var output = run.Play(null,
            "click loginButton", "show",
            $"type emailInputField {Email}", "type passwordInputField incorrecta", "click loginButton", "wait 0.2", "show",
            $"type passwordInputField {Password}", "key Return", "wait 0.5", "show");
        var screens = GameRun.Screens(output);
        Assert.Contains("text messageText: El correo electrónico y la contraseña son obligatorios", screens[0]);
        Assert.Contains("text messageText: Inicio de sesión fallido. Intentalo nuevamente.", screens[1]);
        Assert.StartsWith(" (GarsaTo_Dev_MainMenu)", screens[2]);
        // The run writes PlayerPrefs.json under DataPath. It must hold the email and both tokens,
        // and the server log must show the save being fetched after the login.
        var prefs = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(run.DataPath, "PlayerPrefs.json")));
        Assert.Equal(Email, (string)prefs["UserEmail"]);
        Assert.False(string.IsNullOrEmpty((string)prefs["BearerToken"]));
        Assert.False(string.IsNullOrEmpty((string)prefs["RefreshToken"]));
        Assert.Contains("GET /save -> 200", run.ServerLog);
    }

    [Fact]
    public void ShowHidePasswordSwitchesTheLabelAndTheContentType()
    {
        using var run = new GameRun();
        // Each click of the toggle swaps the field between masked and plain text and the label
        // between its two words. The third show proves that the second click brings the mask back.
        var screens = GameRun.Screens(run.Play(null, "type passwordInputField abc", "show", "click showHidePasswordButton", "show", "click showHidePasswordButton", "show"));
        Assert.Contains("text showHidePasswordButtonText: Mostrar", screens[0]);
        Assert.Contains("input passwordInputField (password): ***", screens[0]);
        Assert.Contains("text showHidePasswordButtonText: Ocultar", screens[1]);
        Assert.Contains("input passwordInputField: abc", screens[1]);
        Assert.Contains("input passwordInputField (password): ***", screens[2]);
    }

    [Fact]
    public void PasswordResetShowsEachAnswerAndThePanelCloses()
    {
        using var run = new GameRun();
        run.AddUser(Email, Password);
        // screens[0] is taken before the reset panel opens, so its reset button must be absent.
        // The empty field, an unknown address and the registered address then give the three
        // answers, and going back to login hides the button again.
        var screens = GameRun.Screens(run.Play(null,
            "show", "click resetScreenButton", "click resetButton", "show",
            "type emailInputResetField nadie@example.com", "click resetButton", "wait 0.2", "show",
            $"type emailInputResetField {Email}", "click resetButton", "wait 0.2", "show",
            "click loginScreenButton", "show"));
        Assert.DoesNotContain("button resetButton", screens[0]);
        Assert.Contains("text messageResetText: Por favor, introduce tu correo electrónico.", screens[1]);
        Assert.Contains("text messageResetText: No se encontró una cuenta asociada a este correo electrónico.", screens[2]);
        Assert.Contains("text messageResetText: Correo de restablecimiento de contraseña enviado exitosamente.", screens[3]);
        Assert.DoesNotContain("button resetButton", screens[4]);
    }

    [Fact]
    public void AccountDeletionChecksTheCredentialsThenDeletesTheUser()
    {
        using var run = new GameRun();
        run.AddUser(Email, Password);
        // The wrong password must leave the account in place. The right one, given a longer wait,
        // must get a 200 from DELETE /user/delete, after which SignIn returning null shows the
        // user no longer exists.
        var screens = GameRun.Screens(run.Play(null,
            "click deleteAccountButton", $"type emailInputDeleteField {Email}", "type passwordInputDeleteField incorrecta",
            "click comfirmDeleteAccountButton", "wait 0.2", "show",
            $"type passwordInputDeleteField {Password}", "click comfirmDeleteAccountButton", "wait 1", "show"));
        Assert.Contains("text messageDeleteText: Correo o contraseña incorrectos.", screens[0]);
        Assert.Contains("text messageDeleteText: Cuenta eliminada correctamente", screens[1]);
        Assert.Contains("DELETE /user/delete -> 200", run.ServerLog);
        Assert.Null(run.SignIn(Email, Password));
    }

    [Fact]
    public void TheRegisterButtonOpensTheRegisterScene()
    {
        using var run = new GameRun();
        // Each screen starts with the scene name in parentheses, and that is how the change of
        // scene is checked.
        Assert.StartsWith(" (Register)", GameRun.Screens(run.Play(null, "click registerButton", "show"))[0]);
    }
}
