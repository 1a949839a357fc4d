/*
 * Details panel that shows only items of one configured item class. It updates when a use request
 * comes from the matching player and inventory. Its own fill writes the name, descriptions and
 * icon, and puts the weapon damage or armor value in the quantity field.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;

public class StatusDisplay : InventoryDetails
{
    public ItemClasses itemClass;
    
    #region MonoBehaviour Methods

    protected override void Start()
    {
        base.Start();
        // ShowDetails skips a null item, so this call leaves the panel as the base Start set it.
        ShowDetails(null);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Displays the details of the item if it matches this display's item class
    /// </summary>
    public void ShowDetails(InventoryItem item)
    {
        if (item != null)
        {
            // Items of any other class leave the panel unchanged.
            if (item.ItemClass == itemClass)
            {
                DisplayDetails(item);
            }
        }
    }

    /// <summary>
    /// Catches MMInventoryEngine events and shows the details of used items when needed
    /// </summary>
    /// <param name="inventoryEvent">Inventory event.</param>
    public override void OnMMEvent(MMInventoryEvent inventoryEvent)
    {
        // A non-global panel reacts only to its own inventory, and the player ID must always
        // match.
        if (!Global && (inventoryEvent.TargetInventoryName != TargetInventoryName))
        {
            return;
        }

        if (inventoryEvent.PlayerID != PlayerID)
        {
            return;
        }

        // Only use requests update the panel.
        if (inventoryEvent.InventoryEventType == MMInventoryEventType.UseRequest)
        {
            ShowDetails(inventoryEvent.EventItem);
        }
    }

    public override void DisplayDetails(InventoryItem item)
    {
        // An empty item fades the panel out when HideOnEmptySlot is on, or fills the default
        // values when it is off.
        if (InventoryItem.IsNull(item))
        {
            if (HideOnEmptySlot && !Hidden)
            {
                StartCoroutine(MMFade.FadeCanvasGroup(this._canvasGroup, _fadeDelay, 0f));
                Hidden = true;
            }

            if (!HideOnEmptySlot)
            {
                StartCoroutine(FillDetailFieldsWithDefaults(0f));
                return;
            }
        }
        else
        {
            StartCoroutine(FillDetailFields(item, 0f));

            if (HideOnEmptySlot && Hidden)
            {
                StartCoroutine(MMFade.FadeCanvasGroup(this._canvasGroup, _fadeDelay, 1f));
                Hidden = false;
            }
        }
    }

    protected override System.Collections.IEnumerator FillDetailFields(InventoryItem item, float initialDelay)
    {
        yield return new UnityEngine.WaitForSeconds(initialDelay);

        if (Title != null)
        {
            Title.text = item.ItemName;
        }
        
        if (ShortDescription != null)
        {
            ShortDescription.text = item.ShortDescription;
        }

        if (Description != null)
        {
            Description.text = item.Description;
        }

        if (Quantity != null)
        {
             if (itemClass == ItemClasses.Weapon)
             {
                 // A Weapon-class panel must only get WeaponInventory items, and an Armor-class
                 // panel only ArmorInventory items, or the cast throws.
                 WeaponInventory weaponData = (WeaponInventory)item;
                 Quantity.text = weaponData.weaponDamage.ToString();
             }
             else if (itemClass == ItemClasses.Armor)
             {
                 ArmorInventory armorData = (ArmorInventory)item;
                 Quantity.text = armorData.armorValue.ToString();
             }
        }

        if (Icon != null)
        {
            Icon.sprite = item.Icon;
        }

        // An item with zero quantity hides the panel after its fields are filled.
        if (HideOnEmptySlot && !Hidden && item.Quantity == 0)
        {
            StartCoroutine(MMFade.FadeCanvasGroup(this._canvasGroup, _fadeDelay, 0f));
            Hidden = true;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    #endregion
}
