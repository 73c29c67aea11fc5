/*
 * Exposes the tWindow class to Lua scripts. Register gives LuaScriptMgr.RegisterLib two tables
 * under the Lua name "tWindow": method names mapped to static callbacks, and field names mapped to
 * getter/setter pairs. When Lua calls a method, its callback reads the arguments from the Lua
 * stack (the window in slot 1 for instance members) and converts them to .NET types. It then calls
 * the matching tWindow member, pushes any result and returns how many values it pushed. Overloaded
 * members pick a C# overload by argument count and, where counts collide, by runtime types; Lua
 * functions passed where a delegate is expected are wrapped in closures.
 */
using System;
using LuaInterface;

/// <summary>
/// Apart from classType, nothing here holds state: every callback works only through the Lua state
/// pointer it receives, so one registration serves every tWindow instance created or pushed into
/// that state.
/// </summary>
public class tWindowWrap
{
	/// <summary>
	/// Must run once per Lua state before any script touches tWindow. The strings in both tables
	/// are the names scripts use, so changing one changes the script API while the C# member keeps
	/// its name. For example, the Lua name New reaches _CreatetWindow, and PlayOpenAnim reaches
	/// TweenWindowOpen.
	/// </summary>
	public static void Register(IntPtr L)
	{
		// Instance methods expect colon syntax so the window lands in slot 1. SetCountdown,
		// ChangeNumber, WorldToUIPosition and UIToWorldPosition wrap static members and read their
		// first real argument from slot 1, so scripts call them with a dot. New and GetClassType
		// need no window either.
		LuaMethod[] methods = new LuaMethod[]
		{
			new LuaMethod("Init", Init),
			new LuaMethod("Destroy", Destroy),
			new LuaMethod("Open", Open),
			new LuaMethod("Close", Close),
			new LuaMethod("HoldControl", HoldControl),
			new LuaMethod("OnOpen", OnOpen),
			new LuaMethod("OnClose", OnClose),
			new LuaMethod("IsOpen", IsOpen),
			new LuaMethod("Refresh", Refresh),
			new LuaMethod("OpenFuncSetButtonInfo", OpenFuncSetButtonInfo),
			new LuaMethod("OpenFuncVisibleButton", OpenFuncVisibleButton),
			new LuaMethod("OpenFuncButtonStartTween", OpenFuncButtonStartTween),
			new LuaMethod("CacheOpen", CacheOpen),
			new LuaMethod("SetText", SetText),
			new LuaMethod("SetUIText", SetUIText),
			new LuaMethod("GetMGameObjUI", GetMGameObjUI),
			new LuaMethod("SetAllLabels", SetAllLabels),
			new LuaMethod("SetButtonData", SetButtonData),
			new LuaMethod("SetBtnData", SetBtnData),
			new LuaMethod("SetCountdownTime", SetCountdownTime),
			new LuaMethod("SetOverTime", SetOverTime),
			new LuaMethod("SetCountdown", SetCountdown),
			new LuaMethod("ChangeNumber", ChangeNumber),
			new LuaMethod("GetSub", GetSub),
			new LuaMethod("GetSprite", GetSprite),
			new LuaMethod("GetUISprite", GetUISprite),
			new LuaMethod("GetUIPlayTween", GetUIPlayTween),
			new LuaMethod("GetLable", GetLable),
			new LuaMethod("GetText", GetText),
			new LuaMethod("GetInputText", GetInputText),
			new LuaMethod("SetVisible", SetVisible),
			new LuaMethod("SetUIVisiable", SetUIVisiable),
			new LuaMethod("SetUISprite", SetUISprite),
			new LuaMethod("WorldToUIPosition", WorldToUIPosition),
			new LuaMethod("UIToWorldPosition", UIToWorldPosition),
			new LuaMethod("GetUIPanel", GetUIPanel),
			new LuaMethod("GetUIGrid", GetUIGrid),
			new LuaMethod("GetUITable", GetUITable),
			new LuaMethod("GetTypeWriterEffect", GetTypeWriterEffect),
			new LuaMethod("GetUIScrollView", GetUIScrollView),
			new LuaMethod("GetUITweenPosition", GetUITweenPosition),
			new LuaMethod("GetChild", GetChild),
			new LuaMethod("PlayTweenScaleAnim", PlayTweenScaleAnim),
			new LuaMethod("PlayTweenAlphaAnim", PlayTweenAlphaAnim),
			new LuaMethod("PlayTweenPositionAnim", PlayTweenPositionAnim),
			new LuaMethod("PlayOpenSound", PlayOpenSound),
			new LuaMethod("PlayOpenAnim", PlayOpenAnim),
			new LuaMethod("PlayCloseAnim", PlayCloseAnim),
			new LuaMethod("New", _CreatetWindow),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Reading a field such as win.mWinName in Lua runs the getter, and assigning it runs the
		// setter. mUICamera, mPlayOpenSound and mClickBtnSound are static on tWindow, so their
		// accessors never look at the object they were reached through and one assignment affects
		// every window.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("mUICamera", get_mUICamera, set_mUICamera),
			new LuaField("mPlayOpenSound", get_mPlayOpenSound, set_mPlayOpenSound),
			new LuaField("mClickBtnSound", get_mClickBtnSound, set_mClickBtnSound),
			new LuaField("mGameObjUI", get_mGameObjUI, set_mGameObjUI),
			new LuaField("mWinPrefabName", get_mWinPrefabName, set_mWinPrefabName),
			new LuaField("mBundlename", get_mBundlename, set_mBundlename),
			new LuaField("mRootName", get_mRootName, set_mRootName),
			new LuaField("mAnchor", get_mAnchor, set_mAnchor),
			new LuaField("mWinName", get_mWinName, set_mWinName),
			new LuaField("mIsRecordOpen", get_mIsRecordOpen, set_mIsRecordOpen),
			new LuaField("mIsCache", get_mIsCache, set_mIsCache),
			new LuaField("mbCanOpwnGuide", get_mbCanOpwnGuide, set_mbCanOpwnGuide),
			new LuaField("mClickCloseCallBack", get_mClickCloseCallBack, set_mClickCloseCallBack),
			new LuaField("mCfgOpenSound", get_mCfgOpenSound, set_mCfgOpenSound),
			new LuaField("mCfgCloseSound", get_mCfgCloseSound, set_mCfgCloseSound),
		};

		// Logic.CEvent is given as the base type of this registration, next to the tWindow type
		// itself.
		LuaScriptMgr.RegisterLib(L, "tWindow", typeof(tWindow), methods, fields, typeof(Logic.CEvent));
	}

	/// <summary>
	/// Backs tWindow.New and accepts only an empty argument list, so it must be called with a dot.
	/// tWindow:New() would pass the class table, make the count 1 and reach the error branch. The
	/// new object is pushed as a single value, hence the return of 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreatetWindow(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			tWindow obj = new tWindow();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}
		else
		{
			// In Lua, luaL_error raises an error and does not return normally, so the return 0
			// below exists only so that every C# path returns a value.
			LuaDLL.luaL_error(L, "invalid arguments to method: tWindow.New");
			return 0;
		}
	}

	/// <summary>
	/// Ignores any arguments and pushes the System.Type held in classType, declared at the end of
	/// this class, giving scripts the .NET type of tWindow.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	/// <summary>
	/// Static-field getter: no stack slot is read, so win.mUICamera and tWindow.mUICamera yield the
	/// same camera.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mUICamera(IntPtr L)
	{
		LuaScriptMgr.Push(L, tWindow.mUICamera);
		return 1;
	}

	/// <summary>
	/// Static boolean getter; like mUICamera it is shared by all windows and reads nothing from the
	/// stack.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mPlayOpenSound(IntPtr L)
	{
		LuaScriptMgr.Push(L, tWindow.mPlayOpenSound);
		return 1;
	}

	/// <summary>
	/// Static getter for the shared AudioSource; the object slot is ignored.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mClickBtnSound(IntPtr L)
	{
		LuaScriptMgr.Push(L, tWindow.mClickBtnSound);
		return 1;
	}

	/// <summary>
	/// Instance getter pattern used by every non-static field below. Slot 1 holds the indexed
	/// value; if it does not resolve to a tWindow, the message tells a plain Lua table (an unknown
	/// member name) apart from any other value such as nil (indexing nothing).
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mGameObjUI(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			// Only the Lua type of slot 1 is inspected here, to choose between the two messages.
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mGameObjUI");
			else
				LuaDLL.luaL_error(L, "attempt to index mGameObjUI on a nil value");
		}

		// Reached only with a non-null obj, since both branches above leave through a Lua error.
		LuaScriptMgr.Push(L, obj.mGameObjUI);
		return 1;
	}

	/// <summary>
	/// Same null check as get_mGameObjUI, then pushes the prefab name string as stored, which may
	/// differ from mWinName.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mWinPrefabName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mWinPrefabName");
			else
				LuaDLL.luaL_error(L, "attempt to index mWinPrefabName on a nil value");
		}

		LuaScriptMgr.Push(L, obj.mWinPrefabName);
		return 1;
	}

	/// <summary>
	/// Same pattern; pushes the bundle name string unchanged.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mBundlename(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mBundlename");
			else
				LuaDLL.luaL_error(L, "attempt to index mBundlename on a nil value");
		}

		LuaScriptMgr.Push(L, obj.mBundlename);
		return 1;
	}

	/// <summary>
	/// Same pattern; pushes mRootName.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mRootName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mRootName");
			else
				LuaDLL.luaL_error(L, "attempt to index mRootName on a nil value");
		}

		LuaScriptMgr.Push(L, obj.mRootName);
		return 1;
	}

	/// <summary>
	/// Same pattern; mAnchor is a string here, as the matching setter also shows.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mAnchor(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mAnchor");
			else
				LuaDLL.luaL_error(L, "attempt to index mAnchor on a nil value");
		}

		LuaScriptMgr.Push(L, obj.mAnchor);
		return 1;
	}

	/// <summary>
	/// Same pattern; pushes mWinName.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mWinName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mWinName");
			else
				LuaDLL.luaL_error(L, "attempt to index mWinName on a nil value");
		}

		LuaScriptMgr.Push(L, obj.mWinName);
		return 1;
	}

	/// <summary>
	/// Same pattern; pushes the boolean flag mIsRecordOpen.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mIsRecordOpen(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mIsRecordOpen");
			else
				LuaDLL.luaL_error(L, "attempt to index mIsRecordOpen on a nil value");
		}

		LuaScriptMgr.Push(L, obj.mIsRecordOpen);
		return 1;
	}

	/// <summary>
	/// Same pattern; pushes the boolean mIsCache.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mIsCache(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mIsCache");
			else
				LuaDLL.luaL_error(L, "attempt to index mIsCache on a nil value");
		}

		LuaScriptMgr.Push(L, obj.mIsCache);
		return 1;
	}

	/// <summary>
	/// Same pattern; the field name is used exactly as tWindow declares it, so scripts must spell
	/// it the same way.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mbCanOpwnGuide(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mbCanOpwnGuide");
			else
				LuaDLL.luaL_error(L, "attempt to index mbCanOpwnGuide on a nil value");
		}

		LuaScriptMgr.Push(L, obj.mbCanOpwnGuide);
		return 1;
	}

	/// <summary>
	/// Pushes whatever delegate is stored. A value set from a Lua function comes back as the C#
	/// closure built in the setter, not as the original Lua function.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mClickCloseCallBack(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mClickCloseCallBack");
			else
				LuaDLL.luaL_error(L, "attempt to index mClickCloseCallBack on a nil value");
		}

		LuaScriptMgr.Push(L, obj.mClickCloseCallBack);
		return 1;
	}

	/// <summary>
	/// Same pattern; pushes the integer mCfgOpenSound.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mCfgOpenSound(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mCfgOpenSound");
			else
				LuaDLL.luaL_error(L, "attempt to index mCfgOpenSound on a nil value");
		}

		LuaScriptMgr.Push(L, obj.mCfgOpenSound);
		return 1;
	}

	/// <summary>
	/// Same pattern; pushes the integer mCfgCloseSound.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mCfgCloseSound(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mCfgCloseSound");
			else
				LuaDLL.luaL_error(L, "attempt to index mCfgCloseSound on a nil value");
		}

		LuaScriptMgr.Push(L, obj.mCfgCloseSound);
		return 1;
	}

	/// <summary>
	/// Setters receive the object, the field name and the new value, matching a Lua __newindex
	/// call, so the value sits in slot 3. The field is static, so the object in slot 1 is not
	/// consulted and every window sees the new camera.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mUICamera(IntPtr L)
	{
		tWindow.mUICamera = (UnityEngine.Camera)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Camera));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mPlayOpenSound(IntPtr L)
	{
		// Reads slot 3 as a boolean and stores it on the class, not on one window.
		tWindow.mPlayOpenSound = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mClickBtnSound(IntPtr L)
	{
		// Converts slot 3 as a UnityEngine.AudioSource and stores it in the static field shared by
		// all windows.
		tWindow.mClickBtnSound = (UnityEngine.AudioSource)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.AudioSource));
		return 0;
	}

	/// <summary>
	/// Instance setter pattern used by the fields below: validate slot 1 as before, then convert
	/// slot 3 to the field's type and assign it.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mGameObjUI(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mGameObjUI");
			else
				LuaDLL.luaL_error(L, "attempt to index mGameObjUI on a nil value");
		}

		// Slot 3 is converted as a UnityEngine.GameObject; replacing this reference changes the
		// root that the lookup methods of this window work from, if they read mGameObjUI.
		obj.mGameObjUI = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.GameObject));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mWinPrefabName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mWinPrefabName");
			else
				LuaDLL.luaL_error(L, "attempt to index mWinPrefabName on a nil value");
		}

		// Read with GetString from slot 3; the value is stored as returned, with no trimming or
		// checks.
		obj.mWinPrefabName = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mBundlename(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mBundlename");
			else
				LuaDLL.luaL_error(L, "attempt to index mBundlename on a nil value");
		}

		// Same conversion as mWinPrefabName.
		obj.mBundlename = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mRootName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mRootName");
			else
				LuaDLL.luaL_error(L, "attempt to index mRootName on a nil value");
		}

		obj.mRootName = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mAnchor(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mAnchor");
			else
				LuaDLL.luaL_error(L, "attempt to index mAnchor on a nil value");
		}

		// mAnchor is stored as a string, not a Unity anchor type.
		obj.mAnchor = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mWinName(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mWinName");
			else
				LuaDLL.luaL_error(L, "attempt to index mWinName on a nil value");
		}

		obj.mWinName = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mIsRecordOpen(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mIsRecordOpen");
			else
				LuaDLL.luaL_error(L, "attempt to index mIsRecordOpen on a nil value");
		}

		// Booleans come through GetBoolean from slot 3.
		obj.mIsRecordOpen = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mIsCache(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mIsCache");
			else
				LuaDLL.luaL_error(L, "attempt to index mIsCache on a nil value");
		}

		// Same boolean conversion; this flag belongs to the window in slot 1 only.
		obj.mIsCache = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mbCanOpwnGuide(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mbCanOpwnGuide");
			else
				LuaDLL.luaL_error(L, "attempt to index mbCanOpwnGuide on a nil value");
		}

		obj.mbCanOpwnGuide = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	/// <summary>
	/// Accepts either a System.Action already held by Lua or a plain Lua function. The value is
	/// validated like the other instance setters before slot 3 is examined.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mClickCloseCallBack(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mClickCloseCallBack");
			else
				LuaDLL.luaL_error(L, "attempt to index mClickCloseCallBack on a nil value");
		}

		// The branch depends only on whether slot 3 is a Lua function; every other Lua type goes
		// through GetNetObject as an existing System.Action.
		LuaTypes funcType = LuaDLL.lua_type(L, 3);

		if (funcType != LuaTypes.LUA_TFUNCTION)
		{
			 obj.mClickCloseCallBack = (System.Action)LuaScriptMgr.GetNetObject(L, 3, typeof(System.Action));
		}
		else
		{
			// The closure captures this LuaFunction reference, so the Lua function stays reachable
			// from C# for as long as the window keeps the callback. Each invocation calls it with
			// no arguments and drops any results.
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			obj.mClickCloseCallBack = () =>
			{
				func.Call();
			};
		}
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mCfgOpenSound(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mCfgOpenSound");
			else
				LuaDLL.luaL_error(L, "attempt to index mCfgOpenSound on a nil value");
		}

		// Lua numbers arrive as doubles, and the cast truncates toward zero: 3.9 stores 3, -2.5
		// stores -2.
		obj.mCfgOpenSound = (int)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mCfgCloseSound(IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		tWindow obj = (tWindow)o;

		if (obj == null)
		{
			LuaTypes types = LuaDLL.lua_type(L, 1);

			if (types == LuaTypes.LUA_TTABLE)
				LuaDLL.luaL_error(L, "unknown member name mCfgCloseSound");
			else
				LuaDLL.luaL_error(L, "attempt to index mCfgCloseSound on a nil value");
		}

		// Same truncating conversion as mCfgOpenSound.
		obj.mCfgCloseSound = (int)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	/// <summary>
	/// CheckArgsCount(L, 1) requires exactly the self value, so win:Init() is accepted and
	/// win:Init(x) raises a Lua error. Slot 1 is fetched with GetNetObjectSelf, named "tWindow".
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		obj.Init();
		return 0;
	}

	/// <summary>
	/// Same single-argument shape as Init; calls Destroy on the window in slot 1 and returns
	/// nothing to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Destroy(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		obj.Destroy();
		return 0;
	}

	/// <summary>
	/// Two stack values are required. win:Open() has a count of 1 and fails, while win:Open(nil)
	/// counts 2 and passes nil on. Slot 2 is read with GetVarObject, so any Lua value reaches
	/// tWindow.Open as an untyped object.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Open(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		object arg0 = LuaScriptMgr.GetVarObject(L, 2);
		obj.Open(arg0);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Close(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		obj.Close();
		return 0;
	}

	/// <summary>
	/// Returns one boolean: the result of HoldControl is pushed and 1 is returned.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int HoldControl(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		bool o = obj.HoldControl();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Lets scripts run the OnOpen and OnClose handlers directly; each takes only self.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnOpen(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		obj.OnOpen();
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnClose(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		obj.OnClose();
		return 0;
	}

	/// <summary>
	/// Pushes the boolean from IsOpen as the single result.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsOpen(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		bool o = obj.IsOpen();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Like Open, slot 2 is passed through untyped, and the boolean result of Refresh is pushed
	/// back.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Refresh(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		object arg0 = LuaScriptMgr.GetVarObject(L, 2);
		bool o = obj.Refresh(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Exactly three values: self, a GameObject from slot 2, and an eButtonLabelOutlineColor taken
	/// with GetNetObject as a .NET object rather than read with GetNumber.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OpenFuncSetButtonInfo(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		eButtonLabelOutlineColor arg1 = (eButtonLabelOutlineColor)LuaScriptMgr.GetNetObject(L, 3, typeof(eButtonLabelOutlineColor));
		obj.OpenFuncSetButtonInfo(arg0,arg1);
		return 0;
	}

	/// <summary>
	/// Self, a GameObject and a boolean, forwarded unchanged to OpenFuncVisibleButton.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OpenFuncVisibleButton(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		bool arg1 = LuaScriptMgr.GetBoolean(L, 3);
		obj.OpenFuncVisibleButton(arg0,arg1);
		return 0;
	}

	/// <summary>
	/// Self plus one GameObject; nothing is returned to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OpenFuncButtonStartTween(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		obj.OpenFuncButtonStartTween(arg0);
		return 0;
	}

	/// <summary>
	/// Takes only self and returns nothing to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CacheOpen(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		obj.CacheOpen();
		return 0;
	}

	/// <summary>
	/// Both strings come through GetLuaString; the boolean result of SetText is pushed back.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetText(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		bool o = obj.SetText(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Overload chosen by count alone, with no type checks. Four stack values (self plus three
	/// strings) call the three-string SetUIText, five call the four-string one, and any other count
	/// raises a Lua error.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetUIText(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 4)
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			string arg1 = LuaScriptMgr.GetLuaString(L, 3);
			string arg2 = LuaScriptMgr.GetLuaString(L, 4);
			bool o = obj.SetUIText(arg0,arg1,arg2);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 5)
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			string arg1 = LuaScriptMgr.GetLuaString(L, 3);
			string arg2 = LuaScriptMgr.GetLuaString(L, 4);
			string arg3 = LuaScriptMgr.GetLuaString(L, 5);
			bool o = obj.SetUIText(arg0,arg1,arg2,arg3);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: tWindow.SetUIText");
			return 0;
		}
	}

	/// <summary>
	/// Method form of the mGameObjUI getter: takes only self and pushes the GameObject that
	/// GetMGameObjUI returns.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetMGameObjUI(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		UnityEngine.GameObject o = obj.GetMGameObjUI();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Both overloads take three stack values, so CheckTypes decides. A GameObject in slot 2
	/// selects the first branch, a string selects the second, and because the branches are tested
	/// in order, a value passing both checks goes to the GameObject form.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetAllLabels(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 3 && LuaScriptMgr.CheckTypes(L, 1, typeof(tWindow), typeof(UnityEngine.GameObject), typeof(string)))
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			// CheckTypes has already confirmed the type, so the plain GetLuaObject result is cast
			// directly.
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetLuaObject(L, 2);
			string arg1 = LuaScriptMgr.GetString(L, 3);
			obj.SetAllLabels(arg0,arg1);
			return 0;
		}
		else if (count == 3 && LuaScriptMgr.CheckTypes(L, 1, typeof(tWindow), typeof(string), typeof(string)))
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			string arg0 = LuaScriptMgr.GetString(L, 2);
			string arg1 = LuaScriptMgr.GetString(L, 3);
			obj.SetAllLabels(arg0,arg1);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: tWindow.SetAllLabels");
			return 0;
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetButtonData(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		object arg2 = LuaScriptMgr.GetVarObject(L, 4);
		bool o = obj.SetButtonData(arg0,arg1,arg2);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Five values try the string-first form before the GameObject-first form. Six values always go
	/// to the four-string overload without type checks. For example, win:SetBtnData(go, "a", "b",
	/// data) counts 5, fails the string test on slot 2 and takes the GameObject branch.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetBtnData(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 5 && LuaScriptMgr.CheckTypes(L, 1, typeof(tWindow), typeof(string), typeof(string), typeof(string), typeof(object)))
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			string arg0 = LuaScriptMgr.GetString(L, 2);
			string arg1 = LuaScriptMgr.GetString(L, 3);
			string arg2 = LuaScriptMgr.GetString(L, 4);
			// The last argument is untyped: GetVarObject passes any Lua value through to
			// SetBtnData.
			object arg3 = LuaScriptMgr.GetVarObject(L, 5);
			bool o = obj.SetBtnData(arg0,arg1,arg2,arg3);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 5 && LuaScriptMgr.CheckTypes(L, 1, typeof(tWindow), typeof(UnityEngine.GameObject), typeof(string), typeof(string), typeof(object)))
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetLuaObject(L, 2);
			string arg1 = LuaScriptMgr.GetString(L, 3);
			string arg2 = LuaScriptMgr.GetString(L, 4);
			object arg3 = LuaScriptMgr.GetVarObject(L, 5);
			bool o = obj.SetBtnData(arg0,arg1,arg2,arg3);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 6)
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			string arg1 = LuaScriptMgr.GetLuaString(L, 3);
			string arg2 = LuaScriptMgr.GetLuaString(L, 4);
			string arg3 = LuaScriptMgr.GetLuaString(L, 5);
			object arg4 = LuaScriptMgr.GetVarObject(L, 6);
			bool o = obj.SetBtnData(arg0,arg1,arg2,arg3,arg4);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: tWindow.SetBtnData");
			return 0;
		}
	}

	/// <summary>
	/// Four shapes. A count of 3 is taken untyped as (string, number). A count of 4 is split by
	/// types into (string, long, CallBack) or (GameObject, string, long), tried in that order. A
	/// count of 5 is (GameObject, string, number, CallBack). Numbers become long by truncation
	/// toward zero, so 59.7 becomes 59.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetCountdownTime(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 3)
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			// GetNumber is used on this untyped path, while the type-checked branches below read
			// slot 3 or 4 with lua_tonumber after CheckTypes has vetted them.
			long arg1 = (long)LuaScriptMgr.GetNumber(L, 3);
			bool o = obj.SetCountdownTime(arg0,arg1);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 4 && LuaScriptMgr.CheckTypes(L, 1, typeof(tWindow), typeof(string), typeof(long), typeof(CallBack)))
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			string arg0 = LuaScriptMgr.GetString(L, 2);
			long arg1 = (long)LuaDLL.lua_tonumber(L, 3);
			// The CallBack here is the Lua object in slot 4 cast directly, accepted only after
			// CheckTypes matched it to CallBack; no closure is built around a Lua function as the
			// tween wrappers do.
			CallBack arg2 = (CallBack)LuaScriptMgr.GetLuaObject(L, 4);
			bool o = obj.SetCountdownTime(arg0,arg1,arg2);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 4 && LuaScriptMgr.CheckTypes(L, 1, typeof(tWindow), typeof(UnityEngine.GameObject), typeof(string), typeof(long)))
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetLuaObject(L, 2);
			string arg1 = LuaScriptMgr.GetString(L, 3);
			long arg2 = (long)LuaDLL.lua_tonumber(L, 4);
			bool o = obj.SetCountdownTime(arg0,arg1,arg2);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 5)
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
			string arg1 = LuaScriptMgr.GetLuaString(L, 3);
			long arg2 = (long)LuaScriptMgr.GetNumber(L, 4);
			// In the five-value form, the callback is fetched with GetNetObject typed as CallBack,
			// after the GameObject, string and number have been read.
			CallBack arg3 = (CallBack)LuaScriptMgr.GetNetObject(L, 5, typeof(CallBack));
			bool o = obj.SetCountdownTime(arg0,arg1,arg2,arg3);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: tWindow.SetCountdownTime");
			return 0;
		}
	}

	/// <summary>
	/// Fixed five-value shape. The number in slot 4 is cast to int by truncation, so 10.8 becomes
	/// 10, and the boolean result is pushed back.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetOverTime(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 5);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		int arg2 = (int)LuaScriptMgr.GetNumber(L, 4);
		CallBack arg3 = (CallBack)LuaScriptMgr.GetNetObject(L, 5, typeof(CallBack));
		bool o = obj.SetOverTime(arg0,arg1,arg2,arg3);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Static: there is no self, so the GameObject is read from slot 1 and the call uses a dot, as
	/// in tWindow.SetCountdown(go, name, 30, cb), which has a count of 4. The CountdownUI that
	/// tWindow.SetCountdown returns is pushed as the single result.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetCountdown(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		long arg2 = (long)LuaScriptMgr.GetNumber(L, 3);
		CallBack arg3 = (CallBack)LuaScriptMgr.GetNetObject(L, 4, typeof(CallBack));
		CountdownUI o = tWindow.SetCountdown(arg0,arg1,arg2,arg3);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Static with six values and no self. Slot 3 becomes a float, while slots 4 to 6 are each
	/// truncated to int, so 2.9 in slot 4 becomes 2. Nothing is returned to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ChangeNumber(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 6);
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 1, typeof(UnityEngine.GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 2);
		float arg2 = (float)LuaScriptMgr.GetNumber(L, 3);
		int arg3 = (int)LuaScriptMgr.GetNumber(L, 4);
		int arg4 = (int)LuaScriptMgr.GetNumber(L, 5);
		int arg5 = (int)LuaScriptMgr.GetNumber(L, 6);
		tWindow.ChangeNumber(arg0,arg1,arg2,arg3,arg4,arg5);
		return 0;
	}

	/// <summary>
	/// The lookup wrappers from here to GetChild share one shape: self plus one or two strings
	/// (GetUIGrid takes a GameObject and a string), a call to the matching tWindow lookup, and a
	/// push of its result exactly as returned.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetSub(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		UnityEngine.GameObject o = obj.GetSub(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetSprite(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		// Both GetSprite and GetUISprite push an NGUI UISprite; GetUISprite takes two strings
		// instead of one.
		UISprite o = obj.GetSprite(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetUISprite(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		UISprite o = obj.GetUISprite(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetUIPlayTween(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		// Pushes the UIPlayTween found for the two strings given.
		UIPlayTween o = obj.GetUIPlayTween(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetLable(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		// The Lua name keeps the spelling GetLable, matching the C# method.
		UILabel o = obj.GetLable(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetText(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		// GetText and GetInputText both push a plain string rather than the component holding it.
		string o = obj.GetText(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetInputText(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		string o = obj.GetInputText(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// The first branch needs exactly three values typed (tWindow, string, bool). Otherwise the
	/// second branch expects a boolean in slot 2 followed by strings from slot 3 to the top.
	/// Example: win:SetVisible(true, "a", "b") has count 4, so count - 2 = 2 strings, ["a", "b"],
	/// are collected.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetVisible(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 3 && LuaScriptMgr.CheckTypes(L, 1, typeof(tWindow), typeof(string), typeof(bool)))
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			string arg0 = LuaScriptMgr.GetString(L, 2);
			// lua_toboolean follows Lua truthiness, but CheckTypes has already required a boolean
			// in this slot.
			bool arg1 = LuaDLL.lua_toboolean(L, 3);
			obj.SetVisible(arg0,arg1);
			return 0;
		}
		else if (LuaScriptMgr.CheckTypes(L, 1, typeof(tWindow), typeof(bool)) && LuaScriptMgr.CheckParamsType(L, typeof(string), 3, count - 2))
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			bool arg0 = LuaDLL.lua_toboolean(L, 2);
			// GetParamsString gathers count - 2 values starting at slot 3 into one array for the
			// params overload of SetVisible.
			string[] arg1 = LuaScriptMgr.GetParamsString(L, 3, count - 2);
			obj.SetVisible(arg0,arg1);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: tWindow.SetVisible");
			return 0;
		}
	}

	/// <summary>
	/// Chosen by count only: four values give (string, string, bool), five give (string, string,
	/// string, bool); nothing is pushed back.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetUIVisiable(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 4)
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			string arg1 = LuaScriptMgr.GetLuaString(L, 3);
			bool arg2 = LuaScriptMgr.GetBoolean(L, 4);
			obj.SetUIVisiable(arg0,arg1,arg2);
			return 0;
		}
		else if (count == 5)
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			string arg1 = LuaScriptMgr.GetLuaString(L, 3);
			string arg2 = LuaScriptMgr.GetLuaString(L, 4);
			bool arg3 = LuaScriptMgr.GetBoolean(L, 5);
			obj.SetUIVisiable(arg0,arg1,arg2,arg3);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: tWindow.SetUIVisiable");
			return 0;
		}
	}

	/// <summary>
	/// Chosen by count only: five values give three strings and a boolean, six give four strings
	/// and a boolean. Either way the boolean result of SetUISprite is pushed.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetUISprite(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 5)
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			string arg1 = LuaScriptMgr.GetLuaString(L, 3);
			string arg2 = LuaScriptMgr.GetLuaString(L, 4);
			bool arg3 = LuaScriptMgr.GetBoolean(L, 5);
			bool o = obj.SetUISprite(arg0,arg1,arg2,arg3);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else if (count == 6)
		{
			tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
			string arg0 = LuaScriptMgr.GetLuaString(L, 2);
			string arg1 = LuaScriptMgr.GetLuaString(L, 3);
			string arg2 = LuaScriptMgr.GetLuaString(L, 4);
			string arg3 = LuaScriptMgr.GetLuaString(L, 5);
			bool arg4 = LuaScriptMgr.GetBoolean(L, 6);
			bool o = obj.SetUISprite(arg0,arg1,arg2,arg3,arg4);
			LuaScriptMgr.Push(L, o);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: tWindow.SetUISprite");
			return 0;
		}
	}

	/// <summary>
	/// Static: the only argument is a Vector3 read from slot 1 with GetVector3. The converted
	/// position is pushed back, so scripts call tWindow.WorldToUIPosition(v).
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int WorldToUIPosition(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.Vector3 arg0 = LuaScriptMgr.GetVector3(L, 1);
		UnityEngine.Vector3 o = tWindow.WorldToUIPosition(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// The inverse static conversion, with the same one-argument, one-result shape.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int UIToWorldPosition(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		UnityEngine.Vector3 arg0 = LuaScriptMgr.GetVector3(L, 1);
		UnityEngine.Vector3 o = tWindow.UIToWorldPosition(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Pushes the UIPanel that GetUIPanel finds for the two strings.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetUIPanel(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		UIPanel o = obj.GetUIPanel(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Unlike its neighbours, this lookup takes a GameObject in slot 2 as well as a string.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetUIGrid(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.GameObject));
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		UIGrid o = obj.GetUIGrid(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetUITable(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		// GetUITable and GetTypeWriterEffect take a single string after self.
		UITable o = obj.GetUITable(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetTypeWriterEffect(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		TypewriterEffect o = obj.GetTypeWriterEffect(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetUIScrollView(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		// GetUIScrollView and GetUITweenPosition take two strings after self.
		UIScrollView o = obj.GetUIScrollView(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetUITweenPosition(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		string arg1 = LuaScriptMgr.GetLuaString(L, 3);
		TweenPosition o = obj.GetUITweenPosition(arg0,arg1);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetChild(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		// Pushes the GameObject that GetChild returns for one string.
		UnityEngine.GameObject o = obj.GetChild(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Exactly five values are required, so both callbacks must appear in the call, even as nil.
	/// Slots 4 and 5 are converted separately to EventDelegate.Callback: a Lua function becomes a
	/// closure that calls it with no arguments, and any other value goes through GetNetObject as an
	/// existing delegate.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PlayTweenScaleAnim(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 5);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		bool arg1 = LuaScriptMgr.GetBoolean(L, 3);
		EventDelegate.Callback arg2 = null;
		LuaTypes funcType4 = LuaDLL.lua_type(L, 4);

		if (funcType4 != LuaTypes.LUA_TFUNCTION)
		{
			 arg2 = (EventDelegate.Callback)LuaScriptMgr.GetNetObject(L, 4, typeof(EventDelegate.Callback));
		}
		else
		{
			// The LuaFunction is captured by the closure, so it stays reachable for as long as the
			// tween keeps the callback.
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 4);
			arg2 = () =>
			{
				func.Call();
			};
		}

		EventDelegate.Callback arg3 = null;
		LuaTypes funcType5 = LuaDLL.lua_type(L, 5);

		if (funcType5 != LuaTypes.LUA_TFUNCTION)
		{
			 arg3 = (EventDelegate.Callback)LuaScriptMgr.GetNetObject(L, 5, typeof(EventDelegate.Callback));
		}
		else
		{
			// A separate func variable is captured here, so the two callbacks never share a Lua
			// function by accident.
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 5);
			arg3 = () =>
			{
				func.Call();
			};
		}

		obj.PlayTweenScaleAnim(arg0,arg1,arg2,arg3);
		return 0;
	}

	/// <summary>
	/// Same argument handling as PlayTweenScaleAnim, forwarded to PlayTweenAlphaAnim: a string, a
	/// boolean and two callbacks, each built from a Lua function or taken as a delegate.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PlayTweenAlphaAnim(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 5);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		bool arg1 = LuaScriptMgr.GetBoolean(L, 3);
		EventDelegate.Callback arg2 = null;
		LuaTypes funcType4 = LuaDLL.lua_type(L, 4);

		if (funcType4 != LuaTypes.LUA_TFUNCTION)
		{
			 arg2 = (EventDelegate.Callback)LuaScriptMgr.GetNetObject(L, 4, typeof(EventDelegate.Callback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 4);
			arg2 = () =>
			{
				func.Call();
			};
		}

		EventDelegate.Callback arg3 = null;
		LuaTypes funcType5 = LuaDLL.lua_type(L, 5);

		if (funcType5 != LuaTypes.LUA_TFUNCTION)
		{
			 arg3 = (EventDelegate.Callback)LuaScriptMgr.GetNetObject(L, 5, typeof(EventDelegate.Callback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 5);
			arg3 = () =>
			{
				func.Call();
			};
		}

		obj.PlayTweenAlphaAnim(arg0,arg1,arg2,arg3);
		return 0;
	}

	/// <summary>
	/// Only self and one string; no callbacks are taken, unlike the scale and alpha wrappers.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PlayTweenPositionAnim(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		obj.PlayTweenPositionAnim(arg0);
		return 0;
	}

	/// <summary>
	/// Takes only self. Whether sound actually plays is decided inside tWindow.PlayOpenSound, not
	/// here.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PlayOpenSound(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		obj.PlayOpenSound();
		return 0;
	}

	/// <summary>
	/// The Lua name PlayOpenAnim calls TweenWindowOpen with a fixed string argument, so scripts
	/// cannot supply a different one through this binding.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PlayOpenAnim(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		obj.TweenWindowOpen("black_background");
		return 0;
	}

	/// <summary>
	/// The Lua name PlayCloseAnim calls TweenWindowClose, which takes no arguments.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int PlayCloseAnim(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		tWindow obj = (tWindow)LuaScriptMgr.GetNetObjectSelf(L, 1, "tWindow");
		obj.TweenWindowClose();
		return 0;
	}

	/// <summary>
	/// Static field initialised before first use of the class; GetClassType pushes this same Type
	/// object on every call.
	/// </summary>
	static Type classType = typeof(tWindow);
}
