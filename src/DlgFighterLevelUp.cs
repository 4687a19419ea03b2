/*
 * Level-up popup for a pet. Show parents it under the given transform or, if none is given, under
 * the fight monitor, then fills it. ShowLevelUp lists six stats, each at the level before newLevel
 * and with its gain. Two seconds later the popup slides away and is destroyed.
 */
using UnityEngine;
using PokeMon;

public class DlgFighterLevelUp : MonoBehaviour {
	public UILabel[] labCur;
	public UILabel[] labDelta;
	// Use this for initialization
	void Start () {
		
	}
	
	void ShowLevelUp(PetData pet, int newLevel)
	{
		// Rows are HP, attack, defence, special attack, special defence and speed. If max HP is 40
		// at newLevel - 1 and 43 at newLevel, the row shows "40" and "+3".
		labCur[0].text = pet.GetHpMax(newLevel - 1).ToString();
		labDelta[0].text = "+" + (pet.GetHpMax(newLevel) - pet.GetHpMax(newLevel - 1)).ToString();
        labCur[1].text = pet.GetAttack(newLevel - 1).ToString();
        labDelta[1].text = "+" + (pet.GetAttack(newLevel) - pet.GetAttack(newLevel - 1)).ToString();
		labCur[2].text = pet.GetDefence(newLevel - 1).ToString();
        labDelta[2].text = "+" + (pet.GetDefence(newLevel) - pet.GetDefence(newLevel - 1)).ToString();
		labCur[3].text = pet.GetSpecAttack(newLevel - 1).ToString();
        labDelta[3].text = "+" + (pet.GetSpecAttack(newLevel) - pet.GetSpecAttack(newLevel - 1)).ToString();
		labCur[4].text = pet.GetSpecDefence(newLevel - 1).ToString();
        labDelta[4].text = "+" + (pet.GetSpecDefence(newLevel) - pet.GetSpecDefence(newLevel - 1)).ToString();
		labCur[5].text = pet.GetSpeed(newLevel - 1).ToString();
        labDelta[5].text = "+" + (pet.GetSpeed(newLevel) - pet.GetSpeed(newLevel - 1)).ToString();
		Invoke("Dismiss", 2f);
	}
	
	void Dismiss()
	{
		// The slide toward x = 360 lasts 0.3 s and destruction follows at 0.4 s, so the tween
		// finishes before the object is removed.
		TweenPosition.Begin(gameObject, 0.3f, new Vector3(360, 0, 0));
		Destroy(gameObject, 0.4f);
	}
	// Update is called once per frame
	void Update () {
	
	}
	
	public static void Show(PetData pet, int newLevel, Transform tParent = null)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFighterLevelUp", true);
		if (tParent == null)
		{
			go.transform.parent = FightMonitor.cs.transform;
		}
		else
		{
			go.transform.parent = tParent;
		}
		
		go.GetComponent<DlgFighterLevelUp>().ShowLevelUp(pet, newLevel);
	}
}
