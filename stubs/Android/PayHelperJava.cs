// Stand-in for the Java class com.zenvarel.miramusic.PayHelper (Vivo pay): answers not paid through the caller's failure callback.
namespace JavaStandIns
{
    public class PayHelperJava : JavaClass
    {
        public override object Call(string method, object[] args)
        {
            if (method != "vivoPay")
            {
                return base.Call(method, args);
            }
            // (objectName, activity, price, productDescribe, productName, orderId, payType)
            AnswerPayment((string)args[0], (string)args[5]);
            return null;
        }
    }
}
