// Stand-in for the Android side's Java classes (there is no Java VM): the base of the per-class stand-ins, the lookup by Java class name, settings from environment variables, and UnitySendMessage.
using System;
using UnityEngine;

namespace JavaStandIns
{
    public class JavaClass
    {
        // Test-only: when true the payment plugins answer paid instead of cancelled.
        public static bool TestPaymentSucceeds;

        public string Name { get; private set; }

        public static JavaClass For(string className)
        {
            JavaClass java;
            switch (className)
            {
                case "com.unity3d.player.UnityPlayer": java = new UnityPlayerJava(); break;
                case "com.zenvarel.milulib.Utils": java = new MiluUtilsJava(); break;
                case "com.zenvarel.ixmefen.Utils": java = new IxmefenUtilsJava(); break;
                case "com.zenvarel.milulib.PermissionUtils": java = new PermissionUtilsJava(); break;
                case "com.zenvarel.milulib.ThirdUniteLogin": java = new ThirdUniteLoginJava(); break;
                case "com.zenvarel.miramusic.alipay.MiraPay": java = new MiraPayJava(); break;
                case "com.zenvarel.miramusic.UnityPayInterf": java = new UnityPayInterfJava(); break;
                case "com.zenvarel.miramusic.PayHelper": java = new PayHelperJava(); break;
                default: java = new JavaClass(); break;
            }
            java.Name = className;
            return java;
        }

        public virtual object Call(string method, object[] args)
        {
            Console.WriteLine("[android] " + Name + "." + method + "(" + string.Join(", ", args) + ")");
            return null;
        }

        public virtual object Get(string field)
        {
            Console.WriteLine("[android] " + Name + "." + field);
            return null;
        }

        protected static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        // Android's UnitySendMessage: calls the method on the active GameObject of that name.
        protected static void SendMessage(string objectName, string method, string arg)
        {
            GameObject target = GameObject.Find(objectName);
            if (target == null)
            {
                Console.WriteLine("[android] no GameObject " + objectName + " for " + method);
                return;
            }
            target.SendMessage(method, arg);
        }

        // The pay plugins answer through the caller's callbacks: cancelled (Alipay code 6001) unless a test said paid.
        protected static void AnswerPayment(string objectName, string orderId)
        {
            if (TestPaymentSucceeds)
            {
                SendMessage(objectName, "androidPaySuccessCallback", orderId);
            }
            else
            {
                SendMessage(objectName, "androidPayFailedCallback", "6001");
            }
        }
    }
}
