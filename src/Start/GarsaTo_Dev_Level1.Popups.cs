/*
 * Builds the teacher's money questionnaire and the popups that show it, then ties them together. A
 * PopupFactory holds the intro, yes/no and multiple-choice popups, and a QuestionnaireHandler on
 * the same object pairs the questionnaire with the teacher as its point and is given the enemies
 * manager and the factory. The sign and the campfire get plain text popups that start inactive and
 * are shown through PopUpInstructions trigger zones; the campfire's popup is also handed to its
 * PopUpTimeElement, which timeEvents lists. The instructions panel starts at alpha 0, and
 * InstructionsPanel owns its close button. The helpers Popup, AnimatedButton and InfoPopup build
 * the repeated pieces.
 */
using System.Collections.Generic;
using GallaTix.GarsaTo.Handlers;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level 1's popups: the teacher whose zone starts the money questionnaire (intro, yes/no and A–D popups; her
/// conversation at the end), the enemies manager the questionnaire pauses, the sign zone that shows its popup while
/// the player is inside, the campfire that is there only at night, and the instructions panel at the start.
/// </summary>
public partial class GarsaTo_Dev_Level1
{
    void BuildPopups()
    {
        var questionnaire = ScriptableObject.CreateInstance<QuestionnarieSetupSO>();
        questionnaire.Title = "Cuestionario sobre el dinero";
        questionnaire.Description = "Responde con sinceridad: no hay respuestas buenas ni malas.";
        questionnaire.Time = 5;
        var questions = new[]
        {
            "¿Recibes dinero de tus padres o de quien te cuida?", "¿Acompañas a tus padres o a quien te cuida cuando hacen compras?",
            "¿Haces tareas de la casa sin que te lo pidan?", "¿Gastas tu dinero apenas lo recibes?",
            "¿Compras cosas sin preocuparte por el dinero?", "¿Prefieres gastar tu dinero que ahorrarlo?", "¿Tienes ahorros?",
            "¿Te gusta hacer listas antes de ir de compras?", "¿Vendes cosas a tus amigos o a tu familia?",
            "¿Preguntas a alguien antes de comprar algo?", "¿Evitas gastar tu dinero?",
        };
        // Yes/no titles are numbered from the index plus one, so the eleven texts become "Pregunta
        // #1" to "Pregunta #11". The two multiple-choice titles continue at #12 and #13 by hand
        // and have to be renumbered if a yes/no question is added or removed.
        for (int i = 0; i < questions.Length; i++)
            questionnaire.QuestionInformation.Add(new QuestionInformation { Title = "Pregunta #" + (i + 1), Description = questions[i] });
        questionnaire.MultipleChoiceQuestions.Add(new MultipleChoiceQuestionInformation
        {
            Title = "Pregunta #12", Description = "¿Para qué sirve el dinero?", OptionA = "Para comprar lo que necesitamos",
            OptionB = "Para guardarlo y no usarlo nunca", OptionC = "Para jugar", OptionD = "No lo sé",
        });
        questionnaire.MultipleChoiceQuestions.Add(new MultipleChoiceQuestionInformation
        {
            Title = "Pregunta #13", Description = "Si tienes una emergencia y necesitas dinero, ¿qué haces?", OptionA = "Uso mis ahorros",
            OptionB = "Pido prestado", OptionC = "Vendo algo mío", OptionD = "No lo sé",
        });

        var teacher = Placed<ActiveCuestionnaireComponent>("Teacher", -9, -6, npcs);
        // The teacher's zone shows the "Hablar" prompt and runs StartQuestions. The
        // DialogueSystemTrigger set next holds the "Profesora" conversation.
        Zone(teacher.gameObject, "Hablar", teacher.StartQuestions);
        teacher.trigger = teacher.gameObject.AddComponent<DialogueSystemTrigger>();
        teacher.trigger.conversation = "Profesora";

        var enemies = Add<EnemiesManager>("EnemiesManager");
        // The manager is given the Enemies object's transform as the parent under which the
        // enemies sit.
        Set(enemies, "enemiesParent", Object("Enemies").transform);

        // ---------- the questionnaire's popups ----------
        var intro = Popup<PopupInstructions>("IntroPopup", PopupType.Instructional);
        Set(intro, "title", Text("IntroTitle", intro.transform));
        Set(intro, "description", Text("IntroDescription", intro.transform));
        Set(intro, "time", Text("IntroTime", intro.transform));
        Set(intro, "continueBtn", UIButton("IntroContinueButton", intro.transform, "Continuar"));

        var question = Popup<PopupQuestion>("QuestionPopup", PopupType.Question);
        Set(question, "title", Text("QuestionTitle", question.transform));
        Set(question, "description", Text("QuestionDescription", question.transform));
        Set(question, "affirmativeBtn", AnimatedButton("YesButton", question.transform, "Sí"));
        Set(question, "negativeBtn", AnimatedButton("NoButton", question.transform, "No"));
        Set(question, "continueBtn", UIButton("QuestionContinueButton", question.transform, "Continuar"));

        var multiple = Popup<PopupMultipleQuestion>("MultipleQuestionPopup", PopupType.MultipleChoiceQuestion);
        Set(multiple, "title", Text("MultipleTitle", multiple.transform));
        Set(multiple, "description", Text("MultipleDescription", multiple.transform));
        // Each letter builds an unlabelled animated button and a text inside it. For example, "B"
        // gives OptionBButton with an OptionB text, stored as optionBBtn and optionB.
        foreach (var option in new[] { "A", "B", "C", "D" })
        {
            var button = AnimatedButton("Option" + option + "Button", multiple.transform, null);
            Set(multiple, "option" + option + "Btn", button);
            Set(multiple, "option" + option, Text("Option" + option, button.transform));
        }
        Set(multiple, "continueBtn", UIButton("MultipleContinueButton", multiple.transform, "Continuar"));

        var factory = Add<PopupFactory>("Questionnaire", canvas);
        // There is one popup for each PopupType used here: Instructional, Question and
        // MultipleChoiceQuestion.
        Set(factory, "popups", new PopupBase[] { intro, question, multiple });
        var handler = factory.gameObject.AddComponent<QuestionnaireHandler>();
        Set(handler, "enemiesManager", enemies);
        Set(handler, "popupFactory", factory);
        // The questionnaire is bound to the teacher component as its point; another questionnaire
        // would need another entry in this list.
        Set(handler, "points", new List<QuestionnairePoints> { new QuestionnairePoints { questionnarie = questionnaire, point = teacher } });

        // ---------- the sign by the teacher ----------
        var sign = Object("TeacherSign");
        sign.transform.localPosition = new Vector3(-9, -3);
        sign.AddComponent<BoxCollider2D>().isTrigger = true;
        // The sign's trigger collider is what PopUpInstructions reacts to; its popup starts
        // inactive because InfoPopup switches it off.
        Set(sign.AddComponent<PopUpInstructions>(), "popup", InfoPopup("TeacherSignPopup", "Habla con la profesora (Interactuar) para responder el cuestionario."));

        // ---------- the campfire, there only at night; its zone shows its popup ----------
        var campfire = Placed<PopUpTimeElement>("Campfire", 10, 8);
        var campfireZone = Object("CampfireZone", campfire.transform);
        campfireZone.AddComponent<BoxCollider2D>().isTrigger = true;
        var campfirePopup = InfoPopup("CampfirePopup", "Es de noche: duerme en tu cama para guardar la partida.");
        Set(campfireZone.AddComponent<PopUpInstructions>(), "popup", campfirePopup);
        Set(campfire, "popUpObject", campfirePopup.transform);
        // No other elements are listed for the campfire to deactivate.
        Set(campfire, "elementsToDesactivate", new Transform[0]);
        // The campfire's transform is the only element given to timeEvents.
        Set(timeEvents, "timeEventElements", new[] { campfire.transform });

        // ---------- the instructions panel, two seconds after the start ----------
        var instructions = Group("InstructionsPanel", canvas);
        // Alpha 0 hides the panel while its object stays active.
        instructions.alpha = 0;
        UIText("InstructionsTitle", instructions.transform, "Instrucciones");
        UIText("InstructionsText", instructions.transform, "Camina con las flechas, habla y usa las cosas con Interactuar, abre el inventario con I.");
        var panel = instructions.gameObject.AddComponent<InstructionsPanel>();
        Set(panel, "instructionsPopUp", instructions);
        Set(panel, "closePopUp", UIButton("CloseInstructionsButton", instructions.transform, "Cerrar"));
    }

    /// <summary>A questionnaire popup on a hidden canvas group. It opens more slowly than it closes, so that a popup
    /// reopened for the next question ends its fade-in after the fade-out of the last one.</summary>
    T Popup<T>(string name, PopupType type) where T : PopupBase
    {
        var popup = Add<T>(name, canvas);
        popup.PopupType = type;
        // Each popup gets its own CanvasGroup to fade. With these times, a popup closed at 0 s is
        // gone at 0.25 s, while the one opening at the same moment is half faded in and finishes
        // at 0.5 s.
        Set(popup, "canvasGroup", popup.gameObject.AddComponent<CanvasGroup>());
        Set(popup, "timeToOpen", 0.5f);
        Set(popup, "timeToClose", 0.25f);
        return popup;
    }

    static Button AnimatedButton(string name, Transform parent, string label)
    {
        // A null label gives a bare Button with no text, which the multiple-choice options use
        // because their text is a separate child. Any other label goes through UIButton.
        var button = label == null ? Add<Button>(name, parent) : UIButton(name, parent, label);
        button.gameObject.AddComponent<Animator>();
        return button;
    }

    GameObject InfoPopup(string name, string text)
    {
        var popup = Object(name, canvas);
        UIText(name + "Text", popup.transform, text);
        // The popup stays inactive until a PopUpInstructions zone or the campfire shows it.
        popup.SetActive(false);
        return popup;
    }
}
