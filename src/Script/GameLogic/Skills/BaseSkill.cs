/*
 * Runs a skill on an owner object as a staged state machine. Init loads the skill's config record
 * by id. DoEvent applies superarmor, hides the owner's pet and may play a sound, then hands over
 * to _DoEvent. In BaseSkill, each stage either calls _OnTimeOver at once or waits on WaitTime, and
 * the timer's expiry calls _OnTimeOver, which re-enters _DoSkill for the next stage (START,
 * ATTACK, DAMAGE, FINISH). _ApplyFinish does the end-of-use work once, and both Break and Finish
 * reach it and stop the skill's sounds.
 */
using UnityEngine;
using Logic;
using DataTable;
using System;
using System.Collections.Generic;
using Utility;

public abstract class Skill : ObjectAI
{
    public enum EStateStage
    {
        START,
        ATTACK,
        DAMAGE,
        FINISH,
    }

    /// <summary>
    /// AllowPlayAnimation returns false for this name only; every other animation is allowed while
    /// the skill runs.
    /// </summary>
    public static string msHitAnimName = "hit";

    protected EStateStage mStage;

    /// <summary>
    /// 技能唯一id
    /// </summary>
    public ulong mIndexID = 0;

    /// <summary>
    /// 技能配置
    /// </summary>
    public DataRecord mConfig = null;

    /// <summary>
    /// 目标系统自动选择或约定
    /// </summary>
    public BaseObject mTarget = null;
    public Logic.tEvent mLogicData = null;
    public Skill mCallBackOnFinishControl = null; // 技能完成后需要回调的AI

    public int mSkillLevel = 0;
    public int mConfigId;
    public bool mbFreeMode = false;
    /// <summary>
    /// Set by the first _ApplyFinish call and used to refuse later ones; Stop also reads it and
    /// skips Break once the finish has been applied.
    /// </summary>
    public bool mbApplyFinish = false;

    public bool mbSuperArmor = false; // 霸体状态
    public bool mbHidOwnerPet = false; //释放技能时是否隐藏主角身上的宠物
    /// <summary>
    /// When false, neither Break nor _ApplyFinish sends its server event.
    /// </summary>
    public bool mbNeedSendDamage = true; // 伤害是否需结算

    public int mRandSeed = 0; // 随机数种子
    public Logic.tEvent mSkillNetEvent = null; // 技能upd信息

    public bool mIsFreeSkill;

    /// <summary>
    /// Filled by PlaySkillAudio; StopSkillAudio stops and destroys these on Break or Finish, while
    /// InitData only empties the list.
    /// </summary>
    public List<AudioSource> mSkillAudioList = new List<AudioSource>();

    protected Skill()
        : base()
    {

    }

    /// <summary>
    /// A skill whose finish was already applied is left alone here; otherwise stopping goes through
    /// Break, which reports to the server and finishes.
    /// </summary>
    public override void Stop()
    {
        if (!mbApplyFinish)
        {
            Break();
        }

    }

    override public ulong GetID()
    {
        return mIndexID;
    }

    public override bool IsApplyFinish()
    {
        return mbApplyFinish;
    }

    /// <summary>
    /// Enabled while not finished and the active owner is alive; BombSkill drops the alive check.
    /// </summary>
    public virtual bool IsEnable()
    {
        return !GetFinished() && !GetActive().IsDead();
    }
    /// <summary>
    /// A target must be an enemy of the owner; with no owner, nothing qualifies.
    /// </summary>
    public virtual bool CanBeTarget(BaseObject obj)
    {
        return mOwner != null && mOwner.IsEnemy(obj);
    }
    public virtual bool IsSelfAttack()
    {
        return false;
    }

    public virtual bool IsSelfTargetOnly()
    {
        return false;
    }

    /// <summary>
    /// A server stop names a skill by its unique index id, so only an exact match with mIndexID is
    /// accepted.
    /// </summary>
    public override bool CanStopByServer(ulong id)
    {
        return mIndexID == id;
    }

    /// <summary>
    /// Returns every per-use field to its default; mConfig and mConfigId are left as they are and
    /// are overwritten by the next Init.
    /// </summary>
    public override void InitData()
    {
        base.InitData();
        mIndexID = 0;
        mTarget = null;
        mLogicData = null;
        mCallBackOnFinishControl = null;
        mSkillLevel = 0;
        mbFreeMode = false;
        mbApplyFinish = false;
        mbSuperArmor = false;
        mbHidOwnerPet = false;
        mbNeedSendDamage = true;
        mSkillNetEvent = null;
        mIsFreeSkill = false;
        mRandSeed = 0;
        mSkillAudioList.Clear();
    }

    /// <summary>
    /// Owner, target, level and config id are stored even when the lookup fails; in that case this
    /// returns false and the superarmor and pet-hiding flags keep their defaults.
    /// </summary>
    virtual public bool Init(BaseObject owner, BaseObject target, int config, int skillLevel)
    {
        mOwner = owner;
        mTarget = target;
        mSkillLevel = skillLevel;
        mConfigId = config;
        mConfig = DataCenter.mSkillConfigTable.GetRecord(config);
        if (mConfig != null)
        {
            mbSuperArmor = (bool)mConfig["SUPERARMOR"];
            mbHidOwnerPet = (bool)mConfig["IS_HIDE"];
        }
        return (mConfig != null);
    }

    /// <summary>
    /// Returns Data.NULL when no record was loaded, so the stage methods can read fields without
    /// checking mConfig themselves.
    /// </summary>
    public Data GetConfig(string configIndex)
    {
        if (mConfig != null)
        {
            return mConfig.getData(configIndex);
        }
        return Data.NULL;
    }

    public override bool NeedFinishOnChangeAI()
    {
        return false;
    }

    public override bool AllowPlayAnimation(string animName)
    {
        return animName != msHitAnimName;
    }

    /// <summary>
    /// 技能对主角速度的影响
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public virtual float AffectMoveSpeed(ActiveObject obj, float nowSpeed)
    {
        return nowSpeed;
    }
    /// <summary>
    /// Reads CAN_MOVE from mConfig directly, unlike GetConfig, so a record must have been loaded by
    /// Init.
    /// </summary>
    public override bool AllowMove()
    {
        return (bool)mConfig["CAN_MOVE"];
    }

    /// <summary>
    /// The break bubble is shown only for Character owners; every owner still breaks the skill.
    /// </summary>
    protected void _HitBreak()
    {
        if (mOwner is Character)
        {
            mOwner.ShowPaoPao(string.Empty, PAOTEXT_TYPE.SYSTEM, PAOTEXT_HINT.BREAK_SKILL);
        }
        Break();
    }

    /// <summary>
    /// Reports the break to the server with the owner id, config id and index id, stops the sounds,
    /// then finishes; Finish runs _ApplyFinish if it has not run yet.
    /// </summary>
    public virtual void Break()
    {        
        if(mbNeedSendDamage)
        {
            tEvent te = Net.StartEvent("CS_BreakSkill");
            te.set("ID", mOwner.GetID());
            te.set("SKILL", mConfigId);
            te.set("SKILL_INDEX", mIndexID);
            te.Start();
        }

        StopSkillAudio();
        Finish();  
    }

    /// <summary>
    /// The base event runs first. When the config flags read in Init are set, the owner is cast to
    /// ActiveObject for superarmor and to RoleObject for its pet. Hiding the pet is undone in
    /// _ApplyFinish.
    /// </summary>
    public override bool DoEvent()
    {
        bool retval = base.DoEvent();
        if (mbSuperArmor && mOwner != null)
        {
            (mOwner as ActiveObject).OnStartSuperArmor();
        }
        if (mbHidOwnerPet && mOwner != null)
        {
            PetObject pet = (mOwner as RoleObject).mPet;
            if (pet != null)
            {
                pet.SetVisibleRender(false);
            }
        }
        PlaySkillAudio();
        return retval;
    }

    /// <summary>
    /// 播放技能音效
    /// </summary>
    private void PlaySkillAudio()
    {
        // DO_SKILL_SOUND_RATE is a percent chance. A value outside 0..100 logs an error and plays
        // nothing, and 0 never plays. Otherwise a roll from 0 to 100 plays the sound when it is at
        // most the rate: with rate 30, a roll of 25 plays and a roll of 31 does not.
        float rate = (float)mConfig["DO_SKILL_SOUND_RATE"];
        if (rate < 0 || rate > 100)
        {
            LOG.logError(String.Format("error: 'do skill sound rate ' field value is not in range 0-100 at index {0}", mConfigId));
            return;
        }
        if (rate == 0) return;
        int circle_num = UICommon.GenerateRandomNum(0, 100);
        if (circle_num <= rate)
        {
            int skill_sound = (int)mConfig["DO_SKILL_SOUND"];
            if (skill_sound > 0)
            {
                // Only sources that were actually created are kept, so StopSkillAudio has just
                // those to stop and destroy.
                AudioSource audio = Sound.PlayAudioOnModel(mOwner, skill_sound);
                if (audio != null)
                {
                    mSkillAudioList.Add(audio);
                }
            }
        }
    }

    /// <summary>
    /// 停止技能音效
    /// </summary>
    private void StopSkillAudio()
    {
        // Entries that compare equal to null, as a destroyed Unity object does, are skipped; the
        // list is emptied afterwards either way.
        foreach (AudioSource audio in mSkillAudioList)
        {
            if (audio == null) continue;
            audio.Stop();
            UnityEngine.Object.Destroy(audio);
        }
        mSkillAudioList.Clear();
    }

    /// <summary>
    /// Skill's default run goes straight to the attack stage; BaseSkill overrides this to walk the
    /// whole stage sequence.
    /// </summary>
    public override bool _DoEvent()
    {
        return _AttackStage();
    }

    /// <summary>
    /// With an ATTACK_MOTION set, turns the owner toward the target if there is one, plays the
    /// motion and then the battle idle animation; the attack effect plays whether or not there is a
    /// motion.
    /// </summary>
    virtual public bool _AttackStage()
    {
        bool bHaveAnim = false;
        string attackAnimName = (string)GetConfig("ATTACK_MOTION");
        if (attackAnimName != string.Empty)
        {
            if (mTarget != null)
            {
                mOwner.SetLookDirection(mTarget.GetPosition(), false);
            }
            mOwner.PlayMotion(attackAnimName, null);
            mOwner.PlayBattleIdleAnim();
        }
        _PlayAttackEffect();

        return bHaveAnim;
    }

    virtual public void OnApplyFinish()
    {

    }

    /// <summary>
    /// Does its work only once per use, and later calls return false. It stops the tail effect,
    /// runs the OnApplyFinish hook, shows the hidden pet again, notifies the server, calls back the
    /// launching AI and releases the owner's current AI.
    /// </summary>
    public virtual bool _ApplyFinish()
    {
        if (mbApplyFinish)
        {
            return false;
        }

        mbApplyFinish = true;

        GetActive().StartTailEffect(false);
        OnApplyFinish();

        if (mbHidOwnerPet && mOwner != null)
        {
            PetObject pet = (mOwner as RoleObject).mPet;
            if (pet != null)
            {
                pet.SetVisibleRender(true);
            }
        }

        if (mbNeedSendDamage)
        {
            Logic.tEvent te = Logic.EventCenter.Self.StartDefaultEvent("CS_NotifySkillApplyFinish");
            te.set("SKILL", mIndexID);
            te.set("ATTACKER", GetOwner().GetID());
            te.Start();
        }

        // The launching AI is called back only while it is still the owner's current AI and has
        // not finished.
        if (mOwner.mCurrentAI == mCallBackOnFinishControl && mCallBackOnFinishControl != null && !mCallBackOnFinishControl.GetFinished())
        {
            mCallBackOnFinishControl.CallBack(this);
        }

        // The AI node hears of the finish only when this skill is still the owner's current AI.
        if (mOwner.mCurrentAI == this)
        {
            // 标记第一次发出
            if (mLogicData != null)
            {
                mLogicData.set("START_CD", true);
            }

            GetOwner().mAINode.OnAIFinish(this);

            // 技能结束就置空
            if (GetOwner().mCurrentAI == this)
            {
                GetOwner().mCurrentAI = null;
            }
        }

        return true;
    }

    /// <summary>
    /// An effect id of 0 or less means no effect; the start effect is played by the owner toward
    /// mTarget.
    /// </summary>
    virtual public void _PlayStartEffect()
    {
        int startEffect = (int)GetConfig("START_EFFECT");
        if (startEffect > 0)
        {
            mOwner.PlayEffect(startEffect, mTarget);
        }
    }

    /// <summary>
    /// Uses the same rule as the start effect: an id of 0 or less plays nothing.
    /// </summary>
    virtual public void _PlayAttackEffect()
    {
        int attackEffect = (int)GetConfig("ATTACK_EFFECT");
        if (attackEffect > 0)
        {
            mOwner.PlayEffect(attackEffect, mTarget);
        }
    }

    /// <summary>
    /// The damage effect plays on the hit target, pointed back at the owner. Because _Damage calls
    /// this for each target it damages, CAMERA_SHAKE shakes the camera once per target.
    /// </summary>
    virtual public void _PlayDamageEffect(BaseObject target)
    {
        int damageEffect = (int)GetConfig("DAMAGE_EFFECT");
        if (damageEffect > 0)
        {
            target.PlayEffect(damageEffect, mOwner);
        }
        bool cameraShake = (bool)GetConfig("CAMERA_SHAKE");
        if (cameraShake)
        {
            Effect_ShakeCamera.Shake(0.9f, 0.4f, 1000f);
        }
    }

    /// <summary>
    /// A START_TIME under 0.0001 counts as zero and moves on at once through _OnTimeOver; otherwise
    /// WaitTime delays the move. Returns whether a start motion was played.
    /// </summary>
    virtual public bool _StartStage()
    {
        string startAnimName = (string)GetConfig("START_MOTION");
        bool bHaveAnim = false;
        if (startAnimName != string.Empty)
        {
            if (mTarget != null)
            {
                mOwner.SetLookDirection(mTarget.GetPosition(), false);
            }
            mOwner.PlayMotion(startAnimName, null);
            bHaveAnim = true;
        }
        _PlayStartEffect();

        float time = (float)GetConfig("START_TIME");
        if (time < 0.0001f)
        {
            _OnTimeOver();
        }
        else
        {
            WaitTime(time);
        }
        return bHaveAnim;
    }

    /// <summary>
    /// Skill alone deals no damage in this stage; BaseSkill overrides it with range or target
    /// damage.
    /// </summary>
    virtual public bool _DamageStage()
    {
        return false;
    }

    /// <summary>
    /// The total comes from the owner's TotalDamage for the configured DAMAGE. A total of 0 or less
    /// is logged with the skill's INDEX, and nothing is applied or shown. A positive total is
    /// applied negated, so 120 becomes ApplyDamage(-120).
    /// </summary>
    virtual public bool _Damage(BaseObject damageObject, Vector3 damageDir)
    {
        int totalDamage = mOwner.TotalDamage(damageObject, (int)GetConfig("DAMAGE"), this);

        if (totalDamage <= 0)
        {
            int skillIndex = (int)GetConfig("INDEX");
            LOG.logWarn("damage <= 0, skill index = " + skillIndex);
            return false;
        }

        damageObject.ApplyDamage(-totalDamage );
        _PlayDamageEffect( damageObject);
        return true;
    }

    /// <summary>
    /// The finish work runs only while the skill is not yet finished, applying the finish first if
    /// needed. After base.Finish, a skill that now reports finished is freed.
    /// </summary>
    override public void Finish()
    {
        if (!GetFinished())
        {
            if (!mbApplyFinish)
            {
                _ApplyFinish();
            }

            StopSkillAudio();
        }

        base.Finish();

        if (GetFinished())
        {
            Free();
        }
    }
}

public class BaseSkill : Skill
{
    /// <summary>
    /// Hides Skill.EStateStage with the same members; mNowStage uses this nested type, not Skill's
    /// mStage.
    /// </summary>
    public new enum EStateStage
    {
        START,
        ATTACK,
        DAMAGE,
        FINISH,
    }

    protected EStateStage mNowStage;

    public BaseSkill()
        : base()
    {

    }

    /// <summary>
    /// Each use restarts at START, and _DoSkill drives the rest through the timers.
    /// </summary>
    public override bool _DoEvent()
    {
        mNowStage = EStateStage.START;
        _DoSkill();
        return true;
    }

    /// <summary>
    /// With DAMAGE_RANGE above 0, damages each live target on the side the owner faces that lies
    /// within that radius; otherwise only mTarget, if set. Facing right (dir.x &gt; 0) keeps
    /// objects whose x offset is &gt;= 0. For an owner at x 0 facing left with radius 10, an enemy
    /// at x 5 is skipped and one at x -6 is hit. An object at the same x counts as being on the
    /// right.
    /// </summary>
    override public bool _DamageStage()
    {
        int radius = (int)GetConfig("DAMAGE_RANGE");
        if (radius > 0)
        {
            // 获取当前播放的方向
            Vector3 dir = GetOwner().GetDirection();
            bool right = (dir.x > 0f);
            foreach (var item in ObjectManager.Self.mObjectMap.Values)
            {
                if (item != null && !item.IsDead() && CanBeTarget(item))
                {
                    bool bRight = (item.GetPosition() - mOwner.GetPosition()).x >= 0f;
                    if (right != bRight)
                    {
                        continue;
                    }
                    if (Vector3.Distance(item.GetPosition(), mOwner.GetPosition()) < radius)
                    {
                        _Damage(item, GetOwner().GetPosition() - item.GetPosition());
                    }
                }
            }
        }
        else if (mTarget != null)
        {
            _Damage(mTarget, GetOwner().GetPosition() - mTarget.GetPosition());
        }

        return true;
    }

    /// <summary>
    /// Each case advances mNowStage before doing its work. A zero wait calls _OnTimeOver, which
    /// re-enters _DoSkill right away, so without the early advance the same stage would run again.
    /// </summary>
    virtual public bool _DoSkill()
    {
        if (GetFinished())
        {
            return false;
        }

        switch (mNowStage)
        {
        case EStateStage.START:
            mNowStage = EStateStage.ATTACK;

            if (!_StartStage())
            {
            }
            break;
        case EStateStage.ATTACK:
            mNowStage = EStateStage.DAMAGE;

            if (!_AttackStage())
            {
            }

            float hitTime = (float)GetConfig("DO_HIT_TIME");
            if (hitTime < 0.0001f)
            {
                _OnTimeOver();
            }
            else
            {
                WaitTime(hitTime);
            }
            break;
        case EStateStage.DAMAGE:
            mNowStage = EStateStage.FINISH;

            if (!_DamageStage())
            {
            }

            // The wait after damage is ATTACK_TIME minus DO_HIT_TIME: 1.0 and 0.4 give 0.6 s. When
            // DO_HIT_TIME is not below ATTACK_TIME, the finish follows at once.
            float time = (float)GetConfig("ATTACK_TIME");
            time -= (float)GetConfig("DO_HIT_TIME");

            if (time < 0.0001f)
            {
                _OnTimeOver();
            }
            else
            {
                WaitTime(time);
            }

            break;
        // Reached from FINISH, after the post-damage wait, and applies the finish.
        default:
            _ApplyFinish();
            break;
        }

        return true;
    }

    override public void _OnTimeOver()
    {
        _DoSkill();
    }

}
