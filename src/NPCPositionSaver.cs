/*
 * Saves this object's world position as JSON x, y and z values and moves the object back there on
 * load. Null data leaves it where it is.
 */
using MoreMountains.Tools;
using UnityEngine;

public class NPCPositionSaver : MMPersistentBase
{
    /// <summary>
    /// Virtual, so a subclass can change how the loaded position is applied.
    /// </summary>
    protected virtual void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    public override string OnSave()
    {
        return JsonUtility.ToJson(new PositionData
        {
            x = transform.position.x,
            y = transform.position.y,
            z = transform.position.z,
        });
    }

    public override void OnLoad(string data)
    {
        if (data == null) return;

        var _data = JsonUtility.FromJson<PositionData>(data);
        Vector3 position = new Vector3(_data.x, _data.y, _data.z);
        SetPosition(position);
    }
}
