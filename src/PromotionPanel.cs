/*
 * Shows one promotional coin bundle and runs its purchase. OnOpen logs the visit, shows a cached
 * long image if one is saved and requests the product list, whose first entry fills the labels and
 * becomes the product to buy. BuyProduct has the server build an order that a native Android pay
 * call completes; the success callback queries the order status, and a succeeded order flies a
 * coin to the pick-coin button, writes the new total and closes the panel. The store-listener
 * methods send a store receipt to the server instead, whose reply starts the same animation.
 */
using DG.Tweening;
using ELLARIO.Commander;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;

public class PromotionPanel : Panel, IStoreListener
{
    private IStoreController m_StoreController;
    //获得由Unity Purchasing系统区分的应用程序特有的扩展Stroe控制器
    private IExtensionProvider m_StoreExtensionProvider;

    private AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    private AndroidJavaObject miraPay = new AndroidJavaClass("com.zenvarel.miramusic.alipay.MiraPay");

    public PayLoad payLoad;
    public string m_ProductId;
    /// <summary>
    /// Set when a purchase starts, and cleared on failure, on store success and once the Android
    /// status query is sent; while it is set, BuyProduct ignores taps and OnClickClose won't close.
    /// </summary>
    public bool isPaying = false;

    public RectTransform coinImageRTF;

    [Range(0.1f, 5f)]
    public float moveSpeedForEffect = 2;

    public RectTransform pickCoinButtonRTF;

    /// <summary>
    /// Resting coin position from OnOpen, restored after each coin animation.
    /// </summary>
    private Vector2 originPos;
    private Vector2 originSize;

    private AudioSource audioSource;

    public Text originPrice;
    public Text buyPrice;
    public Text count;

    private Json_product[] products;
    //long图

    public RectTransform contentRTF;
    public RawImage longpic;
    Texture2D tex;
    WWW www;

    public override void OnOpen()
    {
        SendEnterLog();

        // Started by name so OnClose can stop it with the same string.
        StartCoroutine("LoadLongpic");

        audioSource = GetComponent<AudioSource>();
        originSize = coinImageRTF.sizeDelta;
        originPos = coinImageRTF.anchoredPosition;

        GetListAllProducts();

    }

    /// <summary>
    /// 获取所有商品接口
    /// </summary>
    private void GetListAllProducts()
    {
        Http_ListAllProducts http = new Http_ListAllProducts();
        http.userId = app.userManager.me.id;
        // The reply arrives later in OnGetListAllProducts.
        http.SetRecieveHandle(new HttpOperate<Json_ListAllProducts>.onDataRecieved(OnGetListAllProducts));
        ServerInterface.Instance.TransferData<Http_ListAllProducts, Json_ListAllProducts>(http);
    }

    IEnumerator LoadLongpic()
    {
        www = null;

        // Only an image already saved in the persistent data folder is shown; otherwise nothing
        // changes.
        string lodImagePath = Application.persistentDataPath + "/longpic.png";

        if (File.Exists(lodImagePath))
        {
            www = new WWW("file:///" + lodImagePath);

            yield return www;

            tex = www.texture;
            longpic.texture = tex;
            // The image takes the texture's pixel size, e.g. 750×4000, and contentRTF takes its
            // width.
            longpic.rectTransform.sizeDelta = new Vector2(tex.width, tex.height);
            longpic.color = Color.white;

            contentRTF.sizeDelta = new Vector2(tex.width, 0);

        }
    }

    private void OnGetListAllProducts(Json_ListAllProducts data)
    {

       

        if (data != null)
        {
            products = new Json_product[data.products.Length];


           

            for (int i = 0; i < data.products.Length; i++)
            {
                products[i] = data.products[i];
                
            }

            // Entry 0 alone fills the labels and sets m_ProductId, so the list must not be empty.
            originPrice.text =  "原价:  " + data.products[0].rewardAmount + " 元";
            buyPrice.text = "限购礼包价: " + data.products[0].price + " 元";
            count.text = data.products[0].rewardAmount;

            m_ProductId = data.products[0].productId;

        }
    }

    public override void OnClose()
    {
        StopCoroutine("LoadLongpic");
    }

    public void BuyProduct()
    {
        // isPaying is set before the request, so later taps return here until a failure or success
        // path clears it.
        if (!isPaying)
        {
            isPaying = true;
            BuyProductID();
        }
    }

    /// <summary>
    /// 进行充值
    /// </summary>
    private void BuyProductID()
    {
        payLoad.ShowPayHint("发起购买",false);

        Http_buildOrderInfo http = new Http_buildOrderInfo();
        http.userId = app.userManager.me.id;
        http.productId = m_ProductId;
        // BuidOrderInfoForBuy receives the order and starts the Android payment.
        http.SetRecieveHandle(new HttpOperate<Json_buildOrderInfo>.onDataRecieved(BuidOrderInfoForBuy));
        app.server.TransferData<Http_buildOrderInfo, Json_buildOrderInfo>(http);
    }

    public void OnClickClose()
    {
        if (!isPaying)
        {
            app.canvasManager.PopPanel(this.panelTag);
        }
        else
        {
            MessageBox.Instance.Show().Set("购买未结束", "确     定");
        }
    }

    IEnumerator AddCoinProcess(string coinCount)
    {
        // Marks the bundle as bought and calls SetBigBagActive on a MapPanel if one is in the
        // scene.
        app.userManager.me.isStudyPlanProductPurchased = true;

        MapPanel map = GameObject.FindObjectOfType<MapPanel>();

        if (map != null)
        {
            map.SetBigBagActive();
        }


        // After a one-second pause the coin is shown, and a frame passes before positions are
        // read.
        yield return new WaitForSeconds(1);
        coinImageRTF.gameObject.SetActive(true);
        yield return null;

        Vector2 p1 = coinImageRTF.anchoredPosition;

        // Converted into the coin's parent space so p1, p2 and p3 share one coordinate system.
        Vector2 p3 = coinImageRTF.parent.InverseTransformPoint(pickCoinButtonRTF.position);

        // With p2 at the start's x and the target's y, the nested Lerp below is a quadratic
        // Bezier: the coin leaves moving vertically and arrives moving sideways.
        Vector2 p2 = new Vector2(p1.x, p3.y);

        float time = 0;

        // The coin scales toward a square whose side is the button's height.
        Vector2 targetSize = new Vector2(pickCoinButtonRTF.sizeDelta.y, pickCoinButtonRTF.sizeDelta.y);

        // This local hides the field of the same name, so the size restored after the loop is the
        // size at the start of the animation.
        Vector2 originSize = coinImageRTF.sizeDelta;

        audioSource.Play();
        yield return null;

        // time stops at 1, where the curve equals p3, ending the loop; at moveSpeedForEffect 2 and
        // 60 fps it rises about 0.033 per frame, a flight of about half a second.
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

        coinImageRTF.gameObject.SetActive(false);

        coinImageRTF.anchoredPosition = originPos;
        coinImageRTF.sizeDelta = originSize;

        // The server's total replaces the stored count; a non-numeric string makes int.Parse throw
        // and ends the coroutine.
        app.userManager.me.pickCoin = int.Parse(coinCount);

        while (audioSource.isPlaying)
        {
            yield return null;
        }

        // Closes only if isPaying is already false; otherwise the unfinished-purchase message
        // appears.
        OnClickClose();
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

        // Once the store is ready, the purchase starts through the server order route.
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
        // Only PurchasingUnavailable gets extra text; other reasons show the generic message.
        if (error == InitializationFailureReason.PurchasingUnavailable)
        {
            msg += "：手机设置了禁止APP内购";
        }
        payLoad.ShowPayHint(msg, true);
        isPaying = false;
        Debug.Log("初始化失败  OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// 苹果支付失败
    /// </summary>
    /// <param name="product">商品</param>
    /// <param name="purchaseFailureReason">失败原因</param>
    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason purchaseFailureReason)
    {
        isPaying = false;
        Debug.Log(string.Format("支付失败  OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, purchaseFailureReason));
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

    //购买成功
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Returning Complete ends the transaction for Unity IAP, so the receipt is saved in
        // PlayerPrefs first and cleared when the server answers in UpdatePickCoin.
        isPaying = false;

        SendPurchaseSuccessLog(m_ProductId);
        
        PlayerPrefs.SetString("receipt",e.purchasedProduct.receipt);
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
        // A Unity IAP receipt is JSON whose Payload field holds the store's own receipt; only that
        // string goes to the server, and a receipt without it makes the lookup throw.
        http.receiptData = (string)validReceipt["Payload"];
        http.userId = app.userManager.me.id;

        http.SetRecieveHandle(new HttpOperate<Json_FromIAPPurchase>.onDataRecieved(UpdatePickCoin));
        app.server.TransferData<Http_AddTransactionFromIAPPurchase, Json_FromIAPPurchase>(http);
        #endregion
    }

    private void UpdatePickCoin(Json_FromIAPPurchase data)
    {
        // Cleared on every reply, null included, and the success hint appears even then.
        PlayerPrefs.SetString("receipt", string.Empty);
        if (data != null)
        {
            StartCoroutine("AddCoinProcess", data.pickCoin);
        }
        payLoad.ShowPayHint("购买成功", true);
    }

    private void BuidOrderInfoForBuy(Json_buildOrderInfo data)
    {
        // Kept in a field because androidPaySuccessCallback queries with it rather than with its
        // own argument.
        orderId = data.orderId;
        androidPay(data.orderInfo, data.orderId);
    }

    public void androidPay(string orderInfo, string orderNum)
    {
        // Passes the activity, order number, order info and this GameObject's name to the Java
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
        // Cleared once the status query is sent, before its reply arrives.
        isPaying = false;
    }

    private void UpdateCoinOnAndroid(Json_checkOrderStatus data)
    {
        if (data != null)
        {
            // Trimmed and matched exactly: succeeded animates with the server's asset total,
            // created reports unpaid, and any other status shows no hint.
            if (data.order.orderStatus.Trim().Equals("succeeded"))
            {
                StartCoroutine("AddCoinProcess", data.userAssetsInfo.pickCoin);
                payLoad.ShowPayHint("购买成功", true);

            }
            else if (data.order.orderStatus.Trim().Equals("created"))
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
        payLoad.ShowPayHint(param, true);
    }

    public void SendEnterLog()
    {
        Http_log_enterPickCoin198PackagePage http = new Http_log_enterPickCoin198PackagePage();
        http.userId = app.userManager.me.id;
        // No receive handler is set, so the reply is not read.
        app.server.TransferData<Http_log_enterPickCoin198PackagePage, Json_log_enterPickCoin198PackagePage>(http);
    }

    private void SendPurchaseSuccessLog(string productId)
    {
        Http_log_finishOnePurchaseViaPurchagePage http = new Http_log_finishOnePurchaseViaPurchagePage();
        http.userId = app.userManager.me.id;
        // Logs m_ProductId as it is when the store reports success.
        http.target = productId;
        app.server.TransferData<Http_log_finishOnePurchaseViaPurchagePage, Json_log_finishOnePurchaseViaPurchagePage>(http);
    }
}
