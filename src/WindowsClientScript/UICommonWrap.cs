using System;
using LuaInterface;

// UICommon for the Lua windows' scripts: a script opens the window its window leads to with the window's parameter
// (WaBaoNpcWindow: its NPC's activity, ActivityCommonWindow)
public class UICommonWrap
{
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("OpenWindowByName", OpenWindowByName),
		};

		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "UICommon", typeof(UICommon), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OpenWindowByName(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		int arg1 = (int)LuaScriptMgr.GetNumber(L, 2);
		tWindow o = UICommon.OpenWindowByName(arg0, arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}
}
