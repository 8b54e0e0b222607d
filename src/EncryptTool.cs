/*
 * Scrambles byte arrays in place by XOR with a repeating key, and onKey must run first to set that
 * key from the server value.
 */
using UnityEngine;
using SimpleJSON;
using SystemEncryptionDecipher;

public class EncryptTool
{
    public static string k=null;
    public static void onKey(NullData_K kFromServer)
    {
        k = AESDecyptor.DecryptHexString2String(kFromServer.lodId);
    }

	public static void encrypt(byte[] dataBytes)
    {
        // The key is k followed by the data length, so for 11 bytes and k "ab" the key is "ab11",
        // repeating every 4 bytes.
        byte[] keyB = System.Text.Encoding.Default.GetBytes(k+dataBytes.Length.ToString());
        int i=0;
        for (int j=0; j < dataBytes.Length; j++)
        {
            if (i == keyB.Length)
            {
                i = 0;
            }
            dataBytes[j] = (byte)(dataBytes[j] ^ keyB [i++]);
        }

    }
    
    public static void Decrypt(byte[] bytes)
    {
        // XOR with the same key undoes itself, so decrypting reuses encrypt.
        encrypt(bytes);
    }
}
