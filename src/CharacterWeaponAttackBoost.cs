/*
 * Ability that adds a flat bonus to the min and max damage of the character's child melee weapon
 * for a limited time. BoostAttack records the weapon's current damage, adds the bonus and starts a
 * private timer. ProcessAbility advances that timer each frame while a boost runs. When this timer
 * raises TimerEnded, counting stops and the recorded damage is written back. The timer is created
 * in Initialization, so that must run before BoostAttack.
 */
using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

public class CharacterWeaponAttackBoost : CharacterAbility, MMEventListener<TimeCounterEvent>
{
    #region Fields

    protected MeleeWeapon _currentWeapon;
    protected TimerCounter _timerCounter;
    /// <summary>
    /// Damage read just before the bonus was added; restoring writes these values back.
    /// </summary>
    protected float _initialAttackMin;
    protected float _initialAttackMax;
    protected float _attackBoost;
    /// <summary>
    /// True from BoostAttack until the timer ends, and gates timer updates in CountingTime.
    /// </summary>
    protected bool _countingTime;

    #endregion

    #region Methods

    protected override void OnEnable()
    {
        base.OnEnable();
        this.MMEventStartListening<TimeCounterEvent>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        // Each ability instance owns its own timer, which lets OnMMEvent tell its events apart
        // from other timers'.
        _timerCounter = new TimerCounter();
    }

    public override void ProcessAbility()
    {
        base.ProcessAbility();
        CountingTime();
    }

    /// <summary>
    /// A second call while a boost runs first restores the damage read before it, so the new boost
    /// replaces the running one and restoring afterwards leaves no bonus.
    /// </summary>
    public virtual void BoostAttack(float attackBoost, float timeBoost)
    {
        if (_countingTime)
        {
            RestartWeaponDamage();
        }
        _attackBoost = attackBoost;
        _countingTime = true;
        _timerCounter.StartCounting(timeBoost);
        WeaponAttackBoosted();
    }

    protected virtual void WeaponAttackBoosted()
    {
        // The weapon is looked up again at each boost, so the one held now gets the bonus: min 5
        // and max 8 with a bonus of 3 become 8 and 11, then go back to 5 and 8 when the boost
        // ends.
        _currentWeapon = GetComponentInChildren<MeleeWeapon>();
        
        if (_currentWeapon != null)
        {
            _initialAttackMin = _currentWeapon.MinDamageCaused;
            _initialAttackMax = _currentWeapon.MaxDamageCaused;
            
            _currentWeapon.MinDamageCaused += _attackBoost;
            _currentWeapon.MaxDamageCaused += _attackBoost;
        }
    }

    protected virtual void CountingTime()
    {
        if (_countingTime == true)
        {
            _timerCounter.UpdateTimer();
        }
    }

    protected virtual void BoostTimeEnded()
    {
        _countingTime = false;
        _timerCounter.StopCounting();
        RestartWeaponDamage();
    }
    
    protected virtual void RestartWeaponDamage()
    {
        // If no melee weapon was found at boost time, nothing was changed, so nothing is written
        // back.
        if (_currentWeapon != null)
        {
            _currentWeapon.MinDamageCaused = _initialAttackMin;
            _currentWeapon.MaxDamageCaused = _initialAttackMax;
        }
    }

    public void OnMMEvent(TimeCounterEvent eventType)
    {
        // Only its own counter's TimerEnded ends the boost.
        if (eventType.EventSender != _timerCounter) return;
        if (eventType.EventType == TimeCounterTypes.TimerEnded)
        {
            BoostTimeEnded();
        }
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        this.MMEventStopListening<TimeCounterEvent>();
    }

    #endregion
}
