/*
 * Shows a sale badge labelled with the discount. The badge appears only when a sale is active and
 * the featured "MainPage" packages include one with the Sale modifier, and it hides once the sale
 * ends. Start calls Activate, and each call adds another click handler.
 */
using System;
using System.Collections;
using UnityEngine;

public class SaleBadge : MonoBehaviour
{
    public tk2dUIItem SaleButton;
    public tk2dTextMesh SaleTimer;

    private UILogic UI { get; set; }

    private void Start()
    {
        if (SaleButton != null && SaleButton.gameObject != null)
        {
            Activate();
        }
    }

    public void Activate()
    {
        UI = (UILogic)FindObjectOfType(typeof(UILogic));
        SaleButton.OnClick += UI.UIShowPurchaseDialog;
        InitSaleButton();
    }
    
    public void InitSaleButton()
    {
        SaleButton.gameObject.SetActive(false);

        var sale = SaleManager.Instance.ActiveSale;
        if (sale != null && SaleTimer != null)
        {
            // "{0:p0}" formats as a percentage with no decimals, so 0.25 shows as 25 percent.
            SaleTimer.text = String.Format("{0:p0}", sale.PercentageDiscount); 
        }

        var list = PlatformConstants.PurchaseManager.GetPackagesForPage("MainPage", (int)PurchasePackageGroup.Featured);

        var saleExsists = SaleManager.Instance.ActiveSale != null && list.Exists(package => package.Modifier == PurchasePackage.PackageModifier.Sale);
        SaleButton.gameObject.SetActive(saleExsists);
        
        // StartCoroutine needs an active object. The loop only ever hides the badge and never
        // shows it again.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(SaleButtonCheckCoroutine());
        }
    }
    
    IEnumerator SaleButtonCheckCoroutine()
    {
        while (true)
        {
            if (SaleManager.Instance.ActiveSale == null)
            {
                SaleButton.gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
