/*
 * Keeps the client's view of the game world for one server connection: the current map, the main
 * role, the current fight, record lists and caches, plus the send helpers. Update drains received
 * packets through CommHandler, which logs each message and queues it as a WorldEvent under a lock;
 * other code pulls these one at a time with GetEvent. The handlers registered in RegisterProtocols
 * turn server JSON into role and map data. Messages named like "...Mgr" replace a whole manager on
 * mainRole, and single-entry messages call ReplaceData on the manager already there, so the
 * manager message has to arrive first. Every send path sets a "proto" field naming the command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Diagnostics;
using UnityEngine;

using MMONetworkFrame;
using Debug = UnityEngine.Debug;
using LitJson;
using SLua;

namespace PokeMon
{
	/// <summary>
	/// SLua uses this attribute to pick the class for its Lua bindings, so Lua scripts can reach
	/// these public members.
	/// </summary>
	[CustomLuaClass]
	public class WorldProxy
	{
		/// <summary>
		/// Set by the constructor, so it points at the most recently built WorldProxy; several
		/// handlers reach mainRole through it rather than through this.
		/// </summary>
		public static WorldProxy instance;
		/// <summary>
		/// Lock object for eventQueue; NotifyMonitor and GetEvent both take it before touching the
		/// queue.
		/// </summary>
		private object thisLock = new object();

		/// <summary>
		/// Both delegates are invoked without a null check, so they must be assigned before any
		/// message is handled or logged; invoking a null delegate throws.
		/// </summary>
		public Log log;
		public LogError logError;

		public MapProxy curMap;
		public int mainRoleSerial;
		public RoleProxy mainRole;
		public FightProxy curFight;
		/// <summary>
		/// Built once and never replaced. The fight protocols are bound to this instance when
		/// RegisterProtocols runs, so assigning a new adapter later would not redirect them. Its
		/// curFight is kept in step with curFight by OnFightStart and OnDisconnect.
		/// </summary>
		public FightAdapter fightAdapter = new FightAdapter(null);

		public TimerManager timerMgr = new TimerManager();
		public MMONetworkFrame.MMOClient tcpConn;

		public PvpShop pvpShop;

		//战斗记录播放
		public FightRecordProxy fightRecord;

		/// <summary>
		/// Keyed by the "arena" number of a RecordList message; within each list, records are
		/// unique by guid.
		/// </summary>
		public Dictionary<int, List<FightRecord>> arenaRecordList = new Dictionary<int, List<FightRecord>>();
		//已经看过的录像
		public HashSet<string> recordAlreadyView = new HashSet<string>();

		//cards
		public Dictionary<int, RoleCard> roleCards = new Dictionary<int, RoleCard>();

		//toplist cur
		public Toplist toplistCur;
		//toplist last
		public Toplist toplistLast;

		//my personal records
		public List<FightRecord> myRecordList;

		/// <summary>
		/// Seconds accumulated by Update that have not yet been spent on heartbeats.
		/// </summary>
		private float totalDeltaTime = 0f;
		private DateTime dtSvr;
		/// <summary>
		/// Server time minus local time, captured at EnterGameOK; it stays zero until then, so
		/// SvrNow equals local time before login.
		/// </summary>
		private TimeSpan tsDiff;
		/// <summary>
		/// Heartbeat period in seconds (0.05 s, sent to the map as 50 ms).
		/// </summary>
		private float heartbeat_interval = 0.05f;

		public WorldProxy()
		{
			instance = this;
		}

		/// <summary>
		/// Finalizer that shuts the connection down when the object is collected, if a connection
		/// was ever assigned.
		/// </summary>
		~WorldProxy()
		{
			if (tcpConn != null) {
				tcpConn.Shutdown ();
			}//end if
		}

		public TimerManager GetTimerMgr()
		{
			return this.timerMgr;
		}

		private Queue<WorldEvent> eventQueue = new Queue<WorldEvent>();
		/// <summary>
		/// Returns the oldest queued event, or null when the queue is empty; each call removes at
		/// most one event.
		/// </summary>
		public WorldEvent GetEvent()
		{
			lock (this.thisLock) {
				if (this.eventQueue.Count > 0) {
					return eventQueue.Dequeue ();
				}
				return null;
			}//end lock
		}

		public void TestConnectionAlive()
		{
		}

		/// <summary>
		/// Each frame drains the received packets through CommHandler, then runs at most one
		/// heartbeat. If a frame's deltaTime covers several intervals, the leftover stays in
		/// totalDeltaTime, so missed heartbeats are caught up one per frame rather than dropped.
		/// </summary>
		public void Update(float deltaTime)
		{
			if( tcpConn != null ) {
				tcpConn.ProcessReceivedPackets (this.CommHandler);
			}
			totalDeltaTime += deltaTime;
			// Example: with an interval of 0.05 and a 0.12 s frame, the total goes to 0.12, one
			// heartbeat runs and 0.07 remains. A following 0.01 s frame brings it to 0.08, another
			// heartbeat runs and 0.03 remains.
			if ( totalDeltaTime >= heartbeat_interval) {
				totalDeltaTime -= heartbeat_interval;
				HeartBeat();
			}//end if
		}

		void HeartBeat()
		{
			if (this.curMap != null) {
				// 1000 × 0.05 gives 50; Convert.ToInt32 rounds to the nearest integer, so the
				// float's tiny error does not matter.
				this.curMap.HeartBeat( Convert.ToInt32(1000.0f*heartbeat_interval) );
			}
		}

		/// <summary>
		/// Builds a WorldEvent from a message and queues it under the lock, so it can be called
		/// from a thread other than the one reading events.
		/// </summary>
		public void NotifyMonitor( string worldEventName, JsonData eventParam)
		{
			lock (this.thisLock) {
				WorldEvent evt = new WorldEvent ();
				evt.eventName = worldEventName;
				evt.json = eventParam;
				// The id is parsed only when the JSON has an "id" key. If parsing throws, the
				// error is logged and the event is still queued, carrying the partly filled
				// EntityIdData.
				if (eventParam != null && eventParam.Keys.Contains ("id")) {
					try{
						evt.id = new EntityIdData();
						evt.id.FromJsonData( eventParam["id"] );
					}catch(Exception ex) {
						this.logError ("invalid id field " + ex.Message);
					}//end try
				}//end if
				this.eventQueue.Enqueue (evt);
			} //end lock
		}

		private MapProxy CreateMapRun(MapData msd)
		{
			// The loading flag is raised before the map is built; the new map then replaces curMap
			// without any call on the old one.
			MapMonitor.cs.bLoading = true;
			MapProxy map = new MapProxy ();
			map.Init (msd);
			this.curMap = map;
			return map;
		}

		/// <summary>
		/// A null handler registers a protocol name without doing anything for it. Every message
		/// still reaches the event queue through CommHandler.
		/// </summary>
		public void RegisterProtocols()
		{
			//context-less protocols handler
			this.tcpConn.RegisterProtocol ("Disconnect", OnDisconnect);
			// Each call binds a protocol name to a handler on tcpConn, so tcpConn must be set
			// before this method runs.
			this.tcpConn.RegisterProtocol ("Json", OnJson);
			this.tcpConn.RegisterProtocol ("Chat", OnChat);
			this.tcpConn.RegisterProtocol ("EnterGameOK", OnEnterGameOK);
			this.tcpConn.RegisterProtocol ("InitRole", null);
			this.tcpConn.RegisterProtocol ("RolePets", OnRolePets );
			this.tcpConn.RegisterProtocol ("RoleItems", OnRoleItems);
			this.tcpConn.RegisterProtocol ("PetHistory", OnRolePetHistory );
			this.tcpConn.RegisterProtocol ("ItemHistory", OnRoleItemHistory);
			this.tcpConn.RegisterProtocol ("MapPickMgr", OnRoleMapPickData );
			this.tcpConn.RegisterProtocol ("Map_Pick", OnRoleOnePickData);
			this.tcpConn.RegisterProtocol ("MapPlant", OnRolePlantMgr );
			this.tcpConn.RegisterProtocol ("BuffMgr", OnRoleBuffMgr );
			this.tcpConn.RegisterProtocol ("PropMgr", OnRolePropMgr);
			this.tcpConn.RegisterProtocol ("PlantData", OnRolePlantData);

			this.tcpConn.RegisterProtocol ("TeamMgr", OnRoleTeamMgr );
			this.tcpConn.RegisterProtocol ("MailMgr", OnRoleMailMgr );
			this.tcpConn.RegisterProtocol ("Mail", OnMailData );
			this.tcpConn.RegisterProtocol ("QuestMgr", OnRoleQuestMgr );
			this.tcpConn.RegisterProtocol ("Quest", OnQuestData );
			this.tcpConn.RegisterProtocol ("ClothMgr", OnRoleClothMgr );
			this.tcpConn.RegisterProtocol ("RoleCloth", OnRoleCloth );
			this.tcpConn.RegisterProtocol ("LihuiMgr", OnRoleLihuiMgr );
			this.tcpConn.RegisterProtocol ("BadgeMgr", OnRoleBadgeMgr );
			this.tcpConn.RegisterProtocol ("Badge", OnRoleBadge );
			this.tcpConn.RegisterProtocol ("MedalMgr", OnRoleMedalMgr );
			this.tcpConn.RegisterProtocol ("RoleLihui", OnRoleLihui );
			this.tcpConn.RegisterProtocol ("lihui", OnLihuiData );
			this.tcpConn.RegisterProtocol ("pvp", OnPvpData );
			this.tcpConn.RegisterProtocol ("cookie", OnTieZhiMgr );
			this.tcpConn.RegisterProtocol ("RoleCookie", OnRoleTieZhi );
			this.tcpConn.RegisterProtocol ("PvpQuestMgr", OnPvpQuestMgr );
			this.tcpConn.RegisterProtocol ("PvpQuest", OnRolePvpQuest );
			this.tcpConn.RegisterProtocol ("today", OnRoleToday );
			this.tcpConn.RegisterProtocol ("ActivityDataMgr", OnActivityDataMgr );
			this.tcpConn.RegisterProtocol ("RoleActivityData", OnRoleActivityData );
			this.tcpConn.RegisterProtocol ("TitleMgr", OnTitleMgr );
			this.tcpConn.RegisterProtocol ("Title", OnRoleTitle );
			this.tcpConn.RegisterProtocol ("FameMgr", OnRoleFameMgr );
			this.tcpConn.RegisterProtocol ("Fame", OnRoleFame );
			this.tcpConn.RegisterProtocol ("FriendMgr", OnFriendMgr );
			this.tcpConn.RegisterProtocol ("Friend", OnFriendData );
			this.tcpConn.RegisterProtocol ("Blacklist", OnBlackListMgr );
			this.tcpConn.RegisterProtocol ("RoleCard", OnRoleCard );
			this.tcpConn.RegisterProtocol ("FriendReqMgr", OnFriendReqMgr );
			this.tcpConn.RegisterProtocol ("FriendReq", OnFriendReq );
			this.tcpConn.RegisterProtocol ("WhisperMgr", OnWhisperMgr );
			this.tcpConn.RegisterProtocol ("WhisperHistory", OnWhisperHistory);

			this.tcpConn.RegisterProtocol ("PetData", OnPetData);
			this.tcpConn.RegisterProtocol ("ItemData", OnItemData);
			this.tcpConn.RegisterProtocol ("RoleBuffData", OnRoleBuffData);
			this.tcpConn.RegisterProtocol ("Prop", OnRoleProp);

			this.tcpConn.RegisterProtocol ("Step", OnRoleStepInfo);
			this.tcpConn.RegisterProtocol ("RoleVisualData", OnRoleVisualData );

			this.tcpConn.RegisterProtocol ("EntityMove", OnEntityMove );
			this.tcpConn.RegisterProtocol ("Lock", OnLockRole );

			this.tcpConn.RegisterProtocol ("PlaySE", null);
			this.tcpConn.RegisterProtocol ("PlaySnd", null);

			this.tcpConn.RegisterProtocol ("RoleName", OnRoleName);
			this.tcpConn.RegisterProtocol ("EnterMap", OnRoleEnterMap );
			this.tcpConn.RegisterProtocol ("FollowPets", OnRoleFollowPets );
			this.tcpConn.RegisterProtocol ("LeaveMap", OnEntityLeaveMap);

			this.tcpConn.RegisterProtocol ("MapSaveData", OnMapSaveData );
			this.tcpConn.RegisterProtocol ("StateInMap", OnRoleStateChanged );
			this.tcpConn.RegisterProtocol ("MapNpcData", OnMapNpcData );
			this.tcpConn.RegisterProtocol ("MapObjData", OnMapObjIn );
			this.tcpConn.RegisterProtocol ("EntityProp", OnEntityProp);
			this.tcpConn.RegisterProtocol ("MapProp", OnMapProp);

			this.tcpConn.RegisterProtocol ("MoveCtrlBy", OnRoleMoveCtrlBy );

			this.tcpConn.RegisterProtocol ("FlyToPos", null);

			//战斗相关
			this.tcpConn.RegisterProtocol ("FightStart", OnFightStart );

			//播放战报
			this.tcpConn.RegisterProtocol ("PlayFightRecord", OnPlayFightRecord );

			// Fight progress messages all go to one adapter method. They are only meaningful after
			// FightStart has set fightAdapter.curFight.
			this.tcpConn.RegisterProtocol ("FightRoundBegin", this.fightAdapter.OnFightProtocol);
			this.tcpConn.RegisterProtocol ("FightEnd", this.fightAdapter.OnFightProtocol);
			this.tcpConn.RegisterProtocol ("FightNodes", this.fightAdapter.OnFightProtocol);
			this.tcpConn.RegisterProtocol ("FightRefreshPets", this.fightAdapter.OnFightProtocol);
			this.tcpConn.RegisterProtocol ("FighterStateChanged", this.fightAdapter.OnFightProtocol);
			this.tcpConn.RegisterProtocol ("FighterTime", this.fightAdapter.OnFightProtocol);

			this.tcpConn.RegisterProtocol ("LoginRes", null);

			this.tcpConn.RegisterProtocol ("PetEvo", null);

			//钓鱼
			this.tcpConn.RegisterProtocol ("Fishing", OnRoleFishing );

			//榜单
			this.tcpConn.RegisterProtocol ("toplist", OnToplist);
			//录像列表
			this.tcpConn.RegisterProtocol ("RecordList", OnRecordList);

			this.tcpConn.RegisterProtocol ("MyRecordList", OnMyRecordList);

			this.tcpConn.RegisterProtocol ("ShowPvpShop", OnPvpShop);
		}

		void OnPvpShop(JsonData prot)
		{
			// The shop is stamped with the arrival time so that LoadPvpShop can reuse it.
			PvpShop shop = new PvpShop ();
			shop.FromJsonData (prot);
			shop.tRefresh = Timer.TimestampNow ();
			WorldProxy.instance.pvpShop = shop;
		}

		public void LoadPvpShop()
		{
			// A request goes out when there is no shop, when it was never stamped, or when the
			// stamp is at least 5*60 timestamp units old. Example: stamped at 1000, a call at 1299
			// reuses it and a call at 1300 asks again. The reply arrives later through OnPvpShop,
			// so pvpShop keeps the old data until then.
			if (this.pvpShop == null || this.pvpShop.tRefresh == 0 || Timer.TimestampNow() - this.pvpShop.tRefresh >= 5*60 ) {
				this.SendDataToServer ("PvpShop", "shop", 0);
			} //end if
		}

		void OnWhisperMgr(JsonData prot)
		{
			WhisperMgr whisperMgr = new WhisperMgr ();
			whisperMgr.FromJsonData (prot["data"]);
			// The owner is set to the role present at this moment; OnWhisperHistory and OnChat
			// rely on this manager existing.
			whisperMgr.SetOwner (this.mainRole);
			this.mainRole.whisperMgr = whisperMgr;
		}

		void OnWhisperHistory(JsonData prot)
		{
			JsonData data = prot ["his"];
			// Each history entry is fed through the same OnChat path as a live whisper, so history
			// and live messages end up in the same state.
			for (int i = 0; i < data.Count; i ++) {
				ProtocolChat chat = new ProtocolChat ();
				chat.FromJsonData (data [i]);
				this.mainRole.whisperMgr.OnChat (chat);
			} //end for i
		}

		void OnFriendReqMgr(JsonData prot)
		{
			// The whole friend-request set is replaced here; OnFriendReq then replaces single
			// entries inside it.
			RoleObjDataMgr<FriendReq> friendReqMgr = new RoleObjDataMgr<FriendReq> ();
			friendReqMgr.FromJsonData (prot["data"]);
			instance.mainRole.friendReqMgr = friendReqMgr;
		}

		void OnFriendReq(JsonData prot)
		{
			FriendReq p = new FriendReq ();
			p.FromJsonData (prot["data"]);
			instance.mainRole.friendReqMgr.ReplaceData (p);
		}

		/// <summary>
		/// On a cache hit the card is returned. On a miss the method sends a request and returns
		/// null; the reply fills roleCards through OnRoleCard, so the caller has to ask again
		/// later. Every miss sends another request, including repeated calls made before the reply
		/// arrives.
		/// </summary>
		public RoleCard GetRoleCard(int uid)
		{
			if (this.roleCards.ContainsKey (uid)) {
				return this.roleCards [uid];
			} else {
				this.SendDataToServer ("RoleCard", "role", uid);
			} //end if
			return null;
		}

		void OnRoleCard(JsonData prot)
		{
			RoleCard p = new RoleCard ();
			p.FromJsonData (prot["data"]);
			// Cards are keyed by the id's serial number; a newer card for the same serial
			// overwrites the older one.
			this.roleCards [p.id.serial] = p;
		}

		void OnBlackListMgr(JsonData prot)
		{
			RoleObjDataMgr<BlackList> blacklist = new RoleObjDataMgr<BlackList> ();
			blacklist.FromJsonData (prot["data"]);
			instance.mainRole.blacklist = blacklist;
		}

		void OnFriendMgr(JsonData prot)
		{
			FriendMgr friendMgr = new FriendMgr ();
			friendMgr.FromJsonData (prot["data"]);
			instance.mainRole.friendMgr = friendMgr;
		}

		void OnFriendData(JsonData prot)
		{
			Friend p = new Friend ();
			p.FromJsonData (prot["data"]);
			instance.mainRole.friendMgr.ReplaceData (p);
		}

		void OnRoleTitle(JsonData prot)
		{
			Title p = new Title ();
			p.FromJsonData (prot["data"]);
			this.mainRole.titleMgr.ReplaceData (p);
		}

		void OnTitleMgr(JsonData prot)
		{
			// This handler and OnActivityDataMgr return without effect when no main role exists
			// yet.
			if (this.mainRole == null) {
				return;
			}
			this.mainRole.titleMgr = new RoleObjDataMgr<Title> ();
			this.mainRole.titleMgr.FromJsonData(prot["data"]);
		}

		void OnActivityDataMgr(JsonData prot)
		{
			if (this.mainRole == null) {
				return;
			}
			this.mainRole.activityDataMgr = new RoleObjDataMgr<RoleActivityData> ();
			this.mainRole.activityDataMgr.FromJsonData (prot ["data"]);
		}

		void OnRoleActivityData(JsonData prot)
		{
			RoleActivityData p = new RoleActivityData ();
			p.FromJsonData (prot ["data"]);
			this.mainRole.activityDataMgr.ReplaceData (p);
		}
			
		void OnRecordList(JsonData prot)
		{
			int arena = (int)prot ["arena"];
			// Records are merged into the arena's list with a linear guid scan, so a list that is
			// received again adds nothing. An empty "data" array does not create a list for the
			// arena.
			for( int i = 0; i < prot["data"].Count; i ++ ) {
				FightRecord record = new FightRecord();
				record.FromJsonData (prot["data"][i]);
				if( !this.arenaRecordList.ContainsKey( arena ) ) {
					this.arenaRecordList.Add(arena, new List<FightRecord>());
				}
				bool have = false;
				foreach( FightRecord r in this.arenaRecordList[arena] ) {
					if( r.guid == record.guid ) {
						have = true;
					}
				}
				if( !have ) {
					this.arenaRecordList[arena].Add( record );
				}
			} //end foreach
		}

		void OnMyRecordList(JsonData prot)
		{
			for( int i = 0; i < prot["data"].Count; i ++ ) {
				FightRecord record = new FightRecord();
				record.FromJsonData (prot["data"][i]);
				// The list is created lazily inside the loop, so it stays null when the first
				// reply is empty; OnDisconnect sets it back to null.
				if( this.myRecordList == null ) {
					this.myRecordList = new List<FightRecord>();
				}
				bool have = false;
				foreach( FightRecord r in this.myRecordList ) {
					if( r.guid == record.guid ) {
						have = true;
					}
				}
				if( !have ) {
					this.myRecordList.Add( record );
				}
			} //end foreach
		}

		//排行榜数据
		void OnToplist(JsonData prot)
		{
			Toplist cur = new Toplist ();
			cur.FromJsonData (prot["data"]);
			// A non-zero "cur" fills the current board and zero fills the previous board; each
			// reply replaces the board it targets.
			if ((int)prot ["cur"] != 0) {
				this.toplistCur = cur;
			} else {
				this.toplistLast = cur;
			}
		}

		void OnRoleFishing(JsonData prot)
		{
			EntityIdData id = new EntityIdData ();
			id.FromJsonData (prot);
			// With a map loaded, the tool is set on whichever role entity in the map matches the
			// id. Only when there is no map is mainRole updated directly, and only if its id
			// matches.
			if (this.curMap != null) {
				RoleProxy r = this.curMap.FindEntity (id) as RoleProxy;
				if (r != null) {
					r.fishingWith = (int)prot ["tool"];
				} //end if
			} else if (this.mainRole != null && this.mainRole.id == id) {
				this.mainRole.fishingWith = (int)prot ["tool"];
			} //end if
		}

		void OnRoleName(JsonData prot)
		{
			EntityIdData id = new EntityIdData ();
			id.FromJsonData (prot);
			// Renaming follows the same rule as fishing: the map's entity when a map exists,
			// otherwise mainRole if the id matches.
			if (this.curMap != null) {
				RoleProxy r = this.curMap.FindEntity (id) as RoleProxy;
				if (r != null) {
					r.id.name = id.name;
				} //end if
			} else if (this.mainRole != null && this.mainRole.id == id) {
				this.mainRole.id.name = id.name;
			} //end if
		}

		void OnLockRole(JsonData prot)
		{
			this.mainRole.lockByScript = (int)prot["num"];
			// Any positive lock count gives movement control to the server; zero or a negative
			// count gives it back to the client.
			if (this.mainRole.lockByScript > 0) {
				this.mainRole.moveCtrlBy = EMoveCtrlBy.Server;
			} else {
				this.mainRole.moveCtrlBy = EMoveCtrlBy.Client;
			} //end if
		}

		void OnRolePlantMgr(JsonData prot)
		{
			// The existing list is emptied before the full plant list is read.
			this.mainRole.plantMgr.listPlant.Clear ();
			this.mainRole.plantMgr.FromJsonData (prot ["data"]);
		}

		void OnRolePlantData(JsonData prot)
		{
			MapPlantData pd = new MapPlantData ();
			pd.FromJsonData (prot);
			// Plants are matched by map, x and y. A new cell is appended. For an existing plant,
			// p, t and w are copied onto the held object, so other references to it see the
			// change.
			MapPlantData target = this.mainRole.plantMgr.GetPlantAt (pd.m, pd.x, pd.y);
			if (target == null) {
				this.mainRole.plantMgr.listPlant.Add (pd);
			} else {
				target.p = pd.p;
				target.t = pd.t;
				target.w = pd.w;
			}//end if
		}

		void OnRoleVisualData(JsonData prot)
		{
			this.curMap.OnRoleVisualData (prot);
		}

		void OnRolePetHistory(JsonData prot)
		{
			this.mainRole.petHistoryMgr = new PetHistoryMgr ();
			this.mainRole.petHistoryMgr.FromJsonData( prot["data"] );
		}

		void OnRoleItemHistory(JsonData prot)
		{
			this.mainRole.itemHistoryMgr = new ItemHistoryMgr ();
			this.mainRole.itemHistoryMgr.FromJsonData( prot["data"] );
			// The owner is set after parsing, on the freshly built history manager.
			this.mainRole.itemHistoryMgr.SetOwner( this.mainRole );
		}

		void OnRoleMapPickData(JsonData prot)
		{
			this.mainRole.mapPickMgr = new MapPickMgr ();
			this.mainRole.mapPickMgr.FromJsonData (prot ["data"]);
		}
			
		void OnRoleBuffMgr(JsonData prot)
		{
			this.mainRole.buffMgr = new RoleBuffMgr ();
			this.mainRole.buffMgr.FromJsonData (prot ["data"]);
		}

		void OnRoleBuff(JsonData prot)
		{
			RoleBuffData p = new RoleBuffData ();
			p.FromJsonData (prot["data"]);
			this.mainRole.buffMgr.ReplaceData (p);
		}

		void OnMapProp(JsonData prot)
		{
			// Map properties are set as strings on the current map's saved data.
			this.curMap.saveData.propMgr.SetProp ((string)prot ["prop"], (string)prot ["val"]);
		}

		void OnEntityProp(JsonData prot)
		{
			this.curMap.OnEntityProp (prot);
		}

		void OnRolePropMgr(JsonData prot)
		{
			this.mainRole.propMgr = new PropMgr ();
			this.mainRole.propMgr.FromJsonData (prot ["data"]);
			// Shortcuts are restored after the new property manager is in place, so they see the
			// fresh values.
			this.mainRole.RestoreShortcut ();
		}

		void OnRoleOnePickData(JsonData prot)
		{
			Map_Pick p = new Map_Pick ();
			p.FromJsonData (prot ["data"]);
			this.mainRole.mapPickMgr.ReplaceData (p);
		}

		void UploadViewToServer(Item_History his)
		{
			this.SendDataToServer ("ViewItem", his.ToJsonData ());
		}

		void OnRoleStepInfo(JsonData prot)
		{
			// The step and play counters are stored as integer properties on the existing propMgr.
			this.mainRole.propMgr.SetProp ("step", (int)prot["step"]);
			this.mainRole.propMgr.SetProp ("play", (int)prot["play"]);
		}

		void OnRoleProp(JsonData prot)
		{
			// When a property arrives before the main role exists, the message is logged and
			// dropped instead of being applied.
			if (this.mainRole != null) {
				this.mainRole.propMgr.SetProp ((string)prot ["prop"], (string)prot["val"]);
			} else {
				this.log ("OnRoleProp before mainrole init.\n" + prot.ToJson () );
			} //end if
		}

		void OnPetData(JsonData prot)
		{
		}

		void OnMailData(JsonData prot)
		{
			Mail mail = new Mail ();
			mail.FromJsonData (prot ["data"]);
			this.mainRole.mailMgr.ReplaceData (mail);
		}

		void OnItemData(JsonData prot)
		{
			ItemData data = new ItemData ();
			data.FromJsonData (prot ["data"]);
			this.mainRole.itemMgr.ReplaceData (data);
		}

		void OnRoleBuffData(JsonData prot)
		{
			RoleBuffData data = new RoleBuffData (  );
			data.FromJsonData (prot ["data"]);
			this.mainRole.buffMgr.ReplaceData (data);
		}

		public void EnterGame(JsonData data)
		{
			// The caller's JsonData is modified in place by adding the "proto" field before it is
			// sent.
			data ["proto"] = "EnterGame";
			this.tcpConn.SendJson (data);
		}

		void OnEnterGameOK(JsonData prot)
		{
			// A fresh RoleProxy replaces any earlier main role; its id is read from the top-level
			// message fields.
			this.mainRole = new RoleProxy ();
			this.mainRole.id.FromJsonData (prot);

			//sync time and diff time from server
			Int64 ticks = (Int64)prot["dt"];
			this.dtSvr = new DateTime (ticks);
			this.tsDiff = this.dtSvr - DateTime.Now;
		}

		public int SvrTimeStamp {
			get {
				return Timer.ToTimestamp (this.SvrNow);
			}
		}

		public DateTime SvrNow 
		{
			get {
				return DateTime.Now + this.tsDiff;
			}
		}

		void OnRoleQuestMgr(JsonData prot)
		{
			this.mainRole.questMgr = new QuestMgr ();
			this.mainRole.questMgr.FromJsonData (prot ["data"]);
		}

		void OnQuestData(JsonData prot)
		{
			Quest data = new Quest ();
			data.FromJsonData (prot ["data"]);
			this.mainRole.questMgr.ReplaceData (data);
		}

		void OnRoleClothMgr(JsonData prot)
		{
			this.mainRole.clothMgr = new RoleObjDataMgr<RoleCloth> ();
			this.mainRole.clothMgr.FromJsonData (prot ["data"]);
		}

		void OnRoleCloth(JsonData prot)
		{
			RoleCloth data = new RoleCloth ();
			data.FromJsonData (prot ["data"]);
			if (this.mainRole != null) {
				this.mainRole.clothMgr.ReplaceData (data);
			}
		}

		void OnRoleBadgeMgr(JsonData prot)
		{
			this.mainRole.badgeMgr = new RoleObjDataMgr<Badge> ();
			this.mainRole.badgeMgr.FromJsonData (prot ["data"]);
		}

		void OnRoleBadge(JsonData prot)
		{
			Badge data = new Badge ();
			data.FromJsonData (prot ["data"]);
			this.mainRole.badgeMgr.ReplaceData (data);
		}

		void OnRoleMedalMgr(JsonData prot)
		{
			this.mainRole.medalMgr = new RoleObjDataMgr<Medal> ();
			this.mainRole.medalMgr.FromJsonData (prot ["data"]);
		}
		void OnRoleFameMgr(JsonData prot)
		{
			this.mainRole.fameMgr = new RoleObjDataMgr<Fame> ();
			this.mainRole.fameMgr.FromJsonData (prot ["data"]);
		}
		void OnRoleFame(JsonData prot)
		{
			Fame data = new Fame ();
			data.FromJsonData (prot ["data"]);
			this.mainRole.fameMgr.ReplaceData (data);
		}

		void OnRoleLihuiMgr(JsonData prot)
		{
			this.mainRole.lihuiMgr = new RoleObjDataMgr<RoleLihui> ();
			this.mainRole.lihuiMgr.FromJsonData (prot ["data"]);
		}

		void OnRoleLihui(JsonData prot)
		{
			RoleLihui data = new RoleLihui ();
			data.FromJsonData (prot ["data"]);
			if (this.mainRole != null) {
				this.mainRole.lihuiMgr.ReplaceData (data);
			}
		}

		void OnLihuiData(JsonData prot)
		{
			instance.mainRole.lihui.FromJsonData (prot ["data"]);
		}

		void OnRoleToday(JsonData prot)
		{
			RoleToday data = new RoleToday ();
			data.FromJsonData (prot ["data"]);
			instance.mainRole.today = data;
		}

		void OnPvpData(JsonData prot)
		{
			if (instance.mainRole.pvpData == null) {
				instance.mainRole.pvpData = new RolePvpData ();
			}//end if
			instance.mainRole.pvpData.FromJsonData ( prot["data"] );
		}

		void OnRoleTieZhi(JsonData prot)
		{
			RoleCookie data = new RoleCookie ();
			data.FromJsonData (prot ["data"]);
			if (this.mainRole != null) {
				this.mainRole.cookieMgr.ReplaceData (data);
			}
		}

		void OnTieZhiMgr(JsonData prot)
		{
			this.mainRole.cookieMgr = new RoleObjDataMgr<RoleCookie> ();
			this.mainRole.cookieMgr.FromJsonData (prot ["data"]);
		}

		void OnRolePvpQuest(JsonData prot)
		{
			PvpQuest data = new PvpQuest ();
			data.FromJsonData (prot ["data"]);
			if (this.mainRole != null) {
				this.mainRole.pvpQuestMgr.ReplaceData (data);
			}
		}

		void OnPvpQuestMgr(JsonData prot)
		{
			this.mainRole.pvpQuestMgr = new PvpQuestMgr ();
			this.mainRole.pvpQuestMgr.FromJsonData (prot ["data"]);
		}

		void OnRoleMailMgr(JsonData prot)
		{
			this.mainRole.mailMgr = new MailMgr ();
			this.mainRole.mailMgr.FromJsonData (prot ["data"]);
		}

		void OnRoleTeamMgr( JsonData prot )
		{
			this.mainRole.teamMgr = new TeamMgr ();
			// The team manager gets the petMgr reference the role holds right now, before parsing.
			// A later RolePets message replaces mainRole.petMgr but not this reference.
			this.mainRole.teamMgr.petMgr = this.mainRole.petMgr;
			this.mainRole.teamMgr.FromJsonData (prot ["data"]);
		}

		void OnRolePets(JsonData prot)
		{
			this.mainRole.petMgr = new PetMgr ();
			this.mainRole.petMgr.FromJsonData (prot ["data"]);
		}
		void OnRoleItems(JsonData prot)
		{
			this.mainRole.itemMgr = new ItemMgr ();
			this.mainRole.itemMgr.FromJsonData (prot ["data"]);
		}

		void OnChat(JsonData proto)
		{
			ProtocolChat chat = new ProtocolChat ();
			chat.FromJsonData (proto);
			// World and default channels go to chat history, to a notice banner and, if the chat
			// dialog exists, to its public view. Whispers go through whisperMgr. Other channels
			// are ignored here.
			if (chat.channel == EChannel.Default || chat.channel == EChannel.World ) {
				//normal chat, notice all stuff
				//add to chat history first
				if (this.mainRole.chatHistory == null) {
					this.mainRole.chatHistory = new List<ProtocolChat> ();
				}
				this.mainRole.chatHistory.Add (chat);
				UINotice.ShowNotice ("[" + chat.sender.name + "]  " + chat.content);
				//notice chat
				if (DlgChat.cs != null) {
					DlgChat.cs.OnChatPublic (chat);
				} //end if
			} else if (chat.channel == EChannel.Whisper ) {
				if (this.mainRole.whisperMgr != null) {
					WhisperData history = this.mainRole.whisperMgr.OnChat (chat);
					// The private view is updated only when whisperMgr returns a history entry for
					// the chat.
					if (DlgChat.cs != null && history != null ) {
						DlgChat.cs.OnChatPrivate (history, chat);
					} //end if
				}
			} //end if
		}

		void OnJson(JsonData proto)
		{
		}

		void OnMapObjIn( JsonData proto )
		{
			this.curMap.OnMapObjIn (proto);
		}

		void OnRoleMoveCtrlBy(JsonData proto)
		{
			// The number is cast straight to the enum without a range check.
			this.mainRole.moveCtrlBy = (EMoveCtrlBy)(int)proto ["num"];
		}

		void OnEntityLeaveMap(JsonData proto)
		{
			this.curMap.OnEntityLeaveMap (proto);
		}

		void OnMapNpcData(JsonData proto)
		{
			curMap.OnMapNpcData (proto);
		}

		void OnRoleStateChanged(JsonData proto)
		{
			curMap.OnRoleStateChanged (proto);
		}

		void OnDisconnect(JsonData json)
		{
			// Clears the per-session state. roleCards, arenaRecordList, recordAlreadyView,
			// pvpShop, tsDiff and tcpConn are kept.
			this.curMap = null;
			this.mainRoleSerial = 0;
			this.mainRole = null;
			this.curFight = null;
			this.fightAdapter.curFight = null;
			this.myRecordList = null;
			this.toplistCur = null;
			this.toplistLast = null;
			this.log ("OnDisconnect");
		}

		void OnEntityMove(JsonData proto)
		{
			curMap.OnEntityMove (proto);
		}

		void OnMapSaveData(JsonData proto)
		{
			MapData msd = new MapData ();
			msd.FromJsonData (proto["map"]);
			// Every MapSaveData message builds a new map and makes it the current one.
			CreateMapRun (msd);
		}

		void OnRoleFollowPets(JsonData proto)
		{
			this.curMap.OnRoleFollowPets (proto);
		}

		void OnRoleEnterMap(JsonData proto)
		{
			EntityIdData id = new EntityIdData ();
			id.FromJsonData (proto ["id"]);

			try{
				// The main role is built into the current map using the existing object; any other
				// role gets a new RoleProxy that this class does not keep. Any exception, such as
				// a missing "st" field, is logged and not rethrown.
				if (id == this.mainRole.id) {
					this.mainRole.Create (proto, this.curMap);
					this.mainRole.stateInMap = (int)proto ["st"];
				} else {
					RoleProxy r = new RoleProxy ();
					r.Create (proto, this.curMap);
					r.stateInMap = (int)proto ["st"];
				} //end if
			}catch(Exception ex) {
				this.logError (ex.Message);
			} //end if
		}
			
		void OnFightStart(JsonData proto)
		{
			if (this.mainRole == null) {
				return;
			}
			// The adapter is given the new fight before parsing; the monitor side is then worked
			// out from the main role's serial.
			this.curFight = new FightProxy ();
			this.fightAdapter.curFight = this.curFight;
			this.curFight.FromJsonData (proto);
			this.curFight.CalcMonitorFightPos (this.mainRole.id.serial);

			// In normal fights, when a pet history exists, the current pet of up-side fighter 0 is
			// recorded as met.
			if( this.curFight.fightType == EFightType.Normal && this.mainRole.petHistoryMgr != null  ) {
				FighterProxy fg = this.curFight.GetUpFighter (0);
				if (fg != null && fg.curPet != null) {
					this.mainRole.petHistoryMgr.MeetPet (fg.curPet.info);
				}// end if
			}//end if
		}

		public void OnPlayFightRecord(JsonData proto)
		{
			if (this.mainRole == null) {
				return;
			} //end if
			// Each PlayFightRecord message replaces the previous playback object.
			this.fightRecord = new FightRecordProxy ();
			this.fightRecord.Parse (proto);
		}

		public void SendMessageToServer( string cmd, string cmdParam )
		{
			JsonData data = new JsonData ();
			data ["message"] = cmdParam;
			data ["proto"] = cmd;
			this.tcpConn.SendJson (data);
		}

		public void SendDataToServer(string cmd, string paramName, int param)
		{
			// Example: ("RoleCard", "role", 42) sends an object holding role 42 and proto
			// "RoleCard".
			JsonData data = new JsonData ();
			data [paramName] = param;
			this.SendDataToServer (cmd, data);
		}

		public void SendDataToServer(string cmd, JsonData pro)
		{
			// A null payload becomes an empty object. Any "proto" already set by the caller is
			// overwritten, and the caller's object is modified.
			if (pro == null) {
				pro = new JsonData ();
			}//end if
			pro ["proto"] = cmd;
			string str = pro.ToJson ();
			if (Application.isEditor) {
				this.log("send: " + str);
			} //end if
			this.tcpConn.SendJson (pro);
		}

		public void SendJsonToServer(JsonData jData)
		{
			JsonData pro = new JsonData ();
			// The caller's JSON is nested under "json" and sent as protocol "Json".
			pro["json"] = jData;
			this.SendDataToServer ("Json", pro);
		}

		public void SetFightAction(FightAction fa) 
		{
			// Does nothing outside a fight. The fight id and this client's side are added so the
			// action is tied to both.
			if (this.curFight == null) {
				return;
			}
			JsonData data = new JsonData ();
			data ["fight"] = this.curFight.fightId;
			data ["act"] = fa.ToJsonData();
			data ["pos"] = this.curFight.monitorFightSide;
			this.SendDataToServer ("FightAction", data);
		}

		void CommHandler(JsonData json)
		{
			try{
				// A missing or non-string "proto" throws here. The catch logs the stack and the
				// full message, and the message is not queued. EntityMove and Step messages are
				// left out of the editor log.
				string proto = (string)json ["proto"];
				if( proto == "EntityMove" || proto == "Step" ) {
				} else {
					if( Application.isEditor ) {
						this.log("recv:" + json.ToJson() );
					} //end if
				}//
				this.NotifyMonitor (proto, json);
			}catch(Exception ex) {
				this.logError ("handler message exception:" + ex.Message + "\n" + ex.StackTrace + "\n" + json.ToJson () );
			}//end
		}
	}//end class
}//end namespace
