/*
 * Collects account registration input, checks it locally, closes itself and then hands the input
 * to GameStart.cs.Register; cancel goes back to the login dialog. While it is open, the scene
 * object named TextureLogo is hidden, and it is shown again on destroy.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgReg : MonoBehaviour
{
    public UIButton btnReg;

    public UIButton btnCancel;

    public UIInput inputName;

    public UIInput inputPass;

    public UIInput inputPass2;

    public UIInput inputActiveCode;

    public UIInput inputPhoneNumber;

    public UIButton btnPhoneInfo;

    private GameObject goLogo;

    private void Start()
    {
        btnCancel.onClick.Add(new EventDelegate(OnBtnLogin));
        btnReg.onClick.Add(new EventDelegate(OnBtnReg));
        btnPhoneInfo.onClick.Add(new EventDelegate(OnBtnPhoneInfo));
        // GameObject.Find returns only active objects, so the logo is found and kept here while it
        // is still visible, which lets OnDestroy restore it later.
        goLogo = GameObject.Find("TextureLogo");
        if (goLogo != null)
        {
            goLogo.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (goLogo != null)
        {
            goLogo.SetActive(true);
        }
    }

    private void OnBtnPhoneInfo()
    {
        DlgMsg.Show(StrInfo.GetVal("PhoneDesc"), 3f);
    }

    private void OnBtnLogin()
    {
        Object.Destroy(base.gameObject);
        DlgLogin.Show();
    }

    private void OnBtnReg()
    {
        string account = inputName.value.Trim();
        string password = inputPass.value.Trim();
        // Lengths are measured after trimming, so "  abc " counts as 3 and is rejected. Each
        // failed check shows a 10-second message and keeps the dialog open.
        if (account.Length <= 3)
        {
            Debug.Log("name too short");
            DlgMsg.Show(StrInfo.GetFormatVal("账号太短！至少4个字符。"), 10f);
            return;
        }
        if (password.Length <= 3)
        {
            Debug.Log("password too short.");
            DlgMsg.Show(StrInfo.GetFormatVal("密码太短！至少4个字符。"), 10f);
            return;
        }
        if (password != inputPass2.value.Trim())
        {
            Debug.Log("password not match.");
            DlgMsg.Show(StrInfo.GetFormatVal("两次输入的密码不一致！"), 10f);
            return;
        }
        // The phone number is passed untrimmed, and neither it nor the activation code is checked
        // here.
        string activeCode = inputActiveCode.value.Trim();
        Object.Destroy(base.gameObject);
        GameStart.cs.Register(account, password, activeCode, inputPhoneNumber.value);
    }

    private void Update()
    {
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgReg");
    }
}
