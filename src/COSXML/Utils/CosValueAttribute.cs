/*
 * Attribute holding a string that EnumUtils.GetValue returns instead of the tagged enum member's
 * name.
 */
namespace COSXML.Utils
{
    /// <summary>
	/// 使用cos的值创建的attribute，尊敬做取一样的名字
	/// </summary>
	public sealed class CosValueAttribute:System.Attribute
    {
        public CosValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
