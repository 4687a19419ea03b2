/*
 * Account panel whose buttons each open a prompt and act only on confirmation. Leaving the account
 * sets GameStart.switchAccount and shuts down the TCP connection. The two change dialogs send
 * their old and new values as ModifyPassword or ModifyTradeCode. The code prompt sends GiftCode.
 * Back only destroys the panel.
 */
using UnityEngine;
using PokeMon;
using LitJson;

public class DlgSettingAccount : MonoBehaviour
{
    public UIButton btnModifyPassword;
    public UIButton btnModifyTradeCode;
    public UIButton btnChangeAccount;
    public UIButton btnGiftCode;
    public UIButton btnBack;

    void Start()
    {
        btnChangeAccount.onClick.Add(new EventDelegate(OnBtnChangeAccount));
        btnModifyPassword.onClick.Add(new EventDelegate(OnBtnModifyPassword));
        btnModifyTradeCode.onClick.Add(new EventDelegate(OnBtnModifyTradeCode));
        btnGiftCode.onClick.Add(new EventDelegate(OnBtnGiftCode));
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
    }

    void OnBtnChangeAccount()
    {
        DlgConfirm.Show(StrInfo.GetVal("确定要退出当前账号回到登录界面吗？"), OnConfirmChangeAccount);
    }

    void OnConfirmChangeAccount(object param, int resp)
    {
        // Any response other than Yes leaves the session untouched.
        if (resp == (int)EnumConfirmResponse.Yes)
        {
            // The flag is set before the shutdown call, so it is already true when the connection
            // closes.
            GameStart.switchAccount = true;
            WorldProxy.instance.tcpConn.Shutdown();
        }
    }

    void OnBtnModifyPassword()
    {
        DlgModifyPassword.Show(StrInfo.GetVal("密码"), OnConfirmModifyPassword);
    }

    void OnConfirmModifyPassword(int resp, string old, string newPassword)
    {
        // Only a response of 0 sends the request; any other value discards the entered strings.
        if (resp == 0)
        {
            JsonData jd = new JsonData();
            jd["old"] = old;
            jd["new"] = newPassword;
            WorldProxy.instance.SendDataToServer("ModifyPassword", jd);
        }
    }

    void OnBtnModifyTradeCode()
    {
        DlgModifyPassword.Show(StrInfo.GetVal("交易码"), OnConfirmModifyTradeCode);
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

    void OnBtnGiftCode()
    {
        DlgInput.Show(StrInfo.GetVal("请输入兑换码"), OnCodeInput);
    }

    /// <summary>
    /// Unlike the same handler in DlgSetting, there is no empty check here, so an empty code is
    /// sent as entered.
    /// </summary>
    void OnCodeInput(object param, string giftCode)
    {
        JsonData jd = new JsonData();
        jd["code"] = giftCode;
        WorldProxy.instance.SendDataToServer("GiftCode", jd);
    }

    void Update()
    {

    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgSettingAccount");
    }
}
