/*
 * Clears all PlayerPrefs on Awake, also in edit mode, then removes this component.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DeleteSaveData : MonoBehaviour
{
    private void Awake()
    {
        PlayerPrefs.DeleteAll();
        Debug.Log("PrefsDeleted");
        DestroyImmediate(this);
    }
}
