/*
 * Asks the server for the thank-you list and fills a scroll view with one ThankPlayerItem per
 * name. Start sends the ThankList request with the current timestamp and registers for the
 * ThankList event. OnThankList takes the event's "list" value and starts BuildList, which creates
 * one item per frame.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using PokeMon;

public class DlgThankPlayer : MonitorBase
{
    public UIButton btnBack = null;
    public UIScrollView listPlayer = null;
    public UILabel labThankList = null;

    // Use this for initialization
    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(this.OnBtnBack));

        WorldProxy.instance.SendDataToServer("ThankList", "t", Timer.TimestampNow());
        MonitorEvent("ThankList");
    }

    void OnThankList(WorldEvent oneEvent)
    {
        StartCoroutine(BuildList(oneEvent.GetJsonData("list")));
    }

    /// <summary>
    /// A string value is split on CR and LF with empty entries dropped, so "A\r\nB\n" gives two
    /// names. Any other JSON kind leaves names null and creates nothing. Yielding after each item
    /// spreads the creation over frames.
    /// </summary>
    IEnumerator BuildList(JsonData json)
    {
        string[] names = null;
        if (json.IsString)
        {
            names = ((string)json).Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        }
        else if (json.IsArray)
        {

        }

        yield return null;

        for (int i = 0; names != null && i < names.Length; i++)
        {
            ThankPlayerItem.Create(listPlayer.transform, names[i]);
            yield return null;
        }
    }

    void OnBtnBack()
    {
        Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }

    static public void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgThankPlayer");
    }
}
