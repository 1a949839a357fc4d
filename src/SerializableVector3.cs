/*
 * Holds a Vector3 as three public float fields; SetVector3 copies the components in and GetVector3
 * builds a new Vector3 from them.
 */
using UnityEngine;

[System.Serializable]
public class SerializableVector3 
{
    public float x;
    public float y;
    public float z;

    public void SetVector3(Vector3 vector3)
    {
        x = vector3.x;
        y = vector3.y;
        z = vector3.z;
    }
    public Vector3 GetVector3()
    {
        return new Vector3(x,y,z);
    }
}
