/*
 * One private chat row: Create places it by row count and names it by its data id, Refresh fills
 * name, icon, time and last message, a drag slides it left or back, and delete stamps the data's
 * time, lifts lower rows and destroys the row.
 */
using UnityEngine;
using PokeMon;

public class WhisperItem : MonitorBase {
	/// <summary>
	/// Indexed by minus a non-positive id, so ids 0, -1 and -2 map to these three groups in order.
	/// </summary>
	public static string[] groupWhisperName = new string[]{
		"系统",
		"公会",
		"队伍"};

	public UIButton btnDel;
	public UILabel labName;
	public GameObject goHeadIcon;
	public UILabel labLastTime;
	public UILabel labLastChat;
	public UISprite sprSys;

	WhisperData myData;

	// Use this for initialization
	void Start () {
		btnDel.onClick.Add(new EventDelegate(OnBtnDel));
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

	void OnDrag(Vector2 delta) {
		Debug.Log("OnDrag " + delta);
		if(delta.x < 0) {
			// A left drag slides the row to x -120 and a right drag back to 0, each over 0.2
			// seconds.
			if(transform.localPosition.x > -120) {
				TweenPosition.Begin(this.gameObject, 0.2f, new Vector3(-120, transform.localPosition.y));
			}
		} else if(delta.x > 0) {
			if(transform.localPosition.x < 0) {
				TweenPosition.Begin(this.gameObject, 0.2f, new Vector3(0, transform.localPosition.y));
			}
		}
	}

	void OnTap() {
		Debug.Log("OnTap " + myData.id);
		DlgChat.cs.TurnToWhisperTarget(myData);
	}
	
	void OnBtnDel() {
		for(int i=0; i<transform.parent.childCount; i++) {
			Transform c = transform.parent.GetChild(i);
			// Lower rows have smaller y; each one moves up one 136-unit row to fill the gap.
			if(c.localPosition.y < transform.localPosition.y) {
				TweenPosition.Begin(c.gameObject, 0.2f, c.localPosition + new Vector3(0, 136));
			}
		}
		// mark dt to disabe this whisper info
		myData.dt = PokeMon.Timer.TimestampNow();

		Destroy(this.gameObject);
	}

	void SetWhisperData(WhisperData wd) {
		this.myData = wd;
		Refresh();
	}

	void OnRoleCard(WorldEvent oneEvent) {
		if(oneEvent.GetJsonInt("roleid") == myData.id) {
			// Once the card for this id arrives, listening stops and the row redraws with it.
			CancelMonitorEvent("RoleCard");
			Refresh();
		}
	}

	void Refresh() {
		if(myData.id <= 0) {
			sprSys.gameObject.SetActive(true);
			labName.text = StrInfo.GetVal(groupWhisperName[-1*myData.id]);
			if(myData.id == -1) {
				sprSys.spriteName = "battle_icon_league";
				sprSys.MakePixelPerfect();
			} else if(myData.id == -2) {
				sprSys.spriteName = "battle_icon_friend";
			}
		} else {
			sprSys.gameObject.SetActive(false);
			RoleCard card = WorldProxy.instance.GetRoleCard(myData.id);
			// With no card cached yet, a loading name is shown and RoleCard is watched, which
			// OnRoleCard handles.
			if(card == null) {
				labName.text = StrInfo.GetFormatVal("加载中……");
				MonitorEvent("RoleCard");
			} else {
				labName.text = card.id.name;
				NGUITools.DestroyChildren(goHeadIcon.transform);
				RoleLihuiInDlg.CreateHeadIcon(goHeadIcon.transform, card.sex, card.lihui);
			}
		}
		labLastTime.text = Timer.ToDateTime( myData.GetLastChatTime()).ToString("yyy-MM-dd HH:mm:ss");
		labLastChat.text = myData.GetLastChatContent();
	}

	// Update is called once per frame
	void Update () {
	}

	public static void Create(UIScrollView list, WhisperData wd) {
		GameObject go = (GameObject)Instantiate(Resources.Load("Dlg/Prefab/WhisperItem"));
		// DlgChat.OnChatPrivate finds the row by this name to refresh it.
		go.name = "WhisperItem" + wd.id;
		go.transform.parent = list.transform;
		go.transform.localScale = Vector3.one;
		// childCount includes the new row, so the first sits at half the panel height minus 68 and
		// each next one 136 lower.
		go.transform.localPosition = new Vector3(0, list.panel.height/2 + 68 - list.transform.childCount*136);
		WhisperItem wi = go.GetComponent<WhisperItem>();
		wi.SetWhisperData(wd);
	}
}
