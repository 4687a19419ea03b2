/*
 * Models an entity that moves over a grid map one cell at a time. EntityBaseData holds identity,
 * position and movement data, along with JSON conversion and direction helpers. Entity adds the
 * movement state machine, which tracks three cells: pos.grid where the entity stands,
 * move.gridNext the cell it is entering, and gridTarget the cell it wants. The entity is idle when
 * pos.grid equals gridNext. WantMove and WantMoveTo set gridTarget, and when the entity is idle
 * TestMoveStateChange commits a step after checking the map's walkability codes. ReachedNextGrid
 * completes a step and hands control to the attached moveCtrl, which OnHeartBeat also ticks.
 */
using System;
using System.Collections.Generic;
using SLua;


namespace PokeMon
{
    [CustomLuaClass]
    public class EntityBaseData : JsonableData
    {
        public EntityIdData id = new EntityIdData();
        public EntityPosData pos = new EntityPosData();
        public EntityMoveData move = new EntityMoveData();

        public virtual LitJson.JsonData ToJsonData()
        {
            return new LitJson.JsonData
            {
                ["id"] = this.id.ToJsonData(),
                ["pos"] = this.pos.ToJsonData(),
                ["move"] = this.move.ToJsonData()
            };
        }

        public virtual void FromJsonData(LitJson.JsonData jData)
        {
            id.FromJsonData(jData["id"]);
            pos.FromJsonData(jData["pos"]);
            move.FromJsonData(jData["move"]);
        }

        public GridPos GetFacedGrid()
        {
            return pos.grid.GetPosAt(move.faceDir, 1);
        }

        public GridPos GetFacedDistanceGrid(Int32 distance)
        {
            return pos.grid.GetPosAt(move.faceDir, distance);
        }

        /// <summary>
        /// While a step is in progress, the cell being left is the follow spot. When the entity is
        /// idle, it is the cell directly behind the facing direction.
        /// </summary>
        public GridPos GetFollowGrid()
        {
            if (move.gridNext != pos.grid)
            {
                return pos.grid;
            }

            return pos.grid.GetPosAt(GetBackDir(move.faceDir), 1);
        }

        public int GetBackDir(int dir)
        {
            return (int)GetBackDir((EDir)dir);
        }

        public EDir GetBackDir(EDir dir)
        {
            // Finds the opposite direction by adding two modulo four, which assumes four
            // directions numbered 0 to 3: 0 maps to 2, 1 to 3, and 3 to 1.
            return ((EDir)(((int)dir + 2) % 4));
        }

        public int FaceDir() { return move.faceDir; }
    }

    [CustomLuaClass]
    public class Entity : EntityBaseData
    {
        public Map myMap;

        public EntityMoveCtrl moveCtrl;

        public Int32 heart_beat_count = 0;

        /// <summary>
        /// The cell the entity wants to reach; it equals move.gridNext when there is nothing more
        /// to do.
        /// </summary>
        public GridPos gridTarget = new GridPos();

        public virtual void OnHeartBeat(Int32 msDelta)
        {
            // Counts ticks and forwards the elapsed milliseconds to the attached movement
            // controller, if any.
            heart_beat_count++;
            if (moveCtrl != null)
            {
                moveCtrl.OnHeartBeat(msDelta);
            }
        }

        public LitJson.JsonData GetBaseData()
        {
            // Calls EntityBaseData's ToJsonData directly, so fields added by overriding subclasses
            // are left out.
            return base.ToJsonData();
        }

        public String GetJsonString(LitJson.JsonData json, System.String key)
        {
            // Unlike LuaJson.GetString and GetInt, these accessors read the key with no presence
            // check.
            return (String)json[key];
        }

        public Int32 GetJsonInt(LitJson.JsonData json, System.String key)
        {
            return (Int32)json[key];
        }

        public LitJson.JsonData GetJsonData(LitJson.JsonData json, System.String key)
        {
            return json[key];
        }

        ////////////////////////////////

        public void ReachedNextGrid()
        {
            // Completes a step. A controller may choose the next cell through WantMoveTo; without
            // one, a pending gridTarget is retested. If neither moved gridNext off the new
            // position, the entity has stopped, so moving is cleared and a state change is sent.
            pos.grid.Copy(move.gridNext);
            if(moveCtrl != null)
            {
                moveCtrl.OnEntityReachedGrid();
            }
            else if (gridTarget != move.gridNext)
            {
                // idle
                TestMoveStateChange();
            }

            // This subclass hook runs after the next step may already have been committed, but
            // before the stop check.
            OnReachedNextGrid();

            if(pos.grid == move.gridNext)
            {
                // has arrived
                move.moving = false;
                OnMoveStateChanged();
            }
        }

        public virtual void OnReachedNextGrid()
        {
        }

        public virtual void OnMoveOnPathReachedEnd()
        {
        }

        public virtual void OnMoveStateChanged()
        {
            if(moveCtrl != null)
            {
                moveCtrl.OnMoveStateChanged();
            }
        }

        /// <summary>
        /// Slides and spins commit gridTarget directly as the next cell, skipping the walkability
        /// test, and set moveAct to 1 or 3 respectively.
        /// </summary>
        public void SlideTo(GridPos newPos)
        {
            move.moveAct = 1;
            gridTarget.Copy(newPos);
            SetGridNextToTarget();
            OnMoveStateChanged();
        }

        public void SpinTo(GridPos newPos)
        {
            move.moveAct = 3; // spin
            gridTarget.Copy(newPos);
            SetGridNextToTarget();
            OnMoveStateChanged();
        }

        public void WantMove(int dir)
        {
            // A negative dir cancels. The target is one cell from gridNext, not from pos.grid, so
            // a direction given mid-step queues the cell beyond the one being entered; Up
            // decreases y and Down increases it. Values outside the four directions leave the
            // target unchanged. While the entity is busy, ReachedNextGrid picks up the queued
            // target.
            if (dir < 0 )
            {
                CancelWantMove();
                return;
            }

            switch(dir)
            {
                case (int)EDir.Up:
                    gridTarget.x = move.gridNext.x;
                    gridTarget.y = move.gridNext.y - 1;
                    break;
                case (int)EDir.Right:
                    gridTarget.x = move.gridNext.x + 1;
                    gridTarget.y = move.gridNext.y;
                    break;
                case (int)EDir.Down:
                    gridTarget.x = move.gridNext.x;
                    gridTarget.y = move.gridNext.y + 1;
                    break;
                case (int)EDir.Left:
                    gridTarget.x = move.gridNext.x - 1;
                    gridTarget.y = move.gridNext.y;
                    break;
            }
            if(pos.grid == move.gridNext)
            {
                // idle
                TestMoveStateChange();
            }
        }

        public void ForceStop()
        {
            ForceStopAt(move.gridNext);
        }

        public void SetPosTo(int x, int y, int dir)
        {
            move.faceDir = dir;
            ForceStopAt(new GridPos(x, y));
        }

        public void ForceStopAt(GridPos newPos)
        {
            ForceStopAt(newPos, true);
        }

        public void ForceStopAt(GridPos newPos, Boolean notifyClient)
        {
            // Collapses pos.grid, gridNext and gridTarget onto one cell and sets moveAct to idle,
            // which drops any pending step. Passing notifyClient as false skips
            // OnMoveStateChanged.
            if (newPos != move.gridNext)
            {
                move.gridNext.Copy(newPos);
            }
            pos.grid.Copy(move.gridNext);
            gridTarget.Copy(move.gridNext);
            move.moveAct = 0; // idle
            if (notifyClient)
            {
                OnMoveStateChanged();
            }
        }

        /////////////////////////////////
        // Move Control

        public MoveCtrlFollow Follow(Entity who)
        {
            // Each of these builders replaces moveCtrl, so only the most recently built controller
            // drives the entity.
            MoveCtrlFollow follower = new MoveCtrlFollow();
            follower.followEntity = who;
            follower.SetOwner(this);
            moveCtrl = follower;
            return follower;
        }

        public EntityMoveOnPath SetMoveOnPath(Boolean bLoop)
        {
            // A loop value of true gives loopMode 0, otherwise 2. The current cell is seeded as
            // the first path point so the path starts where the entity stands.
            EntityMoveOnPath pathCtrl = new EntityMoveOnPath();
            pathCtrl.SetOwner(this);
            pathCtrl.loopMode = bLoop ? 0 : 2;
            pathCtrl.AddPathPoint(this.pos.grid);
            moveCtrl = pathCtrl;
            return pathCtrl;
        }

        public EntityMoveOnPath MoveTo(Int32 x, Int32 y)
        {
            // Builds a non-looping path from here to (x, y), with AddPathPoint filling in the
            // cells between, and unpauses it so movement begins at once.
            EntityMoveOnPath pathCtrl = SetMoveOnPath(false);
            pathCtrl.AddPathPoint(x, y);
            pathCtrl.Pause(false);
            return pathCtrl;
        }

        public EntityMoveAi SetMoveAi()
        {
            EntityMoveAi aiCtrl = new EntityMoveAi();
            aiCtrl.SetOwner(this);
            aiCtrl.loopMode = 2;
            moveCtrl = aiCtrl;
            return aiCtrl;
        }

        public EntityMoveAi AiMoveTo(int x, int y)
        {
            // Passes -1 as finalDir.
            return AiMoveTo(x, y, -1);
        }
        public EntityMoveAi AiMoveTo(int x, int y, int finalDir)
        {
            EntityMoveAi aiCtrl = SetMoveAi();
            aiCtrl.FaceTo(finalDir);
            aiCtrl.AddPathPoint(x, y);
            aiCtrl.Pause(false);
            return aiCtrl;
        }

        public EntityMoveAi MakePath(Int32 path_id, Int32 x, Int32 y)
        {
            // Tags the AI controller with path_id before adding the goal and starting it.
            EntityMoveAi aiCtrl = SetMoveAi();
            aiCtrl.move_id = path_id;

            aiCtrl.AddPathPoint(x, y);
            aiCtrl.Pause(false);
            return aiCtrl;
        }
        public EntityMoveAi MakePathToGrid(Int32 path_id, GridPos grid)
        {
            return MakePath(path_id, grid.x, grid.y);
        }

        public void FaceTo(Int32 dir)
        {
            // Sends a state change only when the facing actually changes.
            if (move.faceDir != dir)
            {
                move.faceDir = dir;
                OnMoveStateChanged();
            }
        }

        public void FaceTo(Entity ent)
        {
            FaceTo(pos.grid.GetDirTo(ent.pos.grid));
        }

        ///////////////

        public Int32 ChangeRide(Int32 newRideState)
        {
            // Returns the ride actually in effect. A ride whose value divided by 1000 is 562 is
            // accepted only on a V2 cell. Other rides are refused on maps with ride_type 1 and on
            // V2 cells. Dismounting (zero or less) on a V2 cell becomes 562001 instead: on V2 with
            // ride 562001, ChangeRide(0) stores 562001 again and still fires OnRideStateChanged.
            // Speed is 100 with no ride or with 562001, and 200 for any other ride.
            if (move.ride != newRideState)
            {
                if(newRideState > 0)
                {
                    // active ride, special tile
                    EWalkable zdRide = (EWalkable)myMap.info.GetZdAt(move.gridNext);
                    if( newRideState / 1000 == 562)
                    {
                        if( zdRide != EWalkable.V2)
                        {
                            return move.ride; // keep original reside status
                        }
                    }
                    else
                    {
                        if (myMap.info.ride_type == 1)
                        {
                            return move.ride; // only water ride ok
                        }
                        if(zdRide == EWalkable.V2)
                        {
                            // can't not ride at water tile unless specfied
                            return move.ride;
                        }
                    }
                }
                else
                {
                    if(myMap.info.GetZdAt(move.gridNext) == (int)EWalkable.V2)
                    {
                        newRideState = 562001;
                    }
                }
                move.ride = newRideState;
                move.moveSpeed = (move.ride == 0 ? 100 : 200);
                if(move.ride == 562001)
                {
                    move.moveSpeed = 100;
                }
                OnRideStateChanged();
            }
            return move.ride;
        }

        public virtual void OnRideStateChanged()
        {
        }

        public void WantMoveTo(Int32 x, Int32 y)
        {
            WantMoveTo(new GridPos(x, y));
        }

        public void WantMoveTo(GridPos target)
        {
            // Sets the goal and starts a step only when idle; otherwise the goal waits for
            // ReachedNextGrid.
            gridTarget.Copy(target);
            if( pos.grid == move.gridNext)
            {
                // idle
                TestMoveStateChange();
            }
        }

        public void CancelWantMove()
        {
            // Makes the goal equal to the cell being entered, so no further step follows it.
            gridTarget.Copy(move.gridNext);
        }

        public virtual void SetGridNextToTarget()
        {
            // Commits gridTarget as the next cell, marks the entity as moving and faces it from
            // the standing cell toward that cell.
            move.gridNext.Copy(gridTarget);
            move.moving = true;
            move.faceDir = GridPos.CalcFaceDir( this.pos.grid, gridTarget);
        }

        public virtual void TestMoveStateChange()
        {
            // Decides whether the entity may step from pos.grid to gridTarget, using the
            // walkability codes of both cells. Equal codes, or a code of 0 on either side, allow
            // an ordinary step if the map lets the entity leave and enter. V1 always blocks. Other
            // pairs follow the per-type cases below, most of which require pos.h to already match
            // the target type. Facing is saved first so that a refused step can still turn the
            // entity toward the target.
            if (pos.grid != move.gridNext) return;// busy
            if (move.gridNext == gridTarget) return; // arrived

            int dirSaved = GridPos.CalcFaceDir(pos.grid, gridTarget);
            EWalkable zdOld = (EWalkable)myMap.info.GetZdAt(move.gridNext);
            EWalkable zdNext = (EWalkable)myMap.info.GetZdAt(gridTarget);
            if(zdNext == EWalkable.V1)
            {
                // blocked
            }
            else if(zdNext == zdOld || (int)zdNext == 0 || (int)zdOld == 0)
            {
                if( myMap.CanEntityLeaveGrid( pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this) )
                {
                    SetGridNextToTarget();

                    // Leaving a cell coded 0, or entering V3, V5, V6 or V14, adopts the target's
                    // code as the new level pos.h.
                    if((int)zdOld == 0)
                    {
                        pos.h = (int)zdNext;
                    }
                    if(zdNext == EWalkable.V3 || zdNext == EWalkable.V5 || zdNext == EWalkable.V6 || zdNext == EWalkable.V14)
                    {
                        pos.h = (int)zdNext;
                    }
                }
            }
            else
            {
                switch(zdNext)
                {
                    case EWalkable.V2: // water, onto water
                        if (pos.h == (int)zdNext && myMap.CanEntityLeaveGrid(pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this))
                        {
                            SetGridNextToTarget();
                            if (move.ride/1000 != 562)
                            {
                                ChangeRide(562001);
                            }
                        }
                        break;
                    case EWalkable.V3: // land
                        if (zdOld == EWalkable.V2) // from water go into land
                        {
                            if (myMap.CanEntityLeaveGrid(pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this))
                            {
                                SetGridNextToTarget();
                                pos.h = (int)zdNext;
                                ChangeRide(0); // goto land, use ride 0
                            }
                        }
                        else if (pos.h == (int)zdNext && myMap.CanEntityLeaveGrid(pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this))
                        {
                            SetGridNextToTarget();
                            pos.h = (int)zdNext;
                        }
                        break;
                    case EWalkable.V4: // side
                        if (myMap.CanEntityLeaveGrid(pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this))
                        {
                            SetGridNextToTarget();
                        }
                        break;
                    case EWalkable.V5: // cave
                    case EWalkable.V6: // grass
                    case EWalkable.V14: // ice
                        if (pos.h == (int)zdNext && myMap.CanEntityLeaveGrid( pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this) )
                        {
                            SetGridNextToTarget();
                            pos.h = (int)zdNext;
                        }
                        break;
                    case EWalkable.V7: // slide down
                    case EWalkable.V8: // slide up
                    case EWalkable.V9: // slide right
                    case EWalkable.V10:// slide left
                        // Slides start only from idle and only when moving in the slide's own
                        // direction. The goal is pushed one cell further, and the step is taken
                        // only if that further cell has code 0 or the starting cell's code.
                        // Example: at y 5 on V3, moving onto a V7 cell at y 6 makes the goal y 7;
                        // if y 7 is 0 or V3, moveAct becomes 2 and gridNext jumps to y 7. A
                        // refused slide keeps the extended goal.
                        if(move.moveAct == 0)
                        {
                            bool canSlide = false;
                            if (zdNext == EWalkable.V7 && move.gridNext.y < gridTarget.y)
                            {
                                gridTarget.y++; // step further, always true
                                canSlide = true;
                            }
                            else if (zdNext == EWalkable.V8 && move.gridNext.y > gridTarget.y)
                            {
                                gridTarget.y--; // step further, always true
                                canSlide = true;
                            }
                            else if (zdNext == EWalkable.V9 && move.gridNext.x < gridTarget.x)
                            {
                                gridTarget.x++; // step further, always true
                                canSlide = true;
                            }
                            else if (zdNext == EWalkable.V10 && move.gridNext.x > gridTarget.x)
                            {
                                gridTarget.x--; // step further, always true
                                canSlide = true;
                            }
                            if (canSlide)
                            {
                                // check further step
                                zdNext = (EWalkable)myMap.info.GetZdAt( gridTarget);
                                if ((int)zdNext == 0 || zdNext == zdOld)
                                {
                                    move.moveAct = 2; // slide
                                    SetGridNextToTarget();
                                }
                            }
                        }
                        break;
                    case EWalkable.V11: // bridge enter
                        // Bridge cells check only pos.h, and for leaving also moveAct; the map's
                        // leave and enter checks are not made.
                        if(pos.h == (int)EWalkable.V5)
                        {
                            SetGridNextToTarget();
                        }
                        break;
                    case EWalkable.V12: // bridge leave
                        if ( move.moveAct == 0 && pos.h == (int)EWalkable.V3)
                        {
                            SetGridNextToTarget();
                        }
                        break;
                    case EWalkable.V13: // reside
                        if ( move.moveAct == 0 && myMap.CanEntityLeaveGrid(pos.grid, this) && myMap.GridReachableForEntity(gridTarget, this) )
                        {
                            SetGridNextToTarget();
                        }
                        break;
                }
            }

            // Runs after every branch, refusals included. A change of facing or a committed step
            // resets walking speed for an unmounted Role, restores the saved facing and sends a
            // state change.
            if(dirSaved != move.faceDir || move.moving)
            {
                if(move.ride == 0 && id.eType == EntityType.Role)
                {
                    ResetSpeed();
                }
                move.faceDir = dirSaved;
                OnMoveStateChanged();
            }    
        }

        public virtual void ResetSpeed()
        {
            if(move.ride == 0)
                move.moveSpeed = 100;
        }

        public List<PathFindingGrid> FindPath(Int32 xFrom, Int32 yFrom, Int32 xTo, Int32 yTo)
        {
            // Delegates to the map's path finder on behalf of this entity.
            return myMap.FindPathFor(this, xFrom, yFrom, xTo, yTo);
        }

        public virtual bool CheckReachable(Int32 xFrom, Int32 yFrom, Int32 xTo, Int32 yTo)
        {
            // Path-planning version of the step rules. It uses the same walkability codes and
            // pos.h tests, but skips the map's leave and enter checks, moveAct, and the slide's
            // extra cell. pos.h is the entity's current level whatever xFrom and yFrom are, and a
            // step from V2 onto V3 is always allowed.
            int zdF = myMap.info.GetZdAt(xFrom, yFrom);
            int zdT = myMap.info.GetZdAt(xTo, yTo);
            if (zdT == (int)EWalkable.V1)
            {
                return false;
            }
            if (zdF == 0 || zdT == 0 || zdF == zdT)
            {
                return true;
            }

            // different zdata
            // default rules
            if (zdT == (int)EWalkable.V2)
            {
                // to water
                if (this.pos.h == zdT)
                {
                    return true;
                }
            }
            else if (zdT == (int)EWalkable.V3)
            {
                // to land
                if (zdF == (int)EWalkable.V2)
                {
                    return true;
                }
                if (this.pos.h == zdT)
                {
                    return true;
                }
            }
            else if (zdT == (int)EWalkable.V4)
            {
                // to side
                return true;
            }
            else if (zdT == (int)EWalkable.V5 || zdT == (int)EWalkable.V6 || zdT == (int)EWalkable.V14)
            {
                // cave grass ice
                if (this.pos.h == zdT)
                {
                    return true;
                }
            }
            else if (zdT == (int)EWalkable.V7)
            {
                // slide down
                if (yFrom < yTo)
                {
                    return true;
                }
            }
            else if (zdT == (int)EWalkable.V8)
            {
                // slide up
                if (yFrom > yTo)
                {
                    return true;
                }
            }
            else if (zdT == (int)EWalkable.V9)
            {
                // slide right
                if (xFrom < xTo)
                {
                    return true;
                }
            }
            else if (zdT == (int)EWalkable.V10)
            {
                // slide left
                if (xFrom > xTo)
                {
                    return true;
                }
            }
            else if (zdT == (int)EWalkable.V11)
            {
                // bridge enter
                if (this.pos.h == (int)EWalkable.V5)
                {
                    return true;
                }
            }
            else if (zdT == (int)EWalkable.V12)
            {
                // bridge leave
                if (this.pos.h == (int)EWalkable.V3)
                {
                    return true;
                }
            }
            else if (zdT == (int)EWalkable.V13)
            {
                // side
                return true;
            }
            return false;
        }

        public List<PathFindingGrid> FindPathTo(Int32 xTo, Int32 yTo)
        {
            return FindPath(pos.grid.x, pos.grid.y, xTo, yTo);
        }

        public List<GridPos> GetLineTo(Int32 xTo, Int32 yTo)
        {
            // Walks greedily toward the goal, re-aiming with GetDirTo after each cell, and stops
            // at the first cell CheckReachable refuses or at the goal. The start cell is not
            // included, so an empty list means the very first step was refused.
            List<GridPos> lPos = new List<GridPos>();
            GridPos gridGoal = new GridPos(xTo, yTo);
            GridPos gridCur = pos.grid;
            Int32 dir = gridCur.GetDirTo(gridGoal);
            GridPos gridNext = gridCur.GetPosAt(dir, 1);
            while ( CheckReachable(gridCur.x, gridCur.y, gridNext.x, gridNext.y))
            {
                lPos.Add(gridNext);
                if ( gridNext == gridGoal)
                {
                    break;
                }
                gridCur = gridNext;
                dir = gridCur.GetDirTo(gridGoal);
                gridNext = gridCur.GetPosAt(dir, 1);
            }
            return lPos;
        }
    }
}
