/*
 * Keeps a growing mission list in which the newest entry appears plain at the end and every
 * earlier one is struck through, one entry per line.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

public class MissionLog : MonoBehaviour
{
    [SerializeField] private TMP_Text missionsLog;
    private StringBuilder myStringBuilder = new StringBuilder();
    private List<string> previousTexts = new List<string>();

    public void AppendText(string newText)
    {
        // The whole text is rebuilt on each call, so the work grows with the number of entries.
        myStringBuilder.Clear();
        foreach (var previousText in previousTexts)
        {
            myStringBuilder.Append($"<s>{previousText}</s>\n");
        }
        myStringBuilder.Append($"{newText}\n");
        previousTexts.Add(newText);
        missionsLog.text = myStringBuilder.ToString();
    }
}
