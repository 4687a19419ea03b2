/*
 * Leaderboard dialog for PvP. Start wires the close, view-last and tab controls, shows the days
 * left in the month and listens for toplist events. Each event redraws either the current list or
 * the previous top three, depending on its cur value. If no current list is cached, Start requests
 * both lists from the server; otherwise it draws the cached one. In both cases it draws whatever
 * previous list is cached.
 */
using UnityEngine;
using PokeMon;

public class DlgPvp_TopList : MonitorBase {
	public UIToggle[] tabs;
	public UILabel labTitle;
	public UILabel[] tabName;
	public UILabel[] labLast3Name;
	public UILabel[] labLast3Cup;
	public UIScrollView list;
	public UIButton btnClose;
	public UIButton btnBg;
	public UIButton btnViewLast;
	public UILabel labDays;
	// Use this for initialization
	void Start () {
		btnClose.onClick.Add (new EventDelegate (OnBtnClose));
		btnViewLast.onClick.Add (new EventDelegate (OnBtnViewLast));
		for (int i=0; i<tabs.Length; ++i) {
			tabs[i].onChange.Add(new EventDelegate(OnTabChange));
			// Each tab object is renamed to its index.
			tabs[i].gameObject.name = i.ToString();
		}
        
        // Today is counted as one of the days left; e.g. in a 30-day month, day 30 gives 1 and day
        // 1 gives 30.
        labDays.text = StrInfo.Format("{0}天", System.DateTime.DaysInMonth(System.DateTime.Now.Year
		    , System.DateTime.Now.Month) - System.DateTime.Now.Day + 1);
        
		MonitorEvent ("toplist");

		if (WorldProxy.instance.toplistCur == null) {
			WorldProxy.instance.SendDataToServer("PvpLoadToplist", "cur", 1);
			WorldProxy.instance.SendDataToServer("PvpLoadToplist", "cur", 0);
		} else {
			RefreshToplistCur();
		}
		RefreshToplistLast ();
	}

	void OnTabChange(){
		// The selected tab's label gets a dark NGUI colour tag and the other label a white one.
		tabName [0].text = (tabs [0].value ? "[2F596CFF]" : "[FFFFFFFF]") + StrInfo.GetVal ("玩家");
		tabName [1].text = (tabs [1].value ? "[2F596CFF]" : "[FFFFFFFF]") + StrInfo.GetVal ("公会");
	}

	void Ontoplist(WorldEvent oneEvent){
		// A non-zero cur means the event carries the current list; zero means the previous one.
		if (oneEvent.GetJsonInt ("cur") != 0) {
			RefreshToplistCur();
		} else {
			RefreshToplistLast();
		}
	}

	void RefreshToplistLast(){
		// Exactly three rows are filled. Rows beyond the available entries are blanked, and all
		// three are blanked when no previous list is loaded.
		for (int i=0; i<3; ++i) {
			if(WorldProxy.instance.toplistLast!=null && i < WorldProxy.instance.toplistLast.roles.Count){
				RoleInTopList ri = WorldProxy.instance.toplistLast.roles[i];
				//格式 名字 杯数
				labLast3Name[i].text = string.Format("{0}.{1}", ri.rank, ri.name);
				labLast3Cup[i].text = string.Format("{0}", ri.cup);
			}else{
				//隐藏显示
				labLast3Name[i].text = string.Empty;
				labLast3Cup[i].text = string.Empty;
			}
		}
	}

	void RefreshToplistCur(){
		// Creates one row for each role in the cached current list, then resets the scroll
		// position.
		foreach(RoleInTopList ri in WorldProxy.instance.toplistCur.roles){
			PvpToplistItem.Create(list.transform, ri);
		}
		list.ResetPosition ();
	}

	void OnBtnClose(){
		Destroy (this.gameObject);
	}

	void OnBtnViewLast(){
		// The previous list is requested only when none is cached; the toplist event with cur 0
		// then redraws the top three.
		if (WorldProxy.instance.toplistLast == null) {
			WorldProxy.instance.SendDataToServer("PvpLoadToplist", "cur", 0);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	public static void Show(){
		DlgUtil.ShowDlg("Dlg/DlgPvp_toplist", true);
	}
}
