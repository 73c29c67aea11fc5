// Stands in for uLua's LuaDLL: the Lua 5.1 C API, handed on to Debian's liblua5.1 (liblua5.1.so.0).
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace LuaInterface
{
    public enum LuaTypes
    {
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int LuaCSFunction(IntPtr L);

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t)
        {
        }
    }

    public class LuaException : Exception
    {
        public LuaException(string message)
            : base(message)
        {
        }
    }

    public static class LuaDLL
    {
        const string LUADLL = "lua5.1";

        public const int LUA_REGISTRYINDEX = -10000;
        public const int LUA_GLOBALSINDEX = -10002;
        public const int LUA_MULTRET = -1;
        public const int LUA_GCCOLLECT = 2;

        // The library goes by its soname, found by the loader on x86 and Arm alike; else in Debian's multiarch folder.
#pragma warning disable CA2255 // registered when the assembly loads, before any call into Lua
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init()
        {
            NativeLibrary.SetDllImportResolver(typeof(LuaDLL).Assembly, Resolve);
        }

        static IntPtr Resolve(string name, Assembly assembly, DllImportSearchPath? path)
        {
            IntPtr handle = IntPtr.Zero;
            // A zero handle for any other name lets the runtime fall back to its default search.
            // For lua5.1, a failed soname lookup drops through to the multiarch path. If that also
            // fails, zero is returned, and the DllImport call then throws DllNotFoundException.
            if (name != LUADLL || NativeLibrary.TryLoad("liblua5.1.so.0", out handle))
                return handle;
            // Any architecture other than Arm64 is sent to the x86_64 folder.
            string triplet = RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? "aarch64-linux-gnu" : "x86_64-linux-gnu";
            NativeLibrary.TryLoad("/usr/lib/" + triplet + "/liblua5.1.so.0", out handle);
            return handle;
        }

        // luaL_error's longjmp must not cross managed frames: the error goes up as an exception,
        // and LuaScriptMgr's guard raises it in Lua once the C# function has returned.
        public static int luaL_error(IntPtr L, string message)
        {
            throw new LuaException(message);
        }

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr luaL_newstate();

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void luaL_openlibs(IntPtr L);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_close(IntPtr L);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_gettop(IntPtr L);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_settop(IntPtr L, int index);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushvalue(IntPtr L, int index);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_remove(IntPtr L, int index);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern LuaTypes lua_type(IntPtr L, int index);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern double lua_tonumber(IntPtr L, int index);

        [DllImport(LUADLL, EntryPoint = "lua_toboolean", CallingConvention = CallingConvention.Cdecl)]
        static extern int lua_tobooleanint(IntPtr L, int index);

        public static bool lua_toboolean(IntPtr L, int index)
        {
            return lua_tobooleanint(L, index) != 0;
        }

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr lua_tolstring(IntPtr L, int index, out UIntPtr len);

        public static string lua_tostring(IntPtr L, int index)
        {
            UIntPtr len;
            IntPtr s = lua_tolstring(L, index, out len);
            return s == IntPtr.Zero ? null : Marshal.PtrToStringUTF8(s, (int)len);
        }

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_rawequal(IntPtr L, int index1, int index2);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr lua_touserdata(IntPtr L, int index);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr lua_newuserdata(IntPtr L, UIntPtr size);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushnil(IntPtr L);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushnumber(IntPtr L, double n);

        [DllImport(LUADLL, EntryPoint = "lua_pushboolean", CallingConvention = CallingConvention.Cdecl)]
        static extern void lua_pushbooleanint(IntPtr L, int b);

        public static void lua_pushboolean(IntPtr L, bool b)
        {
            lua_pushbooleanint(L, b ? 1 : 0);
        }

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        static extern void lua_pushlstring(IntPtr L, byte[] s, UIntPtr len);

        public static void lua_pushstring(IntPtr L, string s)
        {
            // A null string throws ArgumentNullException here, while Lua's C lua_pushstring pushes
            // nil for a null pointer. Passing the byte length keeps any embedded zero bytes.
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            lua_pushlstring(L, bytes, (UIntPtr)bytes.Length);
        }

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_pushcclosure(IntPtr L, LuaCSFunction fn, int n);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_createtable(IntPtr L, int narr, int nrec);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_getfield(IntPtr L, int index, string k);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_setfield(IntPtr L, int index, string k);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_rawget(IntPtr L, int index);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_rawgeti(IntPtr L, int index, int n);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void lua_rawseti(IntPtr L, int index, int n);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_setmetatable(IntPtr L, int index);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_pcall(IntPtr L, int nargs, int nresults, int errfunc);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        static extern int luaL_loadbuffer(IntPtr L, byte[] buff, UIntPtr size, string name);

        public static int luaL_loadbuffer(IntPtr L, string chunk, string name)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(chunk);
            return luaL_loadbuffer(L, bytes, (UIntPtr)bytes.Length, name);
        }

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int luaL_ref(IntPtr L, int t);

        [DllImport(LUADLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int lua_gc(IntPtr L, int what, int data);

        public static int lua_upvalueindex(int i)
        {
            return LUA_GLOBALSINDEX - i;
        }
    }
}
