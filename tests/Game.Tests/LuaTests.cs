using System;
using DataTable;
using LuaInterface;
using Xunit;

// The Lua bridge, in the shared game: LuaTool.StartLua (at the start) made the Lua state and registered the wrap
// classes in it; Lua run there calls the game's C# through them and gets its answers.
[Collection("Game")]
public class LuaTests : IDisposable
{
    /// <summary>
    /// The skill table is kept here and put back in Dispose, since a test replaces it.
    /// </summary>
    readonly NiceTable mSkillConfig = DataCenter.mSkillConfigTable;

    public LuaTests(GameFixture game)
    {
    }

    public void Dispose()
    {
        DataCenter.mSkillConfigTable = mSkillConfig;
        // Id 91101 is deleted again in case a test failed before its own delete.
        ObjectManager.Self.DeleteObject(91101);
    }

    static object[] Run(string chunk)
    {
        return LuaScriptMgr.Instance.DoString(chunk);
    }

    [Fact]
    public void LuaCallsReachTheObjectManager()
    {
        // eMONSTER is 5: the object of the monster factory, kept by its id
        object[] made = Run("local m = ObjectManager.Self:CreateObject(5, 91101) return m, ObjectManager.Self:GetObject(91101) == m");
        Assert.IsType<GameMonster>(made[0]);
        Assert.Same(made[0], ObjectManager.Self.GetObject(91101));
        Assert.True((bool)made[1]);
        // DeleteObject answers true for an object it held.
        Assert.Equal(new object[] { true }, Run("return ObjectManager.Self:DeleteObject(91101)"));
        Assert.Null(ObjectManager.Self.GetObject(91101));

        // a call that no overload takes is a Lua error with the wrap's message
        LuaException e = Assert.Throws<LuaException>(() => Run("ObjectManager.Self:CreateObject('slime', 91101)"));
        Assert.Contains("invalid arguments to method: ObjectManager.CreateObject", e.Message);
        // The refused call made no object.
        Assert.Null(ObjectManager.Self.GetObject(91101));
    }

    [Fact]
    public void LuaSetsASkillsFieldAndCallsItsOverride()
    {
        NiceTable skills = new NiceTable();
        // The first two lines name and type the columns; the one row is skill 9501 of type
        // SelfTargetOnlySkill.
        skills.LoadTableFromText("INDEX\tTYPE\nINT\tSTRING\n9501\tSelfTargetOnlySkill\n");
        DataCenter.mSkillConfigTable = skills;
        // Level 2, so the Lua function's +1 leaves 3.
        Skill skill = ObjectManager.Self.CreateObject(OBJECT_TYPE.eMONSTER, 91101).FreeDoSkill(9501, null, 2);

        LuaFunction f = (LuaFunction)Run("return function(s) s.mSkillLevel = s.mSkillLevel + 1 return s.mConfigId, s:IsSelfTargetOnly() end")[0];
        // Lua numbers come back as double: 9501.0, not 9501.
        Assert.Equal(new object[] { 9501.0, true }, f.Call(skill));
        Assert.Equal(3, skill.mSkillLevel);
    }
}
