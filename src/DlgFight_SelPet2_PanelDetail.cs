/*
 * Fills the detailed pet panel. Refresh writes four skill buttons, the held item, name, two
 * element types, status, sex, level, HP and EXP bars and five stat values. Refresh stores the pet
 * that the item and special-attribute tip buttons later describe, so those buttons rely on Refresh
 * having run first.
 */
using UnityEngine;
using PokeMon;

public class DlgFight_SelPet2_PanelDetail : MonoBehaviour
{
	public SkillBtnInFight[] skills;
	public GameObject goItem;
	public UILabel labItem;
	public UILabel labName;
	public UISprite sprAttr1;
	public UISprite sprAttr2;
	public UILabel labAttr1;
	public UILabel labAttr2;
	public UILabel labLv;
	public UILabel labCurHp;
	public UILabel labMaxHp;
	public UIProgressBar barHp;
	public UIProgressBar barExp;
	public UISprite sprBuff;
	public UILabel labBuff;
	public UISprite sprSex;
	public UIButton btnSpecAttr;
	public UILabel labSpecAttr;
	public UIButton btnItemTip;
	
	public UILabel [] labParams;
	
	private PetData curPet;
	// Use this for initialization
	void Start ()
	{
		btnItemTip.onClick.Add (new EventDelegate (OnBtnItemTip));
		btnSpecAttr.onClick.Add (new EventDelegate (OnBtnSpecAttr));
	}
		
	void OnBtnItemTip ()
	{
		DlgTips.Show (curPet.itemName, curPet.itemInfo.GetDesc ());
	}
		
	void OnBtnSpecAttr ()
	{
		DlgTips.Show (curPet.SpecAttrName, SpecAttrInfo.GetInfo (curPet.tx).GetDesc ());
	}
		
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void Refresh (PetData pet)
	{
		curPet = pet;
		// Exactly four skill slots are filled, so the skills array needs at least four entries.
		for (int i = 0; i < 4; i++) {
			skills [i].SetPetSkill (curPet, i);
		}
		goItem.SetActive (curPet.item > 0);
		labItem.text = curPet.itemName;
		labName.text = curPet.GetName ();
		PetDetail.SetAttr (curPet.info.attr_i [0], sprAttr1, labAttr1);
		PetDetail.SetAttr (curPet.info.attr_i [1], sprAttr2, labAttr2);
		PetDetail.SetPetState (curPet, sprBuff, labBuff, true);
		PetDetail.SetPetSex (curPet, sprSex);
		labLv.text = curPet.lv.ToString ();
		labCurHp.text = curPet.hp.ToString ();
		int maxHp = curPet.GetHpMax ();
		// For the first down fighter's active pet, max HP comes from the fighter instead of the
		// pet. With 30 HP and a fighter maximum of 60, the bar shows 0.5.
		if (curPet == WorldProxy.instance.curFight.GetDownFighter (0).curPet) {
			maxHp = WorldProxy.instance.curFight.GetDownFighter (0).GetHpMax ();	
		}
		labMaxHp.text = "/" + maxHp.ToString ();
		// Multiplying by 1f forces float division; integer division would give 0 for any HP below
		// the maximum.
		barHp.value = curPet.hp * 1f / maxHp;
		barExp.value = curPet.exp * 1f / curPet.GetExpLevelUp ();
		
		labSpecAttr.text = curPet.SpecAttrName;
		
		//能力评价
		labParams[0].text = curPet.GetAttack().ToString();
		labParams[1].text = curPet.GetDefence().ToString();
		labParams[2].text = curPet.GetSpecAttack().ToString();
		labParams[3].text = curPet.GetSpecDefence().ToString();
		labParams[4].text = curPet.GetSpeed().ToString();
	}
}
