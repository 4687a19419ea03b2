/*
 * Draws one skill row: name, element type and a label that rates the skill against the opponent.
 * Skill id 0 hides the row. The rating multiplies the skill element's rate against each of the two
 * element types of the first up fighter's current pet, then sorts the product into four bands.
 */
using UnityEngine;
using PokeMon;

public class DlgFight_SelPet2_Skill : MonoBehaviour
{
	public UISprite sprAttr;
	public UILabel labAttr;
	public UILabel labName;
	public UILabel labEffect;
	public UISprite sprEffect;
	public GameObject container;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void SetSkill (PetData pet, int skId)
	{
		if (skId == 0) {
			container.SetActive (false);
			return;
		} else {
			container.SetActive (true);
		}
		
		SkillInfo info = SkillInfo.GetInfo (skId);
		labName.text = info.GetName ();
		PetDetail.SetAttr (info.attr_i, sprAttr, labAttr);
		// The rating is hidden for skills with type_i 2, and when the player property UiSkEff is
		// 0.
		if (info.type_i == 2 || WorldProxy.instance.mainRole.propMgr.GetPropInt ("UiSkEff") == 0) {
			labEffect.text = "";
			sprEffect.enabled = false;
		} else {
			sprEffect.enabled = true;
			PetData target = WorldProxy.instance.curFight.GetUpFighter (0).curPet;
			
			double rate1 = AttrInfo.GetRate (info.attr, target.info.attr [0]);
			double rate2 = AttrInfo.GetRate (info.attr, target.info.attr [1]);
			print ("xiangke=" + rate1 + "," + rate2);
			
			// Combined rate examples: 2 × 0.5 = 1 rates as normal, 2 × 2 = 4 as high, and any 0
			// factor gives no effect.
			rate1 *= rate2;
			
			// Bands: below 0.1 no effect, below 0.9 low, above 1.1 high, and 0.9 to 1.1 inclusive
			// normal; each band sets its own gradient.
			if (rate1 < 0.1f) {
                labEffect.gradientTop = new Color(0.85490197f, 0.20392157f, 0.20392157f);
				labEffect.gradientBottom = new Color(0.59607846f, 0.11764706f, 0.11764706f);
				labEffect.applyGradient = true;
				labEffect.text = StrInfo.GetVal ("no_effect");
			} else if (rate1 < 0.9f) {
				labEffect.gradientTop = new Color(0.7529412f, 0.84705883f, 0.99607843f);
				labEffect.gradientBottom = new Color(0.6156863f, 0.5137255f, 0.8f);
				labEffect.applyGradient = true;
				labEffect.text = StrInfo.GetVal ("low_effect");
			} else if (rate1 > 1.1f) {
				labEffect.gradientTop = new Color(0.8666667f, 0.8117647f, 0.5137255f);
				labEffect.gradientBottom = new Color(0.75686276f, 0.5647059f, 0.16470589f);
				labEffect.applyGradient = true;
				labEffect.text = StrInfo.GetVal ("high_effect");
			} else {
				labEffect.gradientTop = new Color(0.85490197f, 0.85490197f, 0.85490197f);
				labEffect.gradientBottom = new Color(0.59607846f, 0.59607846f, 0.59607846f);
				labEffect.applyGradient = true;
				labEffect.text = StrInfo.GetVal ("normal_effect");
			}
		}
	}
}
