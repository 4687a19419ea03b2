/*
 * Asks which of a pet's skills an item should restore. Show creates the dialog and stores the pet,
 * item and callback; Start then loads a PetSkills prefab as a child and gives it the pet, with
 * OnSelSkill as the selection handler. Choosing a skill closes the dialog and passes the callback
 * JSON whose "sk" field holds that skill's entry. Going back passes null JSON instead.
 */
using UnityEngine;
using LitJson;
using PokeMon;

public class DlgFight_SelItemTargetSk : MonoBehaviour
{
	public UIButton btnBack;
	public UILabel labMsg;
	
	private PetSkills skills;
	
	ItemData myItem = null;
	DelegateOnSetUseItemParam myCallback = null;
	PetData selPet;
	
	void Start ()
	{
		btnBack.onClick.Add (new EventDelegate (OnBtnBack));
		GameObject goPetSkill = Instantiate (Resources.Load ("Dlg/Prefab/PetSkills")) as GameObject;
		goPetSkill.transform.parent = transform;
		goPetSkill.transform.localScale = Vector3.one;
		goPetSkill.transform.localPosition = Vector3.zero;
		skills = goPetSkill.GetComponent<PetSkills> ();
		skills.SetPet (selPet, new DelegateIntParam (OnSelSkill), 0, false);
	}
		
	void OnBtnBack ()
	{
		Destroy (gameObject);
		if (myCallback != null) {
			myCallback (selPet, myItem, null);
		}
	}
		
	void OnSelSkill (int skillIdx)
	{
		Destroy (gameObject);
		JsonData json = new JsonData ();
		if (myCallback != null) {
			// skillIdx is a slot position, and the value stored under "sk" is whatever
			// selPet.skills holds at that slot.
			json ["sk"] = selPet.skills [skillIdx];
			myCallback (selPet, myItem, json);
		}
	}
		
	void Update ()
	{
	
	}
		
	public static void Show (PetData pet, ItemData item, DelegateOnSetUseItemParam callback)
	{
		GameObject go = DlgUtil.ShowDlg ("Dlg/Fight/DlgFight_SelItemTargetSk", true);
		go.transform.parent = FightMonitor.cs.transform;
		DlgFight_SelItemTargetSk dlg = go.GetComponent<DlgFight_SelItemTargetSk> ();
		dlg.myItem = item;
		dlg.myCallback = callback;
		dlg.selPet = pet;
		dlg.labMsg.text = StrInfo.GetVal ("要回复哪个招式？");
		
		// If the first down fighter carries buff 54, the pet whose skills are listed is replaced
		// by the one that buff returns from GetOriPetData.
		BuffData bd = WorldProxy.instance.curFight.GetDownFighter(0).GetBuff(54);
		if(bd != null)
		{
			dlg.selPet = bd.GetOriPetData();
		}
	}
}
