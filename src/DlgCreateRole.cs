using UnityEngine;
using LitJson;
using PokeMon;

/// <summary>
/// Shown when the server answers EnterGame with InitRole: the account has no role yet. The
/// player types a name and picks boy or girl, and the choice goes back to the server under the
/// same protocol name, InitRole.
/// </summary>
public class DlgCreateRole : MonoBehaviour
{
    public UIInput inputName;
    public UIToggle togMale;
    public UIToggle togFemale;
    public UIButton btnOK;

    void Start()
    {
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
        inputName.onSubmit.Add(new EventDelegate(OnBtnOK));
        togMale.onChange.Add(new EventDelegate(OnTogMale));
        togFemale.onChange.Add(new EventDelegate(OnTogFemale));
        // Boy is picked until the player chooses otherwise.
        togMale.value = true;
        togFemale.value = false;
    }

    // The two toggles act as one choice: turning one on turns the other off.
    void OnTogMale()
    {
        if (togMale.value)
        {
            togFemale.value = false;
        }
    }

    void OnTogFemale()
    {
        if (togFemale.value)
        {
            togMale.value = false;
        }
    }

    void OnBtnOK()
    {
        string name = inputName.value.Trim();
        if (name.Length == 0)
        {
            DlgMsg.Show(StrInfo.GetFormatVal("请输入角色名字"), 5f, null);
            return;
        }

        JsonData jd = new JsonData();
        jd["name"] = name;
        // Sex uses the pets' numbering: 1 for male, 0 for female.
        jd["sex"] = togFemale.value ? 0 : 1;
        WorldProxy.instance.SendDataToServer("InitRole", jd);

        // The server answers with EnterGameOK, whose handler hides the busy box.
        DlgBusy.Show();
        Destroy(gameObject);
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgCreateRole");
    }
}
