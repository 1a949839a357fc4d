/*
 * Builds the orc enemy entirely in code: a kinematic 2D body with a top-down controller and slow
 * movement, health, a child that damages on touch, a picker holding two orc coins, and a potion
 * pickup used as its drop. The same Health is handed to both GetItemFromEnemy and IA_BasicEnemy,
 * so the coin hand-over and the enemy logic react to one death.
 */
using GallaTix.GarsaTo.Gameplay;
using MoreMountains.InventoryEngine;
using MoreMountains.TopDownEngine;
using UnityEngine;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>
    /// A weak orc (IA_BasicEnemy) that chases and hits the player. Killed, it hands over its orc coins at once
    /// (GetItemFromEnemy) and, once it is gone, drops a potion and pays coins.
    /// </summary>
    void BuildOrc()
    {
        var orc = Placed<Character>("Orc", 30, 0);
        orc.gameObject.layer = LayerManager.EnemiesLayer;
        orc.gameObject.AddComponent<BoxCollider2D>();
        var body = orc.gameObject.AddComponent<Rigidbody2D>();
        // A kinematic Rigidbody2D is not moved by gravity or by forces from other bodies.
        body.bodyType = RigidbodyType2D.Kinematic;
        var controller = orc.gameObject.AddComponent<TopDownController2D>();
        var movement = orc.gameObject.AddComponent<CharacterMovement>();
        movement.WalkSpeed = 2;
        var health = orc.gameObject.AddComponent<Health>();
        // Full health at the start, 20 out of 20.
        health.InitialHealth = health.MaximumHealth = 20;
        health.DestroyOnDeath = false; // it stays until IA_BasicEnemy destroys it, after its drop
        var hit = Add<DamageOnTouch>("OrcHit", orc.transform);
        // Equal minimum and maximum make every touch deal exactly 5 damage.
        hit.MinDamageCaused = hit.MaxDamageCaused = 5;

        var coins = orc.gameObject.AddComponent<ItemPickerExtended>();
        coins.Item = orcCoin;
        coins.Quantity = 2;
        coins.LootSource = ItemSourceType.Enemy;
        // Without this, emptying the picker of its two coins would switch off the orc object,
        // which also carries the enemy component.
        coins.DisableObjectWhenDepleted = false;
        var getItem = orc.gameObject.AddComponent<GetItemFromEnemy>();
        Set(getItem, "_itemPickerList", new ItemPicker[] { coins });
        Set(getItem, "_health", health);

        // The potion pickup is built under prefabs at the origin, not placed in the level; its
        // PickableItem becomes the enemy's itemToPick.
        var loot = Pickup("OrcLoot", potion, 1, Vector3.zero, prefabs.transform);
        loot.LootSource = ItemSourceType.Enemy;
        var enemy = orc.gameObject.AddComponent<IA_BasicEnemy>();
        Set(enemy, "_health", health);
        Set(enemy, "_character", orc);
        Set(enemy, "_characterMovement", movement);
        Set(enemy, "_topDownController", controller);
        Set(enemy, "itemToPick", loot.gameObject.AddComponent<PickableItem>());
        Set(enemy, "_damageOnTouch", hit);
        Set(enemy, "_rigidbody", body);
        // givenMoneyAmount 3 is separate from the 2 orc coins above; the distances run
        // detectionRadius 3, attackRadius 1, minimumDistance 0.5.
        Set(enemy, "givenMoneyAmount", 3);
        Set(enemy, "detectionRadius", 3f);
        Set(enemy, "invencibleTime", 1f);
        Set(enemy, "minimumDistance", 0.5f);
        Set(enemy, "attackRadius", 1f);
        Set(enemy, "_knockBackForce", new Vector3(10, 0));
    }
}
