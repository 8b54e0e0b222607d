/*
 * Maps an enum value to its string form, preferring a CosValueAttribute value over the member's
 * own name.
 */
namespace COSXML.Utils
{
    using System;
    using System.Reflection;

    public static class EnumUtils
    {
        /// <summary>
		/// 得到枚举的Value串
		/// </summary>
		public static string GetValue(System.Enum value)
        {
            if (value == null)
            {
                return null;
            }

            string name = value.ToString();
            FieldInfo info = value.GetType().GetField(name);
            object[] attributes = info.GetCustomAttributes(typeof(CosValueAttribute), false);

            // Only the first matching attribute counts; an untagged member returns its ToString
            // name.
            return (attributes != null && attributes.Length > 0) ? ((CosValueAttribute)attributes[0]).Value : name;
        }
    }
}
