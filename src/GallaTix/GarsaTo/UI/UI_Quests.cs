/*
 * Shows a short text in the quests panel and hides the panel again after the given number of
 * seconds.
 */
using MoreMountains.InventoryEngine;
using UnityEngine;
using UnityEngine.UI;

namespace GallaTix.GarsaTo.UI
{
    public class UI_Quests : MonoBehaviour
    {
        [SerializeField] private Text questText;
        [SerializeField] private RectTransform questsPanel;

        public void ShowQuestMessage(string description, float duration)
        {
            questText.text = description;
            questsPanel.gameObject.SetActive(true);
            
            // Cancelling the pending hide restarts the timer, so each new message stays for its
            // full duration; Invoke finds the method by name, so renaming HideMessage breaks the
            // hide.
            if (IsInvoking("HideMessage"))
                CancelInvoke("HideMessage");
            
            Invoke("HideMessage", duration);
        }
        
        private void HideMessage()
        {
            questsPanel.gameObject.SetActive(false);
        }
    }
}
