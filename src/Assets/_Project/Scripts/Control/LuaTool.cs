/*
 * Creates one LuaScriptMgr and registers the wrapped classes in its Lua state. CloseLua destroys
 * the manager and clears the field, so StartLua can run again afterwards.
 */
using LuaInterface;

/// <summary>
/// 开启和关闭 Lua: 建立 LuaScriptMgr 并注册导出给 Lua 的类
/// </summary>
public class LuaTool
{
    static LuaScriptMgr msLuaMgr = null;

    static public void StartLua()
    {
        msLuaMgr = new LuaScriptMgr();

        tWindowWrap.Register(msLuaMgr.L);
        ObjectManagerWrap.Register(msLuaMgr.L);
        SkillWrap.Register(msLuaMgr.L);
        CEventWrap.Register(msLuaMgr.L);
        UIWrap.Register(msLuaMgr.L);
        AdjustAutoDoTaskWrap.Register(msLuaMgr.L);
    }

    static public void CloseLua()
    {
        if (msLuaMgr != null)
        {
            msLuaMgr.Destroy();
            msLuaMgr = null;
        }
    }
}
