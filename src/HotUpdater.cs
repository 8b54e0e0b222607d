/*
 * Downloads changed files from a server into a local folder and keeps a local file list in step
 * with them. HotUpdater is a chainable settings object holding the module names, the folder, the
 * server and the callbacks. Start hands it to the nested Updater singleton, whose coroutine
 * fetches the remote __files.json, compares it with the local list and downloads each new or
 * changed entry in turn. Each file write runs on a worker thread while the coroutine polls a flag
 * each frame, and the local list is saved every few files and again at the end. All callbacks run
 * inside that coroutine on Unity's main thread.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using SimpleJson;
using System.IO;
using System.Threading;
using UnityEngine;
public class HotUpdater
{
    private string _local;
    private string _server;
    /// <summary>
    /// Names are stored lower-cased and passed with the remote manifest text to IOTools.ParseFiles.
    /// </summary>
    private List<string> _modules;

    private Action<float> _onProgress;
    private Action _onComplete;
    private Action<string> _onError;
    private Action<string> _onStartOne;
    private Action<int> _onTotalSize;
    private Action<int> _onDownloadedSize;
    public  HotUpdater()
    {

	}
    /// <summary>
    /// Replaces any earlier module list; a null array leaves an empty list rather than null.
    /// </summary>
    public  HotUpdater SetModules(string[] modules)
    {
        _modules = new List<string>();
        if (modules != null)
        {
            for(int i = 0;i< modules.Length;i++)
            {
                _modules.Add(modules[i].ToLower());
            }
        }
        return this;
    }
    public  HotUpdater SetLocal(string localFolder)
    {
        _local = localFolder;
        return this;
    }
    public  HotUpdater SetServer(string server)
    {
        _server = server;
        return this;
    }
    public  HotUpdater SetOnStartOne(Action<string> onStartOne)
    {
        _onStartOne = onStartOne;
        return this;
    }

    public  HotUpdater SetOnProgress(Action<float> onProgress)
    {
        _onProgress = onProgress;
        return this;
    }
    public  HotUpdater SetOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }
    public  HotUpdater SetOnTotalSize(Action<int> onSize)
    {
        _onTotalSize = onSize;
        return this;
    }
    public  HotUpdater SetOnDownloadSize(Action<int> onDownLoadSize)
    {
        _onDownloadedSize = onDownLoadSize;
        return this;
    }
    /// <summary>
    /// These private wrappers skip the call when no callback was set; the nested Updater calls
    /// them, since a nested class can reach private members of its enclosing class.
    /// </summary>
    private void OnTotalSize(int totalSize)
    {
        if (_onTotalSize != null)
        {
            _onTotalSize(totalSize);
        }
    }
    private void OnDownloadedSize(int size)
    {
        if(_onDownloadedSize != null)
        {
            _onDownloadedSize(size);
        }
    }
    public  HotUpdater SetOnError(Action<string> onError)
    {
        _onError = onError;
        return this;
    }
    /// <summary>
    /// Acts on the downloader that the singleton's update coroutine created, so it relies on Start
    /// having run first.
    /// </summary>
    public  void Resume(float delay = 2)
    {
        Updater.GetInstance().ResumeUpdate(delay);
    }
    /// <summary>
    /// The Updater singleton creates its hidden "_Updater" GameObject on first use.
    /// </summary>
    public void Start()
    {
        Updater.GetInstance().CheckUpdate(this);
    }
    private void onProgress(float p)
    {
        if(_onProgress != null)
        {
            _onProgress(p);
        }
    }
    private void onComplete()
    {
        if(_onComplete != null)
        {
            _onComplete();
        }
    }
    private void onStartOne(string file)
    {
        if(_onStartOne != null)
        {
            _onStartOne(file);
        }
    }

    private void onError(String error)
    {
        if(_onError != null)
        {
            _onError(error);
        }
    }

    public class Updater : MonoBehaviour
    {
        private static Updater _instance;
        private int _downloadedSize;
        /// <summary>
        /// Kept as a float so that downloaded / _totalSize divides in floating point instead of
        /// truncating to 0.
        /// </summary>
        private float _totalSize;
        private HotUpdater param;
        private string _lastError;
        private Downloader _downloader;
        /// <summary>
        /// Set to true before a write thread starts and cleared by WriteFile after either success
        /// or failure; the coroutine yields each frame until it is false.
        /// </summary>
        private bool _fileLock;
        private string _writeError;
        public static Updater GetInstance()
        {
            if(_instance == null)
            {
                GameObject go = new GameObject("_Updater");
                _instance = go.AddComponent<Updater>();
            }
            return _instance;
        }
        /// <summary>
        /// Counters and the stored write error are reset so that a new run starts its progress from
        /// zero.
        /// </summary>
        public void CheckUpdate(HotUpdater param)
        {
            this.param = param;
            this._downloadedSize = 0;
            this._totalSize = 0;
            this._writeError = null;

            StartCoroutine(update());
        }
        public void ResumeUpdate(float delay)
        {
            Logger.Log("debug", "HotUpdater.ResumeUdpate");
            StartCoroutine(IEResumeUpdate(delay));
        }
        /// <summary>
        /// Clearing _lastError lets checkError report the next failure again after the retry.
        /// </summary>
        private IEnumerator IEResumeUpdate(float delay)
        {
            yield return new WaitForSeconds(delay);
            _lastError = null;
            _downloader.Redownload();
        }
        /// <summary>
        /// Reports only the step from no error to an error. The sequence null, "timeout",
        /// "timeout", null, "timeout" calls onError twice, because the error is stored each frame.
        /// </summary>
        private void checkError(string error)
        {
            if (string.IsNullOrEmpty(_lastError))
            {
                if (!string.IsNullOrEmpty(error))
                {
                    param.onError(error);
                }
            }
            _lastError = error;
        }
        private IEnumerator update()
        {
            if (!Directory.Exists(param._local))
            {
                Directory.CreateDirectory(param._local);
            }
            _downloader = new Downloader();
            _downloader.Start(param._server + "/__files.json");
            // Yields once per frame, and the download error is checked on every frame.
            while (!_downloader.isFinished)
            {
                checkError(_downloader.GetWWW().error);
                yield return null;
            }
            string txt = _downloader.GetWWW().text;
            JsonArray remoteFilesList = IOTools.ParseFiles(txt, param._modules);


            string localListPath = UConfig.GetLocalFileListPath();
            // A missing local list counts as an empty one, and the same list is later updated in
            // memory and saved back.
            JsonArray localFilesList = File.Exists(localListPath) ? IOTools.ParseFiles(File.ReadAllText(localListPath)) : new JsonArray();

            JsonArray candidates = IOTools.FindNewOrUpdated(localFilesList, remoteFilesList);
            JsonArray newOrUpdated = new JsonArray();
            // Entries whose path would resolve outside the local folder are dropped before any
            // size is counted or any file is downloaded.
            for (int i = 0; i < candidates.Count; i++)
            {
                JsonObject data = candidates[i] as JsonObject;
                if (IsUnderLocal(param._local + (string)data["path"]))
                {
                    newOrUpdated.Add(data);
                }
            }
            int totalSizeInt = 0;
            for (int i = 0; i < newOrUpdated.Count; i++)
            {
                JsonObject data = newOrUpdated[i] as JsonObject;
                // The manifest sizes set the total that drives progress; the downloaded count
                // below uses the actual byte lengths instead.
                totalSizeInt += (int)data["size"];
            }
            _totalSize = totalSizeInt;
            param.OnTotalSize(totalSizeInt);
            int accSize = 0;// Acc< 2m Save
            int accCount = 0;//新文件不超过5个 Save
            for (int i = 0; i < newOrUpdated.Count; i++)
            {
                JsonObject data = newOrUpdated[i] as JsonObject;

                string path = (string)data["path"];
                param.onStartOne(path);

                _downloader.Start(param._server + path);
                while (!_downloader.isFinished)
                {
                    // Counts the bytes of files already finished plus the current one. With 500000
                    // done and 250000 of the current file out of a 1000000 total, progress is
                    // 0.75, clamped to 1 if the real sizes exceed the manifest.
                    int downloaded = _downloader.GetWWW().bytesDownloaded + _downloadedSize;
                    param.OnDownloadedSize(downloaded);
                    float progress = (downloaded / _totalSize);
                    param.onProgress(Mathf.Clamp01(progress));
                    checkError(_downloader.GetWWW().error);
                    yield return null;
                }
                int size = _downloader.GetWWW().bytes.Length;
                _downloadedSize += size;
                accSize += size;
                accCount++;

                string filePath = param._local + path;

                // Takes everything before the last '/', so it expects filePath to contain '/'; for
                // "/data/res/ui/a.png" the folder is "/data/res/ui".
                string folder = filePath.Substring(0, filePath.LastIndexOf('/'));
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                _fileLock = true;
                new Thread(new ParameterizedThreadStart(WriteFile)).Start(new WriteFileParam(param._local + path, _downloader.GetWWW().bytes));
                while (_fileLock)
                {
                    yield return null;
                }
                // A failed write stops the run at once, without saving the list and without
                // calling onComplete.
                if (_writeError != null)
                {
                    param.onError(_writeError);
                    yield break;
                }
                // Replaces the matching local entry, or appends a new one, so that the next save
                // records this file as up to date.
                bool isNewFile = true;
                for (int n = 0; n < localFilesList.Count; n++)
                {
                    if (localFilesList[n]["path"] == path)
                    {
                        localFilesList[n] = data;
                        isNewFile = false;
                        break;
                    }
                }
                if (isNewFile)
                {
                    localFilesList.Add(data);
                }
                //数据达到一定量进行保存
                if (accSize > 2000000 || accCount > 5)
                {
                    // Saves the list after more than 2000000 bytes or more than five files since
                    // the last save; with small files this happens after every sixth download.
                    _fileLock = true;
                    new Thread(new ParameterizedThreadStart(WriteFile)).Start(new WriteFileParam(localListPath, FormatDict(localFilesList)));
                    while (_fileLock)
                    {
                        yield return null;
                    }
                    if (_writeError != null)
                    {
                        param.onError(_writeError);
                        yield break;
                    }
                    accSize = 0;
                    accCount = 0;
                }
            }

            // The final save also runs when nothing was downloaded, then onComplete is called.
            _fileLock = true;
            new Thread(new ParameterizedThreadStart(WriteFile)).Start(new WriteFileParam(localListPath, FormatDict(localFilesList)));
            while (_fileLock)
            {
                yield return null;
            }
            if (_writeError != null)
            {
                param.onError(_writeError);
                yield break;
            }
            param.onComplete();
        }
        /// <summary>
        /// Both paths are normalised by Path.GetFullPath. With local "/data/res" and path "/../x",
        /// the full path "/data/x" does not start with "/data/res/", so it returns false.
        /// </summary>
        private bool IsUnderLocal(string filePath)
        {
            string root = Path.GetFullPath(param._local).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(filePath);
            return full.StartsWith(root, StringComparison.Ordinal);
        }
        /// <summary>
        /// Runs on the worker thread. The bytes take precedence over the text, an exception's
        /// message goes to _writeError, and the lock is released in every case.
        /// </summary>
        private void WriteFile(object param)
        {
            WriteFileParam a = param as WriteFileParam;
            try
            {
                if (a.bytes != null)
                {
                    File.WriteAllBytes(a.path, a.bytes);
                }
                else if (a.textContent != null)
                {
                    File.WriteAllText(a.path, a.textContent);
                }
            }
            catch (Exception e)
            {
                _writeError = e.Message;
            }
            _fileLock = false;
        }
        /// <summary>
        /// Wraps the array as {"files": [...]} for writing to the local list path.
        /// </summary>
        private string FormatDict(JsonArray files)
        {
            JsonObject root = new JsonObject();
            root.Add("files", files);
            return root.ToString();
        }
        /// <summary>
        /// Carries either file bytes or text for one write; each constructor sets only one of the
        /// two.
        /// </summary>
        private class WriteFileParam
        {
            public string path;
            public byte[] bytes;
            public string textContent;
            public WriteFileParam(string path, byte[] bytes)
            {
                this.path = path;
                this.bytes = bytes;
            }
            public WriteFileParam(string path, string textContent)
            {
                this.path = path;
                this.textContent = textContent;
            }
        }
    }

}
