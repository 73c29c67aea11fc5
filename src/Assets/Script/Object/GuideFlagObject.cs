/*
 * GuideFlagObject is a scene object tied to a guide record, found by mCheckGuideId in
 * DataCenter.mActionGuideConfig. It builds a GuideFlagFunction from the record's GUIDE_TYPE and
 * passes its lifecycle calls on to that function. Server data from SetReceievedData can arrive
 * before Start; if no function exists yet, the data is kept in mObjectCfg and handed over in
 * Start. Awake runs once per object, and only in the player's area while BattleGuide is not
 * settled; it polls until the guide area is reached. Use ends the guide through Done, which for
 * the main player can awaken the next flag with a matching mCheckGuideId.
 */
using Logic;
using UnityEngine;
using DataTable;

public class GuideFlagObject : EventObject
{
    protected GuideFlagFunction mGuideFlagFunction = null;
    public int mAwakeNextGuide = 0; // 结束后接通引导
    public bool mAwakeOnStart = false; // 开始时唤醒
    public int mDeferredTime = 0; // 后续延迟，毫秒

    protected int mCheckGuideId; // 功能ID
    protected DataRecord mActionGuideConfig = null;
    protected Coroutine mDeferWaitEvent = null;
    protected bool mIsAwaked = false;

    protected tNiceData mObjectCfg = null; // 与服务器同步的数据

    protected BaseEffect mEffect = null; // 特效

    public bool AmIMainPlayer()
    {
        // Only a troop member who is not the leader counts as not main; with no troop data or no
        // troop, the player counts as main.
        if(CharacterGameData.Self.mRoleTroopData != null &&
           CharacterGameData.Self.mRoleTroopData.HaveTroop() &&
           !CharacterGameData.Self.mRoleTroopData.mbIsLeader)
        {
            return false;
        }

        return true;
    }

    public static void AwakeGuideFlagObjectByStoyrLine(int guideFlagIndex)
    {
        // Only the first GuideFlagObject with a matching id is awakened, and its own Awake checks
        // can still turn the call down.
        foreach (var obj in ObjectManager.Self.mObjectMap.Values)
        {
            var go = obj as GuideFlagObject;
            if (go != null && guideFlagIndex == go.mCheckGuideId)
            {
                go.Awake();
                break;
            }
        }
    }

    void _AwageGuideFunction()
    {
        if(mGuideFlagFunction != null && mGuideFlagFunction.mGuideFlagObject != null)
        {
            mGuideFlagFunction.Awake();
        }
    }

    bool _CheckAreaEnter()
    {
        // Returns true while the guide area is still ahead. Once BattleGuide.NowAreaId reaches
        // mAreaID it returns false, and it awakens the function only if the player is still in
        // that area.
        if(BattleGuide.NowAreaId >= mAreaID)
        {
            if(mAreaID == Character.Self.mAreaID)
            {
                _AwageGuideFunction();
            }
            return false;
        }

        return true;
    }

    public bool IsShouldAwake()
    {
        if(mAreaID != Character.Self.mAreaID)
        {
            return false;
        }

        if (BattleGuide.IsSettled)
        {
            return false;
        }

        return true;
    }

    protected virtual void Awake()
    {
        if(mIsAwaked || !IsShouldAwake())
            return;

        // The flag is set before the area check, so repeated Awake calls during the wait do not
        // start a second poll.
        mIsAwaked = true;

        if (BattleGuide.NowAreaId < mAreaID)
        {
            // Polling uses unscaled time, so a paused or slowed game time scale does not stall the
            // check.
            MainStart.Instance.WaitUpdateInUnScaledTime(_CheckAreaEnter, 0.1f);
        }
        else
        {
            _AwageGuideFunction();
        }
    }

	protected virtual void Done()
	{
        if(mDeferWaitEvent != null)
        {
            MainStart.Instance.StopCoroutine(mDeferWaitEvent);
            mDeferWaitEvent = null;
        }

        if (mGuideFlagFunction != null)
        {
            mGuideFlagFunction.Done();
        }

        if(mEffect != null)
        {
            mEffect.Finish();
            mEffect = null;
        }

        // The cleanup above runs on every client, but chaining to the next guide happens only for
        // the main player.
        if (!AmIMainPlayer())
            return;

        if(mAwakeNextGuide > 0)
        {
            foreach(var obj in ObjectManager.Self.mObjectMap.Values)
            {
                var go = obj as GuideFlagObject;
                if(go != null && mAwakeNextGuide == go.mCheckGuideId)
                {
                    go.Awake();
                    break;
                }
            }
        }
	}

    public override void OnDestroy()
    {
        if (mDeferWaitEvent != null)
        {
            MainStart.Instance.StopCoroutine(mDeferWaitEvent);
            mDeferWaitEvent = null;
        }

        if(mIsAwaked && mGuideFlagFunction != null)
        {
            // The function's OnDestroy is called only if this object was awakened.
            mGuideFlagFunction.OnDestroy();
        }

        if (mEffect != null)
        {
            mEffect.Finish();
            mEffect = null;
        }

        base.OnDestroy();
    }

    public void ShowEffect()
    {
        // Assumes mActionGuideConfig was found; any effect that is already playing is finished
        // before it is replaced, so only one runs.
        int effectId = (int)mActionGuideConfig["EFFECT"];
        if (effectId > 0)
        {
            if (mEffect != null)
            {
                mEffect.Finish();
            }

            mEffect = PlayEffect(effectId, this);
        }
    }

    public override void Start()
    {
        mActionGuideConfig = DataCenter.mActionGuideConfig.GetRecord(mCheckGuideId);
        // The function is built here only if SetReceievedData did not already build it from the
        // same record.
        if (mActionGuideConfig != null && mGuideFlagFunction == null)
        {
            string strFunctionType = (string)mActionGuideConfig["GUIDE_TYPE"];
            mGuideFlagFunction = GuideFlagFunctionFactory.CreateNewGuideFlagFunction(strFunctionType, mActionGuideConfig);

            if(mGuideFlagFunction != null)
            {
                mGuideFlagFunction.mGuideFlagObject = this;
            }
        }

        base.Start();

        if(mGuideFlagFunction != null)
        {
            if(mObjectCfg != null)
            {
                mGuideFlagFunction.UpdateObjectCfg(mObjectCfg);
            }
            // Saved server data is cleared once handed over, so it is not applied twice.
            mObjectCfg = null;

            mGuideFlagFunction.Start();
        }

        if(mAwakeOnStart)
        {
            Awake();
        }
    }

    public override void Use()
    {
        // Use is ignored unless the guide is awake, no deferral is pending, the object is alive
        // and the function allows completion, in that order.
        if (!mIsAwaked)
            return;

        if(mDeferWaitEvent != null)
            return;

        if (IsDead())
            return;

        if(mGuideFlagFunction != null)
        {
            if(!mGuideFlagFunction.IsCanDone())
                return;
        }

        // 主动应答或者文字说明的引导内容只有主角才可以触发
        if(AmIMainPlayer())
        {
            base.Use();
        }
        // Done runs for every player even when base.Use was skipped, so the guide closes for troop
        // members too.
        Done();
    }

    public override void OnInitModelObject()
    {
        base.OnInitModelObject();

        SetCamp((int)GameDefine.eNpcCampType.Camp_StaticPeace);

        string strIdleAnim = (string)mConfigRecord["IDLE_ANIM"];
        // The idle animation is played only when the config names one; an empty name leaves the
        // model without an idle animation.
        if(strIdleAnim != string.Empty)
        {
            PlayAnim(strIdleAnim, (bool)mConfigRecord["IDLE_ANIM_LOOP"]);
        }
    }

    public override void SetReceievedData(NiceData data)
    {
        base.SetReceievedData(data);

        // These three fields are read from the data on every call, whatever the state of the
        // function.
        mAwakeOnStart = (bool)data["AWAKE_ONSTART"];
        mAwakeNextGuide = (int)data["AWAKE_NEXT"];
        mCheckGuideId = (int)data["CHECK_GUIDE"];

        mActionGuideConfig = DataCenter.mActionGuideConfig.GetRecord(mCheckGuideId);
        if (mActionGuideConfig != null && mGuideFlagFunction == null)
        {
            string strFunctionType = (string)mActionGuideConfig["GUIDE_TYPE"];
            mGuideFlagFunction = GuideFlagFunctionFactory.CreateNewGuideFlagFunction(strFunctionType, mActionGuideConfig);

            if (mGuideFlagFunction != null)
            {
                mGuideFlagFunction.mGuideFlagObject = this;
            }
        }

        if(mGuideFlagFunction != null)
        {
            mGuideFlagFunction.UpdateObjectCfg(data);
        }
        else
        {
            // 为用到并没有再开始运行的引导创建的，保存引导目标
            mObjectCfg = data;

            // 这几个别的地方不需要就不同步了
            mDeferredTime = (int)data["DEFERRED_TIME"];
        }
    }

    public override void OnDead()
    {
        base.OnDead();
        if(mGuideFlagFunction != null)
        {
            mGuideFlagFunction.OnDead();
        }
    }
}

public class GuidFlagObjectFactory : ObjectFactory
{
    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eGuideFlag;
    }

    public override BaseObject NewObject()
    {
        return new GuideFlagObject();
    }

    public override DataTable.NiceTable GetConfigTable()
    {
        return DataCenter.mPropConfig;
    }
}
