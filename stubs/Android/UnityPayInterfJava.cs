// Stand-in for the Java class com.zenvarel.miramusic.UnityPayInterf (Meizu, Huawei and Oppo pay): answers not paid through the caller's failure callback.
namespace JavaStandIns
{
    public class UnityPayInterfJava : JavaClass
    {
        public override object Call(string method, object[] args)
        {
            if (method != "payProxy")
            {
                return base.Call(method, args);
            }
            // (activity, objectName, productId, productName, productDescribe, price, orderId)
            AnswerPayment((string)args[1], (string)args[6]);
            return null;
        }
    }
}
