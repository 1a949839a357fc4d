/*
 * Shows load progress, given from 0 to 1, on a slider and as a whole percentage text.
 */
using System.Globalization;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingMMController : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI progressText;
    [SerializeField] private Slider progressSlider;

    public void SetProgress(float progress)
    {
        // Example: 0.456 maps to 45.6 and rounds to 46, shown as 46%.
        float percent = MMMaths.RoundToDecimal(MMMaths.Remap(progress, 0, 1, 0, 100), 0);
        progressText.text = percent.ToString(CultureInfo.InvariantCulture)+"%";
        progressSlider.value = progress;
    }
}
