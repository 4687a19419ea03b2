/*
 * One row in the handbook search results, showing a pet's id, name and icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class HandbookSearchResultItem : MonoBehaviour {
	public UILabel labId;
	public UILabel labName;
	public UILabel labDesc;
	public UISprite sprIcon;
	public UISprite sprBall;

	PokeMon.PetInfo myPet;

	List<PokeMon.PetInfo> listPet;

	// Use this for initialization
	void Start () {
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapItem));
	}
	
	void OnTapItem() {
		PokeMon.Pet_History ph = PokeMon.WorldProxy.instance.mainRole.petHistoryMgr.FindById(myPet.id);
		if (ph == null)
			return;
		// Pets with no history ignore the tap; otherwise the detail dialog opens with this pet and
		// the whole result list.
		DlgHandbookDetail.Show(myPet, listPet);

	}
	
	public void SetItem(PokeMon.PetInfo pet, List<PokeMon.PetInfo> listRes)
	{
		myPet = pet;
		listPet = listRes;
		// D3 pads the id to three digits, so 25 becomes 025.
		labId.text = myPet.id.ToString("D3");
		labName.text = myPet.GetName();
		labDesc.text = string.Empty; 
		PetDetail.SetPetIcon(pet, sprIcon, 80);
	}

	// Update is called once per frame
	void Update () {
	}
}
