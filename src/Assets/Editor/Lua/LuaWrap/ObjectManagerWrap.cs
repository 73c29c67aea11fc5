/*
 * Exposes ObjectManager to Lua scripts through the LuaInterface binding layer. Register builds a
 * table of callable functions and a table of field accessors, and hands both to LuaScriptMgr under
 * the Lua name "ObjectManager". Each callback reads its arguments off the Lua stack, converts them
 * to C# types, calls the matching ObjectManager member and pushes any result back. The return
 * value is the number of results pushed. Static members are called without a receiver, while
 * instance members expect the ObjectManager at stack index 1, as a colon call supplies it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

public class ObjectManagerWrap
{
	public static void Register(IntPtr L)
	{
		// Lua-visible function names map to the callbacks below, and "New" is routed to the
		// constructor wrapper. A name missing here cannot be called from Lua even if its callback
		// exists.
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("GetObjectConfig", GetObjectConfig),
			new LuaMethod("GetObjectFactory", GetObjectFactory),
			new LuaMethod("FindObjectByConfigIndex", FindObjectByConfigIndex),
			new LuaMethod("FindAliveObjectByConfigIndex", FindAliveObjectByConfigIndex),
			new LuaMethod("RegisterObjectFactory", RegisterObjectFactory),
			new LuaMethod("NewObject", NewObject),
			new LuaMethod("CreateObject", CreateObject),
			new LuaMethod("RemoveObject", RemoveObject),
			new LuaMethod("AppendObject", AppendObject),
			new LuaMethod("GetObject", GetObject),
			new LuaMethod("FindObjectByDBID", FindObjectByDBID),
			new LuaMethod("DeleteObject", DeleteObject),
			new LuaMethod("Update", Update),
			new LuaMethod("ClearAll", ClearAll),
			new LuaMethod("Use", Use),
			new LuaMethod("New", _CreateObjectManager),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Self and nameCode are static on ObjectManager, so their accessors ignore the receiver,
		// while mObjectMap is read from the instance at index 1.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("Self", get_Self, set_Self),
			new LuaField("nameCode", get_nameCode, set_nameCode),
			new LuaField("mObjectMap", get_mObjectMap, set_mObjectMap),
		};

		// System.Object is passed as the base type, so no ObjectManager base class is chained in
		// for member lookup from Lua.
		LuaScriptMgr.RegisterLib(L, "ObjectManager", typeof(ObjectManager), regs, fields, typeof(System.Object));
	}

	/// <summary>
	/// The attribute marks these static methods as callable from native Lua code, which
	/// ahead-of-time compiled Mono builds need for delegates handed to native code.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateObjectManager(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// Only a call with no arguments constructs, so ObjectManager.New(x) raises a Lua error
		// rather than ignoring x.
		if (count == 0)
		{
			ObjectManager obj = new ObjectManager();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: ObjectManager.New");
		}

		// luaL_error raises a Lua error and does not return under the Lua C API, so this line
		// exists only because C# needs a value on every path.
		return 0;
	}
	
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Self(IntPtr L)
	{
		LuaScriptMgr.PushObject(L, ObjectManager.Self);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_nameCode(IntPtr L)
	{
		LuaScriptMgr.Push(L, ObjectManager.nameCode);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mObjectMap(IntPtr L)
	{
		// A getter receives the indexed object at stack index 1, which is why the instance is read
		// from there.
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		ObjectManager obj = (ObjectManager)o;

		// A null result is reported in two ways: a plain Lua table at index 1 means the member
		// name was not found on it, and anything else, such as nil, means indexing a nil value.
		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name mObjectMap");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index mObjectMap on a nil value");
			}
		}

		LuaScriptMgr.PushObject(L, obj.mObjectMap);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_Self(IntPtr L)
	{
		// Setters run as __newindex handlers, which receive table, key and value, so the new value
		// sits at index 3.
		ObjectManager.Self = (ObjectManager)LuaScriptMgr.GetNetObject(L, 3, typeof(ObjectManager));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_nameCode(IntPtr L)
	{
		// Lua numbers are doubles, and the cast truncates toward zero, so 3.7 becomes 3 and -3.7
		// becomes -3.
		ObjectManager.nameCode = (int)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mObjectMap(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		ObjectManager obj = (ObjectManager)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name mObjectMap");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index mObjectMap on a nil value");
			}
		}

		// The whole dictionary reference is replaced, not merged, so entries in the old map are
		// dropped from this manager.
		obj.mObjectMap = (Dictionary<System.Int32, BaseObject>)LuaScriptMgr.GetNetObject(L, 3, typeof(Dictionary<System.Int32, BaseObject>));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetObjectConfig(IntPtr L)
	{
		// GetObjectConfig is static and takes three arguments with no receiver, so a colon call
		// would shift every argument by one.
		LuaScriptMgr.CheckArgsCount(L, 3);
		OBJECT_TYPE arg0 = (OBJECT_TYPE)LuaScriptMgr.GetNetObject(L, 1, typeof(OBJECT_TYPE));
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		int arg2 = (int)LuaScriptMgr.GetNumber(L, 3);
		DataTable.DataRecord o = ObjectManager.GetObjectConfig(arg0, arg1, arg2);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetObjectFactory(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		OBJECT_TYPE arg0 = (OBJECT_TYPE)LuaScriptMgr.GetNetObject(L, 1, typeof(OBJECT_TYPE));
		ObjectFactory o = ObjectManager.GetObjectFactory(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int FindObjectByConfigIndex(IntPtr L)
	{
		// Overloads are told apart only by argument count, and no types are checked here. One
		// argument is taken as a bare config index, and two as an object type followed by an
		// index.
		int count = LuaDLL.lua_gettop(L);

		if (count == 1)
		{
			int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
			BaseObject o = ObjectManager.FindObjectByConfigIndex(arg0);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}
		else if (count == 2)
		{
			OBJECT_TYPE arg0 = (OBJECT_TYPE)LuaScriptMgr.GetNetObject(L, 1, typeof(OBJECT_TYPE));
			int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
			BaseObject o = ObjectManager.FindObjectByConfigIndex(arg0, arg1);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: ObjectManager.FindObjectByConfigIndex");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int FindAliveObjectByConfigIndex(IntPtr L)
	{
		// Unlike FindObjectByConfigIndex, this call accepts only the single-index form.
		LuaScriptMgr.CheckArgsCount(L, 1);
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 1);
		BaseObject o = ObjectManager.FindAliveObjectByConfigIndex(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RegisterObjectFactory(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		// RegisterObjectFactory is an instance method, so the manager comes from index 1 and the
		// factory from index 2.
		ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
		ObjectFactory arg0 = (ObjectFactory)LuaScriptMgr.GetNetObject(L, 2, typeof(ObjectFactory));
		obj.RegisterObjectFactory(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int NewObject(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
		OBJECT_TYPE arg0 = (OBJECT_TYPE)LuaScriptMgr.GetNetObject(L, 2, typeof(OBJECT_TYPE));
		BaseObject o = obj.NewObject(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CreateObject(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// The enum overload is tested first, so a number at index 2 falls through to the (int,
		// int) overload only when CheckTypes rejects it as OBJECT_TYPE. Reordering these branches
		// could change which overload a call reaches.
		if (count == 3 && LuaScriptMgr.CheckTypes(L, 1, typeof(ObjectManager), typeof(OBJECT_TYPE), typeof(int)))
		{
			ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
			OBJECT_TYPE arg0 = (OBJECT_TYPE)LuaScriptMgr.GetLuaObject(L, 2);
			// CheckTypes has already passed, so the raw lua_tonumber read is used here instead of
			// the checked GetNumber.
			int arg1 = (int)LuaDLL.lua_tonumber(L, 3);
			BaseObject o = obj.CreateObject(arg0, arg1);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}
		else if (count == 3 && LuaScriptMgr.CheckTypes(L, 1, typeof(ObjectManager), typeof(int), typeof(int)))
		{
			ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
			int arg0 = (int)LuaDLL.lua_tonumber(L, 2);
			int arg1 = (int)LuaDLL.lua_tonumber(L, 3);
			BaseObject o = obj.CreateObject(arg0, arg1);
			LuaScriptMgr.PushObject(L, o);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: ObjectManager.CreateObject");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RemoveObject(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		// The removed object, or whatever RemoveObject returns, is pushed back to Lua.
		BaseObject o = obj.RemoveObject(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AppendObject(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
		BaseObject arg0 = (BaseObject)LuaScriptMgr.GetNetObject(L, 2, typeof(BaseObject));
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 3);
		// AppendObject returns nothing, so no value is pushed and the callback reports zero
		// results.
		obj.AppendObject(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetObject(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		BaseObject o = obj.GetObject(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int FindObjectByDBID(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		BaseObject o = obj.FindObjectByDBID(arg0);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DeleteObject(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// The object overload is checked before the numeric id overload, and each branch pushes
		// the boolean from DeleteObject.
		if (count == 2 && LuaScriptMgr.CheckTypes(L, 1, typeof(ObjectManager), typeof(BaseObject)))
		{
			ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
			BaseObject arg0 = (BaseObject)LuaScriptMgr.GetLuaObject(L, 2);
			bool o = obj.DeleteObject(arg0);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 2 && LuaScriptMgr.CheckTypes(L, 1, typeof(ObjectManager), typeof(System.Int32)))
		{
			ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
			int arg0 = (int)LuaDLL.lua_tonumber(L, 2);
			bool o = obj.DeleteObject(arg0);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: ObjectManager.DeleteObject");
		}

		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Update(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
		// The double from Lua is narrowed to float, which can lose precision for large or finely
		// fractional values.
		float arg0 = (float)LuaScriptMgr.GetNumber(L, 2);
		obj.Update(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ClearAll(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
		// ClearAll is passed a BaseObject argument; what the manager does with it is decided
		// inside ObjectManager.ClearAll.
		BaseObject arg0 = (BaseObject)LuaScriptMgr.GetNetObject(L, 2, typeof(BaseObject));
		obj.ClearAll(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Use(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		ObjectManager obj = (ObjectManager)LuaScriptMgr.GetNetObjectSelf(L, 1, "ObjectManager");
		// GetUnityObject is used instead of GetNetObject because GameObject is a UnityEngine
		// object.
		GameObject arg0 = (GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(GameObject));
		bool o = obj.Use(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// GetClassType pushes this cached Type, so Lua gets the same Type instance on every call.
	/// </summary>
	static Type classType = typeof(ObjectManager);
}
