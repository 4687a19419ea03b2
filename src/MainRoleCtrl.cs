/*
 * Controls the player's own role on the map. Taps, NPC interactions and action requests become
 * server messages sent through WorldProxy. Screen and touch positions become 32-pixel grid cells.
 * Each LateUpdate first applies the move controller's direction, then places the map root so the
 * followed object sits near the screen centre, clamped to the map edges. The static cs and camObj
 * let the static helpers reach the live instance and the camera target. Movement events go to this
 * behaviour's Lua script and to MapLua and StoryLua.
 */
using System;
using UnityEngine;
using SLua;
using SimpleJSON;
using LitJson;
using PokeMon;
using GameLogic;

[CustomLuaClass]
public class MainRoleCtrl : LuaBehaviour
{
	GameObject mapRoot;
	GameObject goViewMask;
	/// <summary>
	/// Last direction recorded while the role failed to advance; -1 means none yet.
	/// </summary>
	int lastWantMoveDir = -1;
	public static MainRoleCtrl cs = null;
	/// <summary>
	/// The four walls are clamp bounds for the map root's local x and y, recomputed by CalcWall.
	/// </summary>
	public static float leftWall;
	public static float rightWall;
	public static float topWall;
	public static float bottomWall;
	float timeTapLast;
	RoleProxy mainRole;
	/// <summary>
	/// Object whose local position the map is centred on; Start sets it to this object.
	/// </summary>
	public static GameObject camObj;

	void Awake()
	{
		cs = this;
	}

	void OnDestroy()
	{
		// Clear cs only if it still refers to this instance, so a newer controller stays
		// registered.
		if (cs == this) {
			cs = null;
		}
	}	

	public void OnTapRole(RoleProxy role)
	{
		if (role.IsMainRole ()) {
			DlgShortcut.Show (role);
		} else {
			var jd = new JsonData ();
			jd ["role"] = role.id.ToJsonData ();
			WorldProxy.instance.SendDataToServer ("TapRole", jd);
		}
	}

	public void Tap2Move()
	{
		// Taps less than 0.5 s apart are dropped; only accepted taps update timeTapLast.
		if (Time.realtimeSinceStartup - timeTapLast < 0.5f) {	// 这段时间Scene会自动过来
			return;
		}
		timeTapLast = Time.realtimeSinceStartup;
		// The tap position comes from UICamera.currentTouch, so this only works inside a touch
		// event. The path must be found before movement on it starts.
		var pos = TouchPos2Grid (UICamera.currentTouch.pos);
		this.mainRole.FindPathTo (pos);
		this.mainRole.StartMoveOnPath ();
	}

	public void OnTapNpc(NpcProxy npc)
	{
		Debug.Log ("TapNpc " + npc.id.name);
		WorldProxy.instance.SendDataToServer ("TapNpc", "npc", npc.id.serial);
		// The server hears about the NPC tap, and the role also walks to the tapped cell.
		Tap2Move ();
	}

	public void WantChatToNpc(NpcProxy npc = null)
	{
		Debug.Log ("WantChatToNpc");

		if (npc == null) {
			// With no argument, the NPC the role faces is used; when there is none, nothing is
			// sent.
			npc = this.mainRole.GetNpcFaced ();
		}

		if (npc != null) {
			var jd = new JsonData ();
			jd ["npc_id"] = npc.npc_id;
			jd ["id"] = npc.id.ToJsonData ();
			WorldProxy.instance.SendDataToServer ("TalkToNpc", jd);
		} else {
			Debug.Log("Face no npc");
		}
	}

	public void WantBuy()
	{
		// WantBuy and WantSell send the same id/npc_id payload under different command names.
		var npc = mainRole.GetNpcFaced ();

		if (npc != null) {
			var jd = new JsonData ();
			jd ["id"] = npc.id.ToJsonData ();
			jd ["npc_id"] = npc.npc_id;
			WorldProxy.instance.SendDataToServer ("BuyFromNpc", jd);
		} else {
			Debug.Log("Face no npc");
		}
	}

	public void WantSell()
	{
		var npc = mainRole.GetNpcFaced ();

		if (npc != null) {
			var jd = new JsonData ();
			jd ["id"] = npc.id.ToJsonData ();
			jd ["npc_id"] = npc.npc_id;
			WorldProxy.instance.SendDataToServer ("SellToNpc", jd);
		} else {
			Debug.Log("Face no npc");
		}
	}

	public void WantCastSkill(int skill_id)
	{
		var jd = new JsonData ();
		jd ["id"] = mainRole.id.ToJsonData ();
		jd ["skill"] = skill_id;
		WorldProxy.instance.SendDataToServer ("CastSkill", jd);
	}

	public void WantUseItem(int item_id)
	{
		var jd = new JsonData ();
		jd ["id"] = mainRole.id.ToJsonData ();
		jd ["item"] = item_id;
		WorldProxy.instance.SendDataToServer ("UseItem", jd);
	}

	public void WantPick()
	{
		var jd = new JsonData ();
		jd ["id"] = mainRole.id.ToJsonData ();
		// The pick target is whatever GetValidPickFaced returns for the faced cell.
		jd ["pick"] = mainRole.GetValidPickFaced ();
		WorldProxy.instance.SendDataToServer ("Pick", jd);
		Debug.LogWarning ("WantPick");
	}

	public void WantFish()
	{
		var jd = new JsonData ();
		jd ["id"] = mainRole.id.ToJsonData ();
		WorldProxy.instance.SendDataToServer ("Fish", jd);
		Debug.LogWarning ("WantFish");
	}

	public void WantCrashTree()
	{
		var jd = new JsonData ();
		jd ["id"] = mainRole.id.ToJsonData ();
		WorldProxy.instance.SendDataToServer ("CrashTree", jd);
		Debug.LogWarning ("CrashTree");
	}

	public override void Start ()
	{
		this.gameObject.name = "MainRole";
		// Assumes the map root is this object's grandparent in the hierarchy.
		mapRoot = transform.parent.parent.gameObject;
		mainRole = WorldProxy.instance.mainRole;
		camObj = gameObject;

		// Walls are computed here once, and CalcMapRootPos recomputes them on every call.
		CalcWall (mapRoot.transform);
		base.Start ();
	}

	public static void SetRide(int newRide)
	{
		if (cs != null) {
			// Mounting is refused on maps whose ride_type is above 0; passing 0 is always allowed.
			// Nothing happens when no controller exists.
			if (newRide > 0 && WorldProxy.instance.mainRole.myMap.info.ride_type > 0) {
				DlgMsg.Show (StrInfo.GetFormatVal ("此地禁止使用坐骑"), 5f);
				return;
			}
			WorldProxy.instance.mainRole.SetRide (newRide);
		}
	}

	public void ToggleRide()
	{
		WorldProxy.instance.mainRole.ToggleRide ();
		// The animation component is rebound after the toggle so the view matches the new ride
		// state.
		gameObject.GetComponent<RoleAni> ().SetRoleEntity (WorldProxy.instance.mainRole);
	}
		
	/// <summary>
	/// Calcs the wall of the map
	/// </summary>
	/// <param name="mapRootTransform">Map root transform.</param>
	static void CalcWall(Transform mapRootTransform)
	{
		
		// Example: a 1280x720 screen with a 2000x1000 px map at scale 1 gives rightWall -640,
		// leftWall 640-2000=-1360 and topWall -360+1000=640. bottomWall is 360 minus 48 scaled by
		// dlgScale.y.
		if (WorldProxy.instance == null || WorldProxy.instance.curMap == null) {
			return;
		}
		rightWall = -Screen.width / 2;
		leftWall = Screen.width / 2 - WorldProxy.instance.curMap.pixelWidth * mapRootTransform.localScale.x;

		topWall = -Screen.height / 2 + WorldProxy.instance.curMap.pixelHeight * mapRootTransform.localScale.y;
		bottomWall = Screen.height / 2 - 48 * DlgUtil.dlgScale.y;
	}

	void OnTriggerEnter(Collider collider)
	{
		Debug.Log ("trigger " + collider.gameObject.name + " enter " + gameObject.name);
	}

	public override void Update ()
	{
		base.Update ();

		if (Input.GetMouseButtonDown (1)) {
			Debug.Log ("RClick ");
			CallLuaFunction ("OnMouseButtonDown", this, 1);
		}
	}

	public void OnReachedNextGrid()
	{
		// The coordinates passed are those of gridNext, the cell just reached.
		CallLuaFunction ("OnReachedNextGrid", (WorldProxy.instance.mainRole));
		MapLua.CallLua ("OnMainRoleReachedPos", WorldProxy.instance.mainRole.move.gridNext.x, WorldProxy.instance.mainRole.move.gridNext.y);
		StoryLua.CallLua ("OnMainRoleReachedPos", WorldProxy.instance.mainRole.move.gridNext.x, WorldProxy.instance.mainRole.move.gridNext.y);
	}

	public void OnMoveOnPathReachedEnd()
	{
		CallLuaFunction ("OnMoveOnPathReachedEnd", WorldProxy.instance.mainRole);
		MapLua.CallLua ("OnMoveOnPathReachedEnd", WorldProxy.instance.mainRole);
		StoryLua.CallLua ("OnMoveOnPathReachedEnd", WorldProxy.instance.mainRole);
	}

	public void CheckMoveDir()
	{
		mainRole = WorldProxy.instance.mainRole;
		// Direction input applies only when stateInMap is 0 and the main role controls movement;
		// otherwise nothing changes.
		if (mainRole != null && mainRole.stateInMap == 0 && mainRole.moveCtrlBy == MoveCtrlBy.MainRole) {
			if (mainRole.move.moveAct == 0) {
				// 已寻路时，有新的方向时不停止当前寻路；没寻路时，停止当前寻路，改按方向移动
				if (mainRole.tapMovePath.Count == 0) {
					WorldProxy.instance.mainRole.WantMove (UIMoveCtrl.curWantMove);
					// If the cell is unchanged after WantMove, the role did not advance. The sound
					// plays only when the direction differs from the last one and is not -1, so
					// holding one direction against an obstacle plays it once.
					if (mainRole.pos.grid == mainRole.move.gridNext) {
						if (lastWantMoveDir != UIMoveCtrl.curWantMove && UIMoveCtrl.curWantMove != -1) {
							ResMgr.PlaySndForCond ("地图撞墙");
						}
						lastWantMoveDir = UIMoveCtrl.curWantMove;
					}
				}
			} else {
				// While moveAct is non-zero, any wanted move is cancelled.
				WorldProxy.instance.mainRole.CancelWantMove ();
				Debug.Log ("CancelWantMove");
			}
		}
	}

	public GridPos Mouse2Grid()
	{
		var grid = new GridPos ();
		// Removes the screen centre and map root offset, undoes the scale and divides by 32, with
		// y flipped. Example: a 1280x720 screen, root at (-400,300), scale 1 and mouse at
		// (700,400) give x=(700-640+400)/32=14 and y=(300-400+360)/32=8.
		grid.x = Convert.ToInt32 ((Input.mousePosition.x - Screen.width / 2 - mapRoot.transform.localPosition.x) / mapRoot.transform.localScale.x) / 32;
		grid.y = Convert.ToInt32((mapRoot.transform.localPosition.y - Input.mousePosition.y + Screen.height / 2) / mapRoot.transform.localScale.y) / 32;
		Debug.Log ("mouse " + Input.mousePosition + ", pos=" + grid);
		return grid;
	}

	public GridPos TouchPos2Grid(Vector3 touchPos)
	{
		// Same conversion as Mouse2Grid, but for a given touch position.
		return new GridPos(){x = Convert.ToInt32((touchPos.x - Screen.width / 2 - mapRoot.transform.localPosition.x) / mapRoot.transform.localScale.x) / 32,
			y = Convert.ToInt32((mapRoot.transform.localPosition.y - touchPos.y + Screen.height / 2) / mapRoot.transform.localScale.y) / 32};
	}

	/// <summary>
	/// 换座标系，以屏幕左下角为原点，向右和上为正方向
	/// </summary>
	/// <returns>The to ui.</returns>
	/// <param name="pos">Position.</param>
	public static Vector3 World2UI(Vector3 pos)
	{
		// Subtracts integer halves of the screen size, so an odd width drops the half pixel.
		return new Vector3(pos.x - Screen.width / 2, pos.y - Screen.height / 2);
	}

	public void Blink(GridPos pos)
	{
		JsonData cmd = new JsonData ();
		cmd ["id"] = mainRole.id.ToJsonData ();
		EntityPosData pd = new EntityPosData ();
		pd.grid = pos;
		// Keeps the current map and instance, so only the grid cell changes in the request.
		pd.mapId = mainRole.pos.mapId;
		pd.mapInstanceId = mainRole.pos.mapInstanceId;
		cmd ["pos"] = pd.ToJsonData ();
		WorldProxy.instance.SendDataToServer ("EntityPos", cmd);
	}

	public void SendKeyDownToServer(KeyCode key)
	{
		var jd = new JsonData ();
		jd ["cmd"] = "KeyDown";
		jd ["key"] = key.ToString ();
		// Sent as a raw JSON command with a cmd field, not as a named message.
		WorldProxy.instance.SendJsonToServer (jd);
	}

	void LateUpdate()
	{
		// The direction is applied before the camera moves, so the map follows the position after
		// this frame's move request.
		CheckMoveDir ();
		AdjustMapRootPos ();
	}

	public static void AdjustMapRootPos()
	{
		// Skipped while a map is loading, or when there is no controller, map or camera target.
		if (cs == null || WorldProxy.instance == null || WorldProxy.instance.curMap == null || MapMonitor.cs.bLoading || camObj == null) {
			return;
		}
		cs.mapRoot.transform.localPosition = CalcMapRootPos (camObj.transform.localPosition, cs.mapRoot.transform);
	}

	public static Vector3 CalcMapRootPos(Vector3 mainRolePos, Transform mapRootTransform)
	{// 当实际显示区域的宽小于地图宽时，将镜头锁定在地图两旁区域内
		// Negating the scaled target position puts the target at the map root's origin, then each
		// axis is clamped. Example, using the CalcWall case: target x=100 gives -100, which is
		// above rightWall -640, so x becomes -640; target x=1900 gives -1900, clamped to -1360. A
		// map no wider than the screen is centred instead, at x=-width*scale/2.
		var pos = new Vector3(-mainRolePos.x * mapRootTransform.localScale.x, -mainRolePos.y * mapRootTransform.localScale.y, 0);

		CalcWall (mapRootTransform);
		if (WorldProxy.instance.curMap.pixelWidth * mapRootTransform.localScale.x > Screen.width) {
			if (pos.x > rightWall) {
				pos.x = rightWall;
			}
			if (pos.x < leftWall) {
				pos.x = leftWall;
			}
		} else {
			pos.x = -WorldProxy.instance.curMap.pixelWidth * mapRootTransform.localScale.x / 2;
		}

		if (WorldProxy.instance.curMap.pixelHeight * mapRootTransform.localScale.y > Screen.height) {
			// 当实际显示区域的宽小于地图宽时，将镜头锁定在地图两旁区域内
			if (pos.y < bottomWall) {
				pos.y = bottomWall;
			}
			if (pos.y > topWall) {
				pos.y = topWall;
			}
		} else {
			// A map no taller than the screen gets y=+height*scale/2 instead of being clamped.
			pos.y = WorldProxy.instance.curMap.pixelHeight * mapRootTransform.localScale.y / 2;
		}

		return pos;
	}

	void OnEnable()
	{
		DlgDarking.BeginLight ();
		UIMap.Show (true);
	}

	void OnMainRoleStop()
	{
		UIMapInteractive.cs.CheckMainRoleState ();
	}

	void OnMainRoleJump()
	{
		ResMgr.PlaySndForCond ("地图跳跃");
	}

	public static void SetCameraFollowEntity(EntityProxy ent)
	{
		if (ent == null || ent.view == null) {
			// A null entity, or one without a view, makes the camera follow this role again; cs
			// must exist for this to work.
			camObj = cs.gameObject;
		} else {
			camObj = ent.view as GameObject;
		}
	}
}
