using System;
using LuaInterface;

// Logic.CEvent, the base that tWindowWrap names, for the Lua windows' scripts: a script reads its window's data
// (World_Boss_Npc_Event's NPC_ID)
public class CEventWrap
{
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("getInt", getInt),
		};

		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "Logic.CEvent", typeof(Logic.CEvent), regs, fields, typeof(Logic.BaseEvent));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getInt(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		Logic.CEvent obj = (Logic.CEvent)LuaScriptMgr.GetNetObjectSelf(L, 1, "Logic.CEvent");
		string arg0 = LuaScriptMgr.GetLuaString(L, 2);
		int o = obj.getInt(arg0);
		LuaScriptMgr.Push(L, o);
		return 1;
	}
}
