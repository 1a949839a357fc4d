/*
 * Shows or hides the scene object mapped to an inventory item. It looks the object up through the
 * settings asset, so Initialize must be called before UpdateView.
 */
using MoreMountains.InventoryEngine;
using UnityEngine;

public class CollectableItemsView : MonoBehaviour
{
    protected CollectableSettingsSO _settings;

    public virtual void Initialize(CollectableSettingsSO settings)
    {
        _settings = settings;
    }

    public virtual void UpdateView(InventoryItem item, bool isActive)
    {
        Transform statue = _settings.GetCollectableStatue(item);
        SetActiveCollectableStatue(statue, isActive);
    }

    protected virtual void SetActiveCollectableStatue(Transform statue, bool isActive)
    {
        // Items that have no mapped object are skipped.
        if(statue != null)
        {
            statue.gameObject.SetActive(isActive);
        }
    }
}
