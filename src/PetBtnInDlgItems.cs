/*
 * Draws one pet entry inside the item dialog. On every RefreshState it reads both the selected pet
 * and the current item from DlgItems rather than storing them, so a refresh after either one
 * changes updates the entry. Taps are forwarded to DlgItems_SelPet.OnTapPet. For a skill-book item
 * the entry shows whether the pet knows or can learn the skill; for other items it shows name,
 * level and HP.
 */
using UnityEngine;

using PokeMon;



public class PetBtnInDlgItems : MonoBehaviour
{
	public UIButton btnPet;
	public UISprite petIcon;
	public UISprite petSex;
	public GameObject petEquipment;
	public UILabel  labLevel;
	public UILabel  labLevel1;
	public UILabel  labName;
	public UIProgressBar hpBar;
	public UISprite sprPetState;
	public UILabel  labPetState;

	public UILabel labLearnSkill;

	public GameObject containerLeftLv;
	public GameObject containerRightLv;

	public GameObject[] bg;

	public UILabel labHpCur;

	public UILabel labHpMax;

	public UISprite sprSexSel;

	
	private PetData myPet;

	private DlgItems_SelPet dlg;

	private DlgItems dlgItems;
	// Use this for initialization
	void Start () {

		btnPet.onClick.Add(new EventDelegate(OnBtnPet));
	}

	void OnBtnPet()
	{

		dlg.OnTapPet(myPet);
	}

	public void SetPet(DlgItems_SelPet dlgParent, DlgItems dlgItem, PetData pet)
	{
		// Only stores references; RefreshState must be called afterwards to draw anything.
		myPet = pet;
		dlg = dlgParent;
		dlgItems = dlgItem;
	}

	public void RefreshState()
	{
		// Selection is a reference comparison with the dialog's current pet.
		bool bSel = (dlgItems.curPet == myPet);

		bool bIsSkillBook = (dlgItems.curItem != null) && (dlgItems.curItem.info.IsSkillBook());

		bg[0].SetActive(!bSel);
		bg[1].SetActive(bSel);

		labLearnSkill.gameObject.SetActive(bIsSkillBook);
		labName.gameObject.SetActive(bSel && ! bIsSkillBook);
		containerLeftLv.SetActive(bSel);
		containerRightLv.SetActive(!bSel && ! bIsSkillBook);

		hpBar.gameObject.SetActive(! bIsSkillBook);




		if(bIsSkillBook)
		{
			int nSkillId = dlgItems.curItem.info.sk;
			int idx = myPet.GetSkillIdx(nSkillId);
			if(idx >=0 )
			{
				labLearnSkill.text = StrInfo.GetVal("已学会");
			}
			else if(SkillBookRule.BeValid(myPet.id, myPet.idex, nSkillId))
			{
				labLearnSkill.text = StrInfo.GetVal("能学习");
			}
			else
				labLearnSkill.text = StrInfo.GetVal("不能学");

		}


		labName.text = myPet.GetName();
		labLevel.text = myPet.lv.ToString();
		labLevel1.text = myPet.lv.ToString();

		hpBar.value = (myPet.hp / (float)myPet.GetHpMax());
		labHpCur.text = myPet.hp.ToString();
		labHpMax.text = "/" + myPet.GetHpMax().ToString();

		PetDetail.SetPetIcon(myPet, petIcon, 80);

		// The sex icon is always hidden here, even though its sprite is still set.
		petSex.gameObject.SetActive(false);
		petSex.spriteName = PetDetail.petSexSprite[myPet.sex];
		sprSexSel.spriteName = PetDetail.petSexSprite[myPet.sex];

		petEquipment.SetActive(myPet.item > 0);

		sprPetState.gameObject.SetActive(false);
			// 只有濒死才显示
		if(myPet.hp <= 0)
		{
			sprPetState.gameObject.SetActive(true);
			sprPetState.spriteName = "tag_01_01";
			labPetState.text = StrInfo.GetVal("濒死");
		}

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
