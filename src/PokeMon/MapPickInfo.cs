/*
 * Table row for an item or fight pick placed on a map cell. Init stamps its id into the map's
 * pickData and pickList when that map already has grid data. PrepareMapPickData redoes this for
 * one map whose grid was loaded later.
 */
namespace PokeMon
{
    public class MapPickInfo : StaticInfo
    {
        public int mapid;
        public int x;
        public int y;
        public int itemid;
        public int fightid;

        public override void Init()
        {
            base.Init();
            MapInfo mapInfo = MapInfo.GetInfo(this.mapid);
            if (mapInfo != null && mapInfo.pickData != null)
            {
                mapInfo.pickData[this.y * mapInfo.width + this.x] = this.id;
                mapInfo.pickList.Add(this);
            }
        }

        public static MapPickInfo GetInfo(int pickId)
        {
            return InfoMgr<MapPickInfo>.GetInfo(pickId);
        }

        public static void PrepareMapPickData(MapInfo map)
        {
            map.pickList.Clear();
            InfoMgr<MapPickInfo>.Traversal(delegate(MapPickInfo pickInfo)
            {
                if (pickInfo.mapid == map.id)
                {
                    // Same row-major index as MapInfo; pickData must already be allocated by
                    // LoadMapData.
                    map.pickData[map.width * pickInfo.y + pickInfo.x] = pickInfo.id;
                    map.pickList.Add(pickInfo);
                }
            });
        }
    }
}
