/*
 * Keeps a pet's move ids in arrSkId, builds up to five PetSkillInDlgPetDetail rows that read those
 * ids and the shared curIdx, and shows a detail panel for the selected move. SetPet fills the ids
 * and refreshes the rows. Taps return through OnSelSkill, which either updates the detail panel or
 * hands the index to the caller's callback. Forgetting a move asks for confirmation, removes the
 * move locally and on the server, then redraws the rows.
 */
using UnityEngine;
using LitJson;
using PokeMon;

/// <summary>
/// Pet skills.
/// </summary>
public class PetSkills : MonoBehaviour
{
	PetSkillInDlgPetDetail[] skills;
	/// <summary>
	/// Slots 0 to 3 hold the pet's moves and slot 4 a move being learned; rows index this array by
	/// their slot.
	/// </summary>
	public int[] arrSkId = new int[5];
	public UIButton btnForget;
	public UILabel labSkillType;
	public UISprite sprSkillType;
	public UILabel labSkillPower;
	public UILabel labSkillHitRate;
	public UILabel labSkillDesc;
	public GameObject skillContainer;
	public UISprite sprBg;

	public PetData curPet;
	public int curIdx;
	DelegateIntParam selCallback = null;
	bool bForFight = false;

	void Start()
	{
		btnForget.onClick.Add(new EventDelegate(OnForgetSkill));
		// The type label is disabled here, so the text ShowSkillInfo writes to it stays hidden and
		// only the sprite shows the type.
		sprSkillType.transform.localPosition = new Vector3(221, 0, 0);
		labSkillType.enabled = false;
	}
	
	void Update()
	{
	}

	public void SetPet(PetData pet, DelegateIntParam onSel, int skToLearn = 0, bool bForFightAction = false)
	{
		selCallback = onSel;
		bForFight = bForFightAction;
		if (bForFight)
		{
			transform.localPosition = new Vector3(0, 40, 0);
		}
		// Forgetting is offered only outside fights and while no move is being learned.
		btnForget.gameObject.SetActive(!bForFight && skToLearn == 0);
		// Entries past the pet's move count are cleared, so a reused panel keeps no earlier ids.
		System.Array.Clear(arrSkId, 0, arrSkId.Length);
		for (int i = 0; i < pet.skills.Length; ++i)
		{
			arrSkId[i] = pet.skills[i];
		}
		if (skToLearn > 0)
		{
			arrSkId[4] = skToLearn;
		}
		curPet = pet;
		// Rows are built only on the first call; the fifth row is shown only while a move is
		// being learned.
		if (skills == null)
		{
			skills = new PetSkillInDlgPetDetail[5];
			if (!bForFight)
			{
				// This shift happens only when the rows are first built, so it follows the
				// bForFight of that first call.
				skillContainer.transform.localPosition += new Vector3(0, -100, 0);
			}
			GameObject skillPrefab = Resources.Load("Dlg/Prefab/SkillInPetDetail") as GameObject;
			for (int i = 0; i < skills.Length; ++i)
			{
				GameObject skillObj = GameObject.Instantiate(skillPrefab) as GameObject;
				skillObj.transform.parent = skillContainer.transform;
				skillObj.transform.localScale = Vector3.one;
				// Rows are spaced 134 units down, and the fifth is shifted left: row 4 sits at
				// (-40, -536).
				skillObj.transform.localPosition = new Vector3(i < 4 ? 0 : -40, -(i * 134), 0);
				skills[i] = skillObj.GetComponent<PetSkillInDlgPetDetail>();
			}
		}
		skills[4].gameObject.SetActive(skToLearn > 0);
		for (int i = 0; i < (skToLearn > 0 ? 5 : 4); ++i)
		{
			skills[i].SetPetSkill(this, i, bForFight);
		}
		if (!bForFight)
		{
			ShowSkillInfo(0);
		}
	}

	public void OnSelSkill(int skillIdx)
	{
		// In a fight curIdx is set first, so the comparison below always matches and every tap
		// goes straight to the callback.
		if (bForFight)
		{
			curIdx = skillIdx;
		}
		// Outside a fight, a first tap on a row only shows its details; a second tap on the same
		// row calls the callback, or, if there is none, lets ShowSkillInfo toggle the panel.
		if (curIdx != skillIdx)
		{
			ShowSkillInfo(skillIdx);
		}
		else
		{
			if (selCallback != null)
			{
				selCallback(skillIdx);
			}
			else
			{
				ShowSkillInfo(skillIdx);
			}
		}
	}

	public void ShowSkillInfo(int skillIdx)
	{
		// A negative x means the detail panel has been slid away, so it slides back and the
		// details are refreshed. Otherwise showing the current index again slides it out to -400
		// and returns, so repeated calls with one index toggle it.
		if (sprBg.transform.localPosition.x < 0)
		{
			TweenPosition.Begin(sprBg.gameObject, 0.3f, Vector3.zero);
		}
		else if (curIdx == skillIdx)
		{
			TweenPosition.Begin(sprBg.gameObject, 0.3f, new Vector3(-400, 0, 0));
			return;
		}
		curIdx = skillIdx;
		SkillInfo skillInfo = SkillInfo.GetInfo(arrSkId[curIdx]);
		labSkillType.text = StrInfo.GetVal(skillInfo.tp);
		sprSkillType.spriteName = "sk_type_" + skillInfo.type_i.ToString();
		// A power or hit rate of zero or less is shown as "--".
		labSkillPower.text = skillInfo.power > 0 ? skillInfo.power.ToString() : "--";
		labSkillHitRate.text = skillInfo.hitrate > 0 ? skillInfo.hitrate.ToString() : "--";
		labSkillDesc.text = StrInfo.GetFormatVal(skillInfo.GetDesc());
		sprBg.spriteName = "attr" + skillInfo.attr_i.ToString("D2") + "-3";
	}

	void OnForgetSkill()
	{
		// A pet must keep at least one move, so the last one cannot be forgotten.
		if (curPet.SkillCount <= 1)
		{
			DlgMsg.Show(StrInfo.GetVal("keep_last_one"), 2, null);
			ResMgr.PlaySndForCond("界面点击错误");
		}
		else
		{
			SkillInfo sk = SkillInfo.GetInfo(arrSkId[curIdx]);
			DlgConfirm.Show(string.Format(StrInfo.GetVal("sure_forget_skill"), sk.GetName()), OnConfirmForgetSkill, null);
		}
	}

	void OnConfirmForgetSkill(object paramObj)
	{
		RemovePetSkill(curPet, arrSkId[curIdx]);
		// The redraw uses the default arguments: no learning slot and the non-fight layout,
		// matching the only place the forget button is shown.
		SetPet(curPet, selCallback);
	}

	/// <summary>
	/// The move is removed from the local pet before the request is sent, without waiting for a
	/// server reply.
	/// </summary>
	public static void RemovePetSkill(PetData curPet, int skillId)
	{
		curPet.RemoveSkill(skillId);
		JsonData req = new JsonData();
		req["pet"] = curPet.guid;
		req["skill"] = skillId;
		WorldProxy.instance.SendDataToServer("RemovePetSkill", req);
		ResMgr.PlaySndForCond("界面遗忘招式");
	}
}
