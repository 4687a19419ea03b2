/*
 * Lists the channels of the selected server: Start launches a coroutine that posts the server id
 * to list_channel.php and builds one DlgChannel_Item for each entry of the returned JSON array.
 */
using System;
using UnityEngine;
using System.Collections;
using LitJson;
using PokeMon;
using System.Collections.Generic;

public class DlgChannel : MonoBehaviour
{
    public UIButton btnBack;
    public UIScrollView listChannel;
    public UILabel labTitle;
    // Use this for initialization
    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        labTitle.text = StrInfo.Format("当前频道 {0}", UserBaseInfo.instance.myChannel);
        // The title shows the current channel right away; the list fills in once the request
        // returns.
        StartCoroutine(LoadChannelList());
    }
    IEnumerator LoadChannelList()
    {
        WWWForm form = new WWWForm();
        form.AddField("sid", UserBaseInfo.instance.sel_server);
        WWW www = new WWW(GameStart.baseUrl + "/list_channel.php", form);
        yield return www;

        try
        {
            JsonData json = JsonMapper.ToObject(www.text);

            GameObject item = (GameObject)Resources.Load("Dlg/prefab/DlgChannel_Item");

            for (int i = 0; i < json.Count; i++)
            {
                GameObject goItem = (GameObject)GameObject.Instantiate(item);
                goItem.transform.parent = listChannel.transform;
                goItem.transform.localScale = Vector3.one;
                // Rows stack downward 100 units apart, so the third entry (i = 2) sits at y =
                // -200.
                goItem.transform.localPosition = new Vector3(0, -i * 100, 0);
                goItem.GetComponent<DlgChannel_Item>().SetChannel(json[i]);
            }
            listChannel.ResetPosition();
        }
        catch (Exception ex)
        {
            // A bad response or parse error is only logged, and rows created before the exception
            // stay in the list.
            Debug.Log(ex.Message);
        }
    }


    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgChannel", true);
    }
}
