/*
 * Builds one row of the player's fight history from a FightRecord, always placing the player's
 * side in slot 0 and the opponent in slot 1. Create instantiates the prefab, parents and positions
 * it, then calls SetRecord. The view button replays the stored record through WorldProxy and opens
 * FightMonitor on the resulting fightRecord.
 */
using UnityEngine;

public class MyFightRecordItem : MonoBehaviour {
	public UISprite[] sprGuild;
	public UILabel labWin;
	public UILabel labStarVs;
	public UILabel[] labName;
	public UILabel[] labGuild;
	public UILabel[] labCup;
	public UISprite[] sprMyPets;
	public UISprite[] sprEnemyPets;
	public UILabel[] labMyPetsLv;
	public UILabel[] labEnemyPetsLv;
	public UILabel labCupDelta;
	public UILabel labFightTime;
	public UIButton btnShare;
	public UIButton btnView;

	PokeMon.FightRecord thisRecord;

	// Use this for initialization
	void Start () {
		btnView.onClick.Add(new EventDelegate(OnBtnView));
	}
	
	void OnBtnView() {
		PokeMon.WorldProxy.instance.OnPlayFightRecord(thisRecord.ToJsonData());
		FightMonitor.Show(PokeMon.WorldProxy.instance.fightRecord);
	}
	
	void SetRecord(PokeMon.FightRecord fr) 
	{
		thisRecord = fr;
		int sideMy = 0;  //my side
		// The player is on side 0 unless side 1's serial equals mainRoleSerial; 1 - sideMy then
		// indexes the opponent in every array below.
		if (PokeMon.WorldProxy.instance.mainRoleSerial == fr.side[1].serial)
			sideMy = 1;
		
		labStarVs.text = string.Format("{0} - {1}", fr.kill[sideMy], fr.kill[1 - sideMy]);
		labName[0].text = fr.side[sideMy].name;
		labGuild[0].text = PokeMon.StrInfo.GetVal("无公会");
		sprGuild[0].spriteName = "battle_tv_emptyleague";
		labCup[0].text = fr.cups[sideMy].ToString();
		labName[1].text = fr.side[1 - sideMy].name;
		labGuild[1].text = PokeMon.StrInfo.GetVal("无公会");
		sprGuild[1].spriteName = "battle_tv_emptyleague";
		labCup[1].text = fr.cups[1 - sideMy].ToString();
		// winSide is compared with the player's side index, so the result text is from the
		// player's point of view.
		if (sideMy == fr.winSide)
			labWin.text = PokeMon.StrInfo.GetFormatVal("胜利");
		else 
			labWin.text = PokeMon.StrInfo.GetFormatVal("失败");
		labCupDelta.text = fr.cupDelta[sideMy].ToString();
		labFightTime.text = PokeMon.Timer.ToDateTime(fr.t).ToString("yyyy-MM-dd HH:mm:ss");
			
		// Called before the loop below reads the two teams.
		fr.RestorePersonData();
		// Each side has six slots. A null pet hides the parent object of its icon, and nothing
		// here shows it again, so each item is meant to be filled once.
		for (int i = 0; i < 6; i++) {
			PokeMon.PetData petMy = fr.teams[sideMy].GetByIdx(i);
			PokeMon.PetData petEnemy = fr.teams[1 - sideMy].GetByIdx(i);
			if (petMy == null)
				sprMyPets[i].transform.parent.gameObject.SetActive(false);
			else {
				sprMyPets[i].spriteName = petMy.IconName();
				labMyPetsLv[i].text = "lv." + petMy.lv.ToString();
			}
			if (petEnemy == null)
				sprEnemyPets[i].transform.parent.gameObject.SetActive(false);
			else {
				sprEnemyPets[i].spriteName = petEnemy.IconName();
				labEnemyPetsLv[i].text = "lv." + petEnemy.lv.ToString();
			}
		}

	}

	// Update is called once per frame
	void Update () {
	}

	public static MyFightRecordItem Create(Transform tParent, Vector3 pos, PokeMon.FightRecord fr) {
		GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Dlg/prefab/MyFightRecordItem"));
		// Scale is reset to one after reparenting, and the position is local to tParent.
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = pos;
		MyFightRecordItem my = go.GetComponent<MyFightRecordItem>();
		my.SetRecord(fr);

		return my;
	}
}
