/*
 * Runs a dash attack and a skill chain. AssaultStartPart collects objects pushed ahead of the
 * attacker into the owning AssaultWindSkill's list. AssaultWindPart then launches every live,
 * interruptible object in that list in its attack stage and sends all the results in one damage
 * event. AssaultWindMoveTool moves a struck object along a jump curve and turns it around at the
 * top. Attack starts the skills listed in START_MOTION one after another, starting the next one
 * each time the current one calls back.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssaultWindSkill : CombinationSkill
{
  /// <summary>
  /// Shared between the parts: cleared in InitData, filled by AssaultStartPart, read by
  /// AssaultWindPart.
  /// </summary>
  public List<BaseObject> mHitObjectList = new List<BaseObject>();

  public AssaultWindSkill()
    : base()
  {
  }

  public override void InitData()
  {
    base.InitData();
    mHitObjectList.Clear();
  }

  /// <summary>
  /// Forwarded only while the current part is an AssaultWindPart that has neither finished nor
  /// applied its finish.
  /// </summary>
  public override void OnAnimFinish()
  {
    AssaultWindPart part = mCurrent as AssaultWindPart;
    if (part != null && !part.GetFinished() && !part.mbApplyFinish)
      part.OnAnimFinish();
  }
};
public class AssaultStartPart : PushSkillPart
{
  public AssaultStartPart()
    : base()
  {
  }

  /// <summary>
  /// Keeps only objects at least 20 units ahead along the attacker's facing; e.g. facing right from
  /// x 0, a hit at x 15 is ignored and one at x 25 is added.
  /// </summary>
  public override void OnPush(BaseObject hit)
  {
    float dis = hit.GetPosition().x - GetActive().GetPosition().x;
    if (GetActive().GetDirection().x > 0)
    {
      if (dis < 20f)
        return;
    }
    else if (dis > -20f)
    {
      return;
    }

    ((mOwnerSkill as AssaultWindSkill).mHitObjectList).Add(hit);
  }

  public override void TotalDamage(BaseObject hitObject, List<tNiceData> sendData, BoundBox damageRange)
  {
    base.TotalDamage(hitObject, sendData, damageRange);
    // Both the base damage and BaseTotalDamage are applied for every hit.
    BaseTotalDamage(hitObject, sendData, damageRange);
  }
};

public class AssaultWindPart : SkillPart
{
  private bool mbStart;
  /// <summary>
  /// Facing captured at the attack stage as +1 or -1; SkillDir and the finish turn use its
  /// opposite.
  /// </summary>
  private float mStartDir = 1f;

  public AssaultWindPart() : base()
  {
  }

  public override void InitData()
  {
    base.InitData();
    mStartDir = 1.0f;
    mbStart = false;
  }

  public override bool NeedHitBeat()
  {
    return false;
  }

  public override Vector3 SkillDir()
  {
    return new Vector3(-mStartDir, 0.0f, 0.0f);
  }

  public void OnAnimFinish()
  {
    if (mbStart)
    {
      GetActive().SetDirection(-mStartDir);
      GetActive().ImmPlayAnim(GetActive().GetIdleAnim());
    }
  }

  public override bool _AttackStage()
  {
    // Facing must be read before the base attack stage runs.
    mStartDir = GetActive().GetDirection().x > 0 ? 1 : -1;

    base._AttackStage();
    mbStart = true;
    if (!mOwnerSkill.mbNeedSendDamage)
      return true;

    AssaultWindSkill owner = mOwnerSkill as AssaultWindSkill;

    // Keep time is 95% of ATTACK_TIME, and both times are divided by the speed scale; e.g.
    // ATTACK_TIME 1 at speed 2 gives 0.475.
    float keepTime = (float)mConfig["ATTACK_TIME"] * 0.95f;
    float beatTime = (float)mConfig["BEAT_TIME"];

    float speedScale = GetSpeedScale();
    keepTime /= speedScale;
    beatTime /= speedScale;

    float beatHeight = (float)mConfig["BEAT_HEIGHT"];

    if (keepTime <= 0.01f || beatHeight < 1)
    {
      LOG.logError("AssaultWindPart ATTACK_TIME is 0, or JUMP_HEIGHT less 1");
      return true;
    }

    msDataList.Clear();

    foreach (BaseObject hitObject in owner.mHitObjectList)
    {
      if (hitObject == null || hitObject.IsDead())
        continue;

      // Objects whose current AI cannot be broken by a hit are left in place.
      if (hitObject.mCurrentAI != null && !hitObject.mCurrentAI.HitBreak())
        continue;

      hitObject.StopAI();
      hitObject.StopMove(true);

      // The offset is twice the distance back to the attacker, so the target is pulled past it.
      float xOffset = (GetActive().GetPosition().x - hitObject.GetPosition().x) * 2f;//NOTICE: 滑步打到对象之后 基本上就脱离了攻击范围 所以需要额外加速移动

      if (Mathf.Abs(xOffset) > 0.001f || Mathf.Abs(beatHeight) > 0.001f)
        SkillJumpFly(hitObject, beatTime, 0.0f, keepTime, xOffset, beatHeight, (float)mConfig["BEAT_DROP_SPEED"], true, msDataList, BEAT_MODE.eAssaultWind);
    }

    if (msDataList.Count > 0)
    {
      StartAnimScale(0.1f, 0.1f);

      // All launch results go out in one event, indexed 0..n-1, and the list is cleared
      // afterwards.
      Logic.tEvent evt = GetEventCenter().StartEvent("CS_ApplySkillDamage");
      for (int i = 0; i < msDataList.Count; ++i)
        evt.set(i, msDataList[i]);
      evt.Start();

      msDataList.Clear();
    }

    return true;
  }

  public override void ApplyFinish()
  {
    // Runs the turn-around and damage box only if they were not already applied.
    if (!mbApplyFinish)
    {
      GetActive().SetDirection(-mStartDir);
      GetActive().ImmPlayAnim(GetActive().GetIdleAnim());
      _DamageBox();
    }
    base.ApplyFinish();
  }
};

//滑步的移动操作
public class AssaultWindMoveTool : AI_HitFlyStiff
{
  private AddSpeedJumpOperate mOperate = new AddSpeedJumpOperate();

  public AssaultWindMoveTool()
    : base()
  {
  }

  public override void InitData()
  {
    base.InitData();
    mOperate = new AddSpeedJumpOperate();
    mbSkillMove = true;//NOTICE: 确保不会打断阻挡的buff
  }

  public override bool NeedBeatOnDead()
  {
    return false;
  }

  public override float GetBeatTime()
  {
    return mBeatTime;
  }

  public override float GetDropTime()
  {
    // Drop time is whatever remains of the stiff time after the rise.
    return mStiffTime - mBeatTime;
  }

  public override bool _DoEvent()
  {
    mbSkillMove = true;//NOTICE: 确保不会打断阻挡的buff
    base._DoEvent();
    GetOwner().PlayHitAnim(false, true, false);
    return true;
  }

  public override bool AllowPlayAnimation(string anim)
  {
    return true;
  }

  public override void OnTop()
  {
    GetOwner().SetDirection(-GetOwner().GetDirection().x);
  }

  /// <summary>
  /// Rises to half the x offset at full height over the beat time; returning false leaves the
  /// motion to Update.
  /// </summary>
  public override bool OnJumpStart()
  {
    Vector3 curPos = GetOwner().GetPosition();

    Vector2 startPos = new Vector2(curPos.x, curPos.y);
    Vector2 endPos;
    endPos.x = curPos.x + mOffsetX * 0.5f;
    endPos.y = curPos.y + mHeight;

    mOperate.Start(startPos, endPos, GetBeatTime());

    StartUpdate();
    return false;
  }

  public override bool Update(float secondTime)
  {
    if (mOperate != null)
    {
      Vector2 pos;
      bool finished = mOperate.Update(secondTime, out pos);
      GetOwner().SetPosition(new Vector3(pos.x, pos.y, 0));
      // Once the curve finishes the operate is dropped, and later updates only run the base.
      if (finished)
        mOperate = null;
    }

    return base.Update(secondTime);
  }

  public override bool _OnFinish()
  {
    base._OnFinish();
    GetOwner().PlayConfigAnim("FELL_ANIM", false);
    return true;
  }
}; //Attack

public class Attack : Skill
{
  protected Skill mCurrentSkill;
  private int[] mSkillList;
  private int mCurrentIndex;

  public Attack()
    : base()
  {
  }

  public override bool _DoEvent()
  {
    string skillList = (string)GetConfig("START_MOTION");
    // START_MOTION is a space-separated list of skill ids.
    GameCommon.SplitToInt(skillList, ' ', out mSkillList);
    return _DoSkill();
  }

  /// <summary>
  /// Each call starts the next skill in the list. A call after the last skill, or after a callback
  /// set the FINISH stage, finishes this skill instead.
  /// </summary>
  public virtual bool _DoSkill()
  {
    if (GetFinished())
      return false;
    if (mStage == EStateStage.FINISH)
    {
      Finish();
      return true;
    }

    if (mSkillList == null || mCurrentIndex >= mSkillList.Length)
      Finish();
    else
    {
      _SkillAttack(mSkillList[mCurrentIndex]);
      ++mCurrentIndex;
    }
    return true;
  }

  public Skill _SkillAttack(int skillIndex)
  {
    DataTable.DataRecord declDataMgr = DataCenter.mSkillConfigTable.GetRecord(skillIndex);
    if (declDataMgr == null)
      return null;
    string type = (string)declDataMgr.getData("TYPE");
    Skill pSkill = Logic.EventCenter.Start(type) as Skill;
    if (pSkill == null)
      return null;

    // On a failed init this skill finishes, but the created skill is still returned.
    if (!pSkill.Init(GetOwner(), mTarget, skillIndex, mSkillLevel))
    {
      Log("Error: skill init fail > " + skillIndex.ToString());
      Finish();
    }
    else
    {
      mCurrentSkill = pSkill;
      // The child calls back here when it ends, which drives the next _DoSkill.
      pSkill.mCallBackOnFinishControl = this;

      Log(" * skill > " + skillIndex.ToString());
      pSkill.DoEvent();
    }
    return pSkill;
  }

  public override bool _OnFinish()
  {
    _ApplyFinish();
    return true;
  }

  public override void CallBack(object o)
  {
     // A callback while this is not the owner's current AI, or from a skill other than the current
     // child, marks the stage FINISH, so _DoSkill ends the chain.
     if (!IsNowAI() || o != mCurrentSkill)
    {
        mStage = EStateStage.FINISH;
    }
    else if (mCurrentSkill != null)
    {
    }
    _DoSkill();
  }
};
