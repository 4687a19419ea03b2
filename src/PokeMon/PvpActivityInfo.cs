/*
 * Describes PVP activities from a static table and tracks one role's progress in an activity.
 * RoleActivityData stores win, lose, reset and award counters and persists them through SQL
 * strings and JSON. It looks up its PvpActivityInfo by id to judge timing and pending rewards.
 * PvpActivityInfo.Init derives maxWin from the award pairs, and AwardGetable relies on that value.
 */
using PokeMon;
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
// 静态表
public class PvpActivityInfo : StaticInfo
{
    public List<string> intro = new List<string>();
    public string begin;
    public string end;
    public string[] res = new string[2];
    /// <summary>
    /// Twelve slots of two strings each; the second string of slot k is read as an item id for the
    /// reward at k+1 wins.
    /// </summary>
    public string[] awards = new string[24];
    public int[] boxs = new int[13];
    public int cost;
    public int maxWin;

    public static string InfoFileContent;

    public PvpActivityInfo()
    {
    }

    public override void Init()
    {
        
        base.Init();
        // maxWin becomes one past the last fully filled pair, not the count of filled pairs: if
        // only pairs 0 and 4 are filled, maxWin is 5. If no pair is filled, maxWin keeps its
        // previous value.
        for (int i = 0; i < awards.Length / 2; i++)
        {
            if (!String.IsNullOrEmpty(awards[2*i]) && !String.IsNullOrEmpty(awards[2*i + 1]))
                maxWin = 1 + i;
        }
    }

    static public PvpActivityInfo GetInfo(int id)
    {
        return InfoMgr<PvpActivityInfo>.GetInfo(id);
    }

    public bool InLifeDuration()
    {
        // True from 24 hours before begin until 24 hours after end, which widens the window by a
        // day on each side.
        if (DateTime.Now.AddHours(24) >= Convert.ToDateTime(begin) && DateTime.Now.AddHours(-24) < Convert.ToDateTime(end))
            return true;
        return false;
    }
}

public class RoleActivityData : RoleObjData
{
    public int win;
    public int lose;
    public int resetTimes;
    public int awardGet;
    public int finalAward;

    public RoleActivityData()
    {
        
    }

    public override string GetTableName()
    {
        return "pvp_activity";
    }

    public override string GetSqlInsert()
    {
        return String.Format("insert into {0} set uid={1},id={2},dt={3},win={4},lose={5},reset={6},award={7},final={8}",
            GetTableName(), uid, id, dt, win, lose, resetTimes, awardGet, finalAward);
    }

    public override string GetSqlUpdate()
    {
        return String.Format("replace {0} set uid={1},id={2},dt={3},win={4},lose={5},reset={6},award={7},final={8}",
            GetTableName(), uid, id, dt, win, lose, resetTimes, awardGet, finalAward);
    }

    public override void FromJsonData(JsonData jData)
    {
        base.FromJsonData(jData);

        win = (int)jData["win"];
        lose = (int)jData["lose"];
        resetTimes = (int)jData["reset"];

        awardGet = (int)jData["award"];
        finalAward = (int)jData["final"];
    }

    public override JsonData ToJsonData()
    {
        JsonData json = base.ToJsonData();

        json["win"] = win;
        json["lose"] = lose;
        json["reset"] = resetTimes;

        json["award"] = awardGet;
        json["final"] = finalAward;

        return json;
    }

    /// <summary>
    /// Not cached: each access goes through InfoMgr again.
    /// </summary>
    public PvpActivityInfo info
    {
        get { return PvpActivityInfo.GetInfo(id); }
    }

    public bool AllDone()
    {
        return finalAward > 0;
    }

    public DateTime GetBeginTime()
    {
        return Convert.ToDateTime(info.begin);
    }

    public DateTime GetEndTime()
    {
        return Convert.ToDateTime(info.end);
    }

    public string Time2Begin()
    {
        DateTime dtBegin = GetBeginTime();
        DateTime dtNow = DateTime.Now;
        return Timer.TimeSpan2String(dtBegin - dtNow, 2);
    }

    public string Time2End()
    {
        DateTime dtEnd = GetEndTime();
        DateTime dtNow = DateTime.Now;
        return Timer.TimeSpan2String(dtEnd - dtNow, 2);
    }

    public int AwardGetable()
    {
        // No reward is pending once the claimed count has reached the win count.
        if (awardGet >= win)
        {
            return 0;
        }

        // Returns the lowest win count above awardGet and no higher than win whose reward string
        // parses to a positive id. Example: awardGet 1 and win 3 check awards[3] for 2 wins, then
        // awards[5] for 3 wins.
        for (int i = 1; i <= info.maxWin; i++)
        {
            if (i > awardGet && i <= win && !String.IsNullOrEmpty(info.awards[2 * i - 1]))
            {
                int itemId = 0;
                if (Int32.TryParse(info.awards[2 * i - 1], out itemId) && itemId > 0)
                {
                    return i;
                }
            }

        }

        return 0;
    }
}
}
