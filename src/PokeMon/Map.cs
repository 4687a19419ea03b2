using System;
using System.Collections.Generic;
using SLua;

namespace PokeMon
{
    /// <summary>
    /// A map's grid side: its static info (with the zd grid loaded by MapInfo.LoadMapData), the
    /// server's save data, the occupancy rules entities consult when stepping, and path finding over
    /// the walkable grid.
    /// </summary>
    [CustomLuaClass]
    public class Map
    {
        public MapInfo info;
        public MapData saveData;

        /// <summary>
        /// One node per cell, index x + y * width, built from the zd grid by BuildPathMesh; null
        /// until built.
        /// </summary>
        public PathFindingGrid[] pathMesh;
        private int meshWidth;
        private int meshHeight;

        public Map()
        {
        }

        /// <summary>
        /// Builds the path mesh from the map's current zd grid.
        /// </summary>
        public void BuildPathMesh()
        {
            meshWidth = info.width;
            meshHeight = info.height;
            pathMesh = new PathFindingGrid[meshWidth * meshHeight];
            for (int y = 0; y < meshHeight; y++)
            {
                for (int x = 0; x < meshWidth; x++)
                {
                    pathMesh[x + y * meshWidth] = new PathFindingGrid(x, y, info.GetZdAt(x, y));
                }
            }
        }

        /// <summary>
        /// The base map only keeps entities inside its bounds; MapProxy adds the blocking by NPCs,
        /// areas, objects and pick points.
        /// </summary>
        public virtual bool GridReachableForEntity(GridPos grid, Entity ent)
        {
            return info.GridInMap(grid);
        }

        /// <summary>
        /// The base map holds nothing that pins an entity to its grid.
        /// </summary>
        public virtual bool CanEntityLeaveGrid(GridPos grid, Entity ent)
        {
            return true;
        }

        private class PathStep
        {
            public int idx;
            public int h;
            public int g;
            public int viaIdx = -1; // slide tile passed over on the way into idx
            public PathStep parent;
        }

        /// <summary>
        /// A* over the 4-neighbour grid from (xFrom,yFrom) to (xTo,yTo), stepping by the same tile
        /// rules as Entity.TestMoveStateChange (including the height class pos.h the entity carries
        /// along, and slides that carry it one grid further). The path starts with the start grid and
        /// ends with the goal, each grid next to the one before except after a slide tile. Returns
        /// null when the goal can't be reached.
        /// </summary>
        public List<PathFindingGrid> FindPathFor(Entity ent, Int32 xFrom, Int32 yFrom, Int32 xTo, Int32 yTo)
        {
            if (pathMesh == null || meshWidth != info.width || meshHeight != info.height)
            {
                BuildPathMesh();
            }
            if (!info.GridInMap(new GridPos(xFrom, yFrom)) || !info.GridInMap(new GridPos(xTo, yTo)))
            {
                return null;
            }

            int goalIdx = xTo + yTo * meshWidth;
            PathStep start = new PathStep();
            start.idx = xFrom + yFrom * meshWidth;
            start.h = ent.pos.h;
            start.g = 0;

            PriorityQueue<PathStep, int> open = new PriorityQueue<PathStep, int>();
            Dictionary<long, int> bestG = new Dictionary<long, int>();
            HashSet<long> closed = new HashSet<long>();
            open.Enqueue(start, Heuristic(start.idx, xTo, yTo));
            bestG[StateKey(start.idx, start.h)] = 0;

            while (open.Count > 0)
            {
                PathStep cur = open.Dequeue();
                long curKey = StateKey(cur.idx, cur.h);
                if (closed.Contains(curKey))
                {
                    continue;
                }
                closed.Add(curKey);

                if (cur.idx == goalIdx)
                {
                    return BuildPath(cur);
                }

                PathFindingGrid from = pathMesh[cur.idx];
                GridPos gridFrom = new GridPos(from.x, from.y);
                if (!CanEntityLeaveGrid(gridFrom, ent))
                {
                    continue;
                }
                for (int dir = 0; dir < 4; dir++)
                {
                    PathStep next = StepFrom(ent, cur, gridFrom, dir);
                    if (next == null)
                    {
                        continue;
                    }
                    long key = StateKey(next.idx, next.h);
                    if (closed.Contains(key))
                    {
                        continue;
                    }
                    int oldG;
                    if (bestG.TryGetValue(key, out oldG) && oldG <= next.g)
                    {
                        continue;
                    }
                    bestG[key] = next.g;
                    open.Enqueue(next, next.g + Heuristic(next.idx, xTo, yTo));
                }
            }
            return null;
        }

        long StateKey(int idx, int h)
        {
            return (long)idx * 1024 + h;
        }

        int Heuristic(int idx, int xTo, int yTo)
        {
            PathFindingGrid n = pathMesh[idx];
            return Math.Abs(n.x - xTo) + Math.Abs(n.y - yTo);
        }

        List<PathFindingGrid> BuildPath(PathStep last)
        {
            List<PathFindingGrid> path = new List<PathFindingGrid>();
            for (PathStep s = last; s != null; s = s.parent)
            {
                path.Add(pathMesh[s.idx]);
                if (s.viaIdx >= 0)
                {
                    path.Add(pathMesh[s.viaIdx]);
                }
            }
            path.Reverse();
            return path;
        }

        /// <summary>
        /// The step the entity would take from cur in direction dir, following
        /// Entity.TestMoveStateChange for a normal move (moveAct 0); null when it can't be taken.
        /// </summary>
        PathStep StepFrom(Entity ent, PathStep cur, GridPos gridFrom, int dir)
        {
            GridPos gridTo = gridFrom.GetPosAt(dir, 1);
            if (!info.GridInMap(gridTo))
            {
                return null;
            }
            int zdOld = pathMesh[cur.idx].zd;
            int zdNext = info.GetZdAt(gridTo);
            int h = cur.h;
            int toIdx = gridTo.x + gridTo.y * meshWidth;

            PathStep step = new PathStep();
            step.parent = cur;
            step.g = cur.g + 1;
            step.idx = toIdx;

            if (zdNext == (int)EWalkable.V1)
            {
                return null;
            }
            if (zdNext == zdOld || zdNext == 0 || zdOld == 0)
            {
                if (!GridReachableForEntity(gridTo, ent))
                {
                    return null;
                }
                if (zdOld == 0)
                {
                    h = zdNext;
                }
                if (zdNext == (int)EWalkable.V3 || zdNext == (int)EWalkable.V5 || zdNext == (int)EWalkable.V6 || zdNext == (int)EWalkable.V14)
                {
                    h = zdNext;
                }
                step.h = h;
                return step;
            }

            bool ok = false;
            switch ((EWalkable)zdNext)
            {
                case EWalkable.V2: // water
                    ok = (h == zdNext) && GridReachableForEntity(gridTo, ent);
                    break;
                case EWalkable.V3: // land
                    if (zdOld == (int)EWalkable.V2 || h == zdNext)
                    {
                        ok = GridReachableForEntity(gridTo, ent);
                        h = zdNext;
                    }
                    break;
                case EWalkable.V4: // side
                case EWalkable.V13: // reside
                    ok = GridReachableForEntity(gridTo, ent);
                    break;
                case EWalkable.V5: // cave
                case EWalkable.V6: // grass
                case EWalkable.V14: // ice
                    ok = (h == zdNext) && GridReachableForEntity(gridTo, ent);
                    break;
                case EWalkable.V7: // slide down
                case EWalkable.V8: // slide up
                case EWalkable.V9: // slide right
                case EWalkable.V10: // slide left
                    {
                        bool canSlide = (zdNext == (int)EWalkable.V7 && dir == (int)EDir.Down)
                            || (zdNext == (int)EWalkable.V8 && dir == (int)EDir.Up)
                            || (zdNext == (int)EWalkable.V9 && dir == (int)EDir.Right)
                            || (zdNext == (int)EWalkable.V10 && dir == (int)EDir.Left);
                        if (canSlide)
                        {
                            // the slide carries the entity one grid further
                            GridPos gridLand = gridTo.GetPosAt(dir, 1);
                            int zdLand = info.GetZdAt(gridLand);
                            if (info.GridInMap(gridLand) && (zdLand == 0 || zdLand == zdOld))
                            {
                                step.viaIdx = toIdx;
                                step.idx = gridLand.x + gridLand.y * meshWidth;
                                step.g = cur.g + 2;
                                ok = true;
                            }
                        }
                    }
                    break;
                case EWalkable.V11: // bridge enter
                    ok = (h == (int)EWalkable.V5);
                    break;
                case EWalkable.V12: // bridge leave
                    ok = (h == (int)EWalkable.V3);
                    break;
            }
            if (!ok)
            {
                return null;
            }
            step.h = h;
            return step;
        }
    }
}
