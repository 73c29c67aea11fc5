/*
 * Lets Lua register an AI by name, with a factory wrapping its table.
 */
using LuaInterface;

public class AI
{
    public static void Register(string aiName, LuaTable t)
    {
        Logic.EventCenter.StaticRegister(aiName, new LuaAIObjectFactory(t));
    }
}
