/*
 * Looks up the four handler functions of a Lua event table once, at construction. A name missing
 * from the table, or holding something other than a function, leaves its field null; a null table
 * leaves all four null.
 */
using LuaInterface;

/// <summary>
/// Lua 写的事件的工厂: 事件的各个函数 (_DoEvent, Update, _OnTimeOver, _OnFinish) 取自注册时给的 Lua 表
/// </summary>
public abstract class LuaEventFactory : Logic.tEventFactory
{
    public LuaTable mLuaEvent;
    public LuaFunction mDoFun;
    public LuaFunction mUpdateFun;
    public LuaFunction mOverTimeFun;
    public LuaFunction mOnFinishFun;

    public LuaEventFactory(LuaTable t)
    {
        mLuaEvent = t;
        if (mLuaEvent != null)
        {
            mDoFun = mLuaEvent["_DoEvent"] as LuaFunction;
            mUpdateFun = mLuaEvent["Update"] as LuaFunction;
            mOverTimeFun = mLuaEvent["_OnTimeOver"] as LuaFunction;
            mOnFinishFun = mLuaEvent["_OnFinish"] as LuaFunction;
        }
    }
}
