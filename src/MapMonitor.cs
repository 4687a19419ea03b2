/*
 * Runs the client side of the overworld map. Start registers for named world events, and the
 * methods named On followed by each event name handle them by opening dialogs, playing sounds, or
 * building and destroying the GameObjects that show roles, NPCs, map objects, areas, plants and
 * pickups. A map switch begins with MapSaveData, which runs the DoLoadMapGameObject coroutine to
 * swap the map prefab, send MapLoaded to the server, and then create views for the NPCs, objects
 * and areas the current map proxy holds. Views sit under curMapObject, except the main role, which
 * is parented to mapParent and so survives a map swap. Dialog answers go back to the server by
 * writing fields into the event's JSON and passing it to SendDataToServer.
 */
using UnityEngine;
using System.Collections;
using SLua;
using System.Collections.Generic;

using PokeMon;
using LitJson;

[CustomLuaClass]
public class MapMonitor : MonitorBase {

	/// <summary>
	/// Assigned in Start, so it stays null until Start has run; EnableMap checks for that.
	/// </summary>
	public static MapMonitor cs;
	
	public GameObject goLogo;
	public GameObject goUILayer;
	public GameObject mapParent;
	public GameObject goViewMask;

	/// <summary>
	/// Set true while DoLoadMapGameObject runs and false just before the loading dialog is hidden.
	/// </summary>
	public bool bLoading;

	private GameObject curMapObject;
	private GameObject mainRole;
	private GameObject goTapTarget;
	/// <summary>
	/// Cache of GameObject.Find results keyed by object name, so each name is searched in the scene
	/// at most once per map; it is cleared with the map.
	/// </summary>
	private Dictionary<string, GameObject> visualObjs = new Dictionary<string, GameObject>();
	/// <summary>
	/// Pickup views keyed by pick id; RemovePickInfoObj and the Map_Pick event take entries out of
	/// it.
	/// </summary>
	private Dictionary<int, GameObject> pickObjs = new Dictionary<int, GameObject>();
	/// <summary>
	/// Plant views keyed by the plant data instance, so that RefreshPlantData refreshes an existing
	/// view instead of creating a second one.
	/// </summary>
	private Dictionary<MapPlantData, GameObject> plantObjs = new Dictionary<MapPlantData, GameObject>();
	/// <summary>
	/// Filled from the MapSaveData event's "center" field before each map load.
	/// </summary>
	private GridPos mainRoleInitPos;

	public int underWaterLayer = 2;
	public int shadowLayer = 16;

	void Awake() {
		// Scales the whole map with screen height against a 1280 reference. For example, a
		// 1280-pixel-high screen gives 1.732, and a 1920-pixel-high screen gives 1.732 × 1.5 =
		// 2.598.
		transform.localScale = new Vector3(1.732f, 1.732f, 1.732f) * (Screen.height / 1280f);
	}

	void Start() {
		Debug.Log("MapMonitor.Start");
		cs = this;
		float fScale = (float)Screen.width/(float)720;
		// Uses the smaller of the two ratios to a 720×1280 reference, so the logo fits both ways.
		// At 1536×2048 the width ratio is 2.133 and the height ratio is 1.6, so the scale becomes
		// 1.6.
		if((float)Screen.width/(float)720 > (float)Screen.height/(float)1280)
		{
			fScale = (float)Screen.height/(float)1280;
		}
		goLogo.transform.localScale = new Vector3(fScale, fScale, fScale);

		goLogo.SetActive(true);
		goViewMask.SetActive(false);

		MonitorEvent("MapSaveData");
		MonitorEvent("EnterMap");
		MonitorEvent("Disconnect");
		MonitorEvent("MapNpcData");
		MonitorEvent("MapObjData");
		MonitorEvent("Message");
		MonitorEvent("FlyToPos");
		MonitorEvent("RemoveEntity");

		MonitorEvent("ShowNpcTalk");
		MonitorEvent("ShowBillboard");

		MonitorEvent("CamNpc");

		MonitorEvent("PlantData");

		MonitorEvent("Map_Pick");
		MonitorEvent("Tutorial");

		MonitorEvent("PlaySE");

		MonitorEvent("BGM");
		MonitorEvent("RoleName");

		MonitorEvent("Emote");

		MonitorEvent("ShowShop");

		MonitorEvent("ShowPetLearnSkill");

		MonitorEvent("ShowConfirmDlg");
		MonitorEvent("ShowInputDlg");
		MonitorEvent("ShowTips");
		MonitorEvent("ChoosePet");
		MonitorEvent("ShowMsg");

		MonitorEvent("PetEvo");

		MonitorEvent("Lock");

		MonitorEvent("ShowMapObj");
		MonitorEvent("MapProp");

		MonitorEvent("Fishing");

		MonitorEvent("ShowPvpLvUp");
	}

	void OnShowPvpLvUp(WorldEvent oneEvent)
	{
		DlgPvpLvup.Show(oneEvent.json);
	}

	void OnFishing(WorldEvent oneEvent) {
		DlgFishing.Show();
	}

	void OnMapProp(WorldEvent oneEvent) {
		string prop = oneEvent.GetJsonStr("prop");
		// Only the "lightup" value is handled; it removes the darkness mask and the dark button.
		// Any other prop is ignored.
		if(prop == "lightup") {
			goViewMask.SetActive(false);
			if(UIMapDark.cs != null) {
				UIMapDark.cs.EnableBtnDark(false);
			}
		}
	}



	void OnLock(WorldEvent oneEvent) {
		// The four dialogs are closed only while a script lock count is above zero.
		if(WorldProxy.instance.mainRole.lockByScript > 0) {
			DlgUtil.HideDlg("Dlg/DlgMainMenu");
			DlgUtil.HideDlg("Dlg/DlgOtherRole");
			DlgUtil.HideDlg("Dlg/DlgItems");
			DlgUtil.HideDlg("Dlg/DlgPetsInBag");
		}
	}

	void OnPetEvo(WorldEvent oneEvent) {
		DlgPetEvo.Show(oneEvent.json);
	}

	void OnShowMsg(WorldEvent oneEvent) {
		DlgMsg.Show(oneEvent.GetJsonStr("msg"), oneEvent.GetJsonInt("sec"), null);
	}

	void OnChoosePet(WorldEvent oneEvent) {
		DlgPetsInBag.ChoosePet(OnPetChoosed, oneEvent.json);
	}

	/// <summary>
	/// When the player picks no pet, the JSON is sent back without a "pet" entry being written.
	/// </summary>
	void OnPetChoosed(PetData pet, object param) {
		JsonData jd = param as JsonData;
		if(pet != null) {
			jd["pet"] = pet.guid;
		}
		WorldProxy.instance.SendDataToServer("ChoosePet", jd);
	}

	void OnShowTips(WorldEvent oneEvent) {
		string title = oneEvent.GetJsonStr("title");
		string tips = oneEvent.GetJsonStr("tips");
		if(string.IsNullOrEmpty(title)) {
			DlgTips.Show(tips);
		}
		else {
			DlgTips.Show(title, tips);
		}
	}

	void OnShowInputDlg(WorldEvent oneEvent) {
		DlgInput.Show(oneEvent.GetJsonStr("title"), OnInputDlgReturn, oneEvent.json);
	}

	/// <summary>
	/// The event's JSON comes back as the callback parameter, so the reply carries the server's
	/// original fields plus "resp".
	/// </summary>
	void OnInputDlgReturn(object param, string inputVal) {
		JsonData jd = param as JsonData;
		jd["resp"] = inputVal;
		WorldProxy.instance.SendDataToServer("InputDlgResp", jd);
	}

	void OnShowConfirmDlg(WorldEvent oneEvent) {
		DlgConfirm.Show(oneEvent.GetJsonStr("msg"), OnConfirmDlgReturn, oneEvent.json);
	}

	void OnConfirmDlgReturn(object param, int resp) {
		JsonData jd = param as JsonData;
		jd["resp"] = resp;
		WorldProxy.instance.SendDataToServer("ConfirmResp", jd);
	}


	void OnShowPetLearnSkill(WorldEvent oneEvent) {
		DlgConfirm.Show(oneEvent.GetJsonStr("msg"), OnConfirmPetLearnSkill, oneEvent.json);
	}

	void OnConfirmPetLearnSkill(object param, int resp) {
		JsonData jd = param as JsonData;
		if (resp == (int)EnumConfirmResponse.Yes) {
			int sk = (int)jd["sk"];
			PetData pet = WorldProxy.instance.mainRole.petMgr.Find((string)jd["pet"]);
			// The pet guid comes from the event's JSON; if the pet is no longer in the bag,
			// nothing is sent.
			if(pet == null) {
				return;
			}
			if(pet.SkillCount >= 4) {
				DlgSelSkillToForget.Show(pet, sk, OnReplacePetSkill, jd);
			}
			else {
				OnReplacePetSkill(pet, 0, sk, jd);
			}
		}
		else {
			if(jd.Keys.Contains("todoid")) {
				WorldProxy.instance.SendDataToServer("RemoveTodo", jd);
			}
		}
	}

	void OnReplacePetSkill(PetData pet, int skToForget, int skToLearn, object callbackParam) {
		JsonData jd = callbackParam as JsonData;
		jd["pet"] = pet.guid;
		jd["del"] = skToForget;
		WorldProxy.instance.SendDataToServer("PetLearnSkillInMap", jd);
	}


	void OnShowShop(WorldEvent oneEvent) {
		ShopData shopData = new ShopData();
		shopData.FromJsonData(oneEvent.GetJsonData("shop"));
		DlgShop.Show(shopData);
	}

	void OnEmote(WorldEvent oneEvent) {
		EntityIdData eid = new EntityIdData();
		eid.FromJsonData(oneEvent.GetJsonData("who"));
		int emote = oneEvent.GetJsonInt("what");
		// Both the lookup and the view may be missing, for example for an entity that is not
		// shown; each case only logs the serial.
		EntityProxy entity = WorldProxy.instance.curMap.FindEntity(eid);
		if(entity != null) {
			GameObject go = entity.view as GameObject;
			if(go != null) {
				EmoteForEntity.ShowForEntity(go, emote);
			}
			else {
				Debug.Log("EntityView null "+eid.serial);
			}
		}
		else {
			Debug.Log("Entity not found. "+eid.serial);
		}
	}

	void OnRoleName(WorldEvent oneEvent) {
	}

	void OnBGM(WorldEvent oneEvent) {
		string res = oneEvent.GetJsonStr("res");
		// An empty "res" falls back to the current map's own music.
		if(string.IsNullOrEmpty(res)) {
			res = WorldProxy.instance.curMap.info.music;
		}
		ResMgr.cs.PlayMusic(res);
	}

	void OnPlaySE(WorldEvent oneEvent) {
		string seName = oneEvent.GetJsonStr("se");
		string param = oneEvent.GetJsonStr("p");
		// A bare name gets the "se/" folder added, so "boom" loads "se/boom", while "fx/boom"
		// loads unchanged.
		if(!seName.Contains("/")) {
			seName = "se/" + seName;
		}
		GameObject goSe= Resources.Load(seName) as GameObject;
		if(goSe != null) {
			GameObject go = (GameObject)GameObject.Instantiate(goSe);
			// DontRequireReceiver lets a prefab without a Play method be spawned silently.
			go.SendMessage("Play", param, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnTutorial(WorldEvent oneEvent) {
		string title = oneEvent.GetJsonStr("title");

		GameObject goTut = Resources.Load("tutorial/" + title) as GameObject;
		if(goTut != null) {
			GameObject go = (GameObject)GameObject.Instantiate(goTut);
			go.SendMessage("Play", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnCamNpc(WorldEvent oneEvent) {
		int npcNum = oneEvent.GetJsonInt("num");
		EntityProxy entity = WorldProxy.instance.curMap.FindNpcById(npcNum);
		MainRoleCtrl.SetCameraFollowEntity(entity);
	}

	void OnRemoveEntity(WorldEvent oneEvent) {
		EntityIdData eid = new EntityIdData();
		eid.FromJsonData(oneEvent.GetJsonData("eid"));
		// The entity is removed from the map model first; its view is destroyed only when the
		// removal returned an entity.
		EntityProxy entity = WorldProxy.instance.curMap.RemoveEntity(eid);
		if(entity != null) {
			GameObject go = entity.view as GameObject;
			GameObject.Destroy(go);
		}
	}

	void OnPlantData(WorldEvent oneEvent) {
		RefreshPlantData();
	}

	/// <summary>
	/// Can run at any time through the PlantData event, so it returns quietly before a map or plant
	/// manager exists. Plants whose m field differs from the current map id are skipped.
	/// </summary>
	void RefreshPlantData()
	{
		if(WorldProxy.instance.mainRole.plantMgr == null) {
			return;
		}
		if(curMapObject == null) {
			return;
		}

		foreach(MapPlantData plant in WorldProxy.instance.mainRole.plantMgr.listPlant) {
			if(plant.m == WorldProxy.instance.curMap.info.id) {
				if(this.plantObjs.ContainsKey(plant)) {
					// A plant already in plantObjs only refreshes its view; a new one is
					// instantiated below and placed at its grid cell's pixel position.
					this.plantObjs[plant].GetComponent<BerryInMap>().RefreshPlant();
				}
				else {
					GameObject go = GameObject.Instantiate(Resources.Load("prefab/berryInMap")) as GameObject;
					go.transform.parent = curMapObject.transform;
					go.transform.localScale = Vector3.one;
					GridPos gpos = new GridPos(plant.x, plant.y);
					go.transform.localPosition = EntityProxy.GetPixelPos(gpos);
					go.GetComponent<BerryInMap>().SetPlantData(plant);

					plantObjs.Add(plant, go);
				}
			}
		}
	}

	void OnMap_Pick(WorldEvent oneEvent) {
		Map_Pick map_pick = new Map_Pick();
		map_pick.FromJsonData(oneEvent.GetJsonData("data"));
		RemovePickInfoObj(map_pick.id);
	}

	void OnShowNpcTalk(WorldEvent oneEvent) {
		// stop main role moving
		WorldProxy.instance.mainRole.StopMoveToTapGrid();
		
		NpcTalkData npcTalkData = new NpcTalkData();
		npcTalkData.FromJsonData(oneEvent.GetJsonData("data"));

		DlgTalk.Show(npcTalkData);
	}

	void OnShowBillboard(WorldEvent oneEvent) {
		string content = oneEvent.GetJsonStr("content");
		DlgMsg.Show(StringTable.GetStr(content), 10f, null);
	}

	/// <summary>
	/// Only successful finds are cached, so a missing name is searched again on each call.
	/// </summary>
	public GameObject FindVisualObj(string obj_name)
	{
		if(visualObjs.ContainsKey(obj_name)) {
			Debug.Log("found obj in table");
			return visualObjs[obj_name];
		}
		GameObject go = GameObject.Find(obj_name);
		if(go != null) {
			visualObjs.Add(obj_name, go);
		}
		return go;
	}

	void OnShowMapObj(WorldEvent oneEvent) {
		string obj = oneEvent.GetJsonStr("obj");
		bool bVisual = (oneEvent.GetJsonInt("v") == 1);
		EnableVisualObj(obj, bVisual);
	}

	public void EnableVisualObj(string obj_name, bool bEnable) {
		GameObject go = FindVisualObj(obj_name);
		if(go != null) {
			go.SetActive(bEnable);
		}
	}

	void OnMessage(WorldEvent onEvent) {
		// The cast assumes the event JSON has a string "message" field.
		string sMsg = (string)onEvent.json["message"];
		UINotice.ShowNotice(sMsg);
	}

	
	/// <summary>
	/// Full teardown used on disconnect. Unlike the loader, it also destroys the main role's view
	/// and brings the logo back.
	/// </summary>
	void ClearMap() {
		if (this.curMapObject != null) {
			GameObject.Destroy(curMapObject);
			curMapObject = null;
			goTapTarget = null;
		}
		if(mainRole != null) {
			GameObject.Destroy(mainRole);
			mainRole = null;
		}
		visualObjs.Clear();
		pickObjs.Clear();
		plantObjs.Clear();
		goLogo.SetActive(true);
		goViewMask.SetActive(false);
	}

	/// <summary>
	/// The steps are spread over frames with yield return null so the loading dialog can update
	/// between them. The main role is hidden here and shown again only after the new map prefab
	/// exists and MapLoaded has been sent.
	/// </summary>
	IEnumerator DoLoadMapGameObject() {
		bLoading = true;
		DlgDarking.BeginDark(999);
		yield return new WaitForSeconds(0.3f);
		UIMap.Show(false);
		if(mainRole != null) {
			mainRole.SetActive(false);
		}
		TextAsset ta = Resources.Load<TextAsset>("tips");
		// Splitting on both '\n' and '\r' with empty entries removed keeps CRLF line endings from
		// producing blank tips to choose from.
		string[] alltips = ta.text.Split(new char[] {'\n', '\r'}, System.StringSplitOptions.RemoveEmptyEntries);
		// Picks a random index in the range 0 to alltips.Length, end excluded, assuming
		// MyRandom.Rand returns values in that range.
		string tips = alltips[MyRandom.Rand(alltips.Length)];
		DlgLoadingMap.Show(tips);
		goLogo.SetActive(false);
		if(this.curMapObject != null) {
			GameObject.Destroy(curMapObject);
			curMapObject = null;
			goTapTarget = null;
		}
		visualObjs.Clear();
		pickObjs.Clear();
		plantObjs.Clear();
		yield return null;
		DlgLoadingMap.Step(2);
		// Runs after the old map object has been destroyed, so its assets can be released.
		Resources.UnloadUnusedAssets();
		yield return null;
		DlgLoadingMap.Step(2);
		transform.localPosition = new Vector3(9999, 0, 0);

		MapProxy curMap = WorldProxy.instance.curMap;

		yield return StartCoroutine(ResMgr.cs.LoadMapDataFromFile(curMap.info));

		DlgLoadingMap.Step(2);
		yield return null;
		
		MapPickInfo.PrepareMapPickData(WorldProxy.instance.curMap.info);
		DlgLoadingMap.Step(2);
		yield return null;

		// music
		ResMgr.cs.PlayMusicLoop();

		// view mask init
		this.goViewMask.SetActive(curMap.info.dark > 0);
		if(UIMapDark.cs != null) {
			UIMapDark.cs.EnableBtnDark(curMap.info.dark > 0? true:false);
		}
		
		Debug.Log("Load Map obj from Resources");
		// A prefab under Resources named by the map id takes priority; the asset-bundle path below
		// runs only when none is found.
		GameObject prefab = Resources.Load(curMap.info.id.ToString()) as GameObject;
		if(prefab != null) {
			this.curMapObject = GameObject.Instantiate(prefab) as GameObject;
			curMapObject.transform.parent = mapParent.transform;
			curMapObject.transform.localScale = Vector3.one;
			curMapObject.transform.localPosition = Vector3.zero;
			DlgLoadingMap.Step(10);
			yield return null;
		} else {
			string prefabName = "map/" + WorldProxy.instance.curMap.saveData.mapId.ToString();
			Debug.Log("prefabName=" + prefabName);

			// A bundle that needs preparing is prepared first and the coroutine waits for that to
			// finish before the bundle is loaded.
			if(ResMgr.cs.AssetBundleNeedPrepare(prefabName)) {
				yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(prefabName));
			}
			AssetBundle ab = ResMgr.cs.LoadAssetBundle(prefabName, false);
			DlgLoadingMap.Step(1);
			yield return null;
			if(ab != null) {
				string[] deps = ResMgr.cs.GetAllDependencies(prefabName);
				DlgLoadingMap.Step(1);
				yield return null;
				AssetBundle[] abs = null;
				// Dependency bundles are loaded before the map asset is taken from the main
				// bundle, and they are kept in abs so they can be unloaded afterwards.
				if(deps != null && deps.Length > 0) {
					abs = new AssetBundle[deps.Length];
					int idx = 0;
					foreach(string depAb in deps) {
						if(ResMgr.cs.AssetBundleNeedPrepare(depAb)) {
							yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(depAb));
						}
						abs[idx] = ResMgr.cs.LoadAssetBundle(depAb, false);
						++idx;
						DlgLoadingMap.Step(1);
						yield return null;
					}
				}
				// The asset name is the text after the last slash. For "map/123", n is 3 and
				// prefabAsset is "123".
				int n = prefabName.LastIndexOf('/');
				string prefabAsset = prefabName.Substring(n+1);
				Debug.Log(prefabAsset);
				prefab = ab.LoadAsset<GameObject>(prefabAsset);
				DlgLoadingMap.Step(1);
				yield return null;

				this.curMapObject = (GameObject)GameObject.Instantiate(prefab);
				curMapObject.transform.parent = mapParent.transform;
				curMapObject.transform.localScale = Vector3.one;
				curMapObject.transform.localPosition = Vector3.zero;
				DlgLoadingMap.Step(1);
				yield return null;

				// Unload(false) frees the bundles but keeps the assets already instantiated from
				// them.
				ab.Unload(false);
				if(abs != null) {
					foreach(AssetBundle a in abs) {
						if(a != null) {
							a.Unload(false);
						}
					}
				}
				DlgLoadingMap.Step(1);
				yield return null;

				// Falls back to 2 when no child is named UnderWaterLayer; otherwise it holds that
				// child's index.
				underWaterLayer = 2;
				// fix sort layer of map?
				for(int i = 0; i < curMapObject.transform.childCount; ++i)
				{
					Transform mapElemTransform = curMapObject.transform.GetChild(i);
					if(mapElemTransform != null)
					{
						if(mapElemTransform.name == "UnderWaterLayer")
						{
							underWaterLayer = i;
							// The scan stops at the first UnderWaterLayer child, so the
							// sorting-layer change below applies only to children that come before
							// it.
							break;
						}
						// Children whose names contain both of the two given substrings have every
						// MeshRenderer beneath them moved to the "sl-role2" sorting layer.
						if(mapElemTransform.name.Contains("对象") && mapElemTransform.name.Contains("层")) {
							MeshRenderer[] renderers = mapElemTransform.GetComponentsInChildren<MeshRenderer>();
							foreach(MeshRenderer render in renderers) {
								render.sortingLayerName = "sl-role2";
							}
						}
					}
					else
					{
						break;
					}
				}
				DlgLoadingMap.Step(1);
				yield return null;
			}
			Debug.Log("MapLoaded!");
		}

		// The MapLua component is attached before MapLoaded is sent and before AddRole can call
		// MapLua.CallLua for the main role.
		MapLua mLua = curMapObject.AddComponent<MapLua>();
		mLua.BindLuaScript();

		// on cur map changed
		Debug.Log("curMapChanged");
		DlgLoadingMap.Step(1);
		yield return null;

		JsonData jd = new JsonData();
		WorldProxy.instance.SendDataToServer("MapLoaded", jd);
		DlgLoadingMap.Step(1);
		yield return null;

		if(this.mainRole != null) {
			Debug.Log("Active MainRole.");
			mainRole.SetActive(true);
		}
		DlgLoadingMap.Step(1);
		yield return null;
		
		// Views are built from the NPCs, objects and areas the map proxy already holds; each
		// delegate returns true so that every entry is visited.
		WorldProxy.instance.curMap.npcMgr.DoEach(delegate (NpcProxy npc) {
			CreateViewForNpc(npc);
			return true;
		});
		DlgLoadingMap.Step(1);
		yield return null;

		WorldProxy.instance.curMap.objMgr.DoEach(delegate(MapObjProxy obj) {
			CreateViewForObj(obj);
			return true;
		});
		DlgLoadingMap.Step(1);
		yield return null;

		WorldProxy.instance.curMap.areaMgr.DoEach(delegate (MapAreaProxy area) {
			// Areas without a resource name get no view.
			if(!string.IsNullOrEmpty(area.res))
			{
				GameObject goArea = GameObject.Instantiate(Resources.Load("map_area/"+area.res)) as GameObject;
				goArea.transform.parent = curMapObject.transform;
				goArea.transform.localScale = Vector3.one;
				goArea.transform.localPosition = area.GetPixelPos();
				area.view = goArea;
				goArea.AddComponent<MapObjMonitor>().SetEntity(area);
				goArea.AddComponent<EntityMoveMonitor>().SetEntity(area);
			}
			return true;
		});
		DlgLoadingMap.Step(1);
		yield return null;

		goTapTarget = GameObject.Instantiate(Resources.Load("prefab/tapmovetarget")) as GameObject;
		goTapTarget.transform.parent = curMapObject.transform;
		goTapTarget.transform.localScale = Vector3.one;
		// The tap-move marker is created only now, so RefreshTapMoveTarget does nothing until
		// loading has reached this step.
		goTapTarget.transform.localPosition = WorldProxy.instance.mainRole.GetTapMoveTargetPixelPos();
		yield return null;

		RefreshPlantData();
		DlgLoadingMap.Step(1);
		yield return null;

		Debug.LogWarning("Refresh Map pick info " + WorldProxy.instance.curMap.info.pickList.Count);
		foreach(MapPickInfo pickInfo in WorldProxy.instance.curMap.info.pickList) {
			// check if picked.
			if(WorldProxy.instance.mainRole.mapPickMgr.FindById(pickInfo.id) != null) {
				continue;
			}
			CreateViewForPickInfo(pickInfo);
		}
		DlgLoadingMap.Step(100);
		yield return null;

		bLoading = false;
		DlgLoadingMap.Hide();
		if(UIMapDark.cs != null) {
			UIMapDark.cs.EnableBtnDark(curMap.info.dark > 0? true:false);
		}

		UIMapInteractive.cs.CheckMainRoleState();
		yield return null;

		// whisper load
		if(WorldProxy.instance.mainRole.whisperMgr == null) {
			// The whisper request is sent only on the first load, while no whisper manager exists
			// yet.
			WorldProxy.instance.SendDataToServer("LoadWhisper", "ts", Timer.TimestampNow());
		}
	}

	void OnMapSaveData(WorldEvent oneEvent) {
		mainRoleInitPos = new GridPos();
		mainRoleInitPos.FromJsonData(oneEvent.GetJsonData("center"));

		StartCoroutine(DoLoadMapGameObject());
	}

	public void OnShowOthersSettingChanged() {
		WorldProxy.instance.curMap.roleMgr.DoEach(delegate (RoleProxy role) {
			// Turning the setting on creates missing role views. Turning it off destroys the views
			// of every role except the main role.
			if(role.view == null && GameSetting.showOthers) {
				AddRole(role);
			}
			else if(role.view != null && !GameSetting.showOthers && !role.IsMainRole()) {
				GameObject.Destroy(role.view as GameObject);
				role.view = null;
			}
			return true;
		});
	}

	void OnEnterMap(WorldEvent oneEvent) {
		RoleProxy role = WorldProxy.instance.curMap.roleMgr.Find(oneEvent.id.serial);
		if(role == null) {
			Debug.Log("role null "+oneEvent.id.serial);
		}
		else {
			// Other roles get a view only while GameSetting.showOthers is on; the main role always
			// gets one.
			if (role.IsMainRole() || GameSetting.showOthers) {
				Debug.Log("AddRole " + role.id.serial);
				AddRole(role);
			}
			Debug.Log(role.id.serial);
		}
	}

	GameObject CreateViewForPickInfo(MapPickInfo pickInfo) {
		Debug.Log("CreatePickInfo "+pickInfo.x+","+pickInfo.y);
		if(pickInfo == null) {
			return null;
		}
		Debug.Log("CreateViewForPickInfo "+pickInfo.mapid);
		GameObject go = GameObject.Instantiate(Resources.Load("prefab/ballInMap")) as GameObject;
		go.name = "Pick"+pickInfo.id;
		go.transform.parent = curMapObject.transform;
		go.transform.localScale = Vector3.one;
		GridPos gpos = new GridPos(pickInfo.x, pickInfo.y);
		// Pickup balls sit 10 units below the pixel position of their grid cell.
		go.transform.localPosition = EntityProxy.GetPixelPos(gpos) + new Vector3(0, -10, 0);

		// Dictionary.Add throws if the same pick id is created twice before ClearMap or a map
		// reload empties pickObjs.
		pickObjs.Add(pickInfo.id, go);
		return go;
	}

	public void RemovePickInfoObj(int pickId) {
		if(pickObjs.ContainsKey(pickId)) {
			GameObject.Destroy(pickObjs[pickId]);
			pickObjs.Remove(pickId);
		}
	}

	void OnMapNpcData(WorldEvent oneEvent) {
		Debug.LogWarning("MapNpcData "+oneEvent.id.ToJsonData().ToJson());
		NpcProxy npc = WorldProxy.instance.curMap.FindEntity(oneEvent.id) as NpcProxy;
		CreateViewForNpc(npc);
	}

	GameObject CreateViewForObj(MapObjProxy obj) {
		// The serial string is both the lookup key and the name given to a newly built object, so
		// a later call finds that object through FindVisualObj.
		string visual_name = obj.id.serial.ToString();
		GameObject go = FindVisualObj(visual_name);
		// An object already placed in the scene under its serial is reused and gets the monitors
		// once; later data for it points them at the new object. Otherwise it is built from
		// map_obj resources when a resource name exists.
		if(go != null) {
			if(go.GetComponent<MapObjMonitor>() == null) {
				go.AddComponent<MapObjMonitor>();
				go.AddComponent<EntityMoveMonitor>();
			}
			go.GetComponent<MapObjMonitor>().SetEntity(obj);
			go.GetComponent<EntityMoveMonitor>().SetEntity(obj);
		}
		else {
			if(!string.IsNullOrEmpty(obj.res)) {
				go = GameObject.Instantiate(Resources.Load("map_obj/"+obj.res)) as GameObject;
				go.transform.parent = curMapObject.transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = obj.GetPixelPos();
				go.name = visual_name;

				go.AddComponent<MapObjMonitor>().SetEntity(obj);
				go.AddComponent<EntityMoveMonitor>().SetEntity(obj);
			}
			Debug.Log("go not found.");
		}
		// With no scene object and no resource name, obj.view is left as it was.
		if(go != null) {
			obj.view = go;
		}
		return go;
	}

	GameObject CreateViewForNpc(NpcProxy npc)
	{
		Debug.Log("CreateViewForNpc");
		if(npc != null) {
			Debug.Log("npc_id=" + npc.npc_id);

			// The resource comes from the "res" property first, then from the base info's res_id
			// when it is positive, and is otherwise empty.
			string res = npc.propMgr.GetProp("res");
			if(string.IsNullOrEmpty(res)) {
				NpcBaseInfo baseInfo = npc.infoBase;
				if(baseInfo != null && baseInfo.res_id > 0) {
					res = NpcResInfo.GetInfo(baseInfo.res_id).res_mini;
				}
				else {
					res = string.Empty;
				}
			}

			// Any earlier view is destroyed, so repeated MapNpcData events replace the NPC's view
			// instead of stacking copies.
			if(npc.view != null) {
				GameObject.Destroy(npc.view as GameObject);
			}

			string prefab = "npcInMap";
			// vType 0 uses the NPC prefab and NpcAnimator with "npc_overworld/" sprites; any other
			// value uses the pet prefab and EntityAnimator with "pokemon_overworld/" sprites. An
			// empty res is passed on without a prefix.
			if(npc.vType != 0) {
				prefab = "NpcPetInMap";
			}
			GameObject go = GameObject.Instantiate(Resources.Load("prefab/" + prefab)) as GameObject;
			npc.view = go;
			// For example, npc_id 5 with serial 12 gives a name such as "Npc5_12_" followed by the
			// entity's name.
			go.name = "Npc"+npc.npc_id+"_"+npc.id.serial+"_"+npc.id.name;
			go.transform.parent = curMapObject.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.GetComponent<EntityMoveMonitor>().SetEntity(npc);
			if (npc.vType == 0) {
				NpcAnimator ani = go.GetComponent<NpcAnimator>();
				ani.SetEntity(npc);
				ani.SetSpriteRes(string.IsNullOrEmpty(res) ? res : "npc_overworld/" + res);
				if(npc.propMgr.GetPropInt("uw") > 0) {
					ani.SetUnderWater(1);
				}
			} else {
				EntityAnimator ani = go.GetComponent<EntityAnimator>();
				ani.SetEntity(npc);

				PetInfo pet = NpcResInfo.GetPetInfoFromRes(res);
				if(pet != null) {
					npc.always_moving = pet.am > 0;
				}
				ani.SetSpriteRes(string.IsNullOrEmpty(res) ? res : "pokemon_overworld/" + res);
				if(npc.propMgr.GetPropInt("uw") > 0) {
					ani.SetUnderWater(1);
				}
			}
			// ShadowSize!
			go.GetComponent<NpcMonitor>().SetEntity(npc, string.IsNullOrEmpty(res));

			return go;
		}
		
		return null;
	}

	void OnMapObjData(WorldEvent oneEvent) {
		MapObjProxy obj = WorldProxy.instance.curMap.FindEntity(oneEvent.id) as MapObjProxy;
		if(obj != null) {
			CreateViewForObj(obj);
		}
	}

	void Update() {
		if(this.mainRole != null)
		{
			// Keeps the darkness mask centred on the main role every frame.
			goViewMask.transform.localPosition = mainRole.transform.localPosition;
		}
	}

	void OnDisconnect(WorldEvent oneEvent) {
		ClearMap();
	}
	
	public GameObject AddRole(RoleProxy role) {
		GameObject go = GameObject.Instantiate(Resources.Load("prefab/roleInMap")) as GameObject;

		role.view = go;

		// The main role is parented to mapParent rather than the map object, replaces any earlier
		// main-role view, and triggers the OnMainRoleEnterMap calls in both Lua bridges.
		if(role.IsMainRole()) {
			go.AddComponent<MainRoleCtrl>();
			go.transform.parent = mapParent.transform;
			if(mainRole != null) {
				GameObject.Destroy(mainRole);
			}
			mainRole = go;
			mainRole.SetActive(true);

			MapLua.CallLua("OnMainRoleEnterMap", role);
			StoryLua.CallLua("OnMainRoleEnterMap", role);
		} else {
			go.transform.parent = curMapObject.transform;
		}

		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.GetComponent<EntityMoveMonitor>().SetEntity(role);
		go.GetComponent<RoleAni>().SetRoleEntity(role);
		go.GetComponent<RoleMonitor>().SetEntity(role);
		
		
		return go;
	}

	public void PlayGrassEffect(EntityProxy role) {
		GameObject goEffect = Resources.Load("prefab/grassEffect") as GameObject;
		GameObject go = GameObject.Instantiate(goEffect) as GameObject;
		go.transform.parent = goUILayer.transform;
		go.transform.localScale = Vector3.one;
		// The effect appears 8 units above the role's next position on the UI layer and is
		// destroyed after 0.35 seconds.
		go.transform.localPosition = role.GetNextPos() + new Vector3(0, 8, 0);
		GameObject.Destroy(go, 0.35f);

		ResMgr.PlaySndForCond("地图草丛");
	}

	/// <summary>
	/// Does nothing when called before Start has assigned cs.
	/// </summary>
	public static void EnableMap(bool bEnable) {
		if(cs != null)
		{
			cs.mapParent.SetActive(bEnable);
		}
	}

	void OnFlyToPos(WorldEvent oneEvent) {
		StartCoroutine(DoFlyToPos(oneEvent.json));
	}

	/// <summary>
	/// Waits one second after starting the fade before moving the main role, then resets its
	/// following pets to the new spot.
	/// </summary>
	IEnumerator DoFlyToPos(JsonData pos) {
		DlgDarking.BeginDark(1);
		yield return new WaitForSeconds(1f);
		WorldProxy.instance.curMap.OnEntityMove(pos);
		WorldProxy.instance.mainRole.ResetFollowPetsPos();
		yield return null;
		yield return null;
	}

	public void RefreshTapMoveTarget() {
		if(goTapTarget != null) {
			goTapTarget.transform.localPosition = WorldProxy.instance.mainRole.GetTapMoveTargetPixelPos();
			// Copies the sorting layer of the main role's shadow onto the marker, so mainRole must
			// exist whenever goTapTarget does.
			goTapTarget.GetComponentInChildren<SpriteRenderer>().sortingLayerName = mainRole.GetComponent<RoleAni>().goShadow.GetComponent<SpriteRenderer>().sortingLayerName;
		}
	}
}
