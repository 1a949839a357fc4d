using UnityEngine;

/// <summary>
/// Names one gender; the male and female assets are compared by identity.
/// </summary>
[CreateAssetMenu(fileName = "GenderName", menuName = "ScriptableObjects/Character/GenderName")]
public class GenderNameSO : ScriptableObject
{
}
