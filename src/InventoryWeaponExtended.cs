/*
 * Weapon item whose equippable weapon's melee components can be forged to multiply their damage,
 * and later reset. The first forge reads every Weapon component on the equippable weapon and
 * records its starting damage. Each forge multiplies the running values and writes them to the
 * weapons. RestartWeaponForged writes the starting values back and clears the list, so the next
 * forge reads the weapons again.
 */
using System;
using System.Collections.Generic;
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

public class InventoryWeaponExtended : InventoryWeapon
{
    [Tooltip("Min weapon damage multiplier")]
    public float weaponForgedMinDamageMultiplier;
    
    [Tooltip("Max weapon damage multiplier")]
    public float weaponForgedMaxDamageMultiplier;
    
    [Tooltip("Prize of you want to forge this item in the Blacksmith Store")]
    public int PrizeToForge = 100;
    
    private List<MeleeWeapon> _weaponsAttached = new List<MeleeWeapon>();
    private float[] _currentMinWeaponDamage;
    private float[] _currentMaxWeaponDamage;
    private float[] _initialMinWeaponDamage;
    private float[] _initialMaxWeaponDamage;

    /// <summary>
    /// Set on the first forge and cleared by RestartWeaponForged.
    /// </summary>
    private bool _initialize;
    
    private void Initialize()
    {
        if (_initialize == false)
        {
            _initialize = true;
            _weaponsAttached = new List<MeleeWeapon>();
            
            Weapon[] weaponsAttached = EquippableWeapon.GetComponents<Weapon>();
            MeleeWeapon[] meleeWeaponAttached = new MeleeWeapon[weaponsAttached.Length];

            _initialMinWeaponDamage = new float[weaponsAttached.Length];
            _initialMaxWeaponDamage = new float[weaponsAttached.Length];
            _currentMinWeaponDamage = new float[weaponsAttached.Length];
            _currentMaxWeaponDamage = new float[weaponsAttached.Length];

            for (int i = 0; i < weaponsAttached.Length; i++)
            {
                // The cast requires every Weapon component on that object to be a MeleeWeapon, or
                // it throws.
                meleeWeaponAttached[i] = (MeleeWeapon)weaponsAttached[i];
                
                //Saves the initial damage of the item.
                _initialMinWeaponDamage[i] = meleeWeaponAttached[i].MinDamageCaused;
                _initialMaxWeaponDamage[i] = meleeWeaponAttached[i].MaxDamageCaused;
                
                //resets the current damage of the item.
                _currentMinWeaponDamage[i] = _initialMinWeaponDamage[i];
                _currentMaxWeaponDamage[i] = _initialMaxWeaponDamage[i];
                
                _weaponsAttached.Add(meleeWeaponAttached[i]);
            }
        }
    }

    public void ForgeWeapon(Action OnForgedCompleted)
    {
        Initialize();
        for (int i = 0; i < _weaponsAttached.Count; i++)
        {
            // Multipliers compound: a base min of 10 with a multiplier of 1.5 gives 15 after one
            // forge and 22.5 after two.
            _currentMinWeaponDamage[i] *= weaponForgedMinDamageMultiplier;
            _currentMaxWeaponDamage[i] *= weaponForgedMaxDamageMultiplier;
            
            _weaponsAttached[i].MinDamageCaused = _currentMinWeaponDamage[i];
            _weaponsAttached[i].MaxDamageCaused = _currentMaxWeaponDamage[i];
        }
        // The callback runs only after every weapon has its new damage.
        OnForgedCompleted?.Invoke();
    }

    public void RestartWeaponForged()
    {
        _initialize = false;
        
        // Before any forge the list is empty, so nothing is reset.
        for (int i = 0; i < _weaponsAttached.Count; i++)
        {
            //resets the current damage of the item with the initial values.
            _currentMinWeaponDamage[i] = _initialMinWeaponDamage[i];
            _currentMaxWeaponDamage[i] = _initialMaxWeaponDamage[i];
            
            _weaponsAttached[i].MinDamageCaused = _currentMinWeaponDamage[i];
            _weaponsAttached[i].MaxDamageCaused = _currentMaxWeaponDamage[i];
        }
        // With the list empty and the flag cleared, the next Initialize rebuilds the arrays and
        // reads the damage afresh.
        _weaponsAttached.Clear();
    }
}
