// Stand-in for the Java class com.zenvarel.ixmefen.Utils: toasts and the clipboard are printed.
using System;

namespace JavaStandIns
{
    public class IxmefenUtilsJava : JavaClass
    {
        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "showToast":
                    Console.WriteLine("[toast] " + args[1]);
                    return null;
                case "copyToClipboard":
                    Console.WriteLine("[clipboard] " + args[1]);
                    return null;
                default:
                    return base.Call(method, args);
            }
        }
    }
}
