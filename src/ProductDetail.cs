using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

/// <summary>
/// One price tier in the shop list, filled from a server product and wired to PurchasingPanel.
/// </summary>
public class ProductDetail : MonoBehaviour {

    public PurchasingPanel purchasingPanel;
    //折扣
    public Text discount;

    //原价
    public Text originPrice;

    //金额
    public Text buyPrice;

    //+NUM
    public Text count;
    
    //金币图片的RTF
    public RectTransform coinImageRTF;

    //产品Id
    public string productId;



    /// <summary>
    /// 初始化设置
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="discount"></param>
    /// <param name="originPrice"></param>
    /// <param name="buyPrice"></param>
    /// <param name="count"></param>
    public void SetProductDetail(string productId, string discount, string originPrice, string buyPrice, string count)
    {
        this.productId = productId;
        // The discount string must parse as a float under the current culture, or this throws. It
        // is shown with one decimal, so "8" becomes "8.0".
        this.discount.text = float.Parse(discount, CultureInfo.InvariantCulture).ToString("f1");
        // The original-price label shows the reward count; the originPrice argument is never used.
        this.originPrice.text = count+" 元";
        this.buyPrice.text = buyPrice+" 元";
        this.count.text = "+" + count;
    }

    /// <summary>
    /// 购买产品
    /// </summary>
    public void BuyProduct()
    {
        // This passes its own coin image so the flying coin starts from this tier's position.
        purchasingPanel.BuyProduct(productId,coinImageRTF);
    }
}
