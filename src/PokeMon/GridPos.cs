/*
 * Holds an integer grid cell exposed to Lua, with value equality, ordering, distance,
 * facing-direction and JSON helpers. Equality compares x and y, and the hash comes from the "x,y"
 * text, so equal positions hash alike and work as dictionary keys. Ordering is by x first, then y.
 * CalcFaceDir and GetPosAt share the EDir directions, where Up lowers y and Down raises it.
 */
using UnityEngine;
using System;
using SLua;

namespace PokeMon
{ 
    [CustomLuaClass]
    public class GridPos
    {
        public int x;
        public int y;
        /// <summary>
        /// zero is one shared instance, so writing its fields or calling Copy on it changes what
        /// every reader of GridPos.zero sees.
        /// </summary>
        public static GridPos zero = new GridPos(0, 0);

        public GridPos(int xx, int yy)
        {
            x = xx;
            y = yy;
        }


        public GridPos()
        {
        }

        public void Copy(GridPos pos)
        {
            x = pos.x;
            y = pos.y;
        }
        public GridPos Clone()
        {
            return new GridPos(x, y);
        }

        public override bool Equals(System.Object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter is not a GridPos return false.
            if (obj.GetType() != typeof(GridPos))
                return false;

            GridPos p = (GridPos)obj; 
            // Uses the overloaded == below, which compares coordinates, not references.
            return (this == p);
        }
        public override int GetHashCode()
        {
            // Hashes the "x,y" text, e.g. (3,-2) hashes "3,-2", so the hash agrees with Equals.
            return ToString().GetHashCode();
        }
        public override string ToString()
        {
            return (x).ToString() + "," + (y).ToString();
        }

        public static bool operator ==(GridPos left, GridPos right)
        {
            // ReferenceEquals is used so the null checks don't recurse into this operator, and a
            // null side never gets dereferenced.
            if (ReferenceEquals(left, null) && ReferenceEquals(right, null)) return true;
            if (ReferenceEquals(left, null) && !ReferenceEquals(right, null)) return false;
            if (ReferenceEquals(right, null) && !ReferenceEquals(left, null)) return false;
            return left.x == right.x && left.y == right.y;
        }


        public static bool operator !=(GridPos left, GridPos right)
        {
            return !(left == right);
        }
        public static bool operator <(GridPos left, GridPos right)
        {
            // Lexicographic: x decides and y only breaks ties, so (1,5) < (2,0) is true, and equal
            // positions give false.
            if (left.x < right.x) return true;
            if (left.x > right.x) return false;
            if (left.y < right.y) return true;
            if (left.y > right.y) return false;
            return false;
        }
        public static bool operator >(GridPos left, GridPos right)
        {
            // Equal positions must be excluded first, because < is false for them and !(left <
            // right) alone would call them greater.
            if (left == right) return false;
            return !(left < right);
        }
        public static int Distance(GridPos p1, GridPos p2)
        {
            // Chebyshev distance, where a diagonal step counts as one: (0,0) to (3,1) is 3.
            return Math.Max( Math.Abs(p1.x - p2.x) , Math.Abs(p1.y - p2.y)); 
        }
        public int Distance(GridPos p2)
        {
            return Distance(this, p2);
        }

        public void FromJsonData(LitJson.JsonData jData)
        {
            x = (int)jData["x"];
            y = (int)jData["y"];
        }

        public LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData jData = new LitJson.JsonData();
            jData["x"] = x;
            jData["y"] = y;
            return jData;
        }
        public int GetDirTo(GridPos to) { 
            return CalcFaceDir(this, to);
        }

        public static int CalcFaceDir(GridPos from, GridPos to)
        {
            // Ties go to the vertical axis, so (0,0) to (2,2) faces Down. A target on the same
            // cell falls through both inner checks to Down.
            if (Math.Abs(from.x - to.x) <= Math.Abs(from.y - to.y))
            {
                if (from.y < to.y)
                    return (int)EDir.Down;
                else if (from.y > to.y)
                    return (int)EDir.Up;
            }
            else
            {
                if (from.x > to.x)
                    return (int)EDir.Left;
                else if (from.x < to.x)
                    return (int)EDir.Right;
            }
            return (int)EDir.Down;
        }
        public GridPos GetPosAt(int dir , int distance)
        {
            return GetPosAt((EDir)dir, distance);
         }
        public GridPos GetPosAt(EDir dir, int distance)
        {
            // Works on a clone so this position is unchanged, and a direction not listed returns
            // an equal copy.
            GridPos ret = Clone();
            switch (dir)
            {
                case EDir.Up:
                    ret.y -= distance;
                    break;
                case EDir.Right:
                    ret.x += distance;
                    break;
                case EDir.Down:
                    ret.y += distance;
                    break;
                case EDir.Left:
                    ret.x -= distance;
                    break;
            }
            return ret;
        }
    }

}
