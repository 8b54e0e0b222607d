/*
 * Lists several coin bundles and buys the one a ProductDetail entry picks. OnOpen logs the visit
 * and requests the product list, which fills the detail entries by index. BuyProduct records the
 * chosen id and the coin's start point; the server then builds an order that a native Android pay
 * call completes. The success callback queries the order status, and a succeeded order flies a
 * coin to coinButtonGo, writes the new total and closes the panel. The store-listener methods send
 * a store receipt to the server instead, whose reply starts the same animation.
 */
using DG.Tweening;
using ELLARIO.Commander;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System;

public class PurchasingPanel : Panel, IStoreListener
{
    //不同档位的产品详情
    public ProductDetail[] productDetails;

    //支付提示
    public PayLoad payLoad;

    //苹果初始化
    private IStoreController m_StoreController;
    //获得由Unity Purchasing系统区分的应用程序特有的扩展Stroe控制器
    private IExtensionProvider m_StoreExtensionProvider;

    //android支付接口
    private AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    private AndroidJavaObject miraPay = new AndroidJavaClass("com.zenvarel.miramusic.alipay.MiraPay");

    public string m_ProductId;
    /// <summary>
    /// Set when a purchase starts, and cleared on failure, on store success and once the Android
    /// status query is sent; while it is set, QuitPurchasingPanel refuses to close.
    /// </summary>
    public bool isPaying = false;

    public RectTransform coinImageRTF;

    [Range(0.1f, 5f)]
    public float moveSpeedForEffect = 2;

    public GameObject coinButtonGo;

    private AudioSource audioSource;

    /// <summary>
    /// products[0] also decides the study-plan flag in AddCoinProcess.
    /// </summary>
    private Json_product[] products;


    public override void OnOpen()
    {
        SendEnterLog();
        
        audioSource = GetComponent<AudioSource>();

        GetListAllProducts();
    }

    /// <summary>
    /// 获取所有商品接口
    /// </summary>
    private void GetListAllProducts()
    {
        Http_ListAllProducts http = new Http_ListAllProducts();
        http.userId = app.userManager.me.id;
        http.SetRecieveHandle(new HttpOperate<Json_ListAllProducts>.onDataRecieved(OnGetListAllProducts));
        ServerInterface.Instance.TransferData<Http_ListAllProducts, Json_ListAllProducts>(http);

    }

    private void OnGetListAllProducts(Json_ListAllProducts data)
    {

        
        
        Debug.Log("***********************商品信息");

        if (data != null)
        {
            products = new Json_product[data.products.Length];
            for (int i = 0; i < data.products.Length; i++)
            {
                products[i] = data.products[i];
            }


            // Loops over the slots, not the products, so the list needs at least as many entries
            // as productDetails; extra products are kept but not shown.
            for (int i = 0; i < productDetails.Length; i++)
            {
                productDetails[i].SetProductDetail(data.products[i].productId, data.products[i].discount, data.products[i].originalPrice, data.products[i].price, data.products[i].rewardAmount);
            }

        }
    }

    public override void OnClose()
    {
       
    }

    /// <summary>
    /// 购买道具
    /// </summary>
    /// <param name="productId">产品类型</param>
    /// <param name="coinOriginRTF">拨片币所在位置RTF</param>
    public void BuyProduct(string productId, RectTransform coinOriginRTF)
    {
        // The id is stored and the coin image moved even when a purchase is already running.
        m_ProductId = productId;

        if (!isPaying)
        {
            isPaying = true;
            BuyProductID();
        }
        // The tapped entry's icon position is converted into the coin image's parent space and its
        // size copied, so the animation starts from that entry.
        coinImageRTF.anchoredPosition = coinImageRTF.parent.InverseTransformPoint(coinOriginRTF.position);
        coinImageRTF.sizeDelta = coinOriginRTF.sizeDelta;
    }

    /// <summary>
    /// 进行充值
    /// </summary>
    private void BuyProductID()
    {

        // Progress hints pass false; final outcomes pass true.
        payLoad.ShowPayHint("发起购买", false);

        Http_buildOrderInfo http = new Http_buildOrderInfo();
        http.userId = app.userManager.me.id;
        http.productId = m_ProductId;
        // BuidOrderInfoForBuy receives the order and starts the Android payment.
        http.SetRecieveHandle(new HttpOperate<Json_buildOrderInfo>.onDataRecieved(BuidOrderInfoForBuy));
        app.server.TransferData<Http_buildOrderInfo, Json_buildOrderInfo>(http);
    }

    /// <summary>
    /// 退出购买面板
    /// </summary>
    public void QuitPurchasingPanel()
    {
        if (!isPaying)
        {
            app.canvasManager.PopPanel(this.panelTag);
        }
        else
        {
            // Shown instead of closing while isPaying is set.
            MessageBox.Instance.Show().Set("购买未结束", "确     定");
        }
    }

    IEnumerator AddCoinProcess(string coinCount)
    {
        // The flag and map update apply only when the first listed product is bought and the flag
        // is still false; buying products[1] leaves both alone.
        if (!app.userManager.me.isStudyPlanProductPurchased && products[0].productId.Equals(m_ProductId))
        {
            app.userManager.me.isStudyPlanProductPurchased = true;

            MapPanel map = GameObject.FindObjectOfType<MapPanel>();

            if (map != null)
            {
                map.SetBigBagActive();
            }
        }
        // A one-second pause, then the coin is shown and a frame passes before positions are read.
        yield return new WaitForSeconds(1);

        coinImageRTF.gameObject.SetActive(true);

        yield return null;

        RectTransform targetRTF = coinButtonGo.GetComponent<RectTransform>();
        Vector2 p1 = coinImageRTF.anchoredPosition;

        Vector2 p3 = coinImageRTF.parent.InverseTransformPoint(targetRTF.position);

        // With p2 at the start's x and the target's y, the nested Lerp is a quadratic Bezier: the
        // coin leaves moving vertically and arrives moving sideways.
        Vector2 p2 = new Vector2(p1.x, p3.y);

        float time = 0;

        // Scales toward a square with the button's height as its side.
        Vector2 targetSize = new Vector2(targetRTF.sizeDelta.y, targetRTF.sizeDelta.y);

        Vector2 originSize = coinImageRTF.sizeDelta;

        audioSource.Play();
        yield return null;

        // time stops at 1, where the curve equals p3, ending the loop; at moveSpeedForEffect 1 and
        // 30 fps it rises about 0.033 per frame, so the flight takes about a second.
        while (Vector2.Distance(coinImageRTF.anchoredPosition, p3) > 0.01f)
        {
            Vector2 pos = Vector2.Lerp(Vector2.Lerp(p1, p2, time), Vector2.Lerp(p2, p3, time), time);
            coinImageRTF.anchoredPosition = pos;
            coinImageRTF.sizeDelta = Vector2.Lerp(originSize, targetSize, time);
            time += Time.deltaTime * moveSpeedForEffect;
            if (time > 1)
            {
                time = 1;
            }
            yield return null;
        }

        // The coin is hidden at the target; BuyProduct repositions and resizes it before the next
        // run.
        coinImageRTF.gameObject.SetActive(false);
        // Replaces the stored count with the server's total; a non-numeric string makes int.Parse
        // throw and stops the coroutine.
        app.userManager.me.pickCoin = int.Parse(coinCount);
        while (audioSource.isPlaying)
        {
            yield return null;
        }

        // Reached after the sound ends; closes only if isPaying is false.
        QuitPurchasingPanel();
    }


    //初始化场景
    private void InitializePurchasing()
    {
        //创建一个产品目录 产品类型:消耗平台:苹果
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Needs products from OnGetListAllProducts; each id becomes a consumable with the same
        // Apple store id.
        for (int i = 0; i < products.Length; i++)
        {
            IDs ids = new IDs();
            ids.Add(products[i].productId, "AppleAppStore");
            builder.AddProduct(products[i].productId, ProductType.Consumable, ids);
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class's instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    //判断是否初始化
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    #region [IStoreListener] 重写购买接口是、事件监听调用的函数

    /// <summary>
    /// 初始化成功
    /// </summary>
    /// <param name="controller">控制器</param>
    /// <param name="extensions">获得有Unitiy区分的Store的扩展控制器</param>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("初始化成功  OnInitialized: PASS");
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // The purchase starts as soon as the store is ready.
        isPaying = true;
        BuyProductID();
    }

    /// <summary>
    /// 初始化失败
    /// </summary>
    /// <param name="error"></param>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        string msg = "初始化失败";
        if (error == InitializationFailureReason.PurchasingUnavailable)
        {
            msg += "：手机设置了禁止APP内购";
        }
        // Cleared so the user can close or retry.
        isPaying = false;
        payLoad.ShowPayHint(msg, true);
        Debug.Log("初始化失败  OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// 苹果支付失败
    /// </summary>
    /// <param name="product">商品</param>
    /// <param name="purchaseFailureReason">失败原因</param>
    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason purchaseFailureReason)
    {
        // Cleared before the message, so any failure reason frees the panel.
        isPaying = false;
        Debug.Log(String.Format("支付失败  OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, purchaseFailureReason));
        string msg = "支付失败：";
        if (purchaseFailureReason == PurchaseFailureReason.UserCancelled)
        {
            msg += "用户取消交易";
        }
        else if (purchaseFailureReason == PurchaseFailureReason.ExistingPurchasePending)
        {
            msg += "上一笔交易还未完成";
        }
        else if (purchaseFailureReason == PurchaseFailureReason.PaymentDeclined)
        {
            msg += "拒绝付款";
        }
        else if (purchaseFailureReason == PurchaseFailureReason.ProductUnavailable)
        {
            msg += "商品不可用";
        }
        else if (purchaseFailureReason == PurchaseFailureReason.PurchasingUnavailable)
        {
            msg += "支付不可用";
        }
        else if (purchaseFailureReason == PurchaseFailureReason.SignatureInvalid)
        {
            msg += "签名不可用";
        }
        else if (purchaseFailureReason == PurchaseFailureReason.DuplicateTransaction)
        {
            msg += "重复的交易";
        }
        else
        {
            msg += "未知错误";
        }
        payLoad.ShowPayHint(msg, true);
    }

    //苹果购买成功
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        //非第三方的道具发放埋日后判断充值成功与否,购买成功发送log
        isPaying = false;

        SendPurchaseSuccessLog(m_ProductId);

        // Saved before returning Complete, which ends the transaction for Unity IAP;
        // UpdatePickCoin clears it when the server answers.
        PlayerPrefs.SetString("receipt", e.purchasedProduct.receipt);
        Debug.Log("*****************************************************************苹果返回的凭证");
        payLoad.ShowPayHint("正在购买", false);
        AddPickCoin(e.purchasedProduct.receipt);

        return PurchaseProcessingResult.Complete;
    }



    #endregion

    /// <summary>
    /// 添加拨片币
    /// </summary>
    /// <param name="receipt"></param>
    private void AddPickCoin(string receipt)
    {
        payLoad.ShowPayHint("更新拨片币", false);

        //Debug解析ios返回的凭证
        Dictionary<string, object> validReceipt = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
    
        #region http向服务器校验
        Http_AddTransactionFromIAPPurchase http = new Http_AddTransactionFromIAPPurchase();
        // Only the Payload field of the Unity IAP receipt JSON is sent for checking; a receipt
        // without it makes the lookup throw.
        http.receiptData = (string)validReceipt["Payload"];
        http.userId = app.userManager.me.id;

        http.SetRecieveHandle(new HttpOperate<Json_FromIAPPurchase>.onDataRecieved(UpdatePickCoin));
        app.server.TransferData<Http_AddTransactionFromIAPPurchase, Json_FromIAPPurchase>(http);
        #endregion
    }

    private void UpdatePickCoin(Json_FromIAPPurchase data)
    {
        // Cleared on any reply, null included; the success hint is shown even then.
        PlayerPrefs.SetString("receipt", string.Empty);
        if (data != null)
        {
            // The coroutine is started by name with the coin total as its single argument.
            StartCoroutine("AddCoinProcess", data.pickCoin);
        }

        payLoad.ShowPayHint("购买成功", true);
    }

    private void BuidOrderInfoForBuy(Json_buildOrderInfo data)
    {
        // androidPaySuccessCallback later queries with this stored id, not with its own argument.
        orderId = data.orderId;
        androidPay(data.orderInfo, data.orderId);
    }

    public void androidPay(string orderInfo, string orderNum)
    {
        // Hands the activity, order number, order info and this GameObject's name to the Java
        // class's static pay method.
        miraPay.CallStatic("pay", new object[] { activity, orderNum, orderInfo, name });
    }

    string orderId;
    public void androidPaySuccessCallback(string orderNum)
    {
        payLoad.ShowPayHint("更新拨片币", false);
        Http_checkOrderStatus http = new Http_checkOrderStatus();
        http.userId = app.userManager.me.id;
        http.orderId = orderId;

        http.SetRecieveHandle(new HttpOperate<Json_checkOrderStatus>.onDataRecieved(UpdateCoinOnAndroid));
        app.server.TransferData<Http_checkOrderStatus, Json_checkOrderStatus>(http);
        // Cleared right after sending, before the status reply arrives.
        isPaying = false;
    }

    private void UpdateCoinOnAndroid(Json_checkOrderStatus data)
    {
        if (data != null)
        {
            // Trimmed and matched exactly: succeeded animates with the server's asset total,
            // created reports unpaid, and other statuses show nothing.
            if (data.order.orderStatus.Trim().Equals("succeeded"))
            {
                StartCoroutine("AddCoinProcess", data.userAssetsInfo.pickCoin);
                payLoad.ShowPayHint("购买成功", true);

            }
            else if(data.order.orderStatus.Trim().Equals("created"))
            {
                payLoad.ShowPayHint("未付款", true);
            }
        }
        else
        {
            // A null reply still shows the completed hint.
            payLoad.ShowPayHint("购买完成", true);
        }
    }

    public void androidPayFailedCallback(string param)
    {
        isPaying = false;
        // The native side's text is shown as given.
        payLoad.ShowPayHint(param, true);
    }

    private void SendEnterLog()
    {
        Http_log_enterPickCoinPurchasePage http = new Http_log_enterPickCoinPurchasePage();
        http.userId = app.userManager.me.id;
        // No receive handler is set, so the reply is ignored.
        app.server.TransferData<Http_log_enterPickCoinPurchasePage, Json_log_enterPickCoinPurchasePage>(http);
    }

    private void SendPurchaseSuccessLog(string productId)
    {
        Http_log_finishOnePurchaseViaPurchagePage http = new Http_log_finishOnePurchaseViaPurchagePage();
        http.userId = app.userManager.me.id;
        // Logs whichever id m_ProductId holds when the store reports success.
        http.target = productId;
        app.server.TransferData<Http_log_finishOnePurchaseViaPurchagePage, Json_log_finishOnePurchaseViaPurchagePage>(http);
    }
}
