using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One questionnaire: its intro (title, description, minutes it takes), its yes/no questions and then its A–D
/// questions. The factory writes each chosen answer back and marks it answered at the end.
/// </summary>
public class QuestionnarieSetupSO : ScriptableObject
{
    public string Title;
    public string Description;
    public int Time;
    public bool IsAnswered;
    public List<QuestionInformation> QuestionInformation = new List<QuestionInformation>();
    public List<MultipleChoiceQuestionInformation> MultipleChoiceQuestions = new List<MultipleChoiceQuestionInformation>();
}
