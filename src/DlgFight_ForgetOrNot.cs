using UnityEngine;
using PokeMon;

/// <summary>
/// Callback of DlgFight_ForgetOrNot: sel is 1 when the player wants to forget a skill for the new
/// one, 0 when the new skill is given up.
/// </summary>
public delegate void DelegateForgetOrNot(int sel, object param);

/// <summary>
/// Asked in a fight when a pet that already knows four skills could learn another: forget one
/// (then the caller lets the player choose which) or give the new skill up.
/// </summary>
public class DlgFight_ForgetOrNot : MonoBehaviour
{
    public UILabel labMsg;
    public UIButton btnForget;
    public UIButton btnGiveUp;

    DelegateForgetOrNot myCallback;
    object callbackParam;

    void Start()
    {
        btnForget.onClick.Add(new EventDelegate(OnBtnForget));
        btnGiveUp.onClick.Add(new EventDelegate(OnBtnGiveUp));
    }

    void OnBtnForget()
    {
        // Destroyed before the callback, which opens the skill picker.
        Destroy(gameObject);
        myCallback(1, callbackParam);
    }

    void OnBtnGiveUp()
    {
        Destroy(gameObject);
        myCallback(0, callbackParam);
    }

    void SetData(PetData pet, int skToLearn, DelegateForgetOrNot callback, object param)
    {
        myCallback = callback;
        callbackParam = param;
        labMsg.text = string.Format(StrInfo.GetFormatVal("{0}想要学习新招式{1}，但是已经学会了4个招式。要忘记一个招式来学习{1}吗？"),
            pet.GetName(), SkillInfo.GetInfo(skToLearn).GetName());
    }

    public static void Show(PetData pet, int skToLearn, DelegateForgetOrNot callback, object param)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFight_ForgetOrNot", true);
        go.transform.parent = FightMonitor.cs.transform;
        go.GetComponent<DlgFight_ForgetOrNot>().SetData(pet, skToLearn, callback, param);
    }
}
