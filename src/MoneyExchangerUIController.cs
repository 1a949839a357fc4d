/*
 * Shows or hides the money exchange frame with both balances. The shop buttons are switched on and
 * off together with the frame. Awake hides the frame so the exchange starts closed.
 */
using UnityEngine;
using TMPro;

public class MoneyExchangerUIController : MonoBehaviour
{
    [Header("Dependencies")]
    [SerializeField] private Transform shopFrame;
    [Header("TextBoxes")]
    [SerializeField] private TextMeshProUGUI commonMoneyText;
    [SerializeField] private TextMeshProUGUI orcMoneyText;

    [Header("Buttons")] 
    [SerializeField] private BaseElementInteractable[] shopButtons;
    

    private void Awake()
    {
        SetActiveShopFrame(false);
    }

    public void OpenShop(MoneyExchangeData data)
    {
        // The texts are filled before the frame is shown, so stale values never appear.
        SetCommonMoneyText(data.commonMoneyAmount.ToString());
        SetOrcMoneyText(data.orcMoneyAmount.ToString());
        
        SetActiveShopButtons(true);
        SetActiveShopFrame(true);
    }
    
    public void UpdateMoneyValues(MoneyExchangeData data)
    {
        // Only the texts change; frame and buttons keep their state.
        SetCommonMoneyText(data.commonMoneyAmount.ToString());
        SetOrcMoneyText(data.orcMoneyAmount.ToString());
    }

    public void CloseShop()
    {
        // The buttons are deactivated along with the frame, so no trade events come from a closed
        // shop.
        SetActiveShopButtons(false);
        SetActiveShopFrame(false);
    }

    #region Setters

    private void SetActiveShopFrame(bool isActive)
    {
        shopFrame.gameObject.SetActive(isActive);
    }
    
    private void SetCommonMoneyText(string text)
    {
        commonMoneyText.text = text;
    }
    private void SetOrcMoneyText(string text)
    {
        orcMoneyText.text = text;
    }
    
    private void SetActiveShopButtons(bool active)
    {
        foreach (var toolbarButton in shopButtons)
        {
            // Empty array slots are skipped instead of throwing.
            if (toolbarButton != null)
            {
                toolbarButton.SetActive(active);
            }
        }
    }
    
    #endregion
}
