/*
 * AI decision that returns true when the character's CharacterCreateElements ability reports its
 * elements destroyed; the ability is resolved once in Initialization.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

/// <summary>
/// Evalua que todos los elementos creados por el npc fueron destruidos y regresa a realizar 
/// la accion 
/// </summary>
public class AIDecisionElementDestroyed : MoreMountains.Tools.AIDecision
{
    protected Character _character;
    protected CharacterCreateElements _characterCreateElements;

    public override bool Decide()
    {
        return ElementsDestroyed();
    }

    public override void Initialization()
    {
        base.Initialization();
        GetReferences();
    }

    protected virtual void GetReferences()
    {
        if (_character == null)
        {
            _character = GetComponent<Character>();
            _characterCreateElements = _character.FindAbility<CharacterCreateElements>();
        }
    }

    protected virtual bool ElementsDestroyed()
    {
        bool elementsDestroyed = false;

        if (_characterCreateElements.ElementsDestroyed())
        {
            elementsDestroyed = true;
            // Resetting right after a true result consumes the report, so the next Decide returns
            // false until the ability reports destruction again.
            _characterCreateElements.RestartElementDestroyed();
        }
        return elementsDestroyed;
    }
}
