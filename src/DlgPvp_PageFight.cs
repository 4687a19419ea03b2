/*
 * Drives the main PvP page. Start caches the player's PvP data, wires each button to open its
 * dialog or send a server request, builds four chest slots under goSlots and adds the player's
 * head portrait. A once-per-second repeating call to RefreshBoxTime keeps the special-chest
 * countdown, the task button sprite and the slots current. Refresh fills the name, cups and star
 * progress, then calls RefreshBoxTime and RefreshBg. Refresh is public and Start does not call it,
 * so those labels keep their authored values until some caller invokes it. RefreshBg chooses the
 * arena artwork from the cup count.
 */
using UnityEngine;
using PokeMon;

public class DlgPvp_PageFight : MonoBehaviour {
	public UISprite sprSection;
	public UIPanel panelHeadIcon;
	public UILabel labCup;
	public UILabel labName;
	public UILabel labGuild;
	public UILabel labProg;
	public UIProgressBar barProg;
	public UILabel labSpecBoxWaitTime;
	public UIButton btnFight;
	public UIButton btnTask;
	public UIButton btnSpecBox;
	public UIButton btnToplist;
	public UIButton btnMyVideo;
	public UIButton btnVideo;
	public UIButton btnRule;
	public UIButton btnField;
	public UISprite sprBg;
	public UITexture texField;
	public UITexture[] texFieldEx;
	public UITexture texField4_1;
	public UITexture texBg5;
	public GameObject goSlots;
	PokeMon.RolePvpData pvpData;
	/// <summary>
	/// Four slots, one for each x position laid out in Start.
	/// </summary>
	DlgPvp_BoxSlot[] boxSlots = new DlgPvp_BoxSlot[4];
	void Start(){
		pvpData = WorldProxy.instance.mainRole.pvpData;
		btnFight.onClick.Add(new EventDelegate(OnBtnFight));
		btnSpecBox.onClick.Add(new EventDelegate(OnTapSpecBox));
		btnToplist.onClick.Add(new EventDelegate(OnBtnToplist));
		btnMyVideo.onClick.Add(new EventDelegate(OnBtnMyVideo));
		btnVideo.onClick.Add(new EventDelegate(OnBtnVideo));
		btnTask.onClick.Add(new EventDelegate(OnBtnTask));
		texField.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapArena));
		btnRule.onClick.Add(new EventDelegate(OnBtnRule));
		// The first call comes after one second and then repeats every second, so the countdown
		// text ticks in whole seconds.
		InvokeRepeating("RefreshBoxTime", 1.0f, 1.0f);

		for(int i=0; i<boxSlots.Length; ++i){
			// x = -240 + 160*i gives -240, -80, 80 and 240, which centres the four slots on
			// goSlots; i is passed as the slot index.
			boxSlots[i] = DlgPvp_BoxSlot.Create(goSlots.transform, new Vector3(-240+160*i,0), i);
		}
		RefreshSlot();

		var ld = WorldProxy.instance.mainRole.lihui;
		RoleLihuiInDlg lihui = RoleLihuiInDlg.CreateHeadIcon(panelHeadIcon.transform, WorldProxy.instance.mainRole.visual.sex, ld, false);
	}
	void OnBtnRule(){
		DlgPvpRuleInfo.Show();
	}
	void OnTapArena(){
		DlgPvpRule.Show();
	}
	void OnBtnTask(){
		DlgPvp_Quest.Show();
	}
	void OnBtnMyVideo(){
		DlgPvp_Record.Show();
	}
	void OnBtnVideo(){
		DlgPvp_TV.Show();
	}
	void OnBtnToplist(){
		DlgPvp_TopList.Show();
	}
	
	void OnTapSpecBox(){
		PokeMon.RoleProxy ps = WorldProxy.instance.mainRole;
		// The server is asked to open the chest only when the local data allows it; the page
		// itself is not changed here.
		if(ps.pvpData.CanOpenSpecBox()){
			WorldProxy.instance.SendDataToServer("PvpOpenSpecBox", "t", Timer.TimestampNow());
		}else{
			Debug.Log("CanNotOpenSpecBox");
		}
	}
	void OnBtnFight(){
		// A team id below 1 counts as unset. Team 1 is then chosen locally and sent to the server
		// before the lookup, so FindById always gets an id of at least 1.
		if(WorldProxy.instance.mainRole.pvpData.team < 1){
			WorldProxy.instance.mainRole.pvpData.team = 1;
			WorldProxy.instance.SendDataToServer("PvpSetTeam", "team", 1);
		}
		Team battleTeam = WorldProxy.instance.mainRole.teamMgr.FindById(WorldProxy.instance.mainRole.pvpData.team);
		// Only a team with at least one pet opens the search dialog (argument 0); otherwise a
		// message is shown for 5 seconds.
		if(battleTeam.pets.Count != 0){
			DlgPvpSearch.Show(0);
		}else{
			DlgMsg.Show(StrInfo.GetFormatVal("请先设置出战队伍！"), 5f, null);
		}
	}
	void Update () {
	}
	
	public void RefreshSlot(){
		for(int i=0; i<boxSlots.Length; ++i){
			// The null check covers calls made before Start has filled the array, for example
			// through Refresh.
			if(boxSlots[i]!=null){
				boxSlots[i].Refresh();
			}
		}
	}
	public void RefreshBoxTime(){
		RoleProxy rp =WorldProxy.instance.mainRole;
		int boxTime = rp.pvpData.SecondsToSpecBox();
		
		// Exactly one of the two parent groups is visible: the star progress group once the chest
		// wait is over (boxTime <= 0), and the countdown group otherwise.
		barProg.transform.parent.gameObject.SetActive(boxTime <= 0);
		labSpecBoxWaitTime.transform.parent.gameObject.SetActive(boxTime > 0);
		
		labSpecBoxWaitTime.text = Timer.Seconds2String(boxTime, 2);
		
		RoleToday today = WorldProxy.instance.mainRole.today;
		int dgCnt = today.GetTimes("dg_times");
		int nextDgTs = today.GetTimes("dg_ts");
		// This is the seconds left until dg_ts + 14400; e.g. dg_ts 1000 and now 10000 gives 5400,
		// and any value <= 0 means that moment has passed.
		int timeToRefresh = nextDgTs + 14400 - Timer.TimestampNow();
		// The accomplish sprite appears when any quest is done, when dg_times is zero, or when
		// dg_times is below 3 and the wait is over. E.g. count 2 with timeToRefresh -5 matches,
		// but count 3 cannot match through the last branch.
		if(rp.pvpQuestMgr.HasQuestDone() || dgCnt == 0
		   || (dgCnt < 3 && timeToRefresh <= 0)){
			btnTask.normalSprite = "battle_chest_base_accomplish";
		}else{
			btnTask.normalSprite = "battle_chest_base";
		}
		this.RefreshSlot();
		
		
	}
	public void Refresh(){
		RoleProxy rp = WorldProxy.instance.mainRole;
		labName.text = rp.id.name;
		labGuild.text = string.Empty;
		
		labCup.text = StrInfo.GetNumberString(rp.pvpData.cup);
		
		int need = ConstVal.GetVal("pvp_box_star", 20);
		// The label caps the star count at need while the bar below uses the raw ratio; e.g. need
		// 20 and star 25 shows 20/20 and gives a bar value of 1.25.
		labProg.text = string.Format("{0}/{1}", Mathf.Min(need, rp.pvpData.star), need);
		
		barProg.value = rp.pvpData.star * 1.0f / need;

		RefreshBoxTime();
		RefreshBg();
	}

	public void RefreshBg(){
		// The arena number from the cup lookup is used as a name suffix; e.g. arena 3 loads
		// pvp/battle_sports3 and pvp/battle_base_texture3, and sec 2 gives the section sprite
		// battle_sports3_2.
		ArenaInfo ai = ArenaInfo.GetByCups(WorldProxy.instance.mainRole.pvpData.cup);
		
		int sec = ai.sec;
		int arena = ai.arena;
		
		sprBg.spriteName = "battle_base_bg" + arena;
		texField.mainTexture = Resources.Load<Texture2D>("pvp/battle_sports" + arena);
		texFieldEx[0].mainTexture = Resources.Load<Texture2D>("pvp/battle_base_texture" + arena);
		// Both extra field textures share the one loaded texture.
		texFieldEx[1].mainTexture = texFieldEx[0].mainTexture;
		
		// Arenas 4 and 5 each have one extra overlay. For any other arena the overlay is cleared,
		// so artwork from a previous arena is not left behind.
		if(arena==4){
			texField4_1.mainTexture = Resources.Load<Texture2D>("pvp/battle_base_bg4_1");
		}else{
			texField4_1.mainTexture = null;
		}
		
		if(arena==5){
			texBg5.mainTexture = Resources.Load<Texture2D>("pvp/battle_base_bg5");
		}else{
			texBg5.mainTexture = null;
		}
		
		sprSection.spriteName = "battle_sports"+arena + "_" + sec;
	}
}
