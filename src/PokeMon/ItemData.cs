/*
 * 背包里面的物品，包含数量
 * 一组id对应一个info，info在整个游戏中只有一个实例
 */
using System;
using LitJson;
using Random = UnityEngine.Random;
using SLua;

namespace PokeMon
{
    /// <summary>
    /// Inventory stack exposed to Lua, where the inherited id selects the item kind and cnt holds
    /// the count. It is stored in the fixed table "item".
    /// </summary>
    [CustomLuaClass]
    public class ItemData : RoleObjData
    {
        //册数
        public int cnt;
        //option
        //没有物品过期，不管了
        ItemInfo _info;
        public ItemData()
        {
        }
        public override string GetTableName()
        {
            return "item";
        }
        public override JsonData ToJsonData()
        {
            JsonData jData = base.ToJsonData();
            jData["cnt"] = cnt;
            return jData;
        }
        public override void FromJsonData(JsonData jsonData)
        {
            base.FromJsonData(jsonData);
            cnt = (int)jsonData["cnt"];
        }
        public override string GetSqlInsert()
        {
            // Appends the count to the base statement, giving e.g. "insert into item set
            // uid=..,id=..,dt=..,cnt=3".
            return base.GetSqlInsert() + string.Format(",cnt={0}",  cnt);
        }
        public override string GetSqlUpdate()
        {
            return base.GetSqlUpdate() + string.Format(",cnt={0}", cnt);
        }

        public ItemInfo info
        {
            get
            {

                // Looked up on first read and cached. A later change of id, e.g. through Create,
                // keeps the earlier info.
                if (_info == null)
                {
                    _info = ItemInfo.GetInfo(id);
                }
                return _info;
            }
            private set { }
        }

        /// <summary>
        /// Always returns true. It sets only id and cnt, leaving uid and dt for the manager or
        /// caller.
        /// </summary>
        public bool Create(int itemId, int count)
        {
            id = itemId;
            cnt = count;
            return true;
        }

    }
}
