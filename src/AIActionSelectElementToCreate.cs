using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// Cette action sélectionne un élément en référence à une variable et indique les paramètres pour
/// pour la création de l'élément à travers la capacité "CharacterCreateElements"
/// </summary>

[RequireComponent(typeof(CharacterCreateElements))]
public class AIActionSelectElementToCreate : MoreMountains.Tools.AIAction
{
    [Header("Element")]
    /// <summary>
    /// Élément à créer par l'IA
    /// </summary>
    [SerializeField] protected Transform elementToSpawn;
    /// <summary>
    /// Détermine ou l'élément sera instancié
    /// </summary>
    [SerializeField] protected Transform elementParent;
    /// <summary>
    /// Durée avant créer un élément
    /// </summary>
    [SerializeField] protected float timeCreating;
    /// <summary>
    /// Passed on as the maximum number of elements the ability may create.
    /// </summary>
    [SerializeField] protected int elementQuantity;

    protected Character _character;
    protected CharacterCreateElements _characterCreateElements;

    public override void PerformAction()
    {

    }

    public override void Initialization()
    {
        base.Initialization();

        GetReferences();
    }

    public override void OnEnterState()
    {
        base.OnEnterState();

        // Sets up the ability on entry, so a later action that creates elements uses these values.
        AssignElementToSpawn();
    }

    protected virtual void GetReferences()
    {
        // The Character is taken from this same GameObject, not from its parents. The guard means
        // the lookup runs only once.
        if (_character == null)
        {
            _character = GetComponent<Character>();
            _characterCreateElements = _character.FindAbility<CharacterCreateElements>();
        }
    }

    protected virtual void AssignElementToSpawn()
    {
        // Hands all four settings to the shared ability. Another action that configures the same
        // ability overwrites them.
        _characterCreateElements.SetElementToSpawn(elementToSpawn);
        _characterCreateElements.SetElementParent(elementParent);
        _characterCreateElements.SetMaxCreationElement(elementQuantity);
        _characterCreateElements.SetTimeElementSpawn(timeCreating);
    }
}
