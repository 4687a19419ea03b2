/*
 * Shows the PvP quest dialog: a progress bar and a chest for the type-2 super box quest, plus a
 * scroll list rebuilt from the quest manager. Start draws both, then subscribes to the today and
 * PvpQuest events. Both events redraw the list, and PvpQuest also redraws the super box. The super
 * box button sends a completion request only when that quest is done.
 */
using UnityEngine;
using PokeMon;

public class DlgPvp_Quest : MonitorBase {
	public UISprite sprSuprerBoxBg;
	public UIButton btnSuperBox;
	public UIProgressBar barSuper;
	public UISprite sprSuperBox;
	public UILabel labSuperBoxProg;
	
	public UIButton btnBack;
	
	public UIScrollView listQuest;
	
	// Use this for initialization
	void Start () {
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnSuperBox.onClick.Add(new EventDelegate(OnBtnSuperBox));
		
		RefreshSuperBox ();
		RefreshQuestList ();
		
		MonitorEvent ("today");
		MonitorEvent ("PvpQuest");
	}

	void Ontoday(){
		RefreshQuestList ();
	}

	void OnPvpQuest(){
		RefreshSuperBox ();
		RefreshQuestList ();
	}

	void OnBtnSuperBox(){
		PokeMon.PvpQuest q = WorldProxy.instance.mainRole.pvpQuestMgr.GetQuestByType (2);
		if (q == null) {
			Debug.Log("Why no superbox quest?");
			return;
		}
		// A quest that is not done yet gives no feedback when tapped.
		if (q.IsDone ()) {
			WorldProxy.instance.SendDataToServer ("PvpQuest_Complete", "qid", q.id);
		}
	}

	void OnBtnBack(){
		Destroy (this.gameObject);
	}

	void RefreshSuperBox(){
		PokeMon.PvpQuest q = WorldProxy.instance.mainRole.pvpQuestMgr.GetQuestByType (2);
		if (q == null) {
			Debug.Log("Why no superbox quest?");
			return;
		}
		
		// This is the fraction of the target reached; e.g. dt 3 with target 10 gives 0.3 and the
		// label shows 3/10.
		barSuper.value = q.dt * 1.0f / q.info.target;
		labSuperBoxProg.text = q.dt.ToString () + "/" + q.info.target.ToString ();
		
		// The chest sprite comes from the quest id: id 45 gives chest3 and id 46 gives chest4.
		sprSuperBox.spriteName = "chest" + (q.id - 45 + 3);
	}

	void RefreshQuestList(){
		// Every refresh clears the list and rebuilds it from scratch, so repeated events do not
		// stack rows.
		NGUITools.DestroyChildren (listQuest.transform);

		//每日好礼
		PvpQuest_DailyGift.Create (listQuest.transform);

		PokeMon.PvpQuestMgr qm = WorldProxy.instance.mainRole.pvpQuestMgr;
		//对战任务的数量刷新
		int type1cnt = 0;
		// Only quests of type 1 get a row; the super box quest (type 2) is shown in its own area
		// instead.
		qm.DoEach((PvpQuest q)=>{
			if(q.info.tp==1){
				PvpQuest_Item.Create(listQuest.transform, q);
				type1cnt++;
			}
		});

		//保证list的时候至少有3行高度
		if(type1cnt<2){
			// Passing null creates an empty placeholder row.
			PvpQuest_Item.Create(listQuest.transform, null);
		}

		listQuest.ResetPosition ();
	}

	// Update is called once per frame
	void Update () {
	
	}
	public static void Show(){
		DlgUtil.ShowDlg ("Dlg/DlgPvp_Quest", true);
	}
}
