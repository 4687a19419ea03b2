/*
 * One reward entry in the fight result grid. Create instantiates the prefab under a parent at unit
 * scale and zero position. The caller then picks one setter to choose the icon, its size and the
 * count text. The cup, bp and exp setters hide goFull; the chest setter hides it only when the
 * player has an empty chest slot.
 */
using UnityEngine;
using PokeMon;

public class DlgPvp_Res_Award : MonoBehaviour {
	public UISprite icon;
	public UILabel labCnt;
	public GameObject goFull;
	// Use this for initialization
	void Start () {
	
	}
	public void SetAwardBox(int box){
		PvpBoxInfo pbi = PvpBoxInfo.GetInfo (box);
		icon.spriteName = "chest" + pbi.color;
		icon.width = 120;
		icon.height = 120;
		labCnt.text = string.Empty;
		// With an empty chest slot, goFull is hidden and the box colour sprite stays. With no
		// empty slot, goFull keeps its prefab state and the icon switches to chest2.
		if(WorldProxy.instance.mainRole.pvpData.HasEmptySlot()){
			goFull.SetActive(false);
		}else{
			icon.spriteName = "chest2";
		}
	}
	public void SetAwardCup(int cnt){
		icon.spriteName = "battle_icon_cup";
		icon.width = 90;
		icon.height = 90;
		// Positive counts get a plus sign, while zero and negative counts print as they are, e.g.
		// 0 or -12.
		if (cnt > 0) {
			labCnt.text = "+" + cnt;
		} else {
			labCnt.text = cnt.ToString();
		}
		goFull.SetActive (false);
	}
	
	public void SetAwardBP(int cnt){
		icon.spriteName = "battle_chest_stone";
		// MakePixelPerfect sizes these icons from the sprite itself, unlike the fixed sizes used
		// for chests and cups.
		icon.MakePixelPerfect();
		
		labCnt.text = "+" + cnt;
		goFull.SetActive (false);
	}
	
	public void SetAwardExp(int cnt){
		icon.spriteName = "battle_chest_exp";
		icon.MakePixelPerfect ();
		
		labCnt.text = "+" + cnt;
		goFull.SetActive (false);
	}
	public static DlgPvp_Res_Award Create(Transform tParent){
		GameObject go = (GameObject)Instantiate(Resources.Load("Dlg/Prefab/DlgPvp_Res_Award"));
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		return go.GetComponent<DlgPvp_Res_Award>();
	}
}
