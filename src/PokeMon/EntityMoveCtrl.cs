using System;
using LitJson;

namespace PokeMon
{
    /// <summary>
    /// Base of the controllers that drive an entity's movement (Entity.moveCtrl). The owner tells
    /// it about heartbeats, reached grids and move state changes; dtStateStart is when the owner's
    /// move state last changed.
    /// </summary>
    public class EntityMoveCtrl
    {
        public Entity owner;

        /// <summary>
        /// 0 while running, 1 while paused.
        /// </summary>
        public int paused = 0;

        protected DateTime dtStateStart = DateTime.Now;

        public virtual void FromJsonData(JsonData jData)
        {
            paused = (int)jData["paused"];
        }

        public virtual JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData["paused"] = paused;
            return jData;
        }

        /// <summary>
        /// Attaches the controller to its entity and starts it.
        /// </summary>
        public void SetOwner(Entity ent)
        {
            owner = ent;
            OnInit();
        }

        public virtual void OnInit()
        {
            dtStateStart = DateTime.Now;
        }

        public virtual void Pause(bool bPause)
        {
            paused = bPause ? 1 : 0;
            dtStateStart = DateTime.Now;
        }

        public virtual void OnHeartBeat(int msDelta)
        {
        }

        public virtual void OnEntityReachedGrid()
        {
            dtStateStart = DateTime.Now;
        }

        public virtual void OnMoveStateChanged()
        {
            dtStateStart = DateTime.Now;
        }
    }
}
