/// <summary>An A–D question of a questionnaire; the title is the one the answers are sent under.</summary>
[System.Serializable]
public class MultipleChoiceQuestionInformation
{
    public string Title;
    public string Description;
    public string OptionA;
    public string OptionB;
    public string OptionC;
    public string OptionD;
    public MultipleChoiceAnswerType CurrentChosenAnswer;
}
