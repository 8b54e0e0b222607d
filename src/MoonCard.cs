/*
 * Shows two monthly card products on the store panel and routes their purchases through it. Awake
 * finds the panel two levels up and the two detail views. The panel calls Init with subscription
 * data, and later calls OnBuyCallBack, which reaches the detail view that last started a purchase.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MoonCard : MonoBehaviour {
    [HideInInspector]
    public KryptonGoldPanel kryptonGoldPanel;
    MoonCardProductDatail boJinProduct;
    MoonCardProductDatail zuanShiProduct;
    [HideInInspector]
    public Json_monthlySubscription data;//数据

    private void Awake()
    {
        kryptonGoldPanel = transform.parent.parent.GetComponent<KryptonGoldPanel>();

        boJinProduct = TransformHelper.FindChild<Transform>(transform, "BoJin").GetComponent<MoonCardProductDatail>();
        zuanShiProduct = TransformHelper.FindChild<Transform>(transform, "ZuanShi").GetComponent<MoonCardProductDatail>();
    }
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="data"></param>
    public void Init(Json_monthlySubscription data)
    {
        if (data == null || data.products.Length <= 0 || this == null) { return; }
        this.data = data;
        // If the first product's name matches the current subscription, the second slot shows
        // products[2] with changed button text. Otherwise it shows products[1].
        bool isConsume = data.products[0].name.Equals(kryptonGoldPanel.data.currentSubscription.productName);
        boJinProduct.Init(data.products[0], isConsume);
        if (!isConsume)
        {
            zuanShiProduct.Init(data.products[1], data.products[1].name.Equals(kryptonGoldPanel.data.currentSubscription.productName));
        }
        else
        {
            zuanShiProduct.Init(data.products[2], data.products[2].name.Equals(kryptonGoldPanel.data.currentSubscription.productName));
            zuanShiProduct.SetButtonText();
        }
    }

    /// <summary>
    /// Set by BuyProductId after the panel is asked to buy, and read when the panel reports the
    /// result.
    /// </summary>
    MoonCardProductDatail currentBuyForm;
    public void BuyProductId(string productId, MoonCardProductDatail productDatail)
    {
        kryptonGoldPanel.BuyProduct(productId, E_ViewType.MoonCard);
        currentBuyForm = productDatail;
    }

    /// <summary>
    /// 月卡点击购买返回
    /// </summary>
    /// <param name="coinCount"></param>
    public void OnBuyCallBack(string coinCount)
    {
        currentBuyForm.OnBuyCallBack(coinCount);
    }

}
