// Stands in for uLua's LuaScriptMgr: one Lua 5.1 state, the wrap classes registered into it, and the C# values
// and objects (userdata handles into a C# object table) that the wrap functions push and read.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LuaInterface;
using UnityEngine;

namespace LuaInterface
{
    public class LuaMethod
    {
        public string name;
        public LuaCSFunction func;

        public LuaMethod(string str, LuaCSFunction f)
        {
            name = str;
            func = f;
        }
    }

    public class LuaField
    {
        public string name;
        public LuaCSFunction getter;
        public LuaCSFunction setter;

        public LuaField(string str, LuaCSFunction g, LuaCSFunction s)
        {
            name = str;
            getter = g;
            setter = s;
        }
    }
}

// uLua keeps LuaScriptMgr in the global namespace (GameScene uses it without naming LuaInterface)
public class LuaScriptMgr
{
    // Class tables by type name (methods in the table, fields through its ".get"/".set" tables, the base class by
    // ".base"), a weak table of the pushed objects' userdata, and the mark by which the guard reports an error.
    const string msSetup = @"
local classes, objects, fail = {}, setmetatable({}, { __mode = 'v' }), {}
local rawget, rawset, type, getmetatable, select, error, tostring = rawget, rawset, type, getmetatable, select, error, tostring
local function class(t)
    if type(t) == 'userdata' then return getmetatable(t) end
    return t
end
local function index(t, k)
    local c = class(t)
    while c do
        local v = rawget(c, k)
        if v ~= nil then return v end
        local get = rawget(c, '.get')[k]
        if get then return get(t) end
        c = classes[rawget(c, '.base')]
    end
end
local function newindex(t, k, v)
    local c = class(t)
    while c do
        local set = rawget(c, '.set')[k]
        if set then set(t, k, v) return end
        c = classes[rawget(c, '.base')]
    end
    if type(t) ~= 'table' then error('field or property ' .. tostring(k) .. ' does not exist', 2) end
    rawset(t, k, v)
end
local function check(...)
    if select('#', ...) == 2 and (...) == fail then error(select(2, ...), 2) end
    return ...
end
return {
    classes = classes, objects = objects, fail = fail, index = index, newindex = newindex,
    classmeta = { __index = index, __newindex = newindex },
    wrap = function(f) return function(...) return check(f(...)) end end,
    get = function(t, k) return t[k] end,
}";

    // Lua holds these as C functions: they live as long as the program
    static readonly List<LuaCSFunction> msFunctions = new List<LuaCSFunction>();
    static readonly LuaCSFunction msGuard = Guard;
    static readonly LuaCSFunction msCollect = Collect;
    static readonly LuaCSFunction msToString = ObjectToString;

    static readonly Dictionary<int, object> msObjects = new Dictionary<int, object>();
    static readonly Dictionary<object, int> msObjectIndex = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
    static readonly HashSet<Type> msClasses = new HashSet<Type>();
    static int msNextObject;

    IntPtr mL;

    public static LuaScriptMgr Instance { get; private set; }

    public IntPtr L
    {
        get { return mL; }
    }

    public LuaScriptMgr()
    {
        mL = LuaDLL.luaL_newstate();
        LuaDLL.luaL_openlibs(mL);
        if (LuaDLL.luaL_loadbuffer(mL, msSetup, "LuaScriptMgr") != 0 || LuaDLL.lua_pcall(mL, 0, 1, 0) != 0)
            throw PopError(mL, 0);
        // the metatable of objects whose type no wrap class registered
        LuaDLL.lua_createtable(mL, 0, 2);
        SetMetaMethods(mL);
        LuaDLL.lua_setfield(mL, -2, "object");
        LuaDLL.lua_setfield(mL, LuaDLL.LUA_REGISTRYINDEX, "ulua");
        Instance = this;
    }

    public object[] DoString(string chunk)
    {
        int top = LuaDLL.lua_gettop(mL);
        if (LuaDLL.luaL_loadbuffer(mL, chunk, "chunk") != 0 || LuaDLL.lua_pcall(mL, 0, LuaDLL.LUA_MULTRET, 0) != 0)
            throw PopError(mL, top);
        return PopResults(mL, top);
    }

    public void LuaGC()
    {
        LuaDLL.lua_gc(mL, LuaDLL.LUA_GCCOLLECT, 0);
    }

    public void Destroy()
    {
        LuaDLL.lua_close(mL);
        mL = IntPtr.Zero;
        msFunctions.Clear();
        msObjects.Clear();
        msObjectIndex.Clear();
        msClasses.Clear();
        if (Instance == this)
            Instance = null;
    }

    public static void RegisterLib(IntPtr L, string libName, Type t, LuaMethod[] regs, LuaField[] fields, Type baseType)
    {
        int top = LuaDLL.lua_gettop(L);
        int cls = top + 1;
        // From cls upward the stack holds the class table, then the .get table at cls+1 and the
        // .set table at cls+2. The two setfield calls below pop them from the top, so .set is
        // stored first.
        LuaDLL.lua_createtable(L, 0, regs.Length + 8);
        foreach (LuaMethod m in regs)
        {
            PushFunction(L, m.func);
            LuaDLL.lua_setfield(L, cls, m.name);
        }
        LuaDLL.lua_createtable(L, 0, fields.Length);
        LuaDLL.lua_createtable(L, 0, fields.Length);
        foreach (LuaField f in fields)
        {
            if (f.getter != null)
            {
                PushFunction(L, f.getter);
                LuaDLL.lua_setfield(L, cls + 1, f.name);
            }
            if (f.setter != null)
            {
                PushFunction(L, f.setter);
                LuaDLL.lua_setfield(L, cls + 2, f.name);
            }
        }
        LuaDLL.lua_setfield(L, cls, ".set");
        LuaDLL.lua_setfield(L, cls, ".get");
        if (baseType != null)
        {
            LuaDLL.lua_pushstring(L, baseType.FullName);
            LuaDLL.lua_setfield(L, cls, ".base");
        }
        GetUlua(L, "index");
        LuaDLL.lua_setfield(L, cls, "__index");
        GetUlua(L, "newindex");
        LuaDLL.lua_setfield(L, cls, "__newindex");
        SetMetaMethods(L);
        GetUlua(L, "classmeta");
        LuaDLL.lua_setmetatable(L, cls);
        GetUlua(L, "classes");
        LuaDLL.lua_pushvalue(L, cls);
        LuaDLL.lua_setfield(L, -2, t.FullName);
        LuaDLL.lua_pushvalue(L, cls);
        LuaDLL.lua_setfield(L, LuaDLL.LUA_GLOBALSINDEX, libName);
        LuaDLL.lua_settop(L, top);
        msClasses.Add(t);
    }

    public static void Push(IntPtr L, object o)
    {
        // Enum is tested before the numeric range because Type.GetTypeCode gives an enum the code
        // of its underlying integer type; without that order, enums would be pushed as plain
        // numbers.
        if (o == null || (o is UnityEngine.Object && (UnityEngine.Object)o == null))
            LuaDLL.lua_pushnil(L);
        else if (o is string)
            LuaDLL.lua_pushstring(L, (string)o);
        else if (o is bool)
            LuaDLL.lua_pushboolean(L, (bool)o);
        else if (o is Enum)
            PushObject(L, o);
        else if (Type.GetTypeCode(o.GetType()) >= TypeCode.SByte && Type.GetTypeCode(o.GetType()) <= TypeCode.Decimal)
            LuaDLL.lua_pushnumber(L, Convert.ToDouble(o));
        else if (o is LuaBase)
            ((LuaBase)o).Push(L);
        else if (o is Vector3)
            PushVector3(L, (Vector3)o);
        else
            PushObject(L, o);
    }

    public static void PushValue(IntPtr L, object o)
    {
        Push(L, o);
    }

    public static void PushObject(IntPtr L, object o)
    {
        if (o == null)
        {
            LuaDLL.lua_pushnil(L);
            return;
        }
        GetUlua(L, "objects");
        int index;
        // An object that was already pushed reuses its userdata while the weak objects table still
        // holds it. If Lua has collected that userdata, the slot is nil, so the nil is popped and
        // the object gets a fresh index. This keeps at most one live userdata per C# object.
        if (msObjectIndex.TryGetValue(o, out index))
        {
            LuaDLL.lua_rawgeti(L, -1, index);
            if (LuaDLL.lua_type(L, -1) == LuaTypes.LUA_TUSERDATA)
            {
                LuaDLL.lua_remove(L, -2);
                return;
            }
            LuaDLL.lua_settop(L, -2);
        }
        index = ++msNextObject;
        msObjects[index] = o;
        msObjectIndex[o] = index;
        Marshal.WriteInt32(LuaDLL.lua_newuserdata(L, (UIntPtr)sizeof(int)), index);
        PushMetatable(L, o.GetType());
        LuaDLL.lua_setmetatable(L, -2);
        LuaDLL.lua_pushvalue(L, -1);
        LuaDLL.lua_rawseti(L, -3, index);
        LuaDLL.lua_remove(L, -2);
    }

    static void PushVector3(IntPtr L, Vector3 v)
    {
        LuaDLL.lua_createtable(L, 0, 3);
        LuaDLL.lua_pushnumber(L, v.x);
        LuaDLL.lua_setfield(L, -2, "x");
        LuaDLL.lua_pushnumber(L, v.y);
        LuaDLL.lua_setfield(L, -2, "y");
        LuaDLL.lua_pushnumber(L, v.z);
        LuaDLL.lua_setfield(L, -2, "z");
    }

    public static object GetLuaObject(IntPtr L, int stackPos)
    {
        if (LuaDLL.lua_type(L, stackPos) != LuaTypes.LUA_TUSERDATA)
            return null;
        stackPos = Absolute(L, stackPos);
        int index = Marshal.ReadInt32(LuaDLL.lua_touserdata(L, stackPos));
        GetUlua(L, "objects");
        LuaDLL.lua_rawgeti(L, -1, index);
        bool ours = LuaDLL.lua_rawequal(L, -1, stackPos) != 0;
        LuaDLL.lua_settop(L, -3);
        object o;
        return ours && msObjects.TryGetValue(index, out o) ? o : null;
    }

    public static object GetNetObjectSelf(IntPtr L, int stackPos, string type)
    {
        object o = GetLuaObject(L, stackPos);
        if (o == null)
            LuaDLL.luaL_error(L, string.Format("object is nil when calling a method of {0}", type));
        return o;
    }

    public static object GetNetObject(IntPtr L, int stackPos, Type t)
    {
        object o = GetVarObject(L, stackPos);
        // nil is accepted only for reference types. A Lua number, read as a double, becomes an
        // enum value by truncation, so 2.7 gives 2. Anything else raises a bad argument error.
        if (o == null ? !t.IsValueType : t.IsInstanceOfType(o))
            return o;
        if (t.IsEnum && o is double)
            return Enum.ToObject(t, (long)(double)o);
        BadArgument(L, stackPos, t.Name);
        return null;
    }

    public static object GetUnityObject(IntPtr L, int stackPos, Type t)
    {
        return GetNetObject(L, stackPos, t);
    }

    public static object GetVarObject(IntPtr L, int stackPos)
    {
        switch (LuaDLL.lua_type(L, stackPos))
        {
            case LuaTypes.LUA_TNUMBER:
                return LuaDLL.lua_tonumber(L, stackPos);
            case LuaTypes.LUA_TSTRING:
                return LuaDLL.lua_tostring(L, stackPos);
            case LuaTypes.LUA_TBOOLEAN:
                return LuaDLL.lua_toboolean(L, stackPos);
            case LuaTypes.LUA_TUSERDATA:
                return GetLuaObject(L, stackPos);
            case LuaTypes.LUA_TTABLE:
                return new LuaTable(Reference(L, stackPos));
            case LuaTypes.LUA_TFUNCTION:
                return new LuaFunction(Reference(L, stackPos));
            default:
                return null;
        }
    }

    public static double GetNumber(IntPtr L, int stackPos)
    {
        if (LuaDLL.lua_type(L, stackPos) != LuaTypes.LUA_TNUMBER)
            BadArgument(L, stackPos, "number");
        return LuaDLL.lua_tonumber(L, stackPos);
    }

    public static bool GetBoolean(IntPtr L, int stackPos)
    {
        if (LuaDLL.lua_type(L, stackPos) != LuaTypes.LUA_TBOOLEAN)
            BadArgument(L, stackPos, "boolean");
        return LuaDLL.lua_toboolean(L, stackPos);
    }

    public static string GetString(IntPtr L, int stackPos)
    {
        LuaTypes type = LuaDLL.lua_type(L, stackPos);
        if (type != LuaTypes.LUA_TSTRING && type != LuaTypes.LUA_TNUMBER && type != LuaTypes.LUA_TNIL)
            BadArgument(L, stackPos, "string");
        return GetLuaString(L, stackPos);
    }

    // any value as text, as Lua's tostring writes it; nil is null
    public static string GetLuaString(IntPtr L, int stackPos)
    {
        LuaTypes type = LuaDLL.lua_type(L, stackPos);
        if (type == LuaTypes.LUA_TNIL || type == LuaTypes.LUA_TNONE)
            return null;
        if (type == LuaTypes.LUA_TSTRING)
            return LuaDLL.lua_tostring(L, stackPos);
        stackPos = Absolute(L, stackPos);
        LuaDLL.lua_getfield(L, LuaDLL.LUA_GLOBALSINDEX, "tostring");
        LuaDLL.lua_pushvalue(L, stackPos);
        LuaDLL.lua_pcall(L, 1, 1, 0);
        string s = LuaDLL.lua_tostring(L, -1);
        LuaDLL.lua_settop(L, -2);
        return s;
    }

    public static string[] GetParamsString(IntPtr L, int stackPos, int count)
    {
        string[] list = new string[count];
        for (int i = 0; i < count; ++i)
            list[i] = GetLuaString(L, stackPos + i);
        return list;
    }

    public static Vector3 GetVector3(IntPtr L, int stackPos)
    {
        if (LuaDLL.lua_type(L, stackPos) != LuaTypes.LUA_TTABLE)
            BadArgument(L, stackPos, "Vector3");
        stackPos = Absolute(L, stackPos);
        return new Vector3(RawNumber(L, stackPos, "x"), RawNumber(L, stackPos, "y"), RawNumber(L, stackPos, "z"));
    }

    static float RawNumber(IntPtr L, int table, string key)
    {
        LuaDLL.lua_pushstring(L, key);
        LuaDLL.lua_rawget(L, table);
        float v = (float)LuaDLL.lua_tonumber(L, -1);
        LuaDLL.lua_settop(L, -2);
        return v;
    }

    public static LuaFunction GetLuaFunction(IntPtr L, int stackPos)
    {
        if (LuaDLL.lua_type(L, stackPos) != LuaTypes.LUA_TFUNCTION)
            BadArgument(L, stackPos, "function");
        return new LuaFunction(Reference(L, stackPos));
    }

    public static LuaFunction ToLuaFunction(IntPtr L, int stackPos)
    {
        if (LuaDLL.lua_type(L, stackPos) != LuaTypes.LUA_TFUNCTION)
            return null;
        return new LuaFunction(Reference(L, stackPos));
    }

    public static void CheckArgsCount(IntPtr L, int count)
    {
        int n = LuaDLL.lua_gettop(L);
        if (n != count)
            LuaDLL.luaL_error(L, string.Format("no overload for method takes '{0}' arguments, {1} expected", n, count));
    }

    public static bool CheckTypes(IntPtr L, int begin, params Type[] types)
    {
        for (int i = 0; i < types.Length; ++i)
        {
            if (!CheckType(L, types[i], begin + i))
                return false;
        }
        return true;
    }

    public static bool CheckParamsType(IntPtr L, Type t, int begin, int count)
    {
        for (int i = 0; i < count; ++i)
        {
            if (!CheckType(L, t, begin + i))
                return false;
        }
        return true;
    }

    static bool CheckType(IntPtr L, Type t, int stackPos)
    {
        if (t == typeof(object))
            return true;
        switch (LuaDLL.lua_type(L, stackPos))
        {
            case LuaTypes.LUA_TNIL:
                return !t.IsValueType;
            case LuaTypes.LUA_TNUMBER:
                return t.IsPrimitive && t != typeof(bool) && t != typeof(char);
            case LuaTypes.LUA_TSTRING:
                return t == typeof(string);
            case LuaTypes.LUA_TBOOLEAN:
                return t == typeof(bool);
            case LuaTypes.LUA_TFUNCTION:
                return t == typeof(LuaFunction) || typeof(Delegate).IsAssignableFrom(t);
            case LuaTypes.LUA_TTABLE:
                return t == typeof(LuaTable) || t == typeof(Vector3);
            case LuaTypes.LUA_TUSERDATA:
                return t.IsInstanceOfType(GetLuaObject(L, stackPos));
            default:
                return false;
        }
    }

    static void BadArgument(IntPtr L, int stackPos, string expected)
    {
        string got = LuaDLL.lua_type(L, stackPos).ToString().Substring(6).ToLowerInvariant();
        LuaDLL.luaL_error(L, string.Format("bad argument #{0} ({1} expected, got {2})", stackPos, expected, got));
    }

    static int Absolute(IntPtr L, int stackPos)
    {
        // This turns a relative index into an absolute one so it stays valid after later pushes;
        // for example, -1 with four values on the stack gives 4. Pseudo-indices at or below
        // LUA_REGISTRYINDEX are kept as they are.
        return stackPos < 0 && stackPos > LuaDLL.LUA_REGISTRYINDEX ? LuaDLL.lua_gettop(L) + stackPos + 1 : stackPos;
    }

    static int Reference(IntPtr L, int stackPos)
    {
        LuaDLL.lua_pushvalue(L, stackPos);
        return LuaDLL.luaL_ref(L, LuaDLL.LUA_REGISTRYINDEX);
    }

    internal static void GetUlua(IntPtr L, string key)
    {
        LuaDLL.lua_getfield(L, LuaDLL.LUA_REGISTRYINDEX, "ulua");
        LuaDLL.lua_getfield(L, -1, key);
        LuaDLL.lua_remove(L, -2);
    }

    internal static LuaException PopError(IntPtr L, int top)
    {
        string message = LuaDLL.lua_tostring(L, -1);
        LuaDLL.lua_settop(L, top);
        return new LuaException(message);
    }

    internal static object[] PopResults(IntPtr L, int top)
    {
        // The results are every value above top. For example, top 3 with gettop 5 reads two values
        // from slots 4 and 5, then cuts the stack back to 3.
        object[] results = new object[LuaDLL.lua_gettop(L) - top];
        for (int i = 0; i < results.Length; ++i)
            results[i] = GetVarObject(L, top + 1 + i);
        LuaDLL.lua_settop(L, top);
        return results;
    }

    // the class table of the type or its nearest registered base, else the plain object metatable
    static void PushMetatable(IntPtr L, Type type)
    {
        Type t = type;
        while (t != null && !msClasses.Contains(t))
            t = t.BaseType;
        GetUlua(L, t != null ? "classes" : "object");
        if (t != null)
        {
            LuaDLL.lua_getfield(L, -1, t.FullName);
            LuaDLL.lua_remove(L, -2);
        }
    }

    static void SetMetaMethods(IntPtr L)
    {
        LuaDLL.lua_pushcclosure(L, msCollect, 0);
        LuaDLL.lua_setfield(L, -2, "__gc");
        LuaDLL.lua_pushcclosure(L, msToString, 0);
        LuaDLL.lua_setfield(L, -2, "__tostring");
    }

    // A C# function as Lua calls it: through the guard, whose errors the Lua wrapper raises once back in Lua.
    static void PushFunction(IntPtr L, LuaCSFunction func)
    {
        GetUlua(L, "wrap");
        LuaDLL.lua_pushnumber(L, msFunctions.Count);
        msFunctions.Add(func);
        LuaDLL.lua_pushcclosure(L, msGuard, 1);
        LuaDLL.lua_pcall(L, 1, 1, 0);
    }

    static int Guard(IntPtr L)
    {
        LuaCSFunction func = msFunctions[(int)LuaDLL.lua_tonumber(L, LuaDLL.lua_upvalueindex(1))];
        try
        {
            return func(L);
        }
        catch (Exception e)
        {
            // The catch returns exactly two values, the fail mark and the text, which is the pair
            // that check in the setup chunk turns into a Lua error. A LuaException gives its bare
            // message; any other exception gives its full ToString, stack trace included.
            LuaDLL.lua_settop(L, 0);
            GetUlua(L, "fail");
            LuaDLL.lua_pushstring(L, e is LuaException ? e.Message : e.ToString());
            return 2;
        }
    }

    static int Collect(IntPtr L)
    {
        int index = Marshal.ReadInt32(LuaDLL.lua_touserdata(L, 1));
        object o;
        int last;
        // The reverse entry is removed only when it still names this index. The object may already
        // have been pushed again under a newer index before this userdata's __gc ran.
        if (msObjects.Remove(index, out o) && msObjectIndex.TryGetValue(o, out last) && last == index)
            msObjectIndex.Remove(o);
        return 0;
    }

    static int ObjectToString(IntPtr L)
    {
        object o = GetLuaObject(L, 1);
        string s;
        try
        {
            s = o != null ? o.ToString() : "null";
        }
        catch (Exception)
        {
            s = o.GetType().FullName;
        }
        LuaDLL.lua_pushstring(L, s);
        return 1;
    }
}
