/*
 * Carries the look of a pet: species id, variant idex, sex, shiny flag sg and its guid, from which
 * atlas and overworld resource names are built. Loading adjusts sex and sg to PetInfo flags.
 * PetInfo is looked up by id and idex and cached until ResetInfo or SetNewId.
 */
using LitJson;

namespace PokeMon
{
    public class PetVisualData : JsonableData
    {
        //id
        public string guid;
        //编号，startup_id
        public int id;
        //序号, 2改2, 3那3， "n" no change
        public int idex;
        //性别 0未知， 1男， 2女
        public int sex;
        //是否闪光， 0 否， 1 是
        public int sg;

        public PetVisualData()
        {
        }
        public virtual void FromJsonData(JsonData jsonData)
        {
            guid = (string)jsonData["guid"];
            id = (int)jsonData["id"];
            idex = (int)jsonData["idex"];
            sex = (int)jsonData["sex"];
            // Clears the cache so the flags below come from the just-read id and idex, not a
            // previous pet's.
            ResetInfo();
            // A species with non_sex set is stored as sex 2 whatever the input says, and non_shiny
            // likewise forces sg to 0.
            if (info.non_sex > 0 )
                sex = 2;
            sg = (int)jsonData["sg"];
            if (info.non_shiny > 0)
                sg = 0;
        }
        public virtual LitJson.JsonData ToJsonData()
        {
            return new LitJson.JsonData()
            {
                ["guid"] = guid,
                ["id"] = id, 
                ["idex"] = idex,
                ["sex"] = sex, 
                ["sg"] = sg, 
            };
        }        

        //option
        PetInfo _info = null;
        public PetInfo info
        {
            get
            {

                if (_info == null)
                {
                    _info = PetInfo.GetInfo(id, idex);
                }
                return _info;
            }
            private set { }
        }
        public string GetAtlasPrefix()
        {
            // id 25, idex 2, shiny gives "025_2_S", while id 7 with idex 0 and not shiny gives
            // "007_".
            string prefix =  id.ToString("D3") + "_";
            if (idex > 0)
                prefix = prefix + idex.ToString() + "_";
            if (sg > 0)
                prefix += "S";
            return prefix;
        }
        //地图里面的贴图关联不一样
        public string GetOverWorldRes()
        {
            // Uses a different order than the atlas prefix: id 25, idex 2, shiny gives "025s_2".
            string res = id.ToString("D3");
            if (sg > 0)
                res += "s";
            if (idex > 0)
                res = res + "_" + idex.ToString();
            return res;
        }
        public void SetNewId(int idNew, int idexNew)
        {
            id = idNew;
            idex = idexNew;
            // Refreshes the cache at once, but sex and sg are not checked against the new species'
            // flags here.
            _info = PetInfo.GetInfo(id, idex);
        }
        public void ResetInfo()
        {
            _info = null;
        } 
    }
}
