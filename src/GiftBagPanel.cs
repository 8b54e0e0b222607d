/*
 * Runs a gift-bag purchase panel. On open it wires up its child UI and asks the server for the
 * product package, promotion and address data. UpdateView then shows either a before-purchase view
 * or an after-purchase view, based on the two products' isPurchased flags. A purchase either
 * builds a channel-specific order at once or shows a pay-way chooser; the server-built order is
 * then handed to native Android code, while an App Store path runs through Unity Purchasing with
 * this class as the listener. Native callbacks and ProcessPurchase lead to server verification and
 * RefreshPickCoin, which re-fetches the data so the panel redraws as purchased, while the shared
 * isPaying flag blocks overlapping purchases and closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using DG.Tweening;

/// <summary>
/// Implements IStoreListener so that Unity Purchasing reports initialization, purchase processing
/// and failures back to the same instance that holds m_ProductId and isPaying.
/// </summary>
public class GiftBagPanel : Panel, IStoreListener
{
    private GameObject beforePurchaseGo;     //购买前界面

    private GiftBagProduct courseProduct;             //引导课记谱本
    private GiftBagProduct guitarProduct;             //吉他
    private GiftBagPromotion promotion;            //活动

    private GiftBagToggle courseToggle;     //引导课记谱本
    private GiftBagToggle guitarToggle;     //吉他
    private GiftBagToggle promotionToggle;     //优惠活动

    private GameObject afterPurchasedGo;       //购买后界面
    private GiftBagProduct_Purchased courseProduct_Purchased;    //引导课记谱本购买后
    private GiftBagProduct_Purchased guitarProduct_Purchased;     //吉他
    private GiftBagPromotion_Purchased promotion_Purchased;     //活动
    private GiftBagAddress address_Purchased;                    //地址确认

    private GiftBagToggle_Purchased productPurchasedToggle;
    private GiftBagToggle_Purchased promotionPurchasedToggle;
    private GiftBagToggle_Purchased addressToggle;
    private Text guitarBuyBtnText;    //btn上的文字

    /// <summary>
    /// Obtained in the field initializer, so it is fetched when the panel component is created. It
    /// is passed to each native pay call as the Android context.
    /// </summary>
    private AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
        .GetStatic<AndroidJavaObject>("currentActivity");  //向java传值的活动

    private PayLoad payLoad;                   //加载组件
    private GameObject choicePayWayGo;         //选择支付方式panel
    private RectTransform leftRtf;             //左边的Rtf
    private RectTransform rightRtf;            //右边的Rtf

    private DaoJiShi daoJiShi;                  //活动倒计时组件

    //购买数据
    private string m_ProductId;
    /// <summary>
    /// Set only in BuyProduct and cleared on each failure, cancel, error or verification step.
    /// While it is true, a second BuyProduct call returns at once and QuitGiftBagPanel refuses to
    /// close.
    /// </summary>
    private bool isPaying = false;

    //服务器数据
    private Json_ListAllProducts listData;   //后端返回来的数据
    private Json_package packageData;  //内购包的数据
    private Json_normalPromotion promotionData; //活动数据
    private Json_AddressInfo[] addressesInfo;    //地址信息


    /// <summary>
    /// Read every frame by Update. It is set from the promotion payload's displayCountdownTimer in
    /// UpdateView, and false makes Update hide the promotion tab.
    /// </summary>
    public bool isShowDaoJiShi = false;  //是否显示滚动时间

    /// <summary>
    /// Written when the server builds an order, whether through OnBuyOnOther, BuidOrderInfoForBuy
    /// or OnBuyOnAndroid_WeiXin. Delay later sends it for status checks.
    /// </summary>
    private string orderId;      //订单Id 给安卓校验订单
    /// <summary>
    /// Stored by BuyOnVivo because the pay type is needed only later, in androidPay_other, after
    /// the server order comes back.
    /// </summary>
    private int vivoPayType;


    private IStoreController m_StoreController;      // the Unity Purchasing system
    private IExtensionProvider m_StoreExtensionProvider;         // the store-specific Purchasing subsystem
    /// <summary>
    /// Reset to 0 by androidPaySuccessCallback and raised by VerifyOrderOnAndroid on each "created"
    /// reply, so it limits how many times the order status is polled.
    /// </summary>
    private int verifyOrderCount = 0; //检查订单计数器

    /// <summary>
    /// Set by RefreshPickCoin and never cleared here, so each later InitView also reapplies the
    /// purchased product's avatar frame.
    /// </summary>
    private bool isPurchaseFinish;      //购买完成标志


    /// <summary>
    /// Written as a side effect of IsDateValid whenever all three dates parse.
    /// </summary>
    private DateTime endDate;            //活动结束日期


    #region UI

    /// <summary>
    /// Runs from OnOpen rather than Awake. It looks up every child component by name and resets the
    /// panel to its default before-purchase state: course tab on, guitar tab shown, promotion
    /// hidden.
    /// </summary>
    void InitAwake()
    {
        transform.Find("_CloseButton").GetComponent<Button>().onClick.AddListener(QuitGiftBagPanel);
        transform.Find("_ChoiceWay").GetComponent<Button>().onClick.AddListener(OnClickQuitPaying);

        daoJiShi = TransformHelper.FindChild<DaoJiShi>(transform, "_daoJiShi");
        daoJiShi.canvasGroup.alpha = 0;

        beforePurchaseGo = transform.Find("_BeforePurchase").gameObject;
        courseProduct = TransformHelper.FindChild<GiftBagProduct>(transform, "_CourseContentBP");
        guitarProduct = TransformHelper.FindChild<GiftBagProduct>(transform, "_GuitarContentBP");
        promotion = TransformHelper.FindChild<GiftBagPromotion>(transform, "_PromotionContentBP");
        // The promotion content's own button only switches back to the course tab (see
        // OnPromitionButtonClick).
        TransformHelper.FindChild<Button>(promotion.transform, "Button").onClick.AddListener(OnPromitionButtonClick); 

        courseToggle = TransformHelper.FindChild<GiftBagToggle>(transform, "_CourseToggleBP");
        guitarToggle = TransformHelper.FindChild<GiftBagToggle>(transform, "_GuitarToggleBP");
        promotionToggle = TransformHelper.FindChild<GiftBagToggle>(transform, "_PromotionToggleBP");

        afterPurchasedGo = transform.Find("_AfterPurchase").gameObject;
        courseProduct_Purchased = TransformHelper.FindChild<GiftBagProduct_Purchased>(transform, "_CourseContentAP");
        guitarProduct_Purchased = TransformHelper.FindChild<GiftBagProduct_Purchased>(transform, "_GuitarContentAP");
        promotion_Purchased = TransformHelper.FindChild<GiftBagPromotion_Purchased>(transform, "_PromotionContentAP");
        address_Purchased = TransformHelper.FindChild<GiftBagAddress>(transform, "_AddressContentAP");

        productPurchasedToggle = TransformHelper.FindChild<GiftBagToggle_Purchased>(transform, "_ProductsToggleAP");
        promotionPurchasedToggle = TransformHelper.FindChild<GiftBagToggle_Purchased>(transform, "_PromotionToggleAP");
        addressToggle = TransformHelper.FindChild<GiftBagToggle_Purchased>(transform, "_AddressToggleAP");

        payLoad = TransformHelper.FindChild<PayLoad>(transform, "HintImage");
        choicePayWayGo = TransformHelper.FindChild<Transform>(transform, "_ChoiceWay").gameObject;

        guitarBuyBtnText = TransformHelper.FindChild<Transform>(beforePurchaseGo.transform, "guitarBuyText").GetComponent<Text>();

        leftRtf = TransformHelper.FindChild<RectTransform>(transform, "left");
        rightRtf = TransformHelper.FindChild<RectTransform>(transform, "right");


        Transform trans = TransformHelper.FindChild<Transform>(afterPurchasedGo.transform, "CopyWXID_Btn");
        CopyTxtBtn copyTxtBtn = trans.gameObject.AddComponent<CopyTxtBtn>();
        Text copyText = TransformHelper.FindChild<Transform>(trans, "Label").GetComponent<Text>();
        // Adds a copy-text behaviour at runtime to the after-purchase copy button, giving it the
        // fixed text to copy, its label and the label text to show after copying.
        copyTxtBtn.init("service_account_01", copyText, "已复制");

        beforePurchaseGo.SetActive(true);
        afterPurchasedGo.SetActive(false);

        // Fixes the after-purchase view's draw order and layout in code, overriding whatever the
        // prefab holds.
        afterPurchasedGo.transform.SetSiblingIndex(1);
        afterPurchasedGo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -36);
        afterPurchasedGo.GetComponent<RectTransform>().sizeDelta = new Vector2(1763.8f, 780.9f);

        // Sets the default visibility until server data arrives. If OnGetListAllProducts gets
        // null, the panel stays like this.
        courseProduct.gameObject.SetActive(true);
        guitarProduct.gameObject.SetActive(false);
        promotion.gameObject.SetActive(false);
        courseToggle.gameObject.SetActive(true);
        guitarToggle.gameObject.SetActive(true);
        promotionToggle.gameObject.SetActive(false);
        courseToggle.isOn = true;
    }

    /// <summary>
    /// InitAwake must run before GetListAllProducts, because the response handler uses the fields
    /// it fills in.
    /// </summary>
    public override void OnOpen()
    {
        InitAwake();
        guitarBuyBtnText.text = "购     买";
        GetListAllProducts();  //打开界面时从后台获取数据
    }

    public override void OnClose()
    {
        // Only a server log event is sent on close; no purchase state is reset here.
        Http_LogEvent_ArgUserId.LogEventToServer("exitPickCoinPurchasePage");
    }

    void GetListAllProducts()  //打开界面时从后台获取数据
    {
        Http_ListAllProducts http = new Http_ListAllProducts();
        http.userId = app.userManager.me.id;
        http.instrumentName = GlobalData.CurrInstrument.ToString();
        http.SetRecieveHandle(OnGetListAllProducts);
        ServerInterface.Instance.TransferData<Http_ListAllProducts,Json_ListAllProducts>(http);
    }
    /// <summary>
    /// A null response is ignored, so the panel keeps the defaults from InitAwake. Otherwise the
    /// whole response is kept and its three parts drive InitView.
    /// </summary>
    void OnGetListAllProducts(Json_ListAllProducts data)
    {
        if (data != null)
        {
            listData = data;
            InitView(data.package, data.normalPromotion, data.addresses);   //数据加载完成后，初始化界面
        }
    }
    void InitView(Json_package packageData, Json_normalPromotion promotionData, Json_AddressInfo[] addressesInfo)
    {
        // The response arrives asynchronously. Unity's overloaded == reports a destroyed panel as
        // null, so this stops a late reply from touching destroyed UI.
        if (this == null)
        {
            return;
        }

        this.packageData = packageData;
        this.promotionData = promotionData;
        this.addressesInfo = addressesInfo;

        UpdateView();

        // This is true only after RefreshPickCoin. The refreshed data then marks the bought
        // product, whose avatarFrame string is parsed as an int and applied to the user.
        if (isPurchaseFinish)
        {
            app.userManager.me.SetNewAvatarFrame(int.Parse(GetPurchasedProductData().avatarFrame));
        }
    }
    /// <summary>
    /// Rebuilds the panel from packageData and promotionData. products[0] is treated as the course
    /// item and products[1] as the guitar. bool.Parse and int.Parse on the server strings throw if
    /// the values are not well formed.
    /// </summary>
    void UpdateView()
    {
        bool hasPurchasedAnyProduct = HasPurchasedProduct();  //已经购买了礼包
        bool hasPromotion = this.HasPromotion();           //活动是否可以参与

        beforePurchaseGo.SetActive(!hasPurchasedAnyProduct);
        afterPurchasedGo.SetActive(hasPurchasedAnyProduct);

        //初始化购买前界面
        if (!hasPurchasedAnyProduct)
        {
            courseProduct.Init(GetCourseProductData());
            courseToggle.Init(courseProduct.gameObject);
            courseToggle.SetText(GetCourseProductData().name);

            guitarProduct.Init(GetGuitarProductData());
            guitarToggle.Init(guitarProduct.gameObject);
            guitarToggle.SetText(GetGuitarProductData().name);

            //初始化活动--购买前
            if (hasPromotion)
            {
                // Only the channel-specific payload is used: its before-purchase image, its tab
                // title and its countdown settings.
                var payload = promotionData.GetPromotionPayloadByChannel();
                string url = payload.imageBeforePurchase;
                promotion.Init(url);
                promotionToggle.Init(promotion.gameObject);
                promotionToggle.SetText(payload.tabTitle);

                // displayCountdownTimer must be "true" or "false" and countdownTimerInSeconds must
                // be an integer string. If the flag is false, Update hides this promotion tab
                // again on the next frame.
                isShowDaoJiShi = bool.Parse(payload.displayCountdownTimer);
                daoJiShi.SetStart(int.Parse(payload.countdownTimerInSeconds));

                // Turning the promotion toggle on last makes it the opening tab whenever a
                // promotion is valid.
                promotionToggle.isOn = true;
            }
            else
            {
                promotion.gameObject.SetActive(false);
                promotionToggle.gameObject.SetActive(false);
                courseToggle.isOn = true;
            }
        }

        //初始化购买后界面
        else
        {
            // GetPurchasedProduct checks products[0] first, so if both flags are true, only the
            // course view is shown.
            int purchasedProductIndex = GetPurchasedProduct();
            if (purchasedProductIndex == 0)
            {
                courseProduct_Purchased.Init(packageData.products[0]);
                productPurchasedToggle.Init(courseProduct_Purchased.gameObject);
                guitarProduct_Purchased.gameObject.SetActive(false);
            }
            else if (purchasedProductIndex == 1)
            {
                guitarProduct_Purchased.Init(packageData.products[1]);
                productPurchasedToggle.Init(guitarProduct_Purchased.gameObject);
                courseProduct_Purchased.gameObject.SetActive(false);
            }
            else
            {
                // This branch is reached only if both flags read false here, even though
                // HasPurchasedProduct just returned true.
                Debug.LogError("没有购买礼包!");
            }

            //初始化活动 --购买后
            if (hasPromotion)
            {
                promotion_Purchased.Init(promotionData.GetPromotionPayloadByChannel().imageAfterPurchase);
                promotionPurchasedToggle.Init(promotion_Purchased.gameObject);
                promotionPurchasedToggle.SetText(promotionData.GetPromotionPayloadByChannel().tabTitle);
            }
            else
            {
                promotion_Purchased.gameObject.SetActive(false);
                promotionPurchasedToggle.gameObject.SetActive(false);
            }

            //地址确认初始化
            bool needShowAddress = NeedShowAddress();
            // The address tab appears only when the guitar was bought and no more than 30 days
            // separate its order date from the promotion payload's currentDate (see
            // NeedShowAddress).
            if (needShowAddress)
            {
                // If any address was already submitted, the address view opens frozen and shows
                // the last submitted entry, tied to the purchased product's order id.
                address_Purchased.Init(NeedFrozenAddressView(), GetPurchasedProductOrderId(), GetAddressInfo());
                addressToggle.Init(address_Purchased.gameObject);
            }
            else
            {
                address_Purchased.gameObject.SetActive(false);
                addressToggle.gameObject.SetActive(false);
            }

            //购买了吉他但是不显示地址确认界面修改下按钮排版
            if (!needShowAddress && !hasPromotion)
            {
                // With neither address nor promotion, only the product content remains. Its tab is
                // hidden and the content and right parts are moved to fixed positions to fill the
                // space.
                productPurchasedToggle.gameObject.SetActive(false);
                TransformHelper.FindChild<RectTransform>(afterPurchasedGo.transform, "_ContentPart").anchoredPosition = new Vector2(0, -24);
                TransformHelper.FindChild<RectTransform>(afterPurchasedGo.transform, "_RightPart").anchoredPosition =Vector2.zero;
            }

            //toggle on
            if (needShowAddress && !NeedFrozenAddressView())
            {
                // Tab priority: an address that still needs entering comes first, then the product
                // tab when there is no promotion, otherwise the promotion tab.
                addressToggle.isOn = true;
            }
            else if (!hasPromotion)
            {
                productPurchasedToggle.isOn = true;
            }
            else
            {
                promotionPurchasedToggle.isOn = true;
            }
        }
    }

    #endregion

    #region  buy

    /// <summary>
    /// isPaying is set before any network call, so repeated taps start only one order. For
    /// products[0] the three channel strings below skip the chooser and build a channel order at
    /// once. Any other channel or product opens the pay-way chooser, whose buttons continue the
    /// purchase.
    /// </summary>
    public void BuyProduct(string productId) //点击购买
    {
        if (isPaying) return;

        isPaying = true;

        this.m_ProductId = productId;

        Http_LogEvent.LogEventToServer("initOnePurchaseViaPurchagePage", productId);
        // Comparing with products[0].productId requires packageData, so this must not be called
        // before the product list has loaded.
        if (m_ProductId.Equals(packageData.products[0].productId))
        {
            string channelType = app.channelType;
            if (channelType.Equals("mira_meizu"))  //魅族跳过支付方式选择
            {
                BuyOnMeizu();
            }
            else if (channelType.Equals("mira_huawei"))  //华为
            {
                BuyOnHuaWei();
            }
            else if (channelType.Equals("mira_oppo"))  //Oppo
            {
                BuyOnOppo();
            }
            else
            {
                // From here the purchase waits on a chooser button. Closing the chooser with
                // OnClickQuitPaying clears isPaying.
                choicePayWayGo.SetActive(true);
            }
        }
        else
        {
            choicePayWayGo.SetActive(true);
        }
    }
    /// <summary>
    /// For products[0] on the "mira_vivo" channel the vivo order path is used with pay type 3;
    /// otherwise the generic order path runs. The chooser is hidden in both cases.
    /// </summary>
    public void OnClickZhiFuBao()
    {
        string channelType = app.channelType;
        if (channelType.Equals("mira_vivo") && m_ProductId.Equals(packageData.products[0].productId))  //vivo礼盒支付宝
        {
            BuyOnVivo(3);
        }
        else
        {
            BuyOnZhiFuBao();
        }

        choicePayWayGo.SetActive(false);
    }
    /// <summary>
    /// Same split as OnClickZhiFuBao, but it passes pay type 2 to the vivo path and otherwise uses
    /// the WeiXin order path.
    /// </summary>
    public void OnClickWeiXin()
    {
        string channelType = app.channelType;
        if (channelType.Equals("mira_vivo") && m_ProductId.Equals(packageData.products[0].productId))  //vivo礼盒微信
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
    /// BuyOnHuaWei, BuyOnOppo, BuyOnVivo and BuyOnMeizu differ only in the request type. Each one
    /// sends userId and m_ProductId, and each routes success to OnBuyOnOther and errors to
    /// HttpError, which clears isPaying.
    /// </summary>
    void BuyOnHuaWei()
    {
        Debug.LogError("packll  buy on huawei !!!!");
        Http_buildOrder_huaWei http = new Http_buildOrder_huaWei();
        http.userId = app.userManager.me.id;
        http.productId = m_ProductId;
        http.SetRecieveHandle(OnBuyOnOther);
        http.SetHttpErrorHandle(HttpError);
        app.server.TransferData<Http_buildOrder_huaWei, Json_buildOrder_other>(http);
    }
    void BuyOnOppo()
    {
        Http_buildOrder_oppo http = new Http_buildOrder_oppo();
        http.userId = app.userManager.me.id;
        http.productId = m_ProductId;
        http.SetRecieveHandle(OnBuyOnOther);
        http.SetHttpErrorHandle(HttpError);
        app.server.TransferData<Http_buildOrder_oppo, Json_buildOrder_other>(http);
    }
    void BuyOnVivo(int payType)
    {
        vivoPayType = payType;
        Http_buildOrder_vivo http = new Http_buildOrder_vivo();
        http.userId = app.userManager.me.id;
        http.productId = m_ProductId;
        http.SetRecieveHandle(OnBuyOnOther);
        http.SetHttpErrorHandle(HttpError);
        app.server.TransferData<Http_buildOrder_vivo, Json_buildOrder_other>(http);
    }
    void BuyOnMeizu()
    {
        Debug.LogError("packll  buy on meizu !!!!");
        Http_buildOrder_meizu http = new Http_buildOrder_meizu();
        http.userId = app.userManager.me.id;
        http.productId = m_ProductId;
        http.SetRecieveHandle(OnBuyOnOther);
        http.SetHttpErrorHandle(HttpError);
        app.server.TransferData<Http_buildOrder_meizu, Json_buildOrder_other>(http);
    }

    /// <summary>
    /// A null reply clears isPaying and shows a hint. Otherwise orderId is saved for later status
    /// polling and the order goes to native code.
    /// </summary>
    void OnBuyOnOther(Json_buildOrder_other data)
    {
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

    //安卓其他支付方式 调用其他sdk接口使用这个
    public void androidPay_other(Json_buildOrder_other data, string orderId)
    {
        // Chooses the native call by the platform string the server puts in newOrder, not by
        // app.channelType. The "Meizu" branch sends shortProductId where the other payProxy calls
        // send productId. If the platform string matches none of the four, no native call is made.
        AndroidJavaObject androidJavaObject = new AndroidJavaClass("com.zenvarel.miramusic.UnityPayInterf");
        if (data.newOrder.platform.Equals("Meizu"))    //魅族
        {
            androidJavaObject.CallStatic("payProxy", activity,
               this.name,
               data.newOrder.shortProductId,
               data.newOrder.productName,
               data.newOrder.productDescribe,
               data.newOrder.price,
               orderId);
        }
        else if (data.newOrder.platform.Equals("Huawei"))    //华为
        {
            androidJavaObject.CallStatic("payProxy", activity,
               this.name,
               data.newOrder.productId,
               data.newOrder.productName,
               data.newOrder.productDescribe,
               data.newOrder.price,
               orderId);
        }
        else if (data.newOrder.platform.Equals("Oppo"))    //Oppo
        {
            androidJavaObject.CallStatic("payProxy", activity,
               this.name,
               data.newOrder.productId,
               data.newOrder.productName,
               data.newOrder.productDescribe,
               data.newOrder.price,
               orderId);
        }
        else if (data.newOrder.platform.Equals("Vivo"))  //Vivo
        {
            // The "Vivo" branch uses a different native helper with its own argument order and
            // adds the vivoPayType saved earlier by BuyOnVivo.
            AndroidJavaObject javao = new AndroidJavaClass("com.zenvarel.miramusic.PayHelper");
            javao.CallStatic("vivoPay",
                this.name,
                activity,
                data.newOrder.price,
                data.newOrder.productDescribe,
                data.newOrder.productName,
                orderId,
                vivoPayType);
        }
    }
    /// <summary>
    /// Coroutine that shows a pending hint, counts down about one second of frame time, then
    /// finishes the purchase locally with a coin count of 1000 through RefreshPickCoin.
    /// </summary>
    private IEnumerator TextBuy()
    {
        payLoad.ShowPayHint("正在购买", false);
        float time = 1;
        while (time >= 0)
        {
            yield return null;
            time -= Time.deltaTime;
        }

        payLoad.ShowPayHint("购买完成", true);
        isPaying = false;
        RefreshPickCoin("1000");
    }
    /// <summary>
    /// Closing is refused while isPaying is true, so a purchase in progress keeps the panel and its
    /// callbacks alive.
    /// </summary>
    public void QuitGiftBagPanel()
    {
        if (!isPaying)
        {
            app.canvasManager.PopPanel(panelTag);
        }
        else
        {
            MessageBox.Instance.Show(true).Set("购买未结束", "确     定", MessageBoxPanel.Style.Blue);
        }
    }
    /// <summary>
    /// Bound to the chooser's own button. It hides the chooser and abandons the purchase before any
    /// order exists.
    /// </summary>
    public void OnClickQuitPaying()
    {
        choicePayWayGo.SetActive(false);
        isPaying = false;
    }

    #endregion

    #region  ios


    /// <summary>
    /// For products[0], purchasing is initialized on first use, and OnInitialized then continues to
    /// Ios_BuyByProductId. Once initialized, the purchase starts directly. Any other product goes
    /// through the BuyOnZhiFuBao order path.
    /// </summary>
    void BuyOnIos()
    {
        if (m_ProductId.Equals(packageData.products[0].productId))
        {
            Debug.Log("********************************** 内购商品id = " + packageData.products[0].name);
            if (!IsInitialized())   //1.如果没有初始化初始化它
            {
                InitializePurchasing();
            }
            else   //2.否则就开始购买
            {
                Ios_BuyByProductId();
            }
        }
        else   //购买非引导课用支付宝
        {
            BuyOnZhiFuBao();
        }
    }
    /// <summary>
    /// Succeeds only if the store returned the product and it is available to buy. The result then
    /// arrives through ProcessPurchase or OnPurchaseFailed, so isPaying stays true here. Both
    /// failure branches clear it.
    /// </summary>
    void Ios_BuyByProductId()   //第三步
    {
        if (IsInitialized())
        {
            Debug.Log("Buy ProductID: " + m_ProductId);
            Product product = m_StoreController.products.WithID(m_ProductId);
            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("采购的异步过程，保存产品id ： '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product.definition.id);
                payLoad.ShowPayHint("发起购买", false);
            }
            else
            {
                // ... report the product look-up failure situation  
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
    /// Registers only products[0] as a consumable, mapped to the Apple store id. The result comes
    /// back through OnInitialized or OnInitializeFailed.
    /// </summary>
    void InitializePurchasing()  //第一步
    {
        payLoad.ShowPayHint("正在初始化", false);
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        IDs ids = new IDs();
        ids.Add(packageData.products[0].productId, new[] { AppleAppStore.Name });
        builder.AddProduct(packageData.products[0].productId, ProductType.Consumable, ids);
        UnityPurchasing.Initialize(this, builder);
    }
    /// <summary>
    /// Stores both interfaces, which makes IsInitialized true, then continues the pending purchase
    /// of m_ProductId.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)   //第二步
    {
        Debug.Log("初始化成功  OnInitialized: PASS");
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
        Ios_BuyByProductId();   //开始购买
    }
    /// <summary>
    /// PurchasingUnavailable gets its own wording; any other reason shows only the generic text.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)   //初始化失败
    {
        string msg = "初始化失败";
        if (error == InitializationFailureReason.PurchasingUnavailable)
        {
            msg += "：手机设置了禁止APP内购";
        }

        isPaying = false;
        payLoad.ShowPayHint(msg, true);
        Debug.Log(msg + " ; " + error);
    }
    /// <summary>
    /// Both references are set together in OnInitialized, so either one being null means
    /// initialization has not finished.
    /// </summary>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
    /// <summary>
    /// Each known failure reason is turned into its own text, and any other reason becomes the
    /// unknown-error text. A cancel event is logged and isPaying is cleared either way.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason purchaseFailureReason)   //购买失败
    {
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
    /// <summary>
    /// The receipt is stored in PlayerPrefs before server verification and cleared in
    /// OnVerifyOrderOnIos. Returning Complete tells Unity Purchasing the transaction is finished,
    /// even though verification is still in flight.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)  //最后一步
    {
        PlayerPrefs.SetString("GiftReceipt", e.purchasedProduct.receipt);
        
        // A product purchase is complete. Here we update our business logic.
        payLoad.ShowPayHint("更新拨片币", false);
        VerifyOrderOnIos(e.purchasedProduct.receipt);

        //支付完成
        isPaying = false;
        return PurchaseProcessingResult.Complete;
    }
    /// <summary>
    /// Decodes the Unity Purchasing receipt JSON and sends only its "Payload" entry to the server.
    /// The cast and indexer throw if the receipt is not a JSON object with that key.
    /// </summary>
    void VerifyOrderOnIos(string receipt)
    {
        Dictionary<string, object> dictionary = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
        Http_AddTransactionFromIAPPurchase request = new Http_AddTransactionFromIAPPurchase();
        request.receiptData = (string)dictionary["Payload"];
        request.userId = app.userManager.me.id;
        request.SetRecieveHandle(OnVerifyOrderOnIos);
        app.server.TransferData<Http_AddTransactionFromIAPPurchase, Json_FromIAPPurchase>(request);
    }

    void OnVerifyOrderOnIos(Json_FromIAPPurchase data)
    {
        // The stored receipt is cleared whatever the reply. The coin balance is refreshed only
        // when data is not null, but the success hint is shown in both cases.
        PlayerPrefs.SetString("GiftReceipt", string.Empty);
        if (data != null)
        {
            RefreshPickCoin(data.pickCoin);  //刷新拨片币
            if (!string.IsNullOrEmpty(m_ProductId))
            {
                Http_LogEvent.LogEventToServer("finishOnePurchaseViaPurchagePage", m_ProductId);
            }
        }
        payLoad.ShowPayHint("购买成功", true);
    }

    #endregion

    #region Android

    /// <summary>
    /// Generic order path, used by the chooser and by non-course products on iOS. The reply goes to
    /// BuidOrderInfoForBuy and errors go to HttpError.
    /// </summary>
    void BuyOnZhiFuBao()
    {
        payLoad.ShowPayHint("发起购买", false);
        Http_buildOrderInfo http = new Http_buildOrderInfo();
        http.userId = app.userManager.me.id;
        http.productId = m_ProductId;
        http.SetRecieveHandle(BuidOrderInfoForBuy);
        http.SetHttpErrorHandle(HttpError);
        app.server.TransferData<Http_buildOrderInfo, Json_buildOrderInfo>(http);
    }
    /// <summary>
    /// A null reply ends the attempt. Otherwise the server's orderInfo string and orderId go to the
    /// native pay call, and orderId is kept for polling.
    /// </summary>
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
    //ps安卓支付
    private void androidPay(string orderInfo, string orderNum)
    {
        // Passes the panel's GameObject name along with the activity, order number and order info
        // to the native static pay method.
        AndroidJavaObject androidJavaObject = new AndroidJavaClass("com.zenvarel.miramusic.alipay.MiraPay");
        androidJavaObject.CallStatic("pay", activity, orderNum, orderInfo,this.name);
    }
    void BuyOnAndroid_WeiXin()
    {
        payLoad.ShowPayHint("发起购买", false);
        Http_buildOrderInfo_weiXin http = new Http_buildOrderInfo_weiXin();
        http.userId = app.userManager.me.id;
        http.productId = m_ProductId;
        http.SetRecieveHandle(OnBuyOnAndroid_WeiXin);
        http.SetHttpErrorHandle(HttpError);
        app.server.TransferData<Http_buildOrderInfo_weiXin, Json_buildOrderInfo_weiXin>(http);
    }
    void OnBuyOnAndroid_WeiXin(Json_buildOrderInfo_weiXin data)
    {
        if (data != null)
        {
            orderId = data.orderId;
            // The WeiXin reply carries orderInfo as an object, so it is serialized back to JSON
            // with JsonUtility before being passed to native code.
            string orderinfoJson = JsonUtility.ToJson(data.orderInfo);
            androidPay_WeiXin(orderinfoJson);
        }
        else
        {
            isPaying = false;
            payLoad.ShowPayHint("订单初始化失败", true);
        }
    }
    //安卓微信支付  
    public void androidPay_WeiXin(string orderInfo)
    {
        AndroidJavaObject androidJavaObject = new AndroidJavaClass("com.zenvarel.miramusic.alipay.MiraPay");
        androidJavaObject.CallStatic("wxPay", activity, orderInfo,this.name);
    }

    //安卓支付宝支付成功的回调
    public void androidPaySuccessCallback(string orderNum)
    {
        payLoad.ShowPayHint("更新拨片币", false);
        verifyOrderCount = 0;
        // The order is not trusted from the native callback alone. Polling starts two seconds
        // later with a fresh counter, and Delay asks the server for the order status.
        this.Invoke("Delay", 2);
    }

    /// <summary>
    /// Each call sends one status request for orderId, which VerifyOrderOnAndroid handles. isPaying
    /// is cleared right after sending, so a new purchase is no longer blocked while polling
    /// continues.
    /// </summary>
    private void Delay()  //延迟验证订单
    {
        Http_checkOrderStatus request = new Http_checkOrderStatus();
        request.userId = app.userManager.me.id;
        request.orderId = orderId;
        request.SetRecieveHandle(VerifyOrderOnAndroid); 
        app.server.TransferData<Http_checkOrderStatus, Json_checkOrderStatus>(request);

        isPaying = false;
    }

    //支付宝支付失败的回调
    public void androidPayFailedCallback(string statusCode)
    {
        // Both failure callbacks log a cancel for m_ProductId, clear isPaying and show the text
        // AliPayStatusParser gives for the native status code.
        Http_LogEvent.LogEventToServer("cancelOnePurchaseViaPurchagePage", m_ProductId);
        isPaying = false;
        payLoad.ShowPayHint(AliPayStatusParser.getInfo(statusCode), true);
    }

    //微信支付支付失败的回调
    public void PayFailedCallback(string statusCode)
    {
        Http_LogEvent.LogEventToServer("cancelOnePurchaseViaPurchagePage", m_ProductId);
        isPaying = false;
        payLoad.ShowPayHint(AliPayStatusParser.getInfo(statusCode), true);
    }


    /// <summary>
    /// "succeeded" refreshes the coins and logs completion. "created" polls again two seconds later
    /// until the counter passes 5. For example, starting from 0, replies raise it to 1 through 6,
    /// and the seventh "created" reply shows the unpaid hint. Any other status leaves msg empty.
    /// </summary>
    void VerifyOrderOnAndroid(Json_checkOrderStatus data)
    {
        string msg = string.Empty;
        if (data != null)
        {
            if (data.order.orderStatus.Trim().Equals("succeeded"))  //订单完成
            {
                RefreshPickCoin(data.userAssetsInfo.pickCoin);  //刷新拨片币
                msg = "购买成功";

                Http_LogEvent.LogEventToServer("finishOnePurchaseViaPurchagePage", m_ProductId);
            }
            else if (data.order.orderStatus.Trim().Equals("created"))  //订单未完成
            {
                // verifyOrderCount is tested before it is increased, so retries continue while it
                // is 0 to 5.
                if (verifyOrderCount > 5)  //如果没有收到成功的信号，收到取消的信号则不给拨片币，已经支付只会收到成功信号
                {
                    msg = "未付款";
                }
                else
                {
                    verifyOrderCount++; //计数器加一
                    MobileLogUtils.Log("第" + (verifyOrderCount + 1) + "次请求验证订单");
                    this.Invoke("Delay", 2);
                    return;   //继续验证订单
                }
            }
        }
        else
        {
            // A null status reply still shows a finished hint, but with no coin refresh.
            msg = "购买完成";
        }
        payLoad.ShowPayHint(msg, true);

    }

    #endregion

    /// <summary>
    /// The server's coin count string replaces the local balance through int.Parse. Setting
    /// isPurchaseFinish before the re-fetch makes the next InitView apply the avatar frame and
    /// redraw into the after-purchase view.
    /// </summary>
    void RefreshPickCoin(string coinCount)
    {
        MobileLogUtils.Log(app.userManager.me.pickCoin + "  =  前  拨片币数量 后 = " + coinCount);
        app.userManager.me.pickCoin = int.Parse(coinCount);
        app.userManager.me.isStudyPlanProductPurchased = true;
        isPurchaseFinish = true;
        GetListAllProducts();// 重新获取商品信息

        if (!string.IsNullOrEmpty(m_ProductId))
        {
            SendPurchaseSuccessLog(m_ProductId);
        }
    }
    /// <summary>
    /// Every order-building request routes errors here. The purchase is ended and a generic failure
    /// box is shown, whatever eMsg says.
    /// </summary>
    void HttpError(string eMsg)  //全局错误处理
    {
        isPaying = false;
        MessageBox.Instance.Show(true).Set("支付失败：未知错误", "好     的", MessageBoxPanel.Style.Blue);
    }
    /// <summary>
    /// Sends the purchased product id as the log target. No reply handler is set.
    /// </summary>
    void SendPurchaseSuccessLog(string productId)   //发送支付结果到后台
    {
        Http_log_finishOnePurchaseViaPurchagePage http = new Http_log_finishOnePurchaseViaPurchagePage();
        http.userId = app.userManager.me.id;
        http.target = productId;
        app.server.TransferData<Http_log_finishOnePurchaseViaPurchagePage, Json_log_finishOnePurchaseViaPurchagePage>(http);
    }

    /// <summary>
    /// Parents a clone of the guitar detail view under this panel, with unit scale and a zero
    /// sizeDelta.
    /// </summary>
    public void OnClickDetails()
    {
        GameObject gameObject = GuitarDetailPanel.getClone();
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        rect.SetParent(transform);
        rect.localScale = Vector3.one;
        rect.sizeDelta = Vector2.zero;
    }

    public void OnPromitionButtonClick()
    {
        courseToggle.isOn = true;
    }

    /// <summary>
    /// Runs every frame. With a countdown, the timer is visible only while the promotion content is
    /// active. Without one, any time the promotion tab becomes active it is hidden again and the
    /// course tab is selected.
    /// </summary>
    private void Update()
    {
        if (promotion == null) return;
        
        if (isShowDaoJiShi)
        {
            if (promotion.gameObject.activeInHierarchy)
            {
                daoJiShi.canvasGroup.alpha = 1;
            }
            else
            {
                daoJiShi.canvasGroup.alpha = 0;
            }
        }
        else
        {
            if (promotionToggle.gameObject.activeInHierarchy)
            {
                promotion.gameObject.SetActive(false);
                promotionToggle.gameObject.SetActive(false);
                courseToggle.isOn = true;
            }
        }
    }

    /// <summary>
    /// Parses both strings with Convert.ToDateTime, so it depends on the current culture's formats.
    /// A FormatException returns false, which counts as within the month.
    /// </summary>
    bool IsPurchasedBeyondOneMonth(string purchasedTime, string currentTime)
    {
        DateTime purchasedDateTime, currentDateTime;

        try
        {
            currentDateTime = Convert.ToDateTime(currentTime);
            purchasedDateTime = Convert.ToDateTime(purchasedTime);
        }
        catch (FormatException e)
        {
            Debug.LogError("日期格式错误:" + e.Message);
            return false;
        }

        TimeSpan betweenTime = currentDateTime - purchasedDateTime;

        // TimeSpan.Days counts whole days only. Thirty days plus some hours gives 30 and is not
        // beyond, while 31 days is.
        return betweenTime.Days > 30;
    }

    /// <summary>
    /// Both ends are inclusive: a current time equal to the start or end date counts as valid. Any
    /// unparsable string makes it false.
    /// </summary>
    bool IsDateValid(string currentTime, string startTime, string endTime)
    {
        DateTime currentDateTime, startDateTime;

        try
        {
            currentDateTime = Convert.ToDateTime(currentTime);
            startDateTime = Convert.ToDateTime(startTime);
            // endDate is also stored on the field here, so each call to HasPromotion overwrites
            // it.
            endDate = Convert.ToDateTime(endTime);
        }
        catch (FormatException e)
        {
            Debug.LogError("日期格式错误:" + e.Message);
            return false;
        }

        return currentDateTime.CompareTo(startDateTime) >= 0 && currentDateTime.CompareTo(endDate) <= 0;
    }


    #region GetData

    //当前的产品->课程或吉他
    int GetPurchasedProduct()
    {
        // Returns 0 for the course product, 1 for the guitar, or -1 when neither flag is "true".
        // The order of the checks gives the course priority if both are true.
        if (bool.Parse(packageData.products[0].isPurchased))
        {
            return 0;
        }
        else if (bool.Parse(packageData.products[1].isPurchased))
        {
            return 1;
        }

        return -1;
    }
    /// <summary>
    /// Uses the same course-first order as GetPurchasedProduct. It returns null when nothing is
    /// purchased, which would make the avatarFrame access in InitView throw.
    /// </summary>
    Json_giftBagProduct GetPurchasedProductData()
    {
        if (bool.Parse(packageData.products[0].isPurchased))
        {
            return packageData.products[0];
        }
        else if (bool.Parse(packageData.products[1].isPurchased))
        {
            return packageData.products[1];
        }

        MobileLogUtils.Log(" 没有匹配到已购的商品");
        return null;
    }
    /// <summary>
    /// The _id of the purchased product's order, or an empty string when neither is purchased.
    /// </summary>
    string GetPurchasedProductOrderId() //已经购买的商品的订单id
    {
        if (bool.Parse(packageData.products[0].isPurchased))
        {
            return packageData.products[0].orderInfo._id;
        }
        else if (bool.Parse(packageData.products[1].isPurchased))
        {
            return packageData.products[1].orderInfo._id;
        }

        return string.Empty;
    }
    /// <summary>
    /// Both isPurchased strings are parsed, and this decides which of the two views UpdateView
    /// shows.
    /// </summary>
    bool HasPurchasedProduct()  //已经购买了礼包
    {
        return bool.Parse(packageData.products[0].isPurchased) || bool.Parse(packageData.products[1].isPurchased);
    }
    Json_giftBagProduct GetCourseProductData()  //引导课数据
    {
        return packageData.products[0];
    }
    Json_giftBagProduct GetGuitarProductData()   //吉他数据
    {
        return packageData.products[1];
    }

    /// <summary>
    /// False for missing or empty payload data. Otherwise the channel payload's eligible flag must
    /// parse as true and its currentDate must fall inside the start and end dates. UpdateView calls
    /// this once for each redraw.
    /// </summary>
    bool HasPromotion()   //有活动
    {
        if (promotionData == null || promotionData.payload == null || promotionData.payload.Length == 0)   //如果活动为空躲过渠道的suppportedChannels
        {
            return false;
        }

        var payload = promotionData.GetPromotionPayloadByChannel();
        string currTime = payload.currentDate; //当前时间
        string startTime = payload.startDate; //活动开始时间
        string endTime = payload.endDate; //活动结束时间

        return promotionData != null && bool.Parse(payload.eligible) && IsDateValid(currTime, startTime, endTime);
    }

    Json_AddressInfo GetAddressInfo()  //用户最新提交的地址信息
    {
        if (addressesInfo == null || addressesInfo.Length <= 0)
        {
            return null;
        }

        // The last array element is treated as the newest submission, so this depends on the
        // server's ordering.
        return addressesInfo[addressesInfo.Length - 1];
    }

    /// <summary>
    /// Needs three things together: the guitar was purchased, a channel promotion payload exists to
    /// supply the server's current date, and the guitar order's created date is within the 30-day
    /// rule of IsPurchasedBeyondOneMonth.
    /// </summary>
    bool NeedShowAddress()   //需要显示地址
    {
        bool isPurchasedGuitar = GetPurchasedProduct() == 1;
        if (!isPurchasedGuitar)
        {
            return false;
        }

        if (promotionData == null || promotionData.GetPromotionPayloadByChannel() == null)  //如果活动数据就为null
        {
            return false;
        }

        string currTime = promotionData.GetPromotionPayloadByChannel().currentDate; //当前时间
        string purchasedTime = packageData.products[1].orderInfo.created;//是购买的吉他的时间
        return !IsPurchasedBeyondOneMonth(purchasedTime, currTime);   //是否是过去30天内购买
    }

    /// <summary>
    /// Any submitted address freezes the view. This is also why UpdateView selects the address tab
    /// only when no address has been submitted yet.
    /// </summary>
    bool NeedFrozenAddressView()    //需要固定地址界面
    {
        return addressesInfo != null && addressesInfo.Length > 0;
    }

    #endregion
}
