/*
 * Notice for an item gained or lost. SetItem chooses the text by the sign of delta, whether the
 * npc id resolves, and whether the count is 1. For a gain it switches to a bag message after
 * delaySeconds and closes after a second delay. A loss closes after one delay. InitDlg instead
 * shows a text key from "param" and closes after the delay.
 */
using UnityEngine;
using LitJson;
using PokeMon;

public class DlgTipsAddItem : MonoBehaviour
{
    public UILabel labContent = null;
    public UIButton btnClose = null;

    // Use this for initialization
    void Start()
    {
        btnClose.onClick.Add(new EventDelegate(this.OnBtnClose));
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Seconds each message stays up; a gain stays for two of these spans.
    /// </summary>
    float delaySeconds = 2.0f;

    /// <summary>
    /// Reads myItem, so it only works after SetItem has stored the item.
    /// </summary>
    void ShowToBag()
    {
        labContent.text = string.Format(DlgTalk.ParseTalkContent(PokeMon.StrInfo.GetFormatVal("tips_itemtobag")), myItem.GetName(), StrInfo.GetVal(myItem.bag));
        this.Invoke("OnBtnClose", delaySeconds);
    }

    void OnBtnClose()
    {
        Destroy(this.gameObject);
    }

    void InitDlg(JsonData json)
    {
        labContent.text = DlgTalk.ParseTalkContent(PokeMon.StrInfo.GetVal((string)json["param"]));
        this.Invoke("OnBtnClose", delaySeconds);
    }

    ItemInfo myItem = null;
    /// <summary>
    /// Only delta &gt; 0 counts as a gain; zero or negative shows the removal text. The key ending
    /// in 1 is used when the count is 1, e.g. delta = -3 uses "tips_removeitem" with count 3, and
    /// delta = 1 uses "tips_additem1".
    /// </summary>
    void SetItem(ItemInfo item, int npc, int delta)
    {
        myItem = item;

        var npcInfo = NpcBaseInfo.GetInfo(npc);
        if (delta > 0)
        {
            if (npcInfo != null)
            {
                string strFormat = StrInfo.GetFormatVal(Mathf.Abs(delta) > 1 ? "tips_additembynpc" : "tips_additembynpc1");
                labContent.text = string.Format(DlgTalk.ParseTalkContent(strFormat), npcInfo.GetName(), item.GetName(), Mathf.Abs(delta));
            }
            else
            {
                labContent.text = string.Format(DlgTalk.ParseTalkContent(StrInfo.GetFormatVal(Mathf.Abs(delta) > 1 ? "tips_additem" : "tips_additem1")), item.GetName(), Mathf.Abs(delta));
            }
            this.Invoke("ShowToBag", delaySeconds);

            // Tries a sound for the item's bag first and falls back to the generic item sound when
            // that returns false.
            if (!ResMgr.PlaySndForCond("地图得到" + item.bag))
            {
                ResMgr.PlaySndForCond("地图得到道具");
            }
        }
        else
        {
            if (npcInfo != null)
            {
                labContent.text = string.Format(DlgTalk.ParseTalkContent(StrInfo.GetFormatVal(Mathf.Abs(delta) > 1 ? "tips_removeitembynpc" : "tips_removeitembynpc1")), npcInfo.GetName(), item.GetName(), Mathf.Abs(delta));
            }
            else
            {
                labContent.text = string.Format(DlgTalk.ParseTalkContent(StrInfo.GetFormatVal(Mathf.Abs(delta) > 1 ? "tips_removeitem" : "tips_removeitem1")), item.GetName(), Mathf.Abs(delta));
            }

            this.Invoke("OnBtnClose", delaySeconds);
        }
    }

    static public void Show(ItemInfo item, int npc, int delta)
    {
        var go = DlgUtil.ShowDlg("Dlg/TipsAddItem");
        var script = go.GetComponent<DlgTipsAddItem>();
        script.SetItem(item, npc, delta);
    }
}
