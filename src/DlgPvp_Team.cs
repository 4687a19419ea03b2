/*
 * Lets the player choose the PvP team from teams 1 to 5. The current team sits in a top card
 * (teamPvp) and the other four sit in listTeam, which the left and right buttons rotate like a
 * carousel. Card positions come from teamPos by list index, and moves are animated with 0.2-second
 * tweens. Choosing a current team swaps the card at listTeam[1] with the top card, stores and
 * sends the new id, and reorders listTeam so the old top card lands at index 1. Team events redraw
 * whichever card shows the changed team.
 */
using UnityEngine;
using System.Collections.Generic;
using PokeMon;

public class DlgPvp_Team : MonitorBase {
	public UIButton btnBack;
	public UIButton btnSet;
	public UIButton btnLeft;
	public UIButton btnRight;
	public GameObject goTeamParent;
	public UIButton btnSetCurTeam;

	PrefabPvpTeam teamPvp;
	List<PrefabPvpTeam> listTeam = new List<PrefabPvpTeam>();
	Vector3 topTeamPos = new Vector3(0, 310);
	/// <summary>
	/// There is one position per list index: index 1 is raised to mark the centre card, and index 3
	/// sits furthest right at x 800.
	/// </summary>
	Vector3[] teamPos ={
		new Vector3(-400, -280),
		new Vector3(   0, -230),
		new Vector3( 400, -280),
		new Vector3( 800, -280)
	};

	void Start () {
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		btnSet.onClick.Add(new EventDelegate(OnBtnSet));
		btnLeft.onClick.Add(new EventDelegate(OnBtnLeft));
		btnRight.onClick.Add(new EventDelegate(OnBtnRight));
        btnSetCurTeam.onClick.Add(new EventDelegate(OnBtnSetCur));
		teamPvp = PrefabPvpTeam.Create(goTeamParent.transform);
		teamPvp.transform.localPosition = topTeamPos;

		int teamid = WorldProxy.instance.mainRole.pvpData.team;
		// Team 0 counts as unset and is replaced with team 1, both locally and on the server.
		if (teamid == 0) {
			teamid = 1;
			WorldProxy.instance.mainRole.pvpData.team = teamid;
			WorldProxy.instance.SendDataToServer("PvpSetTeam", "team", teamid);
		}

		teamPvp.SetTeam(teamid);
		// The other four ids fill listTeam in ascending order, each placed at
		// teamPos[listTeam.Count]; e.g. with team 3 on top the list holds 1, 2, 4, 5.
		for(int i=1; i<=5; ++i){
			if(i!=teamid){
				PrefabPvpTeam team = PrefabPvpTeam.Create(goTeamParent.transform);
				team.transform.localPosition = teamPos[listTeam.Count];
				team.SetTeam(i);
				listTeam.Add(team);
			}
		}

		RefreshTeam ();
		MonitorEvent("Team");
	
	}
	void OnTeam(WorldEvent evt){
		// The event's data id decides which card is redrawn; an id that matches no card is
		// ignored.
		int teamid = (int)evt.GetJsonData("data")["id"];
		if(teamPvp.GetTeamId()==teamid){
			teamPvp.SetTeam(teamid);
		}else{
			foreach(PrefabPvpTeam team in listTeam){
				if(team.GetTeamId()==teamid){
					team.SetTeam(teamid);
				}
			}
		}
	}

    void OnBtnSetCur(){
        
        // After a right shift the last card may still sit at x -800, so it is snapped to its slot
        // first.
        listTeam[listTeam.Count-1].transform.localPosition = teamPos[listTeam.Count-1];
        // The centre card, listTeam[1], becomes the PvP team.
        int teamid = listTeam[1].GetTeamId();
        WorldProxy.instance.mainRole.pvpData.team = teamid;
		WorldProxy.instance.SendDataToServer("PvpSetTeam", "team", teamid);
        
        
        
        PrefabPvpTeam old = teamPvp;
        TweenPosition.Begin(old.gameObject, 0.2f, teamPos[1]);

        teamPvp = listTeam[1];
        TweenPosition.Begin(teamPvp.gameObject, 0.2f, topTeamPos);

        // The old top card joins the list and the promoted card is removed from index 1, so the
        // list holds four cards again.
        listTeam.Add(old);
        listTeam.RemoveAt(1);

		listTeam.Sort ((left,right)=>{
			return left.GetTeamId() - right.GetTeamId();
		});
        
		// Rotates the sorted list right until the old top card is at index 1; e.g. sorted 1, 2, 3,
		// 5 with old team 3 becomes 2, 3, 5, 1.
		while (listTeam [1] != old) {
			listTeam.Insert (0, listTeam [listTeam.Count - 1]);
			listTeam.RemoveAt (listTeam.Count - 1);
		}
        // Only indexes 0, 2 and 3 are snapped, because index 1 holds the old top card, which is
        // already tweening to teamPos[1].
        listTeam[0].transform.localPosition = teamPos[0];
		listTeam[2].transform.localPosition = teamPos[2];
		listTeam[3].transform.localPosition = teamPos[3];
    }

	void OnBtnBack(){
		Destroy(this.gameObject);
	}
	void OnBtnSet(){
		int setid = WorldProxy.instance.mainRole.pvpData.team;
		DlgTeamMgr.Show(setid);
	}
	void OnBtnLeft(){
		// Rotates right: the last card moves to the front and is first placed at x -800 so it
		// slides in from the left. RefreshTeam(true) then tweens all four cards, including the new
		// last one.
		PrefabPvpTeam lastTeam = listTeam[listTeam.Count-1];
		
		
		listTeam.RemoveAt (listTeam.Count-1);
		listTeam.Insert (0, lastTeam);

		listTeam[0].transform.localPosition = new Vector3(-800, -280);

		RefreshTeam(true);
	}

	void OnBtnRight(){
        // Rotates left: the first card is tweened out to x -800 and moved to the end. RefreshTeam
        // without the flag leaves it there until the next right shift or current-team choice snaps
        // it back.
        listTeam[listTeam.Count-1].transform.localPosition = teamPos[listTeam.Count-1];
		PrefabPvpTeam firstTeam = listTeam[0];

		listTeam.RemoveAt (0);
		TweenPosition.Begin (firstTeam.gameObject, 0.2f, new Vector3 (-800, -280));
		listTeam.Add (firstTeam);

		RefreshTeam ();
	}

	void RefreshTeam(bool bSetLastOne=false){
		// The top card is pulled back to its place, and cards 0 to Count-2 move to their teamPos
		// slots; the last card moves only when bSetLastOne is true.
		TweenPosition.Begin (teamPvp.gameObject, 0.2f, new Vector3 (0, 310));

		for (int i=0; i<listTeam.Count-1; ++i) {
			TweenPosition.Begin (listTeam [i].gameObject, 0.2f, teamPos [i]);
		}

		if (bSetLastOne) {
            TweenPosition.Begin(listTeam[listTeam.Count-1].gameObject, 0.2f, teamPos[listTeam.Count-1]);
		}
	}

	void Update () {
	}

	//Static Functions ----------------------------------------------
	public static void Show(){
		DlgUtil.ShowDlg ("Dlg/DlgPvp_Team", true);
	}
}
