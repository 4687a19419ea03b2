/*
 * An Entity for Lua scripts that binds to the world's current map when constructed, converts grid
 * positions to pixel positions, and forwards messages to an attached view through a static
 * delegate.
 */
using UnityEngine;
using PokeMon;
using SLua;

namespace PokeMon {
	[CustomLuaClass]
	public class EntityProxy : Entity {
		#region view
		public object view;
		public static DelegateSendMsgToView sendMsg;
		public void SendMsgToView(string msg) {
			if(view != null) {
				sendMsg(view, msg);
			}
		}
		#endregion

		public EntityProxy() {
			this.myMap = WorldProxy.instance.curMap;
		}
		public MapProxy curMap {
			get {
				return this.myMap as MapProxy;
			}
		}
		#region pos logic
		public static Vector3 GetPixelPos(GridPos grid) {
			// Each grid cell is 32 pixels and y grows downward, e.g. grid (2,3) gives (80, -120,
			// 0).
			return new Vector3(grid.x*32+16,
			                   -grid.y*32-24,
			                   0f);
		}
		
		public virtual Vector3 GetPixelPos() {
			return GetPixelPos(pos.grid);
		}
		
		public virtual Vector3 GetNextPos() {
			return GetPixelPos(move.gridNext);
		}
		#endregion

		#region prop managment
		public PropMgr propMgr = new PropMgr();
		
		public virtual void OnPropChanged(string prop, string val) {
			SendMsgToView("OnPropChanged");
		}
		#endregion

		public int fightState;	// 遇敌状态
		public bool always_moving;
	}

}
