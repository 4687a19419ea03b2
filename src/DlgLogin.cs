/*
 * Login dialog. On Start it hides a scene logo object, wires the submit and click handlers,
 * prefills the account fields from PlayerPrefs and starts the music loop; OnDestroy shows the logo
 * again. Outside the editor, the platform-selection button appears only after a submitted account
 * name contains one of two marker strings. DoLogin trims and checks both fields, then destroys the
 * dialog and passes the credentials to GameStart.cs.Login. Registering destroys the dialog and
 * opens the registration dialog.
 */
using UnityEngine;
using LitJson;
using PokeMon;

public class DlgLogin : MonoBehaviour
{
    public UIButton btnLogin;
    public UIButton btnReg;
    public UIInput inputName;
    public UIInput inputPass;
    public UILabel labAcc;
    public UILabel labPwd;

    public UIButton btnSelPt;
    public UILabel labPt;

    GameObject goLogo;
    // Use this for initialization
    void Start()
    {
        goLogo = GameObject.Find("TextureLogo");
        if (goLogo != null)
        {
            goLogo.SetActive(false);
        }
        inputName.onSubmit.Add(new EventDelegate(OnInputName));
        // Submitting the name field only runs the marker check; submitting the password field logs
        // in.
        inputPass.onSubmit.Add(new EventDelegate(OnBtnLogin));

        btnLogin.playSndOnClick = false;
        btnLogin.onClick.Add(new EventDelegate(OnBtnLogin));
        btnReg.playSndOnClick = false;
        btnReg.onClick.Add(new EventDelegate(OnBtnReg));

        btnSelPt.onClick.Add(new EventDelegate(OnBtnSelPt));

        // The label is refreshed every 0.1 s, so it always shows the current value of
        // GameStart.pt, including after the platform dialog changes it.
        InvokeRepeating("RefreshPtName", 0.1f, 0.1f);

        if (Application.isEditor)
        {
        }
        else
        {
            btnSelPt.gameObject.SetActive(false);
        }

        // Fills in the saved account only when one exists. The password is not saved, so its
        // field is left empty.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("acc")))
        {
            inputName.value = PlayerPrefs.GetString("acc");
            inputPass.value = PlayerPrefs.GetString("pwd");
        }
        ResMgr.cs.PlayMusicLoop();
        DlgBusy.Hide();
    }

    void OnDestroy()
    {
        if (goLogo != null)
        {
            goLogo.SetActive(true);
        }
    }

    void OnBtnSelPt()
    {
        DlgSelectPlatform.Show();
    }

    void RefreshPtName()
    {
        labPt.text = "当前服务器 " + GameStart.pt;
    }
    void OnInputName()
    {
        if (inputName.value.Contains("devtester") || inputName.value.Contains("qa7test0"))
        {
            Debug.Log("showBtnSelectPlatform");
            btnSelPt.gameObject.SetActive(true);
        }
    }
    void OnBtnLogin()
    {
        DoLogin();
    }

    void DoLogin()
    {
        string szAcc = inputName.value.Trim();
        // Anything under four characters after trimming is rejected: "abc" fails and "abcd"
        // passes. The account is checked before the password, so only one message is shown.
        if (szAcc.Length <= 3)
        {
            Debug.Log("account error.");
            DlgMsg.Show(StrInfo.GetFormatVal("账号错误！"), 5f, null);
            return;
        }
        string szPass = inputPass.value.Trim();
        if (szPass.Length <= 3)
        {
            Debug.Log("password error.");
            DlgMsg.Show(StrInfo.GetFormatVal("密码错误！"), 5f, null);
            return;
        }

        // Destroy takes effect at the end of the frame, so the Login call below still runs.
        Destroy(this.gameObject);


        GameStart.cs.Login(szAcc, szPass);
    }

    void OnBtnReg()
    {
        Destroy(this.gameObject);

        DlgReg.Show();
    }
    // Update is called once per frame
    void Update()
    {
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgLogin");
    }
}
