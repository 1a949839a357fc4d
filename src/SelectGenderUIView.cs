/*
 * Shows or hides a gender selection panel by setting its CanvasGroup alpha and raycast blocking
 * and by toggling the male and female buttons together. The panel starts hidden on Awake with its
 * Animator off. The Animator is switched on to play the pop-up state only when the panel is shown.
 * Disable hides the panel and Initialize does nothing.
 */
using UnityEngine;

public class SelectGenderUIView : ViewBase {
    [Header("Dependencies")]
    [SerializeField] protected CanvasGroup selectGenderCanvasGroup;
    [SerializeField] protected Animator _animator;
    
    [Header("Buttons")]
    [SerializeField] protected BaseElementInteractable maleButton;
    [SerializeField] protected BaseElementInteractable femaleButton;

    protected virtual void Awake()
    {
        HideSelectGenderView();
        
        if(_animator == null)
        {
            return;
        }
        
        // The Animator stays disabled until ShowSelectGenderView turns it on.
        _animator.enabled = false;
    }
    
    public override void Initialize()
    {
    }

    public override void Disable()
    {
        HideSelectGenderView();
    }
    
    public void ShowSelectGenderView()
    {
        if(_animator != null)
        {
            _animator.enabled = true;
            _animator.Play("PopUpGender");
        }
        
        selectGenderCanvasGroup.alpha = 1;
        
        selectGenderCanvasGroup.blocksRaycasts = true;
        
        // Either button may be unassigned and is then skipped, while the CanvasGroup has no null
        // check.
        if(femaleButton != null)
        {
            femaleButton.SetActive(true);
        }
        
        if(maleButton != null)
        {
            maleButton.SetActive(true);
        }
    }

    public void HideSelectGenderView()
    {
        selectGenderCanvasGroup.alpha = 0;
        selectGenderCanvasGroup.blocksRaycasts = false;
        
        if(femaleButton != null)
        {
            femaleButton.SetActive(false);
        }

        if(maleButton != null)
        {
            maleButton.SetActive(false);
        }
    }
}
