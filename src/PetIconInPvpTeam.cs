using UnityEngine;

public class PetIconInPvpTeam : MonoBehaviour {
	public UISprite sprPet;
	public UILabel labLv;
	public UISprite sprEq;
	// Use this for initialization
	void Start () {
	}

	public void SetPet(PokeMon.PetData pet)
	{
        PetDetail.SetPetIcon(pet, sprPet, 160);
		// The equipment marker shows only when the item id is above zero.
		sprEq.enabled = pet.item > 0;
		labLv.text = "Lv." + pet.lv.ToString();
	}

	// Update is called once per frame
	void Update () {
	
	}
}
