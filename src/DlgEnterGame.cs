using UnityEngine;
using PokeMon;

/// <summary>
/// Screen shown once the data is loaded: the chosen server, a button to change it in the server
/// list and a button that enters the game on it.
/// </summary>
public class DlgEnterGame : MonoBehaviour
{
    public UILabel labServer;
    public UIButton btnServer;
    public UIButton btnEnter;

    void Start()
    {
        btnServer.onClick.Add(new EventDelegate(OnBtnServer));
        btnEnter.onClick.Add(new EventDelegate(OnBtnEnter));
        Refresh();
    }

    void Refresh()
    {
        // DlgServerList writes the choice into UserBaseInfo.sel_server before it reopens this
        // dialog, so the label always reads it from there.
        GameServerInfo server = ServerListMgr.instance.GetServer(UserBaseInfo.instance.sel_server);
        if (server != null)
        {
            labServer.text = server.name;
        }
        else
        {
            labServer.text = UserBaseInfo.instance.sel_server.ToString();
        }
    }

    void OnBtnServer()
    {
        // The server list shows this dialog again when it closes.
        Destroy(gameObject);
        DlgServerList.Show();
    }

    void OnBtnEnter()
    {
        Destroy(gameObject);
        GameStart.cs.EnterGame();
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgEnterGame");
    }
}
