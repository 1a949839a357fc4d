using GallaTix.GarsaTo.Gameplay;
using MoreMountains.InventoryEngine;
using UnityEngine;
using UnityEngine.UI;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>A second chest, of coins, and the chests' counter on the HUD ("opened/total") with the popup of a full
    /// inventory; opening a chest autosaves through the bed.</summary>
    void BuildChests()
    {
        var coinChest = AddChest("CoinChest", -6, -3, coin, 0);
        Set(coinChest, "minCoins", 5);
        Set(coinChest, "maxCoins", 10);

        var view = Add<ChestsHUDView>("ChestsCounter", hudGroup.transform);
        Set(view, "chestsCounterText", Text("ChestsCounterText", view.transform));
        Set(view, "chestIconImage", Add<Image>("ChestsIcon", view.transform));
        var popup = Add<AlertUI>("ChestPopup", canvas);
        Set(popup, "alertText", UIText("ChestPopupText", popup.transform));
        Set(popup, "alertIcon", Add<Image>("ChestPopupIcon", popup.transform));
        var animator = popup.gameObject.AddComponent<Animator>();
        animator.ClipEvents["Hide"] = ("OnHideAnimationEnd", 0.5f); // the hide clip's end destroys the popup
        Set(popup, "animator", animator);
        Set(view, "chestPopup", popup);
        Set(view, "chestMessage", "Tu inventario está lleno");
        Set(view, "chestIcon", new Sprite { name = "inventory-full" });

        var settings = Asset<ChestManagerSettingsSO>();
        settings.timeShowingPopUp = 3;
        settings.chestSprite = new Sprite { name = "chest" };
        var manager = Add<ChestsManager>("ChestsManager");
        Set(manager, "hudView", view);
        Set(manager, "chestParent", chests);
        Set(manager, "bedController", bed);
        Set(manager, "settings", settings);
    }

    /// <summary>A chest under the local save's parent Chests: Interact gives the item (coins: minCoins to maxCoins).</summary>
    Chest AddChest(string name, float x, float y, InventoryItem item, int quantity)
    {
        var chest = Placed<Chest>(name, x, y, chests);
        chest.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        Set(chest, "itemToGive", item);
        Set(chest, "itemQuantity", quantity);
        Set(chest, "m_SpriteRenderer", chest.gameObject.AddComponent<SpriteRenderer>());
        Set(chest, "openedSprite", new Sprite { name = "chest-opened" });
        var obtained = Object(name + "Obtained", chest.transform);
        Set(chest, "obtainedCanvas", obtained);
        Set(chest, "obtainedItem", Add<Image>(name + "ObtainedItem", obtained.transform));
        Set(chest, "chestLight", Object(name + "Light", chest.transform).transform);
        Set(chest, "minimapIcon", Add<SpriteRenderer>(name + "MinimapIcon", chest.transform));
        return chest;
    }
}
