/*
 * Turns a cone-of-vision transform to match the character's facing direction. Initialization
 * builds a direction-to-data map from the serialized list once, and every ability update runs the
 * base orientation first, then copies the mapped angle onto the cone's Euler angles.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.TopDownEngine;
using UnityEngine.Playables;
using MoreMountains.InventoryEngine;

public class CharacterLightOrientation : CharacterOrientation2D
{

    [Header("Light")]
    [SerializeField] protected Transform coneOfVision; // Cono de Visión del objeto de Luz

    [Header("Settings")]
    [SerializeField] private List<LightPositionerData> lightPositions;
    private Dictionary<Character.FacingDirections, LightPositionerData> _lightPositionMap;


    protected override void Initialization()
    {
        base.Initialization();

        if (_lightPositionMap == null)
        {
            _lightPositionMap = new Dictionary<Character.FacingDirections, LightPositionerData>();

            foreach (var position in lightPositions)
            {
                // Dictionary.Add throws on a second entry for the same direction, so each
                // direction may appear only once in the list.
                _lightPositionMap.Add(position.direction, position);
            }
        }

    }
    public override void ProcessAbility()
    {
        base.ProcessAbility();
        SetLightOrientation();
    }

    protected virtual void SetLightOrientation()
    {
        if (_lightPositionMap.ContainsKey(CurrentFacingDirection) && coneOfVision != null)
        {
            coneOfVision.eulerAngles = _lightPositionMap[CurrentFacingDirection].angle;

        }


    }


}
