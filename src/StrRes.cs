/*
 * Supplies user-facing strings. Named constants cover payment results and dialogs, and an
 * integer-keyed table serves localized UI text. The table is built the first time getText is
 * called.
 */
using System.Collections.Generic;
using UnityEngine;

public class StrRes {

    public const string QUE_DING = "确定";
    public const string NOTIFY = "提示";
    public const string Pay_Success = "订单支付成功";
    public const string Pay_Processing = "正在处理中，支付结果未知（有可能已经支付成功），请查询商户订单列表中订单的支付状态";
    public const string Pay_Failure = "订单支付失败";
    public const string Pay_Duplicated = "重复请求";
    public const string Pay_UserCancelled = "用户中途取消";
    public const string Net_Error = "网络连接出错";
    public const string Pay_Unknow = "支付结果未知（有可能已经支付成功），请查询商户订单列表中订单的支付状态";
    public const string Pay_OtherErr= "其它支付错误";
    public const string Pay_try_again = "支付失败，请重试！";
    public const string COPY_JR_ID = "长按复制ID";
    public const string JR_ID_COPYED = "已复制";
    /// <summary>
    /// The {0} placeholder expects string.Format with the amount, for example 12.5 gives
    /// "帐户余额:12.5元".
    /// </summary>
    public const string ACC_BALANCE = "帐户余额:{0}元";
    public const string REFUNDING = "正在提现:{0}元";


    private static Dictionary<int, string> _strRes=null;

    static void set(int k, string v) {
        // Uses Add, so registering the same key twice throws during initialization.
        _strRes.Add(k, v);
    }
    
    static void InitStrRes () {
        // Keys are grouped by tens per screen: 11–13 instrument selection, 31–34 loading, 41–45
        // purchase, 101–103 progress hints.
        _strRes = new Dictionary<int, string>();
        set(1, "点击头像复制ID");
        set(11, "吉  他");
        set(12, "尤克里里");
        set(13, "请选择你的乐器");

        set(21, "演奏世界正在开发中\n请继续学习和练习吧");
       
        set(31, "资源下载中...");
        set(32, "下载完毕，祝你玩的开心!");
        set(33, "资源加载中,不消耗流量哦");
        set(34, "加载完毕，祝你玩的开心!");


        set(41, "购买本专缉需支付{0}个拨片币");
        set(42, "稍     后");
        set(43, "好     的");
        set(44, "拨片币不够啦..");
        set(45, "限时免费");

        set(101, "进度条 {0}/{1}");
        set(102, "小提示");
        set(103, "跳 过");

    }

    public static string getText(int key) {
        if(_strRes==null)
            InitStrRes();
        
        // An unregistered key throws KeyNotFoundException rather than returning a fallback.
        return _strRes[key];
    }
}
