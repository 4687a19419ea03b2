// Stand-in for SLua: LuaSvr sets up the main Lua state (MoonSharp), exposes [CustomLuaClass] classes and runs scripts from Resources.
using System;
using System.Reflection;
using MoonSharp.Interpreter;

namespace SLua
{
    public enum LuaSvrFlag
    {
        LSF_BASIC = 0,
        LSF_DEBUG = 1,
    }

    public class LuaSvr
    {
        public static LuaState mainState;
        public LuaState luaState;

        /// <summary>
        /// Creates the main state and binds every class marked [CustomLuaClass] as a global of its
        /// class name (also reachable as Namespace.ClassName); tick gets the progress (0..100),
        /// complete runs once everything is bound.
        /// </summary>
        public void init(Action<int> tick, Action complete, LuaSvrFlag flag = LuaSvrFlag.LSF_BASIC)
        {
            luaState = new LuaState();
            mainState = luaState;

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; i < assemblies.Length; i++)
            {
                Assembly a = assemblies[i];
                if (a.IsDynamic)
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && !t.IsGenericTypeDefinition && t.IsDefined(typeof(CustomLuaClassAttribute), false))
                    {
                        luaState.bindClass(t);
                    }
                }
                if (tick != null)
                {
                    tick((i + 1) * 100 / assemblies.Length);
                }
            }

            if (complete != null)
            {
                complete();
            }
        }

        /// <summary>
        /// Runs the script main (a text asset under Resources, e.g. Resources/main.lua) and returns
        /// what it returns: a LuaTable, LuaFunction, double, string, bool, C# object or null.
        /// </summary>
        public object start(string main)
        {
            if (main == null)
            {
                return null;
            }
            return luaState.doFile(main);
        }
    }
}
