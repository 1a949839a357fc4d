using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
/// <summary>
/// Template del elemento storebox que controla la comunicacion con los botones y 
/// que se mostrara en el inventario de la tienda
/// </summary>
public class InvestmentInventoryDisplayTemplate : InvestmentDisplayTemplate
{
    [SerializeField] protected BaseElementInteractable contributeButton;

    /// <summary>
    /// Referencia para mostrar el progreso de la inversión del item correspondiente
    /// </summary>
    [Header("ProgressBar")]
    [SerializeField] protected Image progressBar;
    [SerializeField] protected TextMeshProUGUI progressInvestmentText;

    protected override void Awake()
    {
        base.Awake();
        // Runs after the base Awake, so this template shows the mortgage and contribute buttons at
        // start.
        SetActiveMortgageButton(true);
        SetActiveContributeButton(true);
    }

    public override void DisplayInvestmentData(InvestData item)
    {
        base.DisplayInvestmentData(item);
        SetProgressBar();
        SetProgressText();
    }


    public override void ActivateMortgage()
    {
        base.ActivateMortgage();
        bool hasMoney = _currentMoney > 0;
        bool belowMaxContribute = _item.IsBelowMaxContribute();
        bool isBought = _item.InvestState == InvestStates.Bought;
        // The contribute button appears only with money above zero, a Bought item, and
        // IsBelowMaxContribute returning true.
        bool isActive = hasMoney && isBought && belowMaxContribute;
        SetActiveContributeButton(isActive);
    }

    public override void DesactivateMortgage()
    {
        base.DesactivateMortgage();
        bool isActive = _item.InvestState == InvestStates.Bought;
        SetActiveMortgageButton(isActive);
        SetActiveContributeButton(isActive);
        // Money is cleared so the next selection must set it again before contributing is offered.
        SetCurrentMoney(0);
    }

    public override void DesactiveInvestmentInteraction()
    {
        base.DesactiveInvestmentInteraction();
        SetActiveContributeButton(false);
        SetCurrentMoney(0);
    }

    protected virtual void SetActiveContributeButton(bool isActive)
    {
        if (contributeButton != null)
        {
            contributeButton.gameObject.SetActive(isActive);
            contributeButton.SetActive(isActive);
        }
    }

    protected virtual void SetProgressBar()
    {
        float dailyContribute = _item.DailyContribute;
        float maxInvestmentContribution = _item.maxDailyContribute;
        // A zero maximum gives an empty bar instead of dividing by zero. For example, 30 of 120
        // fills 0.25.
        float investmentProgress = maxInvestmentContribution != 0 ? dailyContribute / maxInvestmentContribution : 0;
        progressBar.fillAmount = investmentProgress;
    }

    protected virtual void SetProgressText()
    {
        progressInvestmentText.text = $"{_item.DailyContribute}/{_item.maxDailyContribute}";
    }
}
