/*
 * Stores each role's pet teams as ordered lists of pet guids and resolves them to pet data. Team
 * converts to JSON as a pets array, reading either that array or the six p0 to p5 fields, and
 * writes SQL into those six columns. TeamMgr, whose petMgr must be set first, fills teams from the
 * first six pets, toggles pets between one and six members, and FixAllTeam drops guids with no pet
 * before refilling teams 1 to MaxTeam.
 */
using System;
using System.Collections.Generic;
using SLua;
using LitJson;

namespace PokeMon
{
    public class Team: RoleObjData
    {
        /// <summary>
        /// Order matters: position i goes to column p i, and entries past the sixth are not written
        /// by the SQL builders.
        /// </summary>
        public List<String> pets = new List<String>();//guid的列表

        public override JsonData ToJsonData()
        {
            JsonData json = base.ToJsonData();
            JsonData jpets = new JsonData();
            jpets.SetJsonType(JsonType.Array);
            foreach (string pet in pets)
            {
                jpets.Add(pet);
            }
            json["pets"] = jpets;
            return json;
        }

        public override void FromJsonData(JsonData json)
        {
            // Cleared before parsing so a reused team does not keep old guids.
            pets.Clear();
            base.FromJsonData(json);
            if (json.Keys.Contains("pets"))
            {//new version
                JsonData jpets = json["pets"];
                for (int i = 0; i < jpets.Count; i++)
                    pets.Add((String)jpets[i]);
            }
            else
            {//old version
                // Empty slots are skipped, so an empty p0 with p1 set yields a one-item list.
                for (int i = 0; i < 6; i++)
                {
                    string key = "p" + i;
                    String petGuid = (String)json[key];
                    if (string.IsNullOrEmpty(petGuid))
                        continue;
                    pets.Add(petGuid);
                }
            }
        }

        #region ISqlData 接口
        //数据库相关操作
        public override string GetSqlInsert()
        {
            // Appends six assignments to the base insert, writing empty quotes for slots past the
            // list end: pets a, b give p0='a',p1='b',p2='' up to p5.
            String sql = base.GetSqlInsert();
            for (int i = 0; i < 6; i++)
            {
                sql += ",p" + i + "='";
                if (i < pets.Count)
                {
                    sql += EscapeSql(pets[i]);
                }
                sql += "'";
            }
            return sql;
        }
        public override string GetSqlUpdate()
        {
            // Rewrites all six slots and targets the row by uid and team id.
            String sql = string.Format("update {0} set ", GetTableName());
            for (int i = 0; i < 6; i++)
            {
                if (i>0){
                    sql+=",";
                }
                sql += "p" + i + "='";
                if (i < pets.Count)
                {
                    sql += EscapeSql(pets[i]);
                }
                sql += "'";
            }
            sql += string.Format(" where uid={0} and id={1}", uid, id);
            return sql;
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        #endregion


    }
    public class TeamMgr : RoleObjDataMgr<Team>
    {
        public PetMgr petMgr = null;

        public List<PetData> GetTeamPets(int teamId)
        {
            Team team = FindById(teamId);
            // Only ids 1 to 5 are created on demand when the team is missing.
            if (team == null && teamId <= 5 && teamId > 0)
            {
                team = InitTeam(teamId);
            }
            List<PetData> pets = new List<PetData>();
            foreach (String petGuid in team.pets)
            {
                PetData pet = petMgr.Find(petGuid);
                if (pet != null)
                {
                    // Each pet is cloned, and guids with no pet in petMgr are skipped.
                    pets.Add(pet.Clone());
                }
            }
            return pets;
        }
        public FightTeam GetFightTeamById(int teamId)
        {
            return new FightTeam()
            {
                pets = GetTeamPets(teamId),
            };
        }
        //这个teamId从1-5
        public JsonData GetTeamPetsJsonData(int teamId)
        {
            JsonData json = new JsonData();
            json.SetJsonType(JsonType.Array);
            List<PetData> pets = GetTeamPets(teamId);
            foreach (var pet in pets)
            {
                json.Add(pet.ToJsonData());
            }
            return json;
        }
        public static Team CreateTeamFromJson(JsonData json)
        {
            Team team = new Team();
            team.FromJsonData(json);
            return team;
        }
        public void SetTeam(int teamId, List<String> pets)
        {
            // A new team keeps the caller's list itself, while an existing team copies its
            // entries, so later edits to the caller's list reach only the new-team case.
            Team team = FindById(teamId);
            if (team == null)
            {//init
                team = new Team();
                team.id = teamId;
                team.pets = pets;
                AddData(team);
            }
            else
            {//old
                team.pets.Clear();
                team.pets.AddRange(pets);
                UpdateData(team);
            }
        }

        /// <summary>
        /// Removes the pet when present unless it is the last one, or adds it when the team has
        /// fewer than six; only a change is saved and reported as true. The team must already
        /// exist.
        /// </summary>
        public bool TogglePetInTeam(String petGuid, int teamId)
        {
            bool bUpdate = false;
            Team oldTeam = FindById(teamId);
            if (oldTeam.pets.Contains(petGuid))
            {//从队伍中干掉
                if (oldTeam.pets.Count > 1)
                {
                    oldTeam.pets.Remove(petGuid);
                    bUpdate = true;
                }
            }
            else
            {//加到队伍中
                if (oldTeam.pets.Count < 6)
                {
                    oldTeam.pets.Add(petGuid);
                    bUpdate = true;
                }
            }
            if (bUpdate)
            {
                UpdateData(oldTeam);
                return true;
            }
            else
            {
                return false;
            }
        }
        //目前数据库初始化，设定前6个
        public Team InitTeam(int tmId)
        {
            // Fills an absent or empty team with the first six pets from GetAllPet, adding a new
            // row or updating the existing one; a team that already has pets is returned
            // untouched.
            Team tm = FindById(tmId);
            if (tm == null)//新team
            {
                tm = new Team();
                tm.id = tmId;
                //添加前六个为队员，可能自动出战精灵，可能助手顺序
                List<PetData> petInTeam = petMgr.GetAllPet();
                for (int i = 0; i < 6 && i < petInTeam.Count; i++)
                {
                    tm.pets.Add(petInTeam[i].guid);
                }
                AddData(tm);
            }
            else if (tm.pets.Count == 0)
            {//添加前六个为队员，可能自动出战精灵，可能助手顺序
                List<PetData> petInTeam = petMgr.GetAllPet();
                for (int i = 0; i < 6 && i < petInTeam.Count; i++)
                {
                    tm.pets.Add(petInTeam[i].guid);
                }
                UpdateData(tm);
            }
            return tm;
        }
        public void FixAllTeam()
        {
            DoEach(delegate(Team tm){
                // Iterates a copy because pets changes inside the loop, and each removal is saved
                // straight away.
                List<String> petsCopy=new List<String>(tm.pets);
                foreach (String gid in petsCopy)
                {
                    if (this.petMgr.Find(gid)==null)
                    {
                        tm.pets.Remove(gid);//没有这个精灵
                        UpdateData(tm);
                    }
                }
            });
            // Runs after the cleanup so teams emptied by it are refilled from the first pets.
            InitAllTeam();
        }
        public void InitAllTeam()
        {
            //在游戏服务器初始化数据库和客户端看到的队伍
            for (int i = 1; i <= ConstVal.GetVal("MaxTeam", 5); i++)
            {
                // Team ids run from 1 to MaxTeam, which defaults to 5.
                InitTeam(i);
            }
        }
    }
}
