/*
 * Fills the simple pet panel with four skill rows, the held item, name, two element types, status,
 * sex, level, and HP and EXP bars. Each skill row gets the raw skill id from the pet's skill
 * slots, and a row given id 0 hides itself.
 */
using UnityEngine;
using PokeMon;

public class DlgFight_SelPet2_PanelNormal : MonoBehaviour
{
	public DlgFight_SelPet2_Skill[] skills;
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
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void Refresh (PetData curPet)
	{
		for (int i = 0; i < 4; i++) {
			skills [i].SetSkill (curPet, curPet.skills [i]);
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
		// The active pet of the first down fighter uses the fighter's max HP, so its bar matches
		// the value the fight applies.
		if (curPet == WorldProxy.instance.curFight.GetDownFighter (0).curPet) {
			maxHp = WorldProxy.instance.curFight.GetDownFighter (0).GetHpMax ();	
		}
		labMaxHp.text = "/" + maxHp.ToString ();
		// The 1f factor keeps the ratio fractional; for example, 45 of 60 HP gives 0.75.
		barHp.value = curPet.hp * 1f / maxHp;
		barExp.value = curPet.exp * 1f / curPet.GetExpLevelUp ();
	}
}
