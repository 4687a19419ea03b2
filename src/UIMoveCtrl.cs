/*
 * Provides the on-screen direction pad, shown only when GameSetting.keyMove is set. Pressing a
 * direction button stores its digit in the static curWantMove (0 up, 1 right, 2 down, 3 left, as
 * the key handler maps them) and cancels tap-to-move. Releasing that same button resets
 * curWantMove to -1, and the held button gets its own sprite. More than ten seconds after the last
 * release the TweenAlpha replays, and the next press restores full alpha.
 */
using UnityEngine;
using System;
using PokeMon;


public class UIMoveCtrl: MonoBehaviour
{
	public UISprite[] btnDir;
	/// <summary>
	/// -1 means no direction; it is reset when focus is lost or the component is disabled.
	/// </summary>
	public static int curWantMove = -1;
	public UIButton btnCenter;
	public UIWidget container;
	public TweenAlpha ta;
	float lastReleaseTime;

	void OnGetFocus() {
	}

	void OnLostFocus() {
		curWantMove = -1;
	}

	public void RefreshSetting() {
		container.gameObject.SetActive(GameSetting.keyMove);
	}

	// Use this for initialization
	void Start () {
		KeyInputMgr.Push(this);
		btnCenter.playSndOnClick = false;
		btnCenter.onClick.Add(new EventDelegate(OnBtnCenter));
		lastReleaseTime = Time.realtimeSinceStartup;
		RefreshSetting();
	}
	
	void RefreshBtnSprite() {
		for (int i = 0; i < btnDir.Length; i++) {
			btnDir[i].spriteName = (curWantMove != i? "ui_move_3": "ui_move_4");
		}
	}

	void OnDestroy() {
		KeyInputMgr.Pop(this);
	}

	void OnBtnCenter() {
	}

	void OnDisable() {
		curWantMove = -1;
		RefreshBtnSprite();
	}

	///////////////////
	public void OnPressDir() {
		if (container.alpha < 1.0f) {
			container.alpha = 1.0f;
			// Zeroing lastReleaseTime stops Update from replaying the tween until a release stamps
			// a new time.
			lastReleaseTime = 0;
		}

		string dirName = UIEventTrigger.current.name;
		Debug.Log("OnPressDir " + dirName);
		try {
			// The trigger's name must start with the direction digit, e.g. a name starting with 2
			// sets 2; a bad name is caught and only logged.
			curWantMove = System.Convert.ToInt32(dirName.Substring(0, 1));
			if (WorldProxy.instance.mainRole != null) {
				WorldProxy.instance.mainRole.StopMoveToTapGrid();
				Debug.Log("PressDir, cancel tapMove");
			}
			RefreshBtnSprite();
		} catch (Exception e) {
			Debug.Log(e.Message);
		}
	}

	public void OnReleaseDir() {
		string dirName = UIEventTrigger.current.name;
		Debug.LogWarning("OnReleaseDir " + dirName);
		int dir = System.Convert.ToInt32(dirName.Substring(0, 1));
		// Only releasing the direction currently held clears it, so letting go of an older button
		// after pressing a new one keeps the new direction.
		if (curWantMove == dir) {
			lastReleaseTime = Time.realtimeSinceStartup;
			curWantMove = -1;
			RefreshBtnSprite();
		}
	}

	void HandlerKeyInput() {
		if (WorldProxy.instance.mainRole != null && WorldProxy.instance.mainRole.stateInMap == (int)EnRoleStateInMap.Idle) {
			if (Input.GetKeyUp(KeyCode.UpArrow)) {
				if (curWantMove == 0) {
					curWantMove = -1;
				}
			} else if (Input.GetKeyUp(KeyCode.RightArrow)) {
				if (curWantMove == 1) {
					curWantMove = -1;
				}
			} else if (Input.GetKeyUp(KeyCode.DownArrow)) {
				if (curWantMove == 2) {
					curWantMove = -1;
				}
			} else if (Input.GetKeyUp(KeyCode.LeftArrow)) {
				if (curWantMove == 3) {
					curWantMove = -1;
				}
			}
			// Held keys are read after releases, and Left wins over Right, Up and Down when
			// several are held.
			if (Input.GetKey(KeyCode.LeftArrow)) {
				curWantMove = 3;
			} else if (Input.GetKey(KeyCode.RightArrow)) {
				curWantMove = 1;
			} else if (Input.GetKey(KeyCode.UpArrow)) {
				curWantMove = 0;
			} else if (Input.GetKey(KeyCode.DownArrow)) {
				curWantMove = 2;
			}

			if (Input.GetKeyDown(KeyCode.R)) {
			}
			if (Input.GetKeyDown(KeyCode.M)) {
			}
			
			// Ctrl plus left click with no dialog open calls Blink on the grid under the mouse.
			if (Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonDown(0) && DlgUtil.DlgCount() == 0) {
				MainRoleCtrl.cs.Blink(MainRoleCtrl.cs.Mouse2Grid());
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// While fully opaque with a release time set, the tween restarts every frame once more
		// than 10 seconds have passed.
		if (container.alpha >= 1.0f && lastReleaseTime > 0) {
			float waited = Time.realtimeSinceStartup - lastReleaseTime;
			if (waited > 10.0f) {
				ta.ResetToBeginning();
				ta.PlayForward();
			}
		}
	}
}
