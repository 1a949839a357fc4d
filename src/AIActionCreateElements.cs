/*
 * AI action that asks the character's CharacterCreateElements ability to create elements each time
 * its state is entered. The Character and its ability are looked up once during Initialization,
 * and PerformAction does nothing per frame.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// Cette action créée un élément sous les ordres de l'IA
/// </summary>
public class AIActionCreateElements : MoreMountains.Tools.AIAction
{
    protected Character _character;
    protected CharacterCreateElements _createElements;

    public override void Initialization()
    {
        base.Initialization();
        GetReferences();
    }

    public override void OnEnterState()
    {
        base.OnEnterState();
        CreateElements();
    }

    public override void PerformAction()
    {


    }

    protected virtual void GetReferences()
    {
        // Because of the null check, repeated Initialization calls skip the lookups.
        if (_character == null)
        {
            _character = GetComponent<Character>();
            _createElements = _character.FindAbility<CharacterCreateElements>();
        }
    }

    protected virtual void CreateElements()
    {
        _createElements?.CreateElements();
    }
}
