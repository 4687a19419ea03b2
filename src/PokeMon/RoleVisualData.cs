using System.Collections.Generic;
using LitJson;

namespace PokeMon
{
    /// <summary>
    /// How a role looks on the map: sex (0 female, otherwise male), the ClothInfo id worn on each
    /// part, the hair ColorInfo id, name tag, bubble, the last mount chosen and the active title.
    /// A 0 part is not worn.
    /// </summary>
    [SLua.CustomLuaClass]
    public class RoleVisualData : JsonableData
    {
        public int sex;
        public int body;
        public int cloth;
        public int face;
        public int hair;
        public int hair_color;
        public int hat;
        public int tag;
        public int bubble;
        public int ride;
        public int title;

        public RoleVisualData()
        {
        }

        public JsonData ToJsonData()
        {
            JsonData jd = new JsonData();
            jd["sex"] = sex;
            jd["body"] = body;
            jd["cloth"] = cloth;
            jd["face"] = face;
            jd["hair"] = hair;
            jd["hair_color"] = hair_color;
            jd["hat"] = hat;
            jd["tag"] = tag;
            jd["bubble"] = bubble;
            jd["ride"] = ride;
            jd["title"] = title;
            return jd;
        }

        public void FromJsonData(JsonData jsonData)
        {
            sex = (int)jsonData["sex"];
            body = (int)jsonData["body"];
            cloth = (int)jsonData["cloth"];
            face = (int)jsonData["face"];
            hair = (int)jsonData["hair"];
            hair_color = (int)jsonData["hair_color"];
            hat = (int)jsonData["hat"];
            tag = (int)jsonData["tag"];
            bubble = (int)jsonData["bubble"];
            ride = (int)jsonData["ride"];
            title = (int)jsonData["title"];
        }
    }

    /// <summary>
    /// The role's portrait: one LihuiInfo id per portrait part, lihui[part-1] for parts 1 to 10
    /// (LihuiInfo.PartNames); 0 leaves the part empty. It travels as a JSON array of the ids.
    /// </summary>
    [SLua.CustomLuaClass]
    public class RoleLihuiData : JsonableData
    {
        public int[] lihui = new int[LihuiInfo.PartNames.Length - 1];

        public RoleLihuiData()
        {
        }

        public JsonData ToJsonData()
        {
            JsonData jd = new JsonData();
            jd.SetJsonType(JsonType.Array);
            for (int i = 0; i < lihui.Length; i++)
            {
                jd.Add(lihui[i]);
            }
            return jd;
        }

        public void FromJsonData(JsonData jsonData)
        {
            for (int i = 0; i < lihui.Length; i++)
            {
                lihui[i] = i < jsonData.Count ? (int)jsonData[i] : 0;
            }
        }
    }

    /// <summary>
    /// The pets following a role, in following order; it travels as a JSON array of pet visuals.
    /// </summary>
    public class FollowPetsData
    {
        public List<PetVisualData> followPets = new List<PetVisualData>();

        public FollowPetsData()
        {
        }

        public int Count
        {
            get { return followPets.Count; }
        }

        /// <summary>
        /// Replaces the whole list.
        /// </summary>
        public void FromJsonData(JsonData jsonData)
        {
            followPets.Clear();
            for (int i = 0; i < jsonData.Count; i++)
            {
                PetVisualData pet = new PetVisualData();
                pet.FromJsonData(jsonData[i]);
                followPets.Add(pet);
            }
        }

        public bool PetIsFollowing(string guid)
        {
            foreach (PetVisualData pet in followPets)
            {
                if (pet.guid == guid)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
