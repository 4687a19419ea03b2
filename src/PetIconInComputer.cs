/*
 * Shows a pet as a compact storage icon, scaled to at most 80, with an equipment mark when it
 * holds an item and its level.
 */
using UnityEngine;

using PokeMon;



public class PetIconInComputer : MonoBehaviour
{

	public UISprite sprIcon;
	public UISprite sprEq;

	public UILabel labLv;


	// Use this for initialization
	void Start () {
	
	}

	public void SetPet(PetData pet)
	{
		PetDetail.SetPetIcon(pet, sprIcon, 80);
		sprEq.enabled = pet.item > 0;
		labLv.text = "Lv." + pet.lv.ToString();
	}

}
