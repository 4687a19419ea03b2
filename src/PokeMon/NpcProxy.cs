/*
 * An NPC on the map whose template id, sorting, shadow, colour, type and interaction values are
 * all read from its property set. It has helpers to set its facing or turn it toward the main
 * role.
 */
using UnityEngine;
using LitJson;
using SLua;

namespace PokeMon
{
    [CustomLuaClass]
    public class NpcProxy : EntityProxy
    {
        public NpcProxy()
        {
        }

        //优先级
        public int sortingOrderDelta
        {
            get { return this.propMgr.GetPropInt("sod"); }
        }

        //是否显示阴影
        public int showShadow
        {
            get { return this.propMgr.GetPropInt("shadow"); }
        }

        //NPC模版ID
        public int npc_id
        {
            get { return this.propMgr.GetPropInt("npc"); }
        }

        //NPC类型
        public int vType
        {
            get { return this.propMgr.GetPropInt("vType"); }
        }

        //获取NPC模版数据
        public NpcBaseInfo infoBase
        {
            // The template lookup uses the "npc" property, so changing that property changes the
            // template returned.
            get { return InfoMgr<NpcBaseInfo>.GetInfo(this.npc_id); }
        }

        //颜色
        public int color
        {
            get { return this.propMgr.GetPropInt("cr"); }
        }
        //Opt
        public int interactiveType
        {
            get { return propMgr.GetPropInt("opt"); }
        }

        public int mineRange
        {
            get { return propMgr.GetPropInt("MineRange"); }
        }

        public override void FromJsonData(JsonData npcData)
        {
            base.FromJsonData(npcData);
            this.propMgr.FromJsonData(npcData["prop"]);
            // The change callback is attached only after the initial property load, as in
            // MapObjProxy.
            this.propMgr.afterSetProp = this.OnPropChanged;
        }

        #region NPC动作相关

        public void SetFaceDir(int dir)
        {
            this.move.faceDir = dir;
        }

        /// <summary>
        /// 面向主角
        /// </summary>
        public void FaceToMainRole()
        {
            // The direction runs from this NPC's current grid to the main role's current grid, not
            // to where either of them is heading.
            int faceDir = this.pos.grid.GetDirTo(WorldProxy.instance.mainRole.pos.grid);
            this.SetFaceDir(faceDir);
        }

        #endregion
    }
}
