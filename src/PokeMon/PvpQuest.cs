/*
 * Arena quests: PvpQuestInfo holds each quest's static type and target, PvpQuest keeps its
 * progress in dt, and PvpQuestMgr searches, counts and advances a role's quests by type. A quest
 * counts as done once dt reaches info.target.
 */
using UnityEngine;
using LitJson;

namespace PokeMon
{
// 竞技场quest静态表
public class PvpQuestInfo : StaticInfo
{
    public int tp;
    public int target;
    public int box_color;
    public int tz_color;
    public int tz_cnt;
    public int bp;
    public int score;

    public PvpQuestInfo()
    {
    }

    public static PvpQuestInfo GetInfo(int id)
    {
        return InfoMgr<PvpQuestInfo>.GetInfo(id);
    }
}

// 竞技场quest的角色系统数据类
public class PvpQuest : RoleObjData
{
    public PvpQuest()
    {
    }
    public PvpQuestInfo info { get { return InfoMgr<PvpQuestInfo>.GetInfo(id); } }
    public bool IsDone()
    {
        return dt >= info.target;
    }
}

public class PvpQuestMgr : RoleObjDataMgr<PvpQuest>
{
    public PvpQuestMgr()
    {
    }

    public bool HasQuest(int qId)
    {
        return (null != FindData((q) =>
        {
            if (q.info.id == qId)
                return true;
            return false;
        }));
    }

    public int CountInType(int tp)
    {
        int cnt = 0;
        DoEach((q) =>
        {
            if (q.info.tp == tp)
                cnt++;
        });
        return cnt;
    }

    // 获得某类Quest
    public PvpQuest GetQuestByType(int tp)
    {
        return FindData((q) =>
        {
            if (q.info.tp == tp)
                return true;
            return false;
        });
    }

    // 判断Quest是否达标
    public bool QuestTargetReached(int questId)
    {
        PvpQuest quest = FindById(questId);
        if (quest == null)
            return false;

        // Same test as PvpQuest.IsDone, but a quest id the role doesn't hold returns false.
        return quest.dt >= quest.info.target;
    }

    public void AddQuestScore(int score)
    {
        // Only the first quest of type 2 that is found receives the score, and with none the score
        // is dropped. dt grows by score, and UpdateData persists the change.
        PvpQuest questMyResult = GetQuestByType(2);
        if (questMyResult != null)
        {
            questMyResult.dt += score;
            UpdateData(questMyResult);
        }
    }

    // 根据索引取得quest, for GUI
    public PvpQuest GetQuestByIdx(int idx)
    {
        // The index follows the enumeration order of table.Values; an index past the end returns
        // null.
        int i = 0;
        foreach (PvpQuest quest in table.Values)
        {
            if (i == idx)
                return quest;
            i++;
        }
        return null;
    }

    // 是否有达到目标可以领取宝箱的quest
    public bool HasQuestDone()
    {
        foreach (PvpQuest quest in table.Values)
        {
            if (quest.IsDone())
                return true;
        }
        return false;
    }
}
}
