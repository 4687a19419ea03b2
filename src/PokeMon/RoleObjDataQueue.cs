/*
 * Keeps RoleObjData records as a first-in-first-out list ordered by id, with ids handed out by the
 * nextId counter. Loading raises nextId above every loaded id and sorts by id, so the front holds
 * the smallest id. PushBack stamps the next id and the owner's UID. PopFront takes from the front,
 * and both notify any owner.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    public class RoleObjDataQueue<T>: JsonableData where T: RoleObjData, new()
    {
        ISqlDataOwner owner;
        public List<T> queue = new List<T>();
        public int nextId = 1;
        public RoleObjDataQueue(){}
        public int Count { get { return queue.Count; } }

        public virtual void SetOwner(ISqlDataOwner o)
        {
            owner = o;
        }
        public ISqlDataOwner GetOwner()
        {
            return owner;
        }
        public void FromJsonData(JsonData json)
        {
            for (int ii = 0; ii < json.Count; ++ii)
            {
                T dOne = new T();
                dOne.FromJsonData(json[ii]);
                queue.Add(dOne);

                // Loaded ids 3 and 9 leave nextId at 10, so later pushes never reuse a loaded id.
                // nextId only ever rises here.
                if (dOne.id >= nextId)
                    nextId = dOne.id + 1;
            }
            // Sorting by id puts the smallest id at index 0, which GetData and PopFront treat as
            // the front.
            queue.Sort((T left, T right) => { return left.id - right.id; });
        }
        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData.SetJsonType(JsonType.Array);
            foreach (var d in queue)
                jData.Add(d.ToJsonData());
            return jData;
        }

        public void PushBack(T data)
        {
            // Any id the caller set is overwritten, so ids come only from this counter.
            data.id = nextId++;
            queue.Add(data);
            if (owner != null)
            {
                data.uid = owner.GetUID();
                owner.OnDataNew(data);
            }
        }
        public T GetData()
        {
            if (queue.Count > 0) return queue[0];
            return null;
        }
        public T PopFront()
        {
            T data = null;
            if (queue.Count > 0)
            {
                data = queue[0];
                queue.RemoveAt(0);
                if (owner != null)
                {
                    // Unlike RoleObjDataMgr.RemoveData, dt is not set to -1 before the owner is
                    // told.
                    owner.OnDataRemove(data);
                }
            }
            return data;
        }
        public T GetBackData()
        {
            if (queue.Count > 0) return queue[queue.Count -1];
            return null;
        }        
    }
}
