/*
 * Button-activated zone whose key check searches the inventory named inventoryToLook that belongs
 * to the colliding character's PlayerID. TriggerButtonAction first checks the remaining uses and
 * the colliding object. It then either hands off to LookingItemOverInventory when a key is
 * required, or runs the key action and activates the zone directly. The key path resolves the
 * Character, its PlayerID and the inventory in turn, prompting an error and stopping at the first
 * one missing. When the key is found, it uses one key item before running the key action and
 * activating the zone.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class KeyOperatedZoneExtended : KeyOperatedZone
{
    [Tooltip("The name of the inventory where do you want to looking for the key")]
    public string inventoryToLook = default;

    public override void TriggerButtonAction()
    {
        if (!CheckNumberOfUses())
        {
            PromptError();
            return;
        }

        if (_collidingObject == null)
        {
            return;
        }

        if (RequiresKey)
        {
            LookingItemOverInventory();
            // Returning here leaves activation to LookingItemOverInventory, which runs
            // TriggerKeyAction and ActivateZone only after the key is found.
            return;
        }

        TriggerKeyAction();
        ActivateZone();
    }

    protected virtual void LookingItemOverInventory()
    {
        if (_collidingObject == null)
        {
            Debug.LogError("Error: _collidingObject es null.");
            PromptError();
            return;
        }

        Debug.Log("Colisionando con: " + _collidingObject.name);

        Character character = _collidingObject.GetComponentInParent<Character>();

        if (character == null)
        {
            Debug.LogError("Error: No se encontró un componente Character en _collidingObject ni en sus padres.");
            PromptError();
            return;
        }

        if (string.IsNullOrEmpty(character.PlayerID))
        {
            Debug.LogError("Error: Character encontrado, pero PlayerID es null o vacío.");
            PromptError();
            return;
        }

        Debug.Log("PlayerID encontrado: " + character.PlayerID);

        Inventory inventoryToUseItem = Inventory.FindInventory(inventoryToLook, character.PlayerID);

        if (inventoryToUseItem == null)
        {
            Debug.LogError("Error: No se encontró el inventario para el jugador " + character.PlayerID);
            PromptError();
            return;
        }

        if (!InventoryContainsItem(inventoryToUseItem, KeyID))
        {
            Debug.Log("No tiene el objeto con ID: " + KeyID);
            PromptError();
            return;
        }

        Debug.Log($"Antes de usar la llave: {InventoryContainsItem(inventoryToUseItem, KeyID)}");
        // One key item is used through UseItem before activation; the logs around it record
        // whether the inventory still holds the key.
        inventoryToUseItem.UseItem(KeyID);
        Debug.Log($"Después de usar la llave: {InventoryContainsItem(inventoryToUseItem, KeyID)}");

        Debug.Log("Activando zona...");
        TriggerKeyAction();
        ActivateZone();
    }

    private bool InventoryContainsItem(Inventory inventory, string itemID)
    {
        return inventory.InventoryContains(itemID).Count > 0;
    }

}
