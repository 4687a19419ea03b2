/*
 * Models farm plots, where MapPlantData is one planted tile at map m and cell x,y with seed p,
 * planting timestamp t and care record w, and MapPlantDataMgr holds the list of plots. The growth
 * stage comes from whole hours since t measured against PlantInfo thresholds. Water records one
 * action per stage as a decimal digit of w, and Harvest counts those digits to scale the yield.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    //一块地的数据
    public partial class MapPlantData : JsonableData
    {
        public int m;
        public int x;
        public int y;
        //种子
        public int p;
        //种植时间
        public int t;
        //1 浇水 ， 2 施肥
        public int w;

        public MapPlantData() { }
        public void FromJsonData(JsonData jData)
        {
            m = (int)jData["m"];
            x = (int)jData["x"];
            y = (int)jData["y"];
            p = (int)jData["p"];
            t = (int)jData["t"];
            w = (int)jData["w"];
        }

        public JsonData ToJsonData()
        {
            return new JsonData()
            {
                ["m"] = m,
                ["x"] = x, 
                ["y"] = y, 
                ["p"] = p, 
                ["t"] = t,
                ["w"] = w,
            };
        }

        //返回是否成功
        public bool Water()
        {
            int state = GetState();
            int waterOp = 1;
            // Stage s selects decimal digit s: stage 1 uses the ones digit, and stage 3 the
            // hundreds (waterOp 100).
            for (int i = 1; i < state; ++i)
                waterOp *= 10;
            // One watering per stage: w=101 at stage 2 has tens digit 0, so w becomes 111 and true
            // is returned, while a second call at that stage returns false.
            if (w / waterOp % 10 == 0)
            {
                w += waterOp;
                return true;
            }
            return false;
        }

        //返回收获
        public int Harvest()
        {
            int opCnt = 0;
            // Counts nonzero digits among the four lowest (stages 1 to 4) and consumes them,
            // leaving w divided by 10000.
            for (int i = 1; i < 5; ++i)
            {
                if (w % 10 > 0) opCnt ++;
                w /= 10;
            }
            // With c = {4, 8}, three care actions and a random part of 0: 12*2 = 24, then 24/4 =
            // 6, then +4 = 10. With no actions the first term is negative: -12/4 = -3, plus 4
            // gives 1.
            int harvest = (info.c[0] + info.c[1]) * (opCnt - 1) + MyRandom.Rand(info.c[1] - info.c[0]);
            harvest /= 4;
            harvest += info.c[0];
            return harvest;
        }

        //返回阶段 1, 2, 3, 4, 5
        public int GetState()
        {
            // Without a seed the stage is 0.
            if (p <= 0) return 0;
            // info.t holds four cumulative hour thresholds, and the first one not yet reached
            // gives the stage. For example, thresholds {1,3,6,10} at 4 hours give stage 3, and
            // past all four give 5.
            int timeLapse = Timer.TimestampNow() - t;
            int hourpan = timeLapse / 3600;
            for (int i = 0; i < 4; ++i)
            {
                if (hourpan < info.t[i]) return i + 1;
            }
            return 4 + 1;
        }

        //option
        PlantInfo _info = null;
        public PlantInfo info
        {
            get
            {
                // Cached on first read, so a later change of p keeps the earlier PlantInfo.
                if (_info == null)
                {
                    _info = PlantInfo.GetInfo(p);
                }
                return _info;
            }
        }
        public MapPlantData Clone()
        {
            MapPlantData data = new MapPlantData();
            // Copies every field by a JSON round trip. The cached info is not copied and is looked
            // up again on demand.
            data.FromJsonData(this.ToJsonData());
            return data;
        }
    }

    //地图上的土地集合
    public class MapPlantDataMgr : JsonableData
    {

        public List<MapPlantData> listPlant = new List<MapPlantData>();

        public MapPlantDataMgr() { }
        public void FromJsonData(JsonData jData)
        {
            for (int ii = 0; ii < jData.Count; ++ii)
            {
                MapPlantData dOne = new MapPlantData();
                dOne.FromJsonData(jData[ii]);

                listPlant.Add(dOne);
            }
        }

        public JsonData ToJsonData()
        {
            JsonData jData = new JsonData();
            jData.SetJsonType(JsonType.Array);
            foreach (var d in listPlant)
                jData.Add(d.ToJsonData());
            return jData;
        }

        public MapPlantData GetPlantAt(int map, GridPos pos)
        {
            return GetPlantAt(map, pos.x, pos.y);
        }
        public MapPlantData GetPlantAt(int map, int x, int y)
        {
            foreach (var one in listPlant)
            {
                // Linear scan that returns the first plot matching map and cell, or null.
                if (one.m == map && one.x == x && one.y == y)
                    return one;
            }
            return null;
        }

        /// <summary>
        /// No check is made for an existing plot at that cell, so planting twice adds a second
        /// entry and GetPlantAt keeps returning the earlier one. w starts at 0.
        /// </summary>
        public MapPlantData PlantAt(int map, int x, int y, int what)
        {
            MapPlantData data = new MapPlantData();
            data.m = map;
            data.x = x;
            data.y = y;
            data.p = what;
            data.t = Timer.TimestampNow();

            listPlant.Add(data);
            return data;
        }
    }
}
