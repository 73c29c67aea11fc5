/*
 * Builds an effect event from an Effect config record. CreateEffect looks up the record, starts
 * the event registered under its TYPE through EventCenter, sets config and owner, then runs
 * DoEvent. _DoEvent takes a model from EffectPool, registers the effect with the pool, places and
 * faces it at the owner, scales it, plays its sound and starts a timer. While FOLLOW is set,
 * Update moves it to the owner's offset position each call. _OnFinish takes the effect out of the
 * pool's list and gives the model back.
 */
using UnityEngine;
using DataTable;
using Logic;

/// <summary>
/// 特效的基类: 按特效表 (Effect) 的配置创建模型, 放在所属对象的位置上 (FOLLOW 时跟随对象),
/// 到了 TIME 秒后结束 (不大于零时一直存在, 直到 Finish), 模型还给特效池
/// 配置: TYPE 特效类型 (注册的事件名), MODEL 模型资源, OFFSET_X/OFFSET_Y 相对对象的偏移,
/// SCALE 缩放, TIME 持续时间, FOLLOW 是否跟随, SOUND 音效, LOCK_DIR 是否锁定方向
/// </summary>
public class BaseEffect : Logic.BaseEvent
{
    static public GameObject mEffectMainNode = null;
    /// <summary>
    /// Shared by every effect; when false, _DoEvent plays no SOUND.
    /// </summary>
    static public bool mbPlaySound = true;

    /// <summary>
    /// Key for EffectPool.AllocObject and FreeObject, so the model goes back under the same index
    /// it was taken with.
    /// </summary>
    public int mConfigIndex;
    public DataRecord mConfig;
    public BaseObject mOwner;
    /// <summary>
    /// Offset of OFFSET_X/OFFSET_Y from the owner's position, built in _DoEvent; the first
    /// placement and each following Update resolve it against the owner.
    /// </summary>
    public tLocation mLocation;

    protected GameObject mMainNode;
    protected Vector3 mPosition;
    /// <summary>
    /// Divisor of the configured TIME: at speed 2, a TIME of 3 gives WaitTime 1.5. Only SetSpeed
    /// changes it, and InitData resets it to 1.
    /// </summary>
    protected float mSpeed = 1f;
    protected bool mbFollow = false;

    /// <summary>
    /// Logs and returns null when the index has no record or the type name starts no BaseEffect; an
    /// empty TYPE falls back to "BaseEffect". The effect is already running when returned.
    /// </summary>
    static public BaseEffect CreateEffect(BaseObject owner, BaseObject target, int effectIndex)
    {
        DataRecord config = DataCenter.mEffectConfig.GetRecord(effectIndex);
        if (config == null)
        {
            LOG.logError("No exist effect config >" + effectIndex.ToString());
            return null;
        }

        string type = (string)config["TYPE"];
        if (type == string.Empty)
        {
            type = "BaseEffect";
        }
        BaseEffect effect = EventCenter.Start(type) as BaseEffect;
        if (effect == null)
        {
            LOG.logError("No register effect type >" + type);
            return null;
        }

        // These must be set before DoEvent, because _DoEvent reads mConfig and mOwner.
        effect.mConfigIndex = effectIndex;
        effect.mConfig = config;
        effect.mOwner = owner;
        effect.DoEvent();
        return effect;
    }

    public override void InitData()
    {
        base.InitData();
        mConfigIndex = 0;
        mConfig = null;
        mOwner = null;
        mLocation = null;
        mMainNode = null;
        mSpeed = 1f;
        mbFollow = false;
    }

    public override bool _DoEvent()
    {
        string model = (string)mConfig["MODEL"];
        // An empty MODEL leaves mMainNode null, so the direction, position, scale and render-layer
        // calls only store or skip, while sound and timer still run.
        if (model != string.Empty)
        {
            mMainNode = EffectPool.Self.AllocObject(mConfigIndex, model);
        }
        // Registered even without a model; Remove in _OnFinish undoes it.
        EffectPool.Self.Append(this);

        mLocation = tLocation.Create(ELocationType.OBJECT_POS, new Vector3((float)mConfig["OFFSET_X"], (float)mConfig["OFFSET_Y"], 0f));
        mbFollow = (bool)mConfig["FOLLOW"];
        if (mOwner != null)
        {
            // The starting facing only flips left or right by the owner's direction; turning
            // toward a direction happens only through UpdatePosition.
            SetDirection(mOwner.GetDirection(), false);
            SetPosition(mLocation.Update(mOwner));
        }

        float scale = (float)mConfig["SCALE"];
        // A SCALE at or below 0.001, such as 0, keeps the model's current scale.
        if (scale > 0.001f)
        {
            Scale(scale);
        }

        int sound = (int)mConfig["SOUND"];
        if (mbPlaySound && sound > 0 && mOwner != null)
        {
            Sound.PlayAudioOnModel(mOwner, sound);
        }

        // Only following effects ask for per-frame Update calls.
        if (mbFollow)
        {
            StartUpdate();
        }
        float time = (float)mConfig["TIME"];
        // A TIME at or below 0.001 sets no timer, so the effect stays until something calls
        // Finish.
        if (time > 0.001f)
        {
            WaitTime(time / mSpeed);
        }
        return true;
    }

    public override bool Update(float secondTime)
    {
        if (mbFollow && mOwner != null && mLocation != null)
        {
            SetPosition(mLocation.Update(mOwner));
        }
        // Returns true only while the effect still follows and is not finished; after
        // UpdatePosition clears mbFollow, the next call returns false.
        return mbFollow && !GetFinished();
    }

    public override bool _OnFinish()
    {
        EffectPool.Self.Remove(this);
        if (mMainNode != null)
        {
            EffectPool.Self.FreeObject(mConfigIndex, mMainNode);
            mMainNode = null;
        }
        return true;
    }

    /// <summary>
    /// 模型是否已创建
    /// </summary>
    public bool IsOk()
    {
        return mMainNode != null;
    }

    public GameObject GetMainNode()
    {
        return mMainNode;
    }

    public Vector3 GetPosition()
    {
        return mPosition;
    }

    public virtual void SetPosition(Vector3 pos)
    {
        mPosition = pos;
        if (mMainNode != null)
        {
            mMainNode.transform.position = pos;
        }
    }

    /// <summary>
    /// 放在指定的位置和方向上, 不再跟随对象
    /// </summary>
    public void UpdatePosition(Vector3 pos, Vector3 dir)
    {
        mbFollow = false;
        SetPosition(pos);
        // LOCK_DIR true keeps the plain left/right flip; false rotates the model toward dir.
        SetDirection(dir, !(bool)mConfig["LOCK_DIR"]);
    }

    /// <summary>
    /// bRotate 为 true 时转向 dir, 否则只按 dir.x 左右翻转
    /// </summary>
    public virtual void SetDirection(Vector3 dir, bool bRotate)
    {
        if (mMainNode == null)
        {
            return;
        }
        if (bRotate)
        {
            // Rotates about z by the angle of dir: (0,1) gives 90 degrees, (-1,0) gives 180.
            mMainNode.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        }
        else
        {
            // A non-negative x faces right unrotated; a negative x mirrors the model by turning
            // 180 degrees about y.
            mMainNode.transform.rotation = dir.x >= 0f ? Quaternion.identity : Quaternion.Euler(0f, 180f, 0f);
        }
    }

    public void Scale(float scale)
    {
        if (mMainNode != null)
        {
            mMainNode.transform.localScale = Vector3.one * scale;
        }
    }

    /// <summary>
    /// 模型各渲染器的排序 (放在对象模型的前后)
    /// </summary>
    public void SetRenderLayer(int sortingOrder)
    {
        if (mMainNode == null)
        {
            return;
        }
        foreach (Renderer renderer in mMainNode.GetComponentsInChildren<Renderer>(true))
        {
            renderer.sortingOrder = sortingOrder;
        }
    }

    /// <summary>
    /// 播放速度: 持续时间随之缩短或加长
    /// </summary>
    public virtual void SetSpeed(float speed)
    {
        // Speeds below 0.001 are ignored, which also keeps the division by mSpeed away from zero.
        if (speed < 0.001f)
        {
            return;
        }
        mSpeed = speed;
        float time = (float)mConfig["TIME"];
        // Passes the full TIME divided by the new speed to WaitTime, not the part still left: TIME
        // 4 at speed 2 passes 2.
        if (time > 0.001f && !GetFinished())
        {
            WaitTime(time / mSpeed);
        }
    }
}
