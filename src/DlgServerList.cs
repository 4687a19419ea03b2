/*
 * Builds one ChannelItem row per entry in ServerListMgr.instance.server_list inside the scroll
 * view. Tapping a row stores that entry's id as the selected server, then closes the dialog;
 * closing, from a row or the close button, destroys the dialog and reopens DlgEnterGame.
 */
using UnityEngine;
using PokeMon;
using System;

public class DlgServerList : MonoBehaviour
{
    public UIScrollView listChannel;
    public UIButton btnClose;

    void Start()
    {
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
        GameObject prefab = Resources.Load("Dlg/Prefab/ChannelItem") as GameObject;
        for (int i = 0; i < ServerListMgr.instance.server_list.Count; ++i)
        {
            var go = Instantiate(prefab);
            go.transform.parent = listChannel.transform;
            go.transform.localScale = Vector3.one;
            // Rows step down 80 units from y=100, so index 0 sits at 100 and index 2 at -60.
            go.transform.localPosition = new Vector3(0, 100 - 80 * i, 0);
            go.GetComponent<ChannelItem>().SetChannel(i, OnChannelSel);
        }
    }

    void OnChannelSel(int idx)
    {
        UserBaseInfo.instance.sel_server = System.Convert.ToInt32(ServerListMgr.instance.server_list[idx].id);
        OnBtnClose();
    }

    void OnBtnClose()
    {
        Destroy(gameObject);
        DlgEnterGame.Show();
    }

    void Update()
    {

    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgServerList");
    }
}
