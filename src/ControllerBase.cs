/*
 * A base for controllers that forces each one to implement Unity's OnEnable and OnDisable hooks as
 * public methods.
 */
using UnityEngine;

public abstract class ControllerBase : MonoBehaviour
{
    public abstract void OnEnable();

    public abstract void OnDisable();
}
