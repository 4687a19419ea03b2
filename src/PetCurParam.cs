/*
 * Fills a pet stats panel from one PetData: icon, name, level, HP and experience bars and numbers,
 * one or two element attributes, and five combat stats. All of this happens in SetPet. Start and
 * Update are empty, so the panel changes only when SetPet is called again.
 */
using UnityEngine;

public class PetCurParam : MonoBehaviour
{
	public UISprite sprIcon;
	public UILabel labName;
	public UILabel labAttr0;
	public UILabel labAttr1;
	public UISprite sprAttr0;
	public UISprite sprAttr1;
	public UILabel labLv;
	public UISprite sprSex;
	public UILabel labCurHp;
	public UILabel labMaxHp;
	public UIProgressBar barHp;
	public UIProgressBar barExp;

	public UILabel[] labParams;
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void SetPet(PokeMon.PetData pet)
	{
		PetDetail.SetPetIcon(pet, sprIcon, 80);
		// Both bars take a 0..1 fraction of current over maximum, e.g. hp 30 of max 120 gives
		// 0.25.
		barExp.value = (float)pet.exp / (float)pet.GetExpLevelUp();
		barHp.value = (float)pet.hp / (float)pet.GetHpMax();
		labName.text = pet.GetName();
		labAttr0.text = PokeMon.AttrInfo.GetInfo(pet.info.attr_i[0]).GetName();
		// Sprite names pad the attribute id to two digits, so attribute 3 becomes "attr03-1".
		sprAttr0.spriteName = "attr" + pet.info.attr_i[0].ToString("D2") + "-1";
		// A second attribute id of zero or less means the pet has one attribute, so the second
		// sprite is hidden.
		if (pet.info.attr_i[1] > 0)
		{
			sprAttr1.gameObject.SetActive(true);
			sprAttr1.spriteName = "attr" + pet.info.attr_i[1].ToString("D2") + "-1";
			labAttr1.text = PokeMon.AttrInfo.GetInfo(pet.info.attr_i[1]).GetName();
		}
		else
		{
			sprAttr1.gameObject.SetActive(false);
		}
		labLv.text = pet.lv.ToString();
		labCurHp.text = pet.hp.ToString();
		labMaxHp.text = "/" + pet.GetHpMax().ToString();

		// labParams needs at least five entries, in the order attack, defence, special attack,
		// special defence, speed.
		labParams[0].text = pet.GetAttack().ToString();
		labParams[1].text = pet.GetDefence().ToString();
		labParams[2].text = pet.GetSpecAttack().ToString();
		labParams[3].text = pet.GetSpecDefence().ToString();
		labParams[4].text = pet.GetSpeed().ToString();
	}
	
}
