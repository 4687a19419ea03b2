/*
 * Builds one pet entry for choosing which pet an item is used on. CreateOne instantiates the
 * prefab, parents and positions it, then calls SetPet before RefreshState, because RefreshState
 * reads the stored pet and item. A tap sends the pet and item to the stored callback. Without a
 * callback the entry is display-only and presses just toggle its highlight. RefreshState switches
 * between a skill-book layout, which shows whether the pet can learn the book's skill, and a
 * normal layout with name, level and HP.
 */
using UnityEngine;

using PokeMon;



//

//当物品去选定一个宠物的时候，要显示的宠物的view

//

public class PetAsItemTarget : MonoBehaviour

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

	
	public PetData myPet;
	PokeMon.ItemData myItem;

	private DelegateOnSetUseItemParam myCallback;


	
	// Use this for initialization
	void Start () {

		btnPet.onClick.Add(new EventDelegate(OnBtnPet));
	}

	void OnBtnPet()
	{
		// Passes null as the third argument; with no callback a tap does nothing.
		if(myCallback != null)
			myCallback(myPet, myItem, null);
	}

	void OnPress(bool bPress)
	{
		// Only entries without a callback use presses to redraw the selected look; with a callback
		// the tap goes to OnBtnPet instead.
		if(myCallback == null)
			this.RefreshState(bPress);
	}

	
	// Update is called once per frame
	void Update () {

	}

	public void SetPet(PetData pet, PokeMon.ItemData item, DelegateOnSetUseItemParam callback)
	{
		myPet = pet;
		myItem = item;
		myCallback = callback;
	}



	public void RefreshState(bool bSel)
	{
		// A null item counts as no skill book, so the normal layout is used.
		bool bIsSkillBook = (myItem != null) && (myItem.info.IsSkillBook());

		bg[0].SetActive(!bSel);
		bg[1].SetActive(bSel);

		labLearnSkill.gameObject.SetActive(bIsSkillBook);
		labName.gameObject.SetActive(bSel && ! bIsSkillBook);
		containerLeftLv.SetActive(bSel);
		containerRightLv.SetActive(!bSel && ! bIsSkillBook);

		hpBar.gameObject.SetActive(! bIsSkillBook);



		if(bIsSkillBook)
		{
			int nSkillId = myItem.info.sk;
			// A non-negative index means the pet already knows the skill; otherwise SkillBookRule
			// decides between learnable and not learnable.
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

		// The cast to float avoids integer division; for example 30 of 120 HP gives 0.25.
		hpBar.value = (myPet.hp / (float)myPet.GetHpMax());
		labHpCur.text = myPet.hp.ToString();
		labHpMax.text = "/" + myPet.GetHpMax().ToString();

		
		PetDetail.SetPetIcon(myPet, petIcon, 80);

		petSex.spriteName = PetDetail.petSexSprite[myPet.sex];
		sprSexSel.spriteName = PetDetail.petSexSprite[myPet.sex];

		petEquipment.SetActive(myPet.item > 0);

		PetDetail.SetPetState(myPet, sprPetState, labPetState, true);
	}

	public static PetAsItemTarget CreateOne(GameObject goParent, PetData pet, Vector3 pos, PokeMon.ItemData item, DelegateOnSetUseItemParam callback, bool sel)
	{
		GameObject prefabPetIcon = Resources.Load("Dlg/Prefab/PetAsItemTarget") as GameObject;
		GameObject go = GameObject.Instantiate(prefabPetIcon) as GameObject;
		go.transform.parent = goParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = pos;

		PetAsItemTarget comp = go.GetComponent<PetAsItemTarget>();
		comp.SetPet(pet, item, callback);
		comp.RefreshState(sel);

		// Without a callback the button is disabled, and a pre-selected entry also loses its
		// collider, so it can no longer be pressed.
		if(callback == null)
		{
			go.GetComponent<UIButton>().enabled = false;
			if(sel)
				go.GetComponent<Collider2D>().enabled = false;
		}

		return comp;
	}

}
