/*
 * Change-password dialog that can relabel itself. The static Show opens the prefab and sets
 * codeName and the callback. Start later builds the title and field labels by prefixing codeName
 * with fixed words and looking them up in StrInfo. Confirming checks the new value's length and
 * that both new entries match, then destroys the dialog and calls back with 0 and the old and new
 * values; cancelling calls back with 1 and nulls.
 */
using UnityEngine;

public class DlgModifyPassword : MonoBehaviour
{
    public UIButton btnMod;
    public UIButton btnCancel;
    public UIInput oldPassword;
    public UIInput newPassword;
    public UIInput newPassword2;

    public UILabel labTitle;
    public UILabel labOldPwd;
    public UILabel labNewPwd;
    public UILabel labNewPwd2;

    public delegate void ModifyPasswordCallback(int resp, string oldPassword, string newPassword);
    ModifyPasswordCallback callback;

    string codeName = string.Empty;
    // Use this for initialization
	void Start ()
    {
        btnCancel.onClick.Add(new EventDelegate(OnCancel));
        btnMod.onClick.Add(new EventDelegate(OnBtnMod));

        // Start runs after Show has set codeName, so the labels use the name passed in.
        labTitle.text = PokeMon.StrInfo.GetVal("修改" + codeName);
        labOldPwd.text = PokeMon.StrInfo.GetVal("原" + codeName);
        labNewPwd.text = PokeMon.StrInfo.GetVal("新" + codeName);
        labNewPwd2.text = PokeMon.StrInfo.GetVal("重复" + codeName);
	}

    void OnBtnMod()
    {
        string oldP = oldPassword.value.Trim();
        string newP1 = newPassword.value.Trim();
        // The new value needs at least 4 characters after trimming; the old value is not checked
        // here.
        if (newP1.Length <= 3)
        {
            Debug.Log("password too short.");
            DlgMsg.Show(PokeMon.StrInfo.GetFormatVal(codeName + "太短！至少4个字符。"), 10f, null);
            return;
        }
        if (newP1 != newPassword2.value.Trim())
        {
            Debug.Log("password not match.");
            DlgMsg.Show(PokeMon.StrInfo.GetFormatVal("两次输入的不一致！"), 10f, null);
            return;
        }
        // Destroy is deferred to the end of the frame, so the callback below still runs.
        Destroy(this.gameObject);
        callback(0, oldP, newP1);
    }

    void OnCancel()
    {
        Destroy(this.gameObject);
        if (callback != null)
        {
            callback(1, null, null);
        }
    }
	// Update is called once per frame
	void Update () {
	
	}

    public static void Show(string codeName, ModifyPasswordCallback callback)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgModifyPassword");
        DlgModifyPassword dlg = go.GetComponent<DlgModifyPassword>();
        dlg.codeName = codeName;
        dlg.callback = callback;
    }
}
