using System;
using LuaInterface;

// AdjustAutoDoTask for the Lua windows' scripts: a window that ends what a task's AI node began lets the tasks be done by
// themselves again (WaBaoNpcWindow, after the monster that a dig brought up)
public class AdjustAutoDoTaskWrap
{
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("ResetAutoDoTaskFlag", ResetAutoDoTaskFlag),
		};

		LuaField[] fields = new LuaField[]
		{
		};

		LuaScriptMgr.RegisterLib(L, "AdjustAutoDoTask", typeof(AdjustAutoDoTask), regs, fields, typeof(System.Object));
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ResetAutoDoTaskFlag(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 0);
		AdjustAutoDoTask.ResetAutoDoTaskFlag();
		return 0;
	}
}
