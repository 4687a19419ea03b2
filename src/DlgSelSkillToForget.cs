/*
 * Lets the player pick which skill a pet forgets to make room for a new one. SetData, called by
 * Show, stores the pet, the new skill id, the callback and its parameter. Start then builds the
 * skill list, adding a detail panel only outside fights. Picking a skill opens a confirmation, and
 * the callback receives the skill id to forget on confirm, or 0 when the player backs out.
 */
using LitJson;
using PokeMon;
using UnityEngine;

public class DlgSelSkillToForget : MonoBehaviour
{
    public UIButton btnBack;

    public UILabel labComment;

    public GameObject bgNormal;

    public GameObject bgFight;

    private PetData myPet;

    private DelegateReplaceSkill func;

    private object callbackParam;

    private int skillIdToLearn;

    private void Start()
    {
        // A non-null curFight means a battle is running, so the detail panel is skipped and a
        // faint fight background is shown instead.
        bool inFight = WorldProxy.instance.curFight != null;
        bgNormal.SetActive(!inFight);
        bgFight.SetActive(inFight);
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        if (inFight)
        {
            bgFight.GetComponent<UIWidget>().alpha = 0.2f;
        }
        else
        {
            GameObject goDetail = (GameObject)Object.Instantiate(Resources.Load("Dlg/prefab/PetDetailInfo"));
            goDetail.transform.parent = base.transform;
            goDetail.transform.localScale = Vector3.one;
            goDetail.transform.localPosition = Vector3.zero;
            goDetail.GetComponent<PetDetail>().SetPet(myPet);
        }
        GameObject goSkills = (GameObject)Object.Instantiate(Resources.Load("Dlg/prefab/PetSkills"));
        goSkills.transform.parent = base.transform;
        goSkills.transform.localScale = Vector3.one;
        goSkills.transform.localPosition = Vector3.zero;
        goSkills.GetComponent<PetSkills>().SetPet(myPet, OnSelSkill, skillIdToLearn);
    }

    private void OnBtnBack()
    {
        // Backing out still reports to the callback, with 0 in the skill-to-forget slot.
        func(myPet, 0, skillIdToLearn, callbackParam);
        Object.Destroy(base.gameObject);
        ResMgr.PlaySndForCond("关闭界面");
    }

    private void OnSelSkill(int skillIdx)
    {
        DlgConfirmForgetSkill.Show(myPet, skillIdToLearn, skillIdx, OnConfirmForgetSkillReturn);
    }

    public void OnConfirmForgetSkillReturn(int skIdToForget)
    {
        // A result of 0 or less leaves this dialog open for another pick; on a positive id the
        // dialog is destroyed before the callback runs.
        if (skIdToForget > 0)
        {
            Object.Destroy(base.gameObject);
            func(myPet, skIdToForget, skillIdToLearn, callbackParam);
        }
    }

    private void SetData(PetData pet, int newSkillId, DelegateReplaceSkill callback, object param)
    {
        callbackParam = param;
        myPet = pet;
        skillIdToLearn = newSkillId;
        func = callback;
        labComment.text = string.Format(StrInfo.GetFormatVal("dlgitems_seltoforget"), myPet.GetName(), SkillInfo.GetInfo(newSkillId).GetName());
    }

    private void Update()
    {
    }

    public static void Show(PetData pet, int newSkillId, DelegateReplaceSkill callback, object callbackParam)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgSelSkillToForget", true);
        go.GetComponent<DlgSelSkillToForget>().SetData(pet, newSkillId, callback, callbackParam);
    }
}
