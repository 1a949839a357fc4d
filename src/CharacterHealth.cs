/*
 * A Health that subtracts a flat armor value from each hit before the base damage handling runs,
 * flooring the result at zero.
 */
using System.Collections.Generic;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class CharacterHealth : Health
{
    public float Armor { get; private set; }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Awake()
    {
        base.Awake();
    }
    
    public override void Damage(float damage, GameObject instigator, float flickerDuration, float invincibilityDuration, Vector3 damageDirection, List<TypedDamage> typedDamages = null)
    {
        // With armor 3, a hit of 10 deals 7 and a hit of 2 deals 0; negative armor would increase
        // damage.
        damage -= Armor;
        if (damage <= 0)
        {
            damage = 0;
        }
        
        base.Damage(damage, instigator, flickerDuration, invincibilityDuration, damageDirection, typedDamages);
    }
    
    /// <summary>
    /// Armor changes only here and starts at zero.
    /// </summary>
    public void ChangeArmorValue(float newArmor)
    {
        Armor = newArmor;
    }

}
