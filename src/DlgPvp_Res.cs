/*
 * Shows the result of a PvP fight. Show instantiates the dialog and hands it the fight and the
 * JSON result, and Start reads both. It draws the portraits and names for the watched side and the
 * other side, a marker for each fallen pet, the win/lose/draw sprites and the award entries. When
 * a recorded fight is replayed, or the result carries Duration, the dialog destroys itself after
 * that many seconds. When it is destroyed outside a replay, it tells the server the result has
 * been seen.
 */
using UnityEngine;
using PokeMon;
using LitJson;

public class DlgPvp_Res : MonoBehaviour {
	public UIButton btnBack;
	public GameObject[] goLihuiParent;
	public UISprite sprBg;
	public UIScrollView listAward;
	public UIGrid grid;
	public UISprite[] sprWinLose;

	public GameObject[] stars0;
	public GameObject[] stars1;
	public UILabel[] labName;

	PokeMon.FightProxy fight;
	JsonData jsonRes;
	void Start () {
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		
		RoleLihuiInDlg rl = RoleLihuiInDlg.Create(goLihuiParent[0].transform, 0.6667f * Vector3.one, new Vector3(20,-20));
		rl.SetAlpha(0.7f);
		// Slot 0 shows the watched side and slot 1 the other side; 1 - monitorFightSide turns side
		// 0 into 1 and side 1 into 0.
		StartCoroutine(rl.RefreshRoleLihui(fight.personList[fight.monitorFightSide].lihui));
		
		// The negative x scale mirrors the enemy portrait horizontally.
		RoleLihuiInDlg rlEnemy = RoleLihuiInDlg.Create(goLihuiParent[1].transform, new Vector3(-0.6667f,0.6667f), new Vector3(-20,-20));
		rlEnemy.SetAlpha(0.7f);
		StartCoroutine(rlEnemy.RefreshRoleLihui(fight.personList[1 - fight.monitorFightSide].lihui));
		
		labName[0].text = fight.personList[fight.monitorFightSide].id.name; 
		labName[1].text = fight.personList[1 - fight.monitorFightSide].id.name;

		// Six team positions are checked per side. An empty position or a living pet leaves its
		// marker hidden. Markers for the player's own pets go to stars1 and those for the enemy's
		// pets to stars0.
		for(int i=0; i<6; ++i){
			PetData selfp = fight.fighters[fight.monitorFightSide].team.GetByIdx(i);
			stars1[i].SetActive(selfp != null && !selfp.Alive());

			PetData ep = fight.fighters[fight.enemyFightSide].team.GetByIdx(i);
			stars0[i].SetActive(ep != null && !ep.Alive());
		}

		// The result JSON is keyed by side number as a string, for example "0" or "1".
		JsonData jsonSelf = jsonRes[fight.monitorFightSide.ToString()];
		JsonData jsonEnemy = jsonRes[fight.enemyFightSide.ToString()];
		// The win value indexes pvpResSpr: 0 is lose, 1 is win and 2 is draw.
		sprWinLose[0].spriteName = pvpResSpr[(int)jsonSelf["win"]];
		sprWinLose[1].spriteName = pvpResSpr[(int)jsonEnemy["win"]];

		//奖励信息
		if(jsonSelf.Keys.Contains("box") && 0 < (int)jsonSelf["box"]){
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardBox((int)jsonSelf["box"]);
		}
		// Cup, bp and exp entries appear for any non-zero value, so negative changes are shown
		// too, while a box entry needs a positive id.
		if(jsonSelf.Keys.Contains("cup") && (int)jsonSelf["cup"] != 0){
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardCup((int)jsonSelf["cup"]);
		}
		if(jsonSelf.Keys.Contains("bp") && (int)jsonSelf["bp"] != 0){
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardBP((int)jsonSelf["bp"]);
		}
		if(jsonSelf.Keys.Contains("exp") && (int)jsonSelf["exp"] != 0){
			DlgPvp_Res_Award award = DlgPvp_Res_Award.Create(grid.transform);
			award.SetAwardExp((int)jsonSelf["exp"]);
		}
		
		listAward.ResetPosition();

		//观战时一会自动销毁
		int toDestroy = 0;
		// Replays of a recorded fight hide the awards and close after 3 seconds.
		if(FightMonitor.record!=null){
			listAward.gameObject.SetActive(false);
			toDestroy = 3;
		}
		// Duration overrides that default for any fight; e.g. Duration 5 closes the dialog after 5
		// seconds even in a live fight.
		if(jsonRes.Keys.Contains("Duration"))
			toDestroy = (int)jsonRes["Duration"];
		if(toDestroy>0){
			Destroy(gameObject, toDestroy);
		}
		
		
	}
	void OnBtnBack(){
		Destroy(this.gameObject);
	}
	static string[] pvpResSpr ={
		"chest_fightgrade_lose", "chest_fightgrade_win", "chest_fightgrade_draw"
	};
	
	void OnDestroy(){
		// PvpResDone is sent only for live fights, whether the dialog is closed by the button or
		// by the timer.
		if(FightMonitor.record==null){
			WorldProxy.instance.SendDataToServer("PvpResDone", "t", Timer.TimestampNow());
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//Static Functions
	public static void Show(FightProxy fight, JsonData jsonRes){
		// The fields are set right after instantiation and before the new component's Start runs,
		// which is why Start can read fight and jsonRes.
		GameObject go = DlgUtil.ShowDlg("Dlg/DlgPvp_Res", true);
		DlgPvp_Res comp = go.GetComponent<DlgPvp_Res>();
		comp.fight = fight;
		comp.jsonRes = jsonRes;
	}
	
}
