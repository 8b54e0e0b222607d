// Stand-in for the Java class com.zenvarel.milulib.PermissionUtils: every permission request is granted at once, by calling back the named GameObject's method with "success".
using System.Linq;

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
            SendMessage(names[0], names[1], "success");
            return null;
        }
    }
}
