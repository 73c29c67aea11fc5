/*
 * AI event whose behaviour lives in Lua. Each lifecycle hook fetches the matching function from
 * its factory and calls it with the factory's Lua table and this event, skipping absent functions.
 */
using LuaInterface;

public class LuaAIEvent : ObjectAI
{
    public LuaAIEvent()
        : base()
    {

    }

    public override bool _DoEvent()
    {
        // Requires mFactory to be a LuaEventFactory; otherwise f is null.
        LuaEventFactory f = mFactory as LuaEventFactory;
        if (f.mDoFun != null)
        {
            f.mDoFun.Call(f.mLuaEvent, this);
        }
        return true;
    }

    public override bool Update(float t)
    {
        LuaEventFactory f = mFactory as LuaEventFactory;
        if (f.mUpdateFun != null)
        {
            object[] ret = f.mUpdateFun.Call(f.mLuaEvent, this, t);
            // The first Lua return value is cast to bool and becomes Update's result. No return
            // value, or no Update function, gives false.
            if (ret.Length > 0)
            {
                return (bool)ret[0];
            }
            return false;
        }
        LOG.logWarn("LUA event no exist Update function");
        return false;
    }

    public override void _OnTimeOver()
    {
        LuaEventFactory f = mFactory as LuaEventFactory;
        if (f.mOverTimeFun != null)
        {
            f.mOverTimeFun.Call(f.mLuaEvent, this);
        }
    }

    public override bool _OnFinish()
    {
        LuaEventFactory f = mFactory as LuaEventFactory;
        if (f.mOnFinishFun != null)
        {
            f.mOnFinishFun.Call(f.mLuaEvent, this);
        }
        return true;
    }
}
