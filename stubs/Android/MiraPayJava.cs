// Stand-in for the Java class com.zenvarel.miramusic.alipay.MiraPay (Alipay and WeChat pay): answers not paid through the caller's failure callback.
namespace JavaStandIns
{
    public class MiraPayJava : JavaClass
    {
        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "pay":
                    // (activity, orderNum, orderInfo, objectName)
                    AnswerPayment((string)args[3], (string)args[1]);
                    return null;
                case "wxPay":
                    // (activity, orderInfo, objectName)
                    AnswerPayment((string)args[2], string.Empty);
                    return null;
                default:
                    return base.Call(method, args);
            }
        }
    }
}
