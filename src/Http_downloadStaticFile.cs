/*
 * Generic GET request to the static-file download endpoint that waits for returned data; the type
 * argument sets the result type, and staticFileId selects which file to fetch.
 */
using UnityEngine;

public class Http_downloadStaticFile<T> : HttpOperate<T>
{
    public string staticFileId;  //静态文件id，每个课程包有independentActivityLibraryLink_staticFileId_zh_CN和independentActivityLibraryLink_staticFileId_en_US两个静态文件id

    public override string URL
    {
        get
        {
            return "staticFile/downloadStaticFile";
        }
    }
        
    public override bool isPost
    {
        get 
        {
            return false; 
        }
    }
    
    public override bool needToWaitReturnData 
    { 
        get 
        { 
            return true; 
        } 
    }
}
