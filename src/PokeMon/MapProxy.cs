/*
 * Client copy of the current map, with four entity managers for roles, NPCs, areas and objects.
 * Init fills them from saved map data, and server messages keep them current for moves, property
 * changes, leaving, role state and follow pets. The entity type picks the manager, and any type
 * other than role, NPC or area is treated as an object. For the main role, walkability adds client
 * checks against NPCs, areas, objects and uncollected pick points before the base map rule. The
 * main role's own moves are driven locally unless the server controls them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using SLua;

namespace PokeMon
{
    [CustomLuaClass]
    public class MapProxy : Map
    {
        //玩家实体
        public EntityMgr<RoleProxy> roleMgr = new EntityMgr<RoleProxy>();
        //NPC实体
        public EntityMgr<NpcProxy> npcMgr = new EntityMgr<NpcProxy>();

        public EntityMgr<MapAreaProxy> areaMgr = new EntityMgr<MapAreaProxy>();

        public EntityMgr<MapObjProxy> objMgr = new EntityMgr<MapObjProxy>();

        public MapProxy()
        {

        }

        public EntityProxy FindEntity(EntityIdData id)
        {
            // Any id type other than Role, Npc or MapArea is looked up among objects.
            if (id.eType == EntityType.Role)
            {
                return this.roleMgr.Find(id.serial);
            }
            if (id.eType == EntityType.Npc)
            {
                return this.npcMgr.Find(id.serial);
            }
            if (id.eType == EntityType.MapArea)
            {
                return this.areaMgr.Find(id.serial);
            }
            return this.objMgr.Find(id.serial);
        }

        public EntityProxy RemoveEntity(EntityIdData id)
        {
            // Removes the entity only when it is found, and returns the removed entity or null.
            EntityProxy ent = this.FindEntity(id);
            if (ent != null)
            {
                if (id.eType == EntityType.Role)
                {
                    this.roleMgr.Remove(id.serial);
                }
                else if (id.eType == EntityType.Npc)
                {
                    this.npcMgr.Remove(id.serial);
                }
                else if (id.eType == EntityType.MapArea)
                {
                    this.areaMgr.Remove(id.serial);
                }
                else
                {
                    this.objMgr.Remove(id.serial);
                }
            }
            return ent;
        }

        public NpcProxy FindNpcById(int npc_id)
        {
            NpcProxy npcFound = null;
            // The callback returns false once an npc_id matches. The result is null when no NPC
            // matches.
            this.npcMgr.DoEach((npc) =>
            {
                if (npc.npc_id == npc_id)
                {
                    npcFound = npc;
                    return false;
                }
                return true;
            });
            return npcFound;
            
        }

        public void HeartBeat(int msDelta)
        {
            // Only role entities get heartbeats here.
            this.roleMgr.HeartBeat(msDelta);
        }

        public int pixelWidth
        {
            // Each grid is 32 pixels, so a map 20 grids wide is 640 pixels wide.
            get { return 32 * info.width; }
        }
        public int pixelHeight
        {
            get { return 32 * info.height; }
        }

        //初始化
        public void Init(MapData msd)
        {
            // NPCs, areas and objects are added in that order after info is resolved. An exception
            // is logged and stops loading, leaving in place whatever was already added.
            try
            {
                this.saveData = msd;
                this.info = MapInfo.GetInfo(this.saveData.mapId);
                //NPC
                for (int i = 0; i < this.saveData.npcs.Count; i++)
                {
                    OnMapNpcData(saveData.npcs[i]);
                }
                //区域
                for (int i = 0; i < this.saveData.areas.Count; i++)
                {
                    OnMapArea(saveData.areas[i]);
                }
                //物体
                for (int i = 0; i < this.saveData.objs.Count; i++)
                {
                    OnMapObjIn(saveData.objs[i]);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
                Debug.LogError(ex.StackTrace);
            }
        }

        public void OnRoleVisualData(JsonData pro)
        {
            EntityIdData id = new EntityIdData();
            id.FromJsonData(pro["id"]);
            RoleProxy role = roleMgr.Find(id.serial);
            if (role != null)
            {
                // Updates for roles not on this map are dropped.
                role.visual.FromJsonData(pro["visual"]);
                role.SendMsgToView("OnRoleVisualChanged");
            }
        }

        public void OnMapNpcData(JsonData pro)
        {
            // Each of these handlers links the new entity to this map, loads it, then adds it to
            // its manager.
            NpcProxy npc = new NpcProxy();
            npc.myMap = this;
            npc.FromJsonData(pro);
            this.npcMgr.Add(npc);
        }

        public void OnMapObjIn(JsonData pro)
        {
            MapObjProxy obj = new MapObjProxy();
            obj.myMap = this;
            obj.FromJsonData(pro);
            this.objMgr.Add(obj);                    
        }

        public void OnMapArea(JsonData pro)
        {
            MapAreaProxy area = new MapAreaProxy();
            area.myMap = this;
            area.FromJsonData(pro);
            this.areaMgr.Add(area);
        }

        public void OnEntityProp(JsonData prot)
        {            
            EntityIdData eid = new EntityIdData();
            eid.FromJsonData(prot);
            EntityProxy ent = this.FindEntity(eid);
            // Unknown entities are logged and skipped. The value is stored as a string property.
            if (ent == null)
            {
                Debug.LogWarning("OnEntityProp, not found " + eid.serial + "," + eid.name);
                return;
            }
            ent.propMgr.SetProp((string)prot["prop"], (string)prot["val"]);
            Debug.Log("ent prop changed." + (string)prot["prop"] + "=" + (string)prot["val"]);
        }



        public void OnEntityMove(JsonData moveData)
        {
            EntityBaseData newData = new EntityBaseData();
            newData.FromJsonData(moveData);

            EntityProxy ent = this.FindEntity(newData.id);
            if (ent == null)
            {
                Debug.LogWarning("EntityNotFound " + newData.id.name + "(" + newData.id.serial + ")"); ;
                return;
            }

            // A server move for the main role is skipped when the server shows it moving, the move
            // act is neither 1 nor 3, and the role is not under server control, so local movement
            // is not overwritten. Stationary updates and acts 1 and 3 always apply.
            bool bMove = true;

            //主角使用客户端控制
            if (  (ent.id.eType == EntityType.Role) 
                &&(ent.id.serial == WorldProxy.instance.mainRoleSerial) 
                &&( newData.move.gridNext != newData.pos.grid )
                && newData.move.moveAct != 1
                && newData.move.moveAct != 3
                &&((ent as RoleProxy).moveCtrlBy != EMoveCtrlBy.Server))
            {
                bMove = false;
            }
            if (bMove)
            {
                // The old ride value is saved before pos and move are replaced by the server's
                // objects, so a ride change can be detected afterwards.
                int oldRide = ent.move.ride;
                ent.pos = newData.pos;
                ent.move = newData.move;
                //如果服务器的格子未dirty，那么强制改为停止移动
                if (newData.move.gridNext == newData.pos.grid)
                {
                    ent.move.moveAct = 0;
                }

                // The view is reset when the entity stops or changes ride.
                if (ent.move.gridNext == ent.pos.grid  ||  ent.move.ride != oldRide)
                {
                    ent.SendMsgToView("ResetEntityState");
                }
            }
        }

        public void OnEntityLeaveMap(JsonData prot)
        {
            EntityIdData eid = new EntityIdData();
            eid.FromJsonData(prot);
            EntityProxy ent = this.FindEntity(eid);
            if (ent != null)
            {
                // The view is told to destroy the entity first. Removal from the manager then runs
                // by id type even if the entity was not found.
                ent.SendMsgToView("DestroyEntity");
            }
            if (eid.eType == EntityType.Role)
            {
                this.roleMgr.Remove(eid.serial);
            }
            else if (eid.eType == EntityType.Npc)
            {
                this.npcMgr.Remove(eid.serial);
            }
            else if (eid.eType == EntityType.MapArea)
            {
                this.areaMgr.Remove(eid.serial);
            }
            else
            {
                this.objMgr.Remove(eid.serial);
            }
        }


        public void OnRoleStateChanged(JsonData pro)
        {
            Debug.Log("RoleStateInMapChanged");
            EntityIdData eid = new EntityIdData();
            eid.FromJsonData(pro["id"]);
            RoleProxy role = this.roleMgr.Find(eid.serial);
            if (role != null)
            {
                Debug.Log("role " + eid.name);
                role.stateInMap = (int)pro["state"];
                role.SendMsgToView("OnRoleStateChanged");
            }
        }

        public void OnRoleFollowPets(JsonData pro)
        {
            EntityIdData eid = new EntityIdData();
            eid.FromJsonData(pro["id"]);
            RoleProxy role = this.roleMgr.Find(eid.serial);
            if (role != null)
            {
                role.OnPetFollowChanged(pro["follow_pets"]);
            }
        }

        public override bool GridReachableForEntity(GridPos grid, Entity ent)
        {
            // The extra blocking applies only to the main role. Other roles and all other entities
            // go straight to the base map check.
            if (ent.id.eType == EntityType.Role)
            {
                RoleProxy role = ent as RoleProxy;
                if (role.IsMainRole())
                {
                    bool bReachable = true;
                    //NPC不可超越
                    this.npcMgr.DoEach((npc) => {
                        // An NPC blocks the grid it is heading to, which is its own grid when it
                        // stands still.
                        if (npc.move.gridNext == grid)
                        {
                            bReachable = false;
                            return false;
                        }
                        return true;
                    });

                    //地图区域不可超越
                    if (bReachable)
                    {
                        this.areaMgr.DoEach((area) => {
                            // An area blocks only when it contains the grid and CanRoleEnter
                            // refuses the role.
                            if (area.GridInArea(grid) && !area.CanRoleEnter(role))
                            {
                                bReachable = false;
                                return false;
                            }
                            return true;
                        });
                    }

                    //地图物体不可超越
                    if (bReachable)
                    {
                        this.objMgr.DoEach((obj) => {
                            if (obj.pos.grid == grid && !obj.CanRoleEnter(role))
                            {
                                bReachable = false;
                                return false;
                            }
                            return true;
                        });
                    }

                    //区域道具格子不可超越
                    if (bReachable)
                    {
                        foreach (MapPickInfo mpk in this.info.pickList)
                        {
                            // A pick point blocks its grid until the main role's map pick manager
                            // holds its id.
                            if (mpk.x == grid.x && mpk.y == grid.y && WorldProxy.instance.mainRole.mapPickMgr.FindById(mpk.id) == null)
                            {
                                bReachable = false;
                                break;
                            }
                        }
                    }

                    if (!bReachable)
                    {
                        return false;
                    }
                }
            }
            // Also reached when every client check passes, so the base map rule still applies.
            return base.GridReachableForEntity(grid, ent);
        }


    }
}
