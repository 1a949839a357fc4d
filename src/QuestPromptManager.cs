/*
 * Shows or hides a button prompt as a Dialogue System quest changes state, by watching the quest's
 * Lua State field on every dialogue entry. The prompt starts hidden and is shown when the state
 * reaches the configured activation state. Reaching the deactivation state hides it and stops the
 * watching.
 */
using MoreMountains.TopDownEngine;
using PixelCrushers.DialogueSystem;
using PixelCrushers.DialogueSystem.Lua;
using UnityEngine;

public class QuestPromptManager : MonoBehaviour
{
    [SerializeField]
    private string questName;
    [SerializeField]
    private QuestState questStateToActive;
    [SerializeField]
    private QuestState questStateToDeactivate = QuestState.Failure;

    [SerializeField]
    private ButtonPrompt promptObject;

    /// <summary>
    /// Guards against adding the same Lua observer twice or removing one that was never added.
    /// </summary>
    private bool isListenerActive;


    private void OnEnable()
    {
        promptObject.Hide();
        // With Active as the target, the prompt shows at once, without waiting for a state change.
        if (questStateToActive == QuestState.Active)
            ActivatePrompt();

        AddQuestObserver();
    }

    private void OnDestroy()
    {
        RemoveQuestObserver();
    }

    private void OnQuestStateChange(LuaWatchItem luaWatchItem, Result newValue)
    {
        // Lua state names start lowercase ("returnToNPC"), while the enum names start uppercase,
        // hence the conversions below.
        string newValueString = newValue.AsString;
        string questStateToActiveString = FirstLetterToLower(questStateToActive.ToString());
        string questStateToDeactivateString = FirstLetterToLower(questStateToDeactivate.ToString());

        // Example: with Active as activation state, a Lua value of "active" or "unassigned" shows
        // the prompt; with Failure as deactivation state, "failure" hides it.
        if (newValueString == questStateToActiveString || (newValueString == "unassigned" && questStateToActive == QuestState.Active))
        {
            ActivatePrompt();
        }
        else if (newValueString == questStateToDeactivateString)
        {
            DeactivatePrompt();
        }
    }

    private void ActivatePrompt()
    {
        promptObject.Show();
    }

    public void DeactivatePrompt()
    {
        promptObject.Hide();
        // After this, no state change reaches the prompt until OnEnable adds the observer again.
        RemoveQuestObserver();
    }

    private void AddQuestObserver()
    {
        if (!isListenerActive)
        {
            DialogueManager.AddLuaObserver($"Quest[\"{questName}\"].State", LuaWatchFrequency.EveryDialogueEntry, OnQuestStateChange);
            isListenerActive = true;
        }
    }

    private void RemoveQuestObserver()
    {
        if (isListenerActive)
        {
            DialogueManager.RemoveLuaObserver($"Quest[\"{questName}\"].State", LuaWatchFrequency.EveryDialogueEntry, OnQuestStateChange);
            isListenerActive = false;
        }
    }

    private string FirstLetterToLower(string input)
    {
        // Example: "ReturnToNPC" becomes "returnToNPC"; null, empty or already lowercase input
        // comes back unchanged.
        if (string.IsNullOrEmpty(input) || char.IsLower(input[0]))
            return input;

        return char.ToLower(input[0]) + input.Substring(1);
    }
}
