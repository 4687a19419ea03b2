/*
 * Table row for a region, plus helpers that go from a map id to its region and alliance through
 * the map's region name.
 */
using System;
using System.Collections.Generic;

namespace PokeMon
{
    [SLua.CustomLuaClassAttribute()]
    public class RegionInfo : StaticInfo
    {
        public int total;
        public int open;
        public string alliance;
        public List<PetInfo> handbook = new List<PetInfo>();

        public RegionInfo()
        {
        }

        public static RegionInfo GetInfo(int regId)
        {
            return InfoMgr<RegionInfo>.GetInfo(regId);
        }

        public static string GetRegionName(int regId)
        {
            return GetInfo(regId).GetName();
        }

        /// <summary>
        /// Ascending by hid: hids 7 and 3 give 4, so the pet with hid 3 comes first.
        /// </summary>
        public void SortHandbook()
        {
            this.handbook.Sort(delegate(PetInfo left, PetInfo right)
            {
                return left.hid - right.hid;
            });
        }

        /// <summary>
        /// Null when the map is unknown, its region name resolves to 0 or below, or the region row
        /// is missing.
        /// </summary>
        public static string GetAllianceOfMap(int mapId)
        {
            int regionIdOfMap = RegionInfo.GetRegionIdOfMap(mapId);
            if (regionIdOfMap > 0)
            {
                RegionInfo info = RegionInfo.GetInfo(regionIdOfMap);
                if (info != null)
                {
                    return info.alliance;
                }
            }
            return null;
        }

        public static int GetRegionIdOfMap(int mapId)
        {
            MapInfo info = MapInfo.GetInfo(mapId);
            if (info != null)
            {
                return info.GetRegionId();
            }
            return 0;
        }

        /// <summary>
        /// A pet counts once when either of its first two attr_i entries equals attrId, even if
        /// both do.
        /// </summary>
        public int CountHandbookInAttr(int attrId)
        {
            int count = 0;
            foreach (PetInfo petInfo in this.handbook)
            {
                if (petInfo.attr_i[0] == attrId || petInfo.attr_i[1] == attrId)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
