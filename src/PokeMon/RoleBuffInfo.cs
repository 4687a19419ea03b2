/*
 * Timed role buffs. RoleBuffInfo gives each buff's mode, duration and group. RoleBuffMgr adds
 * buffs and records a mode-specific starting point in dt. CheckBuffDuration later compares the
 * owner's current step count, map, server time or play time against that point to expire them.
 * SetOwner must run before Add or CheckBuffDuration, since both read the owner role.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    // 角色buff静态表
    public class RoleBuffInfo: StaticInfo
    {
        public int mode;
        public int duration;
        public int negative;
        public int group_id;
        public string icon;
        public string lua;

        public RoleBuffInfo()
        {
        }

        public static RoleBuffInfo GetInfo(int id)
        {
            return InfoMgr<RoleBuffInfo>.GetInfo(id);
        }

    }

    // 角色buff系统数据类
    public class RoleBuffData : RoleObjData
    {
        public RoleBuffData()
        {
        }

        public RoleBuffInfo info
        {
            get { return RoleBuffInfo.GetInfo(id); }
        }

        public override string GetTableName()
        {
            return "buff";
        }

        public override string GetSqlUpdate()
        {
            return String.Format("replace into buff set uid={0},id={1},dt={2}",
                uid, id, dt);
        }

        public override string GetSqlInsert()
        {
            // Inserts reuse the replace statement, so inserting an existing uid and id pair
            // overwrites that row.
            return GetSqlUpdate();
        }

    }

    // 角色持有的buff集
    public class RoleBuffMgr : RoleObjDataMgr<RoleBuffData>
    {
        private IRole ownerRole;

        public RoleBuffMgr()
        {
        }

        public override void SetOwner(ISqlDataOwner o)
        {
            base.SetOwner(o);
            // ownerRole is null when the owner is not an IRole, and modes 1, 2 and 4 then have no
            // role to read.
            this.ownerRole = o as IRole;
        }

        public RoleBuffData FindByGroup(int group_id)
        {
            // Returns the first buff of that group in table order, or null.
            foreach (RoleBuffData buff in table.Values)
            {
                if (buff.info.group_id == group_id)
                    return buff;
            }
            return null;
        }

        /// <summary>
        /// A buff is refused if the same id is already held, or if group_id is above 0 and any buff
        /// of that group is held. Group 0 never conflicts.
        /// </summary>
        public bool CanAdd(int id)
        {
            // 已经有了相同 id 的 buff
            if (FindById(id) != null)
                return false;

            RoleBuffInfo info = RoleBuffInfo.GetInfo(id);
            // 已有同组的buff
            if (info.group_id > 0 && FindByGroup(info.group_id) != null)
                return false;

            return true;
        }

        public RoleBuffData Add(int buff_id)
        {
            RoleBuffData buff = new RoleBuffData();
            buff.id = buff_id;

            return Add(buff);
        }

        public delegate void DelegateRoleBuffData(RoleBuffData buff);

        public RoleBuffData Add(RoleBuffData buff)
        {
            // A duplicate id returns null instead of throwing. Groups are not checked here, so a
            // group check needs CanAdd.
            if (table.ContainsKey(buff.id))
            {
                return null;
            }

            // Needs an owner, because the stored row is keyed by the owner's uid and the buff id.
            buff.uid = GetOwner().GetUID();

            // dt stores the starting point for the mode: a time, a step count, a map id or a play
            // time.
            switch (buff.info.mode)
            {
                // Modes 0 and 3 both record the current timestamp.
                case 0:
                    buff.dt = Timer.TimestampNow();
                    break;
                case 1:
                    buff.dt = ownerRole.GetCurStep();
                    break;
                case 2:
                    // 记录其角色的地图id到buff中
                    buff.dt = ownerRole.GetMapId();
                    break;
                case 3:
                    buff.dt = Timer.TimestampNow();
                    break;
                case 4:
                    buff.dt = ownerRole.GetPlayTime();
                    break;
            }

            // The buff is added straight to the table and reported through OnDataNew.
            table.Add(buff.id, buff);
            GetOwner().OnDataNew(buff);
            return buff;
        }

        public void CheckBuffDuration()
        {
            // Copies the values first, because RemoveData changes the table during the loop.
            List<RoleBuffData> listData = new List<RoleBuffData>(table.Values);
            foreach (RoleBuffData buff in listData)
            {
                switch (buff.info.mode)
                {
                    // This check leaves mode 0 buffs in place.
                    case 0:   // 服务器时间
                    break;
                    case 1: // 基于走步数
                        {
                            // Expires once the step count has moved duration steps from the start:
                            // duration 100 recorded at step 250 ends at step 350.
                            if (ownerRole.GetCurStep() >= buff.info.duration + buff.dt)
                                RemoveData(buff.id);
                        }
                        break;
                    case 2: // 基于换图
                        {
                            // Here dt holds a map id, so any map change ends the buff, whatever
                            // its duration.
                            if (ownerRole.GetMapId() != buff.dt)
                                RemoveData(buff.id);
                        }
                        break;
                    case 3: // 基于服务器时间
                        {
                            if (Timer.TimestampNow() >= buff.info.duration + buff.dt)
                                RemoveData(buff.id);
                        }
                        break;
                    case 4: // 角色游戏时间
                        {
                            if (ownerRole.GetPlayTime() >= buff.info.duration + buff.dt)
                                RemoveData(buff.id);
                        }
                        break;
                }
            }

        }
    }
}
