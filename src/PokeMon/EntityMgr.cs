using System;
using System.Collections.Generic;

namespace PokeMon
{
    /// <summary>
    /// The entities of one kind on a map (or a role's follow pets), keyed by id.serial.
    /// </summary>
    public class EntityMgr<T> where T : Entity
    {
        /// <summary>
        /// Returning false stops DoEach.
        /// </summary>
        public delegate bool EntityFunc(T ent);

        public Dictionary<int, T> entities = new Dictionary<int, T>();

        /// <summary>
        /// An entity with the same serial replaces the one held.
        /// </summary>
        public void Add(T ent)
        {
            entities[ent.id.serial] = ent;
        }

        public T Find(int serial)
        {
            T ent;
            if (entities.TryGetValue(serial, out ent))
            {
                return ent;
            }
            return null;
        }

        public T Remove(int serial)
        {
            T ent = Find(serial);
            entities.Remove(serial);
            return ent;
        }

        /// <summary>
        /// Runs func on each entity until it returns false. Works on a copy, so func may add or
        /// remove entities.
        /// </summary>
        public void DoEach(EntityFunc func)
        {
            List<T> list = new List<T>(entities.Values);
            foreach (T ent in list)
            {
                if (!func(ent))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The first entity standing on grid, or null.
        /// </summary>
        public T FindByPos(GridPos grid)
        {
            foreach (T ent in entities.Values)
            {
                if (ent.pos.grid == grid)
                {
                    return ent;
                }
            }
            return null;
        }

        public void HeartBeat(int msDelta)
        {
            DoEach((ent) =>
            {
                ent.OnHeartBeat(msDelta);
                return true;
            });
        }
    }
}
