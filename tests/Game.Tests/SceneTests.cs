using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using DataTable;
using Logic;
using UnityEngine;
using Xunit;

// The scene, in the shared game: objects made by the factories that DataCenter.InitResetGameData registered, kept by
// ObjectManager and run by its frames; what the server tells the scene (SC_UseSkill, SC_AppendBuffer, SC_RemoveBuffer,
// SC_SyncRemoveActive) made by its net factories and run; the damage of a skill part's hit; effects on objects.
// The rows they read are the test's own, put in the game's tables for the test; what a test made, it removes.
[Collection("Game")]
public class SceneTests : IDisposable
{
    /// <summary>
    /// These are the indexes of the test's own rows, and the monsters use object ids from 91000 up.
    /// </summary>
    const int MONSTER = 9001, SKILL = 9101, WUDI = 9201, EFFECT = 9301, PART = 9401, CRIT_PART = 9402, MISS_PART = 9403;

    /// <summary>
    /// The game's tables and player are kept before the constructor swaps in the test's rows, and
    /// Dispose puts them back.
    /// </summary>
    readonly NiceTable mMonsterConfig = DataCenter.mMonsterConfigTable;
    readonly NiceTable mSkillConfig = DataCenter.mSkillConfigTable;
    readonly NiceTable mSkillPart = DataCenter.mSkillPartTable;
    readonly NiceTable mBufferConfig = DataCenter.mBufferConfig;
    readonly NiceTable mEffectConfig = DataCenter.mEffectConfig;
    readonly Character mPlayer = Character.Self;
    readonly List<BaseObject> mObjects = new List<BaseObject>();

    static NiceTable Table(string text)
    {
        NiceTable table = new NiceTable();
        // Each text is tab-separated: a row of names, a row of types, then the data rows.
        Assert.True(table.LoadTableFromText(text));
        return table;
    }

    public SceneTests(GameFixture game)
    {
        DataCenter.mMonsterConfigTable = Table("INDEX\tNAME\tMODEL\nINT\tSTRING\tINT\n9001\tslime\t0\n");
        DataCenter.mSkillConfigTable = Table("INDEX\tTYPE\tDAMAGE\tDAMAGE_RANGE\tDO_HIT_TIME\tATTACK_TIME\n"
            + "INT\tSTRING\tINT\tINT\tFLOAT\tFLOAT\n9101\tSkill\t30\t300\t0.2\t0.5\n");
        // The three parts differ only in NO_MISS and NO_CRITICAL.
        DataCenter.mSkillPartTable = Table("INDEX\tTYPE\tNO_MISS\tNO_CRITICAL\tDAMAGE_PERCENT_3\tDAMAGE_FIXED_2\n"
            + "INT\tSTRING\tBOOL\tBOOL\tFLOAT\tFLOAT\n9401\tSkillPart\ttrue\ttrue\t150\t10\n"
            + "9402\tSkillPart\ttrue\tfalse\t150\t10\n9403\tSkillPart\tfalse\ttrue\t150\t10\n");
        DataCenter.mBufferConfig = Table("INDEX\tTYPE\tMAX_CONTINUE_TIME\nINT\tSTRING\tFLOAT\n9201\tWuDiAffectBuff\t1\n");
        // The effect sits 10 right and 20 up from its object, follows it, and lasts 0.5 s.
        DataCenter.mEffectConfig = Table("INDEX\tTYPE\tMODEL\tOFFSET_X\tOFFSET_Y\tTIME\tFOLLOW\n"
            + "INT\tSTRING\tSTRING\tFLOAT\tFLOAT\tFLOAT\tBOOL\n9301\t\tEffect/test_effect\t10\t20\t0.5\ttrue\n");
        // monsters take each other for enemies only while the scene has its player (BaseObject.IsEnemy)
        if (Character.Self == null)
        {
            // The made object is kept in mObjects so that Dispose deletes it.
            mObjects.Add(ObjectManager.Self.CreateObject(OBJECT_TYPE.eCHARACTER, 91000));
        }
    }

    public void Dispose()
    {
        foreach (BaseObject obj in mObjects)
        {
            // An object is deleted only if its id still maps to it, since a later object under the
            // same id or the server's removal may already have replaced or removed it.
            if (ObjectManager.Self.GetObject(obj.GetID()) == obj)
            {
                ObjectManager.Self.DeleteObject(obj);
            }
        }
        Character.Self = mPlayer;
        DataCenter.mMonsterConfigTable = mMonsterConfig;
        DataCenter.mSkillConfigTable = mSkillConfig;
        DataCenter.mSkillPartTable = mSkillPart;
        DataCenter.mBufferConfig = mBufferConfig;
        DataCenter.mEffectConfig = mEffectConfig;
    }

    // as a birth point places a monster (BirthPoint.Start), of the camp and hp the server gives it
    GameMonster Spawn(int id, float x, int camp, int hp)
    {
        BaseObject obj = ObjectManager.Self.CreateObject(OBJECT_TYPE.eMONSTER, id);
        mObjects.Add(obj);
        obj.Init(MONSTER, 1);
        obj.InitPosition(new Vector3(x, 0f, 0f));
        obj.SetVisible(true);
        obj.Start();
        // In these tests camp 1 is the casters' side and 2000 the enemies'.
        obj.SetCamp(camp);
        obj.SetMaxHp(hp);
        obj.SetHp(hp);
        return (GameMonster)obj;
    }

    // the server's word that an object uses a skill facing right, its damage not sent back (SC_UseSkill 0, 1, 2, 9, 10)
    static void UseSkill(BaseObject obj, int skill, ulong index)
    {
        tEvent use = Net.StartEvent("SC_UseSkill");
        use.set(0, obj.GetID());
        use.set(1, skill);
        // true faces the skill right.
        use.set(2, true);
        // The index tells one use from another, and false sends no damage back to the server.
        use.set(9, index);
        use.set(10, false);
        use.DoEvent();
    }

    static void AppendBuffer(BaseObject obj, int buffer, byte instance, int leftTime)
    {
        tEvent append = Net.StartEvent("SC_AppendBuffer");
        append.set("ID", obj.GetID());
        append.set("BUFF", buffer);
        append.set("INSTANCE_ID", instance);
        // The buffer has no master, and LEFT_TIME is in seconds.
        append.set("MASTER_ID", 0);
        append.set("LEFT_TIME", leftTime);
        append.DoEvent();
    }

    [Fact]
    public void ObjectIsMadeByTheFactoryOfItsTypeAndKeptByItsId()
    {
        BaseObject slime = ObjectManager.Self.CreateObject(OBJECT_TYPE.eMONSTER, 91001);
        mObjects.Add(slime);
        Assert.IsType<GameMonster>(slime);
        Assert.True(slime.Init(MONSTER, 1));
        Assert.Equal("slime", slime.mName);
        Assert.Same(slime, ObjectManager.Self.GetObject(91001));
        // The view is kept so the test can check it is destroyed after the object is deleted.
        GameObject view = slime.mMainObject;
        Assert.Equal("MainScene", view.transform.parent.name);
        Assert.StartsWith("eMONSTER_91001_", view.name);

        // another object under the same id: the one before goes, with its view
        BaseObject boss = ObjectManager.Self.CreateObject(OBJECT_TYPE.eMONSTER_BOSS, 91001);
        mObjects.Add(boss);
        Assert.IsType<MonsterBoss>(boss);
        Assert.Same(boss, ObjectManager.Self.GetObject(91001));
        Assert.Null(slime.mMainObject);

        Assert.True(ObjectManager.Self.DeleteObject(91001));
        Assert.Null(ObjectManager.Self.GetObject(91001));
        Host.Wait(Host.FrameTime);
        // Unity destroys the view at the end of the frame; its overloaded == then reports null
        // while the C# reference is not, so Assert.Null would fail here.
        Assert.True(view == null);

        // a type the client has no factory for: nothing (SC_CreateActive goes on with the next object)
        Assert.Null(ObjectManager.Self.CreateObject((OBJECT_TYPE)99, 91002));
        Assert.Null(ObjectManager.Self.GetObject(91002));
    }

    [Fact]
    public void ObjectTheServerRemovesLeavesOnTheNextFrame()
    {
        GameMonster slime = Spawn(91001, 0f, 2000, 50);
        tEvent remove = Net.StartEvent("SC_SyncRemoveActive");
        remove.set("ID", 91001);
        remove.DoEvent();
        // The server's removal is only carried out on the next frame.
        Assert.Same(slime, ObjectManager.Self.GetObject(91001));

        Host.Wait(Host.FrameTime);
        Assert.Null(ObjectManager.Self.GetObject(91001));
        Assert.Null(slime.mMainObject);
    }

    // BaseSkill: at DO_HIT_TIME, DAMAGE to each enemy within DAMAGE_RANGE on the side the caster faces
    [Fact]
    public void SkillTheServerStartsHitsEnemiesInFrontUntilTheyDie()
    {
        GameMonster caster = Spawn(91001, 0f, 1, 100);
        GameMonster enemy = Spawn(91002, 100f, 2000, 50);
        GameMonster behind = Spawn(91003, -100f, 2000, 50);
        GameMonster friend = Spawn(91004, 100f, 1, 50);

        UseSkill(caster, SKILL, 1);
        Assert.IsType<BaseSkill>(caster.mCurrentAI);
        // 0.1 s is before DO_HIT_TIME of 0.2, so there is no damage yet.
        Host.Wait(0.1f);
        Assert.Equal(50, enemy.GetHp());
        Host.Wait(0.5f);
        // The hit dealt 50 - 30 = 20; the one behind stands on the side the caster does not face,
        // and the friend shares the caster's camp.
        Assert.Equal(20, enemy.GetHp());
        Assert.Equal(50, behind.GetHp());
        Assert.Equal(50, friend.GetHp());
        // After ATTACK_TIME of 0.5 s the skill ends and the caster has no current AI.
        Assert.Null(caster.mCurrentAI);

        UseSkill(caster, SKILL, 2);
        Host.Wait(0.6f);
        // 20 - 30 stops at 0, and the monster dies.
        Assert.Equal(0, enemy.GetHp());
        Assert.True(enemy.IsDead());
        Assert.Equal(EObjectState.DEAD, enemy.mState);
        // the dead monster fades out after DEAD_WAIT_DESTORY_TIME (2 s when the config has none)
        Assert.True(enemy.mbVisible);
        Host.Wait(2.1f);
        Assert.False(enemy.mbVisible);
    }

    // FightDamage: attack * part % + part fixed (by skill level) + ignore-defence attack - (defence - penetration)
    [Fact]
    public void HitDamageFollowsAttackDefenceSkillLevelCriticalAndDodge()
    {
        GameMonster attacker = Spawn(91001, 0f, 1, 100);
        GameMonster target = Spawn(91002, 100f, 2000, 100);
        NiceTable attrs = new NiceTable();
        for (int col = 0; col < (int)CHAR_ATTR_INDEX.ATTR_MAX_NUMBER; ++col)
        {
            // Column col is named after attribute col, so set((int)attribute) addresses that
            // attribute.
            attrs.SetField(((CHAR_ATTR_INDEX)col).ToString(), FIELD_TYPE.FIELD_INT, col);
        }
        attacker.mAttributeData.mBaseAttr = new DataRecord(attrs);
        target.mAttributeData.mBaseAttr = new DataRecord(attrs);
        attacker.mAttributeData.mBaseAttr.set((int)CHAR_ATTR_INDEX.ATTR_ATT, 100);
        attacker.mAttributeData.mBaseAttr.set((int)CHAR_ATTR_INDEX.ATTR_IGNORE_DEF_ATT, 5);
        attacker.mAttributeData.mBaseAttr.set((int)CHAR_ATTR_INDEX.ATTR_PENETRATE, 10);
        attacker.mAttributeData.mBaseAttr.set((int)CHAR_ATTR_INDEX.ATTR_CRIT, 100);
        attacker.mAttributeData.mBaseAttr.set((int)CHAR_ATTR_INDEX.ATTR_CRIT_PERCENT, 50);
        target.mAttributeData.mBaseAttr.set((int)CHAR_ATTR_INDEX.ATTR_DEF, 30);
        // The skill is at level 2, which doubles the part's fixed 10.
        Skill skill = attacker.FreeDoSkill(SKILL, target, 2);
        Func<int, DamageResult> hit = part => FightDamage.CalculateDamage(attacker, target, skill, SkillPart.Create(skill, part),
            0f, eAttackHint.GROUND_ATTACK);

        // level 2: 100 * 150% + 10 * 2 + 5 - (30 - 10); the part has NO_CRITICAL
        DamageResult damage = hit(PART);
        // 150 + 20 + 5 - 20 = 155.
        Assert.Equal(155, damage.mTotalDamage);
        Assert.False(damage.mIsCritical);
        // a sure critical (CRIT 100): * (1.5 + 50%)
        damage = hit(CRIT_PART);
        Assert.True(damage.mIsCritical);
        // 155 * (1.5 + 0.5) = 310.
        Assert.Equal(310, damage.mTotalDamage);
        // the hit rate falls to 10% at the least; the attacker's roll under this seed is 84
        target.mAttributeData.mBaseAttr.set((int)CHAR_ATTR_INDEX.ATTR_MISS, 1000);
        // A fixed seed makes the attacker's roll the same on every run.
        attacker.mRandom.SetSeed(1, 1);
        damage = hit(MISS_PART);
        Assert.True(damage.mIsMiss);
        Assert.Equal(0, damage.mTotalDamage);
        // a defence above the attack still leaves 1
        target.mAttributeData.mBaseAttr.set((int)CHAR_ATTR_INDEX.ATTR_DEF, 1000);
        Assert.Equal(1, hit(PART).mTotalDamage);

        skill.mbNeedSendDamage = false;
        // The skill is finished with no damage sent, so it does not run on into the next test.
        skill.Finish();
    }

    [Fact]
    public void BufferFromTheServerHoldsForTheTimeItGivesThenEnds()
    {
        GameMonster slime = Spawn(91001, 0f, 2000, 50);
        AppendBuffer(slime, WUDI, 1, 2);
        Assert.True(slime.NowWuDi());

        // the server's 2 s beat the row's 1 s; a second more is left for the server's SC_RemoveBuffer
        Host.Wait(2.5f);
        Assert.True(slime.NowWuDi());
        Host.Wait(1f);
        Assert.False(slime.NowWuDi());
    }

    [Fact]
    public void BufferOfTheSameInstanceReplacesTheOneBeforeAndTheServerRemovesIt()
    {
        GameMonster slime = Spawn(91001, 0f, 2000, 50);
        AppendBuffer(slime, WUDI, 1, 10);
        // Exactly one buffer is on the monster.
        AffectBuffer first = Assert.Single(slime.mAffectList);
        AppendBuffer(slime, WUDI, 1, 10);
        Assert.True(first.GetFinished());
        Assert.NotSame(first, Assert.Single(slime.mAffectList));

        // a buffer the client has no row for is left out
        AppendBuffer(slime, 9299, 2, 10);
        Assert.Single(slime.mAffectList);

        tEvent remove = Net.StartEvent("SC_RemoveBuffer");
        remove.set("ID", 91001);
        // This is the same instance byte the buffer was appended with.
        remove.set("INSTANCE_ID", (byte)1);
        remove.DoEvent();
        Assert.Empty(slime.mAffectList);
        Assert.False(slime.NowWuDi());
    }

    static string ViewsRoot([CallerFilePath] string file = "")
    {
        // CallerFilePath is this source file's path at compile time, so Views is found next to it
        // whatever the working directory.
        return Path.Combine(Path.GetDirectoryName(file), "Views");
    }

    [Fact]
    public void EffectFollowsItsObjectEndsAfterItsTimeAndItsModelIsUsedAgain()
    {
        GameMonster slime = Spawn(91001, 100f, 2000, 50);
        string resourcesRoot = EngineHost.ResourcesRoot;
        // The root is swapped only for the effect's load and put back at once, so other loads use
        // the game's resources.
        EngineHost.ResourcesRoot = ViewsRoot();
        BaseEffect effect = slime.PlayEffect(EFFECT);
        EngineHost.ResourcesRoot = resourcesRoot;
        GameObject model = effect.GetMainNode();
        Assert.Equal("EffectNode", model.transform.parent.name);
        // 100 + 10 across and 0 + 20 up.
        Assert.Equal(new Vector3(110f, 20f, 0f), model.transform.position);

        slime.SetPosition(new Vector3(200f, 0f, 0f));
        Host.Wait(0.1f);
        // The effect followed the move: 200 + 10.
        Assert.Equal(new Vector3(210f, 20f, 0f), model.transform.position);
        Host.Wait(0.5f);
        // 0.6 s have passed since the effect started, past its TIME of 0.5.
        Assert.True(effect.GetFinished());
        Assert.False(model.activeSelf);

        BaseEffect again = slime.PlayEffect(EFFECT);
        // The finished effect's model is used again, not loaded again.
        Assert.Same(model, again.GetMainNode());
        Assert.True(model.activeSelf);
        again.Finish();
        // The model, loaded from the test's Views, is destroyed so it does not outlast the test.
        GameObject.Destroy(model);
    }
}
