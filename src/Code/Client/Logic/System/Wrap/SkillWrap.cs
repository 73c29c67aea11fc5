/*
 * Exposes the game's Skill class to Lua scripts as a library named "Skill". Register builds one
 * table that maps Lua method names to static callbacks and another that pairs each exposed field
 * with a getter and a setter, then hands both to LuaScriptMgr. Every callback follows the Lua
 * C-function contract: it reads its arguments from the Lua stack, with the Skill instance in slot
 * 1, calls or touches the matching Skill member, pushes any result and returns how many values it
 * pushed. Register must run on a Lua state before scripts can use these names; the only state kept
 * here is the cached classType.
 */
using System;
using LuaInterface;

/// <summary>
/// The class is stateless apart from classType, and every entry point is static so it can be handed
/// to native Lua as a plain function pointer; nothing needs an instance.
/// </summary>
public class SkillWrap
{
    /// <summary>
    /// Empty constructor; nothing in this file creates a SkillWrap, since Register and all
    /// callbacks are static.
    /// </summary>
    public SkillWrap()
    {
	}
    /// <summary>
    /// Call this once per Lua state, before any script touches "Skill". It only builds the
    /// registration tables and passes them on, so everything exposed to Lua is decided by the two
    /// arrays below.
    /// </summary>
    public static void Register(System.IntPtr L)
    {
        // Each entry binds a Lua-visible name to a static callback. The names match the Skill
        // members they forward to, except "New", which maps to _CreateSkill. Members whose names
        // start with an underscore are listed here too, so Lua can call them directly like the
        // rest.
        LuaMethod[] a = new LuaMethod[]{new LuaMethod("Stop", (LuaInterface.LuaCSFunction)Stop), new LuaMethod("GetID", (LuaInterface.LuaCSFunction)GetID), new LuaMethod("IsApplyFinish", (LuaInterface.LuaCSFunction)IsApplyFinish), new LuaMethod("IsEnable", (LuaInterface.LuaCSFunction)IsEnable), new LuaMethod("CanBeTarget", (LuaInterface.LuaCSFunction)CanBeTarget), new LuaMethod("IsSelfAttack", (LuaInterface.LuaCSFunction)IsSelfAttack), new LuaMethod("IsSelfTargetOnly", (LuaInterface.LuaCSFunction)IsSelfTargetOnly), new LuaMethod("CanStopByServer", (LuaInterface.LuaCSFunction)CanStopByServer), new LuaMethod("InitData", (LuaInterface.LuaCSFunction)InitData), new LuaMethod("Init", (LuaInterface.LuaCSFunction)Init), new LuaMethod("GetConfig", (LuaInterface.LuaCSFunction)GetConfig), new LuaMethod("NeedFinishOnChangeAI", (LuaInterface.LuaCSFunction)NeedFinishOnChangeAI), new LuaMethod("AllowPlayAnimation", (LuaInterface.LuaCSFunction)AllowPlayAnimation), new LuaMethod("AffectMoveSpeed", (LuaInterface.LuaCSFunction)AffectMoveSpeed), new LuaMethod("AllowMove", (LuaInterface.LuaCSFunction)AllowMove), new LuaMethod("Break", (LuaInterface.LuaCSFunction)Break), new LuaMethod("DoEvent", (LuaInterface.LuaCSFunction)DoEvent), new LuaMethod("_DoEvent", (LuaInterface.LuaCSFunction)_DoEvent), new LuaMethod("_AttackStage", (LuaInterface.LuaCSFunction)_AttackStage), new LuaMethod("OnApplyFinish", (LuaInterface.LuaCSFunction)OnApplyFinish), new LuaMethod("_ApplyFinish", (LuaInterface.LuaCSFunction)_ApplyFinish), new LuaMethod("_PlayStartEffect", (LuaInterface.LuaCSFunction)_PlayStartEffect), new LuaMethod("_PlayAttackEffect", (LuaInterface.LuaCSFunction)_PlayAttackEffect), new LuaMethod("_PlayDamageEffect", (LuaInterface.LuaCSFunction)_PlayDamageEffect), new LuaMethod("_StartStage", (LuaInterface.LuaCSFunction)_StartStage), new LuaMethod("_DamageStage", (LuaInterface.LuaCSFunction)_DamageStage), new LuaMethod("_Damage", (LuaInterface.LuaCSFunction)_Damage), new LuaMethod("Finish", (LuaInterface.LuaCSFunction)Finish), new LuaMethod("New", (LuaInterface.LuaCSFunction)_CreateSkill), new LuaMethod("GetClassType", (LuaInterface.LuaCSFunction)GetClassType)
        };
        // Each LuaField pairs a getter and a setter, so all 17 listed fields are both readable and
        // writable from Lua. Only msHitAnimName is static on Skill; the rest are per-instance and
        // need a Skill in slot 1.
        LuaField[] b = new LuaField[]{new LuaField("msHitAnimName", (LuaInterface.LuaCSFunction)get_msHitAnimName, (LuaInterface.LuaCSFunction)set_msHitAnimName), new LuaField("mIndexID", (LuaInterface.LuaCSFunction)get_mIndexID, (LuaInterface.LuaCSFunction)set_mIndexID), new LuaField("mConfig", (LuaInterface.LuaCSFunction)get_mConfig, (LuaInterface.LuaCSFunction)set_mConfig), new LuaField("mTarget", (LuaInterface.LuaCSFunction)get_mTarget, (LuaInterface.LuaCSFunction)set_mTarget), new LuaField("mLogicData", (LuaInterface.LuaCSFunction)get_mLogicData, (LuaInterface.LuaCSFunction)set_mLogicData), new LuaField("mCallBackOnFinishControl", (LuaInterface.LuaCSFunction)get_mCallBackOnFinishControl, (LuaInterface.LuaCSFunction)set_mCallBackOnFinishControl), new LuaField("mSkillLevel", (LuaInterface.LuaCSFunction)get_mSkillLevel, (LuaInterface.LuaCSFunction)set_mSkillLevel), new LuaField("mConfigId", (LuaInterface.LuaCSFunction)get_mConfigId, (LuaInterface.LuaCSFunction)set_mConfigId), new LuaField("mbFreeMode", (LuaInterface.LuaCSFunction)get_mbFreeMode, (LuaInterface.LuaCSFunction)set_mbFreeMode), new LuaField("mbApplyFinish", (LuaInterface.LuaCSFunction)get_mbApplyFinish, (LuaInterface.LuaCSFunction)set_mbApplyFinish), new LuaField("mbNeedSendDamage", (LuaInterface.LuaCSFunction)get_mbNeedSendDamage, (LuaInterface.LuaCSFunction)set_mbNeedSendDamage), new LuaField("mbSuperArmor", (LuaInterface.LuaCSFunction)get_mbSuperArmor, (LuaInterface.LuaCSFunction)set_mbSuperArmor), new LuaField("mbHidOwnerPet", (LuaInterface.LuaCSFunction)get_mbHidOwnerPet, (LuaInterface.LuaCSFunction)set_mbHidOwnerPet), new LuaField("mRandSeed", (LuaInterface.LuaCSFunction)get_mRandSeed, (LuaInterface.LuaCSFunction)set_mRandSeed), new LuaField("mSkillNetEvent", (LuaInterface.LuaCSFunction)get_mSkillNetEvent, (LuaInterface.LuaCSFunction)set_mSkillNetEvent), new LuaField("mIsFreeSkill", (LuaInterface.LuaCSFunction)get_mIsFreeSkill, (LuaInterface.LuaCSFunction)set_mIsFreeSkill), new LuaField("mSkillAudioList", (LuaInterface.LuaCSFunction)get_mSkillAudioList, (LuaInterface.LuaCSFunction)set_mSkillAudioList)
        };
        // Registers the library under the Lua name "Skill" for the C# type Skill, with ObjectAI's
        // type passed as the base type argument.
        LuaScriptMgr.RegisterLib(L, "Skill", typeof(Skill), a, b, typeof(ObjectAI));
    }
    /// <summary>
    /// The MonoPInvokeCallback attribute marks the method as a native callback, which ahead-of-time
    /// compiled Unity builds need before a static method can be called from native Lua. This
    /// callback backs Skill.New in Lua and only raises a Lua error, so Lua scripts cannot construct
    /// a Skill. Instances have to be created on the C# side and reach Lua as values pushed by other
    /// callbacks.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _CreateSkill(IntPtr L)
    {
        LuaDLL.luaL_error(L, "Skill class does not have a constructor function");
        // Zero results are pushed; the Lua error above is the real outcome of a call.
        return 0;
    }
    /// <summary>
    /// Ignores every argument and pushes the cached System.Type from classType, so
    /// Skill.GetClassType() gives the same Type object on each call.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetClassType(IntPtr L)
    {
        LuaScriptMgr.Push(L, classType);
        return 1;
    }
    /// <summary>
    /// msHitAnimName is static on Skill, so this getter never reads slot 1 and needs no instance.
    /// The value it returns is shared by every Skill.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_msHitAnimName(IntPtr L)
    {
        LuaScriptMgr.Push(L, Skill.msHitAnimName);
        return 1;
    }
    /// <summary>
    /// Shared getter pattern: slot 1 holds the object being indexed and is turned back into a C#
    /// object by GetLuaObject. The explicit cast to Skill throws InvalidCastException if that
    /// object is some other non-null type. A null result leads to a Lua error instead of a read.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mIndexID(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        // Null means slot 1 did not resolve to a C# Skill. The Lua type of slot 1 then picks the
        // error text.
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            // A plain Lua table in slot 1 is reported as an unknown member name. Anything else,
            // nil included, is reported as indexing a nil value, which matches Lua's own error
            // wording.
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mIndexID");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mIndexID on a nil value");
            }
        }
        // mIndexID is a ulong, but Lua numbers here are doubles, so only values up to 2^53 convert
        // exactly. For example, 9007199254740993 reaches Lua as 9007199254740992.
        LuaScriptMgr.Push(L, v.mIndexID);
        return 1;
    }
    /// <summary>
    /// Same null check as get_mIndexID. mConfig is a DataTable.DataRecord reference, so it goes
    /// through PushObject rather than Push.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mConfig(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mConfig");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mConfig on a nil value");
            }
        }
        LuaScriptMgr.PushObject(L, v.mConfig);
        return 1;
    }
    /// <summary>
    /// Reads the BaseObject held in mTarget. Being a reference, it is pushed with PushObject.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mTarget(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mTarget");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mTarget on a nil value");
            }
        }
        LuaScriptMgr.PushObject(L, v.mTarget);
        return 1;
    }
    /// <summary>
    /// Reads mLogicData, a Logic.tEvent. mSkillNetEvent has the same type, but it is a separate
    /// field with its own accessors.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mLogicData(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mLogicData");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mLogicData on a nil value");
            }
        }
        LuaScriptMgr.PushObject(L, v.mLogicData);
        return 1;
    }
    /// <summary>
    /// mCallBackOnFinishControl holds another Skill, which is pushed as an object. Lua can then
    /// call this same library's methods on it.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mCallBackOnFinishControl(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mCallBackOnFinishControl");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mCallBackOnFinishControl on a nil value");
            }
        }
        LuaScriptMgr.PushObject(L, v.mCallBackOnFinishControl);
        return 1;
    }
    /// <summary>
    /// mSkillLevel is an int, and every int fits exactly in a Lua double, so the value Lua reads is
    /// never rounded.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mSkillLevel(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mSkillLevel");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mSkillLevel on a nil value");
            }
        }
        LuaScriptMgr.Push(L, v.mSkillLevel);
        return 1;
    }
    /// <summary>
    /// Reads mConfigId, an int pushed with Push. Like mSkillLevel, it keeps its exact value in Lua.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mConfigId(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mConfigId");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mConfigId on a nil value");
            }
        }
        LuaScriptMgr.Push(L, v.mConfigId);
        return 1;
    }
    /// <summary>
    /// Bool fields are pushed as Lua booleans. mbFreeMode and mIsFreeSkill are two distinct fields,
    /// and reading one tells nothing about the other.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mbFreeMode(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mbFreeMode");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mbFreeMode on a nil value");
            }
        }
        LuaScriptMgr.Push(L, v.mbFreeMode);
        return 1;
    }
    /// <summary>
    /// Reads the mbApplyFinish field directly. The IsApplyFinish method further down is a separate
    /// entry point that calls into Skill.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mbApplyFinish(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mbApplyFinish");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mbApplyFinish on a nil value");
            }
        }
        LuaScriptMgr.Push(L, v.mbApplyFinish);
        return 1;
    }
    /// <summary>
    /// Reads mbNeedSendDamage as a Lua boolean, with the same nil and table checks as every
    /// instance getter.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mbNeedSendDamage(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mbNeedSendDamage");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mbNeedSendDamage on a nil value");
            }
        }
        LuaScriptMgr.Push(L, v.mbNeedSendDamage);
        return 1;
    }
    /// <summary>
    /// Reads mbSuperArmor as a Lua boolean.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mbSuperArmor(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mbSuperArmor");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mbSuperArmor on a nil value");
            }
        }
        LuaScriptMgr.Push(L, v.mbSuperArmor);
        return 1;
    }
    /// <summary>
    /// Reads mbHidOwnerPet as a Lua boolean; the name is used here exactly as Skill declares it.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mbHidOwnerPet(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mbHidOwnerPet");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mbHidOwnerPet on a nil value");
            }
        }
        LuaScriptMgr.Push(L, v.mbHidOwnerPet);
        return 1;
    }
    /// <summary>
    /// Reads mRandSeed, an int that reaches Lua exactly.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mRandSeed(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mRandSeed");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mRandSeed on a nil value");
            }
        }
        LuaScriptMgr.Push(L, v.mRandSeed);
        return 1;
    }
    /// <summary>
    /// Pushes the Logic.tEvent in mSkillNetEvent with PushObject.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mSkillNetEvent(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mSkillNetEvent");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mSkillNetEvent on a nil value");
            }
        }
        LuaScriptMgr.PushObject(L, v.mSkillNetEvent);
        return 1;
    }
    /// <summary>
    /// Reads mIsFreeSkill. It is independent of mbFreeMode.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mIsFreeSkill(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mIsFreeSkill");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mIsFreeSkill on a nil value");
            }
        }
        LuaScriptMgr.Push(L, v.mIsFreeSkill);
        return 1;
    }
    /// <summary>
    /// Pushes the List&lt;AudioSource&gt; in mSkillAudioList as one object; its items are not
    /// turned into Lua values here.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int get_mSkillAudioList(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mSkillAudioList");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mSkillAudioList on a nil value");
            }
        }
        LuaScriptMgr.PushObject(L, v.mSkillAudioList);
        return 1;
    }
    /// <summary>
    /// Static setter: the new value is read from slot 3, and slot 1 is never checked. Assigning it
    /// through any Skill value in Lua changes the name for all Skills at once.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_msHitAnimName(IntPtr L)
    {
        Skill.msHitAnimName = LuaScriptMgr.GetString(L, 3);
        return 0;
    }
    /// <summary>
    /// Shared setter pattern: slot 1 is the target object and slot 3 the new value; slot 2 is never
    /// read. The null and table checks match the getters, and no result is pushed, so the callback
    /// returns 0.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mIndexID(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mIndexID");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mIndexID on a nil value");
            }
        }
        // The Lua number is cast from double to ulong, which drops any fraction. For example, 12.9
        // becomes 12, and values above 2^53 may already have been rounded on the Lua side.
        v.mIndexID = (ulong)LuaScriptMgr.GetNumber(L, 3);
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mConfig(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mConfig");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mConfig on a nil value");
            }
        }
        // The value in slot 3 is fetched as a DataTable.DataRecord via GetNetObject and cast to
        // that type.
        v.mConfig = (DataTable.DataRecord)LuaScriptMgr.GetNetObject(L, 3, typeof(DataTable.DataRecord));
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mTarget(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mTarget");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mTarget on a nil value");
            }
        }
        // Replaces mTarget with the BaseObject read from slot 3.
        v.mTarget = (BaseObject)LuaScriptMgr.GetNetObject(L, 3, typeof(BaseObject));
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mLogicData(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mLogicData");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mLogicData on a nil value");
            }
        }
        // Replaces mLogicData with the Logic.tEvent read from slot 3.
        v.mLogicData = (Logic.tEvent)LuaScriptMgr.GetNetObject(L, 3, typeof(Logic.tEvent));
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mCallBackOnFinishControl(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mCallBackOnFinishControl");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mCallBackOnFinishControl on a nil value");
            }
        }
        // Stores a Skill read from slot 3. Nothing here stops it from being the same Skill as slot
        // 1.
        v.mCallBackOnFinishControl = (Skill)LuaScriptMgr.GetNetObject(L, 3, typeof(Skill));
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mSkillLevel(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mSkillLevel");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mSkillLevel on a nil value");
            }
        }
        // The double-to-int cast truncates toward zero. For example, 2.9 becomes 2 and -2.9
        // becomes -2.
        v.mSkillLevel = (int)LuaScriptMgr.GetNumber(L, 3);
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mConfigId(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mConfigId");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mConfigId on a nil value");
            }
        }
        // Same truncation as mSkillLevel: a Lua value of 1001.5 stores 1001.
        v.mConfigId = (int)LuaScriptMgr.GetNumber(L, 3);
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mbFreeMode(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mbFreeMode");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mbFreeMode on a nil value");
            }
        }
        // GetBoolean reads slot 3 into the bool field.
        v.mbFreeMode = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mbApplyFinish(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mbApplyFinish");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mbApplyFinish on a nil value");
            }
        }
        // Writes mbApplyFinish straight from Lua, without going through OnApplyFinish or
        // _ApplyFinish.
        v.mbApplyFinish = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mbNeedSendDamage(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mbNeedSendDamage");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mbNeedSendDamage on a nil value");
            }
        }
        // Writes mbNeedSendDamage from slot 3.
        v.mbNeedSendDamage = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mbSuperArmor(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mbSuperArmor");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mbSuperArmor on a nil value");
            }
        }
        // Writes mbSuperArmor from slot 3.
        v.mbSuperArmor = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mbHidOwnerPet(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mbHidOwnerPet");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mbHidOwnerPet on a nil value");
            }
        }
        // Writes mbHidOwnerPet from slot 3.
        v.mbHidOwnerPet = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mRandSeed(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mRandSeed");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mRandSeed on a nil value");
            }
        }
        // mRandSeed gets the truncated int, so 42.7 stores 42.
        v.mRandSeed = (int)LuaScriptMgr.GetNumber(L, 3);
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mSkillNetEvent(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mSkillNetEvent");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mSkillNetEvent on a nil value");
            }
        }
        // Writes mSkillNetEvent from slot 3; this leaves mLogicData as it was.
        v.mSkillNetEvent = (Logic.tEvent)LuaScriptMgr.GetNetObject(L, 3, typeof(Logic.tEvent));
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mIsFreeSkill(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mIsFreeSkill");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mIsFreeSkill on a nil value");
            }
        }
        // Writes mIsFreeSkill only; mbFreeMode keeps its value.
        v.mIsFreeSkill = LuaScriptMgr.GetBoolean(L, 3);
        return 0;
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int set_mSkillAudioList(IntPtr L)
    {
        object o = LuaScriptMgr.GetLuaObject(L, 1);
        Skill v = (Skill)o;
        if (v == null)
        {
            LuaTypes type = LuaDLL.lua_type(L, 1);
            if (type == LuaTypes.LUA_TTABLE)
            {
                LuaDLL.luaL_error(L, "unknown member name mSkillAudioList");
            }
            else
            {
                LuaDLL.luaL_error(L, "attempt to index mSkillAudioList on a nil value");
            }
        }
        // Slot 3 is fetched as a List<AudioSource> object via GetNetObject and stored as is.
        v.mSkillAudioList = (System.Collections.Generic.List<UnityEngine.AudioSource>)LuaScriptMgr.GetNetObject(L, 3, typeof(System.Collections.Generic.List<UnityEngine.AudioSource>));
        return 0;
    }
    /// <summary>
    /// Method wrapper pattern: CheckArgsCount counts the Skill itself, so 1 means no further
    /// arguments. GetNetObjectSelf reads the Skill from slot 1 before the call. Stop returns
    /// nothing, so no value is pushed.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Stop(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        obj.Stop();
        return 0;
    }
    /// <summary>
    /// Pushes the ulong from GetID, with the same 2^53 limit on exact values as mIndexID.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetID(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        ulong o = obj.GetID();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Pushes the bool from IsApplyFinish as one Lua result.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int IsApplyFinish(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        bool o = obj.IsApplyFinish();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Pushes the bool from IsEnable as one Lua result.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int IsEnable(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        bool o = obj.IsEnable();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Expects two stack values: the Skill, then a BaseObject in slot 2 to test as a target.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int CanBeTarget(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        BaseObject arg0 = (BaseObject)LuaScriptMgr.GetNetObject(L, 2, typeof(BaseObject));
        bool o = obj.CanBeTarget(arg0);
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Takes no arguments beyond the Skill and pushes the bool from IsSelfAttack.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int IsSelfAttack(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        bool o = obj.IsSelfAttack();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Takes no arguments beyond the Skill and pushes the bool from IsSelfTargetOnly.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int IsSelfTargetOnly(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        bool o = obj.IsSelfTargetOnly();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Slot 2 is a Lua number cast to ulong before being passed on. A fractional value like 7.5
    /// arrives as 7.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int CanStopByServer(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        ulong arg0 = (ulong)LuaScriptMgr.GetNumber(L, 2);
        bool o = obj.CanStopByServer(arg0);
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// InitData takes no arguments beyond the Skill and returns nothing to Lua.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int InitData(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        obj.InitData();
        return 0;
    }
    /// <summary>
    /// Expects five stack values in this order: the Skill, two BaseObjects in slots 2 and 3, and
    /// two numbers in slots 4 and 5. They are passed to Skill.Init in that same order, and its bool
    /// result is pushed.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Init(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 5);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        BaseObject arg0 = (BaseObject)LuaScriptMgr.GetNetObject(L, 2, typeof(BaseObject));
        BaseObject arg1 = (BaseObject)LuaScriptMgr.GetNetObject(L, 3, typeof(BaseObject));
        // Both numeric arguments are truncated to int, so 3.9 in slot 4 is passed as 3.
        int arg2 = (int)LuaScriptMgr.GetNumber(L, 4);
        int arg3 = (int)LuaScriptMgr.GetNumber(L, 5);
        bool o = obj.Init(arg0, arg1, arg2, arg3);
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Slot 2 is read as a string key. The Data result is pushed with PushValue, unlike the Push
    /// and PushObject calls used elsewhere.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int GetConfig(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        string arg0 = LuaScriptMgr.GetLuaString(L, 2);
        Data o = obj.GetConfig(arg0);
        LuaScriptMgr.PushValue(L, o);
        return 1;
    }
    /// <summary>
    /// Pushes the bool from NeedFinishOnChangeAI.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int NeedFinishOnChangeAI(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        bool o = obj.NeedFinishOnChangeAI();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Slot 2 is read as a string and passed to AllowPlayAnimation; its bool result is pushed.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int AllowPlayAnimation(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        string arg0 = LuaScriptMgr.GetLuaString(L, 2);
        bool o = obj.AllowPlayAnimation(arg0);
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Expects the Skill, an ActiveObject in slot 2 and a number in slot 3. The number is narrowed
    /// from double to float, so 0.1 is passed as the nearest float, and the float result is pushed
    /// back.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int AffectMoveSpeed(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 3);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        ActiveObject arg0 = (ActiveObject)LuaScriptMgr.GetNetObject(L, 2, typeof(ActiveObject));
        float arg1 = (float)LuaScriptMgr.GetNumber(L, 3);
        float o = obj.AffectMoveSpeed(arg0, arg1);
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Pushes the bool from AllowMove.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int AllowMove(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        bool o = obj.AllowMove();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Calls Break on the Skill; nothing is pushed.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Break(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        obj.Break();
        return 0;
    }
    /// <summary>
    /// DoEvent and _DoEvent are separate entries that call two distinct Skill methods. Each pushes
    /// its own bool.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int DoEvent(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        bool o = obj.DoEvent();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Calls _DoEvent directly and pushes its bool.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _DoEvent(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        bool o = obj._DoEvent();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Calls _AttackStage directly and pushes its bool.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _AttackStage(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        bool o = obj._AttackStage();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// OnApplyFinish returns nothing. _ApplyFinish, below, is a separate method that returns a
    /// bool.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int OnApplyFinish(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        obj.OnApplyFinish();
        return 0;
    }
    /// <summary>
    /// Calls _ApplyFinish and pushes its bool.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _ApplyFinish(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        bool o = obj._ApplyFinish();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Calls _PlayStartEffect; nothing is returned to Lua.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _PlayStartEffect(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        obj._PlayStartEffect();
        return 0;
    }
    /// <summary>
    /// Calls _PlayAttackEffect; nothing is returned to Lua.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _PlayAttackEffect(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        obj._PlayAttackEffect();
        return 0;
    }
    /// <summary>
    /// Expects the Skill and a BaseObject in slot 2, which is passed to _PlayDamageEffect.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _PlayDamageEffect(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 2);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        BaseObject arg0 = (BaseObject)LuaScriptMgr.GetNetObject(L, 2, typeof(BaseObject));
        obj._PlayDamageEffect(arg0);
        return 0;
    }
    /// <summary>
    /// Calls _StartStage and pushes its bool.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _StartStage(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        bool o = obj._StartStage();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Calls _DamageStage and pushes its bool.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _DamageStage(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        bool o = obj._DamageStage();
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Expects three stack values: the Skill, a BaseObject in slot 2 and a Vector3 read by
    /// GetVector3 from slot 3. The bool result is pushed.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int _Damage(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 3);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        BaseObject arg0 = (BaseObject)LuaScriptMgr.GetNetObject(L, 2, typeof(BaseObject));
        UnityEngine.Vector3 arg1 = LuaScriptMgr.GetVector3(L, 3);
        bool o = obj._Damage(arg0, arg1);
        LuaScriptMgr.Push(L, o);
        return 1;
    }
    /// <summary>
    /// Calls Finish on the Skill; nothing is pushed.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Finish(IntPtr L)
    {
        LuaScriptMgr.CheckArgsCount(L, 1);
        Skill obj = (Skill)LuaScriptMgr.GetNetObjectSelf(L, 1, "Skill");
        obj.Finish();
        return 0;
    }
    /// <summary>
    /// Cached Type that GetClassType pushes. It is set when SkillWrap's static fields are
    /// initialized, before any static member is used.
    /// </summary>
    static System.Type classType = typeof(Skill);
}
