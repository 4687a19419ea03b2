/*
 * A rectangular map object spanning width by height grids from its origin. It is drawn at the
 * pixel centre of that rectangle, plus an offset taken from its properties.
 */
using UnityEngine;
using LitJson;

namespace PokeMon
{
    public partial class MapAreaProxy : MapObjProxy
    {
        public int width;
        public int height;

        public MapAreaProxy()
        {
        }

        public bool GridInArea(GridPos pt)
        {
            // Bounds are half-open: origin (10, 5) with width 3 and height 2 covers x 10 to 12 and
            // y 5 to 6.
            return (pt.x >= pos.grid.x
                && pt.x < pos.grid.x + width
                && pt.y >= pos.grid.y
                && pt.y < pos.grid.y + height);
        }

        public override void FromJsonData(JsonData jData)
        {
            base.FromJsonData(jData);
            width = (int)jData["w"];
            height = (int)jData["h"];
        }

        public Vector3 GetAreaCenter()
        {
            // The centre is the midpoint of the pixel positions of the first and last cells.
            Vector3 p1 = EntityProxy.GetPixelPos(this.pos.grid);
            Vector3 p2 = EntityProxy.GetPixelPos(new GridPos(this.pos.grid.x + this.width - 1, this.pos.grid.y + this.height - 1));
            return (p1 + p2) / 2;
        }

        public override Vector3 GetPixelPos()
        {
            return this.GetAreaCenter() + GetSeek();
        }

        public override Vector3 GetNextPos()
        {
            Vector3 p1 = EntityProxy.GetPixelPos(this.move.gridNext);
            Vector3 p2 = EntityProxy.GetPixelPos(new GridPos(this.move.gridNext.x + this.width - 1, this.move.gridNext.y + this.height - 1));
            Vector3 center = (p1 + p2) / 2;
            return center + this.GetSeek();
        }

        public override Vector3 GetSeek()
        {
            // Unlike the MapObjProxy offset, se_x and se_y are used as they are, with no negation
            // and no fixed shift.
            return new Vector3(propMgr.GetPropInt("se_x"), propMgr.GetPropInt("se_y"), 0);
        }
    }
}
