/*
 * Holds one map instance's data: map id, instance id, the next object serial and a PropMgr, plus
 * npc, area and obj sections kept as raw JsonData. FromJsonData and ToJsonData round-trip these
 * under short keys, and ToString prints that same JSON.
 */
using System;
using System.Linq;
using LitJson;

namespace PokeMon
{
    //地图上的事物数据集
    public class MapData : JsonableData
    {
        public int mapId;
        public long mapInstanceId;
        public int nextObjSerial;
        public JsonData npcs;
        public JsonData areas;
        public JsonData objs;

        //map表来决定动态物件，现在是server指定动态地图，server根据random生成动态物件
        public PropMgr propMgr = new PropMgr();
        public MapData()
        {
        }

        //option
        public int GenObjID()
        {
            // Post-increment: with nos 7 this returns 7 and leaves 8, and the counter is saved as
            // "nos" so serials continue after reload.
            return nextObjSerial++;
        }
		
        public virtual void FromJsonData(JsonData jData)
        {
            mapId = (int)jData["mid"];
            mapInstanceId = (long)jData["iid"];
            propMgr.FromJsonData(jData["prop"]);
            nextObjSerial = (int)jData["nos"];
            // These sections are optional on read. A missing one keeps its previous value, null on
            // a new object, and is then written back as null.
            if(jData.Keys.Contains("npc"))
                npcs = jData["npc"];            
            if(jData.Keys.Contains("area"))
                areas = jData["area"];
            if(jData.Keys.Contains("obj"))
                objs = jData["obj"];
        }
		
        public virtual LitJson.JsonData ToJsonData()
        {
            return new LitJson.JsonData()
            {
                ["mid"] = mapId,
                ["iid"] = mapInstanceId,
                ["nos"] = nextObjSerial,
                ["prop"] = propMgr.ToJsonData(),
                ["npc"] = npcs,
                ["area"] = areas,
                ["obj"] = objs,
            };
        }        
        public override string ToString()
        {
            return ToJsonData().ToJson();
        }
    }
}
