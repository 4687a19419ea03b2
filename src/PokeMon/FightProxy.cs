/*
 * Client-side model of one battle. FightProxy is filled from a server JSON snapshot and keeps the
 * owners, fighters, shared buff table and visual node queue, and it answers lookups by position
 * and side. FightAdapter routes later server protocols into it. Loading must create persons before
 * fighters, because each fighter resolves its owner and reads the fight type through the fight it
 * is linked to. PlayNodes takes node batches one at a time, and once the node manager reports
 * nothing left, the server is told the nodes were played.
 */
using SLua;
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace PokeMon
{
    [CustomLuaClass]
    public class FightProxy
    {
        public string fightId;
        public int fightType;
        public string music;
        public List<FighterOwner> personList = new List<FighterOwner>();
        public List<FighterProxy> fighters = new List<FighterProxy>();     //所有战斗者 包括野生怪物
        //自己在玩家阵营中的位置
        public FighterProxy myFighter;
        public BattleFieldData field = new BattleFieldData();
        public int round;
        public string state;
        public int stateMs;
        public List<string> fightreports = new List<string>();      //战报数据
        public int winnerSide = -1;
        
        public List<BuffData> buffTable = new List<BuffData>();    //战斗中Buff Buff可能对指定的宠物生效

        public PropMgr propMgr = new PropMgr();       

        public FightProxy()
        {

        }

        public int maxFighter
        {
            get { return this.propMgr.GetPropInt("vs"); }
        }

        public int npcId
        {
            get { return this.propMgr.GetPropInt("npc"); }
        }

        public string GetSideTimeStr(int side)
        {
            // Looks up the fighter by position, not by side, and formats its fight countdown as
            // two-digit minutes:seconds, so 125 seconds gives 02:05.
            int time_i = this.GetFighterAt(side).secFight;
            return (time_i / 60).ToString("D2") + ":" + (time_i % 60).ToString("D2");
        }

        public string GetSideRoundTimeStr(int side)
        {
            int time_i = this.GetFighterAt(side).secRound;
            return (time_i / 60).ToString("D2") + ":" + (time_i % 60).ToString("D2");
        }

        /// <summary>
        /// Linear search in which both the owner type and the serial must match. Returns null when
        /// no person matches.
        /// </summary>
        public FighterOwner GetPerson(FighterType pType, int pSerial)
        {
            foreach (FighterOwner fo in personList)
            {
                if (fo.fighterType == pType && fo.id.serial == pSerial)
                {
                    return fo;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first fighter whose myPos equals pos, or null. A position encodes side and
        /// slot as side + slot * 2, as in FighterProxy.SetPos.
        /// </summary>
        public FighterProxy GetFighterAt(int pos)
        {
            foreach (FighterProxy fter in fighters)
            {
                if (fter.myPos == pos)
                {
                    return fter;
                }
            }
            return null;
        }

        /// <summary>
        /// This check treats state 1 as waiting for an action, and the next one treats state 3 as
        /// waiting for a pet choice. Both return false when the local player has no fighter in this
        /// battle.
        /// </summary>
        public bool MyFighterWaitAction()
        {
            return myFighter != null && myFighter.myState == 1;
        }

        public bool MyFighterWaitSelPet()
        {
            return myFighter != null && myFighter.myState == 3;
        }

        public void OnUpdate(int deltaMs)
        {
            this.stateMs += deltaMs;
        }

        public void FromJsonData(JsonData jsonData)
        {
            this.fightId = (string)jsonData["fid"];
            this.fightType = (int)jsonData["type"];

            this.field.FromJsonData(jsonData["field"]);
            this.propMgr.FromJsonData(jsonData["propMgr"]);

            this.round = (int)jsonData["round"];
            this.state = (string)jsonData["state"];
            UnityEngine.Debug.Log("state=" + state);

            // Persons must be loaded before fighters, because FighterProxy.FromJsonData looks up
            // its owner through GetPerson. Entries are appended to the existing lists, so the
            // lists are not reset between loads.
            for (int i = 0; i < jsonData["persons"].Count; i++)
            {
                FighterOwner person = new FighterOwner();
                person.FromJsonData(jsonData["persons"][i]);
                personList.Add(person);
            }

            for (int i = 0; i < jsonData["fighters"].Count; i++)
            {
                FighterProxy fighter = new FighterProxy();
                // SetFight must come before FromJsonData, because the fighter reads the person
                // list and the fight type through myFight.
                fighter.SetFight(this);
                fighter.FromJsonData(jsonData["fighters"][i]);
                this.fighters.Add(fighter);
                // The local player's fighter is the one whose owner id equals the main role's id.
                // If no fighter matches, myFighter keeps its previous value.
                if (fighter.GetOwner().id == WorldProxy.instance.mainRole.id)
                {
                    this.myFighter = fighter;
                }
            }
            RefreshBuffList(jsonData);
        }

        /// <summary>
        /// Rebuilds the shared buff table from the "buff" array. Insert(0) reverses the order, so
        /// JSON [A, B, C] becomes [C, B, A], and any first-match lookup sees the last-listed buff
        /// first.
        /// </summary>
        public void RefreshBuffList(JsonData jsonData)
        {
            buffTable.Clear();
            JsonData bfList = jsonData["buff"];
            for (int i = 0; i < bfList.Count; i++)
            {
                BuffData bf = new BuffData();
                bf.FromJsonData(bfList[i]);
                buffTable.Insert(0, bf);
            }
        }

        public void RefreshTempData(JsonData json)
        {
            foreach (FighterProxy fighter in this.fighters)
            {
                // Each fighter's temp data is keyed by its position as a string, so the fighter at
                // position 3 reads json["3"].
                fighter.RefreshTempData(json[fighter.myPos.ToString()]);
            }
        }

        public void FromString(string jsonStr)
        {
            JsonData jsonData;
            // Parse and load errors are caught and logged together with the raw text. Anything
            // loaded before the failure stays in place.
            try
            {
                jsonData = JsonMapper.ToObject(jsonStr);
                this.FromJsonData(jsonData);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.Log(jsonStr);
                WorldProxy.instance.log(ex.Message);
            }
        }
        
        #region 下方角色播放视觉流程

        public int myFighterState
        {
            get
            {
                // Uses the slot-0 fighter on the watched side, and CalcMonitorFightPos decides
                // which side that is.
                FighterProxy fighter = this.GetDownFighter(0);
                return fighter.myState;
            }
        }

        /// <summary>
        /// Matches only an exact buff id at an exact position, unlike FighterProxy.GetBuff, which
        /// also accepts side-wide and global buffs.
        /// </summary>
        public BuffData FindBuff(int bfId, int pos)
        {
            foreach (BuffData bd in this.buffTable)
            {
                if (bd.buffId == bfId
                    && bd.pos == pos)
                    return bd;
            }
            return null;
        }

        public int GetWeather()
        {
            // Buff ids 103 to 110 map to 1 to 8 by subtracting 102, so buff 105 returns 3. The
            // first such buff in table order wins, and 0 means none is present.
            for (int i = 0; i < buffTable.Count; i++)
            {
                BuffData buff = this.buffTable[i];
                if (buff.buffId >= 103 && buff.buffId <= 110)
                {
                    return buff.buffId - 102;
                }
            }
            return 0;
        }

        #endregion

        #region 生成战报相关

        /// <summary>
        /// Moves the next batch off the front of the node list into nodesToPlay and stamps its
        /// start with Time.time. When no batch is left, it hands over to AllNodesPlayed.
        /// </summary>
        public void PlayNodes()
        {
            if (this.nodeMgr.nodes.Count > 0)
            {
                this.nodeTimeBegin = Time.time;
                nodesToPlay = this.nodeMgr.nodes[0];
                this.nodeMgr.nodes.RemoveAt(0);
            }
            else
            {
                this.AllNodesPlayed();
            }
        }

        public void AllNodesPlayed()
        {
            // While the node manager still reports entries, playback restarts. Otherwise the
            // server is sent this fight's id to signal that the client finished the nodes.
            if (this.nodeMgr.Count > 0)
            {
                this.PlayNodes();
            }
            else
            {
                JsonData json = new JsonData();
                json["fight"] = this.fightId;
                WorldProxy.instance.SendDataToServer("FightNodesPlayed", json);
            }
        }


        public FVENodeMgr nodeMgr = new FVENodeMgr();

        /// <summary>
        /// Side shown at the bottom of the screen (0 or 1) and its opposite, both set by
        /// CalcMonitorFightPos.
        /// </summary>
        public int monitorFightSide;
        public int enemyFightSide;
        public float nodeTimeBegin;
        public List<FightVisualEffectNode> nodesToPlay;

        /// <summary>
        /// Pet snapshots from the last FightRefreshPets message, applied by RefreshPetsOnNodesEnd.
        /// </summary>
        public List<PetData> petsToRefresh;

        #endregion

        #region 表现层

        public void CalcMonitorFightPos(int mainRoleSerial)
        {
            // Defaults to side 0 against side 1 when the main role has no fighter here. A matching
            // fighter at position 3 gives side 1 and enemy side 0.
            monitorFightSide = 0;
            enemyFightSide = 1;
            Debug.Log("CalcMonitorFightPos" + mainRoleSerial);

            foreach (FighterProxy fighter in fighters)
            {                    
                if (fighter.GetOwner().fighterType == FighterType.Role && fighter.GetOwner().id.serial == mainRoleSerial)
                {
                    monitorFightSide = fighter.mySide;
                    enemyFightSide = 1 - monitorFightSide;
                    break;
                }
            }

            Debug.Log("CalcMonitorFightPos done " + monitorFightSide);
        }

        //下方几个战士
        public FighterProxy GetDownFighter(int idx)
        {
            // The slot index is myPos / 2, so on side 0 positions 0, 2 and 4 are slots 0, 1 and 2.
            // Returns null for an empty slot.
            foreach (FighterProxy fighter in fighters)
            {
                if (fighter.mySide == this.monitorFightSide && (fighter.myPos / 2) == idx)
                {
                    return fighter;
                }
            }
            return null;
        }

        //上方几个战士
        public FighterProxy GetUpFighter(int idx)
        {
            foreach (FighterProxy fighter in fighters)
            {
                // Tests position parity against the watched side directly, which gives the same
                // result as comparing mySide, since mySide is myPos % 2.
                if (fighter.myPos % 2 != this.monitorFightSide && (fighter.myPos / 2) == idx)
                {
                    return fighter;
                }
            }
            return null;
        }


        public void RefreshPetsAndBuff(JsonData json)
        {
            Debug.LogWarning("RefreshPetsAndBuff");
            // Each incoming pet is matched by guid against team slots 0 to 5 of every fighter.
            // CloneFrom updates the existing PetData in place, so every holder of that object sees
            // the new values, and unmatched pets are ignored. The same json must also carry a
            // "buff" array for the buff table refresh.
            JsonData jData = json["pets"];
            for (int i = 0; i < jData.Count; i++)
            {
                PetData newData = new PetData();
                newData.FromJsonData(jData[i]);
                foreach (FighterProxy fighter in fighters)
                {
                    for (int j = 0; j < 6; j++)
                    {
                        PetData curData = fighter.team.GetByIdx(j);
                        if (curData != null && curData.guid == newData.guid)
                        {
                            curData.CloneFrom(newData);
                        }
                    }
                }
            }
            RefreshBuffList(json);
        }

        /// <summary>
        /// Applies petsToRefresh the same way, so FightAdapter.OnFightRefreshPets must already have
        /// set that list.
        /// </summary>
        public void RefreshPetsOnNodesEnd()
        {
            //刷新战士上场宠物数据
            foreach (PetData newData in this.petsToRefresh)
            {
                foreach (FighterProxy fighter in fighters)
                {
                    // This loop checks slots 0-5, the same range as in RefreshPetsAndBuff.
                    for (int j = 0; j < 6; j++)
                    {
                        PetData curData = fighter.team.GetByIdx(j);
                        if (curData != null && curData.guid == newData.guid)
                        {
                            curData.CloneFrom(newData);
                        }
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Routes server fight protocols by their "proto" name to the FightProxy it wraps. Names not
    /// listed here are ignored.
    /// </summary>
    public class FightAdapter
    {
        public FightProxy curFight;

        public FightAdapter(FightProxy f)
        {
            this.curFight = f;
        }

        public void OnFightProtocol(JsonData json)
        {
            string proto = (string)json["proto"];

            if (proto == "FightRoundBegin")
            {
                OnFightRoundBegin(json);
            }
            else if (proto == "FightNodes")
            {
                OnFightNodes(json);
            }
            else if (proto == "FightRefreshPets")
            {
                OnFightRefreshPets(json);
            }
            else if (proto == "FighterStateChanged")
            {
                OnFighterState(json);
            }
        }

        void OnFightRoundBegin(JsonData proto)
        {
            curFight.round = (int)proto["num"];
        }

        void OnFightNodes(JsonData proto)
        {
            // The node list is cleared before loading, so a new FightNodes message replaces any
            // batches not yet played, and playback starts at once.
            curFight.nodeMgr.Clear();
            curFight.nodeMgr.FromJsonData(proto["nodes"]);
            this.curFight.PlayNodes();
        }

        void OnFightRefreshPets(JsonData proto)
        {
            // A new list is built for each message, and the buff table is rebuilt from the same
            // message before the pets are applied.
            curFight.petsToRefresh = new List<PetData>();
            for (int i = 0; i < proto["pets"].Count; i++)
            {
                PetData newData = new PetData();
                newData.FromJsonData(proto["pets"][i]);
                curFight.petsToRefresh.Add(newData);
            }
            //刷新buff列表
            curFight.RefreshBuffList(proto);

            curFight.RefreshPetsOnNodesEnd();
        }

        void OnFighterState(JsonData proto)
        {
            if (curFight.myFighter != null)
            {
                curFight.myFighter.myState = (int)proto["num"];
            }
        }

    }
}
