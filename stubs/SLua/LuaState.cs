// Stand-in for SLua: LuaState is one Lua interpreter (a MoonSharp Script) with its globals, script loading and value conversion.
using System;
using System.IO;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Loaders;
using UnityEngine;

namespace SLua
{
    public class LuaState
    {
        internal Script script;
        // Makes the Lua face of a C# class: a table reading and writing the class's static members,
        // and called like a function to construct one, e.g. UnityEngine.Vector3(1, 2, 3).
        DynValue classMaker;

        static LuaState()
        {
            // Any C# object handed to Lua (engine objects, game data, LitJson nodes) becomes userdata
            // without being listed first.
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
            Script.GlobalOptions.CustomConverters.SetClrToScriptCustomConversion<LuaTable>((s, t) => DynValue.NewTable(t.table));
            Script.GlobalOptions.CustomConverters.SetClrToScriptCustomConversion<LuaFunction>((s, f) => f.func);
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Table, typeof(LuaTable), v => new LuaTable(v.Table));
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function, typeof(LuaFunction), v => new LuaFunction(v));
            Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.ClrFunction, typeof(LuaFunction), v => new LuaFunction(v));
        }

        public LuaState()
        {
            script = new Script(CoreModules.Preset_Complete);
            script.Options.DebugPrint = s => Debug.Log(s);
            script.Options.ScriptLoader = new ResourcesScriptLoader();
            classMaker = script.DoString(
                "return function(st) return setmetatable({}, { __index = st, __newindex = st, " +
                "__call = function(_, ...) return st.__new(...) end }) end");

            // Engine classes are reached as UnityEngine.Name, each bound the first time it is named.
            Table unityNs = new Table(script);
            Table meta = new Table(script);
            meta["__index"] = (Func<Table, string, DynValue>)((ns, name) =>
            {
                Type t = typeof(UnityEngine.Object).Assembly.GetType("UnityEngine." + name);
                if (t == null)
                {
                    return DynValue.Nil;
                }
                DynValue cls = classOf(t);
                ns.Set(name, cls);
                return cls;
            });
            unityNs.MetaTable = meta;
            script.Globals["UnityEngine"] = unityNs;
        }

        /// <summary>
        /// A global, e.g. state["WorldProxy"]; tables and functions come back as LuaTable/LuaFunction.
        /// </summary>
        public object this[string path]
        {
            get { return ToObject(script.Globals.Get(path)); }
            set { script.Globals.Set(path, DynValue.FromObject(script, value)); }
        }

        public LuaFunction getFunction(string key)
        {
            return this[key] as LuaFunction;
        }

        public object doString(string str, string chunkname = "chunk")
        {
            try
            {
                return ToObject(script.DoString(str, null, chunkname));
            }
            catch (InterpreterException e)
            {
                Debug.LogError("lua error in " + chunkname + ": " + (e.DecoratedMessage ?? e.Message));
                return null;
            }
        }

        /// <summary>
        /// Runs the text asset fn from Resources and returns what the script returns.
        /// </summary>
        public object doFile(string fn)
        {
            string text = LoadText(fn);
            if (text == null)
            {
                Debug.LogError("Can't find lua file " + fn);
                return null;
            }
            return doString(text, fn);
        }

        internal void bindClass(Type t)
        {
            UserData.RegisterType(t);
            DynValue st = classOf(t);
            script.Globals[t.Name] = st;

            // Also as Namespace.ClassName.
            if (!string.IsNullOrEmpty(t.Namespace))
            {
                Table ns = script.Globals;
                foreach (string part in t.Namespace.Split('.'))
                {
                    DynValue sub = ns.RawGet(part);
                    if (sub == null || sub.Type != DataType.Table)
                    {
                        sub = DynValue.NewTable(script);
                        ns[part] = sub;
                    }
                    ns = sub.Table;
                }
                ns[t.Name] = st;
            }
        }

        DynValue classOf(Type t)
        {
            return script.Call(classMaker, UserData.CreateStatic(t));
        }

        /// <summary>
        /// Script text of Resources/fn (a .lua/.txt text asset); fn may also carry the extension.
        /// </summary>
        internal static string LoadText(string fn)
        {
            TextAsset ta = Resources.Load(fn) as TextAsset;
            if (ta == null && Path.HasExtension(fn))
            {
                ta = Resources.Load(Path.ChangeExtension(fn, null)) as TextAsset;
            }
            return ta == null ? null : ta.text;
        }

        internal static object ToObject(DynValue v)
        {
            if (v == null)
            {
                return null;
            }
            switch (v.Type)
            {
                case DataType.Nil:
                case DataType.Void:
                    return null;
                case DataType.Boolean:
                    return v.Boolean;
                case DataType.Number:
                    return v.Number;
                case DataType.String:
                    return v.String;
                case DataType.Table:
                    return new LuaTable(v.Table);
                case DataType.Function:
                case DataType.ClrFunction:
                    return new LuaFunction(v);
                case DataType.UserData:
                    return v.UserData.Object;
                case DataType.Tuple:
                    return v.Tuple.Length > 0 ? ToObject(v.Tuple[0]) : null;
                default:
                    return v.ToObject();
            }
        }
    }

    /// <summary>
    /// require "a.b" reads Resources/a/b like doFile.
    /// </summary>
    class ResourcesScriptLoader : ScriptLoaderBase
    {
        public ResourcesScriptLoader()
        {
            ModulePaths = new string[] { "?" };
            IgnoreLuaPathGlobal = true;
        }

        public override object LoadFile(string file, Table globalContext)
        {
            string text = LuaState.LoadText(file);
            if (text == null)
            {
                throw new FileNotFoundException("Can't find lua file " + file);
            }
            return text;
        }

        public override bool ScriptFileExists(string name)
        {
            return LuaState.LoadText(name) != null;
        }
    }
}
