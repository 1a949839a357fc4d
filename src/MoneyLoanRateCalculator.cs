/*
 * Turns a progress value into a loan interest rate through a linear formula. The intercept is
 * maxRate, and the slope uses the total quest count, which is read once from the Dialogue System
 * quest log in the constructor.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
[System.Serializable]
public class MoneyLoanRateCalculator
{
    int minRate;
    int maxRate;
    int minQuest;
    int maxQuest;

    public MoneyLoanRateCalculator(InvestSettingsSO settings)
    {
        minRate = settings.minLoanRate;
        maxRate = settings.maxLoanRate;

        minQuest = 0;
        int allUnassigned = QuestLog.GetAllQuests(QuestState.Unassigned).Length;
        int allActive = QuestLog.GetAllQuests(QuestState.Active).Length;
        int allCompleted = QuestLog.GetAllQuests(QuestState.Success).Length;
        int allReturnToNPC = QuestLog.GetAllQuests(QuestState.ReturnToNPC).Length;

        // The total counts unassigned, active, successful and return-to-NPC quests.
        maxQuest = allUnassigned + allActive + allCompleted + allReturnToNPC;
    }

    public int CalculateLoanRate(int progress)
    {
        return LinearEquation(progress);
    }

    private int LinearEquation(int progress)
    {
        float x = progress;
        float valueB = maxRate;
        float valueA = 1f;
        float rest = (float)minQuest - maxQuest;
        valueA = (float)minRate - maxRate;
        // Computes |(−maxQuest / (minRate − maxRate)) · progress − maxRate| and truncates it.
        // Example: rates 2 and 10, 20 quests and progress 4 give |2.5 · 4 − 10| = 0, while
        // progress 0 gives maxRate.
        return (int)Mathf.Abs((rest / valueA) * x - valueB);
    }
}
