/*
 * Keeps a guid-keyed dictionary of GuidObjData records and reports each add, remove and change to
 * an optional ISqlDataOwner. When owner is set, new and replaced records get the owner's UID
 * before the owner is told through OnDataNew or OnDataUpdate, and removals go through
 * OnDataRemove. Without an owner the table changes with no notice. JSON is an array of each
 * record's own JSON.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    public class GuidObjDataMgr<T> : JsonableData where T : GuidObjData, new()
    {
        public ISqlDataOwner owner;
        public Dictionary<string, T> table = new Dictionary<string, T>(); 
        public GuidObjDataMgr()
        {
        }

        public void FromJsonData(JsonData json)
        {
            for (int ii = 0; ii < json.Count; ++ii)
            {
                T dOne = new T();
                dOne.FromJsonData(json[ii]);
                // A duplicate guid in the input throws from Dictionary.Add, and loading neither
                // notifies the owner nor restamps uid.
                table.Add(dOne.guid, dOne);
            }
        }
        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData.SetJsonType(JsonType.Array);
            foreach (var d in table.Values)
                jData.Add(d.ToJsonData());
            return jData;
        }

        public delegate bool FindFunc(T data);
        public void AddData(T data)
        {
            // Inserted before the uid is stamped, so a duplicate guid throws before the owner is
            // told anything.
            table.Add(data.guid, data);
            if (owner != null)
            {
                data.uid = owner.GetUID();
                owner.OnDataNew(data);
            }
        }
        public bool RemoveData(string guid)
        {
            // Returns false and notifies nobody when the guid is absent, so the owner hears only
            // of real removals.
            if (table.ContainsKey(guid))
            {
                T old = table[guid];
                table.Remove(guid);
                if (owner != null)
                {
                    owner.OnDataRemove(old);
                }
                return true;
            }
            return false;
        }
        public bool RemoveData(T data)
        {
            if (table.ContainsKey(data.guid))
            {
                table.Remove(data.guid);
                if (owner != null)
                {
                    owner.OnDataRemove(data);
                }
                return true;
            }
            return false;
        }
        public T FindByGuid(string guid)
        {
            if (table.ContainsKey(guid))
                return table[guid];
            return null;
        }

        public T FindData(FindFunc func)
        {
            foreach (var d in table.Values)
            {
                // Returns the first match in dictionary enumeration order, or null if none
                // matches.
                if (func(d))
                    return d;
            }
            return null;
        }
        //遍历所有对象
        public delegate void TraversalFunc(T data);
        public void DoEach(TraversalFunc doEachFunc)
        {
            foreach (var d in table.Values)
                doEachFunc(d);
        }

        //当对象下的某个对象改变时，调用
        public void UpdateData(T data)
        {
            if (owner != null)
            {
                owner.OnDataUpdate(data);
            }
        }

        public void ReplaceData(T data)
        {
            // An unknown guid is added. A known guid whose incoming record has uid 0 is removed.
            // Otherwise the stored object is kept and its fields are overwritten through a JSON
            // round trip, so references held elsewhere stay valid.
            T old = FindByGuid(data.guid);
            if (old == null)
                this.AddData(data);
            else if (data.DelTest())
                this.RemoveData(old);
            else
            {
                old.FromJsonData(data.ToJsonData());
                if (owner != null)
                {
                    // The JSON copy just overwrote uid with the incoming record's value, so it is
                    // stamped again from the owner.
                    old.uid = owner.GetUID();
                    owner.OnDataUpdate(old);
                }
            }
        }
    }
}
