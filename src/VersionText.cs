/*
 * Writes the application version into the TextMeshProUGUI on the same GameObject on Awake.
 * RequireComponent makes sure that component exists.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class VersionText : MonoBehaviour
{
    private TextMeshProUGUI versionTxt;

    private void Awake()
    {
        versionTxt = GetComponent<TextMeshProUGUI>();
        versionTxt.text = Application.version;
    }
}
