/*
 * Tracks, per item id, when an item was recorded and when the player first viewed it, through
 * Item_History records held by the base manager. An item counts as new while it has no record or
 * its view time vt is still 0. AddItem records an item as unseen, and SetItemViewTime stamps vt
 * once.
 */
using LitJson;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PokeMon
{
    public class ItemHistoryMgr : RoleObjDataMgr<Item_History>
    {
        public bool ItemIsNew(int item_id)
        {
            Item_History history = this.FindById(item_id);
            if (history != null)
            {
                return history.vt == 0;
            }
            return true;
        }

        public void SetItemViewTime(int item_id)
        {
            Item_History history = this.FindById(item_id);
            if (history == null)
            {
                history = new Item_History();
                history.id = item_id;
                history.dt = Timer.TimestampNow();
                history.vt = Timer.TimestampNow();
                this.AddData(history);
            }
            else if (history.vt == 0)
            {
                history.vt = Timer.TimestampNow();
                this.UpdateData(history);
            }
        }

        public void AddItem(int item_id)
        {
            Item_History history = this.FindById(item_id);
            if (history == null)
            {
                history = new Item_History();
                history.id = item_id;
                // dt and vt stay 0 here, so the item reports as new until SetItemViewTime runs.
                this.AddData(history);
            }
        }
    }
}
