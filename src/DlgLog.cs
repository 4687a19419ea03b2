/*
 * Shows the main role's quest log. The static Show checks that at least one current quest has info
 * and no positive hide flag. It then opens the dialog prefab and hands the list to the instance
 * Show, which sorts the quests by id and builds one row for each visible quest. Rows report taps
 * through OnTapQuest, which keeps curQuest and curItem as the single selection and fills the
 * title, description, client line, location button and monitor marker. The location and monitor
 * buttons act on curQuest, so they depend on a selection having been made while the list was
 * built.
 */
using UnityEngine;
using System.Collections.Generic;
using PokeMon;
using LitJson;

public class DlgLog : MonoBehaviour
{
    public UIButton btnBack;
    public UIScrollView listLog;
    public UILabel labTitle;
    public UILabel labContent;
    public UILabel labTime0;
    public UILabel labTime1;
    public UIButton btnLocation;
    public UIButton btnMonitor;
    public GameObject goMon;

    /// <summary>
    /// Selected quest and its row. Both are null until the first OnTapQuest, which also compares
    /// against curQuest to ignore repeat taps.
    /// </summary>
    PokeMon.Quest curQuest;
    GameObject curItem;

	#region handle Unity event
	// Use this for initialization
	void Start()
	{
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnLocation.onClick.Add(new EventDelegate(OnBtnLocation));
        btnMonitor.onClick.Add(new EventDelegate(OnMonitor));
	}

    void Show(List<PokeMon.Quest> listQuests, PokeMon.Quest qSel)
    {
        // 排一下序
        listQuests.Sort(
            (left, right) =>
            {
                // The subtraction comparator gives ascending id order and sorts the passed list in
                // place.
                return left.id - right.id;
            }
        );
        GameObject goPrefab = Resources.Load("Dlg/prefab/DlgLog_Item") as GameObject;
        int itemIndex = 0;
        foreach (PokeMon.Quest quest in listQuests)
        {
            if (quest.info == null)
                continue;
            if (quest.info.hide > 0)
                continue;
            GameObject goItem = GameObject.Instantiate(goPrefab);
            goItem.transform.parent = listLog.transform;
            goItem.transform.localScale = Vector3.one;
            // Rows stack downward 100 units apart by visible index, so skipped quests leave no
            // gaps; for example, the third visible row sits at y = -200.
            goItem.transform.localPosition = new Vector3(0.0f, -itemIndex * 100);
            goItem.GetComponent<DlgLog_Item>().SetQuest(quest, new DlgLog_Item.OnTapQuest(this.OnTapQuest));
            // Only the first match is selected. With qSel null that is the first visible quest;
            // otherwise it is the visible quest whose id equals qSel.id. Once curQuest is set,
            // later rows are no longer checked.
            if (curQuest == null)
            {
                if (qSel == null || qSel.id == quest.id)
                {
                    OnTapQuest(quest, goItem);
                }
            }
            itemIndex++;
        }
        // Runs after all rows are parented so the scroll view resets against the full list.
        listLog.ResetPosition();
    }

    void OnMonitor()
    {
        // Toggles the flag: a stored 0 gives val 1 (start monitoring) and a stored 1 gives val 0.
        int val = 1 - curQuest.propMgr.GetPropInt("Monitor");
        // The cap of 3 monitored quests applies only when turning monitoring on; turning it off
        // always goes through.
        if (val > 0 && WorldProxy.instance.mainRole.questMgr.CountMonitorQuest() >= 3)
        {
            DlgMsg.Show("最多同时关注3个任务！", 3f, null);
            return;
        }
        // The local property is updated first, then the server is told, then the marker is set
        // from the new value.
        curQuest.propMgr.SetProp("Monitor", val);
        JsonData json = new JsonData();
        json["qid"] = curQuest.id;
        json["mon"] = val;
        WorldProxy.instance.SendDataToServer("MonitorQuest", json);

        goMon.SetActive(val > 0);
    }

    void OnBtnLocation()
    {
        DlgWorld.Show(curQuest.GetLocationMapName());
    }
    void OnTapQuest(PokeMon.Quest q, GameObject item)
    {
        // Tapping the already selected row returns here, so the labels are not rebuilt and the
        // client line is not appended twice.
        if (q == curQuest)
            return;
        if (curItem != null)
        {
            curItem.GetComponent<DlgLog_Item>().SetSel(false);
        }
        curQuest = q;
        curItem = item;
        curItem.GetComponent<DlgLog_Item>().SetSel(true);
        labTitle.text = q.info.GetName();
        labContent.text = q.GetDesc();
        // The client line is appended only when the NpcT property is positive and its NPC info
        // resolves. The map name in parentheses is added only when MapT also resolves.
        int npcType = q.propMgr.GetPropInt("NpcT");
        if (npcType > 0)
        {
            NpcBaseInfo npcInfo = NpcBaseInfo.GetInfo(npcType);
            if (npcInfo != null)
            {
                MapInfo mapInfo = MapInfo.GetInfo(q.propMgr.GetPropInt("MapT"));
                if (mapInfo != null)
                {
                    labContent.text += StrInfo.Format("\n委托人：{0}({1})", npcInfo.GetName(), mapInfo.GetName());
                }
                else
                {
                    labContent.text += StrInfo.Format("\n委托人：{0}", npcInfo.GetName());
                }
            }
        }

        // Both time labels are cleared on every selection change.
        labTime0.text = string.Empty;
        labTime1.text = string.Empty;

        // The location button is shown only when there is a map name for OnBtnLocation to pass to
        // DlgWorld.
        btnLocation.gameObject.SetActive(!string.IsNullOrEmpty(q.GetLocationMapName()));

        goMon.SetActive(curQuest.propMgr.GetPropInt("Monitor") > 0);
    }
    void OnBtnBack()
    {
        // Unity defers Destroy to the end of the frame, so the close sound below still plays.
        Destroy(this.gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }
    // Update is called once per frame
    void Update()
    {
    }
	#endregion

    public static void Show(PokeMon.Quest qSel)
    {
        // When no quest would get a row, this shows a message box instead, so the dialog is never
        // opened with an empty list.
        bool bHasVisble = false;
        List<PokeMon.Quest> listQuests = PokeMon.WorldProxy.instance.mainRole.questMgr.GetCurQuests();
        foreach (PokeMon.Quest quest in listQuests)
        {
            // Like the instance Show, quests without info or with a positive hide flag are skipped.
            if (quest.info == null)
                continue;
            if (quest.info.hide > 0)
                continue;
            bHasVisble = true;
            break;
        }
        if (bHasVisble)
        {
            GameObject goLog = DlgUtil.ShowDlg("Dlg/DlgLog");
            goLog.GetComponent<DlgLog>().Show(listQuests, qSel);
        }
        else
        {
            DlgMsg.Show(StrInfo.GetVal("现在没有什么可以看的内容！"), 5f, null);
        }
    }

    public static void Show()
    {
        DlgLog.Show((PokeMon.Quest)null);
    }
}
