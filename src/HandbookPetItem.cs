/*
 * Shows one cell of the global handbook grid and handles taps on it. The first tap selects the
 * cell through DlgHandbookGlobal. A second tap on the already selected cell opens the detail
 * dialog, but only when the pet has a history.
 */
using UnityEngine;

public class HandbookPetItem : MonoBehaviour {
	public UILabel labId;
	public UILabel labName;
	public UISprite sprHave;  //in color
	public UISprite sprPet;
	public UISprite sprUnknown;  //in gray
	public UISprite sprSel; 

	[HideInInspector] public PokeMon.PetInfo myPet;
	DlgHandbookGlobal dlg;
	public PokeMon.Pet_History ph;

	// Use this for initialization
	void Start () {
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}
	
	void OnTap() {
		if (this == dlg.curSel) {
			if (ph != null) {
				DlgHandbookDetail.Show(myPet, null);
			}
		} else {
			dlg.SetCurSel(this);
		}
	}

	public void SetPet(PokeMon.PetInfo pet, DlgHandbookGlobal dlgParent)
	{
		myPet = pet;
		dlg = dlgParent;
		labId.text = pet.id.ToString("D3");
		// A null history means the pet was never met: the name and icon stay blank and only the
		// gray unknown sprite shows. An empty record list gives the gray ball.
		ph = PokeMon.WorldProxy.instance.mainRole.petHistoryMgr.FindById(pet.id);
		labName.text = ph == null ? string.Empty : pet.GetName();
		sprUnknown.enabled = ph == null;
		sprHave.enabled = ph != null;

		if (ph != null) {
			if (ph.listData.Count > 0) {
				sprHave.spriteName = "handbook_ball";
			}
			else {
				sprHave.spriteName = "handbook_ball_gray";
			}
			PetDetail.SetPetIcon(pet, sprPet, 60);
			GetComponent<UIButton>().defaultColor = Color.white;
		} else {
			sprPet.spriteName = string.Empty;
		}

		sprSel.enabled = this == dlg.curSel;
	}
}
