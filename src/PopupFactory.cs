/*
 * Runs a questionnaire as a chain of popups: an instructional popup first, then every yes/no
 * question in list order, then every multiple-choice question. At the end it marks the
 * questionnaire answered and raises OnFinishQuestionnarie. Each popup's conclude event comes back
 * to SetPopupConclude or SetPopupConcludeMultiple, which store the answer on the question asset,
 * post it to the API and call ProceedToNextQuestion. The two indices and the instructional flag
 * are the shared state that decides which popup opens next.
 */
using MoreMountains.TopDownEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PopupFactory : MonoBehaviour
{
    public Action OnFinishQuestionnarie;

    [SerializeField]
    private PopupBase[] popups;

    private PopupBase currentPopup;
    private QuestionnarieSetupSO currentQuestionnarie;
    private int currentQuestionIndex;
    private int currentMultipleChoiceQuestionIndex;
    /// <summary>
    /// True only between StartQuestionnaire and the instructional popup's conclusion; it routes
    /// that first OnConclude away from answer handling.
    /// </summary>
    private bool isInstructionalPopupOpen;

    private void OnEnable()
    {
        foreach (var popup in popups)
            popup.Disable();
    }

    public void StartQuestionnaire(QuestionnarieSetupSO questionnarie)
    {
        // Every popup is hidden instantly so one left visible from an earlier questionnaire does
        // not show behind the new one.
        foreach (var popup in popups)
            popup.Disable();

        currentQuestionnarie = questionnarie;
        currentQuestionIndex = 0;
        currentMultipleChoiceQuestionIndex = 0;
        isInstructionalPopupOpen = true;
        CreatePopup(PopupType.Instructional, currentQuestionnarie, -1);
    }

    public PopupBase CreatePopup(PopupType popupType, QuestionnarieSetupSO questionnarie, int questionIndex)
    {
        // Reuses the first popup in the array with the requested type; if none exists, nothing
        // opens and null is returned.
        PopupBase popup = popups.FirstOrDefault(p => p.PopupType == popupType);

        if (popup != null)
        {
            switch (popupType)
            {
                case PopupType.Instructional:
                    popup.Initialize(questionnarie.Title, questionnarie.Description, questionnarie.Time.ToString());
                    break;
                case PopupType.Question:
                    // Example: with 3 yes/no questions, indices 0 to 2 initialize the popup and
                    // move currentQuestionIndex, while index 3 only logs a warning.
                    if (questionIndex >= 0 && questionIndex < questionnarie.QuestionInformation.Count)
                    {
                        var question = questionnarie.QuestionInformation[questionIndex];
                        popup.Initialize(question.Title, question.Description);
                        currentQuestionIndex = questionIndex;
                    }
                    else
                    {
                        Debug.LogWarning($"Invalid questionIndex: {questionIndex}");
                    }
                    break;
                case PopupType.MultipleChoiceQuestion:
                    if (questionIndex >= 0 && questionIndex < questionnarie.MultipleChoiceQuestions.Count)
                    {
                        MultipleChoiceQuestionInformation question = questionnarie.MultipleChoiceQuestions[questionIndex];
                        popup.Initialize(question.Title, question.Description, null, question.OptionA, question.OptionB, question.OptionC, question.OptionD);
                        currentMultipleChoiceQuestionIndex = questionIndex;
                    }
                    break;
            }

            popup.OnConclude += SetPopupConclude;
            popup.OnConcludeQuestion += SetPopupConcludeMultiple;
            // The conclude handlers unsubscribe through this reference, so it must point at the
            // popup just opened.
            currentPopup = popup;
            popup.Open();
        }

        return popup;
    }

    private void SetPopupConclude(AnswerType type)
    {
        currentPopup.OnConclude -= SetPopupConclude;

        // The instructional popup concludes with AnswerType.None; this branch records nothing and
        // moves on to the first question.
        if (isInstructionalPopupOpen)
        {
            isInstructionalPopupOpen = false;
            ProceedToNextQuestion();
            return;
        }

        if (currentQuestionIndex < currentQuestionnarie.QuestionInformation.Count)
        {
            currentQuestionnarie.QuestionInformation[currentQuestionIndex].CurrentChosenAnswer = type;
            // Any answer other than Yes, including None, is sent as "No".
            var answer = type == AnswerType.Yes ? "Yes" : "No";
            SendAnswerToAPI(answer, currentQuestionnarie.QuestionInformation[currentQuestionIndex].Title);
            // Advancing the index here is what makes ProceedToNextQuestion open the following
            // yes/no question.
            currentQuestionIndex++;
        }

        ProceedToNextQuestion();
    }

    private void SetPopupConcludeMultiple(MultipleChoiceAnswerType type)
    {
        currentPopup.OnConcludeQuestion -= SetPopupConcludeMultiple;

        if (currentMultipleChoiceQuestionIndex < currentQuestionnarie.MultipleChoiceQuestions.Count)
        {
            currentQuestionnarie.MultipleChoiceQuestions[currentMultipleChoiceQuestionIndex].CurrentChosenAnswer = type;
            SendAnswerToAPI(type.ToString(), currentQuestionnarie.MultipleChoiceQuestions[currentMultipleChoiceQuestionIndex].Title);
        }

        // Unlike the yes/no path, this index advances even when it is already past the end of the
        // list.
        currentMultipleChoiceQuestionIndex++;
        ProceedToNextQuestion();
    }
    /// <summary>
    /// Public, but does nothing while the instructional popup is still up. Example: with 2 yes/no
    /// and 1 multiple-choice question, the popups run instructional, Q0, Q1, MC0, then the finish
    /// event fires.
    /// </summary>
    public void ProceedToNextQuestion()
    {
        if (isInstructionalPopupOpen)
            return;

        if (currentQuestionIndex < currentQuestionnarie.QuestionInformation.Count)
        {
            CreatePopup(PopupType.Question, currentQuestionnarie, currentQuestionIndex);
            return;
        }

        if (currentMultipleChoiceQuestionIndex < currentQuestionnarie.MultipleChoiceQuestions.Count)
        {
            CreatePopup(PopupType.MultipleChoiceQuestion, currentQuestionnarie,
                currentMultipleChoiceQuestionIndex);
            return;
        }

        // Set on the questionnaire asset itself, so any other holder of that asset sees the flag.
        currentQuestionnarie.IsAnswered = true;
        OnFinishQuestionnarie?.Invoke();
    }

    private void SendAnswerToAPI(string answer, string question)
    {
        // A title with no mapping is logged and never posted.
        var matchingQuestion = MapQuestionToEnum(question);
        if (matchingQuestion != null)
        {
            var response = new QuestionnaireResponseData
            {
                question = matchingQuestion,
                answer = answer
            };

            SendQuestionnaireResponseToAPI(response);
        }
        else
        {
            Debug.LogError("Question mapping not found for: " + question);
        }
    }

    /// <summary>
    /// Translates the fixed titles "Pregunta #1" to "Pregunta #13" into the snake_case keys posted
    /// to the API. A title must match exactly, including case and spacing, or null is returned.
    /// </summary>
    private string MapQuestionToEnum(string question)
    {
        switch (question)
        {
            case "Pregunta #1":
                return "receives_money_from_parents_or_guardian";
            case "Pregunta #2":
                return "involves_parents_or_guardian_in_purchases";
            case "Pregunta #3":
                return "does_chores_without_being_told";
            case "Pregunta #4":
                return "spends_money_immediately";
            case "Pregunta #5":
                return "buys_without_worrying_about_money";
            case "Pregunta #6":
                return "prefers_spending_over_saving";
            case "Pregunta #7":
                return "has_savings";
            case "Pregunta #8":
                return "enjoys_making_shopping_lists";
            case "Pregunta #9":
                return "sells_to_friends_and_family";
            case "Pregunta #10":
                return "consults_before_buying";
            case "Pregunta #11":
                return "avoids_spending";
            case "Pregunta #12":
                return "understands_money_function";
            case "Pregunta #13":
                return "emergency_financial";
            default:
                            return null; // Return null if no mapping found
        }
    }

    private void SendQuestionnaireResponseToAPI(QuestionnaireResponseData response)
    {
        // Each answer is posted on its own as a one-item list, so 5 answered questions produce 5
        // requests.
        var responses = new List<QuestionnaireResponseData> { response };  // Wrap the single response in a list
        // The payload ties the answer to the current save id and to the running application
        // version.
        var questionnaireData = new QuestionnaireData
        {
            responses = responses,  // Use the list here
            save_id = GameDataSaveLoaderController.SaveId,
            sourceId = Application.version
        };

        // JsonUtility uses the field names of these data objects as the JSON keys.
        var jsonData = JsonUtility.ToJson(questionnaireData);
        ApiManager.Instance.PostRequest("questionnaires", jsonData, null, true);
    }


}
