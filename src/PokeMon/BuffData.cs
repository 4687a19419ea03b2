/*
 * Holds one buff's id, display text, pet position and property bag, and converts them to and from
 * a compact LitJson object. The property bag can also carry a whole pet snapshot as JSON text.
 */
using LitJson;

namespace PokeMon
{
	public class BuffData : JsonableData
	{
		// 所有buff的属性属性
		public int buffId = 0;
		public int effectRound = 0;
		public PropMgr propMgr = new PropMgr();

		// 只有精灵buff和人物buff有的属性
		public int pos = 0;

		// 只用来显示buff，仅人物和精灵有
		public int lifeRound = 1;
		public string clientShow = string.Empty;

		public BuffData()
		{}

		/// <summary>
		/// Writes only id, cs, pos and prop, and FromJsonData reads back the same four keys.
		/// </summary>
		public virtual JsonData ToJsonData()
		{
			JsonData jd = new JsonData();
			jd["id"] = buffId;
			jd["cs"] = clientShow;
			jd["pos"] = pos;
			jd["prop"] = propMgr.ToJsonData();
			return jd;
		}

		public virtual void FromJsonData(JsonData json)
		{
			buffId = (int)json["id"];
			clientShow = (string)json["cs"];
			pos = (int)json["pos"];
			propMgr.FromJsonData(json["prop"]);
		}

		public PetData GetOriPetData()
		{
			// Parses the JSON text that SetOriPetData stored under oriPet into a fresh PetData.
			JsonData json = JsonMapper.ToObject(propMgr.GetProp("oriPet"));
			PetData d = new PetData();
			d.FromJsonData(json);
			return d;
		}

		public void SetOriPetData(PetData pet)
		{
			propMgr.SetProp("oriPet", pet.ToJsonData().ToJson());
		}
	}
}
