/*
 * A map object whose look, blocking and interaction all come from its property set. Its pixel
 * positions add a display offset to the entity position.
 */
using UnityEngine;
using LitJson;
using SLua;

namespace PokeMon
{
    [CustomLuaClass]
    public class MapObjProxy : EntityProxy
    {
        public MapObjProxy()
        {
        }

        public string res
        {
            get { return this.propMgr.GetProp("res"); }
        }

        public int zd
        {
            get { return this.propMgr.GetPropInt("zd"); }
        }

        public int state
        {
            get { return this.propMgr.GetPropInt("state"); }
        }
        public int interactive
        {
            get { return this.propMgr.GetPropInt("skill"); }
        }

        //提供显示时微调
        public virtual Vector3 GetSeek()
        {
            // The offset negates se_x and se_y and adds a fixed shift, so se_x 4 and se_y 10 give
            // (-20, 18, 0).
            return new Vector3(-this.propMgr.GetPropInt("se_x") - 16, -this.propMgr.GetPropInt("se_y") + 28, 0);
        }

        public override Vector3 GetPixelPos()
        {
            return base.GetPixelPos() + this.GetSeek();
        }

        public override Vector3 GetNextPos()
        {
            return base.GetNextPos() + this.GetSeek();
        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            this.propMgr.FromJsonData(jData["prop"]);
            // The change callback is attached only after the first property load.
            this.propMgr.afterSetProp = this.OnPropChanged;
        }

        public int GetInteractive(EDir dir)
        {
            // No skill means no interaction. A positive "jh_" value for the given direction, such
            // as jh_2, blocks interaction from that side.
            if (interactive == 0)
            {
                return 0;
            }
            string key = "jh_" + ((int)dir).ToString();
            if (propMgr.GetPropInt(key) > 0)
            {
                return 0;
            }
            return interactive;
        }

        public bool CanRoleEnter(RoleProxy role)
        {
            //zd 是全阻挡 zd1-4是主角朝向阻挡
            if (this.zd > 0)
            {
                return false;
            }
            int dir = GridPos.CalcFaceDir(role.pos.grid, this.pos.grid);
            string key = "zd" + dir.ToString();
            if (propMgr.GetPropInt(key) > 0)
            {
                Debug.LogWarning("obj " + this.id.serial + " " + key);
                return false;
            }

            return true;
        }

    }
}
