/*
 * Checks client and resource versions and downloads changed resources. Start prepares the
 * Downloader and DownMgr and polls both every 0.1 seconds while DoCheck decides. A game version
 * mismatch stops with a message; a resource mismatch starts the download; otherwise loading of
 * static data starts at once. A finished download writes ver.txt and moves on to the same loading
 * dialog.
 */
using UnityEngine;
using System.Collections;
using PokeMon;
using System.IO;

public class DlgUpdate : MonoBehaviour
{
    public UIProgressBar bar = null;
    public UILabel labState = null;
    public UILabel labProg = null;
    public UILabel labCurFile = null;

    public Downloader loader = null;
    public DownMgr downMgr = null;

    // Use this for initialization
    void Start()
    {
        bar.gameObject.SetActive(false);
        labState.text = StrInfo.GetVal("lab_check_update");

        // DoCheck runs up to its first yield here, and the yield lets Start finish creating loader
        // and downMgr before DoCheck uses them.
        StartCoroutine(DoCheck());

        loader = new Downloader();
        downMgr = new DownMgr("filelist.json.zip", false);
        // Remote folder is the update URL, then the resource version, then the platform name, each
        // followed by a slash.
        loader.remotePath = ServerListMgr.instance.update_url + ServerListMgr.instance.res_ver + "/" + ResMgr.cs.os + "/";
        loader.localPath = Application.persistentDataPath;

        // Adds a slash if the data path lacks one, so file names can be appended directly.
        if (loader.localPath.Substring(loader.localPath.Length - 1, 1) != "/")
        {
            loader.localPath += "/";
        }

        Debug.Log("localDataPath=" + loader.localPath);

        // One-shot flag: it is cleared and localfilelist.json is overwritten with an empty JSON
        // object.
        if (forceDownloadAll)
        {
            forceDownloadAll = false;
            File.WriteAllText(loader.localPath + "localfilelist.json", "{}");
        }

        this.InvokeRepeating("ProcessDownloadTask", 0.1f, 0.1f);
    }

    public static bool forceDownloadAll = false;

    void ProcessDownloadTask()
    {
        loader.ProcessTasks();
        downMgr.Update();
    }

    IEnumerator DoCheck()
    {
        yield return null;

        // Any difference in the version strings, not only an older client, counts as a mismatch.
        int verCheckRes = string.Compare(ServerListMgr.instance.game_ver, ResMgr.ver_game);
        if (verCheckRes != 0)
        {
            labState.text = StrInfo.GetVal("lab_need_new_client");
        }
        else
        {
            if (ServerListMgr.instance.res_ver != ResMgr.ver_res)
            {
                bar.gameObject.SetActive(true);
                labState.text = StrInfo.GetVal("lab_update");
                downMgr.Begin(loader.remotePath, loader.localPath, OnDownFail, OnDownOK);
            }
            else
            {
                labState.text = StrInfo.GetVal("lab_no_update");
                Destroy(this.gameObject);
                DlgLoadStaticData.Show();
            }

            if (ServerListMgr.instance.data_ver != ResMgr.ver_data)
            {
            }
        }
    }

    void OnDownFail(string fileName)
    {
        Debug.Log("Download file fail. " + fileName + "," + System.DateTime.Now);
    }

    void OnDownOK()
    {
        Debug.Log("Download ok.");
        // Records the server's game version in ver.txt.
        File.WriteAllText(loader.localPath + "ver.txt", ServerListMgr.instance.game_ver);
        Destroy(this.gameObject);
        DlgLoadStaticData.Show();
    }

    void Update()
    {
        bar.value = downMgr.progress;
        labCurFile.text = downMgr.curDownloadingFile;
        // progress is a fraction, e.g. 0.4567 gives "45.67%".
        labProg.text = (downMgr.progress * 100).ToString("0.00") + "%";
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgUpdate");
    }
}
