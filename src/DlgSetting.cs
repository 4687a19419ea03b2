/*
 * Settings menu that builds one button per entry in btnLabels, starting one frame after Start, and
 * routes each tap back through OnTapBtn by its index. Indexes 0, 1, 2 and 4 open other dialogs.
 * Index 3 sends an OnBtnAuthor request with os and pt fields. Index 5 asks for a code and sends it
 * as GiftCode.
 */
using UnityEngine;
using System.Collections;
using PokeMon;
using LitJson;
using System.Collections.Generic;

public class DlgSetting : MonoBehaviour
{
    public UIButton btnBack;
    public UIScrollView list;
    /// <summary>
    /// Array position is the option index passed to OnTapBtn, so reordering labels changes which
    /// action each button runs.
    /// </summary>
    string[] btnLabels = new string[] { "游戏设置", "黑名单", "切换频道", "联系作者","感谢","兑换"};

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        StartCoroutine(BuildOpts());
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    IEnumerator BuildOpts()
    {
        Color cr = new Color32(56, 62, 103, 255);
        // Building starts a frame later and yields after every button, so the list fills in over
        // several frames.
        yield return null;
        GameObject prefab = Resources.Load("dlg/prefab/dlgsetting_btn") as GameObject;
        for (int i = 0; i < btnLabels.Length; ++i)
        {
            var go = Instantiate(prefab);
            go.transform.parent = list.transform;
            go.transform.localScale = Vector3.one;
            // childCount already counts the new child, so in an empty list the first button sits
            // 100 below half the panel height and the next 200 below.
            go.transform.localPosition = new Vector3(0, list.panel.height / 2f - list.transform.childCount * 100, 0);
            go.GetComponent<DlgSetting_Btn>().SetOpt(this, i, btnLabels[i],cr);
            yield return null;
        }
    }

    public void OnTapBtn(int opt)
    {
        switch (opt)
        {
            case 0://游戏设置
                DlgSettingSnd.Show();
                break;
            case 1://黑名单
                DlgBlacklist.Show();
                break;
            case 2://切换频道
                DlgChannel.Show();
                break;
            case 7:
                break;
            case 3:// 联系作者
            {
                JsonData jd = new JsonData();
                jd["os"] = ResMgr.cs.os;
                jd["pt"] = GameStart.pt;
                WorldProxy.instance.SendDataToServer("OnBtnAuthor", jd);
                break;
            }
            case 4://thanks
                DlgThankPlayer.Show();
                break;
            case 5://兑换
                DlgInput.Show(StrInfo.GetVal("请输入兑换码"), OnCodeInput);
                break;
        }
    }

    void OnCodeInput(object param, string giftCode)
    {
        // Null or empty input sends nothing.
        if (!string.IsNullOrEmpty(giftCode))
        {
            JsonData jd = new JsonData();
            jd["code"] = giftCode;
            WorldProxy.instance.SendDataToServer("GiftCode", jd);
        }
    }

    void Update()
    {

    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgSetting");
    }
}
