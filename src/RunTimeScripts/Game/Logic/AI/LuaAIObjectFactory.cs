/*
 * Factory for Lua-defined AI. It reads Run, Next and OnAIFinish from the Lua table, and creates a
 * LuaAINodeEvent when Run exists or a LuaAIEvent otherwise.
 */
using LuaInterface;

public class LuaAIObjectFactory : LuaEventFactory
{
    public LuaFunction mRunFun;
    public LuaFunction mNextFun;
    public LuaFunction mOnAIFinishFun;

    public LuaAIObjectFactory(LuaTable t)
        : base(t)
    {
        if (mLuaEvent != null)
        {
            mRunFun = mLuaEvent["Run"] as LuaFunction;
            mNextFun = mLuaEvent["Next"] as LuaFunction;
            mOnAIFinishFun = mLuaEvent["OnAIFinish"] as LuaFunction;
        }
    }

    public override Logic.tEvent NewEvent()
    {
        if (mRunFun != null)
        {
            return new LuaAINodeEvent();
        }
        return new LuaAIEvent();
    }
}
