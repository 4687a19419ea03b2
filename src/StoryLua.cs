/*
 * Holds the running Lua story behaviour in a static slot so CallLua can reach it; calls are
 * ignored when none is running.
 */
using UnityEngine;
using SLua;

public class StoryLua : LuaBehaviour {
	public static StoryLua cs;

	public override void OnBindLua() {
		base.OnBindLua();
	}

	public override void Start ()
	{
		cs = this;
		base.Start();
	}

	void OnDestroy() {
		if (cs == this) {
			cs = null;
		} 
	}

	public static void CallLua(string func, params object[] args) {
		if (cs != null) {
			cs.CallLuaFunction(func, args);
		}
	}
}
