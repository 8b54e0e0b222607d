// Stand-in for the Tencent COS SDK types that src/COSXML lacks: an upload copies the file into a local folder (MIRA_COS_DIR) and answers through the callbacks.
using System;
using System.IO;
using COSXML.Callback;
using COSXML.CosException;
using COSXML.Model;
using UnityEngine;

namespace COSXML
{
    public interface CosXml
    {
    }

    public class CosXmlConfig
    {
        public class Builder
        {
            /// <summary>
            /// Each setter of this builder ignores its argument and Build gives an empty config,
            /// unlike the COS SDK builder, whose settings shape the requests the server sends.
            /// </summary>
            public Builder SetConnectionTimeoutMs(int ms)
            {
                return this;
            }

            public Builder SetReadWriteTimeoutMs(int ms)
            {
                return this;
            }

            public Builder IsHttps(bool https)
            {
                return this;
            }

            public Builder SetAppid(string appid)
            {
                return this;
            }

            public Builder SetRegion(string region)
            {
                return this;
            }

            public Builder SetDebugLog(bool debug)
            {
                return this;
            }

            public CosXmlConfig Build()
            {
                return new CosXmlConfig();
            }
        }
    }

    // The provider is src's QCloudCredentialProvider, which this project cannot name (src builds on top of stubs).
    public class CosXmlServer : CosXml
    {
        /// <summary>
        /// This stub ignores the config and the credential provider, whereas the SDK's CosXmlServer
        /// uses them to reach and sign requests to COS.
        /// </summary>
        public CosXmlServer(CosXmlConfig config, object credentialProvider)
        {
        }
    }
}

namespace COSXML.Auth
{
    public class QCloudCredentials
    {
    }
}

namespace COSXML.Utils
{
    public enum TimeUnit
    {
        DAYS,
        HOURS,
        MINUTES,
        SECONDS,
        MILLISECONDS
    }
}

namespace COSXML.Model
{
    public class CosResult
    {
    }
}

namespace COSXML.CosException
{
    public class CosClientException : Exception
    {
        public CosClientException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class CosServerException : Exception
    {
    }
}

namespace COSXML.Callback
{
    public delegate void OnProgressCallback(long completed, long total);

    public delegate void OnSuccessCallback<T>(T result);

    public delegate void OnFailedCallback(CosClientException clientException, CosServerException serverException);
}

namespace COSXML.Transfer
{
    public class TransferConfig
    {
    }

    public class COSXMLTask
    {
        public OnProgressCallback progressCallback;
        public OnSuccessCallback<CosResult> successCallback;
        public OnFailedCallback failCallback;
    }

    public class COSXMLUploadTask : COSXMLTask
    {
        internal readonly string bucket;
        internal readonly string key;
        internal string srcPath;
        internal long offset;
        internal long length;

        /// <summary>
        /// The region is dropped here and only bucket and key form the local path, unlike the SDK,
        /// which sends the upload to that region's bucket.
        /// </summary>
        public COSXMLUploadTask(string bucket, string region, string key)
        {
            this.bucket = bucket;
            this.key = key;
        }

        public void SetSrcPath(string srcPath, long offset, long length)
        {
            this.srcPath = srcPath;
            this.offset = offset;
            this.length = length;
        }
    }

    public class TransferManager
    {
        public TransferManager(CosXml cosXml, TransferConfig config)
        {
        }

        // The copy runs on the next frame, so the caller has its returned address before a callback arrives.
        public void Upload(COSXMLUploadTask task)
        {
            GameObject go = new GameObject("COSXML upload");
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.AddComponent<CosUploadRunner>().task = task;
        }
    }

    class CosUploadRunner : MonoBehaviour
    {
        internal COSXMLUploadTask task;

        void Update()
        {
            Destroy(gameObject);
            long total;
            try
            {
                string dir = Environment.GetEnvironmentVariable("MIRA_COS_DIR");
                string dest = Path.Combine(string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "cos-upload") : dir, task.bucket, task.key);
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                using (FileStream src = File.OpenRead(task.srcPath))
                using (FileStream dst = File.Create(dest))
                {
                    src.Seek(task.offset, SeekOrigin.Begin);
                    total = task.length < 0 ? src.Length - task.offset : Math.Min(task.length, src.Length - task.offset);
                    byte[] buffer = new byte[total];
                    src.ReadExactly(buffer, 0, (int)total);
                    dst.Write(buffer, 0, (int)total);
                }
            }
            catch (Exception e)
            {
                task.failCallback?.Invoke(new CosClientException(e.Message, e), null);
                return;
            }
            task.progressCallback?.Invoke(total, total);
            task.successCallback?.Invoke(new CosResult());
        }
    }
}
