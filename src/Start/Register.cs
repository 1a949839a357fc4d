/*
 * Builds the registration scene in code: the shared error dialog, a gender view whose two buttons
 * each carry their own action asset, and ManagerRegister with six pages created in a fixed order
 * that the page indices below rely on. Each page's fields go into ManagerRegister's named fields,
 * and Activator links a page's inputs or dropdowns into a focus chain of FormElementReferenceSO
 * assets, each pointing to the next. A hidden mobile layout and the shared back, continue,
 * show/hide and login buttons sit directly on the canvas.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The register scene: the wizard's six pages (child's birth date, consent, parent, child, country, password) with
/// their focus chains, the two mobile pages, the error dialog and the gender view that a registration opens.
/// </summary>
public class Register : SceneFile
{
    /// <summary>
    /// A dropdown's value is the index into its option list, so in both id type dropdowns C.C is 0
    /// and Pasaporte is 4.
    /// </summary>
    static readonly string[] IdTypes = { "C.C", "T.I", "C.E", "PEP", "Pasaporte" };
    static readonly string[] Genders = { "Masculino", "Femenino", "No binario", "Otro" };
    static readonly string[] Relationships = { "Madre", "Padre", "Abuela", "Abuelo", "Tia", "Tio", "Hermana", "Hermano", "Primo", "Prima", "Tutor" };

    public override void Build()
    {
        var canvas = Object("RegisterCanvas").transform;

        var error = Login.ErrorDialog(canvas);

        var genderView = Add<SelectGenderUIView>("SelectGenderUIView", canvas);
        Set(genderView, "selectGenderCanvasGroup", genderView.gameObject.AddComponent<CanvasGroup>());
        Set(genderView, "maleButton", GenderButton("maleButton", genderView.transform, "Hombre", UIEventTypes.SelectMale));
        Set(genderView, "femaleButton", GenderButton("femaleButton", genderView.transform, "Mujer", UIEventTypes.SelectFemale));
        var gender = Add<SelectionGenderUIController>("SelectionGenderUIController");
        Set(gender, "selectGenderView", genderView);
        Set(gender, "maleReference", Main.Male);
        Set(gender, "femaleReference", Main.Female);
        // This continue button is a plain Button under the gender view whose click calls the
        // controller's HideSelectGenderView; the male and female buttons act through their action
        // assets instead.
        Button("closeGenderButton", genderView.transform, "Continuar").onClick.AddListener(gender.HideSelectGenderView);

        var register = Add<ManagerRegister>("ManagerRegister", canvas);
        Set(register, "environment", Asset<EnviromentSO>());
        Set(register, "errorController", error);
        Set(register, "_genderUIView", genderView);
        Set(register, "_genderController", gender);
        Set(register, "loginDataSO", Asset<LoginDataSO>());
        // Select keeps the name order, so pages[0] is the birth date page and pages[5] the
        // password page; the lookups below use these indices.
        var pages = new[] { "birthDatePage", "consentPage", "parentPage", "childPage", "countryPage", "passwordPage" }
            .Select(n => Object(n, canvas)).ToArray();
        register.pages = pages;

        var birth = pages[0].transform;
        register.currentDayTime = Text("currentDayTime", birth);
        register.childBirthDayInputField = Dropdown("childBirthDayInputField", birth);
        register.childBirthMonthInputField = Dropdown("childBirthMonthInputField", birth);
        register.childBirthYearInputField = Dropdown("childBirthYearInputField", birth);

        var consent = pages[1].transform;
        register.dataConsentToggle = Add<Toggle>("dataConsentToggle", consent);
        var consentLink = Button("consentLinkButton", consent, "Autorización de tratamiento de datos");
        // OpenLInk sits on the consent button's own object, with the button as its link field and
        // one link each for the parent's and the child's document.
        var openLink = consentLink.gameObject.AddComponent<OpenLInk>();
        Set(openLink, "_linkTextField", consentLink);
        Set(openLink, "_link", "https://www.foundation.example/docs/consent-parent.pdf");
        Set(openLink, "_linkChild", "https://www.foundation.example/docs/consent-child.pdf");
        Set(register, "openConsentURL", openLink);
        // Each label wraps its phrase in a TMP link tag whose id (tratamiento or privacidad)
        // identifies that phrase when it is clicked; a TMPLinkHandler on the same object gets the
        // text through its tmpText field.
        foreach (var (name, id, label) in new[] { ("authorizationText", "tratamiento", "autorización de tratamiento de datos"), ("privacyText", "privacidad", "política de privacidad") })
        {
            var text = Text(name, consent, $"Acepto la <link=\"{id}\">{label}</link>");
            Set(text.gameObject.AddComponent<TMPLinkHandler>(), "tmpText", text);
        }

        var parent = pages[2].transform;
        register.parentBirthDayInputField = Dropdown("parentBirthDayInputField", parent);
        register.parentBirthMonthInputField = Dropdown("parentBirthMonthInputField", parent);
        register.parentBirthYearInputField = Dropdown("parentBirthYearInputField", parent);
        register.parentFirstNameInputField = Input("parentFirstNameInputField", parent);
        register.parentLastNameInputField = Input("parentLastNameInputField", parent);
        register.parentIdTypeDropdown = Dropdown("parentIdTypeDropdown", parent, IdTypes);
        register.parentIdNumberInputField = Input("parentIdNumberInputField", parent);
        register.parentGenderDropdown = Dropdown("parentGenderDropdown", parent, Genders);
        register.representativeRelationshipDropdown = Dropdown("representativeRelationshipDropdown", parent, Relationships);
        register.parentEmailInputField = Input("parentEmailInputField", parent);
        register.parentNumber = Input("parentNumber", parent);
        register.inputNumericFields = new[] { register.parentNumber };

        var child = pages[3].transform;
        register.childFirstNameInputField = Input("childFirstNameInputField", child);
        register.childLastNameInputField = Input("childLastNameInputField", child);
        register.childIdTypeDropdown = Dropdown("childIdTypeDropdown", child, IdTypes);
        register.childIdNumberInputField = Input("childIdNumberInputField", child);
        register.childGenderDropdown = Dropdown("childGenderDropdown", child, Genders);
        register.childEmailInputField = Input("childEmailInputField", child);

        register.countryInput = Input("countryInput", pages[4].transform);

        var password = pages[5].transform;
        register.passwordInputField = Input("passwordInputField", password);
        register.confirmPasswordInputField = Input("confirmPasswordInputField", password);

        // One chain per page, each listing that page's inputs in focus order; the parent page's
        // dropdowns are in no chain, while the child page gets both an input chain and a dropdown
        // chain.
        register.inputFieldActivators = new[]
        {
            Activator<InputFieldActivatorHandler, InputFieldReference>(parent, register.parentFirstNameInputField, register.parentLastNameInputField,
                register.parentIdNumberInputField, register.parentEmailInputField, register.parentNumber),
            Activator<InputFieldActivatorHandler, InputFieldReference>(child, register.childFirstNameInputField, register.childLastNameInputField,
                register.childIdNumberInputField, register.childEmailInputField),
            Activator<InputFieldActivatorHandler, InputFieldReference>(password, register.passwordInputField, register.confirmPasswordInputField),
        };
        register.dropDownActivators = new[]
        {
            Activator<DropdownActivatorHandler, DropdownReference>(birth, register.childBirthDayInputField, register.childBirthMonthInputField,
                register.childBirthYearInputField),
            Activator<DropdownActivatorHandler, DropdownReference>(child, register.childIdTypeDropdown, register.childGenderDropdown),
        };

        // The mobile layout is hidden on this platform; its show/hide button sits outside the pages, as Start reads its label.
        var mobile = Group("MobileCanvas", canvas);
        mobile.alpha = 0;
        var mobileForm = Object("mobileFormPage", mobile.transform).transform;
        // mobilesPage holds the consent page first and the form page second; the four mobile
        // inputs are children of the form page, while the mobile show/hide button sits on the
        // mobile canvas itself.
        register.mobilesPage = new[] { Object("mobileConsentPage", mobile.transform), mobileForm.gameObject };
        register.NameInputField = Input("NameInputField", mobileForm);
        register.EmailInputField = Input("EmailInputField", mobileForm);
        register.PasswordInputField = Input("PasswordInputField", mobileForm);
        register.ConfirmPasswordInputField = Input("ConfirmPasswordInputField", mobileForm);
        register.ShowHidePasswordButton = Button("ShowHidePasswordButton", mobile.transform, "");

        register.showHidePasswordButton = Button("showHidePasswordButton", canvas, "");
        register.messageText = Text("messageText", canvas);
        register.backButton = Button("backButton", canvas, "Atrás");
        register.continueButton = Button("continueButton", canvas, "Continuar");
        register.goToLogin = Button("goToLogin", canvas, "Iniciar sesión");
    }

    /// <summary>
    /// Options are added in the given order; with none, as for the birth date dropdowns, an empty
    /// list is added and the dropdown starts with no options.
    /// </summary>
    static TMP_Dropdown Dropdown(string name, Transform parent, params string[] options)
    {
        var dropdown = Add<TMP_Dropdown>(name, parent);
        dropdown.AddOptions(new List<string>(options));
        return dropdown;
    }

    /// <summary>
    /// Each button gets its own ButtonInteractableActionSO named after the button plus "Action",
    /// with the label as actionName and the UIEventTypes value as buttonAction, e.g. maleButton
    /// gets maleButtonAction with SelectMale; a child text shows the same label.
    /// </summary>
    static BaseElementInteractable GenderButton(string name, Transform parent, string label, UIEventTypes action)
    {
        var button = Add<BaseElementInteractable>(name, parent);
        var asset = ScriptableObject.CreateInstance<ButtonInteractableActionSO>();
        asset.name = name + "Action";
        asset.actionName = label;
        asset.buttonAction = action;
        Set(button, "buttonAction", asset);
        Text(name + "Text", button.transform, label);
        return button;
    }

    /// <summary>A focus chain over the page's elements in order, each with its own reference asset.</summary>
    static A Activator<A, R>(Transform page, params Component[] elements) where A : Component where R : Component
    {
        // Built back to front so each asset's next is already known: on the password page,
        // confirmPasswordInputField gets asset C with next null, then passwordInputField gets
        // asset P with next C, and next ends on P, the first element. With no elements next stays
        // null.
        FormElementReferenceSO next = null;
        foreach (var element in elements.Reverse())
        {
            var asset = ScriptableObject.CreateInstance<FormElementReferenceSO>();
            // Component.name is its GameObject's name, so each asset and its inputFieldName take
            // the element's object name, e.g. "parentFirstNameInputField".
            asset.name = asset.inputFieldName = element.name;
            // The R component goes on the element's own object; the nested call works because Set
            // returns the object it filled.
            Set(Set(element.gameObject.AddComponent<R>(), "elementReference", asset), "nextElementReference", next);
            next = asset;
        }
        // The handler is a child of the page named after its type, so a page with both chains
        // holds two differently named handlers; the last Set's result is returned as the handler.
        var activator = Add<A>(typeof(A).Name, page);
        Set(activator, "inputFieldParent", page);
        return Set(activator, "firstElementSelected", next);
    }
}
