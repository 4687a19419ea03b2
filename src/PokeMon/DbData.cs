/*
 * Defines role-owned records and their managers: friend, friend-request and blacklist rows, a role
 * summary card, an item bag and mail. Each record converts to and from LitJson objects, and
 * several build SQL text, with string values passed through SqlText.Escape before they are placed
 * inside single quotes. ItemMgr keeps per-item counts in its inherited table and writes changes
 * back through AddData and UpdateData. Mail carries attachments in two forms: the in-memory item
 * and pet lists, and the JSON string stored in the attachment column. PackAttachment and
 * UnpackAttachment convert between the two. LuaJson wraps common JsonData reads and writes in
 * static methods.
 */
using System;
using System.Collections.Generic;

using LitJson;
using SLua;

namespace PokeMon
{
    internal static class SqlText
    {
        /// <summary>
        /// Doubles every backslash and every single quote so the value can sit between single
        /// quotes in SQL text; for example it's becomes it''s and a\b becomes a\\b. A null value is
        /// returned as null.
        /// </summary>
        public static String Escape(String value)
        {
            if (value == null) return value;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }

    public class Friend : RoleObjData
    {
        public Friend()
            : base()
        {
        }
    }

    /// <summary>
    /// Compact role summary serialized with short keys, ch for channel and ts for timestamp.
    /// FromJsonData reads each key without a presence check, so it expects exactly the layout that
    /// ToJsonData writes.
    /// </summary>
    public class RoleCard : JsonableData
    {
        public EntityIdData id = new EntityIdData();
        public Int32 sex = 0;
        public Int32 channel = 0;
        public Int32 last = 0;
        public RoleLihuiData lihui = new RoleLihuiData();
        public RolePvpData pvp = new RolePvpData();
        public Int32 title = 0;
        public Int32 timestamp = 0;


        public LitJson.JsonData ToJsonData()
        {
            return new LitJson.JsonData
            {
                ["id"] = this.id.ToJsonData(),
                ["sex"] = this.sex,
                ["ch"] = this.channel,
                ["last"] = last,
                ["lihui"] = this.lihui.ToJsonData(),
                ["pvp"] = this.pvp.ToJsonData(),
                ["title"] = this.title,
                ["ts"] = this.timestamp
            };
        }

        public void FromJsonData(JsonData json)
        {
            this.id.FromJsonData(json["id"]);
            this.sex = (Int32)json["sex"];
            this.channel = (Int32)json["ch"];
            this.last = (Int32)json["last"];
            this.lihui.FromJsonData(json["lihui"]);
            this.pvp.FromJsonData(json["pvp"]);
            this.title = (Int32)json["title"];
            this.timestamp = (Int32)json["ts"];
        }

    }

    /// <summary>
    /// Extends the inherited role record with a display name that round-trips through JSON and is
    /// added to the SQL insert text.
    /// </summary>
    public class FriendReq : RoleObjData
    {
        public String name;

        public FriendReq() : base()
        {
        }

        public override LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData jsonData = base.ToJsonData();
            jsonData["name"] = this.name;
            return jsonData;
        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            this.name = (string)jData["name"];
        }

        public override string GetSqlInsert()
        {
            // Appends a name assignment to the base insert text, so the base text must end where a
            // further comma-separated assignment is valid.
            return base.GetSqlInsert() + String.Format(",name='{0}'", SqlText.Escape(name));
        }
    }

    /// <summary>
    /// Same shape as FriendReq, name included; only the type differs.
    /// </summary>
    public class BlackList : FriendReq
    {
        public BlackList()
            : base()
        {
        }
    }

    public class FriendMgr : RoleObjDataMgr<Friend>
    {
    }

    /// <summary>
    /// Item bag keyed by item id. AddItem and RemoveItem push each count change through AddData or
    /// UpdateData. Entries whose count drops to zero stay in the table, which is why the counting
    /// methods test cnt &gt; 0.
    /// </summary>
    [CustomLuaClass]
    public class ItemMgr : RoleObjDataMgr<ItemData>
    {
        /// <summary>
        /// Returns null without touching the bag when itemCnt is zero or negative. An existing
        /// entry is raised and then capped at info.stack when stack is positive: with stack 99, cnt
        /// 90 plus 20 gives 110, which is stored as 99. A stack of zero or less means no cap. New
        /// entries go through Create and AddData instead, and no cap is applied to them here.
        /// </summary>
        public ItemData AddItem(Int32 itemId, Int32 itemCnt)
        {
            if (itemCnt <= 0) return null; ;
            ItemData item = FindById(itemId);
            if(item == null)
            {
                item = new ItemData();
                item.Create(itemId, itemCnt);
                AddData(item);
            }
            else
            {
                item.cnt += itemCnt;
                if( item.info.stack > 0 && item.cnt > item.info.stack)
                {
                    item.cnt = item.info.stack; // can't be over stack
                }
                UpdateData(item);
            }
            return item;
        }

        /// <summary>
        /// Reads the table directly and returns null for unknown ids. GetItemCount and the
        /// shorthand count properties build on it.
        /// </summary>
        public ItemData FindItem(Int32 itemId)
        {
            if (table.ContainsKey(itemId))
            {
                return table[itemId];
            }
            return null;
        }

        public Int32 GetItemCount(Int32 itemId)
        {
            ItemData item = FindItem(itemId);
            if (item != null) return item.cnt;
            return 0;
        }

        /// <summary>
        /// All-or-nothing: with cnt 5, removing 3 leaves 2 and returns the item, while removing 6
        /// changes nothing and returns null. A missing item or a non-positive removeCnt also
        /// returns null. Reaching exactly zero keeps the entry in the table.
        /// </summary>
        public ItemData RemoveItem(Int32 itemId, Int32 removeCnt)
        {
            if (removeCnt <= 0) return null; ;
            ItemData item = FindById(itemId);
            if(item == null)
            {
                return null;
            }
            if( item.cnt >= removeCnt)
            {
                item.cnt -= removeCnt;
                UpdateData(item);
                return item;
            }
            return null;
        }

        /// <summary>
        /// Shorthand counts for four fixed item ids; each is 0 when the item is absent.
        /// </summary>
        public int P { get { return GetItemCount(990001); } }
        public int Y { get { return GetItemCount(990003); } }
        public int D { get { return GetItemCount(990002); } }
        public int BP { get { return GetItemCount(990005); } }

        /// <summary>
        /// Counts distinct entries, not total quantity: entries holding at least one unit that
        /// their info flags as berries.
        /// </summary>
        public Int32 CountBerryType()
        {
            int count = 0;
            foreach (ItemData item in table.Values)
            {
                if(item.cnt>0 && item.info.IsBerry())
                {
                    ++count;
                }
            }
            return count;
        }

        public Int32 CountCarryType()
        {
            int count = 0;
            foreach (ItemData item in table.Values)
            {
                // Carry items are recognised by id range, from 140000 up to but not including
                // 150000.
                if (item.cnt > 0 && item.id >= 140000 && item.id < 150000)
                {
                    ++count;
                }
            }
            return count;
        }

        public Int32 CountRideType()
        {
            int count = 0;
            foreach (ItemData item in table.Values)
            {
                if (item.cnt > 0 && item.info.IsRide())
                {
                    ++count;
                }
            }
            return count;
        }
        /// <summary>
        /// Recounts the three categories in one pass and writes each into propMgr only when it
        /// differs from the stored value, returning true if any was written. The else-if chain puts
        /// each item in at most one category, checking the carry range first, then ride, then
        /// berry. An item that matches several categories is therefore counted once here, even
        /// though the separate Count methods would count it in each.
        /// </summary>
        public bool CountItemTypesForMedal(PropMgr propMgr)
        {
            bool changed = false;
            Int32 countCarryType = 0;
            Int32 countBerryType = 0;
            Int32 countRideType = 0;
            foreach (ItemData item in table.Values)
            {
                if (item.cnt > 0)
                {
                    // 携带类
                    if (item.id >= 140000 && item.id < 150000)
                    {
                        countCarryType++;
                    }
                    else if (item.info.IsRide())
                    {
                        countRideType++;
                    }
                    else if (item.info.IsBerry())
                    {
                        countBerryType++;
                    }
                }
            }
            if (countCarryType != propMgr.GetPropInt("carryitem"))
            {
                propMgr.SetProp("carryitem", countCarryType);
                changed = true;
            }
            if (countBerryType != propMgr.GetPropInt("berryitem"))
            {
                propMgr.SetProp("berryitem", countBerryType);
                changed = true;
            }
            if (countRideType != propMgr.GetPropInt("rideitem"))
            {
                propMgr.SetProp("rideitem", countRideType);
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// True when any of four fixed item ids has a positive count.
        /// </summary>
        public bool HasMegaEvoItem()
        {
            return ( GetItemCount(236009) > 0
                || GetItemCount(236017) > 0
                || GetItemCount(236018) > 0
                || GetItemCount(236019) > 0 );
        }

    }

    /// <summary>
    /// Static JsonData helpers. The string and int getters check the key first and fall back to
    /// null or 0; GetJsonData indexes with no such check.
    /// </summary>
    public class LuaJson
    {
        public static String GetString(LitJson.JsonData json, System.String key)
        {
            if (json.Keys.Contains(key))
            {
                return (String)json[key];
            }
            return null;
        }

        public static Int32 GetInt(LitJson.JsonData json, System.String key)
        {
            if (json.Keys.Contains(key))
            {
                return (Int32)json[key];
            }
            return 0;
        }

        public static LitJson.JsonData GetJsonData(LitJson.JsonData json, System.String key)
        {
            return json[key];
        }

        public static LitJson.JsonData MakeJsonData()
        {
            return new LitJson.JsonData();
        }

        /// <summary>
        /// Sets the array type before any element is added, so the value is an array even if
        /// nothing is ever added to it.
        /// </summary>
        public static LitJson.JsonData MakeJsonArray()
        {
            LitJson.JsonData jArr = new LitJson.JsonData();
            jArr.SetJsonType(LitJson.JsonType.Array);
            return jArr;
        }

        public static void AddToArray(LitJson.JsonData json, LitJson.JsonData item)
        {
            json.Add(item);
        }

        /// <summary>
        /// Each Add overload sets the key in place and returns the same object, so calls can be
        /// chained.
        /// </summary>
        public static LitJson.JsonData Add(LitJson.JsonData json, String key, String val)
        {
            json[key] = val;
            return json;
        }

        public static LitJson.JsonData Add(LitJson.JsonData json, String key, Int32 val)
        {
            json[key] = val;
            return json;
        }

        public static LitJson.JsonData Add(LitJson.JsonData json, String key, LitJson.JsonData val)
        {
            json[key] = val;
            return json;
        }

        /// <summary>
        /// A null json yields a default EntityIdData instead of null.
        /// </summary>
        public static EntityIdData JsonToEntityId(LitJson.JsonData json)
        {
            EntityIdData id = new EntityIdData();
            if (json != null) id.FromJsonData(json);
            return id;
        }
    }

    /// <summary>
    /// Mail row identified by guid. The attachment string is the stored form of attachItems and
    /// attachPets. Call PackAttachment after AddAttachment and before building SQL, and
    /// UnpackAttachment after loading; otherwise the lists and the string disagree.
    /// </summary>
    public class Mail : GuidObjData
    {
        public String content = String.Empty;
        public String attachment = String.Empty;
        public String title;
        public Int32 state = 0;

        public List<ItemData> attachItems;
        public List<PetData> attachPets;

        public Mail()
            : base()
        {
        }

        /// <summary>
        /// Looks only at the in-memory lists, so a mail loaded from JSON reports no attachment
        /// until UnpackAttachment has run.
        /// </summary>
        public bool HasAttachment()
        {
            if( (attachItems != null && attachItems.Count > 0)
                || (attachPets != null && attachPets.Count > 0))
            {
                return true;
            }
            return false;
        }

        public TimeSpan RemainTime()
        {
            // Converts dt plus a fixed 604800 through Timer.ToDateTime and subtracts the local
            // current time; the result turns negative once that moment has passed.
            DateTime dtto = Timer.ToDateTime(dt + 604800);
            return dtto - DateTime.Now;
        }

        public override void FromJsonData(JsonData json)
        {
            base.FromJsonData(json);
            this.title = (string)json["title"];
            this.content = (string)json["content"];
            this.attachment = (string)json["attachment"];
            this.state = (int)json["state"];
        }

        public override LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData json = base.ToJsonData();
            json["title"] = this.title;
            json["content"] = this.content;
            json["attachment"] = this.attachment;
            json["state"] = this.state;
            return json;
        }

        public override String GetSqlInsert()
        {
            // Single quotes in title and content are first turned into double quotes and then
            // escaped; the attachment JSON is only escaped. state is not part of the insert.
            return String.Format("insert into mail set guid='{0}',uid={1},title='{2}',content='{3}',attachment='{4}',dt={5}", 
                guid, uid, SqlText.Escape(this.title.Replace("'", "\"")), SqlText.Escape(this.content.Replace("'", "\"")), SqlText.Escape(this.attachment), dt);
        }

        public override String GetSqlUpdate()
        {
            // After insertion only attachment and state are written back, and the row is matched
            // by guid.
            return string.Format("update mail set attachment='{0}',state={1} where guid='{2}'",
                SqlText.Escape(attachment), state, guid);
        }

        /// <summary>
        /// Attached items carry only id and cnt; nothing else on the new ItemData is filled in.
        /// </summary>
        public void AddAttachment(Int32 itemId, Int32 cnt)
        {
            if(attachItems == null)
            {
                attachItems = new List<ItemData>();
            }
            ItemData item = new ItemData();
            item.id = itemId;
            item.cnt = cnt;
            attachItems.Add(item);
        }

        public void AddAttachment(PetData pet)
        {
            if(attachPets == null)
            {
                attachPets = new List<PetData>();
            }
            attachPets.Add(pet);
        }

        /// <summary>
        /// Writes both arrays even when they are empty, giving for example {"items":[],"pets":[]},
        /// so UnpackAttachment can index items and pets without checking for them.
        /// </summary>
        public void PackAttachment()
        {
            LitJson.JsonData jItems = new LitJson.JsonData();
            jItems.SetJsonType(LitJson.JsonType.Array);
            if(attachItems != null)
            {
                foreach( ItemData item in attachItems)
                {
                    jItems.Add(item.ToJsonData());
                }
            }
            LitJson.JsonData jPets = new LitJson.JsonData();
            jPets.SetJsonType(LitJson.JsonType.Array);
            if(attachPets != null)
            {
                foreach (PetData pet in attachPets)
                {
                    jPets.Add(pet.ToJsonData());
                }
            }
            LitJson.JsonData jAttach = new LitJson.JsonData();
            jAttach["items"] = jItems;
            jAttach["pets"] = jPets;
            attachment = jAttach.ToJson(); // keep the escaped '\' for mysql
        }

        public Boolean UnpackAttachment()
        {
            // Returns false and leaves the lists as they are when the string is null or empty.
            // Otherwise it replaces both lists with fresh ones built from the items and pets
            // arrays.
            if(String.IsNullOrEmpty(attachment))
            {
                return false;
            }
            attachItems = new List<ItemData>();
            attachPets = new List<PetData>();
            LitJson.JsonData jAttach = LitJson.JsonMapper.ToObject(attachment);
            LitJson.JsonData jItems = jAttach["items"];
            for (int i = 0; i < jItems.Count; i++ )
            {
                ItemData item = new ItemData();
                item.FromJsonData(jItems[i]);
                attachItems.Add(item);
            }
            LitJson.JsonData jPets = jAttach["pets"];
            for (int i = 0; i < jPets.Count; i++ )
            {
                PetData pet = new PetData();
                pet.FromJsonData(jPets[i]);
                attachPets.Add(pet);
            }
            return true;
        }

        /// <summary>
        /// Builds an unsaved mail with a new guid, state 0 and the current timestamp; attachments
        /// are added afterwards.
        /// </summary>
        public static Mail MakeMail(Int32 uid, string title, string content)
        {
            Mail mail = new Mail();
            mail.guid = Guid.NewGuid().ToString();
            mail.uid = uid;
            mail.title = title;
            mail.content = content;
            mail.state = 0;
            mail.dt = Timer.TimestampNow();
            return mail;
        }
    }

    public class MailMgr : GuidObjDataMgr<Mail>
    {
        public DateTime dtLoad;

        public MailMgr()
        {
        }
    }
}
