using System;
using LuaInterface;

// UI for the Lua windows' scripts: a script opens the window that its window leads to (WorldBossNpcWindow)
public class UIWrap
{
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("OpenWindow", OpenWindow),
		};

		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "UI", typeof(UI), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OpenWindow(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		string arg0 = LuaScriptMgr.GetLuaString(L, 1);
		object arg1 = LuaScriptMgr.GetVarObject(L, 2);
		tWindow o = UI.OpenWindow(arg0, arg1);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}
}
