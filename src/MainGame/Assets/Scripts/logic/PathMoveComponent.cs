/*
 * Moves an ActiveObject in 2D scene space, one step per Update call. Move2DComponent_Town slides
 * the object in a straight line to a target point with a VectorAnimation, and its jump and drop
 * calls do nothing. PathMoveComponent keeps the object on LinePath ground. StartMove or
 * StartSceneMove record a direction, a distance along the current segment and a target x, and
 * Update walks that distance along the segment, steps to a neighbouring segment, or drops onto
 * other ground at a segment's end. Jumps rise through eJump and then fall in eDrop, either at once
 * or after an EventCenter wait, until a LinePath is met; then mWalkGround is replaced and
 * OnJumpFinish runs. Horizontal moves go on during jumps by changing x directly.
 */
using UnityEngine;
using Logic;

/// <summary>
/// Common contract for movement strategies; the owner calls Update each frame with the elapsed
/// time, and Start and Stop calls change what that Update does.
/// </summary>
public abstract class Move2DComponent
{
    public abstract bool StartMove(ActiveObject ownerObject,Vector3 targetPosition, WalkPath groundLine);
    public abstract bool StartSceneMove(ActiveObject obj, float len, bool bRight,bool bAutoJump,float speed);
    public abstract void Update(ActiveObject ownerObject,float onceTime);
    public abstract bool IsMoving();
    public abstract bool IsJumping();
    public abstract bool IsDroping();
    /// <summary>
    /// Does nothing by default; PathMoveComponent overrides it, and that override is also the
    /// method its delayed drop schedules by name.
    /// </summary>
    public virtual void StartDrop(object p)
    {

    }
    public abstract void StartJump(ActiveObject owner, float jumpHeight, float jumpOffX, float speed,float dropSpeed, LinePath targetPath = null,float targetX = 0,float dropXSpeed = 0,float delayTime = 0);
    public abstract void StartJump(ActiveObject owner, float jumpHeight, float jumpOffX, float useTime,bool bCallJumpFinish = true);
    public abstract void StartDrop(BaseObject obj, float dropSpeed, LinePath targetLine,float moveXSpeed = -1,float targetX = 0);
    public abstract void Stop(BaseObject ownerObject, bool bStopJump, bool bCallBack = true);
}

public class Move2DComponent_Town : Move2DComponent
{
    public VectorAnimation mMove = new VectorAnimation();
    /// <summary>
    /// True while no move is active; it makes Update return early, and it lets Stop raise OnMoveEnd
    /// only once for each started move.
    /// </summary>
    public bool mbFinish = true;

    public override bool StartMove(ActiveObject ownerObject, Vector3 targetPos, WalkPath groundLine)
    {
        Vector3 nowPos = ownerObject.GetPosition();
        // The animation runs from the current position to the target at the owner's move speed;
        // Update samples it every frame.
        mMove.Start(nowPos, targetPos,  ownerObject.GetMoveSpeed());
        ownerObject.SetLookDirection(targetPos,false);
        mbFinish = false;
        return true;
    }

    public override bool StartSceneMove(ActiveObject obj, float len, bool bRight,bool bAutoJump,float speed)
    {
        return false;
    }

    public override bool IsMoving()
    {
        return !mMove.IsFinish();
    }

    public override void Update(ActiveObject ownerObject,float onceTime)
    {
        if (mbFinish)
            return;
        Vector3 centerPos = ownerObject.GetPosition();
        bool bFinish = mMove.Update(onceTime);
        // The position is written before the finish check, so on the last frame the object lands
        // on the animation's final value.
        ownerObject.SetScenePosition(mMove.NowValue());
        if (bFinish)
        {
            Stop(ownerObject, false, true);
            return;
        }
    }

    public override bool IsJumping()
    {
        return false;
    }

    public override bool IsDroping()
    {
        return false;
    }

    public override void StartDrop(BaseObject obj, float dropSpeed, LinePath targetLine, float moveXSpeed,float targetX)
    {
        
    }
    public override void StartJump(ActiveObject owner, float jumpHeight, float jumpOffX, float speed, float dropSpeed, LinePath targetPath, float targetX, float dropXSpeed,float delayTime)
    {
       
    }
    public override void StartJump(ActiveObject owner, float jumpHeight, float jumpOffX, float useTime, bool bCallFinish = true)
    {
        
    }
    /// <summary>
    /// bStopJump is ignored here because this strategy never jumps; mMove is finished even when no
    /// move is active.
    /// </summary>
    public override void Stop(BaseObject ownerObject, bool bStopJump,bool bCallBack = true)
    {
        mMove.Finish();
        if (!mbFinish)
        {
            mbFinish = true;
            if (bCallBack)
                ownerObject.OnMoveEnd();
        }
    }
}

public class PathMoveComponent : Move2DComponent
{
    /// <summary>
    /// eFinish means not airborne, eJump means rising along mMoveJumpVector, and eDrop means
    /// falling. While a delayed drop waits, the state is eFinish.
    /// </summary>
    public enum JumpState
    {
        eFinish, eJump, eDrop
    };
    public JumpState mJumpState = JumpState.eFinish;
    public LinePath mWalkPathLine;
    /// <summary>
    /// Only x decides arrival: Update ends the move once the object comes within 1 unit of this x
    /// in the direction of travel.
    /// </summary>
    private Vector2 mTargetMovePos = Vector2.zero;
    private WalkPath mTargetGroundLine = null;
    /// <summary>
    /// Fall speed used when walking off a segment end onto other ground; the constructor may
    /// replace this default from config.
    /// </summary>
    private float mAutoDropSpeed = 800;
    private float mMoveSpeed = 100;
    private bool mbMoving = false;
    /// <summary>
    /// Distance already covered along mWalkPathLine from its start in the current direction; Walk
    /// turns it into a point on the segment.
    /// </summary>
    public float mStartLen = 0;
    public bool mbRight = true;
    public bool mbAutoJump = false;
    /// <summary>
    /// When false, running off the end of the last segment stops the move instead of searching for
    /// ground to drop onto.
    /// </summary>
    private bool mbContinuePath = true;
    /// <summary>
    /// Horizontal distance still to cover. StartMove sets it to a huge value so that only the
    /// target-x check ends that move.
    /// </summary>
    protected float mWalkLength = 0;

    private JumpVector2Operate mMoveJumpVector = new JumpVector2Operate();
    private ValueOperate mDropX = new ValueAnimation();
    private ValueOperate mDropY = new FreeDropValue();

    private float mDropSpeed = 100;
    private float mDropXSpeed = 100;

    /// <summary>
    /// Pending delayed StartDrop. It is finished before a new wait is scheduled and when a jump or
    /// a grounded scene move starts.
    /// </summary>
    private Logic.tEvent mWaitEvent = null;
    private float mJumpTargetX = 0;
    private LinePath mJumpTargetPath = null;
    private float mJumpDelayTime = 0;

    /// <summary>
    /// True when the caller gave an explicit landing line; the drop then never searches the scene
    /// for other ground.
    /// </summary>
    private bool mbUseJumpTaregetPath = false;
    /// <summary>
    /// When false, the jump changes only y, so the walking code can still move x during a
    /// straight-up jump.
    /// </summary>
    private bool mbJumpOffX = false;
    private bool mbCallJumpFinish = true;
    public PathMoveComponent()
    {
        if (DataCenter.mGlobalConfig != null)
        {
            // A missing or zero config value (below 0.001) falls back to 600; when there is no
            // config at all, the field default of 800 stays.
            mAutoDropSpeed = (float)DataCenter.mGlobalConfig.GetData("AutoPropSpeed", "VALUE");
            if (mAutoDropSpeed < 0.001f)
                mAutoDropSpeed = 600;
        }
    }

    /// <summary>
    /// Walks along the owner's ground toward targetPosition.x with no length limit. It returns
    /// false, and leaves mbMoving off, when the owner has no ground or the target x is less than 1
    /// unit away (for example x 100 to target 100.5).
    /// </summary>
    public override bool StartMove(ActiveObject ownerObject, Vector3 targetPosition, WalkPath groundLine)
    {
        mTargetGroundLine = null;
        mbAutoJump = true;
        mMoveSpeed = ownerObject.GetMoveSpeed();
        mWalkPathLine = ownerObject.mWalkGround;
        if (mWalkPathLine != null)
        {
            // This threshold of 1 matches the arrival tolerance in Update, so a move that starts
            // is never already finished.
            if (Mathf.Abs(targetPosition.x - ownerObject.GetPosition().x) >= 1)
            {
                mTargetGroundLine = groundLine;
                if (mTargetGroundLine == null)
                {
                    mTargetGroundLine = mWalkPathLine.mWalkPath as WalkPath;
                }
                // Walking off the end of a segment may only drop onto other ground when the target
                // lies on a different walk path from the current one.
                mbContinuePath = mTargetGroundLine != mWalkPathLine.mWalkPath;

                mTargetMovePos.x = targetPosition.x;
                mTargetMovePos.y = targetPosition.y;
                mbRight = mTargetMovePos.x > ownerObject.GetPosition().x;
                // GetPathLength gives the distance from the segment's start in the walking
                // direction; Update adds each frame's step to it.
                mStartLen = mWalkPathLine.GetPathLength(ownerObject.GetPosition().x, mbRight);
                mbMoving = true;
                mWalkLength = 1000000000;
                return true;
            }
        }

        mbMoving = false;
        return false;
    }

    /// <summary>
    /// Moves a fixed length left or right. A speed of 0 or less means the owner's own move speed is
    /// used. Example: x=200, len=50, bRight false gives target x 150 and mWalkLength 50.
    /// </summary>
    public override bool StartSceneMove(ActiveObject obj, float len,bool bRight,bool bAutoJump,float speed)
    {
        mTargetGroundLine = null;
        mbAutoJump = bAutoJump;
        if (speed <= 0)
        {
            mMoveSpeed = obj.GetMoveSpeed();
        }
        else
        {
            mMoveSpeed = speed;
        }

        mbContinuePath = true;
        // In the air there is no ground to follow, so only the target and the length are set.
        // mStartLen is re-anchored on landing, where mWalkPathLine is also reset.
        if (IsJumping())
        {
            mWalkLength = len;
            mStartLen = 0;
            mTargetMovePos.x = obj.GetPosition().x + (bRight ? len : -len);
            mTargetMovePos.y = obj.GetPosition().y;
            mbRight = bRight;
            mbMoving = true;
            return true;
        }
        if (mWaitEvent != null)
            mWaitEvent.Finish();

        mWalkPathLine = obj.mWalkGround;
        if (mWalkPathLine != null)
        {
            mStartLen = mWalkPathLine.GetPathLength(obj.GetPosition().x, bRight);
            mTargetMovePos.x = obj.GetPosition().x;
            mTargetMovePos.y = obj.GetPosition().y;
            if (bRight)
                mTargetMovePos.x += len;
            else
                mTargetMovePos.x -= len;
            mbRight = bRight;
            mWalkLength = len;
            mbMoving = true;
            return true;
        }
        mbMoving = false;
        return false;
    }

    public override bool IsMoving()
    {
        return mbMoving;
    }

    public override bool IsJumping()
    {
        return mJumpState == JumpState.eJump || mJumpState == JumpState.eDrop;
    }

    public override bool IsDroping()
    {
        return mJumpState == JumpState.eDrop;
    }

    /// <summary>
    /// A dropSpeed of 0 or less is ignored. The other arguments are stored for the object-typed
    /// StartDrop, which builds the fall curves.
    /// </summary>
    public override void StartDrop(BaseObject obj, float dropSpeed, LinePath targetLine,float moveXSpeed,float targetX)
    {
        if (dropSpeed <= 0)
            return;
        mbCallJumpFinish = true;
        mJumpTargetX = targetX;
        mDropXSpeed = moveXSpeed;
        mDropSpeed = dropSpeed;
        mJumpTargetPath = targetLine;
        mbUseJumpTaregetPath = mJumpTargetPath != null;
        StartDrop(obj);
    }

    //开始下降，重新计算下降路径
    public override void StartDrop(object p)
    {
        this.mJumpState = JumpState.eDrop;
        BaseObject o = p as BaseObject;
        if (o == null)
        {
            LOG.logError("Param error, must is BaseObject");
            return;
        }
        o.OnStartDrop();
        Vector3 center = o.GetPosition();
        mDropX = null;
        if (mJumpTargetPath != null)
        {
            
            float minX = center.x;
            if (mDropXSpeed > 0.001f)
            {
                mDropX = new ValueAnimation();
                mDropX.StartBySpeed(center.x, mJumpTargetX, mDropXSpeed);
                minX = mJumpTargetX;
            }
            Vector2 hitPos;
            // Only when the target line covers that x does the fall get a known end height;
            // otherwise it falls back to the free drop below.
            if (mJumpTargetPath.Intersect(minX, out hitPos))
            {
                mDropY = new DropValue();
                mDropY.StartBySpeed(center.y, hitPos.y, mDropSpeed);
                return;
            }
        }
        else
        {
            if (mDropXSpeed > 0.001f)
            {
                mDropX = new ValueBySpeedMove();
                // Without a target line, any x speed pushes the object in its facing direction for
                // the whole fall.
                mDropX.StartBySpeed(center.x, 0, mbRight ? mDropXSpeed : -mDropXSpeed);
            }
        }
        mDropY = new FreeDropValue();
        mDropY.StartBySpeed(center.y, 0.0f, mDropSpeed);
    }

    /// <summary>
    /// Starts a jump toward an offset at a given speed, and stores what the following drop needs:
    /// fall speed, optional target line and x, x speed and delay. A jumpOffX within 0.1 of zero
    /// keeps the owner's facing.
    /// </summary>
    public override void StartJump(ActiveObject owner, float jumpHeight, float jumpOffX, float speed,float dropSpeed, LinePath targetPath, float targetX, float dropXSpeed,float delayTime)
    {
        mbJumpOffX = Mathf.Abs(jumpOffX) > 0.1f;
        mbCallJumpFinish = true;
        mTargetGroundLine = null;
        if (mWaitEvent != null)
            mWaitEvent.Finish();
        mTargetGroundLine = null;
        mWalkPathLine = owner.mWalkGround;
        mJumpTargetPath = targetPath;
        mbUseJumpTaregetPath = mJumpTargetPath != null;
        mJumpTargetX = targetX;
        mDropXSpeed = dropXSpeed;
        mJumpDelayTime = delayTime;
        mJumpState = JumpState.eJump;
        mDropSpeed = dropSpeed;

        Vector3 center = owner.GetPosition();
        if (Mathf.Abs(jumpOffX) > 0.1f)
            mbRight = jumpOffX > 0;
        else
            mbRight = owner.mbRight;
        mMoveJumpVector.StartBySpeed(new Vector2(center.x, center.y), new Vector2(center.x + jumpOffX, center.y + jumpHeight), speed);
    }

    /// <summary>
    /// Starts a timed jump. The fall speed is taken from owner.mJumpDropSpeed, and mDropXSpeed is
    /// set to -1, so the drop has no x motion.
    /// </summary>
    public override void StartJump(ActiveObject owner, float jumpHeight, float jumpOffX, float useTime, bool bCallJumpFinish = true)
    {
        mbJumpOffX = Mathf.Abs(jumpOffX) > 0.1f;
        mbUseJumpTaregetPath = false;
        mbCallJumpFinish = bCallJumpFinish;
        mTargetGroundLine = null;
        if (mWaitEvent != null)
            mWaitEvent.Finish();
        mJumpState = JumpState.eJump;
        Vector3 center = owner.GetPosition();
        if (Mathf.Abs(jumpOffX) > 0.1f)
            mbRight = jumpOffX > 0;
        else
            mbRight = owner.mbRight;
        mDropSpeed = owner.mJumpDropSpeed;
        mDropXSpeed = -1;
        mMoveJumpVector.Start(new Vector2(center.x, center.y), new Vector2(center.x + jumpOffX, center.y + jumpHeight), useTime);
    }

    /// <summary>
    /// Ends the walk and, only when bStopJump is set, any jump or drop. OnMoveEnd (when bCallBack
    /// is set) fires before OnJumpFinish, and each callback fires only if that activity was active.
    /// </summary>
    public override void Stop(BaseObject ownerObject, bool bStopJump, bool bCallBack)
    {
        bool bFinishJump = false;
        if (IsJumping() && bStopJump)
        {
            mJumpState = JumpState.eFinish;
            bFinishJump = true;
        }
        if (mbMoving)
        {
            mbMoving = false;
            if (bCallBack)
                ownerObject.OnMoveEnd();
        }
        if (bFinishJump)
            (ownerObject as ActiveObject).OnJumpFinish();
    }

    /// <summary>
    /// Runs the jump or drop step first and then the horizontal walk in the same frame. It returns
    /// early only when a jump ends with no fall, when a drop lands, or when a walk arrives.
    /// </summary>
    public override void Update(ActiveObject ownerObject, float onceTime)
    {
        if (mJumpState == JumpState.eJump)
        {
            Vector2 pos;
            bool bFinish = mMoveJumpVector.Update(onceTime, out pos);
            if (mbJumpOffX)
                ownerObject.SetPosition(new Vector3(pos.x, pos.y));
            else
                ownerObject.SetPosition(new Vector3(ownerObject.GetPosition().x, pos.y));
            ownerObject.OnPositionChanged();
            if (bFinish)
            {
                // A fall speed near zero means there is no fall: the jump ends at its peak.
                if (mDropSpeed < 0.001f)
                {
                    mJumpState = JumpState.eFinish;
                    ownerObject.OnJumpFinish();
                    return;
                }

                // During the delay the state is eFinish, so Update does no vertical motion.
                // EventCenter.WaitAction receives this object, the method name StartDrop,
                // ownerObject and the delay.
                if (mJumpDelayTime > 0.001f)
                {
                    mJumpState = JumpState.eFinish;
                    if (mWaitEvent != null)
                        mWaitEvent.Finish();
                    mWaitEvent = EventCenter.WaitAction(this, "StartDrop", ownerObject, mJumpDelayTime);
                }
                else
                {
                    StartDrop(ownerObject);
                }
            }

        }
        else if (mJumpState == JumpState.eDrop)
        {
            
            float nextDropX = 0;
            float nextDropY = 0;
            // x follows mDropX while it runs; after that, or with no mDropX, x is left to the
            // object's current position and thus to the walking code.
            if (mDropX != null && !mDropX.IsFinish())
                mDropX.Update(onceTime, out nextDropX);
            else
                nextDropX = ownerObject.GetPosition().x;

            LinePath targetPath = null;
            Vector2 hp;
            bool bFinish = false;
            // The fall curve has reached its end, so the object lands at its current height.
            if (mDropY.IsFinish())
            {
                hp = new Vector2(nextDropX, ownerObject.GetPosition().y);
                if (mJumpTargetPath != null)
                    targetPath = mJumpTargetPath;
                bFinish = true;
            }
            else
            {
                mDropY.Update(onceTime, out nextDropY);
                hp = new Vector2(nextDropX, nextDropY);
                if (mJumpTargetPath != null)
                {
                    // The object has landed once the line's height at the new x is at or above the
                    // new fall height. Example: line at y 50 and nextDropY 48 gives 50 >= 48, so
                    // it lands at 50.
                    if (mJumpTargetPath.Intersect(nextDropX, out hp))
                    {
                        
                        if (hp.y >= nextDropY)
                        {
                            targetPath = mJumpTargetPath;
                            bFinish = true;
                        }
                    }
                    else
                    {
                        LinePath result = null;
                        // When x has moved past the target segment, the segment under x is looked
                        // up within the same walk path, and it becomes the target even if landing
                        // waits until later.
                        if (mJumpTargetPath.mWalkPath.Intersect(nextDropX, out hp, out result))
                        {
                            mJumpTargetPath = result;
                            if (hp.y >= nextDropY)
                            {
                                targetPath = result;
                                bFinish = true;
                            }
                        }
                        else
                        {
                            result = null;
                            // With an explicit target the scene is not searched; if nothing is
                            // found, the object lands at the end point of the last target segment
                            // in its facing direction.
                            if (!mbUseJumpTaregetPath)
                                result = GameScene.Self.FindGroundWalkPath(new Vector3(nextDropX, ownerObject.GetPosition().y, 0), out hp);
                            if (result != null)
                            {
                                mJumpTargetPath = result;
                            }
                            else
                            {
                                hp = mJumpTargetPath.EndPos(mbRight);
                                targetPath = mJumpTargetPath;
                                bFinish = true;
                            }
                        }
                    }
                }
                else
                {
                    // With no target line, the ground found under the current point becomes the
                    // target for the following frames.
                    LinePath nextGround = GameScene.Self.FindGroundWalkPath(new Vector3(nextDropX, ownerObject.GetPosition().y, 0), out hp);
                    if (nextGround != null)
                    {
                        mJumpTargetPath = nextGround;
                    }
                    else
                    {
                        bFinish = true;
                        if (mWalkPathLine != null)
                        {
                            // If the old ground has a point at this x, the object stays where it
                            // is; otherwise it stops at the current fall point.
                            if (!mWalkPathLine.Intersect(nextDropX, out hp))
                                hp = new Vector2(nextDropX, nextDropY);
                            else
                                hp = ownerObject.GetPosition();
                        }
                        else
                            hp = new Vector2(nextDropX, nextDropY);
                        targetPath = null;
                    }

                    
                }

            }

            if (bFinish)
            {
                mJumpState = JumpState.eFinish;
                ownerObject.SetPosition(new Vector3(hp.x, hp.y));
                if (targetPath != null)
                    ownerObject.mWalkGround = targetPath;
                else
                {
                    // Without a landing line, the object snaps to the nearest ground at or above
                    // its position, if there is one.
                    LinePath oldDisablePath = GameScene.Self.FindGroundOrUpNearPath(ownerObject.GetPosition(), out hp);
                    if (oldDisablePath != null)
                    {
                        ownerObject.mWalkGround = oldDisablePath;
                        ownerObject.SetPosition(new Vector3(hp.x, hp.y));
                    }
                }

                // A walk still in progress is re-anchored to the landing ground so that distance
                // is counted from the landing point.
                if(mbMoving)
                {
                    mWalkPathLine = ownerObject.mWalkGround;
                    mStartLen = mWalkPathLine.GetPathLength(ownerObject.GetPosition().x, mbRight);
                }
                
                ownerObject.OnJumpFinish();
                return;
            }
            else
            {
                ownerObject.SetPosition(new Vector3(nextDropX, nextDropY,0));
                ownerObject.OnPositionChanged();
            }
        }
        if (mbMoving)
        {
            // Arrival uses a tolerance of 1 unit. Example: moving right to 300, x 299.5 > 299 ends
            // the move.
            bool bMoveEnd = mbRight ? ownerObject.GetPosition().x > mTargetMovePos.x - 1 : ownerObject.GetPosition().x < mTargetMovePos.x + 1;
            if (bMoveEnd)
            {
                // On the ground the object snaps to the walk path's point at the target x; in the
                // air only x is set, and jump and drop keep control of y.
                if (ownerObject.mWalkGround != null && !IsJumping())
                {
                    Vector2  p;
                    LinePath newWalkPath = ownerObject.mWalkGround.mWalkPath.Hit(mTargetMovePos.x, out p);
                    if (newWalkPath != null)
                    {
                        ownerObject.SetPosition(new Vector3(p.x, p.y));
                        ownerObject.OnPositionChanged();
                    }
                }
                else
                {
                    ownerObject.SetPosition(new Vector3(mTargetMovePos.x, ownerObject.GetPosition().y));
                    ownerObject.OnPositionChanged();
                }

                Stop(ownerObject, false, true);
                return;
            }
            else
            {
                if (IsJumping())
                {
                    // Steps are clamped to the remaining length. Example: speed 100 and onceTime
                    // 0.02 give a step of 2; with 1.5 left the step becomes 1.5 and the move
                    // stops.
                    float useLen = mMoveSpeed * onceTime;
                    bool bFinish = mWalkLength - useLen <= 0;
                    Vector3 curPosition = ownerObject.GetPosition();
                    if (bFinish)
                    {
                        if (mWalkLength - useLen < 0)
                            useLen = mWalkLength;
                        mWalkLength = 0;
                    }
                    else
                    {
                        mWalkLength -= useLen;
                    }
                    curPosition.x += mbRight ? useLen : -useLen;
                    
                    ownerObject.SetPosition(curPosition);
                    ownerObject.OnPositionChanged();

                    if (bFinish)
                    {
                        Stop(ownerObject, false, true);
                    }
                }
                else if (mWalkPathLine != null)
                {
                    float useLen = mMoveSpeed * onceTime;
                    bool bFinish = mWalkLength - useLen <= 0;
                    if (bFinish)
                    {
                        if (mWalkLength - useLen < 0)
                            useLen = mWalkLength;
                        mWalkLength = 0;
                    }
                    else
                    {
                        mWalkLength -= useLen;
                    }
                    // Walk returns false once mStartLen runs past this segment's end; the code
                    // below then handles that case.
                    mStartLen += useLen;
                    Vector2 outPos;
                    bool isConner = false;
                    if (mWalkPathLine.Walk(mStartLen, mbRight, out outPos, out isConner))
                    {
                        if (IsJumping())
                        {
                            outPos.y = ownerObject.GetPosition().y;
                        }
                        ownerObject.SetPosition(new Vector3(outPos.x, outPos.y, 0));
                        ownerObject.OnPositionChanged();

                        if (bFinish)
                        {
                            Stop(ownerObject, false, true);
                        }
                    }
                    else
                    {
                        //这了要判断是否有下降路径，如果没有下降路径就需要找下一个路径，
                        //如果没有找到下一个路径，如果要继续走就开始下降
                        LinePath preLine = mWalkPathLine;
                        Vector2 preEndPos = mWalkPathLine.EndPos(mbRight);
                        if (mbRight)
                            mWalkPathLine = mWalkPathLine.mRight;
                        else
                            mWalkPathLine = mWalkPathLine.mLeft;
                        Vector2 hp = Vector2.zero;
                        if (mWalkPathLine != null)
                        {

                            // The next segment is entered at its start with mStartLen reset to 0,
                            // so any distance walked past the old end in this frame is not carried
                            // over.
                            hp = mWalkPathLine.StartPos(mbRight);
                            mStartLen = 0;
                            ownerObject.mWalkGround = mWalkPathLine;
                            if (IsJumping())
                            {
                                hp.y = ownerObject.GetPosition().y;
                            }
                            ownerObject.SetPosition(new Vector3(hp.x, hp.y, 0));
                            ownerObject.OnPositionChanged();

                            if (bFinish)
                            {
                                Stop(ownerObject, false, true);
                            }
                        }
                        else
                        {
                            if (mbContinuePath)
                            {
                                // The search skips the current ground. The drop uses
                                // mAutoDropSpeed with x speed -1, so x does not animate, and
                                // mbMoving stays set so the walk resumes after landing.
                                LinePath nextGround = GameScene.Self.FindGroundWalkPathExclude(ownerObject.GetPosition(),out hp, ownerObject.mWalkGround);
                                if (nextGround != null)
                                {
                                    ownerObject.mWalkGround = nextGround;
                                    mWalkPathLine = nextGround;
                                    StartDrop(ownerObject, mAutoDropSpeed, mWalkPathLine,-1,0);
                                    return;
                                }
                            }
                            Stop(ownerObject, false, true);
                        }
                    }
                }
            }
        }
    }
}
