/*
 * Fills a fight skill button from one pet skill slot, hiding the contents for an empty slot and
 * coloring the PP text by how much is left.
 */
using UnityEngine;
using PokeMon;

public class SkillBtnInFight : MonoBehaviour {

	public UILabel	labSkillName;
	public UILabel	labSkillAttr;
	public UILabel	labPP;
	public UISprite	sprBg;
	public UISprite	sprAttr;
	public GameObject	goContainer;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetPetSkill(PetData pet, int skillIdx) {
		int skillId = pet.skills[skillIdx];
		if(skillId == 0) {
			sprBg.spriteName = "empty";
			goContainer.SetActive(false);
			return;
		}
		goContainer.SetActive(true);
		SkillInfo skill = pet.GetSkill(skillId);
		labSkillName.text = skill.GetName();
		sprBg.spriteName = "attr" + skill.attr_i.ToString("D2");

		PetDetail.SetAttr(skill.attr_i, sprAttr, labSkillAttr);

		// pp
		int pp = pet.ppRemain[skillIdx];
		int maxpp = pet.ppMax[skillIdx];
		string ppc = string.Empty;
		// Thresholds use the skill's base pp with integer division, e.g. base 10: 0 is red, 1 to 3
		// orange, 4 or 5 yellow, above that no color.
		if(pp <= 0) {
			ppc = "[FF0000]";
		} else if(pp <= skill.pp / 3) {
			ppc = "[EA9B0E]";
		} else if(pp <= skill.pp / 2) {
			ppc = "[ffff00]";
		}
		labPP.text = "PP " + ppc + pp + "[ffffff]/" + ppc + maxpp;
	}
}
