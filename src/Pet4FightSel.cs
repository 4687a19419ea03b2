/*
 * One slot in the in-fight pet selection list. It shows a PetData's icon, level, HP bar, sex,
 * state and held item, and it marks the dialog's selected pet and the pet now out in battle.
 * Tapping the slot passes the pet to the SetPet callback, and the change button forwards it to
 * OnChangePet. A null pet turns the slot into an empty frame that cannot be tapped.
 */
using UnityEngine;

public class Pet4FightSel : MonoBehaviour {
	public UISprite sprBg;
	public UISprite sprPet;
	public UILabel labLevel;
	public UILabel labName;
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
	public UIButton btnChangePet;
	public UILabel labInFight;

	public GameObject goItem;
	public GameObject goShine;
	
	[HideInInspector] public DlgFight_SelPet dlgPets;
	PokeMon.DelegateObjParam funcBack;
	public PokeMon.PetData myPet;

	// Use this for initialization
	void Start () {
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
		btnChangePet.onClick.Add(new EventDelegate(OnBtnChangePet));
	}
	
	void OnBtnChangePet() {
		dlgPets.OnChangePet(myPet);
	}
	
	void OnTap() {
		funcBack(myPet);
	}
	
	public void SetPet(PokeMon.PetData pet, PokeMon.DelegateObjParam callback, DlgFight_SelPet dlg) {
		dlgPets = dlg;
		funcBack = callback;
		myPet = pet;
		RefreshPet();
	}
	
	void RefreshPet() {
		if (myPet == null) {
			container.SetActive(false);
			sprBg.spriteName = "fight_spirt_empty";
			GetComponent<UIButton>().enabled = false;
			GetComponent<BoxCollider2D>().enabled = false;
		}
		else {
			gameObject.name = "p" + myPet.name;
			// Selection is decided by reference equality with the dialog's curPet.
			bool sel = dlgPets.curPet == myPet;
			container.SetActive(true);
			goShine.SetActive(myPet.sg > 0);
			sprSex.spriteName = PetDetail.petSexSprite[myPet.sex];
			sprBg.spriteName = myPet.Alive() ? "pokemon-05_02" : "spirt_red1";
			GetComponent<UIButton>().enabled = true;
			GetComponent<BoxCollider2D>().enabled = true;
			PetDetail.SetPetIcon(myPet, sprPet, 80);
			speEquip.SetActive(myPet.item > 0);
			goItem.SetActive(false);
			btnChangePet.gameObject.SetActive(false);
			// This is checked only during a fight: fighter 0 is taken as the player's, and a guid
			// match with its current pet shows the in-battle label.
			if (PokeMon.WorldProxy.instance.curFight != null) {
				PokeMon.FighterProxy myFighter = PokeMon.WorldProxy.instance.curFight.GetDownFighter(0);
				if (myFighter != null && myFighter.curPet != null && myPet.guid == myFighter.curPet.guid) {
					labInFight.enabled = true;
				}
				else {
					// The change button stays hidden here; only its label text is set.
					btnChangePet.GetComponentInChildren<UILabel>(true).text = PokeMon.StrInfo.GetVal("调换");
					labInFight.enabled = false;
				}
			}
			
			labName.text = myPet.GetName();
			labLevel.text = myPet.lv.ToString();
			labHpCur.text = myPet.hp.ToString() + "/";
			labHpMax.text = myPet.GetHpMax().ToString();
			// The HP ratio picks the bar colour: 20 of 100 HP gives 0.2 and red, 40 gives yellow,
			// and anything over half gives green.
			barHp.value = 1.0f * myPet.hp / myPet.GetHpMax();
			if (barHp.value <= 0.25f)
				sprBar.spriteName = "bar_red";
			else if (barHp.value <= 0.5f)
				sprBar.spriteName = "bar_yellow";
			else
				sprBar.spriteName = "bar_green";
			sprSel.SetActive(sel);
			
			PetDetail.SetPetState(myPet, sprState, labState, true);
		}
		
	}

	// Update is called once per frame
	void Update () {
	}
}
