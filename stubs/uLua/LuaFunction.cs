// Stands in for uLua's LuaBase, LuaFunction and LuaTable: Lua values held from C# by a reference in the registry.
using System;

namespace LuaInterface
{
    /// <summary>
    /// The registry reference is held for good: unlike uLua's LuaBase, this class has no Dispose or
    /// Release, so the referenced value is never unreferenced.
    /// </summary>
    public class LuaBase
    {
        protected readonly int mReference;

        internal LuaBase(int reference)
        {
            mReference = reference;
        }

        internal void Push(IntPtr L)
        {
            LuaDLL.lua_rawgeti(L, LuaDLL.LUA_REGISTRYINDEX, mReference);
        }

        protected static IntPtr MainState
        {
            get { return LuaScriptMgr.Instance.L; }
        }
    }

    public class LuaFunction : LuaBase
    {
        internal LuaFunction(int reference)
            : base(reference)
        {
        }

        public object[] Call(params object[] args)
        {
            IntPtr L = MainState;
            int top = LuaDLL.lua_gettop(L);
            Push(L);
            foreach (object arg in args)
                LuaScriptMgr.Push(L, arg);
            if (LuaDLL.lua_pcall(L, args.Length, LuaDLL.LUA_MULTRET, 0) != 0)
                throw LuaScriptMgr.PopError(L, top);
            return LuaScriptMgr.PopResults(L, top);
        }
    }

    public class LuaTable : LuaBase
    {
        internal LuaTable(int reference)
            : base(reference)
        {
        }

        // t[field] as Lua reads it, metatables included
        public object this[string field]
        {
            get
            {
                IntPtr L = MainState;
                int top = LuaDLL.lua_gettop(L);
                LuaScriptMgr.GetUlua(L, "get");
                Push(L);
                LuaDLL.lua_pushstring(L, field);
                if (LuaDLL.lua_pcall(L, 2, 1, 0) != 0)
                    throw LuaScriptMgr.PopError(L, top);
                return LuaScriptMgr.PopResults(L, top)[0];
            }
        }
    }
}
