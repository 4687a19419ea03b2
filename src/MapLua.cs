/*
 * Keeps the map's Lua behaviour in the static cs so that CallLua can forward events from anywhere.
 * Calls are dropped when no instance is registered, which is the case before Start and after
 * OnDestroy.
 */
using UnityEngine;
using SLua;

public class MapLua : LuaBehaviour
{
	public static MapLua cs;

	public override void OnBindLua ()
	{
		base.OnBindLua ();
	}

	public void BindLuaScript()
	{
		try {
		} catch (System.Exception err) {
			Debug.LogError ("bind map lua exception:" + err.Message);
		}
	}

	public override void Start ()
	{
		cs = this;
	}

	void OnDestroy()
	{
		if (cs == this) {
			cs = null;
		}
	}

	public override void Update ()
	{
	}

	public static void CallLua(string func, params object[] args)
	{
		if (cs != null) {
			cs.CallLuaFunction (func, args);
		}
	}
}
