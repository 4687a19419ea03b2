/*
 * Manages one owner's RoleObjData records in a dictionary keyed by id and reports each change to
 * an optional ISqlDataOwner given through SetOwner. Added records get the owner's UID before
 * OnDataNew. Removed ones get dt -1 before OnDataRemove, so DelTest and persistence see them as
 * deleted. ReplaceData merges an incoming record into the stored one. JSON is an array of each
 * record's JSON.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    public class RoleObjDataMgr<T>: JsonableData where T: RoleObjData, new()
    {
        ISqlDataOwner owner;
        public Dictionary<int, T> table = new Dictionary<int, T>();
        public  DateTime dtUpdate = DateTime.Now;
        public RoleObjDataMgr(){}

        public virtual void SetOwner(ISqlDataOwner o)
        {
            owner = o;
        }
        public ISqlDataOwner GetOwner()
        {
            return owner;
        }

        public int GetOwnerUID()
        {
            // Needs an owner, because with none set this dereferences null and throws.
            return owner.GetUID();
        }


        public virtual void FromJsonData(JsonData json)
        {
            for (int ii = 0; ii < json.Count; ++ii)
            {
                T dOne = new T();
                dOne.FromJsonData(json[ii]);
                // A duplicate id throws here, and loading neither notifies the owner nor restamps
                // uid.
                table.Add(dOne.id, dOne);
            }
        }
        public virtual JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData.SetJsonType(JsonType.Array);
            foreach (var d in table.Values)
                jData.Add(d.ToJsonData());
            return jData;
        }

        public delegate bool FindFunc(T data);
        public T AddData(T data)
        {
            // A duplicate id returns null and leaves the stored record untouched, with no owner
            // call.
            if (table.ContainsKey(data.id))
                return null;

            table.Add(data.id, data);
            if (owner != null)
            {
                data.uid = owner.GetUID();                
                owner.OnDataNew(data);
            }
            return data;
        }
        public bool RemoveData(int id)
        {
            if (table.ContainsKey(id))
            {
                T old = table[id];
                // dt is set to -1 before notifying, so the owner receives the record already
                // marked deleted.
                old.dt = -1;
                table.Remove(id);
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
            if (table.ContainsKey(data.id))
            {
                data.dt = -1;
                table.Remove(data.id);
                if (owner != null)
                {
                    owner.OnDataRemove(data);
                }
                return true;
            }
            return false;
        }
        public T FindById(int id)
        {
            if (table.ContainsKey(id))
                return table[id];
            return null;
        }

        public T FindData(FindFunc func)
        {
            foreach (var d in table.Values)
            {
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
            // An unknown id is added. A known id whose incoming record has dt < 0 removes the
            // stored one. Otherwise every field, dt and uid included, is copied in place through
            // JSON, and uid is then restamped.
            T old = FindById(data.id);
            if (old == null)
                this.AddData(data);
            else if (data.DelTest())
                this.RemoveData(old);
            else
            {
                old.FromJsonData(data.ToJsonData());
                if (owner != null)
                {
                    old.uid = owner.GetUID();
                    owner.OnDataUpdate(old);
                }                
            }
        }

        /// <summary>
        /// Each record is reported removed before the dictionary is emptied, but unlike RemoveData
        /// its dt is left unchanged.
        /// </summary>
        public void Clear()
        {
            if (owner != null)
            {
                foreach (T data in table.Values)
                {
                    owner.OnDataRemove(data);
                }                
            }
            table.Clear();
        }
    }
}
