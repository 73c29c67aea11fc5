/*
 * Buffers on an ActiveObject, built from BufferConfig records. CreateBuffer starts the event
 * registered under TYPE and fills in config, attacker, time and level without attaching it.
 * AttachGameBuffToActiveObject stores it on the owner and runs DoEvent, which plays the attach and
 * lasting effects and the sound, starts the timer, then calls Apply. OnServerBuffNotify finishes
 * whatever buffer already holds the notified instance id, then creates, fills and attaches the new
 * one. BuildPreStartBuff reads one buffer from a stream for an object not yet started, giving it
 * an owner but not attaching it.
 */
using UnityEngine;
using DataTable;
using Logic;

/// <summary>
/// 对象身上的 Buffer: 按 Buffer 表 (BufferConfig) 的配置, 在所属对象 mOwner 身上持续 mKeepTime 秒
/// 配置: TYPE 类型 (注册的事件名), FIXED_VALUE(_EXPR) 固定值, PEECENTAGE(_EXPR) 百分比 (表达式按等级计算),
/// MAX_CONTINUE_TIME 持续时间, ATTACH_EFFECT 附加时的特效, BUFF_EFFECT 持续的特效, APPLY_EFFECT 每次作用的特效,
/// SOUND 音效, DESC 描述
/// </summary>
public class GameBuffer : Logic.CEvent
{
    public ActiveObject mOwner;
    public DataRecord mConfig;
    public int mConfigId;
    public uint mInstanceId;
    public int mAttackerId;
    /// <summary>
    /// Level passed to the _EXPR expressions in GetConfigLevelValue; starts at 1.
    /// </summary>
    public int mLevel = 1;
    /// <summary>
    /// Seconds to last; zero or less makes _DoEvent use the config's MAX_CONTINUE_TIME.
    /// </summary>
    public float mKeepTime;
    public int mCount;
    public int mUseCount;
    public bool mIsJustShowEffect = false;     // 只显示特效, 不应用属性
    public bool IsEquipAttriBuff { get; set; }  // 装备, 宠物, 天赋带来的常驻属性

    public BaseEffect mEffect;                  // 持续的特效
    public BaseEffect mApplyEffect;             // 每次作用的特效
    /// <summary>
    /// Finished and cleared together with the effects in _OnFinish.
    /// </summary>
    public tEvent mApplyUdateEvent;
    public tEvent mBuffEfffectDefferEvent;

    /// <summary>
    /// 按配置创建 Buffer, 还没有加到对象上
    /// </summary>
    static public GameBuffer CreateBuffer(int bufferIndex, int attackerId, float keepTime = 0f, int level = 1)
    {
        DataRecord config = DataCenter.mBufferConfig.GetRecord(bufferIndex);
        if (config == null)
        {
            LOG.logError("No exist buffer config >" + bufferIndex.ToString());
            return null;
        }
        string type = (string)config["TYPE"];
        // Unlike effects, an empty TYPE has no fallback: a type that starts no GameBuffer logs and
        // returns null.
        GameBuffer buffer = EventCenter.Start(type) as GameBuffer;
        if (buffer == null)
        {
            LOG.logError("No register buffer type >" + type);
            return null;
        }
        buffer.mConfigId = bufferIndex;
        buffer.mConfig = config;
        buffer.mAttackerId = attackerId;
        // A keepTime of 0 leaves the duration to MAX_CONTINUE_TIME when _DoEvent runs.
        buffer.mKeepTime = keepTime;
        buffer.mLevel = level;
        return buffer;
    }

    /// <summary>
    /// 创建 Buffer 并加到对象上
    /// </summary>
    static public GameBuffer Append(ActiveObject owner, int bufferIndex)
    {
        // Attacker id 0, and default keep time and level.
        GameBuffer buffer = CreateBuffer(bufferIndex, 0);
        if (buffer != null)
        {
            AttachGameBuffToActiveObject(buffer, owner);
        }
        return buffer;
    }

    static public void AttachGameBuffToActiveObject(GameBuffer buffer, ActiveObject owner)
    {
        buffer.mOwner = owner;
        // AffectBuffer instances go into a list, so several can sit on one object; other buffers
        // go into a dictionary keyed by instance id, where the assignment replaces any earlier
        // entry with that id.
        AffectBuffer affectBuffer = buffer as AffectBuffer;
        if (affectBuffer != null)
        {
            owner.mAffectList.Add(affectBuffer);
        }
        else
        {
            owner.mBufferBuffers[(int)buffer.mInstanceId] = buffer;
        }
        // Runs only after owner and storage are set, since _DoEvent and Apply use mOwner.
        buffer.DoEvent();
    }

    /// <summary>
    /// 对象开始前收到的 Buffer: 每个依次是 BUFF(int) INSTANCE_ID(byte) MASTER_ID(int) OWNER_DBID(int)
    /// SKILL_INDEX(int) CAN_BE_REMOVED(bool) LEFT_TIME(int 秒), 对象开始时再加上
    /// </summary>
    static public GameBuffer BuildPreStartBuff(BaseObject owner, DataBuffer data)
    {
        int bufferIndex, masterId, ownerDBID, skillIndex, leftTime;
        byte instanceId;
        bool canBeRemoved;
        // The fields carry no tags, so this order must match the sender's; any failed read logs
        // and returns null.
        if (!data.read(out bufferIndex) || !data.read(out instanceId) || !data.read(out masterId)
            || !data.read(out ownerDBID) || !data.read(out skillIndex) || !data.read(out canBeRemoved)
            || !data.read(out leftTime))
        {
            LOG.logError("Pre start buffer data error >" + owner.GetID().ToString());
            return null;
        }
        // LEFT_TIME, an int, becomes the keep time in seconds; the buffer is neither stored on the
        // object nor run here.
        GameBuffer buffer = CreateBuffer(bufferIndex, masterId, leftTime);
        if (buffer != null)
        {
            buffer.mInstanceId = instanceId;
            // Null when the owner is not an ActiveObject.
            buffer.mOwner = owner as ActiveObject;
        }
        return buffer;
    }

    /// <summary>
    /// 服务器通知对象加上 Buffer (SC_AppendBuffer, SC_SelfOverlapBuffer): 同一实例的旧 Buffer 先结束
    /// </summary>
    static public void OnServerBuffNotify(tEvent evt)
    {
        ActiveObject owner = ObjectManager.Self.GetObject((int)evt["ID"]) as ActiveObject;
        if (owner == null)
        {
            return;
        }
        // The id arrives as a byte, so it ranges 0 to 255.
        uint instanceId = (byte)evt["INSTANCE_ID"];
        // Loops over a copy, then RemoveFinishedAffectedBuffer takes the finished entries out.
        foreach (AffectBuffer old in owner.mAffectList.ToArray())
        {
            if (old.mInstanceId == instanceId && !old.GetFinished())
            {
                old.Finish();
            }
        }
        owner.RemoveFinishedAffectedBuffer();
        // The old dictionary entry is finished but left in place; the attach below overwrites it.
        if (owner.mBufferBuffers.ContainsKey((int)instanceId))
        {
            var oldBuffer = owner.mBufferBuffers[(int)instanceId];
            if (oldBuffer != null && !oldBuffer.GetFinished())
            {
                oldBuffer.Finish();
            }
        }

        // No keep time is passed: SetBuffData supplies LEFT_TIME when the event carries data, and
        // otherwise MAX_CONTINUE_TIME applies.
        GameBuffer buffer = CreateBuffer((int)evt["BUFF"], (int)evt["MASTER_ID"]);
        if (buffer == null)
        {
            return;
        }
        buffer.mInstanceId = instanceId;
        buffer.mOwner = owner;
        NiceData data = evt.getData() as NiceData;
        if (data != null)
        {
            buffer.SetBuffData(data);
        }
        AttachGameBuffToActiveObject(buffer, owner);
    }

    public override void InitData()
    {
        base.InitData();
        mOwner = null;
        mConfig = null;
        mConfigId = 0;
        mInstanceId = 0;
        mAttackerId = 0;
        mLevel = 1;
        mKeepTime = 0f;
        mCount = 0;
        mUseCount = 0;
        mIsJustShowEffect = false;
        IsEquipAttriBuff = false;
        mEffect = null;
        mApplyEffect = null;
        mApplyUdateEvent = null;
        mBuffEfffectDefferEvent = null;
    }

    /// <summary>
    /// 服务器给出的数据: LEFT_TIME 剩余的秒数
    /// </summary>
    public virtual void SetBuffData(NiceData data)
    {
        float leftTime = (float)data["LEFT_TIME"];
        if (leftTime > 0f)
        {
            mKeepTime = leftTime;
        }
    }

    public override bool DoEvent()
    {
        // Apply runs only if the buffer did not finish during base.DoEvent, so a buffer that ends
        // at once shows no icon.
        bool ret = base.DoEvent();
        if (!GetFinished())
        {
            Apply();
        }
        return ret;
    }

    public override bool _DoEvent()
    {
        // mOwner must be set before this runs, because it is read here without a null check. In
        // silent mode no attach or lasting effect plays; OnSilentEnd brings the lasting one back.
        if (!mOwner.mIsInSilentMode)
        {
            PlayAttachEffect();
            PlayBuffEffect();
        }
        PlayBufferSound();

        // With mKeepTime 0 and MAX_CONTINUE_TIME 8, this waits 8 seconds; when both are zero, no
        // timer is set and the buffer lasts until something finishes it.
        float keepTime = mKeepTime > 0f ? mKeepTime : GetConfigMaxContinueTime();
        if (keepTime > 0f)
        {
            WaitTime(keepTime);
        }
        return true;
    }

    /// <summary>
    /// 加到对象上之后: 显示 Buffer 图标
    /// </summary>
    public virtual void Apply()
    {
        if (mOwner != null)
        {
            mOwner.InitBufferUI(mConfigId);
        }
    }

    public override bool _OnFinish()
    {
        FinishEvent(ref mBuffEfffectDefferEvent);
        FinishEvent(ref mApplyUdateEvent);
        FinishEvent(ref mEffect);
        FinishEvent(ref mApplyEffect);
        return true;
    }

    /// <summary>
    /// 结束还在的事件 (特效), 并清掉它
    /// </summary>
    static protected void FinishEvent<T>(ref T evt) where T : tEvent
    {
        // Finishes, then nulls the reference, so a second call finds null and does nothing.
        if (evt != null)
        {
            evt.Finish();
        }
        evt = null;
    }

    public virtual BUFFER_TYPE GetBufferType()
    {
        return BUFFER_TYPE.eBuffAttribute;
    }

    public virtual string GetMainAttrDesc(ActiveObject actObj = null)
    {
        return (string)mConfig["DESC"];
    }

    /// <summary>
    /// 是否间隔时间多次作用
    /// </summary>
    public virtual bool IsMultyApplyAffect()
    {
        return false;
    }

    public virtual bool NeedPauseAI()
    {
        return false;
    }

    public virtual bool HoldMove()
    {
        return false;
    }

    public virtual bool HoldAnim()
    {
        return false;
    }

    public virtual CONTROL_IMMUNITY_ATTR_FLAG GetControlImmunityType()
    {
        return CONTROL_IMMUNITY_ATTR_FLAG.CONTROL_IMMUNITY_ATTR_NON;
    }

    /// <summary>
    /// 抗性减免后的伤害
    /// </summary>
    public virtual float GetResistancesDamage(float originDamage)
    {
        return originDamage;
    }

    public virtual void OnSilentStart()
    {
        // Silence drops only the lasting effect; PlayBuffEffect on silence end checks the silent
        // and finished state itself.
        FinishEvent(ref mEffect);
    }

    public virtual void OnSilentEnd()
    {
        PlayBuffEffect();
    }

    #region 配置数值

    public float GetConfigFixedAttrValue()
    {
        return GetConfigLevelValue("FIXED_VALUE");
    }

    public float GetConfigPercentageAttrValue()
    {
        return GetConfigLevelValue("PEECENTAGE");
    }

    /// <summary>
    /// 配置的值, 加上字段 field_EXPR 的表达式按等级算出的值
    /// </summary>
    float GetConfigLevelValue(string field)
    {
        // The base value plus the expression's result at mLevel: FIXED_VALUE 10 with an expression
        // that yields 5 gives 15. An empty or null expression gives just 10.
        float value = (float)mConfig[field];
        string expr = (string)mConfig[field + "_EXPR"];
        if (!string.IsNullOrEmpty(expr))
        {
            value += UICommon.CaculateValue(expr, mLevel);
        }
        return value;
    }

    public float GetConfigMaxContinueTime()
    {
        return (float)mConfig["MAX_CONTINUE_TIME"];
    }

    #endregion

    #region 特效和音效

    public void PlayAttachEffect()
    {
        int effect = (int)mConfig["ATTACH_EFFECT"];
        if (effect > 0 && mOwner != null)
        {
            mOwner.PlayEffect(effect, null);
        }
    }

    public void PlayBuffEffect()
    {
        // Ends any earlier lasting effect first, so replaying never leaves two running.
        FinishEvent(ref mEffect);
        int effect = (int)mConfig["BUFF_EFFECT"];
        // A finished buffer starts no new lasting effect, so a late OnSilentEnd shows nothing.
        if (effect > 0 && mOwner != null && !GetFinished() && !mOwner.mIsInSilentMode)
        {
            mEffect = mOwner.PlayEffect(effect, null);
        }
    }

    public void PlayApplyEffect()
    {
        // Each application replaces the previous apply effect rather than stacking them.
        FinishEvent(ref mApplyEffect);
        int effect = (int)mConfig["APPLY_EFFECT"];
        if (effect > 0 && mOwner != null && !mOwner.mIsInSilentMode)
        {
            mApplyEffect = mOwner.PlayEffect(effect, null);
        }
    }

    public void PlayBufferSound()
    {
        int sound = (int)mConfig["SOUND"];
        if (sound > 0 && mOwner != null && !mOwner.mIsInSilentMode)
        {
            Sound.PlayAudioOnModel(mOwner, sound);
        }
    }

    /// <summary>
    /// 模型换回后按当前状态重新播放动作 (ChangeModelBuffer 结束时)
    /// </summary>
    public bool UpdatePlayAnim()
    {
        if (mOwner != null && mOwner.mMainObject != null && !mOwner.IsDead())
        {
            mOwner.ResetAnim();
        }
        // Always returns false, whether or not the animation was reset.
        return false;
    }

    #endregion
}
