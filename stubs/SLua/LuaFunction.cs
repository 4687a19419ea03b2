// Stand-in for SLua: LuaFunction is a Lua function seen from C#; call passes each argument as a Lua value and returns the first result converted.
using MoonSharp.Interpreter;
using UnityEngine;

namespace SLua
{
    public class LuaFunction
    {
        internal DynValue func;
        Script script;

        internal LuaFunction(DynValue func)
        {
            this.func = func;
            // Unlike SLua, which calls through a native Lua state, this stub keeps a MoonSharp
            // value and runs it in the script that owns the function, or in the main state for a
            // C# function.
            script = func.Type == DataType.Function ? func.Function.OwnerScript : LuaSvr.mainState.script;
        }

        public object call()
        {
            return invoke(new object[0]);
        }

        public object call(object a1)
        {
            return invoke(new object[] { a1 });
        }

        public object call(object a1, object a2)
        {
            return invoke(new object[] { a1, a2 });
        }

        public object call(object a1, object a2, object a3)
        {
            return invoke(new object[] { a1, a2, a3 });
        }

        public object call(params object[] args)
        {
            return invoke(args ?? new object[] { null });
        }

        object invoke(object[] args)
        {
            DynValue[] luaArgs = new DynValue[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                luaArgs[i] = DynValue.FromObject(script, args[i]);
            }
            try
            {
                return LuaState.ToObject(script.Call(func, luaArgs));
            }
            catch (InterpreterException e)
            {
                Debug.LogError("lua error: " + (e.DecoratedMessage ?? e.Message));
                return null;
            }
        }
    }
}
