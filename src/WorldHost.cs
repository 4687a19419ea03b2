/*
 * Runs one persistent host that turns world events into UI and Lua callbacks. Awake keeps the
 * first instance across scene loads and destroys later ones, and Start then creates the WorldProxy
 * and routes entity messages into a queue. Each frame, Update flushes that queue to GameObjects
 * through SendMessage, advances the world and handles at most one pending event. An event goes
 * through built-in and Lua preprocessing, then subscribed GameObjects, then the Lua OnEvent, then
 * disconnect handling. GameObjects subscribe with MonitorEvent and receive a message named On plus
 * the event name.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;
using SLua;
using MMONetworkFrame;
using PokeMon;
using System.Reflection;

[CustomLuaClassAttribute]
public class WorldHost : LuaBehaviour
{
	public static WorldHost cs = null;
	WorldEvent oneEvent;
	WorldProxy world;

	LuaFunction luaOnEvent = null;
	LuaFunction luaPreprocessEvent = null;
	LuaFunction luaOnJson = null;
	LuaFunction luaOnProp = null;

	/// <summary>
	/// Subscribers for each event name; destroyed entries are pruned lazily in ProcessEvent.
	/// </summary>
	Dictionary<string, List<GameObject>> eventMonitor = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Pending message names for each target GameObject, delivered and cleared on the next Update.
	/// </summary>
	Dictionary<GameObject, List<string>> objViewMsgs = new Dictionary<GameObject, List<string>>();
	DateTime dtLastPlaySnd = DateTime.Now;

	void Awake()
	{
		if (cs == null)
		{
			cs = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			Destroy(this.gameObject);
		}
	}

	public override void OnBindLua()
	{
		base.OnBindLua();
		// An exception here, such as a field holding a non-function value, is only logged and
		// leaves the later fields null. Every caller checks for null before calling.
		try
		{
			luaOnEvent = (LuaFunction)luaTab["OnEvent"];
			luaPreprocessEvent = (LuaFunction)luaTab["PreprocessEvent"];
			luaOnJson = (LuaFunction)luaTab["OnJson"];
			luaOnProp = (LuaFunction)luaTab["OnProp"];
		}
		catch (Exception e)
		{
			Debug.LogWarning("OnBindLua excepiton:" + e.Message);
		}
	}

	public void BindLuaScript()
	{

	}

	public override void Start()
	{
		// Only the surviving singleton builds the world; any duplicate has already been queued for
		// destruction by Awake.
		if (cs == this)
		{
			world = new WorldProxy();
			world.log = Debug.Log;
			world.logError = Debug.LogError;
			Connection.logError = Debug.LogError;

			// Entity messages are not delivered at once; they are queued and sent during Update.
			EntityProxy.sendMsg = SendMessageToGameObject;
		}
	}

    void OnApplicationFocus(bool hasFocus)
    {
        if( hasFocus && world != null && world.curMap != null)
        {
            world.TestConnectionAlive();
        }
    }

	public static int GetJsonInt(JsonData json, string key)
	{
		return (int)json[key];
	}

	public static string GetJsonStr(JsonData json, string key)
	{
		return (string)json[key];
	}

	void OnDestroy()
	{
		if (cs == this)
		{
			cs = null;
		}
	}

	void SendMessageToGameObject(object obj, string msg)
	{
		// The lock is shared with ProcessCacheViewMessages, so enqueueing never interleaves with a
		// flush. Targets that are not GameObjects are ignored.
		lock (objViewMsgs)
		{
			try
			{
				GameObject go = obj as GameObject;
				if (go != null)
				{
					if (!objViewMsgs.ContainsKey(go))
					{
						objViewMsgs.Add(go, new List<string>());
					}
					objViewMsgs[go].Add(msg);
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message);
				Debug.LogError(e.StackTrace);
			}
		}
	}

	void ProcessCacheViewMessages()
	{
		lock (objViewMsgs)
		{
			foreach (KeyValuePair<GameObject, List<string>> kv in objViewMsgs)
			{
				try
				{
					// Unity's null check is also true for destroyed objects, so their queued
					// messages are dropped. An exception from one target is logged and the loop
					// moves on.
					if (kv.Key != null)
					{
						foreach (string msg in kv.Value)
						{
							kv.Key.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				catch (Exception e)
				{
					Debug.Log(e.Message);
				}
			}

			objViewMsgs.Clear();
		}
	}

	public override void Update()
	{
		ProcessCacheViewMessages();
		world.Update(Time.deltaTime);

		// The break limits handling to one event per frame; any remaining events wait for later
		// frames.
		while ((oneEvent = WorldProxy.instance.GetEvent()) != null)
		{
			ProcessEvent(oneEvent);
			break;
		}
		base.Update();
	}

	public void MonitorEvent(string eventName, GameObject go)
	{
		if (go != null)
		{
			if (!eventMonitor.ContainsKey(eventName))
			{
				eventMonitor[eventName] = new List<GameObject>();
			}
			eventMonitor[eventName].Add(go);
		}
	}

	public void UnMonitorEvent(string eventName, GameObject go)
	{
		// Requires the name to have been monitored before, since the dictionary indexer throws for
		// an unknown key.
		eventMonitor[eventName].Remove(go);
	}

	void OnDisconnected()
	{
		DlgUtil.HideAllDlg();
		FightMonitor.Hide();
		CallLuaFunction("OnDisconnect", this);
		// A channel switch reconnects automatically, an account switch goes straight to login, and
		// any other drop asks the player whether to reconnect.
		if (GameStart.switchChannel)
		{
			GameStart.cs.AutoReconnect();
		}
		else if (GameStart.switchAccount)
		{
			GameStart.switchAccount = false;
			DlgLogin.Show();
		}
		else
		{
			DlgConfirm.Show( StrInfo.GetFormatVal("连接已断开！ 是否立即重新连接？"), OnConfirmAutoReconnect);
		}
	}

	void PostProcessEvent(WorldEvent oneEvent)
	{
		if (oneEvent.eventName == "Disconnect")
		{
			OnDisconnected();
		}
	}

	void OnConfirmAutoReconnect(object param, int resp)
	{
		// Reconnecting needs both a Yes answer and a known channel service; anything else falls
		// back to the login dialog.
		if (resp == (int)EnumConfirmResponse.Yes && !string.IsNullOrEmpty(UserBaseInfo.instance.channelService))
		{
			GameStart.cs.ConnectGameChannel();
		}
		else
		{
			DlgLogin.Show();
		}
	}

	void PreprocessEvent(WorldEvent oneEvent)
	{
		if (luaPreprocessEvent != null)
		{
			// The Lua preprocessor sees every event before the built-in handling below.
			luaPreprocessEvent.call(luaTab, this, oneEvent);
		}

		if (oneEvent.eventName == "FightStart")
		{
			UnityEngine.Debug.Log("FightStart");
			FightMonitor.Show(null);
		}
		else if (oneEvent.eventName == "PlayFightRecord")
		{
            FightMonitor.Show(WorldProxy.instance.fightRecord);
		}
		else if (oneEvent.eventName == "EnterGameOK")
		{
			DlgBusy.Hide();
		}
		else if (oneEvent.eventName == "InitRole")
		{
			DlgBusy.Hide();
			DlgCreateRole.Show();
		}
		else if (oneEvent.eventName == "Json")
		{
			if (luaOnJson != null)
			{
				luaOnJson.call(luaTab, this, oneEvent.json);
			}
		}
		else if (oneEvent.eventName == "DoLua")
		{
			DoLuaScript(oneEvent.GetJsonStr("lua"));
		}
		else if (oneEvent.eventName == "LoginRes")
		{
			DlgBusy.Hide();
			DlgMsg.Show((string)oneEvent.json["msg"], 5, delegate()
			{
				if (GameStart.tcpClient != null)
				{
					GameStart.tcpClient.Shutdown();
				}
			});
		}
		else if (oneEvent.eventName == "PlaySnd")
		{
			ResMgr.PlaySnd(oneEvent.GetJsonStr("snd"));
		}
		else if (oneEvent.eventName == "PlaySndInfo")
		{
			ResMgr.PlaySndForCond(oneEvent.GetJsonStr("cond"));
		}
		else if (oneEvent.eventName == "RenamePet")
		{
			if (oneEvent.GetJsonInt("confirm") > 0)
			{
				DlgConfirm.Show(StrInfo.GetVal("confirm_rename_pet"), OnConfirmRenamePetReturn, oneEvent.json);
			}
			else
			{
				DlgRename.ShowRename(oneEvent.json, null);
			}
		}
		else if (oneEvent.eventName == "Item&Npc")
		{
			int itemType = oneEvent.GetJsonInt("item");
			int npcId = -1;
			// Without an npc key, npcId stays at -1 and no tip is shown.
			if (oneEvent.json.Keys.Contains("npc"))
			{
				npcId = oneEvent.GetJsonInt("npc");
			}

			if (npcId >= 0)
			{
				DlgTipsAddItem.Show(ItemInfo.GetInfo(itemType), npcId, oneEvent.GetJsonInt("cnt"));
			}
		}
		else if (oneEvent.eventName == "PetData")
		{
			PetData pet = new PetData();
			pet.FromJsonData(oneEvent.json["data"]);
			// A uid of 0 means the pet is removed by guid instead of being updated.
			if (pet.uid == 0)
			{
				WorldProxy.instance.mainRole.petMgr.RemoveByGuid(pet.guid);
			}
			else
			{
				RoleProxy role = WorldProxy.instance.mainRole;
				Debug.Log("Update pet " + pet.guid + " id=" + pet.id);
				role.petMgr.UpdateItem(pet);

                #region now support history pet list
                role.petHistoryMgr.UpdatePetHistory(pet, role.pos.mapId);
                #endregion
            }
		}
		else if (oneEvent.eventName == "Prop")
		{
			string prop = oneEvent.GetJsonStr("prop");
			string val = oneEvent.GetJsonStr("val");
			if (luaOnProp != null)
			{
				luaOnProp.call(luaTab, this, prop, val);
			}
		}
		else if (oneEvent.eventName == "ShowUI")
		{
			OnShowUI(oneEvent);
		}
		else if (oneEvent.eventName == "CloseUI")
		{
			OnCloseUI(oneEvent);
		}
	}

	void OnShowUI(WorldEvent oneEvent)
	{
		string uiName = oneEvent.GetJsonStr("ui");
		bool bShow = true;
		// Pet manager dialogs are created with the show flag set to false. Every dialog then
		// receives InitDlg with the event's json.
		if (uiName.Contains("DlgPetMgr"))
		{
			bShow = false;
		}
		GameObject uiGo = DlgUtil.ShowDlg("Dlg/" + uiName, bShow);
		uiGo.SendMessage("InitDlg", oneEvent.json, SendMessageOptions.DontRequireReceiver);
	}

	void OnCloseUI(WorldEvent oneEvent)
	{
		Debug.Log("CloseUI");
		string uiName = oneEvent.GetJsonStr("ui");
		GameObject go = GameObject.Find("Dlg/" + uiName);
		if (go != null)
		{
			Destroy(go);
		}
		else
		{
			Debug.Log("Cannot find ui Dlg/" + uiName);
		}
	}

	void OnConfirmRenamePetReturn(object param, int response)
	{
		if (response == (int)EnumConfirmResponse.Yes)
		{
			DlgRename.ShowRename(param as JsonData, null);
		}
		else
		{
			// Declining sends the same json back, with resp set to 0, to the protocol named in its
			// proto field.
			JsonData json = param as JsonData;
			json["resp"] = 0;
			WorldProxy.instance.SendDataToServer((string)json["proto"], json);
		}
	}

	public void DoLuaScript(string luaScriptFile)
	{
		// Only one story script runs at a time. A second request is logged and dropped until the
		// current StoryLua clears its slot on destroy.
		if (StoryLua.cs != null)
		{
			Debug.LogError("MultiStoryLua " + luaScriptFile + ", old=" + StoryLua.cs.myLuaFile);
		}
		else
		{
			StoryLua storyLua = gameObject.AddComponent<StoryLua>();
			storyLua.BindLua(luaScriptFile);
		}
	}

	void ProcessEvent(WorldEvent oneEvent)
	{
		PreprocessEvent(oneEvent);
		if (eventMonitor.ContainsKey(oneEvent.eventName))
		{
			// Iterating backwards lets RemoveAt drop destroyed subscribers without skipping the
			// next entry. Live subscribers receive a message such as OnFightStart, with the event
			// as its argument.
			for (int i = eventMonitor[oneEvent.eventName].Count - 1; i >= 0; i--)
			{
				GameObject go = eventMonitor[oneEvent.eventName][i];
				if (go == null)
				{
					eventMonitor[oneEvent.eventName].RemoveAt(i);
				}
				else
				{
					go.SendMessage("On" + oneEvent.eventName, oneEvent, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		if (luaOnEvent != null)
		{
			luaOnEvent.call(luaTab, this, oneEvent);
		}
		// Disconnect handling runs last, after the monitors and Lua have seen the event.
		PostProcessEvent(oneEvent);
	}
}
