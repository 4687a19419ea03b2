/*
 * Settings panel that toggles music, sound, click movement, key movement, showing other players
 * and the NoDual property, with further buttons for logout, password and trade code changes, and
 * resource download. Each toggle flips its flag and persists it: local flags through
 * GameSetting.Save, and NoDual through SavePropToServer. It then calls Refresh so the labels match
 * the new state, and some toggles also notify other scene objects. Refresh reads every flag afresh
 * each time, so it is where all labels are derived from state.
 */
using UnityEngine;
using PokeMon;
using LitJson;

public class DlgSettingSnd : MonoBehaviour
{
    public UILabel labMusic;
    public UILabel labSnd;
    public UILabel labClickMove;
    public UILabel labKeyMove;
    public UILabel labOtherPlayer;
    public UIButton btnMusic;
    public UIButton btnSnd;
    public UIButton btnBack;
    public UIButton btnLogout;
    public UIButton btnKeyMove;
    public UIButton btnClickMove;
    public UIButton btnPassword;
    public UIButton btnTradeCode;
    public UIButton btnOtherPlayer;
    public UIButton btnDownloadRes;
    public UIButton btnDual;public UILabel labDual;

    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnMusic.onClick.Add(new EventDelegate(OnBtnMusic));
        btnSnd.onClick.Add(new EventDelegate(OnBtnSnd));
        btnClickMove.onClick.Add(new EventDelegate(OnBtnClickMove));
        btnKeyMove.onClick.Add(new EventDelegate(OnBtnKeyMove));
        btnLogout.onClick.Add(new EventDelegate(OnBtnLogout));
        btnOtherPlayer.onClick.Add(new EventDelegate(OnBtnOtherPlayer));
        btnPassword.onClick.Add(new EventDelegate(OnBtnPassword));
        btnTradeCode.onClick.Add(new EventDelegate(OnBtnTradeCode));
        btnDownloadRes.onClick.Add(new EventDelegate(OnBtnDownload));
        btnDual.onClick.Add(new EventDelegate(OnBtnDual));
        Refresh();
    }

    void OnBtnDual()
    {
        // Flips NoDual by subtracting it from 1: 0 becomes 1 and 1 becomes 0.
        WorldProxy.instance.mainRole.propMgr.SetProp("NoDual", 1 - WorldProxy.instance.mainRole.propMgr.GetPropInt("NoDual"));
        WorldProxy.instance.mainRole.SavePropToServer("NoDual");
        Refresh();
    }

    void OnBtnClickMove()
    {
        GameSetting.clickMove = !GameSetting.clickMove;
        GameSetting.Save();
        Refresh();
        // Requires an active object named PanelMoveCtrl in the scene; GameObject.Find returns null
        // otherwise and this call throws after the setting is already saved.
        GameObject.Find("PanelMoveCtrl").SendMessage("RefreshSetting");
    }

    void OnBtnKeyMove()
    {
        GameSetting.keyMove = !GameSetting.keyMove;
        GameSetting.Save();
        Refresh();
        GameObject.Find("PanelMoveCtrl").SendMessage("RefreshSetting");
    }

    void OnBtnLogout()
    {
        DlgConfirm.Show(StrInfo.GetVal("确定要退出当前账号回到登录界面吗？"), OnConfirmChangeAccount);
    }

    void OnConfirmChangeAccount(object param, int resp)
    {
        // Only a Yes response logs out; the flag is set before the connection is shut down.
        if (resp == (int)EnumConfirmResponse.Yes)
        {
            GameStart.switchAccount = true;
            WorldProxy.instance.tcpConn.Shutdown();
        }
    }

    void OnBtnOtherPlayer()
    {
        GameSetting.showOthers = !GameSetting.showOthers;
        GameSetting.Save();
        Refresh();
        // MapMonitor is notified after the flag is saved, so it sees the new showOthers value.
        MapMonitor.cs.OnShowOthersSettingChanged();
    }

    void OnBtnPassword()
    {
        DlgModifyPassword.Show(StrInfo.GetVal("密码"), OnConfirmModifyPassword);
    }

    void OnConfirmModifyPassword(int resp, string old, string newPassword)
    {
        if (resp == 0)
        {
            JsonData jd = new JsonData();
            jd["old"] = old;
            jd["new"] = newPassword;
            WorldProxy.instance.SendDataToServer("ModifyPassword", jd);
        }
    }

    void OnBtnTradeCode()
    {
        // Same dialog as the password change with a different title; confirming sends
        // ModifyTradeCode.
        DlgModifyPassword.Show(StrInfo.GetVal("安全码"), OnConfirmModifyTradeCode);
    }

    void OnConfirmModifyTradeCode(int resp, string old, string newPassword)
    {
        if (resp == 0)
        {
            JsonData jd = new JsonData();
            jd["old"] = old;
            jd["new"] = newPassword;
            WorldProxy.instance.SendDataToServer("ModifyTradeCode", jd);
        }
    }

    void OnBtnDownload()
    {
        DlgDownloadAllRes.Show();
    }

    void OnBtnSnd()
    {
        GameSetting.snd = !GameSetting.snd;
        GameSetting.Save();
        Refresh();
    }

    void OnBtnMusic()
    {
        GameSetting.music = !GameSetting.music;
        GameSetting.Save();
        // Unlike the sound toggle, music is paused or resumed right away rather than only stored.
        if (GameSetting.music)
        {
            ResMgr.cs.ResumeMusic();
        }
        else
        {
            ResMgr.cs.PauseMusic();
        }
        Refresh();
    }

    void Refresh()
    {
        labMusic.text = StrInfo.GetVal(GameSetting.music ? "开" : "关");
        labSnd.text = StrInfo.GetVal(GameSetting.snd ? "开" : "关");
        labClickMove.text = StrInfo.GetVal(GameSetting.clickMove ? "开" : "关");
        labKeyMove.text = StrInfo.GetVal(GameSetting.keyMove ? "开" : "关");
        labOtherPlayer.text = StrInfo.GetVal(GameSetting.showOthers ? "显示" : "屏蔽");
        // NoDual 0 shows on and any other value shows off, so this label is the inverse of the
        // stored property.
        labDual.text = StrInfo.GetVal(WorldProxy.instance.mainRole.propMgr.GetPropInt("NoDual") == 0?"开":"关");
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    void Update()
    {

    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgSettingSnd");
    }
}
