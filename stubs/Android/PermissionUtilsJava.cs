// Stand-in for the Java class com.zenvarel.milulib.PermissionUtils: every permission request is granted at once, by calling back the named GameObject's method with the app's PermissionUtils.SUCCESS.
using System;
using System.Linq;
using System.Reflection;

namespace JavaStandIns
{
    public class PermissionUtilsJava : JavaClass
    {
        public override object Call(string method, object[] args)
        {
            // The request names the GameObject and then its callback method; the activity and the permission code are not strings.
            string[] names = args.OfType<string>().ToArray();
            if (names.Length < 2)
            {
                return base.Call(method, args);
            }
            SendMessage(names[0], names[1], Granted());
            return null;
        }

        // The answer is the app's own PermissionUtils.SUCCESS, so that the callbacks' comparison holds.
        private static string Granted()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                FieldInfo success = assembly.GetType("PermissionUtils")?.GetField("SUCCESS", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                if (success != null)
                {
                    return Convert.ToString(success.GetValue(null));
                }
            }
            return "0";
        }
    }
}
