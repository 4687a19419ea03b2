/*
 * Attaches a Lua script to a GameObject through SLua. BindLua runs the script file, keeps the
 * table it returns and caches its OnStart and OnUpdate functions. Start and Update then call these
 * with the table as first argument and this component as second. CallLuaFunction calls any other
 * function in the table by name. Subclasses can override OnBindLua, which runs after the functions
 * are cached.
 */
using System;
using UnityEngine;
using SLua;

[CustomLuaClass]
[AddComponentMenu("Lua/LuaBehaviour")]
public class LuaBehaviour : MonoBehaviour
{
    public LuaTable luaTab = null;
    public LuaFunction luaUpdate = null;
    public LuaFunction luaStart = null;
    public string myLuaFile = null;

    public LuaBehaviour()
    {

    }

    public void BindLua(string luaFile)
    {
        myLuaFile = luaFile;
        luaTab = (LuaTable)ResMgr.cs.luaSvr.start(luaFile);
        // Any exception while reading these entries is only logged, so binding still finishes and
        // OnBindLua still runs.
        try
        {
            luaUpdate = (LuaFunction)luaTab["OnUpdate"];
            luaStart = (LuaFunction)luaTab["OnStart"];
        }
        catch (Exception e)
        {
            Debug.Log("BindLua " + luaFile + " exception:" + e.Message);
        }

        OnBindLua();
    }

    public virtual void OnBindLua()
    {

    }

    /// <summary>
    /// Unity calls Start once before the first Update, so BindLua must run before then for OnStart
    /// to fire; a later bind only gets OnUpdate.
    /// </summary>
    public virtual void Start()
    {
        if (luaStart != null)
        {
            luaStart.call(luaTab, this);
        }
    }

    public virtual void Update()
    {
        if (luaUpdate != null)
        {
            luaUpdate.call(luaTab, this);
        }
    }

    public static LuaBehaviour GetLuaComponent(GameObject go)
    {
        return go.GetComponent<LuaBehaviour>();
    }

    public static LuaTable GetLuaTab(GameObject go)
    {
        LuaBehaviour luaBeha = GetLuaComponent(go);
        if (luaBeha != null)
        {
            return luaBeha.luaTab;
        }

        return null;
    }

    public void CallLuaFunction(string funcName, params object[] args)
    {
        // A component that was never bound does nothing, and a null entry for the name is ignored.
        if (luaTab == null)
        {
            return;
        }

        LuaFunction func = (LuaFunction)luaTab[funcName];
        if (func != null)
        {
            // Up to five arguments are passed one by one after the table. With six or more, the
            // whole array is passed after the table rather than spread out.
            if (args == null || args.Length == 0)
            {
                func.call(luaTab);
            }
            else if (args.Length == 1)
            {
                func.call(luaTab, args[0]);
            }
            else if (args.Length == 2)
            {
                func.call(luaTab, args[0], args[1]);
            }
            else if (args.Length == 3)
            {
                func.call(luaTab, args[0], args[1], args[2]);
            }
            else if (args.Length == 4)
            {
                func.call(luaTab, args[0], args[1], args[2], args[3]);
            }
            else if (args.Length == 5)
            {
                func.call(luaTab, args[0], args[1], args[2], args[3], args[4]);
            }
            else
            {
                func.call(luaTab, args);
            }
        }
    }
}
