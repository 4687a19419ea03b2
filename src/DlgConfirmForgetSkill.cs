/*
 * Lets the player browse a pet's four current skills plus a new one and pick which to drop. Slots
 * 0 to 3 hold pet.skills and slot 4 the new skill id; left and right cycle through the five slots,
 * and Refresh redraws the shown one. The main button returns the shown slot's skill id through the
 * callback, Cancel returns 0, and either closes the dialog.
 */
using PokeMon;
using UnityEngine;

public class DlgConfirmForgetSkill : MonoBehaviour
{
	// Use this for initialization
	private void Start()
	{
		btn0.onClick.Add(new EventDelegate(OnBtn0Click));
		btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
		btnLeft.onClick.Add(new EventDelegate(OnBtnLeft));
		btnRight.onClick.Add(new EventDelegate(OnBtnRight));
	}

	private void OnBtn0Click()
	{
		funcBack(skills[curIdx]);
		Destroy(gameObject);
	}

	private void OnBtnCancel()
	{
		funcBack(0);
		Destroy(gameObject);
	}

	private void OnBtnLeft()
	{
		// Wraps around: left from slot 0 goes to the new skill in slot 4, and right from 4 goes
		// back to 0.
		curIdx--;
		if(curIdx < 0)
		{
			curIdx = 4;
		}
		Refresh();
	}

	private void OnBtnRight()
	{
		curIdx++;
		if(curIdx > 4)
		{
			curIdx = 0;
		}
		Refresh();
	}

	// Update is called once per frame
	private void Update()
	{
	}

	private void Refresh()
	{
		SkillInfo info = SkillInfo.GetInfo(this.skills[this.curIdx]);
		// Sprite names use the attribute as two digits; e.g. attr_i 3 gives attr03-4 and attr03-1.
		this.sprBg.spriteName = "attr" + info.attr_i.ToString("D2") + "-4";
		this.sprAttr.spriteName = "attr" + info.attr_i.ToString("D2") + "-1";
		this.sprClass.spriteName = "sk_type_" + info.type_i;
		this.labName.text = info.GetName();
		// Known skills show the pet's remaining PP; the new skill in slot 4 shows full PP, info.pp
		// over itself.
		int pp = (curIdx < 4)? (this.myPet.ppRemain[this.curIdx]) : (info.pp);
		this.labPP.text = "PP  " + pp + "/" + info.pp;
		this.labAttr.text = AttrInfo.GetInfo(info.attr_i).GetName();
		this.labPower.text = (info.power > 0) ? info.power.ToString() : "--";
		this.labHitrate.text = (info.hitrate > 0) ? info.hitrate.ToString() : "--";
		this.labDesc.text = info.GetDesc();
		this.labBtn1.text = StrInfo.GetVal("返回招式选择");
		// The main button's text key depends on whether the shown slot is a known skill or the new
		// one.
		this.labBtn0.text = StrInfo.GetVal((curIdx < 4)? "忘记此招式" : "放弃学习招式");
	}

	/// <summary>
	/// curSelSkIdx must be 0 to 4, and pet.skills needs at least four entries.
	/// </summary>
	private void SetData(PetData pet, int newSkId, int curSelSkIdx, PokeMon.DelegateIntParam callback)
	{
		for(int t=0; t<4; t++)
		{
			this.skills[t] = pet.skills[t];
		}
		this.skills[4] = newSkId;
		this.curIdx = curSelSkIdx;
		this.funcBack = callback;
		myPet = pet;
		Refresh();
	}

	public static void Show(PetData pet, int newSkId, int idx, PokeMon.DelegateIntParam callback)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgConfirmForgetSkill", true);
		DlgConfirmForgetSkill dlg = go.GetComponent<DlgConfirmForgetSkill>();
		dlg.SetData(pet, newSkId, idx, callback);
	}

	public UISprite sprBg;
	public UISprite sprAttr;
	public UISprite sprClass;
	public UILabel labName;
	public UILabel labPP;
	public UILabel labAttr;
	public UILabel labPower;
	public UILabel labHitrate;
	public UILabel labDesc;
	public UILabel labBtn0;
	public UILabel labBtn1;
	public UIButton btnLeft;
	public UIButton btnRight;
	public UIButton btn0;
	public UIButton btnCancel;
	private PetData myPet;
	private int curIdx;
	private PokeMon.DelegateIntParam funcBack;
	private int[] skills = new int[5];
}
