namespace PokeMon
{
    /// <summary>
    /// Result of one Downloader task.
    /// </summary>
    public enum DownErrCode
    {
        Invalid = -1,
        OK = 0,
        BeginAsyncFail = 1,
        CancelOrError = 2,
    }

    /// <summary>
    /// Called on the main thread (Downloader.ProcessTasks) when a download task ends.
    /// </summary>
    public delegate void DownloadResultHandler(DownloadInfo info);
}
