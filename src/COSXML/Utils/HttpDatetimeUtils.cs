/*
 * Declares an empty sealed class with no members.
 */
namespace COSXML.Utils
{
	public sealed class HttpDateTimeUtils
	{
	}
}
