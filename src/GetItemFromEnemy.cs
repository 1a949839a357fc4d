using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// Makes an enemy hand over its item pickers' loot once its health reaches zero.
/// </summary>
public class GetItemFromEnemy : MonoBehaviour
{
    [SerializeField] protected ItemPicker[] _itemPickerList;
    [SerializeField] protected Health _health;

    protected virtual void Start() 
    {
        // Replaces any inspector-assigned values with the components found on this object.
        _itemPickerList = GetComponents<ItemPicker>();
        _health = GetComponent<Health>();
    }

    void Update()
    {
        PickChestContents();
    }

    protected virtual void PickChestContents() 
    {
        // Exact zero check; it runs every frame until the loot is handed over, then this stops.
        if (_health.CurrentHealth == 0)
        {
            foreach (ItemPicker itemPicker in _itemPickerList)
            {
                itemPicker.Pick();
            }
            enabled = false;
        }
    }
}
