public static class ParseHelper
{
    /// <summary>
    /// Server flags arrive as strings: "true" (any case) and "1" are true, anything else, null
    /// included, is false.
    /// </summary>
    public static bool ToBool(string value)
    {
        return value != null && (value.Trim() == "1" || value.Trim().ToLower() == "true");
    }

    /// <summary>
    /// A price string without surrounding blanks and without trailing decimal zeros, e.g.
    /// " 198.00" gives "198" and "19.90" gives "19.9".
    /// </summary>
    public static string RemoveTrim(string value)
    {
        value = value.Trim();
        if (value.Contains("."))
        {
            value = value.TrimEnd('0').TrimEnd('.');
        }
        return value;
    }

    /// <summary>
    /// value cut to at most maxLength characters; null stays null.
    /// </summary>
    public static string ToLimitedString(string value, int maxLength)
    {
        if (value == null || value.Length <= maxLength)
        {
            return value;
        }
        return value.Substring(0, maxLength);
    }
}
