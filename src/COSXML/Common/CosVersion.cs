/*
 * Reports the SDK version taken from the assembly version, and builds a user agent string from it.
 */
using System.Text;

namespace COSXML.Common
{
    public sealed class CosVersion
    {
        public static string SDKVersion = typeof(CosVersion).Assembly.GetName().Version.ToString();
        public CosVersion() { }

        public static string GetUserAgent()
        {
            StringBuilder sb = new StringBuilder();
            // The result is the prefix, a dot, then the assembly version.
            sb.Append("cos-net-sdk").Append('.' + typeof(CosVersion).Assembly.GetName().Version.ToString());
            return sb.ToString();
        }
    }
}
