// Stand-in for SLua: LuaTable is a Lua table seen from C#; values read come back converted (table -> LuaTable, function -> LuaFunction, number -> double).
using MoonSharp.Interpreter;

namespace SLua
{
    public class LuaTable
    {
        internal Table table;

        internal LuaTable(Table table)
        {
            this.table = table;
        }

        public object this[string key]
        {
            get { return LuaState.ToObject(table.Get(key)); }
            set { table.Set(key, DynValue.FromObject(table.OwnerScript, value)); }
        }

        public object this[int index]
        {
            get { return LuaState.ToObject(table.Get(index)); }
            set { table.Set(index, DynValue.FromObject(table.OwnerScript, value)); }
        }

        public override bool Equals(object obj)
        {
            LuaTable other = obj as LuaTable;
            return other != null && other.table == table;
        }

        public override int GetHashCode()
        {
            return table.GetHashCode();
        }
    }
}
