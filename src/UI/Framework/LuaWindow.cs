/*
 * Bridges the tWindow lifecycle to a Lua table. The first function lookup fetches the table from
 * the global Lua state and caches it in mLuaWindow. It loads the script text from Resources only
 * when the global is not yet defined. Lifecycle overrides call a Lua function only if it exists,
 * while RunLuaFun logs an error for a missing one.
 */
using LuaInterface;
using UnityEngine;

// 由 Lua 脚本实现的窗口: 脚本中与窗口同名的表, 表中的函数以 (表, 窗口, 参数) 调用; 脚本是 Resources/Lua/<窗口名>, 第一次用时载入
public class LuaWindow : tWindow
{
    /// <summary>
    /// Stays null while LuaScriptMgr.Instance is missing or the script defines no table, so every
    /// later lookup tries the load again.
    /// </summary>
    private LuaTable mLuaWindow = null;

    public object[] RunLuaFun(string funName, object param = null)
    {
        LuaFunction fun = GetLuaFun(funName);
        if (fun == null)
        {
            LOG.logError("Lua window " + mWinName + " no exist function >" + funName);
            return null;
        }
        return fun.Call(mLuaWindow, this, param);
    }

    private LuaFunction GetLuaFun(string funName)
    {
        if (mLuaWindow == null && LuaScriptMgr.Instance != null)
        {
            object[] ret = LuaScriptMgr.Instance.DoString("return " + mWinName);
            // The script asset is read only when the global lookup came back empty, so a table
            // already defined elsewhere is reused as is.
            TextAsset script = (ret == null || ret.Length == 0 || ret[0] == null) ? Resources.Load<TextAsset>("Lua/" + mWinName) : null;
            if (script != null)
            {
                LuaScriptMgr.Instance.DoString(System.Text.Encoding.UTF8.GetString(script.bytes));
                ret = LuaScriptMgr.Instance.DoString("return " + mWinName);
            }
            if (ret != null && ret.Length > 0)
            {
                mLuaWindow = ret[0] as LuaTable;
            }
        }
        return mLuaWindow == null ? null : mLuaWindow[funName] as LuaFunction;
    }

    private object[] RunIfExist(string funName, object param)
    {
        LuaFunction fun = GetLuaFun(funName);
        return fun == null ? null : fun.Call(mLuaWindow, this, param);
    }

    public override void Init()
    {
        RunIfExist("Init", null);
    }

    public override void OnOpen()
    {
        RunIfExist("OnOpen", null);
    }

    public override void OnClose()
    {
        RunIfExist("OnClose", null);
    }

    public override bool Refresh(object param)
    {
        object[] ret = RunIfExist("Refresh", param);
        // A missing function, an empty result or a non-boolean first value all count as true. Only
        // an explicit Lua false makes Refresh return false.
        return ret == null || ret.Length == 0 || !(ret[0] is bool) || (bool)ret[0];
    }
}
