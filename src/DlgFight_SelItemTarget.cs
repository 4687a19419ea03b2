/*
 * Shows the player's fight team as a column of buttons so the player can pick which pet an item is
 * used on. ShowFor creates the dialog under the fight monitor and stores the item, the callback
 * and the preselected pet; Start then builds one button per pet. BuildList compares each pet's
 * guid with the preselected pet, so that pet must already be set. A tap on a pet that isn't
 * selected only moves the highlight, and a second tap on the same pet fires the callback and
 * closes the dialog.
 */
using UnityEngine;
using LitJson;
using PokeMon;
using System.Collections.Generic;

public class DlgFight_SelItemTarget : MonoBehaviour
{
	public UILabel labTarget;
	public GameObject containerPets;
	public UIButton btnBack;
	
	private PetData selPet = null;
	private ItemData myItem = null;
	private DelegateOnSetUseItemParam myCallback = null;
	List<PetAsItemTarget> petBtns = new List<PetAsItemTarget>();
	void Start ()
	{
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		labTarget.text = StrInfo.GetVal ("要用于哪只精灵？");
		BuildList ();
	}
		
	void OnBtnBack ()
	{
		Destroy (gameObject);
		ResMgr.PlaySndForCond ("关闭界面");
	}
		
	void Update ()
	{
	
	}
		
	public void OnTapPet (PetData pet, ItemData item, JsonData json)
	{
		// Selection takes two taps: the first tap on a pet selects it and redraws the highlights,
		// and a repeat tap on that same pet confirms the choice.
		if (selPet == pet) {
			myCallback (pet, item, json);
			OnBtnBack ();
		} else {
			selPet = pet;
			Refresh ();
		}
	}
		
	public void BuildList ()
	{
		int idx = 0;
		foreach (PetData pet in WorldProxy.instance.curFight.myFighter.team.pets) {
			// Buttons stack downward 100 units apart from y = 250: the first pet sits at 250, the
			// second at 150 and the third at 50.
			PetAsItemTarget petBtn = PetAsItemTarget.CreateOne (containerPets, pet, new Vector3 (0, 250 - idx * 100), myItem, new DelegateOnSetUseItemParam (OnTapPet), pet.guid == selPet.guid);
			petBtns.Add (petBtn);
			idx++;
		}
	}
		
	public void Refresh ()
	{
		foreach (PetAsItemTarget petBtn in petBtns) {
			// The highlight is chosen by reference equality with selPet, while BuildList compares
			// by guid.
			petBtn.RefreshState (petBtn.myPet == selPet);
		}
	}
		
	public static void ShowFor (ItemData item, PetData curSel, DelegateOnSetUseItemParam callback)
	{
		GameObject go = DlgUtil.ShowDlg ("Dlg/Fight/DlgFight_SelItemTarget", true);
		go.transform.parent = FightMonitor.cs.transform;
		DlgFight_SelItemTarget dlg = go.GetComponent<DlgFight_SelItemTarget> ();
		dlg.myItem = item;
		dlg.myCallback = callback;
		dlg.selPet = curSel;
	}
}
