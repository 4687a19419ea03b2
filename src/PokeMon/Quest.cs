/*
 * Story and side quests. QuestInfo rows register themselves per NPC and per group as the table
 * loads. Quest keeps one role's progress in dt plus a property bag. QuestMgr moves quests through
 * accept, progress, completion and repeat. A dt below 1000000000 is a progress counter, while
 * completion stores the current timestamp, which lies above it. QuestMgr mirrors in-progress
 * quests in curQuests, so each path that adds, finishes or removes a quest updates both that map
 * and the stored table.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
// 任务静态表
public class QuestInfo:StaticInfo
{
    public string lua = string.Empty;
    public int next;    // 后续任务id
    public int group;   // 属于那一个组
    public int recycle; // 是否可循环做, 如果可循环做, 那么循环周期是多少, 默认(recycle = 0) 不可以循环
    public int npc;     // 所在npc
    public int hide;    // 是否从任务面板隐藏
    public string wname;       // 面板定位使用的名称

    public QuestInfo()
    {
    }

    public static QuestInfo GetInfo(int itemId)
    {
        return InfoMgr<QuestInfo>.GetInfo(itemId);
    }

    // 数字ID小于100000的就是主线， 否则为支线
    public bool IsMainStory()
    {
        return id < 100000;
    }

    // 填充npc的任务列表和questsInGroup
    public override void Init()
    {
        base.Init();

        // Appends this quest to its NPC's list and creates the list on first use; an npc id with
        // no NPC row is skipped.
        if (npc > 0)
        {
            NpcBaseInfo npcInfo = NpcBaseInfo.GetInfo(npc);
            if (npcInfo != null)
            {
                if (npcInfo.quests == null)
                    npcInfo.quests = new List<QuestInfo>();
                npcInfo.quests.Add(this);
            }
        }

        // Group 0 means no group. Group members are kept in load order and later read by
        // GetAcceptableQuestsInGroup.
        if (group > 0)
        {
            if (!questsInGroup.ContainsKey(group))
                questsInGroup.Add(group, new List<QuestInfo>());
            questsInGroup[group].Add(this);
        }
    }

    static public Dictionary<int, List<QuestInfo>> questsInGroup = new Dictionary<int, List<QuestInfo>>();
}

// 任务系统数据类
public class Quest : RoleObjData
{
    public PropMgr propMgr = new PropMgr();
    private QuestInfo _info;

    public Quest()
    {
    }

    public int GetState()
    {
        return dt;
    }

    public override void FromJsonData(JsonData jData)
    {
        base.FromJsonData(jData);
        // The properties arrive as a JSON string nested inside the row, so they are parsed a
        // second time; ToJsonData writes them back the same way.
        JsonData jProps = LitJson.JsonMapper.ToObject((string)jData["prop"]);
        propMgr.FromJsonData(jProps);
    }

    public override JsonData ToJsonData()
    {
        JsonData json = base.ToJsonData();
        json["prop"] = propMgr.ToJsonData().ToJson();
        return json;
    }

    public QuestInfo info
    {
        get
        {
            // The lookup result is cached after the first hit; a null result is looked up again on
            // the next access.
            if (_info == null)
                _info = QuestInfo.GetInfo(id);
            return _info;
        }
    }

    /////////////////////////////
    // 数据库存取相关方法: 
    /////////////////////////////
    public override string GetSqlInsert()
    {
        // Appends the prop column to the base statement; EscapeSql doubles single quotes so the
        // JSON stays inside the quoted literal.
        return base.GetSqlInsert() + String.Format(",prop='{0}'", EscapeSql(propMgr.ToJsonData().ToJson()));
    }

    public override string GetSqlUpdate()
    {
        return base.GetSqlUpdate() + String.Format(",prop='{0}'", EscapeSql(propMgr.ToJsonData().ToJson()));
    }

    private static string EscapeSql(string value)
    {
        if (value == null)
            return value;
        return value.Replace("'", "''");
    }

    // 获得任务描述
    public string GetDesc()
    {
        // Each property fills the placeholder {key} in the table description. Keys starting with
        // Map, Pet, Item or Npc are read as ids and replaced by that row's name, and other keys
        // are inserted as is. Example: Map1 = "12" turns "{Map1}" into the name of map 12.
        string desc = info.GetDesc();

        foreach (KeyValuePair<string, string> kv in propMgr.properties)
        {
            if (kv.Key.IndexOf("Map") == 0)
            {
                desc = desc.Replace("{" + kv.Key + "}", MapInfo.GetInfo(Convert.ToInt32(kv.Value)).GetName());
            }
            else if (kv.Key.IndexOf("Pet") == 0)
            {
                desc = desc.Replace("{" + kv.Key + "}", InfoMgr<PetInfo>.GetInfo(Convert.ToInt32(kv.Value)).GetName());
            }
            else if (kv.Key.IndexOf("Item") == 0)
            {
                desc = desc.Replace("{" + kv.Key + "}", ItemInfo.GetInfo(Convert.ToInt32(kv.Value)).GetName());
            }
            else if (kv.Key.IndexOf("Npc") == 0)
            {
                desc = desc.Replace("{" + kv.Key + "}", NpcBaseInfo.GetInfo(Convert.ToInt32(kv.Value)).GetName());
            }
            else
            {
                desc = desc.Replace("{" + kv.Key + "}", kv.Value);
            }
        }

        return desc;
    }

    public string GetProgress()
    {
        return propMgr.GetProp("prog");
    }

    public int GetRemainSeconds()
    {
        // Expire holds an absolute timestamp, so the result goes negative once that time has
        // passed.
        return propMgr.GetPropInt("Expire") - Timer.TimestampNow();
    }

    // 任务地点
    public string GetLocationMapName()
    {
        // 优先使用info中指定的wname
        if (!String.IsNullOrEmpty(info.wname))
            return info.wname;

        // 其次使用quest中prop的“Map”, 来自配置表生成
        int mapId = propMgr.GetPropInt("Map");
        // With no wname and no positive Map property there is no location, and null is returned.
        if (mapId > 0)
        {
            return MapInfo.GetInfo(mapId).GetName();
        }
        return null;
    }
}

// 角色持有的任务集
public class QuestMgr : RoleObjDataMgr<Quest>
{
    /// <summary>
    /// States at or above this value count as finished in most checks here; QuestDone alone uses a
    /// strict greater-than.
    /// </summary>
    private const int TimestampDone = 1000000000;

    /// <summary>
    /// Holds in-progress quests only, keyed by id. FromJsonData rebuilds it, and SetQuestState,
    /// AbandonQuest and ClearQuestById keep it in step.
    /// </summary>
    private Dictionary<int, Quest> curQuests = new Dictionary<int, Quest>();

    public QuestMgr()
    {
    }

    public override void FromJsonData(JsonData json)
    {
        base.FromJsonData(json);

        // Quests whose id has no table row are logged and removed from storage instead of being
        // cached. Completed quests never enter the cache.
        List<Quest> list = GetCurQuests();
        foreach(Quest quest in list)
        {
            if (quest.info == null)
            {
                Console.WriteLine("Quest{0} not in table!", quest.id);
                RemoveData(quest.id);
            }
            else
                curQuests.Add(quest.id, quest);
        }
    }

    /////////////////////////////
    // 做任务相关方法: 
    /////////////////////////////
    public int AddQuestState(int questId, int delta)
    {
        // A missing quest (-1) starts from 0, so AddQuestState(5, 3) on an unseen quest creates it
        // with state 3.
        int state = GetQuestState(questId);
        if (state < 0)
            state = 0;
        state += delta;
        SetQuestState(questId, state);
        return state;
    }

    public bool SetQuestState(int questId, int newState)
    {
        return SetQuestState(questId, newState, 0);
    }

    // 设置任务进度, 如果当前进度已经超过给定进度, 那么返回false
    public bool SetQuestState(int questId, int newState, int questNpc)
    {
        Quest quest = FindById(questId);

        // For a new quest, NpcQ records the giving NPC, and main-story quests get Monitor = 1,
        // which CountMonitorQuest counts. A state already at the done boundary keeps the quest out
        // of curQuests.
        if (quest == null)    // new quest
        {
            quest = new Quest();
            quest.id = questId;
            quest.dt = newState;
            if (questNpc > 0)
                quest.propMgr.SetProp("NpcQ", questNpc);
            if (quest.info.IsMainStory())
                quest.propMgr.SetProp("Monitor", 1);
            if (newState < TimestampDone)
                curQuests.Add(quest.id, quest);

            AddData(quest);

            return true;
        }
        else if (quest.dt >= newState)
        {
            // Re-accepting a repeatable quest deletes the old record. The recursive call then
            // finds no quest and creates a fresh one at state 0.
            if (newState == 0 && quest.info.recycle > 0)   // 循环的quest做过一次, 可以删除其中进度记录了
            {
                RemoveData(quest);
                curQuests.Remove(questId);
                return SetQuestState(questId, newState, questNpc);
            }
            return false;
        }
        else // quest != null && quest.state < newState
        {
            quest.dt = newState;
            UpdateData(quest);
            // Reaching a timestamp state finishes the quest, so it leaves curQuests but stays in
            // the table.
            if (quest.dt >= TimestampDone)
                curQuests.Remove(quest.id);
            return true;
        }
    }

    // 取得任务进度
    public int GetQuestState(int questId)
    {
        Quest quest = FindById(questId);
        if (quest != null)
            return quest.dt;
        return -1;
    }

    // 判断任务完成
    public bool QuestDone(int questId)
    {
        return GetQuestState(questId) > TimestampDone;
    }

    // 设置任务完成
    public void SetQuestDone(int questId)
    {
        // Stores the current time as the state, which marks the quest done, then accepts the
        // chained next quest. Calling this for a quest that was never accepted creates it directly
        // as done.
        SetQuestState(questId, Timer.TimestampNow());
        QuestInfo info = QuestInfo.GetInfo(questId);
        if (info != null && info.next > 0)
        {
            AcceptQuest(info.next);
        }
    }

    public bool CanAccept(int questId)
    {
        QuestInfo info = QuestInfo.GetInfo(questId);
        if (info == null)
            return false;

        Quest quest = FindById(questId);
        if (quest != null)
        {
            // A non-repeatable quest can be taken only once. A repeatable one can be taken again
            // only after it is finished and its waiting time has passed.
            if (info.recycle == 0)  // 不可循环
                return false;

            if (quest.dt < TimestampDone)  // 未完成
                return false;

            // recycle is compared with the seconds since completion, less one second of slack:
            // recycle 86400 finished at T allows accepting from T + 86399.
            if (Timer.TimestampNow() - quest.dt < info.recycle - 1)  // 循环间隔不足
                return false;
        }

        return true;
    }

    public bool HasQuestInGroup(int groupId)
    {
        if (groupId == 0)
            return false;

        // Looks only at in-progress quests, so finished members of the group don't count.
        foreach (Quest quest in curQuests.Values)
        {
            if (quest.info.group == groupId)
                return true;
        }
        return false;
    }

    // 领取任务
    public void AcceptQuest(int questId)
    {
        AcceptQuest(questId, 0);
    }
    public void AcceptQuest(int questId, int npc)
    {
        // Accepting means setting state 0, which creates the quest or, for a finished repeatable
        // one, restarts it.
        SetQuestState(questId, 0, npc);
    }

    // 放弃任务
    public bool AbandonQuest(int questId)
    {
        bool b = RemoveData(questId);
        curQuests.Remove(questId);
        return b;
    }

    public bool HasQuest(int questId)
    {
        int state = GetQuestState(questId);
        return (state >= 0 && state < TimestampDone);
    }

    public int ClearQuestById(int questIdBegin, int questIdEnd)
    {
        int cnt = 0;
        // The range is inclusive: ClearQuestById(100, 102) tries ids 100, 101 and 102 and counts
        // only those actually removed from storage.
        for (int questId = questIdBegin; questId <= questIdEnd; questId++)
        {
            if (RemoveData(questId))
                cnt++;
            curQuests.Remove(questId);
        }
        return cnt;
    }

    public List<Quest> GetCurQuests()
    {
        List<Quest> listQuest = new List<Quest>();
        // Scans the whole stored table instead of curQuests; FromJsonData uses this to rebuild the
        // cache.
        DoEach((q) =>
        {
            if (q.dt < TimestampDone)
                listQuest.Add(q);
        });

        return listQuest;
    }

    public void DoEachCurQuest(RoleObjDataMgr<Quest>.TraversalFunc func)
    {
        // Iterates a copy, so func may accept, finish or abandon quests and change curQuests
        // during the loop.
        List<Quest> listQuest = new List<Quest>(curQuests.Values);
        foreach (Quest quest in listQuest)
        {
            func(quest);
        }
    }

    public int CountMonitorQuest()
    {
        int cnt = 0;
        DoEachCurQuest((q) =>
        {
            if (q.propMgr.GetPropInt("Monitor") > 0)
                cnt++;
        });
        return cnt;
    }

    public List<int> GetAcceptableQuestsInGroup(int group)
    {
        // 从quest的info生成的数据中取得同组的quest都有哪些
        List<int> listQuest = new List<int>();

        // 如果是在本次组id生成的info中找到了该组, 那么给出即将开的quest候补
        if (QuestInfo.questsInGroup.ContainsKey(group))
        {
            foreach (QuestInfo questInfo in QuestInfo.questsInGroup[group])
            {
                if (CanAccept(questInfo.id))
                    listQuest.Add(questInfo.id);
            }
        }
        return listQuest;
    }

    public int GetRandomAcceptableQuestInGroup(int group)
    {
        List<int> listQuest = GetAcceptableQuestsInGroup(group);

        // 如果候补列表中有数据(提交前所有quest都已经做完, 那么候补也会没有), 那么返回其中某一个quest
        if (listQuest.Count > 0)
        {
            // 和玩家角色uid和今天时间相关的随机数
            int rand = GetOwnerUID() + Timer.GetDay(DateTime.Now);
            // Gives the same pick all day for one role and changes daily: uid 1001 on day 5 with
            // three candidates gives 1006 % 3 = 1, which is the second candidate.
            return listQuest[rand % listQuest.Count];
        }

        return 0; // find no quest
    }

    public int CountTodayQuestInGroup(int group)
    {
        int cnt = 0;
        DoEach((q) =>
        {
            if (q.info.group == group)
            {
                // Counts quests still in progress plus those finished since the start of today.
                if (q.dt < TimestampDone
                        || q.dt >= Timer.ToTimestamp(DateTime.Today))
                    cnt++;
            }
        });
        return cnt;
    }
}
}
