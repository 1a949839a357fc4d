/*
 * Tab menu: each category button shows the section at its own index. That canvas group becomes
 * visible and clickable, and every other one hidden and not clickable. The menu starts on section
 * 0, and CloseInventory returns to it. Investments show in the inventory only while the selected
 * index equals investmentInventoryIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuCategories : MonoBehaviour
{
    [Header("Dependencies")]
    [SerializeField] private InvestController investController;
    
    [Header("Category Buttons")]
    [SerializeField] private List<Button> categoryButtons;
    
    [Header("Menu Components")]
    [SerializeField] private List<CanvasGroup> menuSection;
    
    [Header("Settings")]
    [SerializeField] private int investmentInventoryIndex;

    void Start()
    {
        for (int i = 0; i < categoryButtons.Count; i++)
        {
            // Copying i gives each listener its own index; a for loop shares one variable, so
            // capturing i would give every button the final count.
            int index = i;
            categoryButtons[i].onClick.AddListener(() => OnCategoryButtonClick(index));
        }

     
        ShowMenuSection(0);
    }

    void OnCategoryButtonClick(int index)
    {
        ShowMenuSection(index);
    }

    void ShowMenuSection(int index)
    {
        
        // Out-of-range indices are ignored and leave the current section showing.
        if (index >= 0 && index < menuSection.Count)
        {

            for (int i = 0; i < menuSection.Count; i++)
            {
                menuSection[i].alpha = (i == index) ? 1 : 0;
                menuSection[i].blocksRaycasts = (i == index);
                ShowInvestmentSection(index == investmentInventoryIndex);
            }
        }
    }

    void ShowInvestmentSection(bool show)
    {
        investController.ShowInvestmentOnInventory(show);
    }


    public void CloseInventory()
    {
        ShowMenuSection(0);
    }

}
