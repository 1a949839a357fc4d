/*
 * Sits between InvestUIView on the same GameObject and the investment logic. Display calls pass
 * text straight to the view, and the view's invest and cancel presses are relayed as the
 * InvestmentMade and InvestmentCanceled actions. Awake needs InvestUIView on the same object to
 * subscribe.
 */
using System;
using UnityEngine;

public class InvestUIController : MonoBehaviour
{
    private InvestUIView investmentView;
    
    public Action InvestmentMade;
    public Action InvestmentCanceled;
    
     private void Awake()
    {
        investmentView = GetComponent<InvestUIView>();
        
        investmentView.InvestButtonPressed += OnInvestmentMade;
        investmentView.CancelButtonPressed += OnInvestmentCanceled;
    }

    private void OnInvestmentMade()
    {
        InvestmentMadeMethod();
    }

    private void OnInvestmentCanceled()
    {
        InvestmentCanceledMethod();
    }

    public void ShowDialyPerformance(string text)
    {
        investmentView.ShowDialyPerformance(text);
    }

    public void ShowTotalNetPerformance(string text)
    {
        investmentView.ShowTotalNetPerformance(text);
    }
    
    public void ShowLoanRate(string text)
    {
        investmentView.ShowLoanRate(text);
    }

    public void ShowTotalEarnings(string text)
    {
        investmentView.ShowTotalEarnings(text);
    }
    
    public void ShowDailyDebt(string text)
    {
        investmentView.ShowDailyDebt(text);
    }
    
    public void ShowTotalDebt(string text)
    {
        investmentView.ShowTotalDebt(text);
    }

    /// <summary>
    /// Both buttons are re-enabled each time the panel is shown or hidden, because the view
    /// disables a button once it is pressed.
    /// </summary>
    public void ShowInvestmentPanel(bool isActive)
    {
        investmentView.EnableInvestmentButtons();
        investmentView.ShowInvestmentPanel(isActive);
    }
    
    private void InvestmentMadeMethod()
    {
        
       // With no subscriber the press is dropped silently.
       InvestmentMade?.Invoke(); 
    }

    private void InvestmentCanceledMethod()
    {
        InvestmentCanceled?.Invoke();
    }
}
