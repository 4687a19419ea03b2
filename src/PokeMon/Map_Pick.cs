/*
 * Declares a pick record with RoleObjData's fields and an id-keyed manager for it.
 */
using LitJson;

namespace PokeMon
{
    public class Map_Pick : RoleObjData
    {
        public Map_Pick() { }
    }

    public class MapPickMgr : RoleObjDataMgr<Map_Pick>
    {
        public MapPickMgr() 
        { }
    }
}
