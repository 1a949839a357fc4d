/*
 * View layer for the puzzle. The entity calls it to show or hide the canvas, set the board images,
 * toggle inventory input and the close button, and update the timer bar and text. The debug fields
 * mirror the last progress values for the inspector.
 */
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class PiecesPuzzleUIController : MonoBehaviour
{
    [Header("Dependencies")]
    [SerializeField] private Image backgroundPuzzleImage;
    [SerializeField] private Image initialConnectionImage;
    [SerializeField] private Image finalConnectionImage;
    [SerializeField] private Transform boardParent;
    [SerializeField] private Transform puzzleCanvas;
    [SerializeField] private Image timeImageProgress;
    [SerializeField] private TextMeshProUGUI timeProgressText;
    [SerializeField] private InventoryInputManager inventoryInputManager;

    [Header("Debug")]
    [MMReadOnly][SerializeField] private float progressValue;
    [MMReadOnly][SerializeField] private string progressValueText;

    public Transform BoardParent { get { return boardParent; } }

    private BaseElementInteractable _closeButton;

    private void Awake()
    {
        // The canvas starts hidden whatever its setting in the scene.
        SetActivePuzzleCanvas(false);
    }

    public void SetActivePuzzleCanvas(bool isActive)
    {
        puzzleCanvas.gameObject.SetActive(isActive);
    }

    public void SetBackgroundImage(Sprite sprite)
    {
        backgroundPuzzleImage.sprite = sprite;
    }

    public void SetInitialConnectionImage(Sprite sprite)
    {
        initialConnectionImage.sprite = sprite;
    }

    public void SetFinalConnectionImage(Sprite sprite)
    {
        finalConnectionImage.sprite = sprite;
    }

    public void SetActiveInventoryInputManager(bool isActive)
    {
        // Disabling the component stops its Update, so inventory keys are ignored between the
        // initialize and winning states.
        inventoryInputManager.enabled = isActive;
    }

    public void SetActiveCloseButton(bool isActive)
    {
        if(_closeButton == null)
        {
            // Looked up once under the canvas and cached; the first BaseElementInteractable found
            // is treated as the close button.
            _closeButton = puzzleCanvas.GetComponentInChildren<BaseElementInteractable>();
        }

        _closeButton.SetActive(isActive);
    }

    public void SetProgressBar(float progressValue)
    {
        Debug.Log($"UIControllerProgress: {progressValue}");
        this.progressValue = progressValue;
        // Image keeps fillAmount within 0 to 1, the range the moving state's progress uses.
        timeImageProgress.fillAmount = progressValue;
    }

    public void SetProgressText(string progressValue)
    {
        Debug.Log("UIControllerProgressText: " + progressValue);
        this.progressValueText = progressValue;
        timeProgressText.text = progressValue;
    }
}
