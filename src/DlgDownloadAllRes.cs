using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PokeMon;

/// <summary>
/// Downloads, on request, every resource file that is missing or out of date locally, so the game
/// needs no downloads later. Shows how many files are left and a progress bar.
/// </summary>
public class DlgDownloadAllRes : MonoBehaviour
{
    public UIButton btnStart;
    public UIButton btnBack;
    public UILabel labMsg;
    public UILabel labProg;
    public UIProgressBar bar;

    List<JsonFileInList> files;
    bool bDownloading = false;

    void Start()
    {
        btnStart.onClick.Add(new EventDelegate(OnBtnStart));
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        files = ResMgr.cs.AllResNeedDownload();
        bar.value = 0;
        labProg.text = "0/" + files.Count;
        if (files.Count == 0)
        {
            labMsg.text = StrInfo.GetVal("所有资源都已下载");
            btnStart.gameObject.SetActive(false);
        }
        else
        {
            labMsg.text = string.Format(StrInfo.GetVal("有{0}个资源文件需要下载"), files.Count);
        }
    }

    void OnBtnStart()
    {
        if (bDownloading)
            return;
        bDownloading = true;
        btnStart.gameObject.SetActive(false);
        StartCoroutine(DownloadAll());
    }

    IEnumerator DownloadAll()
    {
        for (int i = 0; i < files.Count; i++)
        {
            // PrepareAssetBundle records each finished file in the local file list, so a download
            // stopped half way resumes with the files still missing.
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(files[i].name));
            bar.value = (i + 1) / (float)files.Count;
            labProg.text = (i + 1) + "/" + files.Count;
        }
        bDownloading = false;
        labMsg.text = StrInfo.GetVal("所有资源都已下载");
    }

    void OnBtnBack()
    {
        // Closing stops the download with this object; the files already done are kept.
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgDownloadAllRes");
    }
}
