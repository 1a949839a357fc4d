/*
 * Moves a weapon attachment point and orients the current weapon's particles to match the
 * character's facing direction. A direction-to-data map is built once from the serialized array.
 * Each update places the attachment at the mapped transform, and on the first frame of each weapon
 * use sets the particle start rotation and local position. The weapon and its particle system are
 * read again whenever the weapon handler reports a weapon change.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.TopDownEngine;
using UnityEngine.Playables;

public class CharacterOrientation2DWeaponHandler : CharacterOrientation2D
{

    [Header("WeaponPositions")]
    [SerializeField] protected WeaponPositionerData[] weaponPosition;
    [SerializeField] protected Transform weaponAttachment;
    

    protected Dictionary<Character.FacingDirections, WeaponPositionerData> _positionData;
    protected Weapon _weaponEquiped;
    protected ParticleSystem _particleSystem;
    protected bool _weaponUsed;

    protected override void Initialization()
    {
        base.Initialization();


        if (_positionData == null)
        {
            _positionData = new Dictionary<Character.FacingDirections, WeaponPositionerData>();

            foreach (var position in weaponPosition)
            {
                // Duplicate directions in the array make Dictionary.Add throw.
                _positionData.Add(position.direction, position);
            }
        }

        CurrentWeapon();
        // Removing before adding keeps a single subscription when Initialization and ResetAbility
        // both run.
        _characterHandleWeapon.OnWeaponChange -= OnWeaponChange;
        _characterHandleWeapon.OnWeaponChange += OnWeaponChange;
        _weaponUsed = false;

    }

    public override void ProcessAbility()
    {
        base.ProcessAbility();
        SetWeaponPosition();
        SetParticleOrientation();

    }


    public override void ResetAbility()
    {
        base.ResetAbility();
        CurrentWeapon();
        _characterHandleWeapon.OnWeaponChange -= OnWeaponChange;
        _characterHandleWeapon.OnWeaponChange += OnWeaponChange;
        _weaponUsed = false;

    }

    protected virtual void SetWeaponPosition()
    {

        if (_positionData.ContainsKey(CurrentFacingDirection))
        {
            weaponAttachment.position = _positionData[CurrentFacingDirection].position.position;  
        }
    }

    protected virtual void CurrentWeapon()
    {
        _weaponEquiped = _characterHandleWeapon.CurrentWeapon;
        // The particle system is looked up only while none is cached; OnWeaponChange clears the
        // cache so a new weapon gets its own.
        if(_weaponEquiped != null && _particleSystem == null )
        { 
            _particleSystem = _weaponEquiped.GetComponentInChildren<ParticleSystem>();
        } 
    }

    protected virtual void SetParticleOrientation()
    {
        if (_weaponEquiped != null && _particleSystem != null)
        { 
            // _weaponUsed latches so rotation is set once per use and unlatches when the weapon
            // returns to idle.
            if (_weaponEquiped.WeaponState.CurrentState == Weapon.WeaponStates.WeaponUse && !_weaponUsed)
            {
                _weaponUsed = true;
                var main = _particleSystem.main;
                // Unlike SetWeaponPosition, these lookups have no ContainsKey check, so every
                // facing direction used while firing needs an entry.
                float angle = _positionData[CurrentFacingDirection].particleAngle;
                Vector3 particlePosition = _positionData[CurrentFacingDirection].particlePosition;
                // The angle is stored in degrees and converted to radians for the particle module:
                // 90 / 57.2958 ≈ 1.571.
                main.startRotationZMultiplier = angle / Mathf.Rad2Deg;
                _particleSystem.transform.localPosition = particlePosition;
                
            }

            if (_weaponEquiped.WeaponState.CurrentState == Weapon.WeaponStates.WeaponIdle && _weaponUsed)
            {
                _weaponUsed = false;
               
            }
        }
    }

    protected virtual void OnWeaponChange()
    {
        if (_particleSystem != null)
        {
            _particleSystem = null;
        }

        if(_weaponEquiped != null)
        {
            _weaponEquiped = null;
        }
        CurrentWeapon();

    }


}
