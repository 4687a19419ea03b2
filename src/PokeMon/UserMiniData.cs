/*
 * Small serializable records for entities. EntityIdData identifies one by type and serial.
 * EntityPosData stores a map, instance, grid cell and height, and EntityMoveData stores the next
 * cell and movement settings. Each reads and writes short LitJson keys.
 */
using LitJson;

namespace PokeMon
{
	[SLua.CustomLuaClass]
	public class EntityIdData : JsonableData
	{
		/// <summary>
		/// sys is one shared instance, so changing its fields affects every user of it.
		/// </summary>
		public static EntityIdData sys = new EntityIdData();
		public EntityType eType;
		public int serial;
		public string name = string.Empty;

		public EntityIdData()
		{}

		public JsonData ToJsonData()
		{
			JsonData jd = new JsonData();
			jd["s"] = serial;
			jd["t"] = (int)eType;
			jd["n"] = name;
			return jd;
		}

		public void FromJsonData(JsonData jsonData)
		{
			serial = (int)jsonData["s"];
			eType = (EntityType)(int)jsonData["t"];
			name = (string)jsonData["n"];
		}

		/// <summary>
		/// Requires the exact runtime type EntityIdData, then defers to ==, which compares eType
		/// and serial and ignores name.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj == null)
				return false;
			if(obj.GetType() != typeof(EntityIdData))
				return false;
			EntityIdData p = (EntityIdData)obj;
			return (this == p);
		}

		public override int GetHashCode()
		{
			// Combines the same two fields that == compares, so equal ids hash alike: serial 12
			// with eType value 3 gives 123.
			return serial*10+(int)eType;
		}

		public override string ToString()
		{
			return eType.ToString() + "_" + serial.ToString();
		}

		public static bool operator == (EntityIdData left, EntityIdData right)
		{
			// Two nulls are equal; a null never equals a non-null id.
			if(object.ReferenceEquals(left, right))
				return true;
			if(object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
				return false;
			return (left.eType == right.eType &&
		        	left.serial == right.serial);
		}

		public static bool operator != (EntityIdData left, EntityIdData right)
		{
			return !(left == right);
		}
	}

	[SLua.CustomLuaClass]
	public class EntityPosData : JsonableData
	{
		public int mapId = 0;
		public long mapInstanceId = 0;
		public GridPos grid = new GridPos();
		public int h = 3;

		public EntityPosData(){}

		public EntityPosData Clone()
		{
			// Puts the grid values into a new GridPos, so the clone can move independently; Copy
			// instead overwrites the existing grid's fields.
			return new EntityPosData(){mapId=this.mapId, mapInstanceId=this.mapInstanceId, grid=new GridPos(){x=this.grid.x, y=this.grid.y}, h=this.h};
		}

		public void Copy(EntityPosData pos)
		{
			this.mapId = pos.mapId;
			this.mapInstanceId = pos.mapInstanceId;
			this.grid.x = pos.grid.x;
			this.grid.y = pos.grid.y;
			this.h = pos.h;
		}

		public JsonData ToJsonData()
		{
			JsonData jd = new JsonData();
			jd["m"] = mapId;
			jd["i"] = mapInstanceId;
			jd["x"] = grid.x;
			jd["y"] = grid.y;
			jd["h"] = h;
			return jd;
		}

		public void FromJsonData(JsonData jsonData)
		{
			mapId = (int)jsonData["m"];
			// LitJson reads a number that fits in int as int, so both forms are accepted for the
			// instance id.
			if(jsonData["i"].IsLong)
			{
				mapInstanceId = (long)jsonData["i"];
			}
			else
			{
				mapInstanceId = (int)jsonData["i"];
			}
			
			grid.x = (int)jsonData["x"];
			grid.y = (int)jsonData["y"];
			h = (int)jsonData["h"];
		}

		public void SetData(int m, int x, int y)
		{
			mapId = m;
			// Resets the instance id to 0 and leaves h unchanged.
			mapInstanceId = 0;
			grid.x = x;
			grid.y = y;
		}

		public int Distance(EntityPosData epd)
		{
			// Positions on different maps count as infinitely far; the instance id is not
			// compared.
			if(mapId != epd.mapId)
				return int.MaxValue;
			
			return grid.Distance(epd.grid);
		}
	}

	[SLua.CustomLuaClass]
	public class EntityMoveData : JsonableData
	{
		public GridPos gridNext = new GridPos();
		public int moveAct = 0;
		public int moveSpeed = 0;
		public int ride = 0;
		public int faceDir = 0;
		public bool moving = false;

		public EntityMoveData(){}

		/// <summary>
		/// moving is neither written nor read, so it keeps its default after a round trip.
		/// </summary>
		public JsonData ToJsonData()
		{
			JsonData jd = new JsonData();
			jd["x"] = gridNext.x;
			jd["y"] = gridNext.y;
			jd["a"] = moveAct;
			jd["sp"] = moveSpeed;
			jd["rd"] = ride;
			jd["fc"] = faceDir;
			return jd;
		}

		public void FromJsonData(JsonData jsonData)
		{
			gridNext.x = (int)jsonData["x"];
			gridNext.y = (int)jsonData["y"];
			moveAct = (int)jsonData["a"];
			moveSpeed = (int)jsonData["sp"];
			ride = (int)jsonData["rd"];
			faceDir = (int)jsonData["fc"];
		}
	}
}
