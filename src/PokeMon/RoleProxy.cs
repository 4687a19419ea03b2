/*
 * Models one role on the map. Create reads it from JSON, adds it to the map's role manager and
 * builds its following pets. A role counts as the main role when it is the same object as
 * WorldProxy.instance.mainRole. Only then do move, ride and follow changes go to the server. Tap
 * movement works in two steps: FindPathTo fills tapMovePath, and then StartMoveOnPath takes one
 * grid from it each time OnReachedNextGrid fires. The facing queries look at the grids ahead of
 * pos.grid along move.faceDir.
 */
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine;
using ICSharpCode.SharpZipLib.GZip;
using UICallbacks;
using SLua;

namespace PokeMon {
[CustomLuaClass]
public class RoleProxy: EntityProxy, IRole, ISqlDataOwner {
	public PetMgr petMgr;
	public ItemMgr itemMgr;
	public int stateInMap;
	public EMoveCtrlBy moveCtrlBy;
	public ItemHistoryMgr itemHistoryMgr;
	public PetHistoryMgr petHistoryMgr;
	public MapPickMgr mapPickMgr;
	public EntityMgr<FollowPet> followPetMgr;
	public TeamMgr teamMgr;
	public int lockByScript;
	public MailMgr mailMgr;
	public QuestMgr questMgr;
	public RoleObjDataMgr<RoleCloth> clothMgr;
	public RoleObjDataMgr<RoleLihui> lihuiMgr;
	public RoleObjDataMgr<Medal> medalMgr;
	public RoleObjDataMgr<Badge> badgeMgr;
	public RoleObjDataMgr<Title> titleMgr;
	public RoleObjDataMgr<Fame> fameMgr;
	public RoleObjDataMgr<RoleCookie> cookieMgr;
	public PvpQuestMgr pvpQuestMgr;
	public int fishingWith;
	public RolePvpData pvpData;
	public RoleToday today;
	public RoleObjDataMgr<RoleActivityData> activityDataMgr;
	public FriendMgr friendMgr;
	public RoleObjDataMgr<BlackList> blacklist;
	public RoleObjDataMgr<FriendReq> friendReqMgr;
	public WhisperMgr whisperMgr;
	public List<ProtocolChat> chatHistory;

	public RoleVisualData visual = new RoleVisualData();
	public RoleLihuiData lihui = new RoleLihuiData();
	/// <summary>
	/// Parsed list of following pets; OnPetFollowChanged rebuilds followPetMgr from it, with one
	/// FollowPet for each entry.
	/// </summary>
	FollowPetsData followPets = new FollowPetsData();
	public MapPlantDataMgr plantMgr = new MapPlantDataMgr();
	public RoleBuffMgr buffMgr = new RoleBuffMgr();
	public List<int> shortcutItems = new List<int>();
	public List<GridPos> tapMovePath = new List<GridPos> ();
	/// <summary>
	/// Target of WantMoveToTapGrid's axis-by-axis stepping; it is set back to null once the target
	/// is reached or the role is blocked.
	/// </summary>
	GridPos tapMoveTarget;
	public static int mainRoleMoveDir = -1;

	/// <summary>
	/// Never returns null: when activityDataMgr is missing or has no entry, it returns a new object
	/// holding only the id, and does not add that object to the manager.
	/// </summary>
	public RoleActivityData GetActivityData(int activityId) {
		RoleActivityData data = null;
		if (activityDataMgr != null){
			data = activityDataMgr.FindById(activityId);
		}
		if (data == null) {
			data = new RoleActivityData();
			data.id = activityId;
		}
		return data;
	}

	/// <summary>
	/// The follow pets are built last, after id, position, movement and visual have been read from
	/// proto.
	/// </summary>
	public void Create(JsonData proto, MapProxy curMap)
	{
		this.myMap = curMap;
		this.id.FromJsonData(proto["id"]);
		this.pos.FromJsonData(proto["pos"]);
		this.move.FromJsonData(proto["move"]);
		this.visual.FromJsonData(proto["visual"]);
		curMap.roleMgr.Add (this);
		moveCtrl = null;

		OnPetFollowChanged(proto ["follow_pets"]);
	}

	/// <summary>
	/// followPetMgr is used without a null check here, so OnPetFollowChanged (which Create calls)
	/// must have run first.
	/// </summary>
	public override void OnHeartBeat (int msDelta)
	{
		base.OnHeartBeat (msDelta);
		// Returning true keeps DoEach going; GetAreaFaced returns false to stop it early.
		followPetMgr.DoEach (delegate(FollowPet pet) {
			pet.OnHeartBeat(msDelta);
			return true;
		});
	}
	//跟随者数据
	public bool PetIsFollowing(string guid)
	{
		return followPets.PetIsFollowing (guid);
	}
	/// <summary>
	/// Snaps each follow pet onto its follow position and resets its view; this does nothing until
	/// the first follow list arrives.
	/// </summary>
	public void ResetFollowPetsPos() {
		if (followPetMgr != null) {
			followPetMgr.DoEach (delegate(FollowPet pet) {
				pet.ForceStopAt (pet.MyFollowPos());
				pet.SendMsgToView ("ResetEntityState");
				return true;
			});
		}
	}
	/// <summary>
	/// The old pets' views are destroyed before the list is cleared, otherwise their view objects
	/// would outlive the entities. The pets are then rebuilt from scratch.
	/// </summary>
	public void OnPetFollowChanged(JsonData jsonFollowPets)
	{
		followPets.FromJsonData (jsonFollowPets);
		if (followPetMgr != null) {
			followPetMgr.DoEach (delegate(FollowPet pet) {
				pet.SendMsgToView ("DestroyEntity");
				return true;
			});
			followPetMgr.entities.Clear ();
		} else {
			followPetMgr = new EntityMgr<FollowPet> ();
		}
		for (int i=0; i<followPets.Count; i++) {
			FollowPet pet = new FollowPet ();
			pet.SetFollowPet(this, i, followPets.followPets[i]);
			followPetMgr.Add(pet);
		}
		SendMsgToView ("OnPetFollowChanged");
	}
	
	public FollowPet GetFollowPet(int idx) {
		return followPetMgr.Find (idx);
	}

	/// <summary>
	/// Identity comparison against the world's main role, not a comparison of ids.
	/// </summary>
	public bool IsMainRole()
	{
		return this == WorldProxy.instance.mainRole;
	}

	/// <summary>
	/// A stop clears moveAct before the jump check runs, so a stop wins over a jump. A moveAct of 2
	/// is kept and reported as a jump; any other value is reset to 0.
	/// </summary>
	public override void OnMoveStateChanged (){
		base.OnMoveStateChanged ();

		if (IsMainRole ()) {
			if(moveCtrlBy != EMoveCtrlBy.Server) {
				SubmitMoveToServer();
			}
			if(pos.grid == move.gridNext) {
				move.moveAct = 0;
				SendMsgToView("OnMainRoleStop");
			}
			if(move.moveAct == 2) {
				SendMsgToView("OnMainRoleJump");
			}else {
				move.moveAct = 0;
			}
		}
	}
	/// <summary>
	/// Clears both the target and the queued path, then redraws the target marker.
	/// </summary>
	public void StopMoveToTapGrid() {
		tapMoveTarget = null;
		tapMovePath.Clear ();
		if (MapMonitor.cs != null) {
			MapMonitor.cs.RefreshTapMoveTarget();
		}
	}
	/// <summary>
	/// With an empty path it returns the pixel position of the fixed grid (-100,-100).
	/// </summary>
	public Vector3 GetTapMoveTargetPixelPos() {
		if (tapMovePath.Count > 0) {
			return GetPixelPos(tapMovePath[tapMovePath.Count-1]);
		}
		return GetPixelPos(new GridPos(-100, -100));
	}
	/// <summary>
	/// The search starts from move.gridNext rather than pos.grid, and a found path is used only if
	/// it ends exactly on t; otherwise GetLineTo supplies a straight line. The leading gridNext is
	/// then dropped, e.g. gridNext (3,4) to t (5,4) gives [(3,4),(4,4),(5,4)] and keeps
	/// [(4,4),(5,4)]. An empty result only turns the role toward t.
	/// </summary>
	public void FindPathTo(GridPos t)
	{
		tapMovePath.Clear ();
		if (myMap.pathMesh == null) {
			myMap.BuildPathMesh();
		}
		List<PathFindingGrid> grids = myMap.FindPathFor (this, move.gridNext.x, move.gridNext.y, t.x, t.y);
		if (grids != null && grids.Count > 0 && grids[grids.Count-1].x == t.x && grids[grids.Count-1].y == t.y) {
			Debug.Log("PathFound "+pos.grid.ToString()+"-"+t.ToString());
			for(int i=0; i<grids.Count; i++) {
				tapMovePath.Add(new GridPos(grids[i].x, grids[i].y));
			}
		} else {
			Debug.Log("GetLineTo "+pos.grid.ToString()+"-"+t.ToString());
			tapMovePath = GetLineTo(t.x, t.y);
		}
		if (tapMovePath.Count > 0 && tapMovePath [0] == move.gridNext) {
			tapMovePath.RemoveAt(0);
		}
		if (tapMovePath.Count == 0) {
			FaceTo(t);
		}
		if (MapMonitor.cs != null) {
			MapMonitor.cs.RefreshTapMoveTarget();
		}
	}
	public void FaceTo(GridPos t)
	{
		FaceTo (pos.grid.GetDirTo (t));
	}
	/// <summary>
	/// Runs only under client control and outside a fight. A head equal to pos.grid is dropped
	/// first. The next head then gives the direction from gridNext and is popped, so each call
	/// takes one step. When nothing is left it cancels the wanted move.
	/// </summary>
	public void StartMoveOnPath() {
		if (moveCtrlBy  == EMoveCtrlBy.Client && WorldProxy.instance.curFight == null) {
			if(tapMovePath.Count > 0) {
				if(tapMovePath[0] == pos.grid) {
					tapMovePath.RemoveAt(0);
				}
				if (tapMovePath.Count > 0) {
					move.moveAct = 0;
					int dir = move.gridNext.GetDirTo (tapMovePath [0]);
					WantMove(dir);
					tapMovePath.RemoveAt(0);
					if(tapMovePath.Count == 0) {
						Debug.Log("ReachEnd");
					}
				} else {
					CancelWantMove();
				}
			}else {
				CancelWantMove();
			}
		}
	}
	/// <summary>
	/// Picks the axis with the larger gap. Inside each branch the second if overrides the first,
	/// e.g. pos (2,2) and target (6,3) has a y gap of 1 and an x gap of 4, so it moves Right. If
	/// both gaps are 0, dirToMove stays -1 and the target is cleared.
	/// </summary>
	void WantMoveToTapGrid() {
		Debug.Log ("WantMoveToTapGrid");
		if (tapMoveTarget != null) {
			if (move.moveAct == 0 && moveCtrlBy == EMoveCtrlBy.Client) {
				if (WorldProxy.instance.curFight == null) {
					int dirToMove = -1;
					//search primary axis
					if (Math.Abs(pos.grid.y - tapMoveTarget.y) < Math.Abs(pos.grid.x - tapMoveTarget.x)) {
						if(pos.grid.y < tapMoveTarget.y) {
							dirToMove = (int)EDir.Down;
						}else if(pos.grid.y > tapMoveTarget.y) {
							dirToMove = (int)EDir.Up;
						}
						if(pos.grid.x < tapMoveTarget.x) {
							dirToMove = (int)EDir.Right;
						} else if(pos.grid.x > tapMoveTarget.x) {
							dirToMove = (int)EDir.Left;
						}
					}else {
						if(pos.grid.x < tapMoveTarget.x) {
							dirToMove = (int)EDir.Right;
						}else if(pos.grid.x > tapMoveTarget.x) {
							dirToMove = (int)EDir.Left;
						}
						if(pos.grid.y < tapMoveTarget.y) {
							dirToMove = (int)EDir.Down;
						} else if(pos.grid.y > tapMoveTarget.y) {
							dirToMove = (int)EDir.Up;
						}
					}
					
					if(dirToMove >= 0) {
						Debug.Log ("WantMoveToTapGrid "+dirToMove);
						WantMove(dirToMove);
						
						// When gridNext did not change after WantMove the step was blocked: an odd
						// direction falls back to the vertical axis and an even one to the
						// horizontal axis. If the role is still stuck, or now at the target,
						// tapMoveTarget is cleared.
						if(move.gridNext == tapMoveTarget) {
							Debug.Log ("TapMoveTarget reached.");
							tapMoveTarget = null;
						}else if(move.gridNext != pos.grid) {
							Debug.Log ("moving");
						} else {
							//cannot move toward primary axis, try secondary axis
							if(dirToMove%2 == 1) {
								dirToMove = -1;//dirToMove%2 == 1
								if(pos.grid.y < tapMoveTarget.y) {
									dirToMove = (int)EDir.Down;
								}else if(pos.grid.y > tapMoveTarget.y) {
									dirToMove = (int)EDir.Up;
								}
							}else {
								dirToMove = -1;//dirToMove%2 == 0
								if(pos.grid.x < tapMoveTarget.x) {
									dirToMove = (int)EDir.Right;
								} else if(pos.grid.x > tapMoveTarget.x) {
									dirToMove = (int)EDir.Left;
								}
							}
							Debug.Log ("fix move dir "+dirToMove);
							if(dirToMove >= 0) {
								WantMove(dirToMove);
							}
							if(move.gridNext == tapMoveTarget || move.gridNext == pos.grid) {
								Debug.Log ("Cannot move anymore");
								tapMoveTarget = null;
							}
						}
					} else {
						tapMoveTarget = null;
					}
				}else {
					tapMoveTarget = null;
				}
			}
		}
	}
	/// <summary>
	/// For the main role, each grid reached takes the next step of the tap path before the view and
	/// the marker are refreshed.
	/// </summary>
	public override void OnReachedNextGrid ()
	{
		base.OnReachedNextGrid ();
		if (IsMainRole()) {
			this.StartMoveOnPath();
			this.SendMsgToView("OnReachedNextGrid");

			if (MapMonitor.cs != null) {
				MapMonitor.cs.RefreshTapMoveTarget();
			}
		}
	}

	/// <summary>
	/// When not riding and the prop "fengsuxie" is positive, speed becomes 200, compared with 150
	/// or 100 in ResetSpeed.
	/// </summary>
	public override void OnRideStateChanged ()
	{
		base.OnRideStateChanged ();
		if (move.ride == 0 && propMgr.GetPropInt ("fengsuxie") > 0) {
			move.moveSpeed = 200;
		}
	}
	
	/// <summary>
	/// Ignores duplicates; each add or remove saves the whole list.
	/// </summary>
	public void AddShortcut(int itemId) {
		if(shortcutItems.Contains(itemId)) {
			return;
		}
		shortcutItems.Add (itemId);
		SaveShortcut ();
	}
	public void RemoveShortcut(int itemId) {
		shortcutItems.Remove (itemId);
		SaveShortcut ();
	}
	public bool HasShortcut(int itemId) {
		return shortcutItems.Contains (itemId);
	}
	/// <summary>
	/// The list is stored as a JSON array prop, but the server gets it as JSON text, e.g. [12,40]
	/// is sent as the string "[12,40]".
	/// </summary>
	void SaveShortcut() {
		JsonData json = new JsonData ();
		json.SetJsonType (JsonType.Array);
		for (int i=0; i<shortcutItems.Count; i++) {
			json.Add(shortcutItems[i]);
		}
		propMgr.SetProp ("shortcut", json);
		JsonData playerData = new JsonData();
		playerData ["shortcut"] = json.ToJson ();
		WorldProxy.instance.SendDataToServer("Shortcut", playerData);
	}
	/// <summary>
	/// Appends to shortcutItems without clearing it, so it expects an empty list.
	/// </summary>
	public void RestoreShortcut() {
		JsonData jsonShortcut = propMgr.GetPropJson ("shortcut");
		if (jsonShortcut != null && jsonShortcut.IsArray) {
			for (int i=0; i<jsonShortcut.Count; i++) {
				shortcutItems.Add ((int)jsonShortcut [i]);
			}
		}
	}
	public void ToggleShortcut(int itemId) {
		if (HasShortcut (itemId)) {
			RemoveShortcut(itemId);
		} else {
			AddShortcut (itemId);
		}
	}
	/// <summary>
	/// Choosing the current ride dismounts and leaves visual.ride unchanged. Either way the server
	/// receives newRide, e.g. riding 3 and calling SetRide(3) dismounts but still sends 3.
	/// </summary>
	public void SetRide(int newRide) {
		if (move.ride == newRide) {
			ChangeRide (0);
		} else {
			ChangeRide (newRide);
			visual.ride = newRide;
		}
		if (IsMainRole ()) {
			WorldProxy.instance.SendDataToServer ("ChangeRide", "ride", newRide);
			SubmitMoveToServer ();
		}
	}
	/// <summary>
	/// Switches between 0 and the remembered visual.ride; if visual.ride is 0, the role stays on
	/// foot.
	/// </summary>
	public void ToggleRide() {
		ChangeRide (move.ride == visual.ride ? 0 : visual.ride);
		SubmitMoveToServer ();
	}
	/// <summary>
	/// faceDir is recomputed only while moving, before the whole entity JSON is sent.
	/// </summary>
	public void SubmitMoveToServer() {
		if (IsMainRole ()) {
			if (moveCtrlBy != EMoveCtrlBy.Server) {

				if(move.gridNext != pos.grid) {
					move.faceDir = GridPos.CalcFaceDir(pos.grid, move.gridNext);
				}
				WorldProxy.instance.SendDataToServer ("EntityMove", this.ToJsonData());
			}
		}
	}
	public GridPos GetGridFaced() {
		return pos.grid.GetPosAt(move.faceDir, 1);
	}
	/// <summary>
	/// Scans up to three grids ahead. An empty grid lets the scan continue only when its zd value
	/// is EWalkable.V1, e.g. a V1 grid at distance 1 and an NPC at distance 2 returns that NPC.
	/// </summary>
	public NpcProxy GetNpcFaced() {
		if(curMap == null || curMap.npcMgr == null) {
			return null;
		}
		for (int distance = 1; distance <= 3; distance++) {
			GridPos grid = pos.grid.GetPosAt (move.faceDir, distance);
			NpcProxy npc = curMap.npcMgr.FindByPos (grid);
			if (npc == null) {
				if (curMap.info.GetZdAt (grid) == (int)EWalkable.V1) {
					continue;
				}
				return null;
			} 
			return npc;
		}
		return null;
	}
	/// <summary>
	/// Returns the first area containing the faced grid.
	/// </summary>
	public MapAreaProxy GetAreaFaced() {
		if(curMap == null || curMap.areaMgr == null) {
			return null;
		}
		GridPos facedGrid = pos.grid.GetPosAt (move.faceDir, 1);
		MapAreaProxy ret = null;
		curMap.areaMgr.DoEach (delegate(MapAreaProxy area) {
			if(area.GridInArea(facedGrid)) {
				ret = area;
				return false;
			}
			return true;
		});
		return ret;
	}
	public MapObjProxy GetObjFaced() {
		if(curMap == null || curMap.objMgr == null) {
			return null;
		}
		GridPos facedGrid = pos.grid.GetPosAt (move.faceDir, 1);
		return curMap.objMgr.FindByPos (facedGrid);
	}
	public int GetMapPickFaced() {
		if (curMap == null) {
			return 0;
		}
		return curMap.info.GetPickAt (GetGridFaced ());
	}
	/// <summary>
	/// Also returns 0 when mapPickMgr already holds the faced pick id.
	/// </summary>
	public int GetValidPickFaced() {
		int pickId = GetMapPickFaced ();
		if (pickId > 0 && mapPickMgr != null) {
			if (mapPickMgr.FindById (pickId) != null) {
				return 0;//had been ticked
			}
		}
		return pickId;
	}
	/// <summary>
	/// Without a map, both this and GetTileCur return EWalkable.V1.
	/// </summary>
	public EWalkable GetTileFaced() {
		if(curMap == null) {
			return EWalkable.V1;
		}
		return (EWalkable)curMap.info.GetZdAt(pos.grid.GetPosAt (move.faceDir, 1));
	}
	public int GetYdFaced() {
		if (curMap == null) {
			return -1;
		}
		return curMap.info.GetYdAt(pos.grid.GetPosAt (move.faceDir, 1));
	}
	public EWalkable GetTileCur() {
		if(curMap == null) {
			return EWalkable.V1;
		}
		return (EWalkable)curMap.info.GetZdAt(pos.grid);
	}
	/// <summary>
	/// Swaps locally first; the server gets only the two guids.
	/// </summary>
	public void SwapPetItem(PetData p1, PetData p2) {
		int tmpItem = p1.item;
		p1.item = p2.item;
		p2.item = tmpItem;
		JsonData jsonData = new JsonData ();
		jsonData ["pet1"] = p1.guid;
		jsonData ["pet2"] = p2.guid;
		WorldProxy.instance.SendDataToServer ("SwapPetItem", jsonData);
	}
	/// <summary>
	/// The item is taken from the main role's itemMgr, whichever role this is. An itemId of 0 or
	/// less removes nothing, and the pet's previous item is overwritten without being added back
	/// here.
	/// </summary>
	public void SetPetItem(PetData curPet, int itemId) {
		curPet.item = itemId;
		if (itemId > 0) {
			WorldProxy.instance.mainRole.itemMgr.RemoveItem(itemId, 1);
		}
		JsonData jsonData = new JsonData ();
		jsonData ["guid"] = curPet.guid;
		jsonData ["item"] = itemId;
		WorldProxy.instance.SendDataToServer ("SetPetItem", jsonData);
	}
	public void SwapPetPos(PetData p1, PetData p2) {
		petMgr.SwapPet (p1, p2);
		JsonData jsonData = new JsonData ();
		jsonData ["pet1"] = p1.guid;
		jsonData ["pet2"] = p2.guid;
		WorldProxy.instance.SendDataToServer ("SwapPet", jsonData);
	}
	/// <summary>
	/// pet.pos is read after SetPos, so the server gets the position that petMgr assigned.
	/// </summary>
	public void SetPetPos(PetData pet, int newPos) {
		petMgr.SetPos (pet, newPos);
		JsonData jsonData = new JsonData ();
		jsonData ["pet"] = pet.guid;
		jsonData ["pos"] = pet.pos;
		WorldProxy.instance.SendDataToServer ("SetPetPos", jsonData);
	}
	/// <summary>
	/// Control by a paused client script hands movement back to the client when the path ends; the
	/// view is notified in every case.
	/// </summary>
	public override void OnMoveOnPathReachedEnd ()
	{
		if(moveCtrlBy == EMoveCtrlBy.ClientScript && moveCtrl != null && moveCtrl.paused != 0) {
			moveCtrl = null;
			moveCtrlBy = EMoveCtrlBy.Client;
		}
		SendMsgToView ("OnMoveOnPathReachedEnd");
	}
	public MapPlantData GetPlantDataFaced() {
		if (plantMgr == null) {
			return null;
		}
		return plantMgr.GetPlantAt (pos.mapId, GetGridFaced ());
	}
	public void RenamePet(string petGuid, string newName, int useItem) {
		JsonData json = new JsonData ();
		json ["v"] = newName;
		json ["p"] = petGuid;
		json ["i"] = useItem;
		WorldProxy.instance.SendDataToServer ("RenamePet", json);
	}
	/// <summary>
	/// Same message shape as RenamePet, with an empty "p" in place of a pet guid.
	/// </summary>
	public void Rename(string newName, int useItem) {
		JsonData json = new JsonData ();
		json ["v"] = newName;
		json ["p"] = string.Empty;
		json ["i"] = useItem;
		WorldProxy.instance.SendDataToServer ("Rename", json);
	}
	public int GetUID() {
		return id.serial;
	}
	/// <summary>
	/// Only for the main role: any data whose type name contains "ItemData" is sent as ViewItem.
	/// </summary>
	public void OnDataNew(ISqlData data) {
		if (IsMainRole ()) {
			if (data.GetType ().ToString ().Contains ("ItemData")) {
				WorldProxy.instance.SendDataToServer ("ViewItem", (data as JsonableData).ToJsonData ());
			}
		}
	}
	public void OnDataUpdate(ISqlData data){
		if (IsMainRole ()) {
			if (data.GetType ().ToString ().Contains ("ItemData")) {
				WorldProxy.instance.SendDataToServer ("ViewItem", (data as JsonableData).ToJsonData ());
			}
		}
	}
	public void OnDataRemove(ISqlData data){}

	public ItemMgr GetItemMgr() {
		return itemMgr;
	}
	public PetMgr GetPetMgr() {
		return petMgr;
	}
	public int GetCurStep() {
		return propMgr.GetPropInt ("step");
	}
	public int GetPlayTime() {
		return propMgr.GetPropInt ("play");
	}
	public int GetMapId() {
		return pos.mapId;
	}
	/// <summary>
	/// Sends a request only when the follow state differs; the local followPets is not changed
	/// here.
	/// </summary>
	public void SetPetFollow (PetData pet, bool follow) {
		if (pet == null) {
			return;
		}
		if (!IsMainRole ()) {
			return;
		}
		if (followPets.PetIsFollowing (pet.guid) != follow) {
			JsonData json = new JsonData ();
			json ["pet"] = pet.guid;
			json ["f"] = follow ? 1 : 0;
			WorldProxy.instance.SendDataToServer ("PetFollow", json);
		}
	}
	/// <summary>
	/// Guids with no matching pet in petMgr are skipped.
	/// </summary>
	public List<PetData> GetTeam(int teamId) {
		Team team = teamMgr.FindById (teamId);
		List<PetData> ret = new List<PetData>();
		foreach(string guid in team.pets) {
			PetData pet = petMgr.Find(guid);
			if(pet != null) {
				ret.Add(pet);
			}
		}
		return ret;
	}
	
	//#jiaoyou
	public void AddBlacklist(int roleId) 
	{
		JsonData json = new JsonData ();
		json ["roleid"] = roleId;
		string rolename = string.Empty;
		RoleCard rc = WorldProxy.instance.GetRoleCard (roleId);
		if (rc != null) {
			rolename = rc.id.name;
		}
		if (string.IsNullOrEmpty(rolename)) {
			RoleProxy mapRole = WorldProxy.instance.curMap.roleMgr.Find(roleId);
			if (mapRole != null) {
				rolename = mapRole.id.name;
			}
		}
		if (string.IsNullOrEmpty(rolename)) {
			rolename = roleId.ToString();
		}
		json ["rolename"] = rolename;
		WorldProxy.instance.SendDataToServer ("AddBlacklist", json);
		BlackList bl = new BlackList ();
		bl.uid = id.serial;
		bl.id = roleId;
		bl.name = rolename;
		blacklist.AddData (bl);
	}
	public void RemoveBlacklist(int roleId)
	{
		blacklist.RemoveData (roleId);
		WorldProxy.instance.SendDataToServer ("RemoveBlacklist", "roleid", roleId);
	}
	public void SavePropToServer(string prop) {
		JsonData json = new JsonData ();
		json ["prop"] = prop;
		json ["val"] = propMgr.GetProp (prop);
		WorldProxy.instance.SendDataToServer ("SaveProp", json);
	}

	/// <summary>
	/// After the base reset, speed is 150 when "fengsuxie" is positive and 100 otherwise.
	/// </summary>
	public override void ResetSpeed ()
	{
		base.ResetSpeed ();
		if (propMgr.GetPropInt ("fengsuxie") > 0) {
			move.moveSpeed = 150;
		} else {
			move.moveSpeed = 100;
		}
	}
};
}
