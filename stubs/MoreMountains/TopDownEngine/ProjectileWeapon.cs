// Stand-in for TopDownEngine's ProjectileWeapon (each use throws a copy of its projectile the way its owner faces) and AIActionShoot2D (an AI action that uses its character's weapon).
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    public class ProjectileWeapon : Weapon
    {
        public Projectile Projectile;
        public Vector3 ProjectileSpawnOffset;

        public override void WeaponUse()
        {
            var origin = Owner != null ? Owner.transform : transform;
            var facing = Owner != null ? Owner.FindAbility<CharacterOrientation2D>() : null;
            var projectile = Instantiate(Projectile, origin.position + ProjectileSpawnOffset, Quaternion.identity);
            projectile.Direction = facing == null ? Vector3.right : facing.CurrentFacingDirection switch
            {
                Character.FacingDirections.West => Vector3.left,
                Character.FacingDirections.North => Vector3.up,
                Character.FacingDirections.South => Vector3.down,
                _ => Vector3.right,
            };
        }
    }

    /// <summary>While its state is on, uses the weapon as often as the weapon allows; stops on exit.</summary>
    public class AIActionShoot2D : AIAction
    {
        protected CharacterHandleWeapon _characterHandleWeapon;

        public override void Initialization()
        {
            base.Initialization();
            var character = GetComponentInParent<Character>();
            _characterHandleWeapon = character != null ? character.FindAbility<CharacterHandleWeapon>() : null;
        }

        public override void PerformAction() { if (_characterHandleWeapon != null) _characterHandleWeapon.ShootStart(); }

        public override void OnExitState()
        {
            base.OnExitState();
            if (_characterHandleWeapon != null) _characterHandleWeapon.ShootStop();
        }
    }
}
