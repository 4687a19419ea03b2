/*
 * Drives its owner along a list of grid cells, one neighbouring cell at a time. The controller
 * hands the owner the cell at curIdx through WantMoveTo. When the owner reports reaching a cell,
 * OnEntityReachedGrid advances curIdx according to loopMode and forward, then issues the next
 * cell. While paused nothing is issued; Pause(false) resumes, and the heartbeat reissues the
 * current cell every 0.3 seconds while the owner stands still.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace PokeMon
{
    public class EntityMoveOnPath : EntityMoveCtrl
    {
        private Boolean forward = true;
        public List<GridPos> gridList = new List<GridPos>(); // path
        private int curIdx = 0; // from 0 to gridList.Count -1
        public int loopMode = 2; // 0:loop in sequence 1:forward and backward 2:don't loop

        /// <summary>
        /// Facing applied at the end of a non-looping path; a negative value keeps whatever facing
        /// the last step left.
        /// </summary>
        private int finalFaceDir = -1;

        public int CountStep() { return this.gridList.Count;}

        override public void FromJsonData(JsonData jData)
        {
            // pts is a flat array of x,y pairs, so [3,4,3,5] gives (3,4) then (3,5). Points are
            // appended to gridList without clearing it.
            base.FromJsonData(jData);
            curIdx = (int)jData["idx"];
            loopMode = (int)jData["lp"];
            forward = ((int)jData["fw"] == 0 ? false : true);
            for (int i = 0; i < jData["pts"].Count; i++ )
            {
                GridPos gp = new GridPos();
                gp.x = (int)jData["pts"][i];
                i++;
                gp.y = (int)jData["pts"][i];
                gridList.Add(gp);
            }
        }

        override public JsonData ToJsonData()
        {
            JsonData jData = base.ToJsonData();
            jData["idx"] = curIdx;
            jData["lp"] = loopMode;
            jData["fw"] = forward ? 1 : 0;
            JsonData jPath = new JsonData();
            jPath.SetJsonType(JsonType.Array);
            foreach (GridPos gp in gridList)
            {
                jPath.Add(gp.x);
                jPath.Add(gp.y);
            }
            jData["pts"] = jPath;
            return jData;
        }

        public GridPos LastPoint
        {
            get
            {
                // Returns the owner's current cell when the path is empty.
                if (gridList.Count == 0)
                {
                    return owner.pos.grid;
                }
                return gridList[gridList.Count-1];
            }
        }

        public void SetPath(PathInMap pathMove, int lMode)
        {
            // Appends through AddPathPoint, so gaps in the stored path are filled and consecutive
            // duplicates are dropped. Existing points are kept and the index restarts at 0.
            for (int i = 0; i < pathMove.points.Count; i++)
            {
                AddPathPoint(pathMove.points[i]);
            }    
            curIdx = 0;
            this.loopMode = lMode;
        }

        public void ResetPath()
        {
            gridList.Clear();
            curIdx = 0;
        }

        public EntityMoveOnPath To(int xx, int yy)
        {
            return AddPathPoint(xx, yy);
        }

        public void FaceTo(int dir)
        {
            finalFaceDir = dir;
        }


        public EntityMoveOnPath AddPathPoint(GridPos pos)
        {
            return AddPathPoint(pos.x, pos.y);
        }
        public virtual EntityMoveOnPath AddPathPoint(int xx, int yy)
        {
            // Keeps the list a chain of neighbouring cells. A repeat of the last point is dropped
            // and a point at distance 1 is appended. Any other point is reached by stepping along
            // y first and then x, without checking obstacles: from (2,2) to (4,5) adds (2,3),
            // (2,4), (2,5), (3,5), (4,5).
            if (gridList.Count == 0)
            {
                gridList.Add(new GridPos(xx, yy));
                return this;
            }

            GridPos gpLast = gridList[gridList.Count - 1];
            GridPos gpNext = new GridPos(xx, yy);
            if (gpNext == gpLast) return this;

            if (GridPos.Distance(gpLast, gpNext) == 1)
            {
                gridList.Add(gpNext);
                return this;
            }

            // not one grid away, just ignore the obstackle
            Int32 yyy = gpLast.y;
            Int32 xxx = gpLast.x;
            while (yyy < gpNext.y)
            {
                yyy ++;
                gridList.Add(new GridPos(xxx, yyy));
            }
            while (yyy > gpNext.y)
            {
                yyy --;
                gridList.Add(new GridPos(xxx, yyy));
            }
            while ( xxx< gpNext.x)
            {
                xxx ++;
                gridList.Add(new GridPos(xxx, yyy));
            }
            while ( xxx > gpNext.x)
            {
                xxx --;
                gridList.Add(new GridPos(xxx, yyy));
            }
            return this;
        }

        public override void OnInit()
        {
            base.OnInit();

            // A non-positive speed is replaced with 32 so the owner can move. If the owner already
            // stands on the current cell, or the index is past the end, the cell counts as reached
            // and the index advances; otherwise the owner is sent toward it.
            if (owner.move.moveSpeed <= 0)
            {
                owner.move.moveSpeed = 32;
            }

            if(gridList.Count > 0)
            {
                if ( curIdx >= gridList.Count || owner.pos.grid == gridList[curIdx])
                {
                    OnEntityReachedGrid();
                }
                else
                {
                    owner.WantMoveTo(gridList[curIdx]);
                }
            }
        }

        /// <summary>
        /// Advances the index after each grid is reached. Forward at the end: mode 1 turns back
        /// toward the grid before the last, mode 0 wraps to 0, any other mode pauses. Backward at
        /// index 0 or below turns forward again.
        /// </summary>
        public override void OnEntityReachedGrid()
        {
            base.OnEntityReachedGrid();
            if ( forward)
            {
                curIdx ++;
                if(curIdx >= gridList.Count)
                {
                    // reached the end of path
                    if( loopMode == 1)
                    {
                        forward = !forward;
                        // The index goes back to the grid before the last one, so the walker turns
                        // back; a path of two grids or fewer simply restarts from index 0.
                        curIdx -= 2;
                        if (curIdx <= 0)
                        {
                            forward = true;
                            curIdx = 0;
                        }
                    }
                    else if (loopMode == 0)
                    {
                        curIdx = 0;
                    }
                    else
                    {
                        Pause(true);

                        if (finalFaceDir >= 0)
                        {
                            owner.move.faceDir = finalFaceDir;
                        }
                        owner.OnMoveOnPathReachedEnd();
                    }
                }
            }
            else
            {
                // Walking back along five cells, reaching cell 1 drops curIdx to 0, which switches
                // to forward and sends the owner to cell 0.
                curIdx--;
                if(curIdx <= 0)
                {
                    forward = !forward;
                    curIdx =0;
                }
            }

            // Nothing is issued once paused, which is how a finished non-looping path stays still.
            if (paused == 0 && curIdx < gridList.Count)
            {
                owner.WantMoveTo(gridList[curIdx]);
            }
        }

        public override void OnHeartBeat(int msDelta)
        {
            base.OnHeartBeat(msDelta);
            // Retries only while the owner stands still, at most once every 0.3 seconds, so a step
            // the owner refused earlier is attempted again.
            if(owner != null && owner.move.gridNext == owner.pos.grid)
            {
                if((DateTime.Now - dtStateStart).TotalSeconds > 0.3f)
                {
                    dtStateStart = DateTime.Now;
                    if (paused == 0 && curIdx < gridList.Count)
                    {
                        owner.WantMoveTo(gridList[curIdx]);
                    }
                }
            }
        }

        public override void Pause(bool bPause)
        {
            base.Pause(bPause);
            // Resuming re-synchronizes: standing on the current cell advances the index, otherwise
            // the owner is sent to it. An empty path runs OnEntityReachedGrid once, which in the
            // non-looping mode pauses again and reports the end straight away.
            if ( paused == 0)
            {
                if(curIdx < gridList.Count)
                {
                    if(owner.pos.grid == gridList[curIdx])
                    {
                        OnEntityReachedGrid();
                    }
                    else
                    {
                        owner.WantMoveTo(gridList[curIdx]);
                    }
                }
                else if (gridList.Count == 0)
                {
                    OnEntityReachedGrid();
                }
            }
        }
    }

}
