/*
 * Moves a skill's bullet effect along a parabola. _Start builds the effect, its collider, the
 * start point and the landing height from the skill part's config, then starts updates. X advances
 * linearly at BULLET_SPEED along the skill direction. Y rises with SubSpeedValue to
 * BULLET_FLY_HEIGHT over half the flight time, then falls with NatureDropValue toward the landing
 * height. Landing or the end of flight time calls HitGround, and a collider hit on a valid target
 * calls Hit; both finish the event, and _OnFinish ends the effect and frees the bullet.
 */
using UnityEngine;
using DataTable;
using Utility;

public class ParabolaBullet : Logic.BaseEvent
{

    public eDamageType mDamageType = eDamageType.eBulletHit;
    public SkillPart mSkillPart = null;
    public BaseEffect mEffect = null;
    /// <summary>
    /// Signed x velocity: the direction's x times mFlySpeed.
    /// </summary>
    private float mSpeedX = 1f;
    /// <summary>
    /// The straight distance to the target, or MOVE_LENGTH when there is none; total flight time is
    /// this divided by mFlySpeed.
    /// </summary>
    private float mMoveLength;
    private float mBeginX;
    private float mFlySpeed =100f;
    /// <summary>
    /// Landing height; -90000 marks that no ground was found, and Update tells the two cases apart
    /// by testing against -80000.
    /// </summary>
    private float mTargetY;
    private ValueOperate mYValue;
    private bool mbUpdateDir;
    private float mCurrentTime;
    /// <summary>
    /// Time to the top of the arc: half of mMoveLength / mFlySpeed.
    /// </summary>
    private float mHalfTime;

    public ParabolaBullet()  : base()
    {

    }

    public override void InitData()
    {
        base.InitData();
        mDamageType = eDamageType.eBulletHit;
        mMoveLength = 0;
        mBeginX = 0;
        mSpeedX = 1f;
        mFlySpeed= 100f;
        mTargetY = 0f;
        mYValue = null;
        mbUpdateDir = false;
        mCurrentTime = 0f;
        mHalfTime = 0f;
        mSkillPart = null;
        mEffect = null;
    }

    public override void setData(tNiceData data)
    {
    }

    public override tNiceData getData()
    {
        return null;
    }

    public override bool _DoEvent()
    {
        _Start();
        return true;
    }

    /// <summary>
    /// Reuses a BulletCollider already on the effect or its children. Otherwise it adds one, plus a
    /// kinematic Rigidbody2D with rotation frozen and a trigger circle. The circle's radius is 10
    /// divided by the effect scale, so scale 2 gives 5, offsetting the scale applied to the effect.
    /// </summary>
    virtual public void AppendBulletCollider(float effectScale) {
        GameObject main_node = mEffect.GetMainNode();
        BulletCollider collider = GameCommon.GetComponentTryChild<BulletCollider>(main_node, true);
        if (collider == null) {
            collider = main_node.AddComponent<BulletCollider>();
            Rigidbody2D body = main_node.AddComponent<Rigidbody2D>();
            body.gravityScale = 1f;
            body.freezeRotation = true;
            body.isKinematic = true;
            CircleCollider2D circle = main_node.AddComponent<CircleCollider2D>();
            circle.radius = 10f / effectScale;
            circle.isTrigger = true;
        }

        collider.mOwnerBullet = this;
    }

    /// <summary>
    /// Does nothing without a positive EFFECT id or when the effect fails to build; a previous
    /// effect is finished first.
    /// </summary>
    public void _Start()
    {
        int effect = (int)mSkillPart.GetConfig("EFFECT");
        if (effect > 0)
        {
            if (mEffect != null)
            {
                mEffect.Finish();
            }

            mEffect = BaseEffect.CreateEffect(mSkillPart.mOwnerSkill.mOwner, null, effect);
            if (mEffect != null && mEffect.IsOk())
            {
                Vector3 dir = mSkillPart.SkillDir();
                mbUpdateDir = (bool)mSkillPart.mConfig["ROTATE_BULLET_DIR"];
                if (mbUpdateDir)
                {
                    mEffect.SetDirection(new Vector3(dir.x, dir.y, 0f ), true);
                }

                float fScale = (float)mSkillPart.GetConfig("EFFECT_SCALE");
                if (fScale > 0.01f)
                {
                    mEffect.Scale(fScale);
                }
                else
                {
                    fScale = 1f;
                }
                AppendBulletCollider(fScale);


                // The start point is the skill position, pushed OFFSET_X along the direction's x
                // and raised by HEIGHT_OFFSET.
                Vector3 from = mSkillPart.SkillPos();
                from.x += dir.x * (float)mSkillPart.GetConfig("OFFSET_X");
                from.y += (float)mSkillPart.GetConfig("HEIGHT_OFFSET");
                mMoveLength = 0;
                // With a target, the flight length is the straight distance to it and the landing
                // height is its y. Otherwise MOVE_LENGTH is used, and the height comes from ground
                // found at the end x, first on the owner's walk path, then anywhere in the scene.
                if (mSkillPart.mOwnerSkill.mTarget != null)
                {
                    mMoveLength = (from - mSkillPart.mOwnerSkill.mTarget.GetPosition()).magnitude;
                    mTargetY = mSkillPart.mOwnerSkill.mTarget.GetPosition().y;
                }
                else
                {
                    mMoveLength = (float)mSkillPart.GetConfig("MOVE_LENGTH");
                    var obj = mSkillPart.mOwnerSkill.mOwner as ActiveObject;
                    Vector2 targetPos;
                    if (obj.mWalkGround != null && obj.mWalkGround.mWalkPath.Hit(from.x + mMoveLength * dir.x, out targetPos) != null)
                    {
                        mTargetY = targetPos.y;
                    }
                    else if (GameScene.Self.FindGroundWalkPath(new Vector3(from.x + mMoveLength * dir.x, from.y, 0f), out targetPos) != null)
                    {
                        mTargetY = targetPos.y;
                    }
                    else
                    {
                        // With no ground found, the fall uses DROP_SPEED and the bullet never
                        // counts as landed, so only the flight time ends it.
                        mTargetY = -90000f;
                    }
                }

                mFlySpeed = (float)mSkillPart.GetConfig("BULLET_SPEED");
                // A speed under 0.001 is rejected before it is used as the divisor for mHalfTime.
                if (mFlySpeed < 0.001f)
                {
                    LOG.logError( "Bullte speed is zero > BULLET_SPEED");
                    return ;
                }
                float fHeight = (float)mSkillPart.GetConfig("BULLET_FLY_HEIGHT");
                
                mBeginX = from.x;
                mSpeedX = dir.x * mFlySpeed;
                // A length of 300 at speed 100 gives 3 s of flight, with the top of the arc at 1.5
                // s.
                mHalfTime = mMoveLength / mFlySpeed * 0.5f;
                mCurrentTime = 0f;
                mYValue = new SubSpeedValue();
                mYValue.Start(from.y, from.y + fHeight, mHalfTime);
                StartUpdate();

                WaitTime(20.0f);
            }
        }
    }

    /// <summary>
    /// X is computed from total elapsed time rather than accumulated per frame; y comes from
    /// whichever ValueOperate is active.
    /// </summary>
    public override bool Update(float t)
    {
        if (mEffect == null) return false;
        Vector3 curPos = mEffect.GetPosition();
        mCurrentTime += t;
        float fX = mBeginX + mSpeedX * mCurrentTime;
        float fY = curPos.y;
        bool bReachGround = false;
        if (mYValue != null)
        {
            // This reads as (past the apex while still rising) or (the current Y operator reports
            // done). When time triggers it, short-circuiting skips Update, so fY keeps the current
            // y for this frame.
            if(mCurrentTime >= mHalfTime && mYValue is SubSpeedValue || mYValue.Update(t, out fY) )
            {
                if( mYValue is SubSpeedValue )
                {
                    mYValue = new NatureDropValue();
                    // With a known landing height, the fall is timed to end at 2 * mHalfTime: an
                    // apex due at 1.5 s but reached at 1.52 s leaves 3.0 - 1.52 = 1.48 s.
                    if (mTargetY > -80000f)
                    {
                        mYValue.Start(curPos.y, mTargetY, mHalfTime * 2f - mCurrentTime);
                    }
                    else
                    {
                        float g = (float)mSkillPart.GetConfig("DROP_SPEED");
                        mYValue.StartBySpeed(curPos.y, mTargetY, g);
                    }
                }
                else
                {
                    // When the fall finishes, it counts as a landing only with a known height;
                    // with no ground, the Y operator is dropped and y stays put until the flight
                    // time runs out.
                    if (mTargetY > -80000f)
                    {
                        bReachGround = true;
                    }
                    mYValue = null;
                }
            }
        }
        // The ground hit uses curPos, the position from before this frame's move.
        if (bReachGround || mCurrentTime >= mHalfTime * 2f)
        {
            HitGround( curPos);
            return false;
        }
        Vector3 pos = new Vector3(fX, fY, 0);
        // With ROTATE_BULLET_DIR set, the facing follows this frame's motion vector.
        if (mbUpdateDir)
            mEffect.SetDirection(pos - curPos, true);
        mEffect.SetPosition(pos);


        return true;
    }

    /// <summary>
    /// Ignores dead objects and any object the owning skill's CanBeTarget rejects; a valid hit
    /// applies the part's damage and ends the bullet without a ground effect.
    /// </summary>
    public void Hit(ActiveObject hitTarget)
    {
        if (hitTarget.IsDead())
        {
            return;
        }

        if (!mSkillPart.mOwnerSkill.CanBeTarget(hitTarget))
        {
            return;
        }
        mSkillPart.TotalDamage(hitTarget, null, null);
        Finish();
    }

    /// <summary>
    /// Spawns the optional ground effect at the landing point, scaled only when the scale is above
    /// 0.001. It reports the landing to the server only when HIT_GROUND_AI is set and the skill has
    /// a nonzero index id, sending the skill id, attacker, part id and coordinates.
    /// </summary>
    virtual public void HitGround(Vector3 pos) {
        int effect = (int)mSkillPart.GetConfig("HIT_GROUND_EFFECT");
        if (effect > 0) {
            var obj = BaseEffect.CreateEffect(mSkillPart.mOwnerSkill.mOwner, null, effect);
            if (obj != null) {
                float scale = (float)mSkillPart.GetConfig("HIT_GROUND_EFFECT_SCALE");
                if (scale > 0.001f) {
                    obj.Scale(scale);
                }

                obj.SetPosition(pos);
            }
        }

        string triggerAI = (string)mSkillPart.GetConfig("HIT_GROUND_AI");
        if (triggerAI != string.Empty && mSkillPart.mOwnerSkill.mIndexID != 0 ) {
            Logic.tEvent te = Logic.EventCenter.Self.StartDefaultEvent("CS_NotifyBulletHitGround");
            te.set("SKILL_ID", mSkillPart.mOwnerSkill.mIndexID);
            te.set("ATTACKER_ID", mSkillPart.mOwnerSkill.mOwner.GetID());
            te.set("SKILL_PART", mSkillPart.mPartID);
            te.set("GROUND_X", pos.x);
            te.set("GROUND_Y", pos.y);
            te.Start();
        }

        Finish();
    }

    /// <summary>
    /// Whichever path finishes the bullet, its effect is ended here before the bullet is freed.
    /// </summary>
    public override bool _OnFinish()
    {
        if (mEffect != null)
        {
            mEffect.Finish();
        }
        Free();
        return true;
    }
}

public class ParabolaBulletPart : BulletSkillPart
{
    public ParabolaBulletPart()
    {

    }

    /// <summary>
    /// The part is bound before DoEvent because _Start reads all of its config through mSkillPart.
    /// </summary>
    public override void CreateBullet(object p)
    {
        ParabolaBullet b = Logic.EventCenter.Start("ParabolaBullet") as ParabolaBullet;
        if (b != null)
        {
            b.mSkillPart = this;
            b.DoEvent();
        }
        else
        {
            LOG.logError("No register Bullet");
        }
    }
}
