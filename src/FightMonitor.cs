/*
 * Runs the on-screen side of one fight: it picks the fight model in Awake (from the static replay
 * record or from the world's current fight), then in Start sets up the render texture, subscribes
 * to fight events and either plays the opening or resumes. Each frame, Update plays queued
 * visual-effect nodes as their millisecond offsets come due and routes each through PlayNode to
 * the HUD, the fighter controllers or dialogs. AllNodesPlayed reports completion back to the
 * record or the fight. Player choices made in dialogs go back to the server as JSON. The static
 * Show must set record before an instance wakes, and FightEnd or PvpRes tear the screen down.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PokeMon;
using LitJson;

[SLua.CustomLuaClass]
public class FightMonitor: MonitorBase
{
    /// <summary>
    /// Fight being shown; set in the inspector, otherwise filled in by Awake, and nulled when the
    /// screen closes, which stops Update from playing nodes.
    /// </summary>
    public PokeMon.FightProxy fight;
	public UITexture texBg;
	public UITexture texBgFar;
	public UITexture texPt0;
	public UITexture texPt1;
    /// <summary>
    /// Per-side display arrays below (fighterRoot, seParents, fighterState) are indexed by screen
    /// slot, not fight position: slot 0 is the monitored side and slot 1 its opponent, as mapped by
    /// GetFighterGo and its siblings.
    /// </summary>
    public GameObject[] goPetInfo;

    GameObject cameraDefault;
    GameObject fightSeParent;
	public Camera cameraSE;
	public UITexture textureRender;

    /// <summary>
    /// Last started instance, assigned in Start and never cleared here.
    /// </summary>
    public static FightMonitor cs;
    /// <summary>
    /// Index of the wild-fight track picked by Show; static so it is shared across instances.
    /// </summary>
    static int musicIdx = 0;
    public GameObject[] fighterRoot;
    public GameObject[] seParents;
    public GameObject[] fighterState;
    public GameObject fightCenter;
    public GameObject[] frameSEParent;

	void Awake()
	{
        // An inspector-assigned fight wins; otherwise a pending replay record takes precedence
        // over the live world fight, and with neither the object removes itself before Start can
        // run.
        if (fight == null)
        {
            if (FightMonitor.record != null)
            {
                this.fight = FightMonitor.record.fight;
                Debug.Log("Fight=Record.fight");
            }
            else if (PokeMon.WorldProxy.instance != null)
            {
                this.fight = PokeMon.WorldProxy.instance.curFight;
                Debug.Log("Fight=WorldProxy.curfight");
            }
            else
            {
                GameObject.Destroy(this.gameObject);
                return;
            }
        }
    }

	// Use this for initialization
	void Start () 
	{
		KeyInputMgr.Push(this);

        Camera camera = cameraSE;
        // Sizes the effect camera's target to the screen divided by the dialog scale plus a
        // 2-pixel margin, e.g. 1280x720 at scale (2,2) gives 642x362, so effects render at UI
        // resolution onto textureRender.
        RenderTexture rt = new RenderTexture(
            Convert.ToInt32(Screen.width / DlgUtil.dlgScale.x + 2),
            Convert.ToInt32(Screen.height / DlgUtil.dlgScale.y + 2),
            32,
            RenderTextureFormat.Default
        );
        textureRender.mainTexture = rt;
        textureRender.width = rt.width;
		textureRender.height = rt.height;
		camera.targetTexture = rt;

		// Published before any coroutine starts so code reached from them can find this instance
		// through cs.
		cs = this;

        // Each name here matches an On-prefixed handler below (OnFightRoundBegin, OnPvpRes and so
        // on).
        MonitorEvent("FightRoundBegin");
        MonitorEvent("FightNodes");
        MonitorEvent("FighterTime");
        MonitorEvent("FightEnd");
        MonitorEvent("FighterStateChanged");
        MonitorEvent("RefreshPetInFight");
        MonitorEvent("PvpRes");

        this.fightSeParent = GameObject.Find("fightSeParent");

		if (fight != null) 
		{
            // Platform textures stay hidden until RefreshField has loaded the field's images.
            StartCoroutine(RefreshField());
			this.texPt0.enabled = false;
			this.texPt1.enabled = false;
		}

        GetFightCtrlAt(0).SetFighter(fight.GetFighterAt(0));
        GetFightCtrlAt(1).SetFighter(fight.GetFighterAt(1));

        // A fight still at round 0 and not in the state string compared here has nothing to
        // introduce: a replay is told its node batch is done and input is enabled. Any other fight
        // plays the entry sequence in FightContinue.
        if ( fight.round<1 && fight.state != "等待出场")
        {
            Debug.Log("round 0 " + fight.state);
            if (FightMonitor.record != null)
            {
                FightMonitor.record.OnAllNodesPlayed(this.gameObject);

                UIFight.cs.EnableOperate(true);
            }
        }
        else
        {
            StartCoroutine(FightContinue());
        }

        // The default scene camera is switched off while the fight is shown and switched back on
        // in OnDestroy.
        this.cameraDefault = GameObject.Find("Camera_Default");
        if (this.cameraDefault != null)
        {
            this.cameraDefault.SetActive(false);
        }
    }

    /// <summary>
    /// Loads the background and the two platform textures one after another, first preparing each
    /// asset bundle if the resource manager says it needs it. A missing background bundle keeps the
    /// previous texture, while a missing platform bundle clears that platform; the far background
    /// always mirrors the near one.
    /// </summary>
    IEnumerator RefreshField()
    {
        string abName = "fight_bg/" + fight.field.GetBg();
        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }
        AssetBundle abBg = ResMgr.cs.LoadAssetBundle(abName, true);
        if (abBg != null)
        {
            this.texBg.mainTexture = abBg.LoadAsset<Texture2D>(fight.field.GetBg());
        }

        this.texBgFar.mainTexture = this.texBg.mainTexture;

        abName = "fight_bg/" + fight.field.GetPt0();
        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }
        AssetBundle abPt0 = ResMgr.cs.LoadAssetBundle(abName, true);
        if (abPt0 != null)
        {
            this.texPt0.mainTexture = abPt0.LoadAsset<Texture2D>(fight.field.GetPt0());
        }
        else
        {
            this.texPt0.mainTexture = null;
        }

        abName = "fight_bg/" + fight.field.GetPt1();
        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }
        AssetBundle abPt1 = ResMgr.cs.LoadAssetBundle(abName, true);
        if (abPt1 != null)
        {
            this.texPt1.mainTexture = abPt1.LoadAsset<Texture2D>(fight.field.GetPt1());
        }
        else
        {
            this.texPt1.mainTexture = null;
        }

        yield return null;
    }
    

    /// <summary>
    /// Releases the key input pushed in Start and restores the scene camera hidden there. Effects
    /// parented under fightSeParent are destroyed so none outlive the fight.
    /// </summary>
    public override void OnDestroy()
    {
		KeyInputMgr.Pop(this);

        base.OnDestroy();
                
        if ( cameraDefault != null)
        {
            this.cameraDefault.SetActive(true);
        }
        if (fightSeParent != null)
        {
            NGUITools.DestroyChildren(fightSeParent.transform);
        }

    }

	/// <summary>
	/// PvP results close the screen here rather than in OnFightEnd, which skips fightType 2.
	/// </summary>
	void OnPvpRes(PokeMon.WorldEvent oneEvent)
	{
		StartCoroutine(Dark2PvpRes(oneEvent.json));
	}
	/// <summary>
	/// Fades out for half a second, opens the result dialog, then marks a watched replay as viewed
	/// and asks its list entry (found by GUID name) to refresh before clearing state and destroying
	/// the screen.
	/// </summary>
	IEnumerator Dark2PvpRes(LitJson.JsonData json)
	{
		DlgDarking.BeginDark(0.5f);
		yield return new WaitForSeconds(0.5f);

        DlgPvp_Res.Show(fight, json);

        yield return null; //待DlgPvp_Res对象实例化之后再删战斗画面
        yield return null;
		if (record != null)
		{
			WorldProxy.instance.recordAlreadyView.Add(record.guid);
			var recordObj = GameObject.Find(record.guid);
			if (recordObj != null)
			{
				recordObj.SendMessage("Refresh", null, SendMessageOptions.DontRequireReceiver);
			}
		}
        // Only clears the world's current fight if it is still this one, so a fight started
        // meanwhile is left alone.
        if ( WorldProxy.instance.curFight == fight )
        {
            WorldProxy.instance.curFight = null;
        }
		fight = null;
		record = null;
        ResMgr.cs.PlayMusicLoop();
		Destroy(this.gameObject);
	}

    /// <summary>
    /// For fightType 2 nothing happens here; the screen closes on the PvpRes event instead, via
    /// Dark2PvpRes.
    /// </summary>
    void OnFightEnd(PokeMon.WorldEvent oneEvent)
    {
        int winSide = oneEvent.GetJsonInt("num");

        if (fight != null && fight.fightType == 2 )
        {
            Debug.Log("Wait PvpRes");
            return;
        }

        StartCoroutine(Dark2Map(winSide));
    }
	/// <summary>
	/// Same teardown as Dark2PvpRes without the result dialog: fade for 0.5 s, drop the fight and
	/// record, restore looping music and destroy the screen.
	/// </summary>
	IEnumerator Dark2Map(int winSide)
	{
		DlgDarking.BeginDark(0.5f);
		yield return new WaitForSeconds(0.5f);

        if (WorldProxy.instance.curFight == fight)
        {
            WorldProxy.instance.curFight = null;
        }
        fight = null;
		record = null;
        ResMgr.cs.PlayMusicLoop();
		Destroy(this.gameObject);
	}

    /// <summary>
    /// Ignored during replays because replay flow is driven by the record. Any open pet-selection
    /// dialog is closed first, so the next state starts from a clean screen.
    /// </summary>
    void OnFighterStateChanged( PokeMon.WorldEvent oneEvent)
    {
        if (record != null)
        {
            return;
        }

        Debug.Log("OnFighterStateChanged " + oneEvent.GetJsonInt("num"));
        if (DlgFight_SelPet.cs != null)
        {
            Debug.Log("CloseDlgFight_SelPet");
            DlgFight_SelPet.cs.CloseDlg();
        }
        if (fight == null)
        {
            return;
        }

       
       
        // Three outcomes: waiting for an action enables the controls and prompts with the current
        // pet's name; waiting for a pet opens a selection that cannot be cancelled; any other
        // state disables the controls.
        if ( fight.MyFighterWaitAction() )
        {
			GetFighterStateAt(0).RefreshTime();
			GetFighterStateAt(1).RefreshTime();

            UIFight.cs.EnableOperate(true);
			DlgFightMsg.Show(string.Format(StrInfo.GetFormatVal("{0}该怎么办？"), fight.myFighter.curPet.GetName()), 2.0f);
        }
        else if (fight.MyFighterWaitSelPet())
        {
            DlgFight_SelPet.ChoosePet(OnChangeAlivePetCallback, null);
        }
        else
        {
            UIFight.cs.EnableOperate(false);
        }
    }

    /// <summary>
    /// Entry sequence: controls are disabled, then position 1's pet is shown and cries, then
    /// position 0's, each step 0.5 s apart (about 2 s in all). Afterwards input opens if the player
    /// must act; otherwise completion is reported so the fight can advance.
    /// </summary>
    IEnumerator FightContinue()
    {
        Debug.LogWarning("FightContinue");
        yield return null;
        UIFight.cs.EnableOperate(false);
        yield return null;
        GetFightCtrlAt(1).ShowCurPetIn();
        yield return new WaitForSeconds(0.5f);
        if (fight.fighters[1] != null && fight.fighters[1].curPet != null)
        {
            PetDetail.PetCry(fight.fighters[1].curPet);
        }
        yield return new WaitForSeconds(0.5f);
        GetFightCtrlAt(0).ShowCurPetIn();
        yield return new WaitForSeconds(0.5f);
        if (fight.fighters[0] != null && fight.fighters[0].curPet != null)
        {
            PetDetail.PetCry(fight.fighters[0].curPet);
        }
        yield return new WaitForSeconds(0.5f);

        if (fight.MyFighterWaitAction())
        {
            UIFight.cs.EnableOperate(true);
        }
        else
        {
            AllNodesPlayed();
        }

        UIFight.cs.RefreshWeather();

    }

    
    /// <summary>
    /// A replay record is ticked every frame even when no nodes are queued, so it can feed new
    /// batches into the fight.
    /// </summary>
    void Update()
    {
		if (record != null)
		{
			record.Update(this.gameObject);
		}
        if (fight == null)
        {
            return;
        }
        if ( fight.nodesToPlay == null || fight.nodesToPlay.Count == 0)
        {
            return;
        }
        float fNow = Time.time;
        // Elapsed time since the batch started, in milliseconds. With nodeTimeBegin 10.0 and
        // Time.time 10.35 msDiff is 350, so nodes at ms 0 and 200 play this frame and one at 500
        // waits. The loop assumes the queue is sorted by ms.
        float fDiff = fNow - fight.nodeTimeBegin;
        int msDiff = Convert.ToInt32(fDiff*1000);
        while (fight.nodesToPlay.Count>0)
        {
            FightVisualEffectNode oneEffect = fight.nodesToPlay[0];

            if ( oneEffect.ms <= msDiff )
            {
                fight.nodesToPlay.RemoveAt(0);
                PlayNode(oneEffect);
                // Completion is timed from the last node: a final node with duration 1200 invokes
                // AllNodesPlayed after 1.2 s. Durations of 99000 or more schedule nothing, and the
                // dialog handlers in this class call AllNodesPlayed themselves when they finish.
                if (fight.nodesToPlay.Count == 0)
                {
                    if (oneEffect.duration < 99000)
                    {
                        this.Invoke("AllNodesPlayed", oneEffect.duration / 1000.0f);
                    }
                }
            }
            else
            {
                break;
            }
        }
        
    }

    /// <summary>
    /// Refreshes both sides' ball and status displays, then hands control back: to the replay
    /// record when one is active, otherwise to the live fight.
    /// </summary>
    public void AllNodesPlayed()
    {
        GetFighterStateAt(0).RefreshBalls();
        GetFighterStateAt(1).RefreshBalls();
        GetFighterStateAt(0).RefreshYc();
        GetFighterStateAt(1).RefreshYc();
        if (FightMonitor.record != null)
        {
            FightMonitor.record.OnAllNodesPlayed(this.gameObject);
        }
        else
        {
            this.fight.AllNodesPlayed();
        }
    }
    /// <summary>
    /// Node passed as param is the ChoosePet or ChangeDeadPet node; with its Force parameter above
    /// zero a cancel re-opens the dialog, and otherwise a cancel is sent to the server as the pet
    /// value "xx".
    /// </summary>
    void OnPetChoosed(PetData pet, object param)
    {
		FightVisualEffectNode node = param as FightVisualEffectNode;
		if (node.GetIntParam("Force") > 0 && pet == null)
		{
			DlgFightMsg.Show(StrInfo.GetVal("必须选择替换的精灵！"), 1.5f);
			DlgFight_SelPet.ChoosePet(OnPetChoosed, node);
			return;
		}

        JsonData jd = new JsonData();
        jd["fight"] = fight.fightId;
        jd["pet"]   = ((pet==null) ? "xx" : pet.guid);
        WorldProxy.instance.SendDataToServer("FighterChoosePet", jd);
    }
    /// <summary>
    /// Used when the player's active pet must be replaced outside a node, so a cancel always
    /// re-prompts and only a real pet GUID is sent.
    /// </summary>
    void OnChangeAlivePetCallback(PetData pet, object param)
    {
        if ( pet == null )
        {
            DlgFightMsg.Show(StrInfo.GetVal("必须选择替换的精灵！"), 1.5f);
            DlgFight_SelPet.ChoosePet(OnChangeAlivePetCallback, null);
            return;
        }

        JsonData jd = new JsonData();
        jd["fight"] = fight.fightId;
        jd["pet"]   = (pet == null) ? "xx" : pet.guid;
        WorldProxy.instance.SendDataToServer("FighterChoosePet", jd);
    }

    /// <summary>
    /// Builds a detached PetData from the node's JSON and asks whether to forget a skill for the
    /// new one; the node rides along as param so OnForgetOrNot can reach it.
    /// </summary>
    void OnNodePetLearnSkill(FightVisualEffectNode node)
    {
        PetData pet = new PetData();
        pet.FromJsonData(node.jsonParam["pet"]);
        int skToLearn = node.GetIntParam("sk");
        
        DlgFight_ForgetOrNot.Show(pet, skToLearn, OnForgetOrNot, node);
    }
    void OnNodePetEvo(FightVisualEffectNode node)
    {
        PetData pet = new PetData();
        pet.FromJsonData(node.jsonParam["pet"]);
        int evoInfo = node.GetIntParam("evo");
    }
    /// <summary>
    /// sel 0 declines learning and ends the node batch at once; any other value moves on to
    /// choosing which skill to forget, with the node passed along again.
    /// </summary>
    void OnForgetOrNot(int sel,object param)
    {
		if (sel == 0)
		{
			//放弃学习
			AllNodesPlayed();
		}
		else
		{
			FightVisualEffectNode node = param as FightVisualEffectNode;
			PetData pet = new PetData();
			pet.FromJsonData(node.jsonParam["pet"]);
			DlgSelSkillToForget.Show(pet, node.GetIntParam("sk"), OnSelSkillToForget, node);
		}
    }
    /// <summary>
    /// Sends the pet GUID, learned skill, level and forgotten skill to the server; static because
    /// it reads no instance state.
    /// </summary>
    static void PetLearnSkillLvup(PetData pet, int lv, int skToLearn, int skToForget)
    {
        JsonData jd = new JsonData();
        jd["pet"] = pet.guid;
        jd["sk"] = skToLearn;
        jd["lv"] = lv;
        jd["del"] = skToForget;
        WorldProxy.instance.SendDataToServer("PetLearnSkillInFight", jd);
    }
    void OnSelSkillToForget(PetData pet, int skToForget, int skToLearn, object param)
    {
        StartCoroutine(PetReplaceSkill(pet, skToForget, skToLearn, param as FightVisualEffectNode));
    }
    /// <summary>
    /// A skToForget of 0 means the player chose not to learn: one message, 1.5 s wait. Otherwise
    /// the forget and learn messages show 1.5 s apart, and the server request goes out as the
    /// second one appears. Both paths end the batch with AllNodesPlayed.
    /// </summary>
    IEnumerator PetReplaceSkill(PetData pet, int skToForget, int skToLearn, FightVisualEffectNode node)
    {
        if (skToForget == 0)
        {
            ShowActionDesc(
                string.Format(StrInfo.GetVal("{0}放弃了学习\n{1}"),
                              pet.GetName(),
                              SkillInfo.GetInfo(skToLearn).GetName()
                ),
                1.5f
            );
            yield return new WaitForSeconds(1.5f);
        }
        else
        {
            ShowActionDesc(
                string.Format(StrInfo.GetVal("{0}忘记了\n{1}"),
                              pet.GetName(),
                              SkillInfo.GetInfo(skToForget).GetName()
                ),
                1.5f
            );
            yield return new WaitForSeconds(1.5f);
            ShowActionDesc(
                string.Format(StrInfo.GetVal("{0}学会了\n{1}"),
                              pet.GetName(),
                              SkillInfo.GetInfo(skToLearn).GetName()
                ),
                1.5f
            );
            PetLearnSkillLvup(pet, node.GetIntParam("lv"), skToLearn, skToForget);
            yield return new WaitForSeconds(1.5f);
        }
        AllNodesPlayed();
    }
    void OnRenameReturn(object param)
    {
        AllNodesPlayed();
    }
    /// <summary>
    /// response 0 opens the rename dialog with the node's JSON; any other answer sends resp 0 back
    /// using the protocol name carried in that same JSON and ends the batch.
    /// </summary>
    void OnConfirmRenamePetReturn(object param, int response)
    {
        if (response == 0)
        {
            DlgRename.ShowRename(param as JsonData, OnRenameReturn);
        }
        else
        {
            JsonData jd = param as JsonData;
            jd["resp"] = 0;
            WorldProxy.instance.SendDataToServer((string)jd["proto"], jd);
            AllNodesPlayed();
        }
    }
    /// <summary>
    /// Dispatches one visual-effect node on its nodeType string; unknown types do nothing. Node
    /// positions (node.where) are fight positions, mapped to screen slots by GetFightCtrlAt and
    /// GetFighterStateAt. Branches that open a player dialog leave completion to that dialog's
    /// callback.
    /// </summary>
    void PlayNode(FightVisualEffectNode node)
    {
        if (fight == null)
        {
            return;
        }

        Debug.Log("PlayNode " + node.nodeType);

        if (node.nodeType == "NamePet")
        {
            // A positive confirm parameter first asks whether to rename; otherwise the rename
            // dialog opens directly, with no callback.
            if (node.GetIntParam("confirm") > 0)
            {
                DlgConfirm.Show(StrInfo.GetVal("confirm_rename_pet"), OnConfirmRenamePetReturn, node.jsonParam);
            }
            else
            {
                DlgRename.ShowRename(node.jsonParam, null);
            }
        }
		else if (node.nodeType == "Mega")
		{
			fight.GetFighterAt(node.where).megaEvo = 1;
		}
		else if (node.nodeType == "ChangeField")
		{
			// The new field and platform ids are written to the model before RefreshField, because
			// the reload reads them back through fight.field.
			fight.field.field = node.GetIntParam("f");
            fight.field.platform = node.GetIntParam("p");
            StartCoroutine(RefreshField());
		}
		else if (node.nodeType == "SetItem")
		{
			fight.GetFighterAt(node.where).curPet.item = node.GetIntParam("item");
		}
        else if (node.nodeType == "RefreshTemp")
        {
            fight.RefreshTempData(node.jsonParam);
            GetFightCtrlAt(0).RefreshPetUnder();
            GetFightCtrlAt(1).RefreshPetUnder();
        }
        else if (node.nodeType == "RefreshPets")
        {
            fight.RefreshPetsAndBuff(node.jsonParam);
            RefreshBallsAndYc();
        }
        else if (node.nodeType == "Snd4Cnd")
        {
            ResMgr.PlaySndForCond(node.GetStrParam("cnd"));
        }
		else if (node.nodeType == "PvpRes")
		{
			int winSide = node.GetIntParam("winner");
			// The monitored side shown as winner gets the victory track and a message naming the
			// loser's owner; a winner value matching neither side shows nothing.
			if (winSide == fight.monitorFightSide)
			{
                ResMgr.cs.PlayMusic("bgm304");
				DlgFightMsg.Show(string.Format(StrInfo.GetFormatVal("成功打败了\n{0}"), fight.GetFighterAt(1 - winSide).GetOwner().id.name), node.duration / 1000.0f);
			}
			else if (winSide == 1 - fight.monitorFightSide)
				DlgFightMsg.Show(string.Format(StrInfo.GetFormatVal("被{0}\n打败了!"), fight.GetFighterAt(winSide).GetOwner().id.name), node.duration / 1000.0f);
		}
        else if (node.nodeType == "BackToPC")
        {
            // Only the player's own position (GetDownFighter(0).myPos) sees the loss dialog.
            if (node.where == fight.GetDownFighter(0).myPos)
            {
                DlgFightLose.Show(node.GetStrParam("msg"));
            }
        }
        else if (node.nodeType == "PetLearnSkill")
        {
            OnNodePetLearnSkill(node);
        }
        else if (node.nodeType == "ChoosePet")
        {
            // When the choice belongs to the other side, a waiting message shows and the batch
            // ends at once, since no local dialog callback will end it.
            if (node.where == fight.GetDownFighter(0).myPos)
            {
                DlgFight_SelPet.ChoosePet(OnPetChoosed, node);
            }
            else
            {
                DlgFightMsg.Show(StrInfo.GetVal("等待对方选择精灵"), 2.0f);
                AllNodesPlayed();
            }
        }
        else if (node.nodeType == "ChangeDeadPet")
        {
            // Opens the selection only when GetDownFighter(0)'s current pet is no longer alive;
            // otherwise the node has no effect.
            if (fight.GetDownFighter(0).curPet.Alive() == false)
            {
                DlgFight_SelPet.ChoosePet(OnPetChoosed, node);
            }
        }
        else if (node.nodeType == "Music")
        {
            ResMgr.cs.PlayMusic(node.GetStrParam("music"));
        }
        else if (node.nodeType == "PetCry")
        {
            PetData pet = fight.GetFighterAt(node.where).curPet;
            PetDetail.PetCry(pet);
        }
		else if (node.nodeType == "NpcEnter")
		{
			DlgNpcSE.Show(node.GetIntParam("npc"));
		}
		else if (node.nodeType == "NpcTalk")
		{
			DlgNpcTalkInFight.Show(node);
		}
		else if (node.nodeType == "FighterStat")
		{
			FighterStatChangeEff(node.where, node.GetIntParam("up"));
		}
		else if (node.nodeType == "FighterShake")
		{
			ShakeFighter(node.where);
		}
        else if (node.nodeType == "SkEff")
        {
            FramsEffect.Play(node.GetIntParam("sk"), node.where, node.GetIntParam("msDiff"));
        }
        else if (node.nodeType == "Snd")
        {
            string snd = node.GetStrParam("snd");
            if (string.IsNullOrEmpty(snd) == false)
            {
                ResMgr.PlaySnd(snd);
            }
        }
        else if (node.nodeType == "SE")
        {
            StartCoroutine(PlaySE(node));
        }
        else if (node.nodeType == "DeltaHp")
        {
            DeltaHp(node);
        }
        else if (node.nodeType == "ShowActionDesc")
        {
            ShowActionDesc(node.GetStrParam("msg"), node.duration/1000.0f);
        }
        else if (node.nodeType == "FlashFighter")
        {
            FlashFighter(node.where);
        }
        else if (node.nodeType == "FighterLeave")
        {
            FighterLeave(node.where);
            GetFighterStateAt(node.where).RefreshBalls();
        }
        else if (node.nodeType == "FighterEnter")
        {
            FighterEnter(node.where, node.GetStrParam("pet"));
        }
        else if (node.nodeType == "FighterMoveToTarget")
        {
            GetFightCtrlAt(node.where).MoveToTarget();
        }
        else if (node.nodeType == "SpecAttrEffect")
        {
            SpecAttrEffect(node.where, node.GetIntParam("tx"));
        }
        else if (node.nodeType == "CatchPet")
        {
			StartCoroutine(FighterCatch(node.where, node.jsonParam));
        }
		else if (node.nodeType == "Escape")
		{
			if (node.GetIntParam("res") == 1)
			{
				ResMgr.PlaySndForCond("战斗逃跑");
			}
			// Escape attempts are always logged to the fight report, with a sound only when res is
			// 1.
			fight.fightreports.Add("    " + node.GetStrParam("msg"));
		}
		else if (node.nodeType == "DeltaExp")
		{
			// Experience arrives scaled by 100, e.g. 250 becomes 2.5f for the state bar.
			GetFighterStateAt(node.where).DeltaExp(node.GetIntParam("exp")/100.0f);
		}
		else if (node.nodeType == "PetLevelUp")
		{
            Debug.LogWarning("等级提升！");
            ResMgr.PlaySndForCond("战斗等级提升了");
            // Finds the pet by GUID in GetDownFighter(0)'s team, not in the fighter at node.where.
            PetData pet = fight.GetDownFighter(0).team.Find(node.GetStrParam("pet"));
            DlgFighterLevelUp.Show(pet, node.GetIntParam("lv"), null);
		}
		else if (node.nodeType == "StatLevel")
		{
			int stat = node.GetIntParam("stat");
			int level = node.GetIntParam("lv");
			int delta = node.GetIntParam("delta");

			// Stores the absolute stage for that stat; the effect direction comes from the
			// separate delta's sign.
			fight.GetFighterAt(node.where).stat_level[stat] = level;

			FighterStatChangeEff(node.where, delta);
		}
		else if (node.nodeType == "AddBuff")
		{
			BuffData buff = new BuffData();
			buff.FromJsonData(node.jsonParam["bf"]);
			// The buff's own pos field, not node.where, decides which side's HUD and controller
			// refresh; weather is refreshed too.
			fight.buffTable.Add(buff);

			GetFighterStateAt(buff.pos).RefreshYc();
			GetFighterStateAt(buff.pos).RefreshBalls();
            UIFight.cs.RefreshWeather();

            GetFightCtrlAt(buff.pos).OnBuffAdd(buff);
		}
		else if (node.nodeType == "RefreshBuff")
		{
			BuffData buff = new BuffData();
			buff.FromJsonData(node.jsonParam["bf"]);
			// Only the first entry matching both buff id and position is updated; with no match
			// the refresh is dropped.
			foreach (BuffData one in fight.buffTable)
			{
				if (one.buffId == buff.buffId && one.pos == buff.pos)
				{
					one.FromJsonData(node.jsonParam["bf"]);
					break;
				}
			}
		}
		else if (node.nodeType == "DelBuff")
		{
			BuffData buff = new BuffData();
			buff.FromJsonData(node.jsonParam["bf"]);
			// Removing inside the foreach is followed immediately by break, so the enumerator is
			// never advanced after the list changes. The controller is told of the deletion even
			// when no entry matched.
			foreach (BuffData one in fight.buffTable)
			{
				if (one.buffId == buff.buffId && one.pos == buff.pos)
				{
					fight.buffTable.Remove(one);
					break;
				}
			}
			GetFightCtrlAt(buff.pos).OnBuffDel(buff);
            UIFight.cs.RefreshWeather();
        }
        else if (node.nodeType == "PetOut")
        {
            GetFightCtrlAt(node.where).PetOut(node.GetIntParam("dir"));
        }
        else if (node.nodeType == "PetIn")
        {
            GetFightCtrlAt(node.where).PetIn(node.GetIntParam("dir"));
        }
        else if (node.nodeType == "PetData")
        {
            PetData pet = new PetData();
            pet.FromJsonData(node.jsonParam["pet"]);
            PetData petInFight = fight.GetFighterAt(node.where).team.Find(pet.guid);
            // Compares info keys before copying so the fighter's look is rebuilt only when the
            // pet's info changed, e.g. after evolving; the state panel is refreshed either way.
            bool bNewPetCome = (petInFight.info.GetKey() != pet.info.GetKey());
            petInFight.CloneFrom(pet);

            GetFighterStateAt(node.where).RefreshAll();
            Debug.Log("RefreshAll " + node.where + "," + pet.guid);
            if (bNewPetCome)
            {
                GetFightCtrlAt(node.where).RefreshLook();
            }
        }
        else if (node.nodeType == "DestroyGO")
        {
            GameObject go = GameObject.Find(node.GetStrParam("GO"));
            if ( go != null ) 
            {
                GameObject.Destroy(go);
            }
        }
    }
    /// <summary>
    /// Catch sequence: throw effect, zoom the background and target, shrink the target into the
    /// ball, then play shakeTimes shakes 0.8 s apart. A non-empty pet string in the JSON means
    /// success; otherwise the pet bursts out and the view zooms back.
    /// </summary>
    IEnumerator FighterCatch(int pos, JsonData json)
    {
        string pet = (string)json["pet"];
        int shakeTimes = (int)json["shake"];
        int ball = (int)json["ball"];
        string resPath = "catchse/";

        var throwBall = Instantiate(Resources.Load(resPath + "throwball_" + ball.ToString())) as GameObject;
        throwBall.transform.parent = fightSeParent.transform;
        ResMgr.PlaySndForCond("战斗丢球到地");

        yield return new WaitForSeconds(0.65f);

        TweenScale.Begin(texBg.gameObject, 0.2f, new Vector3(1.55f, 1.35f, 1f));
        TweenPosition.Begin(texBg.gameObject, 0.2f, new Vector3(-260, 310, 0));

        TweenPosition.Begin(fighterRoot[1], 0.2f, new Vector3(220, -16, 0));

        yield return new WaitForSeconds(0.45f);

        GetFightCtrlAt(1).ScaleToBall();

        yield return new WaitForSeconds(2.5f);

        GameObject.Destroy(throwBall);

        for (int i = 0; i < shakeTimes; i++)
        {
            // Shake prefabs are numbered from 1 per ball: ball 2 with 3 shakes loads shakeball_2_1
            // to shakeball_2_3.
            string shakeRes = string.Format("shakeball_{0}_{1}", ball, i + 1);
            Debug.Log("shakeRes=" + shakeRes);
            var shake = Instantiate(Resources.Load(resPath + shakeRes)) as GameObject;
            shake.transform.parent = fightSeParent.transform;
            ResMgr.PlaySndForCond("战斗进球摇动");
            yield return new WaitForSeconds(0.8f);
            // Every shake effect but the last is removed 0.2 s after its wait, the last after 0.3
            // s.
            if (i < shakeTimes - 1)
            {
                GameObject.Destroy(shake, 0.2f);
            }
            else
            {
                GameObject.Destroy(shake, 0.3f);
            }
        }

        if (!string.IsNullOrEmpty(pet))
        {
            ResMgr.PlaySndForCond("战斗捕获成功");
            fight.fightreports.Add("    捕获成功！");
            var catchOK = Instantiate(Resources.Load(resPath + "catchok_" + ball.ToString())) as GameObject;
            catchOK.transform.parent = fightSeParent.transform;
            GameObject.Destroy(catchOK, 4.0f);

            ResMgr.cs.PlayMusic("bgm405");
            yield return new WaitForSeconds(4.0f);
        }
        else
        {
            //show escape effect
            var escape = Instantiate(Resources.Load(resPath + "PetOutBall")) as GameObject;
            escape.transform.parent = fightSeParent.transform;

            yield return new WaitForSeconds(0.7f);

            GetFightCtrlAt(1).ScaleToPos();

            TweenScale.Begin(texBg.gameObject, 0.2f, new Vector3(1, 1, 1));
            TweenPosition.Begin(texBg.gameObject, 0.2f, new Vector3(0, 352, 0));
            TweenPosition.Begin(fighterRoot[1], 0.2f, new Vector3(220, -16, 0));

            fight.fightreports.Add("    捕获失败！");
            yield return new WaitForSeconds(0.4f);
            GameObject.Destroy(escape);
        }

        
    }

    void SpecAttrEffect(int pos, int specAttr)
    {
        GetFighterStateAt(pos).ShowSpecAttrEffect(specAttr);
        // Logs the pet and attribute names with the line break stripped, because the formatted
        // text is laid out for a two-line display.
        fight.fightreports.Add( "    " + string.Format(StrInfo.GetFormatVal("{0}的\n{1}"),
                                                       this.fight.GetFighterAt(pos).curPet.GetName(),
                                                       SpecAttrInfo.GetInfo(specAttr).GetName()).Replace("\n",string.Empty) );
    }

    void FighterLeave(int pos)
    {
        GameObject fighterObj = GetFighterGo(pos);
        FighterCtrl c = fighterObj.GetComponent<FighterCtrl>();
        c.PetLeave();
        GetFighterStateAt(pos).SetFighterNoPet();
    }

    /// <summary>
    /// The model switches its current pet first so the controller and state panel redraw from the
    /// new data.
    /// </summary>
    void FighterEnter(int pos, string newPetGuid)
    {
        fight.GetFighterAt(pos).ChangePet(newPetGuid);
        GetFightCtrlAt(pos).PetChanged();
        GetFighterStateAt(pos).RefreshYc();
    }

    /// <summary>
    /// Shows a timed message and logs the same text to the fight report without line breaks.
    /// </summary>
    void ShowActionDesc(string desc, float seconds)
    {
        DlgFightMsg.Show(desc, seconds);
        fight.fightreports.Add("    " + desc.Replace("\n",string.Empty));
    }

    void DeltaHp(FightVisualEffectNode node)
    {
        // Sets the absolute HP from the node instead of applying a difference, then lets the state
        // panel animate to it.
        fight.fighters[node.where].curPet.hp = node.GetIntParam("CurHp");
        GetFighterStateAt(node.where).DeltaHp();
    }
    void ShakeFighter(int pos)
    {
        GetFightCtrlAt(pos).Shake();
    }
    void FlashFighter(int pos)
    {
        GetFightCtrlAt(pos).Flash();
    }
    /// <summary>
    /// A positive up plays StatUp; zero or negative plays StatDown. The monitored side's effect
    /// sits lower-left and larger, the opponent's upper-right and smaller, and both are removed
    /// after 1.5 s.
    /// </summary>
    void FighterStatChangeEff(int pos,int up)
    {
        string resName = (up>0) ? "StatUp" : "StatDown";
        var statEff = Instantiate(Resources.Load(resName)) as GameObject;
        if ( pos == fight.monitorFightSide )
        {
            statEff.transform.localPosition = new Vector3(-0.304f, 0.422f, 0);
            statEff.transform.localScale = new Vector3(0.21f, 0.21f, 0.18f);
        }
        else
        {
            statEff.transform.localPosition = new Vector3(0.346f, 0.67f, 0);
            statEff.transform.localScale = new Vector3(0.15f, 0.15f, 0.13f);
        }
        GameObject.Destroy(statEff, 1.5f);
        ResMgr.PlaySndForCond(up>0 ? "战斗提升buff" : "战斗debuff");
    }
    public FighterCtrl GetFightCtrlAt(int pos)
    {
        GameObject go = GetFighterGo(pos);
        return go.GetComponent<FighterCtrl>();
    }
    /// <summary>
    /// Maps a fight position to a screen slot: with monitorFightSide 1, position 1 gives
    /// fighterRoot[0] and position 0 gives fighterRoot[1]. Any position other than the monitored
    /// side maps to slot 1.
    /// </summary>
    public GameObject GetFighterGo(int pos)
    {
        return fighterRoot[(pos == fight.monitorFightSide) ? 0 : 1];
    }
    public GameObject GetSeParent(int pos)
    {
        return seParents[(pos == fight.monitorFightSide) ? 0 : 1];
    }
    public FighterStateInfo GetFighterStateAt(int pos)
    {
        GameObject go = GetFighterStateGo(pos);
        return go.GetComponent<FighterStateInfo>();
    }
    public GameObject GetFighterStateGo(int pos)
    {
        return fighterState[(pos == fight.monitorFightSide) ? 0 : 1];
    }
    
    /// <summary>
    /// Stores the fighter's remaining fight and round seconds from the event (sf, sr) and redraws
    /// that side's timer.
    /// </summary>
    public void OnFighterTime(PokeMon.WorldEvent oneEvent)
    {
        int pos = oneEvent.GetJsonInt("pos");
        PokeMon.FighterProxy fighter = fight.GetFighterAt(pos);
        fighter.secFight = oneEvent.GetJsonInt("sf");
        fighter.secRound = oneEvent.GetJsonInt("sr");

        GetFighterStateAt(pos).RefreshTime();
	}

    private void RefreshBallsAndYc()
    {
        GetFighterStateAt(0).RefreshBalls();
        GetFighterStateAt(1).RefreshBalls();
        GetFighterStateAt(0).RefreshYc();
        GetFighterStateAt(1).RefreshYc();
    }

    /// <summary>
    /// PvP rounds also reset both timers; every round refreshes balls and status and logs a round
    /// header in the report.
    /// </summary>
    void OnFightRoundBegin(PokeMon.WorldEvent oneEvent)
    {
        if (fight.fightType == 2)
        {
            GetFighterStateAt(0).RefreshTime();
            GetFighterStateAt(1).RefreshTime();
        }
        RefreshBallsAndYc();
        fight.fightreports.Add(string.Format("第{0}回合", fight.round));
    }

    void OnFightNodes(PokeMon.WorldEvent oneEvent)
    {

    }

    /// <summary>
    /// The pet in the event always belongs to the monitored side; it is copied onto the matching
    /// team member by GUID.
    /// </summary>
    void OnRefreshPetInFight(PokeMon.WorldEvent oneEvent)
    {
        int where = fight.monitorFightSide;
        PokeMon.PetData pet = new PetData();
        pet.FromJsonData(oneEvent.json);
        fight.GetFighterAt(where).team.Find(pet.guid).CloneFrom(pet);

        GetFighterStateAt(where).RefreshAll();
    }

    /// <summary>
    /// Chooses the left-to-right variant when the acting position is the monitored side, else the
    /// right-to-left one. The prefab is looked up in Resources first and the bundle is used only as
    /// a fallback; with neither the node plays nothing. A loop parameter of 0 removes the effect
    /// after 2 s.
    /// </summary>
    IEnumerator PlaySE(FightVisualEffectNode node)
    {
        string snd = node.GetStrParam("snd");
        bool repos = (node.GetIntParam("repos") > 0);
        string seRes = ((fight.monitorFightSide == (node.where))) ? node.GetStrParam("seL2R") : node.GetStrParam("seR2L");

        string abName = "se/" + seRes;
        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
        {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
        }
        AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);

        GameObject sePrefab = Resources.Load("SE/" + seRes) as GameObject;
        if (sePrefab == null && ab != null)
        {
            sePrefab = ab.LoadAsset<GameObject>(seRes);
        }
        if (sePrefab != null)
        {
            var se = (GameObject)Instantiate(sePrefab);
            se.name = seRes;
            se.transform.parent = fightSeParent.transform;
            // With repos set, the effect is moved to the acting side's spot.
            if (repos)
            {
                if (fight.monitorFightSide == (node.where))
                {
                    se.transform.localPosition = new Vector3(-0.314f, 0.413f, 0);
                }
                else
                {
                    se.transform.localPosition = new Vector3(0.314f, 0.600f, 0);
                }
            }
            if (!string.IsNullOrEmpty(snd))
            {
                ResMgr.PlaySnd(snd);
            }
            if (node.GetIntParam("loop") == 0)
            {
                Destroy(se, 2);
            }
        }
    }

    /// <summary>
    /// Static entry point: a record argument replays its fight, while a null argument clears record
    /// and uses the world's current fight. The static record must be set before a new instance's
    /// Awake reads it.
    /// </summary>
    public static void Show(FightRecordProxy fr = null)
    {
        Debug.Log("FightMonitor show");
        PokeMon.FightProxy fight = WorldProxy.instance.curFight;
        if (fr == null)
        {
            record = null;
        }
        else
        {
            record = fr;
            fight = fr.fight;
        }

        // Wild fights (type 0) pick one of two tracks from the remainder of a random roll; NPC
        // fights use the NPC's configured track, falling back to the same random pick; PvP (type
        // 2) uses a fixed track.
        if (fight.fightType == 0)
        {
            FightMonitor.musicIdx = PokeMon.MyRandom.Rand(100) % 2;
            string[] fightMusices = new string[] { "BGM401", "BGM403" };
            fight.music = fightMusices[FightMonitor.musicIdx];
        }
        else if (fight.fightType == 1)
        {
            int npcId = fight.npcId;
            PokeMon.NpcFightInfo npcInfo = PokeMon.NpcFightInfo.GetInfo(npcId);
            if (npcInfo != null)
            {
                fight.music = npcInfo.music_fight;
            }
            else
            {
                fight.music = ((PokeMon.MyRandom.Rand(100) % 2) == 0) ? "BGM401" : "BGM403";
            }
        }
        else if (fight.fightType == 2)
        {
            fight.music = "BGM303";
        }

        // PvP opens a versus dialog, other fights a black transition effect.
        if (fight.fightType == 2)
            DlgPvp_VS.Show(fight);
        else
            SE_BlackToFight.DoEffect();

        if (DlgChat.cs != null)
        {
            DlgChat.cs.TweenShow(false);
        }

        ResMgr.cs.PlayMusicLoop();
        // Background preparation runs on the resource manager, which is not destroyed with the
        // fight screen.
        ResMgr.cs.StartCoroutine(ResMgr.cs.PrepareFightBg(fight));
        DlgDarking.BeginLight();
    }

    /// <summary>
    /// Unloading unused assets after hiding the panel lets fight textures and effects that are no
    /// longer referenced be freed.
    /// </summary>
    public static void Hide()
    {
        DlgUtil.HideDlg("PanelFight");
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Replay being shown, or null for a live fight; shared by Show, Awake and the teardown
    /// coroutines, which reset it.
    /// </summary>
    public static FightRecordProxy record = null;
}
