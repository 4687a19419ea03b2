using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace PokeMon
{
    /// <summary>
    /// Brings the local resource files up to the download site's file list. Begin fetches the list
    /// file (unzipping it when its name ends with ".zip"), compares it with the local list
    /// "localfilelist.json", and downloads each file whose md5 differs, one at a time through a
    /// Downloader, recording each finished file in the local list. Update must be called regularly
    /// on the main thread; it reports the end through the callbacks given to Begin.
    /// </summary>
    public class DownMgr
    {
        public const string localListFileName = "localfilelist.json";

        /// <summary>
        /// 0..1 over the files to download.
        /// </summary>
        public float progress = 0f;
        public string curDownloadingFile = string.Empty;

        private string listFileName;
        private bool zipFiles;
        private Downloader loader = new Downloader();
        private JsonFileList localList;
        private Queue<JsonFileInList> toDownload = new Queue<JsonFileInList>();
        private int totalFiles = 0;
        private int doneFiles = 0;
        private bool downloading = false;
        private Action<string> onFail;
        private Action onOK;

        /// <summary>
        /// listFile is the list's name on the site; zipFiles fetches each file as NAME.zip and
        /// unzips it beside the others.
        /// </summary>
        public DownMgr(string listFile, bool zipFiles)
        {
            this.listFileName = listFile;
            this.zipFiles = zipFiles;
        }

        public void Begin(string remotePath, string localPath, Action<string> failCallback, Action okCallback)
        {
            loader.remotePath = remotePath;
            loader.localPath = localPath;
            onFail = failCallback;
            onOK = okCallback;
            progress = 0f;
            doneFiles = 0;
            totalFiles = 0;
            toDownload.Clear();
            downloading = true;
            curDownloadingFile = listFileName;
            if (listFileName.EndsWith(".zip"))
            {
                loader.Download(listFileName.Substring(0, listFileName.Length - 4), OnListDownloaded, null, true);
            }
            else
            {
                loader.Download(listFileName, OnListDownloaded, null, false);
            }
        }

        public void Update()
        {
            loader.ProcessTasks();
            if (downloading && totalFiles > 0)
            {
                progress = (doneFiles + loader.progress / 100f) / totalFiles;
            }
        }

        void OnListDownloaded(DownloadInfo info)
        {
            if (info.result != DownErrCode.OK)
            {
                Fail(listFileName);
                return;
            }
            JsonFileList remoteList;
            try
            {
                remoteList = JsonMapper.ToObject<JsonFileList>(File.ReadAllText(info.localFile));
                string localListPath = loader.localPath + localListFileName;
                if (File.Exists(localListPath))
                {
                    localList = JsonMapper.ToObject<JsonFileList>(File.ReadAllText(localListPath));
                }
                else
                {
                    localList = new JsonFileList();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("read file list fail. {0}", e.Message);
                Fail(listFileName);
                return;
            }

            foreach (JsonFileInList jf in remoteList.files)
            {
                JsonFileInList local = localList.Find(jf.name);
                if (local == null || local.md5 != jf.md5)
                {
                    toDownload.Enqueue(jf);
                }
            }
            totalFiles = toDownload.Count;
            DownloadNext();
        }

        void DownloadNext()
        {
            if (toDownload.Count == 0)
            {
                downloading = false;
                progress = 1f;
                curDownloadingFile = string.Empty;
                if (onOK != null)
                {
                    onOK();
                }
                return;
            }
            JsonFileInList jf = toDownload.Peek();
            curDownloadingFile = jf.name;
            loader.Download(jf.name, OnFileDownloaded, jf, zipFiles);
        }

        void OnFileDownloaded(DownloadInfo info)
        {
            JsonFileInList jf = info.param as JsonFileInList;
            if (info.result != DownErrCode.OK)
            {
                Fail(jf.name);
                return;
            }
            toDownload.Dequeue();
            doneFiles++;
            localList.Add(jf);
            File.WriteAllText(loader.localPath + localListFileName, JsonMapper.ToJson(localList));
            DownloadNext();
        }

        /// <summary>
        /// Stops the update at the file that failed; the files already done stay in the local list,
        /// so the next Begin fetches only the rest.
        /// </summary>
        void Fail(string fileName)
        {
            downloading = false;
            if (onFail != null)
            {
                onFail(fileName);
            }
        }

        /// <summary>
        /// Unzips zipFile into directory.
        /// </summary>
        public static void UnzipFile(string zipFile, string directory)
        {
            ResMgr.UnzipFile(zipFile, directory);
        }
    }
}
