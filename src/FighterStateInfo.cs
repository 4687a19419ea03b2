using UnityEngine;
using PokeMon;

/// <summary>
/// The state box of one fighter in a fight: its pet's name, level, sex, HP and experience, the
/// pet's status, one ball per pet of its team, the countdowns of a timed fight and a short
/// notice when a special attribute takes effect. Exact HP and experience are shown only for the
/// monitored side.
/// </summary>
public class FighterStateInfo : MonoBehaviour
{
	public UILabel labName;
	public UILabel labLevel;
	public UISprite sprSex;
	public UIProgressBar barHp;
	public UILabel labHp;
	public UIProgressBar barExp;
	public UISprite sprState;
	public UILabel labState;
	public UISprite[] sprBalls;		// 队伍中每只宠物一个球
	public UILabel labTime;			// 战斗倒计时
	public UILabel labRoundTime;	// 回合倒计时
	public UILabel labSpecAttr;		// 特性发动提示

	FighterProxy myFighter;

	/// <summary>
	/// Seconds the special attribute notice stays up.
	/// </summary>
	const float specAttrShowTime = 1.5f;

	bool MySideMonitored()
	{
		return myFighter.mySide == myFighter.myFight.monitorFightSide;
	}

	public void SetFighter(FighterProxy fighter)
	{
		myFighter = fighter;
		RefreshAll();
	}

	public void RefreshAll()
	{
		if (myFighter == null)
		{
			return;
		}
		if (myFighter.curPet == null)
		{
			SetFighterNoPet();
			RefreshBalls();
			RefreshTime();
			return;
		}
		PetData pet = myFighter.curPet;
		labName.text = pet.GetName();
		// Levels above 100 are shown as "???", as in the fighter detail dialog.
		labLevel.text = pet.lv > 100 ? "???" : "Lv" + pet.lv.ToString();
		PetDetail.SetPetSex(pet, sprSex);
		DeltaHp();
		barExp.gameObject.SetActive(MySideMonitored());
		barExp.value = pet.exp * 1.0f / pet.GetExpLevelUp();
		RefreshYc();
		RefreshBalls();
		RefreshTime();
	}

	/// <summary>
	/// The bar turns red at a quarter of the HP or less and yellow at a half or less.
	/// </summary>
	public void DeltaHp()
	{
		if (myFighter == null || myFighter.curPet == null)
		{
			return;
		}
		barHp.value = myFighter.curPet.hp * 1.0f / myFighter.GetHpMax();
		UISprite spr = barHp.foregroundWidget.GetComponent<UISprite>();
		if (barHp.value <= 0.25f)
			spr.spriteName = "fight_blood_red";
		else if (barHp.value <= 0.5f)
			spr.spriteName = "fight_blood_yellow";
		else
			spr.spriteName = "fight_blood_green";
		if (MySideMonitored())
		{
			labHp.text = myFighter.curPet.hp.ToString() + "/" + myFighter.GetHpMax().ToString();
		}
		else
		{
			labHp.text = string.Empty;
		}
		// Fainting shows in the status tag.
		RefreshYc();
	}

	/// <summary>
	/// Experience gained in this fight; the bar fills to the level-up amount and stops there.
	/// </summary>
	public void DeltaExp(float exp)
	{
		if (myFighter == null || myFighter.curPet == null)
		{
			return;
		}
		barExp.value = Mathf.Min(1f, barExp.value + exp / myFighter.curPet.GetExpLevelUp());
	}

	public void RefreshYc()
	{
		if (myFighter == null || myFighter.curPet == null)
		{
			sprState.gameObject.SetActive(false);
			return;
		}
		PetDetail.SetPetState(myFighter.curPet, sprState, labState, true);
	}

	/// <summary>
	/// One ball per slot: a pet that is up, one with a status, a fainted one, or an empty slot.
	/// </summary>
	public void RefreshBalls()
	{
		if (myFighter == null || sprBalls == null)
		{
			return;
		}
		for (int i = 0; i < sprBalls.Length; i++)
		{
			if (i < myFighter.team.pets.Count)
			{
				PetData pet = myFighter.team.pets[i];
				if (!pet.Alive())
					sprBalls[i].spriteName = "fight_ball_dead";
				else if (pet.yc != 0)
					sprBalls[i].spriteName = "fight_ball_state";
				else
					sprBalls[i].spriteName = "fight_ball_normal";
			}
			else
			{
				sprBalls[i].spriteName = "fight_ball_empty";
			}
		}
	}

	/// <summary>
	/// Only a timed fight (fightType 2) has countdowns; otherwise the labels are blank.
	/// </summary>
	public void RefreshTime()
	{
		if (myFighter == null)
		{
			return;
		}
		if (myFighter.myFight.fightType == 2)
		{
			labTime.text = myFighter.myFight.GetSideTimeStr(myFighter.myPos);
			labRoundTime.text = myFighter.myFight.GetSideRoundTimeStr(myFighter.myPos);
		}
		else
		{
			labTime.text = string.Empty;
			labRoundTime.text = string.Empty;
		}
	}

	public void ShowSpecAttrEffect(int specAttr)
	{
		labSpecAttr.text = SpecAttrInfo.GetInfo(specAttr).GetName();
		labSpecAttr.gameObject.SetActive(true);
		CancelInvoke("HideSpecAttr");
		Invoke("HideSpecAttr", specAttrShowTime);
	}

	void HideSpecAttr()
	{
		labSpecAttr.gameObject.SetActive(false);
	}

	/// <summary>
	/// The pet has left the field: its name, level, bars and status are cleared until the next
	/// pet comes in.
	/// </summary>
	public void SetFighterNoPet()
	{
		labName.text = string.Empty;
		labLevel.text = string.Empty;
		sprSex.spriteName = string.Empty;
		barHp.value = 0f;
		labHp.text = string.Empty;
		barExp.value = 0f;
		sprState.gameObject.SetActive(false);
	}
}
