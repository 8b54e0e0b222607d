// Stand-in for the AESDecyptor native decipher: it only turns hex into UTF-8 text; it does no AES and holds no key.
using System;
using System.Text;

namespace SystemEncryptionDecipher
{
    // Only so that the namespace reaches src/ (EncryptTool imports it).
    static class NamespaceMarker
    {
    }
}

public static class AESDecyptor
{
    public static string DecryptHexString2String(string hex)
    {
        return Encoding.UTF8.GetString(Convert.FromHexString(hex));
    }
}
