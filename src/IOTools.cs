/*
 * Static helpers for path strings, JSON file lists and disk copying or deletion. ParseFiles reads
 * the "files" array from a JSON document and can filter it by module names. FindNewOrUpdated then
 * compares two such arrays by their "path" and "hash" entries. The copy helpers build
 * forward-slash paths: CopyDirectory normalizes each entry name with RemoveReverseSlash, and
 * CopyFile calls MakeFolderForFile to create the parent folder before overwriting the destination.
 * Every method is static and none keeps state between calls.
 */
using System.Collections.Generic;
using System.IO;
using SimpleJson;
using UnityEngine;

public class IOTools
{
    public static string RemoveReverseSlash(string txt)
    {
        return txt.Replace('\\', '/');
    }
    /// <summary>
    /// Rewrites each element in place, so the caller's array itself is changed and nothing new is
    /// returned.
    /// </summary>
    public static void RemoveReverseSlash(string[] txtArray)
    {
        for(int i = 0;i< txtArray.Length; i++)
        {
            txtArray[i] = RemoveReverseSlash(txtArray[i]);
        }
    }
    
    /// <summary>
    /// With modules null or empty the whole "files" array is returned unchanged. Otherwise a file
    /// is kept if any name in its "modules" array appears in the list, e.g. modules {"ui"} keeps a
    /// file with ["core","ui"] and drops one with ["core"].
    /// </summary>
    public static JsonArray ParseFiles(string txt, List<string> modules = null)
    {
        JsonNode root = JsonNode.Parse(txt);
        JsonArray files = root["files"] as JsonArray;
        if (modules == null || modules.Count == 0)
        {
            return files;
        }
        else
        {
            JsonArray ret = new JsonArray();
            for(int i = 0;i< files.Count; i++)
            {
                JsonObject file = files[i] as JsonObject;
                JsonArray fileModules = file["modules"] as JsonArray;
                bool included = false;
                for (int m = 0; m < fileModules.Count; m++)
                {
                    string fm =(string)fileModules[m];
                    if (modules.Contains(fm))
                    {
                        included = true;
                        break;
                    }
                }
                if (included)
                {
                    ret.Add(file);
                }
            }
            return ret;
        }
    }
    /// <summary>
    /// Returns target entries whose "path" has no match in origin, or whose "hash" differs from the
    /// matching origin entry; entries that exist only in origin are never reported.
    /// </summary>
    public static JsonArray FindNewOrUpdated(JsonArray origin, JsonArray target)
    {
        JsonArray ret = new JsonArray();

        for(int i = 0;i < target.Count; i++)
        {
            JsonObject targetOne = target[i] as JsonObject;
            bool isNew = true;
            for(int j = 0; j < origin.Count; j++)
            {
                JsonObject originOne = origin[j] as JsonObject;
                if (originOne["path"] == targetOne["path"])
                {
                    if (originOne["hash"] != targetOne["hash"])
                    {
                        ret.Add(targetOne);
                    }
                    // Only the first origin entry with the same path is checked; changed or not,
                    // the target entry is then no longer treated as new.
                    isNew = false;
                    break;
                }
            }
            if(isNew == true)
            {
                ret.Add(targetOne);
            }
        }
        return ret;
    }
    /// <summary>
    /// 复制文件夹及文件
    /// </summary>
    /// <param name="sourceFolder">原文件路径</param>
    /// <param name="destinationPath">目标文件路径</param>
    public static void CopyDirectory(string sourceFolder, string destinationPath)
    {
        DirectoryInfo dir = new DirectoryInfo(sourceFolder);
        // Directory.CreateDirectory also creates missing parent folders and does nothing if the
        // folder already exists.
        Directory.CreateDirectory(destinationPath);
        foreach (FileSystemInfo fsi in dir.GetFileSystemInfos())
        {

            string destName = destinationPath + "/" + IOTools.RemoveReverseSlash(fsi.Name);
            if (fsi is FileInfo)//如果是文件，复制文件
            {
                // The true argument overwrites an existing destination file instead of throwing.
                File.Copy(fsi.FullName, destName, true);
            }
            else//如果是文件夹，新建文件夹，递归
            {
                Debug.Log("crreateDir:" + destName);
                Directory.CreateDirectory(destName);
                CopyDirectory(fsi.FullName, destName);
            }
        }
    }

    /// <summary>
    /// 复制文件所需的文件夹
    /// </summary>
    /// <param name="destFile">目标文件路径</param>
    public static void MakeFolderForFile(string destFile)
    {
        // Prefers '/' and only falls back to '\\' when no '/' exists, e.g. "a/b/c.txt" gives
        // folder "a/b"; with neither separator iPos stays -1 and Substring throws
        // ArgumentOutOfRangeException.
        int iPos = destFile.LastIndexOf('/');
        if (iPos < 0)
        {
            iPos = destFile.LastIndexOf('\\');
        }
        string folder = destFile.Substring(0, iPos);
        Directory.CreateDirectory(folder);
    }
    /// <summary>
    /// 复制文件
    /// </summary>
    /// <param name="sourceFile">源文件地址</param>
    /// <param name="destFile">目标文件地址</param>
    public static void CopyFile(string sourceFile, string destFile)
    {
        MakeFolderForFile(destFile);
        File.Copy(sourceFile, destFile, true);
    }
    /// <summary>
    /// 删除文件夹
    /// </summary>
    /// <param name="directoryPath">文件夹路径</param>
    public static void DeleteFolder(string directoryPath)

    {
        // Works depth-first: files are deleted, subfolders are emptied recursively, and only then
        // is the folder itself removed, because the non-recursive Directory.Delete requires an
        // empty folder.
        foreach (string d in Directory.GetFileSystemEntries(directoryPath))
        {

            if (File.Exists(d))
            {
                FileInfo fi = new FileInfo(d);

                // File.Delete fails on read-only files, so the attribute is cleared first; setting
                // Normal also clears every other attribute on the file.
                if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                    fi.Attributes = FileAttributes.Normal;
                File.Delete(d);//直接删除其中的文件                       

            }

            else
            {
                DeleteFolder(d);//递归删除子文件夹  

            }

        }

        Directory.Delete(directoryPath);//删除已空文件夹  

    }
    /// <summary>
    /// 获取文件名
    /// </summary>
    /// <param name="filePath">文件路径</param>
    /// <returns></returns>
    public static string GetFileName(string filePath)
    {
        // Accepts either separator, e.g. "a/b\\c.txt" gives "c.txt"; a path with no separator
        // returns the literal "error path" rather than the input.
        int pos = filePath.LastIndexOfAny(new char[] { '\\', '/' });
        if (pos != -1)
            return filePath.Substring(pos + 1);
        return "error path";
    }
    /// <summary>
    /// 读取文件到字节流
    /// </summary>
    /// <param name="filePath">文件路径</param>
    /// <returns></returns>
    public static byte[] ReadFileByte(string filePath)
    {
        // Stream.Read may return fewer bytes than requested, so the loop keeps reading until the
        // buffer sized to the stream length is full.
        Stream sm = File.OpenRead(filePath);
        byte[] buffer = new byte[sm.Length];
        int offset = 0;
        while (offset < buffer.LongLength)
        {
            offset += sm.Read(buffer, offset, buffer.Length - offset);
        }
        sm.Close();
        return buffer;
    }

}
