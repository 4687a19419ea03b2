/*
 * Static map row plus grid and object data loaded from a separate per-map file. Table fields
 * arrive through InfoMgr<MapInfo>; LoadMapData later reads width, height, two per-cell layers and
 * the placed objects, and allocates pickData for MapPickInfo to fill. All three grids are flat
 * row-major arrays with cell (x, y) at index x + y * width, so a 10-wide map stores (3, 2) at 23.
 * Region lookups go by name through the RegionInfo name maps.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    [SLua.CustomLuaClassAttribute()]
    public class MapInfo : StaticInfo
    {
        public string map_type;
        public string region;
        public int width;
        public int height;
        public int max_obj_id = 1;
        public int instance_life;
        public double monster_rate;
        public string music;
        public int ride_type;
        public int dz;
        public int dark;
        public string wname;
        public string intro;
        public int group;
        private int[] zdData;
        private int[] ydData;
        public int[] pickData;
        public int rope;
        public List<MapPickInfo> pickList = new List<MapPickInfo>();
        /// <summary>
        /// Lazy cache of cells whose zd value is EWalkable.V3, built on the first
        /// GetRandReachableGrid call and not rebuilt afterwards.
        /// </summary>
        public List<GridPos> reachableGrid;
        public List<MapPlantData> plantInit = new List<MapPlantData>();
        public static Dictionary<string, string> dictWorldMapIntro = new Dictionary<string, string>();
        /// <summary>
        /// Objects placed on the map, keyed by obj_id and filled by LoadMapData.
        /// </summary>
        public Dictionary<int, ObjectInMap> objectsInMap = new Dictionary<int, ObjectInMap>();

        public PathInMap GetPath(int pathId)
        {
            return this.GetObjectInMap(pathId) as PathInMap;
        }

        public AreaInMap GetArea(int areaId)
        {
            return this.GetObjectInMap(areaId) as AreaInMap;
        }

        public NpcInMap GetNpc(int npcId)
        {
            return this.GetObjectInMap(npcId) as NpcInMap;
        }

        /// <summary>
        /// Looks the region up by name, so the RegionInfo name maps must be built; an unknown name
        /// resolves to key 0.
        /// </summary>
        public RegionInfo GetRegion()
        {
            return InfoMgr<RegionInfo>.GetInfo(this.region);
        }

        public int GetRegionId()
        {
            return InfoMgr<RegionInfo>.Name2Id(this.region);
        }

        public string GetAlliance()
        {
            return RegionInfo.GetInfo(this.GetRegionId()).alliance;
        }

        public bool IsPokemonCenter()
        {
            return this.map_type.Contains("精灵中心");
        }

        public bool IsTown()
        {
            return this.map_type.Contains("城镇");
        }

        public bool GridInMap(GridPos grid)
        {
            return grid.x >= 0 && grid.x < this.width && grid.y >= 0 && grid.y < this.height;
        }

        public ObjectInMap GetObjectInMap(int obj_id)
        {
            if (this.objectsInMap.ContainsKey(obj_id))
            {
                return this.objectsInMap[obj_id];
            }
            return null;
        }

        /// <summary>
        /// region must be non-null here; trimming lets it match region names, which StaticInfo.Init
        /// trims before they enter the name maps.
        /// </summary>
        public override void Init()
        {
            base.Init();
            this.region = this.region.Trim();
        }

        /// <summary>
        /// Coordinates outside the grid read as EWalkable.V1 instead of indexing the array; inside
        /// the grid LoadMapData must have run.
        /// </summary>
        public int GetZdAt(int x, int y)
        {
            if (x >= 0 && y >= 0 && x < this.width && y < this.height)
            {
                return this.zdData[x + y * this.width];
            }
            return (int)EWalkable.V1;
        }

        public int GetZdAt(GridPos pos)
        {
            return this.GetZdAt(pos.x, pos.y);
        }

        /// <summary>
        /// Outside the grid gives 0; inside requires the loaded yd layer.
        /// </summary>
        public int GetYdAt(GridPos pos)
        {
            if (pos.x >= 0 && pos.y >= 0 && pos.x < this.width && pos.y < this.height)
            {
                return this.ydData[pos.x + pos.y * this.width];
            }
            return 0;
        }

        public int GetPickAt(GridPos pos)
        {
            if (pos.x >= 0 && pos.y >= 0 && pos.x < this.width && pos.y < this.height)
            {
                return this.pickData[pos.x + pos.y * this.width];
            }
            return 0;
        }

        /// <summary>
        /// Scans columns outer and rows inner, so the cache is ordered by x then y. Returns a
        /// clone, so the caller can change it without touching the cache, and null when no cell is
        /// V3.
        /// </summary>
        public GridPos GetRandReachableGrid()
        {
            if (this.reachableGrid == null)
            {
                this.reachableGrid = new List<GridPos>();
                for (int i = 0; i < this.width; i++)
                {
                    for (int j = 0; j < this.height; j++)
                    {
                        if (this.zdData[i + j * this.width] == (int)EWalkable.V3)
                        {
                            this.reachableGrid.Add(new GridPos(i, j));
                        }
                    }
                }
            }
            if (this.reachableGrid.Count > 0)
            {
                return this.reachableGrid[MyRandom.Rand(this.reachableGrid.Count)].Clone();
            }
            return null;
        }

        public void LoadMapData(MapDataLoader loader, bool forServer)
        {
            // Already loaded: returning here keeps objectsInMap from receiving the same obj_ids
            // again, which Dictionary.Add would reject.
            if (this.width > 0 && this.zdData != null)
            {
                return;
            }
            // The loader gets the map id with an _md.txt suffix, e.g. map 12 asks for 12_md.txt.
            // An empty or null result leaves the map unloaded, so a later call tries again.
            string mapText = loader(this.id + "_md.txt");
            if (string.IsNullOrEmpty(mapText))
            {
                return;
            }
            JsonData jsonData = JsonMapper.ToObject(mapText);
            this.width = (int)jsonData["w"];
            this.height = (int)jsonData["h"];
            this.max_obj_id = (int)jsonData["next_obj_id"];
            this.zdData = new int[this.width * this.height];
            this.ydData = new int[this.width * this.height];
            // pickData starts all zero; MapPickInfo writes pick ids into it afterwards.
            this.pickData = new int[this.width * this.height];
            JsonData jZd = jsonData["zd"];
            // zd and yd entries are copied in order; a shorter array leaves the trailing cells at
            // 0.
            for (int i = 0; i < jZd.Count; i++)
            {
                this.zdData[i] = (int)jZd[i];
            }
            JsonData jYd = jsonData["yd"];
            for (int i = 0; i < jYd.Count; i++)
            {
                this.ydData[i] = (int)jYd[i];
            }
            this.plantInit.Clear();
            JsonData jObjects = jsonData["objects"];
            for (int i = 0; i < jObjects.Count; i++)
            {
                string objType = (string)jObjects[i]["t"];
                ObjectInMap objectInMap = null;
                // Type names equal to area or containing _area become AreaInMap, so plant_area
                // objects are areas and the cast below succeeds.
                if (objType == "area" || objType.Contains("_area"))
                {
                    objectInMap = new AreaInMap();
                }
                else if (objType == "path")
                {
                    objectInMap = new PathInMap();
                }
                else if (objType == "npc")
                {
                    objectInMap = new NpcInMap();
                }
                else
                {
                    objectInMap = new ObjectInMap();
                }
                objectInMap.FromJsonData(jObjects[i]);
                // obj_id comes from the object's own JSON and must be unique within the file.
                this.objectsInMap.Add(objectInMap.obj_id, objectInMap);
                if (objType == "plant_area")
                {
                    AreaInMap curArea = objectInMap as AreaInMap;
                    // Each grid cell of a plant area gets one initial plant record with this map's
                    // id, the area's init_berry value (0 when absent) and t set to 0.
                    int berry = objectInMap.GetJsonInt("init_berry", 0);
                    curArea.TravelGridsInArea(delegate(int x, int y)
                    {
                        this.plantInit.Add(new MapPlantData
                        {
                            m = this.id,
                            x = x,
                            y = y,
                            p = berry,
                            t = 0
                        });
                    });
                }
            }
        }

        public static MapInfo GetInfo(int mapId)
        {
            return InfoMgr<MapInfo>.GetInfo(mapId);
        }
    }
}
