/*
 * Fight dialog showing one team pet in a simple or a detailed panel, with toggles to switch
 * between pets and buttons to swap the pet in or to heal. Show calls InitData right after creating
 * the dialog. InitData stores the callback and pet and runs SetPet, which refreshes the panel and
 * decides which buttons are visible. Start runs later: it labels and checks the toggles, hides
 * slots without a pet and switches to the simple panel. Closing or swapping reports to the
 * callback, with null meaning no pet chosen.
 */
using UnityEngine;
using PokeMon;

public class DlgFight_SelPet2 : MonoBehaviour
{
	public PetData curPet;
	public UIToggle[] togsPets;
	public UIButton btnBack;
	public GameObject containerSkill;
	public UIButton btnChangePet;
	public UIButton btnHeal;
	public UIButton btnDetail;
	
	FightTeam team = null;
	public DlgFight_SelPet2_PanelDetail panelDetail;
	public DlgFight_SelPet2_PanelNormal panelNormal;
	public GameObject containerNormal;
	public GameObject containerDetail;
	
	int mode = 0;//0:简单 1：详细
	int petIdx;
	DelegateOnChoosePet callback = null;
	object callbackParam = null;
			
	// Use this for initialization
	void Start ()
	{
		btnBack.onClick.Add (new EventDelegate (OnBtnBack));
		btnChangePet.onClick.Add (new EventDelegate (OnBtnChangePet));
		btnHeal.onClick.Add (new EventDelegate (OnBtnHeal));
		btnDetail.onClick.Add (new EventDelegate (OnBtnDetail));
		
		int idx = 0;
		team = WorldProxy.instance.curFight.GetDownFighter (0).team;
		
		foreach (UIToggle tog in togsPets) {
			// The toggle's object name carries its slot index, which OnPetChanged parses back to
			// find the pet.
			tog.gameObject.name = idx.ToString ();
			PetData pet = null;
			if (team.pets.Count > idx) {
				pet = team.pets [idx];
			}
			if (pet == curPet) {
				tog.value = true;
			}
			tog.onChange.Add (new EventDelegate (OnPetChanged));
			tog.gameObject.SetActive (pet != null);
			if (pet != null) {
				if (pet.idex > 0) {
					// A pet with a nonzero idex uses a sprite named id-idex, so id 25 with idex 1
					// gives "25-1". Otherwise the sprite is named by the id alone.
					tog.GetComponent<UISprite> ().spriteName = pet.id.ToString () + "-" + pet.idex.ToString ();
				} else {
					tog.GetComponent<UISprite> ().spriteName = pet.id.ToString ();
				}
			}
			idx++;
		}
		ChangeMode (0);
	}
		
	void ChangeMode (int newMode)
	{
		mode = newMode;
		
		containerNormal.SetActive (mode == 0);
		containerDetail.SetActive (mode == 1);
		if (mode == 0) {
			panelNormal.Refresh (curPet);
		} else {
			panelDetail.Refresh (curPet);
		}
	}
	
	void OnBtnHeal ()
	{
		Destroy (gameObject);
		// Heal closes this dialog and opens item selection, with UIFight.cs.OnUseItemToPet
		// handling the chosen item.
		DlgFight_SelItem.Show (new DelegateOnSetUseItemParam (UIFight.cs.OnUseItemToPet), 1);
	}
		
	void OnBtnDetail ()
	{
		ChangeMode (1);
	}
		
	void OnPetChanged ()
	{
		// onChange fires for toggles turning off as well as on, so only the toggle that became
		// checked picks the pet.
		if (UIToggle.current.value) {
			//POS 0~6
			petIdx = System.Convert.ToInt32(UIToggle.current.name);
			if (curPet != team.pets [petIdx]) {
				SetPet (team.pets [petIdx]);
			}
		}
	}
		
	void OnBtnBack ()
	{
		// In detail mode, Back returns to the simple panel instead of closing.
		if (mode == 0) {
			Destroy (gameObject);
			if (callback != null) {
				callback (null, callbackParam);
			}
		} else {
			ChangeMode (0);
		}
		ResMgr.PlaySndForCond ("关闭界面");
	}
		
	void OnBtnChangePet ()
	{
		if (callback != null) {
			callback (curPet, callbackParam);
		}
		Destroy (gameObject);
		ResMgr.PlaySndForCond ("关闭界面");
	}
		
	void InitData (PetData pet, DelegateOnChoosePet cb, object cbParam)
	{
		callback = cb;
		callbackParam = cbParam;
		
		curPet = pet;
		btnChangePet.GetComponentInChildren<UILabel> ().text = StrInfo.GetVal ("调换");
		SetPet (pet);
	}
		
	void SetPet (PetData pet)
	{
		curPet = pet;
		if (mode == 0) {
			panelNormal.Refresh (curPet);
		} else {
			panelDetail.Refresh (curPet);
		}

		FighterProxy fp = WorldProxy.instance.curFight.GetDownFighter (0);
		
		// Swapping is offered only for a living pet that isn't already the active pet, or when no
		// pet is active.
		btnChangePet.gameObject.SetActive (curPet.Alive () && (fp.curPet == null || fp.curPet.guid != curPet.guid));
		// Heal needs a fight type ordered below PVP in EFightType, and both the shown pet and the
		// active pet must be alive.
		btnHeal.gameObject.SetActive (WorldProxy.instance.curFight.fightType < EFightType.PVP && curPet.Alive () && fp.curPet != null && fp.curPet.Alive ());
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	
	public static void Show (PetData pet, DelegateOnChoosePet cb, object cbParam)
	{
		GameObject go = DlgUtil.ShowDlg ("Dlg/Fight/DlgFight_SelPet2", true);
		DlgFight_SelPet2 dlg = go.GetComponent<DlgFight_SelPet2> ();
		dlg.InitData (pet, cb, cbParam);
	}
}
