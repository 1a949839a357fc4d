/*
 * Exit point that sends the player to the next level when they interact while carrying a required
 * item. Interact looks up the item's target inventory for the first player and marks itself used
 * when the item is there. It then hands settings.nextLevelName to a GoToLevelEntryPoint on the
 * same object.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using GallaTix.GarsaTo.Handlers;
using UnityEngine;
using UnityEngine.UI;

namespace GallaTix.GarsaTo.Gameplay
{
    [RequireComponent(typeof(Collider2D))]
    public class LevelFinisher : MonoBehaviour, IInteractor
    {
        [Header("Dependencies")]
        [SerializeField] private BaseItem itemToValidate;
        [SerializeField] private Text endText;

        [Header("Settings")]
        [SerializeField] private LevelFinisherSettingsSO settings;
        [TextArea]
        [SerializeField] private string finalText;
        private GoToLevelEntryPoint _goToLevelEntryPoint;
        public bool IsUsed { get; private set; } = false;

        private void Awake()
        {
            _goToLevelEntryPoint = GetComponent<GoToLevelEntryPoint>();
        }

        public void Interact()
        {
            string playerID = LevelManager.Instance.Players[0].PlayerID;
            Inventory inventory = Inventory.FindInventory(itemToValidate.TargetInventoryName, playerID);
            // Any stack of the item counts, and nothing is removed from the inventory. Without the
            // item nothing happens and IsUsed stays false.
            if (inventory.InventoryContains(itemToValidate.ItemID).Count > 0)
            {
               IsUsed = true;
               GoToNextLevel();
            }
        }

        public void Restart() => IsUsed = false;

        public void GoToNextLevel()
        {
            // Without a GoToLevelEntryPoint component no level change happens, although Interact
            // has already set IsUsed.
            if (_goToLevelEntryPoint != null)
            {
                _goToLevelEntryPoint.LevelName = settings.nextLevelName;
                _goToLevelEntryPoint.GoToNextLevel();
            }
        }
    }
}
