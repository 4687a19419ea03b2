/*
 * Shows one move row of a pet's move list. SetPetSkill receives the owning PetSkills panel and a
 * slot index, then fills the row from that panel's arrSkId entry: name, attribute, PP and
 * backgrounds, plus, in a fight, an effectiveness label against the opposing pet. Taps on the row
 * and on its info button are passed back to the panel by index. The selection marker follows the
 * panel's shared curIdx every frame, so SetPetSkill must run before the row's first Update, which
 * reads dlgParent.
 */
using UnityEngine;
using LitJson;
using PokeMon;

/// <summary>
/// Pet skill in dlg pet detail.
/// </summary>
public class PetSkillInDlgPetDetail : MonoBehaviour
{
	public UILabel labSkillName;
	public UILabel labSkillType;
	public UILabel labPP;
	public UISprite sprBg;
	public UISprite sprType;
	public GameObject sprSel;
	public UIButton btnInfo;
	public UILabel labEffect;
	public GameObject goForFight;

	public GameObject goContainer;

	PetSkills dlgParent;
	int myIdx;

	void Start()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnSel));
		btnInfo.onClick.Add(new EventDelegate(OnBtnInfo));
		sprSel.SetActive(false);
	}

	void OnSel()
	{
		dlgParent.OnSelSkill(myIdx);
	}

	void OnBtnInfo()
	{
		dlgParent.ShowSkillInfo(myIdx);
	}
	
	void Update ()
	{
		// The marker is polled each frame instead of pushed, so selecting any row clears the
		// marker on every other row without the panel notifying them.
		sprSel.SetActive(dlgParent.curIdx == myIdx);
	}

	public void SetPetSkill(PetSkills petSkills, int skillIdx, bool bForFight)
	{
		goForFight.SetActive(bForFight);
		myIdx = skillIdx;
		dlgParent = petSkills;
		// An id of zero or less marks an empty slot: the content is hidden and the collider turned
		// off so the row cannot be tapped.
		goContainer.SetActive(dlgParent.arrSkId[myIdx] > 0);
		GetComponent<BoxCollider2D>().enabled = dlgParent.arrSkId[myIdx] > 0;
		if (dlgParent.arrSkId[myIdx] > 0)
		{
			SkillInfo skillInfo = SkillInfo.GetInfo(dlgParent.arrSkId[myIdx]);
			labSkillName.text = skillInfo.GetName();
			labSkillType.text = AttrInfo.GetInfo(skillInfo.attr_i).GetName();
			int pp = skillInfo.pp;
			// Slots 0 to 3 are the pet's own moves and show remaining PP; slot 4, a move being
			// learned, keeps the table's full PP.
			if (myIdx < 4)
			{
				pp = dlgParent.curPet.GetPPRemain(skillInfo.id);
			}
			int ppMax = skillInfo.pp;
			// In a fight the maximum comes from the own active fighter's pet, indexed by this
			// slot, instead of the move table.
			if (bForFight && myIdx < 4)
			{
				ppMax = WorldProxy.instance.curFight.GetDownFighter(0).curPet.ppMax[myIdx];
			}
			string ppVal = "";
			// Bands use integer division: with ppMax 20, pp 0 or less gets the first tag, 1 to 6
			// the second, 7 to 10 the third, and 11 to 20 no tag, so the label keeps its default
			// color.
			if (pp <= 0)
			{
				ppVal = "[FF0000]";
			}
			else if (pp <= (ppMax / 3))
			{
				ppVal = "[EA9B0E]";
			}
			else if (pp <= (ppMax / 2))
			{
				ppVal = "[ffff00]";
			}
			labPP.text = "PP " + ppVal + pp.ToString() + "[ffffff]/" + ppVal + ppMax.ToString();
			// "D2" pads to two digits, so attribute 5 gives "attr05" for the background and
			// "attr05-1" for the type sprite.
			sprBg.spriteName = "attr" + skillInfo.attr_i.ToString("D2");
			sprType.spriteName = sprBg.spriteName + "-1";
			// The effect label's parent is hidden only for moves whose type_i is 2.
			labEffect.transform.parent.gameObject.SetActive(skillInfo.type_i != 2);
			if (bForFight)
			{
				PetData enemyPet = WorldProxy.instance.curFight.GetUpFighter(0).curPet;
				double rate0 = AttrInfo.GetRate(skillInfo.attr, enemyPet.info.attr[0]);                                                                                                                    
				double rate1 = AttrInfo.GetRate(skillInfo.attr, enemyPet.info.attr[1]);                                                                                                                 
				Debug.Log("xiangke=" + rate0 + "," + rate1);
				// The rates against the enemy pet's two attributes are multiplied: 2.0 and 0.5
				// give 1.0, shown as normal; 0.5 and 0.5 give 0.25, shown as low; under 0.1 counts
				// as no effect and above 1.1 as high.
				rate0 *= rate1;                                                                                                                                                 
				if (rate0 < 0.1f)                                                     
				{                    
					labEffect.gradientTop = new Color(218f / 255f, 52f / 255f, 52f / 255f);
					labEffect.gradientBottom = new Color(152f / 255f, 30f / 255f, 30f / 255f);
					labEffect.applyGradient = true;      
					labEffect.text = StrInfo.GetVal("no_effect");              
				}
				else if (rate0 < 0.9f)                                                
				{              
					labEffect.gradientTop = new Color(192f / 255f, 216f / 255f, 254f / 255f);
					labEffect.gradientBottom = new Color(157f / 255f,131f / 255f,204f / 255f);
					labEffect.applyGradient = true;      
					labEffect.text = StrInfo.GetVal("low_effect");          
				} 
				else if (rate0 > 1.1f)                                                
				{   
					labEffect.gradientTop = new Color(221f / 255f, 207f / 255f, 131f / 255f);
					labEffect.gradientBottom = new Color(193f / 255f, 144f / 255f, 42f / 255f);
					labEffect.applyGradient = true;       
					labEffect.text = StrInfo.GetVal("high_effect");
				}                                                       
				else                                                    
				{         
					labEffect.gradientTop = new Color(218f / 255f, 218f / 255f, 218f / 255f);
					labEffect.gradientBottom = new Color(152f / 255f, 152f / 255f, 152f / 255f);
					labEffect.applyGradient = true;     
					labEffect.text = StrInfo.GetVal("normal_effect");      
				}   
			}
		}
		else
		{
			sprBg.spriteName = "empty";
		}
	}
}
