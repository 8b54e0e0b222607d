/*
 * Drives a coin store panel. On open it asks the server for the product list and hands the monthly
 * subscription products to the child MoonCard view. On a purchase request it either builds a
 * server order for the current channel and passes it to native Android payment code, or runs a
 * Unity IAP purchase. The asynchronous steps share isPaying, m_ProductId, orderId and viewType,
 * and BuyProduct must run first to set them. Results come back through server reply handlers or
 * public callbacks, are checked with the server, and the new coin count is routed by viewType.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class KryptonGoldPanel : Panel, IStoreListener
{
    string m_ProductId;
    /// <summary>
    /// Set to true by an accepted BuyProduct call and cleared by the failure, cancel and completion
    /// paths below. While it is set, BuyProduct drops new requests and QuitKryptonGoldPanel refuses
    /// to close.
    /// </summary>
    bool isPaying = false;
    PayLoad payLoad;
    GameObject choicePayWayGo;
    MoonCard moonCard;
    /// <summary>
    /// RectTransform of the PickCoinWidget that Awake instantiates under this panel.
    /// </summary>
    [HideInInspector] public RectTransform pickCoinRTF;
    [HideInInspector] public Json_ListAllProducts data;
    /// <summary>
    /// Holds the payment type picked in OnClickZhiFuBao (3) or OnClickWeiXin (2). It is kept here
    /// because the native vivoPay call that uses it only happens later, in androidPay_other, after
    /// the order reply arrives.
    /// </summary>
    public int vivoPayType; //vivo

    /// <summary>
    /// Records which view started the current purchase, so CallBakeView knows where to deliver the
    /// new coin count.
    /// </summary>
    E_ViewType viewType;
    /// <summary>
    /// Current Android activity, read from UnityPlayer when the field is initialized and passed to
    /// every native payment call.
    /// </summary>
    AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    private void Awake()
    {
        // Children are found by name here so that the hint, payment-choice and MoonCard references
        // exist before OnOpen or any purchase uses them.
        payLoad = TransformHelper.FindChild<PayLoad>(transform, "HintImage");
        choicePayWayGo = TransformHelper.FindChild<Transform>(transform, "ChoiceWay").gameObject;
        moonCard = TransformHelper.FindChild<MoonCard>(transform, "YueKaView");
        GameObject pickCoinGo = Instantiate(MiraResLoader.LoadOneObject_Base("Prefabs/UI/Widget/PickCoinWidget") as GameObject, transform);
        pickCoinGo.name = "PickCoinWidget";
        pickCoinRTF = pickCoinGo.GetComponent<RectTransform>();
    }

    public override void OnOpen()
    {
        // The open click is logged only when the top panel is on the canvas stack. The product
        // list request always goes out, and its reply arrives in OnGetListAllProducts.
        if (app.canvasManager.Contains(MiraPanel.TopPanel))
        {
            UmengSender.Send_Click("首页-拨片币-打开");
        }
        GetListAllProducts();
    }

    /// <summary>
    /// on close
    /// </summary>
    public override void OnClose()
    {
        if (app.canvasManager.Contains(MiraPanel.TopPanel))
        {
            UmengSender.Send_Click("首页-拨片币-关闭");
        }
        Http_LogEvent_ArgUserId.LogEventToServer("exitPickCoinPurchasePage");
    }

    #region 服务器数据部分

    /// <summary>
    /// 发送查询指令
    /// </summary>
    void GetListAllProducts()
    {
        // Requests the products for the current user and the current instrument, whose name is
        // sent as text. The reply is handled by OnGetListAllProducts.
        Http_ListAllProducts httpObj = new Http_ListAllProducts();
        httpObj.userId = app.userManager.me.id;
        httpObj.instrumentName = GlobalData.CurrInstrument.ToString();
        httpObj.SetRecieveHandle(OnGetListAllProducts);
        ServerInterface.Instance.TransferData<Http_ListAllProducts, Json_ListAllProducts>(httpObj);
    }

    /// <summary>
    /// Filled by InitView from the subscription products. InitializePurchasing registers each id as
    /// a consumable.
    /// </summary>
    List<string> productIdList = new List<string>();
    /// <summary>
    /// 查询回调
    /// </summary>
    /// <param name="data"></param>
    void OnGetListAllProducts(Json_ListAllProducts data)
    {
        // A null reply leaves the current view unchanged.
        if (data == null) { return; }
        InitView(data);
    }

    /// <summary>
    /// 打开充值界面
    /// </summary>
    /// <param name="productId">充值商品ID</param>
    public void BuyProduct(string productId, E_ViewType viewType)
    {
        Debug.Log("[U] proId:" + productId);
        this.viewType = viewType;
        // Re-entry guard: a request made while a payment is running is dropped.
        if (isPaying == true) { return; }
        Http_LogEvent.LogEventToServer("initOnePurchaseViaPurchagePage", productId);
        isPaying = true;
        m_ProductId = productId;
        string channelType = app.channelType;
        // The channel string picks the flow. Three channels build a server order straight away.
        // Any other channel shows the payment choice panel, whose buttons continue in
        // OnClickZhiFuBao or OnClickWeiXin.
        if (channelType.Equals("mira_meizu"))   //魅族渠道
        {
            Debug.LogError("packll  buy on meizu ");
            //魅族购买
            BuyOnMeizu();
        }
        else if (channelType.Equals("mira_huawei"))//华为渠道
        {
            Debug.LogError("packll  buy on huawei");
            BuyOnHuaWei();
        }
        else if (channelType.Equals("mira_oppo")){
            BuyOnOppo();
        }
        else    //剩余渠道
        {
           Debug.LogError("packll  buy on other");
            choicePayWayGo.SetActive(true);
        }
    }

    //华为渠道购买
    public void BuyOnHuaWei()
    {
        Debug.LogError("packll  buy on huawei !!!!");
        // The order requests for these channels share the OnBuyOnOther and HttpError handlers.
        // Each reply is therefore handled the same way, and the platform field in the reply
        // decides which native call is made.
        Http_buildOrder_huaWei httpObj = new Http_buildOrder_huaWei();
        httpObj.userId = app.userManager.me.id;
        httpObj.productId = m_ProductId;
        httpObj.SetRecieveHandle(OnBuyOnOther);
        httpObj.SetHttpErrorHandle(HttpError);
        app.server.TransferData<Http_buildOrder_huaWei, Json_buildOrder_other>(httpObj);
    }
    //Oppo渠道购买
    public void BuyOnOppo()
    {
        Http_buildOrder_oppo httpObj = new Http_buildOrder_oppo();
        httpObj.userId = app.userManager.me.id;
        httpObj.productId = m_ProductId;
        httpObj.SetRecieveHandle(OnBuyOnOther);
        httpObj.SetHttpErrorHandle(HttpError);
        app.server.TransferData<Http_buildOrder_oppo, Json_buildOrder_other>(httpObj);
    }
    //Vivo渠道购买
    public void BuyOnVivo(int payType)
    {
        vivoPayType = payType;
        Http_buildOrder_vivo httpObj = new Http_buildOrder_vivo();
        httpObj.userId = app.userManager.me.id;
        httpObj.productId = m_ProductId;
        httpObj.SetRecieveHandle(OnBuyOnOther);
        httpObj.SetHttpErrorHandle(HttpError);
        app.server.TransferData<Http_buildOrder_vivo, Json_buildOrder_other>(httpObj);
    }
    //魅族渠道购买
    public void BuyOnMeizu()
    {
        Debug.LogError("packll  buy on meizu !!!!");
        Http_buildOrder_meizu httpObj = new Http_buildOrder_meizu();
        httpObj.userId = app.userManager.me.id;
        httpObj.productId = m_ProductId;
        httpObj.SetRecieveHandle(OnBuyOnOther);
        httpObj.SetHttpErrorHandle(HttpError);
        app.server.TransferData<Http_buildOrder_meizu, Json_buildOrder_other>(httpObj);
    }
    /// <summary>
    /// Order id from the latest order reply. androidPaySuccessCallback reads this field when it
    /// asks the server for the order status.
    /// </summary>
    string orderId;
    //创建订单回调
    void OnBuyOnOther(Json_buildOrder_other data)
    {
        // A null reply ends the purchase: isPaying is cleared and an order-initialization failure
        // hint is shown.
        if (data != null)
        {
            orderId = data.orderId;
            androidPay_other(data, orderId);
        }
        else
        {
            isPaying = false;
            payLoad.ShowPayHint("订单初始化失败", true);

        }
    }

    public void androidPay_other(Json_buildOrder_other data, string orderId)
    {
        // Picks the native call by comparing data.newOrder.platform with four strings. The first
        // branch sends shortProductId and the next two send productId, all to the same payProxy
        // method. The last uses a different helper's vivoPay, with vivoPayType appended.
        AndroidJavaObject PayInterf = new AndroidJavaClass("com.zenvarel.miramusic.UnityPayInterf");
        if (data.newOrder.platform.Equals("Meizu"))
        {

            // name is this GameObject's name. It is passed to the native side along with the order
            // fields and orderId.
            PayInterf.CallStatic("payProxy", activity, name, data.newOrder.shortProductId, data.newOrder.productName, data.newOrder.productDescribe, data.newOrder.price, orderId);

        }else if(data.newOrder.platform.Equals("Huawei")){
            PayInterf.CallStatic("payProxy", activity, name, data.newOrder.productId, data.newOrder.productName, data.newOrder.productDescribe, data.newOrder.price, orderId);
        }
        else if (data.newOrder.platform.Equals("Oppo"))
        {
            PayInterf.CallStatic("payProxy", activity, name, data.newOrder.productId, data.newOrder.productName, data.newOrder.productDescribe, data.newOrder.price, orderId);
        }
        else if (data.newOrder.platform.Equals("Vivo"))
        {
            AndroidJavaObject PayHelper = new AndroidJavaClass("com.zenvarel.miramusic.PayHelper");
            PayHelper.CallStatic("vivoPay", name, activity, data.newOrder.price, data.newOrder.productDescribe, data.newOrder.productName, orderId,vivoPayType);
        }
    }

    /// <summary>
    /// 支付确认弹出框
    /// </summary>
    public void OnClickZhiFuBao()
    {
        // On the mira_vivo channel this calls BuyOnVivo with type 3. Elsewhere it builds an order
        // through BuyOnAndroid. The choice panel is hidden in both cases.
        string channelType = app.channelType;
        if (channelType.Equals("mira_vivo"))
        {
            BuyOnVivo(3);
        }
        else 
        {
            BuyOnAndroid();
        }
        choicePayWayGo.SetActive(false);
    }

    /// <summary>
    /// 支付弹出框
    /// </summary>
    public void OnClickWeiXin()
    {
        // Same split as OnClickZhiFuBao: type 2 for mira_vivo, and BuyOnAndroid_WeiXin for other
        // channels.
        string channelType = app.channelType;
        if (channelType.Equals("mira_vivo"))
        {
            BuyOnVivo(2);
        }
        else 
        {
            BuyOnAndroid_WeiXin();
        }
        choicePayWayGo.SetActive(false);
    }

    /// <summary>
    /// 退出到充值界面
    /// </summary>
    public void OnClickQuitPaying()
    {
        // Closing the choice panel without paying clears isPaying, so the panel can close and a
        // new purchase can start.
        choicePayWayGo.SetActive(false);
        isPaying = false;
    }

    private void BuyOnIos()
    {
        // IAP is initialized on first use. OnInitialized then calls Ios_BuyByProductId itself, so
        // the purchase goes on without a second call.
        if (!IsInitialized())
        {
            InitializePurchasing();
        }
        else
        {
            Ios_BuyByProductId();
        }
    }
    private void Ios_BuyByProductId()
    {
        // A purchase starts only for a product the store controller knows and marks as available.
        // In every other case a hint is shown and isPaying is cleared.
        if (IsInitialized())
        {
            Debug.Log("Buy ProductID: " + m_ProductId);
            var product = m_StoreController.products.WithID(m_ProductId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("采购的异步过程，保存产品id ： '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product.definition.id);
                payLoad.ShowPayHint("发起购买", false);
            }
            else
            {
                Debug.Log("BuyProductID:失败。不购买产品，或未找到或不可购买。");
                payLoad.ShowPayHint("未找到商品", true);
                isPaying = false;
            }
        }
        else
        {

            Debug.Log("没有初始化");
            payLoad.ShowPayHint("没有初始化", true);
            isPaying = false;
        }
    }

    /// <summary>
    /// 初始化采购
    /// </summary>
    private void InitializePurchasing()
    {
        payLoad.ShowPayHint("正在初始化", false);
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Each collected id is registered as a consumable under the same id for the AppleAppStore
        // key. With an empty productIdList, no product is added.
        for (int i = 0; i < productIdList.Count; i++)
        {
            IDs ids = new IDs();
            ids.Add(productIdList[i], "AppleAppStore");
            builder.AddProduct(productIdList[i], ProductType.Consumable, ids);
        }
        // Initialization is asynchronous. Its outcome arrives in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    #region 苹果
    private IStoreController m_StoreController;
    private IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// 初始化成功
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="extensions"></param>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("初始化成功  OnInitialized: PASS");
        // Both references must be stored before Ios_BuyByProductId runs, because IsInitialized
        // checks both of them.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        Ios_BuyByProductId();

    }
    /// <summary>
    /// 初始化失败
    /// </summary>
    /// <param name="error">错误信息</param>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing has failed to initialize. Check InitializationFailureReason for more information.
        string msg = "初始化失败";
        // Only PurchasingUnavailable adds an extra explanation. Other reasons keep the base
        // message, and the enum value appears in the log.
        if (error == InitializationFailureReason.PurchasingUnavailable)
        {
            // Indicates that billing is not available on device.
            msg += "：手机设置了禁止APP内购";
        }
        isPaying = false;
        payLoad.ShowPayHint(msg, true);
        Debug.Log(msg + " ; " + error);
    }

    /// <summary>
    /// 是否初始化成功
    /// </summary>
    /// <returns></returns>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// 支付失败的回调
    /// </summary>
    /// <param name="product"></param>
    /// <param name="purchaseFailureReason"></param>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason purchaseFailureReason)
    {
        // Each listed reason adds its own suffix to the base message; for example, UserCancelled
        // appends the cancel text. Any unlisted reason falls through to the unknown-error text.
        // Every path logs a cancel event, clears isPaying and shows the message.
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
        Debug.Log("支付失败，失败原因： " + msg);
        Http_LogEvent.LogEventToServer("cancelOnePurchaseViaPurchagePage", m_ProductId);
        isPaying = false;
        payLoad.ShowPayHint(msg, true);
    }

    #endregion

    #region 支付

    /// <summary>
    /// 支付成功的回调
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // The raw receipt is saved to PlayerPrefs before verification starts, and
        // OnVerifyOrderOnIos clears it.
        PlayerPrefs.SetString("receipt", e.purchasedProduct.receipt);
        payLoad.ShowPayHint("更新拨片币", false);
        VerifyOrderOnIos(e.purchasedProduct.receipt);
        isPaying = false;
        // Returning Complete tells Unity IAP the purchase is finished without waiting for the
        // server verification started above. isPaying is likewise cleared before that reply comes
        // back.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// 验证苹果支付信息
    /// </summary>
    /// <param name="receipt">验证数据</param>
    void VerifyOrderOnIos(string receipt)
    {
        // The receipt is parsed as JSON, and only its Payload entry is sent to the server together
        // with the user id.
        var response = UnityEngine.Purchasing.MiniJson.JsonDecode(receipt) as Dictionary<string, object>;
        Http_AddTransactionFromIAPPurchase httpObj = new Http_AddTransactionFromIAPPurchase();
        httpObj.receiptData = (string)(response["Payload"]);
        httpObj.userId = app.userManager.me.id;
        httpObj.SetRecieveHandle(OnVerifyOrderOnIos);
        app.server.TransferData<Http_AddTransactionFromIAPPurchase, Json_FromIAPPurchase>(httpObj);
    }
    void OnVerifyOrderOnIos(Json_FromIAPPurchase data)
    {
        // The saved receipt is cleared whenever a reply arrives. The coin refresh and finish log
        // need a non-null reply, while the success hint is shown in both cases.
        PlayerPrefs.SetString("receipt", string.Empty);
        if (data != null)
        {
            RefreshPickCoin(data.pickCoin);
            if (!String.IsNullOrEmpty(m_ProductId))
            {
                Http_LogEvent.LogEventToServer("finishOnePurchaseViaPurchagePage", m_ProductId);
            }
        }
        payLoad.ShowPayHint("购买成功", true);
    }
    #region 安卓支付宝

    void BuyOnAndroid()
    {
        // Builds an order on the server. The reply goes to BuidOrderInfoForBuy, which hands
        // orderInfo and orderId to androidPay.
        payLoad.ShowPayHint("发起购买", false);
        Http_buildOrderInfo httpObj = new Http_buildOrderInfo();
        httpObj.userId = app.userManager.me.id;
        httpObj.productId = m_ProductId;
        httpObj.SetRecieveHandle(BuidOrderInfoForBuy);
        app.server.TransferData<Http_buildOrderInfo, Json_buildOrderInfo>(httpObj);
    }
    void BuidOrderInfoForBuy(Json_buildOrderInfo data)
    {
        if (data != null)
        {
            orderId = data.orderId;
            androidPay(data.orderInfo, data.orderId);
        }
        else
        {
            isPaying = false;
            payLoad.ShowPayHint("订单初始化失败", true);

        }
    }

    #endregion

    #region 安卓微信支付

    void BuyOnAndroid_WeiXin()
    {
        payLoad.ShowPayHint("发起购买", false);
        Http_buildOrderInfo_weiXin httpObj = new Http_buildOrderInfo_weiXin();
        httpObj.userId = app.userManager.me.id;
        httpObj.productId = m_ProductId;
        httpObj.SetRecieveHandle(OnBuyOnAndroid_WeiXin);
        httpObj.SetHttpErrorHandle(HttpError);
        app.server.TransferData<Http_buildOrderInfo_weiXin, Json_buildOrderInfo_weiXin>(httpObj);

    }

    void OnBuyOnAndroid_WeiXin(Json_buildOrderInfo_weiXin data)
    {
        if (data != null)
        {
            orderId = data.orderId;
            // orderInfo arrives as an object and is serialized back to a JSON string, because
            // androidPay_WeiXin passes a string to the native wxPay call.
            string str = JsonUtility.ToJson(data.orderInfo);
            Debug.Log("----------------------------------------" + str);
            androidPay_WeiXin(str);

        }
        else
        {
            isPaying = false;
            payLoad.ShowPayHint("订单初始化失败", true);

        }
    }

    #endregion

    /// <summary>
    /// 安卓调用微信支付
    /// </summary>
    /// <param name="orderInfo">订单信息</param>
    public void androidPay_WeiXin(string orderInfo)
    {
        AndroidJavaObject MiraPay = new AndroidJavaClass("com.zenvarel.miramusic.alipay.MiraPay");
        // Sends the activity, the order JSON and this GameObject's name to the native wxPay
        // method.
        MiraPay.CallStatic("wxPay", activity, orderInfo, name);
    }

    /// <summary>
    /// 安卓调用支付宝
    /// </summary>
    /// <param name="orderInfo">订单信息</param>
    /// <param name="orderNum">订单单号</param>
    public void androidPay(string orderInfo, string orderNum)
    {
        AndroidJavaObject MiraPay = new AndroidJavaClass("com.zenvarel.miramusic.alipay.MiraPay");
        // Unlike the wxPay call, the native pay method receives the order number before the order
        // info.
        MiraPay.CallStatic("pay", activity, orderNum, orderInfo, name);
    }

    /// <summary>
    /// 安卓调起支付宝成功调用
    /// </summary>
    /// <param name="orderNum">订单单号</param>
    public void androidPaySuccessCallback(string orderNum)
    {
        // Asks the server for the status of the order saved in orderId. The reply goes to
        // VerifyOrderOnAndroid.
        payLoad.ShowPayHint("更新拨片币", false);
        Http_checkOrderStatus httpObj = new Http_checkOrderStatus();
        httpObj.userId = app.userManager.me.id;
        httpObj.orderId = orderId;
        httpObj.SetRecieveHandle(VerifyOrderOnAndroid);
        app.server.TransferData<Http_checkOrderStatus, Json_checkOrderStatus>(httpObj);
        // isPaying is cleared as soon as the query is sent, so the panel can be closed while the
        // status check is still pending.
        isPaying = false;
    }

    /// <summary>
    /// 安卓支付宝调起支付失败调用
    /// </summary>
    /// <param name="statusCode"></param>
    public void androidPayFailedCallback(string statusCode)
    {
        Http_LogEvent.LogEventToServer("cancelOnePurchaseViaPurchagePage", m_ProductId);
        isPaying = false;
        // AliPayStatusParser.getInfo turns the status code into the text shown in the hint.
        payLoad.ShowPayHint(AliPayStatusParser.getInfo(statusCode), true);
    }

    /// <summary>
    /// 验证安卓平台支付
    /// </summary>
    void VerifyOrderOnAndroid(Json_checkOrderStatus data)
    {
        // A trimmed orderStatus of "succeeded" refreshes the coins and logs the finish, and
        // "created" shows an unpaid hint. Any other status leaves msg empty. A null reply shows
        // the purchase-finished text.
        string msg = string.Empty;
        if (data != null)
        {
            if (data.order.orderStatus.Trim().Equals("succeeded"))
            {
                RefreshPickCoin(data.userAssetsInfo.pickCoin);
                msg = "购买成功";
                Http_LogEvent.LogEventToServer("finishOnePurchaseViaPurchagePage", m_ProductId);
            }
            else if (data.order.orderStatus.Trim().Equals("created"))
            {
                msg = "未付款";
            }
        }
        else
        {
            msg = "购买完成";
        }

        payLoad.ShowPayHint(msg, true);
    }
    #endregion

    void RefreshPickCoin(string coinCount)
    {
        // The view is updated first. The success log is sent afterwards, and only when m_ProductId
        // is set.
        CallBakeView(viewType, coinCount);
        if (String.IsNullOrEmpty(m_ProductId))
        {
            return;
        }
        SendPurchaseSuccessLog(m_ProductId);
    }
    #endregion




    #region 界面退出

    /// <summary>
    /// 关闭商店界面，(正在支付时不能关闭)
    /// </summary>
    public void QuitKryptonGoldPanel()
    {
        // Closing is blocked while a purchase is running, and a message box is shown instead.
        if (!isPaying)
        {
            app.canvasManager.PopPanel(panelTag);
        }
        else
        {
            MessageBox.Instance.Show(true).Set("购买未结束", "确     定", MessageBoxPanel.Style.Blue);
        }
    }
    void HttpError(string eMsg)
    {
        // Server errors on order requests end the purchase with a generic failure box; eMsg itself
        // is not shown.
        isPaying = false;
        MessageBox.Instance.Show(true).Set("支付失败：未知错误", "好     的", MessageBoxPanel.Style.Blue);

    }
    #endregion

    #region 支付的日志
    void SendPurchaseSuccessLog(string productId)
    {
        Http_log_finishOnePurchaseViaPurchagePage httpObj = new Http_log_finishOnePurchaseViaPurchagePage();
        httpObj.userId = app.userManager.me.id;
        httpObj.target = productId;
        app.server.TransferData<Http_log_finishOnePurchaseViaPurchagePage, Json_log_finishOnePurchaseViaPurchagePage>(httpObj);
    }
    #endregion

    #region 界面
    void InitView(Json_ListAllProducts data)
    {
        // Unity's == reports a destroyed object as null, so a reply that arrives after the panel
        // is destroyed stops here.
        if (this == null) { return; }
        this.data = data;
        // The list is rebuilt on every reply. Only subscription products with a non-empty
        // productId are collected, and MoonCard.Init runs only when the products array exists.
        productIdList.Clear();
        if (data.monthlySubscription != null && data.monthlySubscription.products != null)
        {
            for (int i = 0; i < data.monthlySubscription.products.Length; i++)
            {
                if (!String.IsNullOrEmpty(data.monthlySubscription.products[i].productId))
                {
                    productIdList.Add(data.monthlySubscription.products[i].productId);
                }
            }
            moonCard.Init(data.monthlySubscription);
        }
    }

    Sprite GetAvatarSprite(string avatarName)
    {
        return null;
    }
    #endregion


    #region 测试
    /// <summary>
    /// 模拟购买
    /// </summary>
    /// <returns></returns>
    IEnumerator TextBuy()
    {

        payLoad.ShowPayHint("正在购买", false);
        float time = 1f;
        while (time >= 0)
        {
            yield return null;
            time -= Time.deltaTime;
        }
        payLoad.ShowPayHint("购买完成", true);
        isPaying = false;
        CallBakeView(viewType, "1000");

    }
    #endregion 

    /// <summary>
    /// 充值回调
    /// </summary>
    /// <param name="viewType"></param>
    void CallBakeView(E_ViewType viewType, string coinCount)
    {
        // NullType stores the parsed count on the user and reloads the product list. MoonCard
        // forwards the raw string to the card view. Other view types do nothing. int.Parse throws
        // on text that is not a number, for example an empty string.
        switch (viewType)
        {
            case E_ViewType.NullType:
                app.userManager.me.pickCoin = int.Parse(coinCount);
                GetListAllProducts();
                break;
            case E_ViewType.MoonCard:
                moonCard.OnBuyCallBack(coinCount);
                break;
        }
    }

    /// <summary>
    /// 设置，当前的月卡到期时间那种
    /// </summary>
    /// <param name="name"></param>
    /// <param name="expired"></param>
    public void SetCurrentSubscriptionOnBuyCallBack(string name, DateTime expired)
    {
        // Replaces currentSubscription, whose productName MoonCard.Init compares product names
        // against. expired is stored as the text from DateTime.ToString.
        data.currentSubscription = new Json_currentSubscription();
        data.currentSubscription.productName = name;
        data.currentSubscription.expired = expired.ToString();
    }
}
