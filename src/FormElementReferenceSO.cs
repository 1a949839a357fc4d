/*
 * Asset whose instances identify form elements and their successors in a focus chain.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FormElementRerence", menuName = "ScriptableObjects/UI/FormElement")]
public class FormElementReferenceSO : ScriptableObject
{
    public string inputFieldName;

}
