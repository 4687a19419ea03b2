/*
 * Shows the main role's own profile: name, serial, title, several currency balances, handbook and
 * PvP figures, and a portrait, plus buttons that open the badge, medal, title and fame dialogs.
 * Refresh reads everything from WorldProxy.instance.mainRole and is run from Start.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgSelfInfo : MonoBehaviour
{
    public UILabel labName;

    public UILabel labId;

    public UILabel labTitle;

    public UILabel labP;

    public UILabel labD;

    public UILabel labY;

    public UILabel labHandbook;

    public UILabel labPvpLv;

    public UILabel labPvpPt;

    public UIButton btnBack;

    public UIButton btnHuizhang;

    public UIButton btnJiangpai;

    public UIButton btnChenghao;

    public UIButton btnShengwang;

    private RoleLihuiInDlg lihui;

    private RoleLihuiData lihuiPreview = new RoleLihuiData();

    private void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnHuizhang.onClick.Add(new EventDelegate(OnBtnHuizhang));
        btnJiangpai.onClick.Add(new EventDelegate(OnBtnJiangpai));
        btnChenghao.onClick.Add(new EventDelegate(OnBtnChenghao));
        btnShengwang.onClick.Add(new EventDelegate(OnBtnShengwang));
        Refresh();
    }

    private void Refresh()
    {
        RoleProxy mainRole = WorldProxy.instance.mainRole;
        labName.text = mainRole.id.name;
        labId.text = mainRole.id.serial.ToString();
        // A null TitleInfo leaves the title label empty.
        TitleInfo info = TitleInfo.GetInfo(mainRole.visual.title);
        labTitle.text = string.Empty;
        if (info != null)
        {
            labTitle.text = info.GetName();
        }
        // The N format adds group separators and, in cultures with two decimal places, ends in a
        // separator and two digits, which the Substring cuts off: 12345 becomes 12,345.00 and then
        // 12,345.
        string pText = mainRole.itemMgr.P.ToString("N");
        labP.text = pText.Substring(0, pText.Length - 3);
        string yText = mainRole.itemMgr.Y.ToString("N");
        labY.text = yText.Substring(0, yText.Length - 3);
        string dText = mainRole.itemMgr.D.ToString("N");
        labD.text = dText.Substring(0, dText.Length - 3);
        labHandbook.text = mainRole.petHistoryMgr.CountMeet.ToString();
        labPvpLv.text = mainRole.pvpData.lv.ToString();
        string bpText = mainRole.itemMgr.BP.ToString("N");
        labPvpPt.text = bpText.Substring(0, bpText.Length - 3);
        // lihuiPreview is filled from the JSON form of mainRole.lihui rather than pointing at the
        // role's own object.
        lihuiPreview.FromJsonData(mainRole.lihui.ToJsonData());
        // The portrait object is created only on the first Refresh and reused after that.
        if (lihui == null)
        {
            lihui = RoleLihuiInDlg.Create(base.gameObject.transform, new Vector3(-0.7f, 0.7f, 1f), new Vector3(180f, 330f, 0f));
        }
        StartCoroutine(lihui.RefreshRoleLihui(lihuiPreview));
    }

    private void OnBtnBack()
    {
        Object.Destroy(base.gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    private void OnBtnShengwang()
    {
        DlgFame.Show();
    }

    private void OnBtnHuizhang()
    {
        // An empty badge table shows a 5-second message instead of the badge dialog; the medal
        // button does the same when the count of item 235011 is zero.
        if (WorldProxy.instance.mainRole.badgeMgr.table.Count == 0)
        {
            DlgMsg.Show(StrInfo.GetVal("还没有获得徽章"), 5f);
        }
        else
        {
            DlgHuiZhang.Show();
        }
    }

    private void OnBtnJiangpai()
    {
        if (WorldProxy.instance.mainRole.itemMgr.GetItemCount(235011) == 0)
        {
            DlgMsg.Show(StrInfo.GetVal("还没有获得奖牌盒，所以现在还没有办法查看！"), 5f);
        }
        else
        {
            DlgMedal.Show();
        }
    }

    private void OnBtnChenghao()
    {
        DlgTitle.Show();
    }

    private void Update()
    {
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgSelfInfo");
    }
}
