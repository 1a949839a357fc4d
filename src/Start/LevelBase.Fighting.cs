/*
 * Wires the player's weapon parts at build time. One attachment transform is shared by the weapon
 * handler and the orientation handler, which picks among four child points 0.75 units from the
 * player. The damage sensor rides on that attachment, so it follows the weapon.
 */
using GallaTix.GarsaTo.Gameplay;
using MoreMountains.TopDownEngine;
using UnityEngine;

public abstract partial class LevelBase
{
    /// <summary>
    /// The player's fighting parts: the weapon attachment, moved to the point set for the direction the player faces,
    /// holding the equipped weapon and CharacterBattle's damage sensor; and the coins left where the player dies.
    /// </summary>
    void BuildPlayerFighting()
    {
        var player = handleWeapon.transform;
        var attachment = Object("WeaponAttachment", player).transform;
        handleWeapon.WeaponAttachment = attachment;
        var orientation = player.GetComponent<CharacterOrientation2DWeaponHandler>();
        Set(orientation, "weaponAttachment", attachment);
        Set(orientation, "weaponPosition", new[]
        {
            WeaponPosition(Character.FacingDirections.East, new Vector3(0.75f, 0), player),
            WeaponPosition(Character.FacingDirections.West, new Vector3(-0.75f, 0), player),
            WeaponPosition(Character.FacingDirections.North, new Vector3(0, 0.75f), player),
            WeaponPosition(Character.FacingDirections.South, new Vector3(0, -0.75f), player),
        });

        var sensor = Add<PhysicsEventSensor2D>("DamageSensor", attachment);
        sensor.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        // A kinematic body lets the trigger collider report contacts while it follows the
        // attachment, without gravity or collisions moving it.
        sensor.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        Set(player.GetComponent<CharacterBattle>(), "damageCollider", sensor);

        // The coin's prefab is set here before CharacterDeadLoot receives the coin. The dropped
        // coins are then this one-coin pickup, kept under the prefabs object.
        coin.Prefab = Pickup("CoinPickup", coin, 1, Vector3.zero, prefabs.transform).gameObject;
        Set(player.gameObject.AddComponent<CharacterDeadLoot>(), "coin", coin);
    }

    static WeaponPositionerData WeaponPosition(Character.FacingDirections direction, Vector3 at, Transform player)
    {
        var point = Object("WeaponPoint" + direction, player).transform;
        point.localPosition = at;
        return new WeaponPositionerData { direction = direction, position = point };
    }
}
