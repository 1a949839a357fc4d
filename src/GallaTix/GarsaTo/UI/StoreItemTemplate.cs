/*
 * Fills one store row from StoreItemData (name, price, icon and action label) and shows it. A
 * click on its button raises OnItemClicked with both the data and this row, so the listener can
 * act on either.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GallaTix.GarsaTo.UI
{
    public class StoreItemTemplate : MonoBehaviour
    {
        [SerializeField] private Button itemButton;
        [SerializeField] private Text itemName;
        [SerializeField] private Text itemPrice;
        [SerializeField] private Text actionBtn;
        [SerializeField] private Image itemImage;

        private StoreItemData itemData;

        [Header("Cover Left Money")]
        public GameObject notEnoughMoneyPanel;
        public GameObject notEnoughTypeMoneyORC;
        public GameObject notEnoughTypeMoneyCommon;
        public Text leftMoneyText;

        public event Action<StoreItemData, StoreItemTemplate> OnItemClicked;

        private void Start()
        {
            itemButton.onClick.AddListener(ItemClicked);
        }

        public void Show(StoreItemData itemData, string actionText)
        {
            this.itemData = itemData;

            // A price of zero or less sets the button non-interactable; Show never sets it back to
            // interactable, so a positive price leaves the button's current state as it is.
            if (itemData.item.PrizeInStore <= 0)
                itemButton.interactable = false;

            itemName.text = itemData.item.ItemName;
            itemPrice.text = itemData.item.PrizeInStore.ToString();
            itemImage.sprite = itemData.item.Icon;
            actionBtn.text = actionText;

            gameObject.SetActive(true);
        }

        private void ItemClicked()
        {
            // Passes this row along with its data so the subscriber can update the row, for
            // example its not-enough-money panels.
            OnItemClicked?.Invoke(itemData, this);
        }
    }
}
