/*
 * Uploads a local file to an object storage bucket and returns the URL the object should have.
 * Each call builds a new client config, credential provider, server and transfer manager, then
 * starts one upload task. The caller's callbacks receive progress, success and failure.
 */
using System;
using COSXML;
using COSXML.Auth;
using COSXML.Transfer;

public class UploadSignUtils
{
    /// <summary>
    /// Reassigned on every call, so it holds only the most recent upload's manager.
    /// </summary>
    private static TransferManager transferManager;
    private const string appid = "YOUR_APPID";
    private const string _bucket = "example-bucket";
    private const string secret_id = "YOUR_SECRET_ID";
    private const string secret_key = "YOUR_SECRET_KEY";
    private const string region = "ap-shanghai";

    public static string UploadFile(string srcPath,long length,string fileEnd,COSXML.Callback.OnProgressCallback onProgressCallback , COSXML.Callback.OnSuccessCallback<COSXML.Model.CosResult> successCallback, COSXML.Callback.OnFailedCallback onfaileCall)
    {
        MobileLogUtils.Log("start upload!!!"+srcPath);
        CosXmlConfig config = new CosXmlConfig.Builder()
            .SetConnectionTimeoutMs(60000)  //设置连接超时时间，单位毫秒
            .SetReadWriteTimeoutMs(40000)   //设置读写超时时间，单位毫秒
            .IsHttps(true)  //设置默认HTTPS请求
            .SetAppid(appid)    //设置腾讯云账户的账户标识
            .SetRegion(region)  //设置一个默认的存储桶地域
            .SetDebugLog(true)  //显示日志
            .Build();

        QCloudCredentialProvider cosCredentialProvider = null;

        long durationSecond = 600;
        cosCredentialProvider = new DefaultQCloudCredentialProvider(secret_id, secret_key, durationSecond); 

        CosXmlServer cosXml = new CosXmlServer(config, cosCredentialProvider);
        transferManager = new TransferManager(cosXml, new TransferConfig());
        
        DateTime dt_1970 = new DateTime(1970, 1, 1, 0,0,0,0);
        // Convert.ToInt64 rounds the seconds since the Unix epoch to a whole number.
        TimeSpan toNow = DateTime.UtcNow.Subtract( dt_1970 );
        long ts = Convert.ToInt64( toNow.TotalSeconds);

        // The GUID text and the timestamp are joined with no separator.
        string uuid = Guid.NewGuid().ToString()+ts;

        // The key is that base plus the caller's extension, such as ".png".
        COSXMLUploadTask uploadTask = new COSXMLUploadTask(_bucket, null, uuid+fileEnd);

        // The URL is built locally over plain http from the bucket, appid and key.
        string filePath = "http://" + _bucket + "-" + appid + ".file.myqcloud.com/" + uuid + fileEnd;
        MobileLogUtils.Log("file path = "+filePath);
        MobileLogUtils.Log("执行了");

        // The upload range starts at offset 0 and spans the length the caller gives.
        uploadTask.SetSrcPath(srcPath, 0, length);

        uploadTask.progressCallback += onProgressCallback;

        uploadTask.successCallback += successCallback;

        uploadTask.failCallback += onfaileCall;
        // The callbacks are attached before the upload starts so that no progress report is
        // missed.
        transferManager.Upload(uploadTask);
        
        return filePath;
     
    }
}
