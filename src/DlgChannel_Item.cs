/*
 * One row of the channel list. Tapping it either reports that the player is already in that
 * channel or asks for confirmation. A confirmed switch stores the new channel and service, raises
 * GameStart.switchChannel, and shuts down the TCP client.
 */
using UnityEngine;
using PokeMon;
using LitJson;

public class DlgChannel_Item : MonoBehaviour
{
    public UILabel labItem;
    public UISprite sprItem;

    JsonData myCh;
    /// <summary>
    /// Stays 1 until SetChannel runs, which DlgChannel calls right after instantiating the row.
    /// </summary>
    int myChannelId = 1;
    // Use this for initialization
    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
    }

    void OnTap()
    {
        if (myChannelId == UserBaseInfo.instance.myChannel)
        {
            DlgTips.Show(string.Empty, "当前就在频道" + myChannelId);
            return;
        }

        DlgConfirm.Show("确定要切换到频道" + myChannelId + "吗？", OnConfirmSwitch, null);
    }

    void OnConfirmSwitch(object param, int resp)
    {
        if (resp == (int)EnumConfirmResponse.Yes)
        {
            UserBaseInfo.instance.myChannel = myChannelId;
            // The service comes from the JSON entry that SetChannel kept.
            UserBaseInfo.instance.channelService = (string) myCh["service"];
            GameStart.switchChannel = true;
            GameStart.tcpClient.Shutdown();
            Debug.Log("shutdown tcpclient on switch channel ");
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetChannel(JsonData ch)
    {
        myCh = ch;
        myChannelId = (int)ch["channel"];
        labItem.text = "频道" + myChannelId;
    }
}
