using System;
using System.Collections.Generic;

namespace PokeMon
{
    /// <summary>
    /// A path controller whose points are joined by path finding on the map instead of straight
    /// lines; move_id names the path it was made for.
    /// </summary>
    public class EntityMoveAi : EntityMoveOnPath
    {
        public int move_id;

        /// <summary>
        /// Adds the found path from the last point to (xx,yy). When none is found, the point is
        /// joined by a straight line as EntityMoveOnPath does.
        /// </summary>
        public override EntityMoveOnPath AddPathPoint(int xx, int yy)
        {
            GridPos from = LastPoint;
            if (from.x == xx && from.y == yy)
            {
                return base.AddPathPoint(xx, yy);
            }
            List<PathFindingGrid> grids = owner.FindPath(from.x, from.y, xx, yy);
            if (grids == null || grids.Count == 0)
            {
                return base.AddPathPoint(xx, yy);
            }
            foreach (PathFindingGrid g in grids)
            {
                if (gridList.Count > 0 && gridList[gridList.Count - 1].x == g.x && gridList[gridList.Count - 1].y == g.y)
                {
                    continue;
                }
                gridList.Add(new GridPos(g.x, g.y));
            }
            return this;
        }
    }
}
