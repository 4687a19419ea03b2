/*
 * Drives the battle HUD. Buttons either send a request to the server (fight, escape, change pet,
 * move choice, fight actions) or open item and pet pickers. Server answers arrive as monitored
 * events, and EnableOperate blocks input with an overlay between a request and its answer. A
 * static instance is shared with other code, and a static speed factor sets Time.timeScale and is
 * saved to PlayerPrefs. While a recording plays (FightMonitor.record not null), actions are
 * refused and close and pause buttons are shown instead.
 */
using UnityEngine;
using System;
using PokeMon;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// Ui fight.
/// </summary>
public class UIFight : MonitorBase
{
	[NonSerialized]
	public UIButton btnClose;
	[NonSerialized]
	public UIButton btnPause;
	[NonSerialized]
	public UISprite sprPause;
	[NonSerialized]
	public UISprite[] srpSpeed;
	[NonSerialized]
	public UIButton btnChat;
	[NonSerialized]
	public UIButton btnFight;
	[NonSerialized]
	public UIButton btnBag;
	[NonSerialized]
	public UIButton btnEscape;
	[NonSerialized]
	public UIButton btnPet;
	[NonSerialized]
	public UIButton btnBall;
	[NonSerialized]
	public UIButton btnPoison;
	[NonSerialized]
	public UIButton btnReport;
	[NonSerialized]
	public GameObject goCanNotOperate;
	[NonSerialized]
	public UIButton btnSpeed;
	[NonSerialized]
	public UILabel labSpeed;
	[NonSerialized]
	public UISprite sprWeatherIcon;
	[NonSerialized]
	public UISprite sprBall;
	[NonSerialized]
	public GameObject goWeatherParent;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only if it still points at this instance, so a newer
	/// HUD is not cleared by an older one.
	/// </summary>
	public static UIFight cs = null;

	/// <summary>
	/// The speed factor is static, so it outlives a single HUD; outside replays it is saved under
	/// "FightSpeed".
	/// </summary>
	static int curSpeed = 1;

	GameObject goWeather = null;
	/// <summary>
	/// A weather value of 0 means none; RefreshWeather rebuilds the icon and effect only when the
	/// value changes.
	/// </summary>
	int lastWeather = 0;

	void Awake()
	{
		cs = this;
		// Input starts blocked and is opened again when the server answers.
		EnableOperate(false);
		
	}

	void Start()
	{
		btnFight.onClick.Add(new EventDelegate(OnBtnFight));
		btnBag.onClick.Add(new EventDelegate(OnBtnBag));
		btnEscape.onClick.Add(new EventDelegate(OnBtnEscape));
		btnPet.onClick.Add(new EventDelegate(OnBtnPet));
		btnBall.onClick.Add(new EventDelegate(OnBtnBall));
		btnPoison.onClick.Add(new EventDelegate(OnBtnPoison));
		btnReport.onClick.Add(new EventDelegate(OnBtnReport));
		btnSpeed.onClick.Add(new EventDelegate(OnBtnSpeed));
		btnClose.onClick.Add(new EventDelegate(OnBtnCloseRecord));
		btnPause.onClick.Add(new EventDelegate(OnBtnPauseRecord));
		btnChat.onClick.Add(new EventDelegate(OnBtnChat));
		sprWeatherIcon.gameObject.SetActive(false);
		RefreshBtnBall();
		
		// OnProp, OnBtnEscapeResp, OnBtnChangePetResp, OnBtnFightResp and OnSelSkillResp each take
		// a WorldEvent and match these names.
		MonitorEvent("Prop");
		MonitorEvent("BtnEscapeResp");
		MonitorEvent("BtnChangePetResp");
		MonitorEvent("BtnFightResp");
		MonitorEvent("SelSkillResp");
		// A missing key reads as 0 and is raised to 1; stored values are clamped to the range 1 to
		// 4.
		curSpeed = PlayerPrefs.GetInt("FightSpeed");
		if(curSpeed < 1)
			curSpeed = 1;
		if(curSpeed > 4)
			curSpeed = 4;
		btnClose.gameObject.SetActive(false);
		btnPause.gameObject.SetActive(false);
		
		if (FightMonitor.cs.fight.fightType == EFightType.PVP)
		{
			btnBall.gameObject.SetActive(false);
			btnChat.gameObject.SetActive(true);
			
			// A replayed PVP fight gets close and pause buttons; a live PVP fight hides the speed
			// button and runs at factor 1.
			if (FightMonitor.record != null)
			{
				btnClose.gameObject.SetActive(true);
				btnPause.gameObject.SetActive(true);
			}
			else
			{
				btnSpeed.gameObject.SetActive(false);
				curSpeed = 1;
			}
		}
		else
		{
			btnBall.gameObject.SetActive(true);
			btnChat.gameObject.SetActive(false);
		}
		
		RefreshBtnSpeed();
	}

	void OnBtnCloseRecord()
	{
		GameObject.Destroy(FightMonitor.cs.gameObject);
	}
	void OnBtnPauseRecord()
	{
		// A time scale near zero means paused; resuming goes through RefreshBtnSpeed, which
		// restores curSpeed and the stop sprite.
		if(Time.timeScale < 0.1f)
		{
			RefreshBtnSpeed();
		}
		else
		{
			Time.timeScale = 0;
			sprPause.spriteName = "battle_tv_fight_start";
			sprPause.MakePixelPerfect();
		}
	}
	void OnBtnChat    ()
	{
	}
	
	void RefreshBtnSpeed()
	{
		Time.timeScale = curSpeed;
		labSpeed.text = "X" + curSpeed;
		// Factor 1 shows one indicator, 2 shows two, and 4 shows all three.
		srpSpeed[0].gameObject.SetActive(curSpeed >= 1);
		srpSpeed[1].gameObject.SetActive(curSpeed >= 2);
		srpSpeed[2].gameObject.SetActive(curSpeed >= 4);
		sprPause.spriteName = "battle_tv_fight_stop";
		sprPause.MakePixelPerfect();
	}
	
	void OnBtnSpeed()
	{
		// Doubling with wrap-around cycles the factor 1, 2, 4, 1.
		curSpeed *= 2;
		if (curSpeed > 4)
		{
			curSpeed = 1;
		}
		// Speed changed during a replay is not saved.
		if (FightMonitor.record == null)
		{
			PlayerPrefs.SetInt("FightSpeed", curSpeed);
			PlayerPrefs.Save();
		}
		RefreshBtnSpeed();
	}

	void OnBtnReport()
	{
		FightReportBoard.Show();
	}

	void OnProp(WorldEvent oneEvent)
	{
		RefreshBtnBall();
	}

	public void RefreshBtnBall()
	{
		if(WorldProxy.instance == null)
			return;
		int last_ball = WorldProxy.instance.mainRole.propMgr.GetPropInt("last_ball");
		if (last_ball == 0)
		{
			// A last_ball of 0 falls back to 160001; the sprite is named by the ball's item id.
			last_ball = 160001;
		}
		sprBall.spriteName = last_ball.ToString();
	}

	static string[] weatherNames = {"", "rain", "sunny", "hail", "sandstorm", "", "heavyrain", "sunshine", "turbulence"};
	public void RefreshWeather()
	{
		FightProxy fightProxy = FightMonitor.cs.fight;
		if (fightProxy == null)
		{
			return;
		}
		// Weather 2, for example, gives the icon "fight_icon_weather_sunny" and the prefab
		// "Weather/SpriteWeather2".
		int weather = fightProxy.GetWeather();
		if (weather != lastWeather)
		{
			lastWeather = weather;
			sprWeatherIcon.gameObject.SetActive(weather > 0);
			if (weather > 0)
			{
				sprWeatherIcon.spriteName = "fight_icon_weather_" + weatherNames[weather];
			}
			if (goWeather != null)
			{
				// The previous weather effect is destroyed before the new one is created, so at
				// most one effect from this HUD exists at a time.
				GameObject.Destroy(goWeather);
				goWeather = null;
			}
			if (weather > 0)
			{
				goWeather = Resources.Load("Weather/SpriteWeather" + weather.ToString()) as GameObject;
				goWeather = GameObject.Instantiate(goWeather) as GameObject;
				goWeather.transform.parent = goWeatherParent.transform;
				goWeather.transform.localScale = Vector3.one;
				goWeather.transform.localPosition = Vector3.zero;
			}
		}
	}

	public override void OnDestroy()
	{
		if (cs == this)
		{
			cs = null;
		}
		base.OnDestroy();
		// Time scale is reset so that a speed factor or pause does not carry past the fight.
		Time.timeScale = 1;
	}

	public void OnSelSkill(int btnIdx, int megaEvo)
	{
		// Send use skill request
		FightProxy fightProxy = FightMonitor.cs.fight;
		PetData curPet =	fightProxy.GetDownFighter(0).curPet;
		// btnIdx indexes the active pet's move list, so the server receives a move id, not a
		// button position.
		int skillId = curPet.skills[btnIdx];
		
		JsonData requestData = new JsonData();
		requestData["fid"] = WorldProxy.instance.curFight.fightId;
		requestData["pos"] = WorldProxy.instance.curFight.GetDownFighter(0).myPos;
		requestData["sk"] = skillId;
		requestData["mega"] = megaEvo ;
		
		WorldProxy.instance.SendDataToServer("OnSelSkill", requestData);
	}

	public void OnSelSkillResp(WorldEvent oneEvent)
	{
		int resp = oneEvent.GetJsonInt("resp");
		// A positive resp means the choice was refused: the message is shown and move selection
		// opens again.
		if (resp > 0)
		{
			DlgFightMsg.Show(StrInfo.GetVal(oneEvent.GetJsonStr("msg")), 1.5f);
			FightSelSkill.Show(string.Empty);
		}
	}

	void SendActionSkill(int skId)
	{
		FightProxy fightProxy = WorldProxy.instance.curFight;

		FightAction act = new FightAction();
		// Action 3 uses a move on the opposing fighter's position; OnChangePet builds action 1
		// with a pet guid.
		act.action = 3;
		act.skill_id = skId;
		act.target = fightProxy.GetUpFighter(0).myPos;
		
		SendFightAction(act);
	}

	public void SendFightAction(FightAction act)
	{
		FightProxy fightProxy = WorldProxy.instance.curFight;

		JsonData req = new JsonData();
		req["fight"] = fightProxy.fightId;
		req["pos"] = fightProxy.GetDownFighter(0).myPos;
		req["act"] = act.ToJsonData();
		WorldProxy.instance.SendDataToServer("FightAction", req);
		// Each action blocks input until the server's next answer opens it again.
		EnableOperate(false);
	}
	
	public void OnChangePet(PetData newPet, object param)
	{
		// Null or fainted pets are rejected without sending a request.
		if(newPet == null || !newPet.Alive())
		{
			Debug.Log("invalid pet.");
			return;
		}
		string newPetGuid = newPet.guid;
		FightAction act = new FightAction();
		act.action = 1;
		act.json["pet"] = newPetGuid;
		
		SendFightAction(act);
	}

	bool CheckPetAlive()
	{
		// While the own pet is fainted, only swapping is allowed; OnBtnPet does not call this
		// check, so changing pets stays possible.
		if (WorldProxy.instance.curFight.GetDownFighter(0).curPet.Alive())
			return true;
		DlgFightMsg.Show(StrInfo.GetVal("现在只能换一只精灵出场"), 2);
		return false;
	}

	void OnBtnFight()
	{
		// Each action button refuses to act while a recording plays.
		if (FightMonitor.record != null)
		{
			DlgMsg.Show(StrInfo.GetFormatVal("录像播放中，无法执行该操作"), 3, null);
			return;
		}
		if (CheckPetAlive())
		{
			JsonData jdata = new JsonData();
			jdata["fid"] = WorldProxy.instance.curFight.fightId;
			jdata["pos"] = WorldProxy.instance.curFight.GetDownFighter(0).myPos;
			WorldProxy.instance.SendDataToServer("OnBtnFight", jdata);
			EnableOperate(false);
		}
	}
	
	void OnBtnFightResp(WorldEvent oneEvent)
	{
		int resp = oneEvent.GetJsonInt("resp");
		// A resp of 0 means the request was accepted: input reopens and move selection is shown
		// with the server's message.
		if (resp == 0)
		{
			EnableOperate(true);
			string msg = oneEvent.GetJsonStr("msg");
			FightSelSkill.Show(msg);
		}
	}
	
	void OnBtnBall()
	{
		if (FightMonitor.record != null)
		{
			DlgMsg.Show(StrInfo.GetFormatVal("录像播放中，无法执行该操作"), 3, null);
			return;
		}
		if (WorldProxy.instance.curFight.fightType != EFightType.Normal)
		{
			// PVP/PVE can not catch!
			DlgFightMsg.Show(StrInfo.GetFormatVal("不可以捕捉其他训练师的精灵"), 2);
			return;
		}
		if(CheckPetAlive())
		{
			int last_ball_id = WorldProxy.instance.mainRole.propMgr.GetPropInt("last_ball");
			List<ItemData> targetItems = new List<ItemData>();
			ItemData lastBall = null;
			// When the fight's Hunt property is positive, only item 160005 is offered; otherwise
			// every ball except 160005. The ball matching last_ball is passed as the preselected
			// one.
			int bHunt = WorldProxy.instance.curFight.propMgr.GetPropInt("Hunt");
			foreach (ItemData item in WorldProxy.instance.mainRole.itemMgr.table.Values)
			{
				if (item.cnt > 0 && item.info != null && item.info.IsBall())
				{
					if (bHunt > 0 && item.id != 160005)
						continue;
					if (bHunt == 0 && item.id == 160005)
						continue;
					targetItems.Add(item);
					if (last_ball_id == item.id)
					{
						lastBall = item;
					}
				}
			}
			if (targetItems.Count == 0)
			{
				DlgFightMsg.Show(StrInfo.GetFormatVal("没有精灵球！"), 1.5f);
				return;
			}
			DlgFight_UseItem.Show(2, targetItems, OnUseItemToPet, lastBall, WorldProxy.instance.curFight.GetDownFighter(0).curPet);
		}
	}
	
	void OnBtnPoison()
	{
		if (FightMonitor.record != null)
		{
			DlgMsg.Show(StrInfo.GetFormatVal("录像播放中，无法执行该操作"), 3, null);
			return;
		}
		if (WorldProxy.instance.curFight.fightType == EFightType.PVP)
		{
			//pvp禁止使用药剂
			DlgFightMsg.Show(StrInfo.GetFormatVal("在玩家对战中禁止使用物品"), 1);
			return;
		}
		if(CheckPetAlive())
			DlgFight_SelItem.Show(OnUseItemToPet, 1 );
	}

	void OnBtnBag()
	{
		if (FightMonitor.record != null)
		{
			DlgMsg.Show(StrInfo.GetFormatVal("录像播放中，无法执行该操作"), 3, null);
			return;
		}
		if (WorldProxy.instance.curFight.fightType == EFightType.PVP)
		{
			//pvp禁止使用药剂
			DlgFightMsg.Show(StrInfo.GetFormatVal("在玩家对战中禁止使用物品"), 1);
			return;
		}
		
		if(CheckPetAlive())
			DlgFight_SelItem.Show(OnUseItemToPet, 0);
	}
	
	public void OnUseItemToPet( PetData pet , ItemData item , JsonData json)
	{
		Debug.Log ( "OnUseItemToPet " +item.info.GetName() + ",json=" + json );
		// Items that restore PP need a target move: the first call, with no json, opens the move
		// picker, and its callback re-enters with json carrying "sk", which skips this branch.
		if( json == null &&( item.info.GetName().Contains("PP单")|| item.info.GetName().Contains("PP回复") || item.id == 223006) ) 
		{
			DlgFight_SelItemTargetSk.Show(pet,  item , OnSelTargetSkillBack );
			return ;
		}
		if (item.info.IsBall() && WorldProxy.instance.curFight.fightType > 0)
		{
			// PVP/PVE can not catch!
			DlgFightMsg.Show(StrInfo.GetFormatVal("不可以捕捉其他训练师的精灵"), 2);
			return;
		}
		FightAction act = new FightAction();
		int toSkill = 0;
		if (json != null)
		{
			toSkill = (int)json ["sk"];
		}
		act.SetActionUseItem(item.id, pet, toSkill);
		act.target = 0 ;
		SendFightAction(act);
	}
	
	void OnSelTargetSkillBack(PetData pet , ItemData item , JsonData json )
	{
		// A null result means the picker closed without a choice, so nothing is sent.
		if(json == null)
		{
		}
		else
			OnUseItemToPet( pet,item , json );
	}
	
	void OnBtnEscape()
	{
		if (FightMonitor.record != null)
		{
			DlgMsg.Show(StrInfo.GetFormatVal("录像播放中，无法执行该操作"), 3, null);
			return;
		}
		FightProxy fightProxy = WorldProxy.instance.curFight;
		// When the fight's surrender property is positive, the surrender dialog replaces the
		// escape request.
		if (fightProxy.propMgr.GetPropInt("surrender") > 0)
		{
			DlgFightSurrender.Show();
		}
		else if(CheckPetAlive())
		{
			JsonData jdata = new JsonData();
			jdata["fid"] = WorldProxy.instance.curFight.fightId;
			jdata["pos"] = WorldProxy.instance.curFight.GetDownFighter(0).myPos;
			WorldProxy.instance.SendDataToServer("OnBtnEscape", jdata);
			EnableOperate(false);
		}
	}
	
	void OnBtnEscapeResp(WorldEvent oneEvent)
	{
		int resp = oneEvent.GetJsonInt("resp");
		// A positive resp means escape was refused: input reopens and the reason is shown.
		if (resp > 0)
		{
			EnableOperate(true);
			DlgFightMsg.Show(oneEvent.GetJsonStr("msg"), 1.5f);
		}
	}
	
	void OnBtnPet()
	{
		if (FightMonitor.record != null)
		{
			DlgMsg.Show(StrInfo.GetFormatVal("录像播放中，无法执行该操作"), 3, null);
			return;
		}
		JsonData jdata = new JsonData();
		jdata["fid"] = WorldProxy.instance.curFight.fightId;
		jdata["pos"] = WorldProxy.instance.curFight.GetDownFighter(0).myPos;
		WorldProxy.instance.SendDataToServer("OnBtnChangePet", jdata);
		EnableOperate(false);
	}
	
	void OnBtnChangePetResp(WorldEvent oneEvent)
	{
		int resp = oneEvent.GetJsonInt("resp");
		// Both answers reopen input; on success the pet picker opens and hands its choice to
		// OnChangePet.
		if (resp == 0)
		{
			EnableOperate(true);
			DlgFight_SelPet.ChoosePet(OnChangePet, null);
		}
		else
		{
			EnableOperate(true);
			string msg = oneEvent.GetJsonStr("msg");
			DlgFightMsg.Show(msg, 1.5f);
		}
	}
	
	public void EnableOperate(bool bEnable)
	{
		// The overlay is updated even during replays, but all other handling is skipped there.
		goCanNotOperate.SetActive(!bEnable);
		if (FightMonitor.record != null)
			return;
		if (bEnable)
		{
			PetData curpet =	WorldProxy.instance.curFight.GetDownFighter(0).curPet;
			if (!curpet.Alive())
			{
				// A fainted pet triggers a change-pet request at once, which blocks input again
				// until that answer arrives.
				OnBtnPet();
			}
			else if (curpet.hp < (curpet.GetHpMax()/4) )
			{
			}
		}
		else
		{
			// Blocking input also closes the pet picker and hides move selection, so no choice can
			// be made while a request is pending.
			if (DlgFight_SelPet.cs != null)
			{
				DlgFight_SelPet.cs.CloseDlg();
			}
			FightSelSkill.Hide();
		}
	}

	void Update()
	{
		
	}

	public static void Show()
	{
		DlgUtil.ShowDlg("Dlg/UIFight", true);
	}
}
