/*
 * Shows a pet's four skill slots. Each nonzero skill id gets its name and a background sprite
 * named from the skill's attribute (attribute 7 gives "attr07"), while empty slots hide their
 * label.
 */
using UnityEngine;
using PokeMon;

public class PetSkillsMini : MonoBehaviour {
	public UILabel[] labNames;
	public UISprite[] sprBg;
	// Use this for initialization
	void Start () {
	}
	
	public void SetPet (PetData pet) {
		for(int i=0;i<4;i++)
		{
			this.labNames[i].gameObject.SetActive(pet.skills[i] > 0);
			if (pet.skills[i] > 0)
            {
                SkillInfo info = SkillInfo.GetInfo(pet.skills[i]);
                labNames[i].text = info.GetName();
                sprBg[i].spriteName = "attr" + info.attr_i.ToString("D2");
            }
		}
	}
}
