// Stand-in for SLua: marks a class that LuaSvr.init binds into Lua (as a global of its class name).
using System;

namespace SLua
{
    // Written [CustomLuaClass] or [CustomLuaClassAttribute]; a second class named
    // CustomLuaClassAttributeAttribute would make [CustomLuaClassAttribute] ambiguous (CS1614).
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public class CustomLuaClassAttribute : Attribute
    {
    }
}
