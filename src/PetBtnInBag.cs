/*
 * Draws one pet slot in the bag dialog and routes its taps. SetPet stores the owning DlgPetsInBag,
 * a tap callback and the pet, then redraws the slot through RefreshPet. A tap on the slot calls
 * the callback with the pet, while the change and dismiss buttons call back into the dialog. The
 * look follows the dialog's state: its current pet sets the selection mark, and its callback
 * decides between a choose button and item drag.
 */
using UnityEngine;

using PokeMon;



public class PetBtnInBag : MonoBehaviour
{
	public UISprite sprBg;

	public UISprite sprPet;
	public UILabel  labLevel;
	public UILabel  labName;
	public UILabel labHpCur;
	public UILabel labHpMax;
	public UIProgressBar barHp;

	public UISprite sprBar;

	public UISprite sprSex;

	public GameObject sprSel;
	public GameObject container;

	public GameObject speEquip;

	public UISprite sprState;

	public UILabel labState;

	public UIButton  btnChangePet;


	public UILabel labInFight;
	public GameObject goItem;

	public GameObject goShine;

	public UIButton btnDismiss;

	public DlgPetsInBag dlgPets;

	DelegateObjParam funcBack;
	
	public PetData myPet;

	void Start()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));

		btnChangePet.onClick.Add(new EventDelegate(OnBtnChangePet));

		btnDismiss.onClick.Add(new EventDelegate(OnBtnDismiss));

		// Outside the editor the dismiss button is always hidden.
		if(! Application.isEditor)
			btnDismiss.gameObject.SetActive(false);
	}


	void OnBtnDismiss()
	{
		dlgPets.OnDismissPet(myPet);
	}
	
	void  OnBtnChangePet()
	{
		dlgPets.OnChangePet(myPet);
	}

	void OnTap()
	{
		funcBack(myPet);
	}

	public void SetPet(PetData pet, DelegateObjParam callback, DlgPetsInBag dlg)
	{
		dlgPets = dlg;
		funcBack = callback;
		myPet = pet;

		RefreshPet();
	}



	// 刷新数据窗口,主要是刷新是否

	void RefreshPet()
	{

		// A null pet marks an empty slot: contents are hidden, and both button and collider are
		// disabled so it cannot be tapped.
		if(myPet == null)
		{
			container.SetActive(false);
			sprBg.spriteName = "pokemon-05_01";
			sprBg.MakePixelPerfect();
			GetComponent<UIButton>().enabled = false;

			GetComponent<UnityEngine.BoxCollider2D>().enabled = false;

			return;
		}

		gameObject.name = "p" + myPet.name;

		// A reference comparison with the dialog's current pet decides the selection mark.
		bool bSel = (dlgPets.curPet == myPet);

		container.SetActive(true);

		goShine.SetActive(myPet.sg > 0);

		sprSex.spriteName = PetDetail.petSexSprite[myPet.sex];
		sprSex.MakePixelPerfect();

		sprBg.spriteName = myPet.Alive() ? "pokemon-05_02" : "spirt_red1";
		GetComponent<UIButton>().enabled = true;
		GetComponent<UnityEngine.BoxCollider2D>().enabled = true;

		PetDetail.SetPetIcon(myPet, sprPet, 120);

		speEquip.SetActive(myPet.item > 0);

		// When the dialog has a callback, the slot offers the change button and disables pet
		// drag-and-drop; otherwise the item drag area is refreshed instead.
		if(dlgPets.callback != null )
		{
			goItem.SetActive(false);
			btnChangePet.gameObject.SetActive(true);
			labInFight.enabled = false;

			btnChangePet.GetComponentInChildren<UILabel>().text =  StrInfo.GetVal("选定");	// 选为作战宠物

			GetComponentInChildren<DragDropMyPet>().enabled = false;
		}
		else
		{
			btnChangePet.gameObject.SetActive(false);
			labInFight.enabled = false;
			speEquip.SetActive(myPet.item > 0);

			goItem.GetComponent<DragDropPetItem>().Refresh();
		}

		labName.text = myPet.GetName();
		labLevel.text = myPet.lv.ToString();

		labHpCur.text = myPet.hp.ToString() + "/";
		labHpMax.text = myPet.GetHpMax().ToString();

		barHp.value = (1f * myPet.hp ) / myPet.GetHpMax();

		// For example 30 of 100 HP gives 0.3, which is yellow; 0.25 or less is red and above half
		// is green.
		if(barHp.value <= 0.25f)
			sprBar.spriteName = "bar_red";
		else if(barHp.value <= 0.5f)
			sprBar.spriteName = "bar_yellow";
		else
			sprBar.spriteName = "bar_green";


		sprSel.SetActive(bSel);

		PetDetail.SetPetState(myPet, sprState, labState);
	}


	// Update is called once per frame
	void Update () {
	
	}

}
