/// <summary>A yes/no question of a questionnaire; the title is the one the answers are sent under.</summary>
[System.Serializable]
public class QuestionInformation
{
    public string Title;
    public string Description;
    public AnswerType CurrentChosenAnswer = AnswerType.None;
}
