/*
 * Medal dialog. Start runs CreateMedals as a coroutine, which may first notify the server and then
 * walks the medal table. It adds a row for every open medal that either has no prev or is already
 * owned, and selects the first row added. OnTapMedal sets curMedal (null when the medal isn't
 * owned) and curMedalInfo, and RefreshCur fills the detail labels from them: the date for owned
 * medals and capped progress otherwise.
 */
using UnityEngine;
using System.Collections;
using PokeMon;
using System.Collections.Generic;

public class DlgMedal : MonoBehaviour
{
    public UILabel labTotal;        // 共获得勋章 xx个
    public UILabel labCurName;      // 名称
    public UILabel labMp;           // 奖章点数
    public UILabel labDate;         // 获得日期
    public UILabel labDesc;         // 描述
    public UILabel labProg;         // 进度
    public UISprite sprCurIcon;     // 图标

    public UIScrollView list;       // 勋章列表
    public UIButton btnBack;
    public UIButton btnSort;

    Medal curMedal;
    MedalInfo curMedalInfo;
	// Use this for initialization
    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnSort.onClick.Add(new EventDelegate(OnBtnSort));
        StartCoroutine(CreateMedals());
	}

    IEnumerator CreateMedals()
    {
        // Waits a frame before each step, so the dialog appears before the list is built.
        yield return null;
        if (WorldProxy.instance.mainRole.itemMgr.CountItemTypesForMedal(WorldProxy.instance.mainRole.propMgr))
        {
            // The server message is sent only when CountItemTypesForMedal returns true.
            WorldProxy.instance.SendDataToServer("CountItemTypesForMedal", "ts", Timer.TimestampNow());
        }
        yield return null;
        int total = 0;
        int getCnt = 0;
        foreach (MedalInfo info in InfoMgr<MedalInfo>.table.Values)
        {
            if (info.open > 0)
            { 
                // total counts every open medal, listed or not, and also paces the frame yields
                // below.
                total++;
                Medal medal = WorldProxy.instance.mainRole.medalMgr.FindById(info.id);
                if (info.prev == 0 || medal != null)
                {
                    if (medal != null)
                    {
                        getCnt++;
                    }
                    DlgMedal_Item.Create(list.transform, info.id, this.OnTapMedal);
                    if (curMedal == null)
                    {
                        OnTapMedal(info.id);
                    }
                    // Among listed medals, yields a frame whenever total is 9, 19, 29 and so on,
                    // spreading row creation over several frames.
                    if (total % 10 == 9) yield return null;
                }
            }
        }
        // The total label shows the count of item 990006.
        labTotal.text = StrInfo.GetNumberString(WorldProxy.instance.mainRole.itemMgr.GetItemCount(990006));
        list.ResetPosition();
    }

    void OnTapMedal(int medal)
    {
        curMedal = WorldProxy.instance.mainRole.medalMgr.FindById(medal);
        curMedalInfo = MedalInfo.GetInfo(medal);
        RefreshCur();
    }

    void RefreshCur()
    {
        labCurName.text = curMedalInfo.GetName();
        if (curMedal != null)
        {
            labDate.text = Timer.ToDateTime(curMedal.dt).ToString(StrInfo.GetVal("yyyy-MM-dd")) + StrInfo.GetVal("获得");
            labProg.text = string.Empty;
        }
        else
        {
            labDate.text = StrInfo.GetVal("尚未获得");

            int curProg = WorldProxy.instance.mainRole.propMgr.GetPropInt(curMedalInfo.prop);
            // Progress is capped at target, so 12 against a target of 10 shows "10/10".
            if (curProg > curMedalInfo.target)
            {
                curProg = curMedalInfo.target;
            }
            labProg.text = curProg.ToString() + "/" + curMedalInfo.target.ToString();
        }
        labDesc.text = StrInfo.GetVal(curMedalInfo.tp) + "\n" + curMedalInfo.GetDesc();
        sprCurIcon.spriteName = curMedalInfo.icon;
        labMp.text = StrInfo.GetVal("奖牌点数") + " " + curMedalInfo.mp.ToString();
    }

    void OnBtnBack()
    {
        Destroy(this.gameObject);
    }
    void OnBtnSort()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgMedal");
    }
}
