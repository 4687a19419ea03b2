/*
 * Downloads files over HTTP in the background with WebClient and hands each finished task back to
 * the caller's thread. Download joins a file name onto remotePath and localPath, and DownloadFile
 * starts the asynchronous transfer. The completion handler unzips the file if asked and queues the
 * DownloadInfo in doneTasks. ProcessTasks, called by the owner, then runs each queued callback.
 * bytesDown and progress reflect only the most recently started download.
 */
using SLua;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PokeMon
{
    public class DownloadInfo
    {
        public string url;
        public string localFile;
        public DownloadResultHandler callback;
        public object param;
        public bool zipMode;
        /// <summary>
        /// result stays Invalid until the completion handler or the start-failure path in
        /// DownloadFile sets it.
        /// </summary>
        public DownErrCode result = DownErrCode.Invalid;
    }

    public class Downloader
    {
        public long bytesDown;
        public int progress;
        public string remotePath;
        public string localPath;
        /// <summary>
        /// Filled from WebClient event threads and drained by ProcessTasks, so every access holds
        /// its lock.
        /// </summary>
        private List<DownloadInfo> doneTasks = new List<DownloadInfo>();

        public void ProcessTasks()
        {
            // Each task is removed under the lock but its callback runs outside it, so caller code
            // never runs while the lock is held; tasks run in the order they finished.
            while (true)
            {
                DownloadInfo task;
                lock (this.doneTasks)
                {
                    if (this.doneTasks.Count == 0)
                    {
                        break;
                    }
                    task = this.doneTasks[0];
                    this.doneTasks.RemoveAt(0);
                }
                task.callback(task);
            }
        }

        public void Download(string fileName, DownloadResultHandler callbackFunc, object param, bool bZipFile)
        {
            this.DownloadFile(this.remotePath + fileName, this.localPath + fileName, callbackFunc, param, bZipFile);
        }

        private void DownloadFile(string url, string localFile, DownloadResultHandler callbackFunc, object param, bool bZipFile)
        {
            // localFile must contain a '/': the text before the last one is created as a
            // directory, and Substring throws when there is none, before the try below.
            int index = localFile.LastIndexOf('/');
            string path = localFile.Substring(0, index);
            Directory.CreateDirectory(path);
            DownloadInfo userState = new DownloadInfo();
            userState.url = url;
            userState.localFile = localFile;
            userState.callback = callbackFunc;
            userState.param = param;
            userState.zipMode = bZipFile;
            // These shared counters reset on every start, so overlapping downloads overwrite each
            // other's values.
            this.bytesDown = 0L;
            this.progress = 0;
            try
            {
                WebClient client = new WebClient();
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(this.DownloadCompleted);
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.client_DownloadProgressChanged);
                // The appended yyyyMMddHHmm query gives a different URL each minute. In zip mode
                // both the URL and the saved file get ".zip".
                client.DownloadFileAsync(new Uri(url + (userState.zipMode ? ".zip" : string.Empty) + "?" + DateTime.Now.ToString("yyyyMMddHHmm")), localFile + (userState.zipMode ? ".zip" : string.Empty), userState);
            }
            catch (WebException exception)
            {
                Console.WriteLine(exception.ToString());
                if (exception.Status == WebExceptionStatus.ConnectFailure)
                {
                    Console.WriteLine("Are you behind a firewall?  If so, go through the proxy server.");
                }
                // A WebException at start is queued as BeginAsyncFail so the callback still runs.
                // Other exceptions below are only logged and nothing is queued.
                userState.result = DownErrCode.BeginAsyncFail;
                lock (this.doneTasks)
                {
                    this.doneTasks.Add(userState);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.bytesDown = e.BytesReceived;
            this.progress = e.ProgressPercentage;
        }

        private void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            DownloadInfo info = e.UserState as DownloadInfo;
            if (!e.Cancelled && (e.Error == null))
            {
                info.result = DownErrCode.OK;
                if (info.zipMode)
                {
                    Console.WriteLine("begin unzip");
                    try
                    {
                        // The archive unpacks into the folder of localFile and is then deleted. An
                        // unzip failure turns the result into CancelOrError.
                        DownMgr.UnzipFile(info.localFile + ".zip", Path.GetDirectoryName(info.localFile));
                        File.Delete(info.localFile + ".zip");
                    }
                    catch (Exception exception)
                    {
                        Console.WriteLine("Unzip fail.");
                        Console.WriteLine(exception.Message);
                        info.result = DownErrCode.CancelOrError;
                    }
                }
            }
            else
            {
                Console.WriteLine("download fail. {0}", info.url);
                info.result = DownErrCode.CancelOrError;
            }
            try
            {
                lock (this.doneTasks)
                {
                    this.doneTasks.Add(info);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("callback exception {0}\n{1}", info.url, ex.Message);
            }
        }
    }
}
