/*
 * Declares the Initialize and Disable pair that each view subclass must implement.
 */
using UnityEngine;

public abstract class ViewBase : MonoBehaviour
{
    public abstract void Initialize();
    public abstract void Disable();
}
