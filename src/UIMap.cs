/*
 * Runs the map screen's root UI. Start registers the static instance, hides the UI, subscribes to
 * Disconnect (which hides it again) and routes taps on the container to tap-to-move when click
 * movement is enabled. Update toggles the whole UI on Left Alt+Z and opens the GM command dialog
 * on Left Ctrl+Return. The public helpers send NPC-challenge and PVP-wait requests to the server.
 */
using UnityEngine;
using PokeMon;
using LitJson;

public class UIMap : MonitorBase {
	public static UIMap cs;

	public GameObject goContainer;
	public GameObject mainBall;
	public GameObject notice;
	public GameObject goMoveCtrl;
	public GameObject goNpcOperation;
	public GameObject goRightTop;

	// Use this for initialization
	void Start () {
		transform.localScale = DlgUtil.dlgScale;
		cs = this;
		// Show goes through the static cs, so cs has to be assigned first or this hide would be
		// skipped.
		Show(false);
		MonitorEvent("Disconnect");
		goContainer.GetComponent<UIButton>().onClick.Add(
			new EventDelegate(OnTapMapToMove));
	}
		
	void OnTapMapToMove() {
		Debug.Log("camera touch pos:" + UICamera.currentTouch.pos);
		if (GameSetting.clickMove && MainRoleCtrl.cs != null)
			MainRoleCtrl.cs.Tap2Move();
	}

	void OnDisconnect(WorldEvent oneEvent) {
		Show(false);
	}

	/// <summary>
	/// Remembers the Alt+Z state so a second press shows the UI again; a Disconnect hides the UI
	/// without changing this flag.
	/// </summary>
	private bool bHideAllUI = false;

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Z) && Input.GetKey(KeyCode.LeftAlt)) {
			bHideAllUI = !bHideAllUI;
			Show(!bHideAllUI);
		}

		if (Input.GetKeyDown(KeyCode.Return) && Input.GetKey(KeyCode.LeftControl)) {
			DlgGmCmd.Show();
		}


	}

	void ShowObjs(bool bShow) {
		goContainer.SetActive(bShow);
	}

	public static void Show(bool bShow) {
		if (cs != null)
			cs.ShowObjs(bShow);
	}

	#region public methods
	void OnCancelWaitPvp() {
		WorldProxy.instance.SendMessageToServer("WaitPvp", "0");
	}

	void OnChallengeNpcIdSel(object param, string npcIdstring) {
		// Convert.ToInt32 throws on non-numeric input. An ID with no NpcFightInfo entry is only
		// logged and nothing is sent.
		int npcId = System.Convert.ToInt32(npcIdstring);
		if (NpcFightInfo.GetInfo(npcId) == null) {
			Debug.Log("Npc " + npcId + " not exist.");
			return;
		}

		JsonData msg = new JsonData();
		msg["npc"] = npcId;
		WorldProxy.instance.SendDataToServer("ChallengeNpc", msg);
	}

	public void ChallengeNpc() {
		DlgInput.Show(StrInfo.GetVal("请输入要挑战的npc的ID"), OnChallengeNpcIdSel, null);
	}

	public void StartWaitPvp() {
		DlgWaitPvp.Show("Please wait ...", 999, OnCancelWaitPvp);
		WorldProxy.instance.SendMessageToServer("WaitPvp", "1");
	}
	#endregion
}
