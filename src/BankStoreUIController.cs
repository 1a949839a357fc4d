/*
 * Shows and hides a bank store panel that lists investments. OpenStore makes the frame visible and
 * clickable, activates the store buttons, rebuilds one display per InvestData from a hidden
 * template and hides the HUD. CloseStore reverses the frame, the buttons and the HUD.
 */
using System.Collections.Generic;
using UnityEngine;

public class BankStoreUIController : MonoBehaviour
{
    [Header("Dependencies")]
    [SerializeField] protected Transform investmentParent;
    [SerializeField] protected CanvasGroup bankStoreFrame;
    [SerializeField] protected BaseElementInteractable[] storeButtons;
    [SerializeField] private GameObject hud;

    [Header("Template")]
    [SerializeField] protected InvestmentDisplayTemplate investmentDisplayTemplate;

    protected virtual void Awake()
    {
        // Closing first means the store starts transparent, with its buttons ignoring input and
        // the HUD shown. The template is hidden so that only its clones appear.
        CloseStore();
        investmentDisplayTemplate.gameObject.SetActive(false);
    }

    public virtual void OpenStore(List<InvestData> items)
    {
        SetActiveBankStore(true);
        SetActiveButtons(true);
        ShowInvestmentInfo(items);
        hud.SetActive(false);
    }

    protected virtual void ShowInvestmentInfo(List<InvestData> items)
    {
        // Old displays are removed before new ones are built, so repeated opens don't stack
        // entries.
        foreach (Transform child in investmentParent.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (InvestData investData in items)
        {
            InvestmentDisplayTemplate display = Instantiate(investmentDisplayTemplate, investmentParent);
            display.DisplayInvestmentData(investData);
            // Clones copy the template's inactive state, so each one must be switched on.
            display.gameObject.SetActive(true);
            display.SetActiveButton();
        }
    }

    public virtual void CloseStore()
    {
        SetActiveBankStore(false);
        SetActiveButtons(false);
        hud.SetActive(true);
    }

    protected virtual void SetActiveBankStore(bool isActive)
    {
        if (bankStoreFrame != null)
        {
            // Alpha 0 with raycasts off hides the panel and lets clicks pass through, without
            // deactivating the object.
            bankStoreFrame.alpha = isActive ? 1f : 0f;
            bankStoreFrame.blocksRaycasts = isActive;
        }
    }

    protected virtual void SetActiveButtons(bool isActive)
    {
        foreach (BaseElementInteractable button in storeButtons)
        {
            if (button != null)
            {
                button.SetActive(isActive);
            }
        }
    }
}
