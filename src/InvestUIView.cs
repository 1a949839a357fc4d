/*
 * Investment panel view: six text boxes for the figures and invest and cancel buttons that raise
 * InvestButtonPressed and CancelButtonPressed. Awake wires the buttons, hides the panel and fills
 * the boxes with placeholders. A pressed button is disabled until EnableInvestmentButtons runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InvestUIView : MonoBehaviour
{
    [Header("Dependencies")] [SerializeField]
    private Transform investmentPanel;
    [Header("TextBoxes")]
    [SerializeField] private Text dialyPerformanceText;
    [SerializeField] private Text totalEarningsText;
    [SerializeField] private Text dailyDebtText;
    [SerializeField] private Text totalDebtText;
    [SerializeField] private Text totalNetPerformanceText;
    [SerializeField] private Text loanRateText;
    [Header("Buttons")]
    [SerializeField] private Button investButton;
    [SerializeField] private Button cancelButton;

    public Action InvestButtonPressed;
    public Action CancelButtonPressed;

    void Awake()
    {
        investButton.onClick.AddListener(MakeInvestement);
        cancelButton.onClick.AddListener(CancelInvestment);
        // The panel starts hidden and the boxes show "$ -" or " - %" until real values are pushed.
        ShowInvestmentPanel(false);
        string dollarsSign = "$ -";
        string percentSign =" - %";
        ShowDialyPerformance(dollarsSign);
        ShowTotalEarnings(dollarsSign);
        ShowDailyDebt(dollarsSign);
        ShowTotalDebt(dollarsSign);
        ShowTotalNetPerformance(dollarsSign);
        ShowLoanRate(percentSign);
    }

    public void ShowDialyPerformance(string text)
    {
        dialyPerformanceText.text = text;
    }

    public void ShowTotalEarnings(string text)
    {
        totalEarningsText.text = text;
    }
    
    public void ShowDailyDebt(string text)
    {
        dailyDebtText.text = text;
    }
    
    public void ShowTotalDebt(string text)
    {
        totalDebtText.text = text;
    }
    
    public void ShowTotalNetPerformance(string text)
    {
        totalNetPerformanceText.text = text;
    }
    
    public void ShowLoanRate(string text)
    {
        loanRateText.text = text;
    }
    
    

    public void ShowInvestmentPanel(bool isActive)
    {
        investmentPanel.gameObject.SetActive(isActive);
    }

    private void MakeInvestement()
    {
        // A disabled Button ignores clicks, so a second press cannot raise the event again before
        // the buttons are re-enabled.
        investButton.enabled = false;
        InvestButtonPressedMethod();
    }

    private void CancelInvestment()
    {
        // Only the cancel button is disabled here; the invest button keeps its state.
        cancelButton.enabled = false;
        CancelButtonPressedMethod();
    }

    public void EnableInvestmentButtons()
    {
        investButton.enabled = true;
        cancelButton.enabled = true;
    }

    private void InvestButtonPressedMethod()
    {

        // With no subscriber nothing happens.
        InvestButtonPressed?.Invoke();

    }

    private void CancelButtonPressedMethod()
    {
        
        CancelButtonPressed?.Invoke();

    }

}
