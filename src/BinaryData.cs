/*
 * Holds a named binary attachment. ServerInterface adds it to a POST form as a file part, or wraps
 * downloaded audio bytes with only contents set.
 */
using UnityEngine;
using MiraClient;

public class BinaryData
{
    public string fieldName;
    public byte[] contents;
    public string fileName;
    public string mimeType;

    public BinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
    {
        this.fieldName = fieldName;
        this.contents = contents;
        this.fileName = fileName;
        this.mimeType = mimeType;
    }

    public BinaryData(byte[] contents)
    {
        this.contents = contents;
    }

}
