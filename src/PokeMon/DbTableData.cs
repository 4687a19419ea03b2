/*
 * Runtime item records and the manager that holds them. DbTableData carries the fields every saved
 * record shares (guid, owner uid, container and slot position) and round-trips them through
 * LitJson, with subclasses overriding the JSON pair and the id hooks. SaveableDataMgr<T> keeps
 * each record twice: once in a guid-keyed table and once in the list for its container. Its add
 * and move methods update both together. Persistence goes through two static per-T delegates, so
 * all managers of one T share the same savers, and nothing is written while they are null.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    public class DbTableData : JsonableData
    {
        public string guid;
        public int uid;
        public EContainerType container_type;
        public int pos;

        public DbTableData()
        {
        }

        /// <summary>
        /// Id matched by FindInBagById and FindInStoreById; the base returns 0, so without an
        /// override those searches only match id 0.
        /// </summary>
        public virtual int GetId()
        {
            return 0;
        }

        public bool InBag()
        {
            return container_type == EContainerType.Bag;
        }

        /// <summary>
        /// Copies d into this object by serialising d and reading the result back. Only fields
        /// written by d's ToJsonData and read by this FromJsonData carry over, so overrides of that
        /// pair must cover every field UpdateItem has to transfer.
        /// </summary>
        public virtual void Clone(DbTableData d)
        {
            JsonData jdata = d.ToJsonData();
            FromJsonData(jdata);
        }

        /// <summary>
        /// Id collected by SaveableDataMgr.GetHandbook; the base returns 0.
        /// </summary>
        public virtual int GetIdInHandbook()
        {
            return 0;
        }

        public virtual JsonData ToJsonData()
        {
            JsonData jsonData = new JsonData();
            jsonData["guid"] = guid;
            // Container type is stored as its integer value and cast back in FromJsonData.
            jsonData["container_type"] = (int)container_type;
            jsonData["uid"] = uid;
            jsonData["pos"] = pos;
            return jsonData;
        }

        public virtual void FromJsonData(JsonData jsonData)
        {
            guid = (string)jsonData["guid"];
            // uid is optional in the input and defaults to 0; guid, container_type and pos must be
            // present and hold values of the cast types.
            if (jsonData.Keys.Contains("uid"))
            {
                uid = (int)jsonData["uid"];
            }
            else
            {
                uid = 0;
            }
            container_type = (EContainerType)(int)jsonData["container_type"];
            pos = (int)jsonData["pos"];
        }

        public virtual string GetSaveString()
        {
            return null;
        }
    }

    [SLua.CustomLuaClassAttribute()]
    public class SaveableDataMgr<T> : JsonableData where T : DbTableData, new()
    {
        /// <summary>
        /// Static per closed generic type: one saver pair for each T, shared by every manager
        /// instance of that T.
        /// </summary>
        public static DelegateSaveNewItemToDB<T> _newItemSaver;
        public static DelegateSaveItemToDB<T> _itemUpdater;

        /// <summary>
        /// Every record by guid. The add, move and remove methods also keep each record in the list
        /// that matches its container_type.
        /// </summary>
        protected Dictionary<string, T> table = new Dictionary<string, T>();

        /// <summary>
        /// One list per container, indexed by the integer value of EContainerType, so container
        /// values must lie in 0..3. List order need not match pos; SortContainer and
        /// ResetAllPosInContainer bring the two in line.
        /// </summary>
        public List<T>[] containers = new List<T>[4];

        public SaveableDataMgr()
        {
            for (int i = 0; i < containers.Length; i++)
            {
                containers[i] = new List<T>();
            }
        }

        public List<T> bag
        {
            get
            {
                return containers[(int)EContainerType.Bag];
            }
        }

        public int TotalCount()
        {
            return table.Count;
        }

        public void SaveNewItemToDB(T data)
        {
            if (SaveableDataMgr<T>._newItemSaver != null)
            {
                SaveableDataMgr<T>._newItemSaver(data);
            }
        }

        public void UpdateItemToDB(T data)
        {
            if (SaveableDataMgr<T>._itemUpdater != null)
            {
                SaveableDataMgr<T>._itemUpdater(data);
            }
        }

        public override string ToString()
        {
            JsonData jsonData = ToJsonData();
            return jsonData.ToJson();
        }

        /// <summary>
        /// Serialises one container in list order, which differs from pos order unless the list was
        /// sorted first.
        /// </summary>
        public JsonData PackAllInContainer(EContainerType ct)
        {
            JsonData jsonData = new JsonData();
            jsonData.SetJsonType(JsonType.Array);
            foreach (T t in containers[(int)ct])
            {
                jsonData.Add(t.ToJsonData());
            }
            return jsonData;
        }

        public void SortContainer(EContainerType ct)
        {
            List<T> list = containers[(int)ct];
            // Orders by ascending pos: left pos 2 against right pos 5 gives -1, so left goes
            // first; equal positions return 1.
            list.Sort((T left, T right) =>
            {
                return (left.pos >= right.pos) ? 1 : -1;
            });
        }

        /// <summary>
        /// Renumbers pos to the current list order, e.g. a list holding items with pos 0, 4, 7
        /// becomes 0, 1, 2.
        /// </summary>
        public void ResetAllPosInContainer(EContainerType ct)
        {
            for (int i = 0; i < containers[(int)ct].Count; i++)
            {
                containers[(int)ct][i].pos = i;
            }
        }

        /// <summary>
        /// Serialises every record from the guid table in dictionary order, not grouped by
        /// container; FromJsonData rebuilds the lists from each record's container_type.
        /// </summary>
        public JsonData ToJsonData()
        {
            JsonData jsonData = new JsonData();
            jsonData.SetJsonType(JsonType.Array);
            foreach (T t in table.Values)
            {
                jsonData.Add(t.ToJsonData());
            }
            return jsonData;
        }

        /// <summary>
        /// Adds on top of what is already held; nothing is cleared first. A repeated guid replaces
        /// the table entry while the new object is still appended to its container list.
        /// </summary>
        public void FromJsonData(JsonData jsonData)
        {
            for (int i = 0; i < jsonData.Count; i++)
            {
                T t = Activator.CreateInstance<T>();
                t.FromJsonData(jsonData[i]);
                table[t.guid] = t;
                containers[(int)t.container_type].Add(t);
            }
            // Only bag positions are renumbered to load order; other containers keep the pos
            // values from the data.
            ResetAllPosInContainer(EContainerType.Bag);
        }

        public void FromJsonString(string jsonStr)
        {
            JsonData jdata = JsonMapper.ToObject(jsonStr);
            FromJsonData(jdata);
        }

        /// <summary>
        /// A guid already present returns false and leaves data untouched. On success the record is
        /// forced into the bag and appended with pos equal to the old bag count (a bag of 3 gives
        /// pos 3). No saver delegate is called.
        /// </summary>
        public bool AddToBag(T data)
        {
            if (table.ContainsKey(data.guid))
            {
                return false;
            }
            table[data.guid] = data;
            data.container_type = EContainerType.Bag;
            data.pos = containers[(int)EContainerType.Bag].Count;
            containers[(int)EContainerType.Bag].Add(data);
            return true;
        }

        /// <summary>
        /// Indexes the bag list directly rather than by pos; an out-of-range index returns null,
        /// the default for the class type T.
        /// </summary>
        public T GetInBagByIdx(int idxInBag)
        {
            if (idxInBag >= 0 && idxInBag < containers[(int)EContainerType.Bag].Count)
            {
                return containers[(int)EContainerType.Bag][idxInBag];
            }
            return default(T);
        }

        /// <summary>
        /// Exchanges container and pos of two records. If they share a container, only pos changes
        /// and list order stays as it was. If not, each is removed from the other's old list and
        /// appended to its new one. Both are then passed to the update delegate.
        /// </summary>
        public void SwapPos(T d1, T d2)
        {
            EContainerType container_type = d1.container_type;
            d1.container_type = d2.container_type;
            d2.container_type = container_type;
            int pos = d1.pos;
            d1.pos = d2.pos;
            d2.pos = pos;
            if (d1.container_type != d2.container_type)
            {
                containers[(int)d1.container_type].Remove(d2);
                containers[(int)d2.container_type].Remove(d1);
                containers[(int)d1.container_type].Add(d1);
                containers[(int)d2.container_type].Add(d2);
            }
            UpdateItemToDB(d1);
            UpdateItemToDB(d2);
        }

        /// <summary>
        /// Moving to another container appends d to the end of the target list while pos becomes
        /// newPos, so list index and pos can differ until sorted. Other records are not shifted and
        /// nothing checks that newPos is free.
        /// </summary>
        public void SetPos(T d, EContainerType con, int newPos)
        {
            if (d.container_type == con)
            {
                d.pos = newPos;
            }
            else
            {
                containers[(int)d.container_type].Remove(d);
                d.container_type = con;
                d.pos = newPos;
                containers[(int)d.container_type].Add(d);
            }
            UpdateItemToDB(d);
        }

        /// <summary>
        /// Same as AddToBag for any container: duplicate guids return false, otherwise pos is the
        /// old list count.
        /// </summary>
        public bool AddToContainer(T data, EContainerType con)
        {
            if (table.ContainsKey(data.guid))
            {
                return false;
            }
            table[data.guid] = data;
            data.container_type = con;
            data.pos = containers[(int)con].Count;
            containers[(int)con].Add(data);
            return true;
        }

        /// <summary>
        /// Returns the removed record, or null for an unknown guid; no saver delegate is called.
        /// </summary>
        public T RemoveByGuid(string guid)
        {
            T t = Find(guid);
            if (t != null)
            {
                containers[(int)t.container_type].Remove(t);
                table.Remove(t.guid);
            }
            return t;
        }

        /// <summary>
        /// An existing entry with d's guid stays the same object, takes d's values through Clone
        /// and changes lists if its container changed. An unknown guid is added as d itself, with
        /// pos reset to the end of its container. No saver delegate runs.
        /// </summary>
        public void UpdateItem(T d)
        {
            T t = Find(d.guid);
            if (t != null)
            {
                EContainerType container_type = t.container_type;
                t.Clone(d);
                if (t.container_type != container_type)
                {
                    containers[(int)container_type].Remove(t);
                    containers[(int)t.container_type].Add(t);
                }
            }
            else
            {
                AddToContainer(d, d.container_type);
            }
        }

        public T Find(string guid)
        {
            if (table.ContainsKey(guid))
            {
                return table[guid];
            }
            return default(T);
        }

        /// <summary>
        /// Linear search of the bag in list order using the GetId override; the first match wins.
        /// </summary>
        public T FindInBagById(int id)
        {
            foreach (T t in containers[(int)EContainerType.Bag])
            {
                if (t.GetId() == id)
                {
                    return t;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Searches the container at list index 1 with the same first-match rule.
        /// </summary>
        public T FindInStoreById(int id)
        {
            foreach (T t in containers[1])
            {
                if (t.GetId() == id)
                {
                    return t;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Distinct GetIdInHandbook values over all records in every container.
        /// </summary>
        public HashSet<int> GetHandbook()
        {
            HashSet<int> hashSet = new HashSet<int>();
            foreach (T t in table.Values)
            {
                if (!hashSet.Contains(t.GetIdInHandbook()))
                {
                    hashSet.Add(t.GetIdInHandbook());
                }
            }
            return hashSet;
        }

        /// <summary>
        /// First record in dictionary order that satisfies func, or null.
        /// </summary>
        public T Find(FindFunc func)
        {
            foreach (T t in table.Values)
            {
                if (func(t))
                {
                    return t;
                }
            }
            return default(T);
        }

        public void Traversal(TraversalFunc func)
        {
            foreach (T t in table.Values)
            {
                func(t);
            }
        }

        public delegate bool FindFunc(T t);

        public delegate void TraversalFunc(T t);
    }
}
