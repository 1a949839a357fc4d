/*
 * Runs the register scene with scripted input and checks several parts of it: the dropdowns and
 * departments fed by the server, the wizard's page order and field checks, and registration of an
 * adult and a child. It also checks the gender choice written to PlayerPrefs and the links and
 * login button. ToPasswordPage builds the inputs up to the password page, choosing the birth year
 * by dropdown index. One index yields an adult and another a child, who also needs the parent
 * page. RegisterUser adds the passwords, the submit and a show, then any extra commands. Results
 * are read from the screens, the server log, the users in the server state and the PlayerPrefs
 * file.
 */
using System.Text.Json.Nodes;

/// <summary>The register scene's jobs, run from ./play Register.</summary>
public class RegisterTests
{
    const string Child = "luis@example.com", Adult = "eva@example.com", Password = "secreto1";

    /// <summary>The wizard up to the password page: an adult (year index 30) skips the parent page.</summary>
    static string[] ToPasswordPage(bool adult, string email) => (adult
        ? new[] { "wait 0.2", "choose childBirthYearInputField 30", "click continueButton", "click dataConsentToggle", "click continueButton" }
        : new[] { "wait 0.2", "choose childBirthYearInputField 10", "click continueButton", "click dataConsentToggle", "click continueButton",
            "type parentFirstNameInputField Marta", "type parentLastNameInputField Ruiz", "type parentIdNumberInputField 5551",
            "choose representativeRelationshipDropdown 10", "choose parentGenderDropdown 1", "type parentEmailInputField marta@example.com",
            "type parentNumber 300a12", "click continueButton" })
        .Concat(new[] { "type childFirstNameInputField Luis", "type childLastNameInputField Ruiz", "choose childIdTypeDropdown 3",
            "type childIdNumberInputField 998", $"type childEmailInputField {email}", "click continueButton",
            "type countryInput Colombia", "click continueButton" }).ToArray();

    /// <summary>
    /// Matching passwords, Continue, a short wait and a show follow the wizard, so the first screen
    /// is the page reached by submitting.
    /// </summary>
    static string[] RegisterUser(bool adult, string email, params string[] then) => ToPasswordPage(adult, email)
        .Concat(new[] { $"type passwordInputField {Password}", $"type confirmPasswordInputField {Password}", "click continueButton", "wait 0.2", "show" })
        .Concat(then).ToArray();

    /// <summary>
    /// Returns the profile of the first user whose email matches. First throws if no such user was
    /// stored.
    /// </summary>
    static JsonObject Profile(GameRun run, string email) =>
        (JsonObject)run.State["users"].AsObject().Select(u => u.Value).First(u => (string)u["email"] == email)["profile"];

    /// <summary>
    /// Parses the PlayerPrefs file that the game wrote in the run's data folder.
    /// </summary>
    static JsonNode Prefs(GameRun run) => JsonNode.Parse(File.ReadAllText(Path.Combine(run.DataPath, "PlayerPrefs.json")));

    [Fact]
    public void TheDateDropdownsAndTheDepartmentsComeFromTheServer()
    {
        using var run = new GameRun();
        var screen = GameRun.Screens(run.Play("Register", "wait 0.2", "show"))[0];
        Assert.Contains("dropdown childBirthDayInputField: 1 [1|2|3|", screen);
        Assert.Contains("|30|31]", screen);
        Assert.Contains("dropdown childBirthMonthInputField: 1 [1|2|3|4|5|6|7|8|9|10|11|12]", screen);
        // The year list starts at the current year and counts down, so index 30 is thirty years
        // ago and index 10 ten years ago. This is how ToPasswordPage picks an adult or a child.
        Assert.Contains($"dropdown childBirthYearInputField: {DateTime.Now.Year} [{DateTime.Now.Year}|{DateTime.Now.Year - 1}|", screen);
        // Both lists come from the server, whose calendar and departments requests must answer
        // 200.
        Assert.Contains("GET /calendar -> 200", run.ServerLog);
        Assert.Contains("GET /departments -> 200", run.ServerLog);
    }

    [Fact]
    public void TheWizardMovesByAgeAndConsentAndRefusesBadFields()
    {
        using var run = new GameRun();
        // Screen 0: Continue without consent stays on the consent page. Screen 1: the parent
        // page's data is missing. Screens 2 and 3: the first bad address is refused for its format
        // and the second for its space. Screen 4: the child page with empty fields. Screen 5: Back
        // returns to the parent page with the message cleared. Screen 6: with an adult year the
        // wizard skips that page.
        var screens = GameRun.Screens(run.Play("Register",
            "wait 0.2", "choose childBirthYearInputField 10", "click continueButton", "click continueButton", "show",
            "click dataConsentToggle", "click continueButton", "click continueButton", "show",
            "type parentFirstNameInputField Marta", "type parentLastNameInputField Ruiz", "type parentIdNumberInputField 5551",
            "type parentNumber 300a12", "type parentEmailInputField marta@example", "click continueButton", "show",
            "type parentEmailInputField marta @example.com", "click continueButton", "show",
            "type parentEmailInputField marta@example.com", "click continueButton", "click continueButton", "show",
            "click backButton", "show", "click backButton", "click backButton", "choose childBirthYearInputField 30", "click continueButton", "click continueButton", "show"));
        Assert.Contains("toggle dataConsentToggle: off", screens[0]);
        Assert.Contains("text messageText: Falta algún dato por registrarse", screens[1]);
        // Only the digits of the phone typed as 300a12 are kept, leaving 30012. The child's
        // profile later stores the same value.
        Assert.Contains("input parentNumber: 30012", screens[2]);
        Assert.Contains("text messageText: El formato del correo no es válido.", screens[2]);
        Assert.Contains("text messageText: El correo no puede contener espacios.", screens[3]);
        Assert.Contains("input childFirstNameInputField", screens[4]);
        Assert.Contains("text messageText: Falta algún dato por registrarse", screens[4]);
        Assert.Contains("input parentFirstNameInputField", screens[5]);
        Assert.DoesNotContain("text messageText", screens[5]);
        Assert.Contains("input childFirstNameInputField", screens[6]);
        Assert.DoesNotContain("parentFirstNameInputField", screens[6]);

        // A second play on the same run reaches the password page, then tries five inputs in turn:
        // an empty submit, a mismatch, a password under six characters, one with an accent and one
        // with a space. Each stops on its own message.
        var passwords = GameRun.Screens(run.Play("Register", ToPasswordPage(false, Child).Concat(new[] {
            "click continueButton", "show",
            "type passwordInputField secreto1", "type confirmPasswordInputField secreto2", "click continueButton", "show",
            "type passwordInputField corto", "type confirmPasswordInputField corto", "click continueButton", "show",
            "type passwordInputField contraseña", "type confirmPasswordInputField contraseña", "click continueButton", "show",
            "type passwordInputField mi clave", "type confirmPasswordInputField mi clave", "click continueButton", "show" }).ToArray()));
        Assert.Contains("text messageText: El correo electrónico y la contraseña son obligatorios", passwords[0]);
        Assert.Contains("text messageText: Las contraseñas no coinciden", passwords[1]);
        Assert.Contains("text messageText: La contraseña debe contener al menos 6 caracteres.", passwords[2]);
        Assert.Contains("text messageText: La contraseña no debe contener acentos.", passwords[3]);
        Assert.Contains("text messageText: La contraseña no debe contener espacios en blanco.", passwords[4]);
        // None of these attempts reach the server: no register request was logged in either play.
        Assert.DoesNotContain("/register", run.ServerLog);
    }

    [Fact]
    public void AnAdultAndAChildRegisterOnceAndThenLogIn()
    {
        using var run = new GameRun();
        // The adult registers twice. The second try must be refused as an existing user and show
        // none of the gender buttons that the successful run showed.
        var adult = GameRun.Screens(run.Play("Register", RegisterUser(true, Adult)))[0];
        var child = GameRun.Screens(run.Play("Register", RegisterUser(false, Child)))[0];
        var again = GameRun.Screens(run.Play("Register", RegisterUser(true, Adult)))[0];
        Assert.Contains("text messageText: User registered successfully", adult);
        Assert.Contains("text maleButtonText: Hombre", adult);
        Assert.Contains("text messageText: User registered successfully", child);
        Assert.Contains("text messageText: El usuario ya existe", again);
        Assert.DoesNotContain("maleButton", again);

        // The adult has no parent email, and year index 30 gives January 1st thirty years back.
        // The same id-type index 3 is stored as PEP for the adult but as Passport for the child.
        var older = Profile(run, Adult);
        Assert.Null(older["parent_email"]);
        Assert.Equal($"{DateTime.Now.Year - 30}-01-01", (string)older["child_date"]);
        Assert.Equal("PEP", (string)older["child_id_type"]);
        var minor = Profile(run, Child);
        // The child's profile keeps the parent page's values: relationship index 10 as Guardian,
        // parent gender index 1 as Female and the consent flag. The child gender is Male with none
        // chosen.
        Assert.Equal(("marta@example.com", "30012", "Guardian", "Female", "Male", "Passport", true),
            ((string)minor["parent_email"], (string)minor["parent_phone"], (string)minor["representative_relationship"],
             (string)minor["parent_gender"], (string)minor["child_gender"], (string)minor["child_id_type"], (bool)minor["data_consent"]));

        // Logging in with the new child account lands on the main menu, whose scene name opens the
        // screen in parentheses.
        var login = GameRun.Screens(run.Play(null, $"type emailInputField {Child}", $"type passwordInputField {Password}", "click loginButton", "wait 0.5", "show"))[0];
        Assert.StartsWith(" (GarsaTo_Dev_MainMenu)", login);
    }

    [Fact]
    public void TheChosenGenderIsStoredAndClosingOpensTheLogin()
    {
        using var run = new GameRun();
        // femaleButton stores 1 both as LastGender and under a key built from the email. Closing
        // the gender panel opens the login, seen in screen 1.
        var output = run.Play("Register", RegisterUser(false, Child, "click femaleButton", "click closeGenderButton", "wait 0.1", "show"));
        Assert.StartsWith(" (Login)", GameRun.Screens(output)[1]);
        var prefs = Prefs(run);
        Assert.Equal((1, 1), ((int)prefs["LastGender"], (int)prefs["GenderSelected_" + Child]));

        // maleButton stores 0 in both keys, overwriting the LastGender left by the first
        // registration.
        run.Play("Register", RegisterUser(true, Adult, "click maleButton"));
        prefs = Prefs(run);
        Assert.Equal((0, 0), ((int)prefs["LastGender"], (int)prefs["GenderSelected_" + Adult]));
    }

    [Fact]
    public void TheConsentAndPrivacyLinksOpenTheirUrls()
    {
        using var run = new GameRun();
        // With a child year, the consent link, the authorization text and the privacy text each
        // log a URL. With an adult year the consent link opens a different document.
        var child = run.Play("Register", "wait 0.2", "choose childBirthYearInputField 10", "click continueButton",
            "click consentLinkButton", "click authorizationText", "click privacyText");
        var adult = run.Play("Register", "wait 0.2", "choose childBirthYearInputField 30", "click continueButton", "click consentLinkButton");
        Assert.Contains("[url] https://www.foundation.example/docs/consent-child.pdf", child);
        Assert.Contains("[url] https://www.foundation.example/docs/consent-clause.pdf", child);
        Assert.Contains("[url] https://www.foundation.example/privacy-policy/", child);
        Assert.Contains("[url] https://www.foundation.example/docs/consent-parent.pdf", adult);
    }

    [Fact]
    public void TheLoginButtonOpensTheLoginScene()
    {
        using var run = new GameRun();
        // goToLogin on the wizard's first page opens the login scene.
        Assert.StartsWith(" (Login)", GameRun.Screens(run.Play("Register", "click goToLogin", "show"))[0]);
    }
}
