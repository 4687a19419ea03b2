/*
 * Arena data for one role. RolePvpData holds four chest slots, each a SlotData with a box id and
 * an unlock time, plus cups, stars, level and the special-chest timer. The slot array is stored as
 * a JSON string in the slot field. PackSlot therefore runs before each SQL statement and
 * ToJsonData, and UnpackSlot runs after FromJsonData. At most one slot unlocks at a time.
 */
using UnityEngine;
using System;
using LitJson;

namespace PokeMon
{
// 角色竞技场宝箱结构体
public class SlotData : JsonableData
{
    public int box;
    /// <summary>
    /// 0 while the box has not started unlocking; otherwise the timestamp at which it opens.
    /// </summary>
    public int t_open;

    public SlotData()
    {
    }

    public PvpBoxInfo boxInfo { get { return PvpBoxInfo.GetInfo(box); } }

    public void FromJsonData(LitJson.JsonData json)
    {
        box = (int)json["b"];
        t_open = (int)json["t"];
    }

    public LitJson.JsonData ToJsonData()
    {
        JsonData json = new JsonData();
        json["b"] = box;
        json["t"] = t_open;
        return json;
    }

    // 是否可以开启宝箱
    public bool CanOpen()
    {
        // An empty slot reports int.MaxValue seconds, so it can never be opened.
        return SecondsToOpen() <= 0;
    }
    // 距离开锁剩下时间 for GUI
    public int SecondsToOpen()
    {
        // An unlocking box returns the time left, which is negative once ready. A locked box
        // returns its full h hours in seconds, and an empty slot returns int.MaxValue.
        if (t_open > 0)
            return t_open - Timer.TimestampNow();
        else if (box > 0)
            return PvpBoxInfo.GetInfo(box).h * 3600;
        return int.MaxValue;
    }
    // 是否已经开始解锁
    public bool BeUnlocking()
    {
        return (box > 0 && t_open > 0);
    }
    // 开锁
    public bool Unlock()
    {
        // Starts the countdown only for an occupied slot that hasn't started: with h = 3, the box
        // opens 10800 seconds from now.
        if (box > 0 && t_open == 0)
        {
            t_open = Timer.TimestampNow() + PvpBoxInfo.GetInfo(box).h * 3600;
            return true;
        }
        return false;
    }

    // 随时开箱、加速, 花费换算
    public int OpenCost()
    {
        if (box == 0)
            return 0;
        int secondsToOpen = SecondsToOpen();
        if (secondsToOpen <= 0)
            return 0;
        // Costs one unit per 6 seconds left, rounded down, plus one: 3600 seconds cost 601.
        return secondsToOpen / 6 + 1;
    }
}

// 角色竞技场相关信息
public class RolePvpData : ISqlData, JsonableData
{
    public int uid;
    public int exp;
    public int cup;         // 杯数
    public int star;        // 星数
    public int t_spec;      // 特殊宝箱时间
    public int team;
    public int win;
    public string slot;      // 数据，对应角色竞技场宝箱数据槽（4个），存储为JSON串

    public int lv = 1;

    /// <summary>
    /// Always holds four SlotData objects, because the constructor fills each entry.
    /// </summary>
    public SlotData[] slots = new SlotData[4];

    public RolePvpData()
    {
        for (int i = 0; i < slots.Length; i++)
            slots[i] = new SlotData();
    }

    // insert replace
    public string GetSqlUpdate()
    {
        // Refreshes the slot string from slots before it is written; bp is always written as 0.
        PackSlot();
        return String.Format("replace pvp set lv={0},exp={1},bp={2},cup={3},star={4},t_spec={5},slot='{6}',uid={7},team={8},win={9}",
            lv, exp, 0, cup, star, t_spec, slot, uid, team, win);
    }

    // insert
    public string GetSqlInsert()
    {
        PackSlot();
        return String.Format("insert into pvp set lv={0},exp={1},bp={2},cup={3},star={4},t_spec={5},slot='{6}',uid={7},team={8},win={9}",
            lv, exp, 0, cup, star, t_spec, slot, uid, team, win);
    }
    // 恢复初始化竞技场角色数据
    public string GetSqlDelete()
    {
        return String.Format("delete from pvp where uid={0}", uid);
    }

    public bool HasEmptySlot()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].box == 0)
                return true;
        }
        return false;
    }

    // 宝箱槽增加宝箱
    public bool AddBox(int boxId)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].box == 0)
            {
                slots[i].box = boxId;
                slots[i].t_open = 0;
                return true;
            }
        }
        return false;
    }

    // 获得杯数对应的信息
    public ArenaInfo arenaInfo
    {
        // Derived from the cup count on every access; arenaLevel, arenaSection and GetCurArenaBox
        // all go through it.
        get { return ArenaInfo.GetByCups(cup); }
    }
    // 竞技场等级
    public int arenaLevel
    { get { return arenaInfo.arena; } }

    // 竞技场段位编号
    public int arenaSection
    { get { return arenaInfo.sec; } }
    // 竞技场段位对应的宝箱
    public int GetCurArenaBox(int color)
    {
        return arenaInfo.boxId[color];
    }

    // 是否可以获得特殊宝箱, for Pvp界面
    public bool CanOpenSpecBox()
    {
        return star >= ConstVal.GetVal("pvp_box_star", 20);
    }


    public int SecondsToSpecBox()
    {
        // Seconds until the special chest's cooldown after t_spec ends; e.g. t_spec 1000, cooldown
        // 43200 and now 20000 leave 24200. Zero or less means the cooldown has passed.
        return t_spec + ConstVal.GetVal("pvp_box_cd", 43200) - Timer.TimestampNow();
    }

    public void ResetSlot(int idx)
    {
        slots[idx] = new SlotData();
    }

    public int BoxIdxUnlocking()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].BeUnlocking())
                return i;
        }
        return -1;
    }

    public bool UnlockBox(int idx)
    {
        // Refused while another slot is unlocking, so only one countdown runs at a time.
        if (BoxIdxUnlocking() >= 0)
            return false;
        return slots[idx].Unlock();
    }

    /////////////////////////////////////////////
    // LitJson相关方法
    /////////////////////////////////

    public void FromJsonData(LitJson.JsonData json)
    {
        // 如果是竞技场排行榜信息
        if (json.IsArray)
        {
            // 如果是空数组, 那么角色一定尚未开通竞技场
            if (json.Count == 0)
                return;

            // Only the first element of the array is read.
            json = json[0];
        }

        uid = (int)json["uid"];
        lv = (int)json["lv"];
        exp = (int)json["exp"];
        cup = (int)json["cup"];
        star = (int)json["star"];
        t_spec = (int)json["t_spec"];
        team = (int)json["team"];
        win = (int)json["win"];
        slot = (string)json["slot"];

        UnpackSlot();
    }

    // 打包解包‘宝箱槽’数组
    public void UnpackSlot()
    {
        // Fills slots by position, so the string may hold at most four entries. Slots with no
        // matching entry keep their current contents.
        JsonData json = LitJson.JsonMapper.ToObject(slot);
        if (json != null && json.IsArray)
        {
            for (int i = 0; i < json.Count; i++)
                slots[i].FromJsonData(json[i]);
        }
    }

    public void PackSlot()
    {
        JsonData json = new JsonData();
        json.SetJsonType(JsonType.Array);
        for (int i = 0; i < slots.Length; i++)
        {
            json.Add(slots[i].ToJsonData());
        }
        slot = json.ToJson();
    }

    public JsonData ToJsonData()
    {
        JsonData json = new JsonData();
        json["uid"] = uid;
        json["lv"] = lv;
        json["exp"] = exp;
        json["cup"] = cup;
        json["star"] = star;
        json["t_spec"] = t_spec;
        json["team"] = team;
        json["win"] = win;

        // Packs first so the slot string matches the current slots.
        PackSlot();
        json["slot"] = slot;

        return json;
    }


}
}
