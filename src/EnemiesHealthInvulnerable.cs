using MoreMountains.TopDownEngine;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// Mirrors the enemy Health invulnerability flags into inspector fields and lets other code switch
/// both flags together.
/// </summary>
public class EnemiesHealthInvulnerable : MonoBehaviour
{
    #region Fields

    [Header("Debug")]
    [MMReadOnly]
    [SerializeField] private bool _isInvulnerable;
    [SerializeField] private bool _isImmuneToDamage;

    /// <summary>
    /// The Enemy reference
    /// </summary>
    protected Health _enemyHealth;
    
    #endregion

    #region Methods

    void Update()
    {
        // Nothing is mirrored until one of the setters has fetched the Health component.
        if (_enemyHealth == null) return;
        
        _isImmuneToDamage = _enemyHealth.ImmuneToDamage;
        _isInvulnerable = _enemyHealth.Invulnerable;
    }

    /// <summary>
    /// Try get the enemy reference.
    /// </summary>
    protected void GetEnemyHealth()
    {
        if (_enemyHealth == null)
        {
            _enemyHealth = GetComponent<Health>();
        }
    }
    
    /// <summary>
    /// Enable the enemy damage and you can hit him.
    /// </summary>
    public void SetEnemyDamageEnable()
    {
        // Health is fetched lazily; both setters assume this object carries a Health component.
        GetEnemyHealth();

        // Both flags are cleared together so that neither alone keeps blocking damage.
        _enemyHealth.Invulnerable = false;
        _enemyHealth.ImmuneToDamage = false;
    }
    
    /// <summary>
    /// Disable the enemy damage and you can't hit him.
    /// </summary>
    public void SetEnemyDamageDisable()
    {
        GetEnemyHealth();
        
        _enemyHealth.Invulnerable = true;
        _enemyHealth.ImmuneToDamage = true;
    }

    #endregion
}
