/*
 * Drives the Spine SkeletonAnimation found on an object's main model, always on track 0. Play
 * subscribes once per AnimationState to its End event. When a track-0 animation ends, a next
 * animation queued by PlayNextAnim is played; otherwise the owner's current AI, if it is not
 * finished, gets OnAnimFinish. Stop and the parameterless Play only disable or enable the
 * component and leave the track as it is.
 */
using UnityEngine;

/// <summary>
/// 对象模型上的 Spine 动画: 播放, 速度, 接着播放的动画; 一个动画播完时通知对象当前的 AI
/// </summary>
public class ObjSpineAnimation : tObjectAnim
{
    public SkeletonAnimation mAnimator;
    private BaseObject mOwner;
    /// <summary>
    /// The state whose End event is subscribed; End events from any other state are ignored.
    /// </summary>
    private Spine.AnimationState mHookedState;
    private bool mbLoop = false;
    /// <summary>
    /// True only during SetAnimation, so an End raised while the old entry is being replaced is not
    /// taken as a finished animation.
    /// </summary>
    private bool mbChanging = false;
    private string mNextAnim = string.Empty;
    private bool mbNextLoop = false;

    public override bool InitAnim(BaseObject baseObj)
    {
        mOwner = baseObj;
        mAnimator = baseObj == null ? null : GameCommon.GetComponentTryChild<SkeletonAnimation>(baseObj.mMainObject, true);
        mNextAnim = string.Empty;
        return mAnimator != null;
    }

    public override bool Play(string animName, bool bLoop)
    {
        if (mAnimator == null || string.IsNullOrEmpty(animName))
        {
            return false;
        }
        Spine.Animation anim = mAnimator.skeleton.data.FindAnimation(animName);
        if (anim == null)
        {
            return false;
        }
        _HookState();
        // Starting a new animation drops any queued next one.
        mNextAnim = string.Empty;
        mbChanging = true;
        mAnimator.state.SetAnimation(0, anim, bLoop);
        mbChanging = false;
        mNowAnimState = animName;
        mbLoop = bLoop;
        return true;
    }

    // 当前动画播完后接着播放
    public override bool PlayNextAnim(string animName, bool bLoop)
    {
        if (mAnimator == null)
        {
            return false;
        }
        if (IsStop())
        {
            // Nothing is playing, so the next animation starts at once instead of waiting for an
            // End.
            return Play(animName, bLoop);
        }
        mNextAnim = animName;
        mbNextLoop = bLoop;
        return true;
    }

    public override bool IsLoop()
    {
        return mbLoop;
    }

    public override bool IsStop()
    {
        return mAnimator == null || mAnimator.state.GetCurrent(0) == null;
    }

    public override void Stop()
    {
        if (mAnimator != null)
        {
            mAnimator.enabled = false;
        }
    }

    public override void Play()
    {
        if (mAnimator != null)
        {
            mAnimator.enabled = true;
        }
    }

    public override void SetSpeed(float speed)
    {
        if (mAnimator != null)
        {
            mAnimator.timeScale = speed;
        }
    }

    public override float GetSpeed()
    {
        return mAnimator == null ? 0 : mAnimator.timeScale;
    }

    public override float GetAnimTime(string animName)
    {
        if (mAnimator == null)
        {
            return 0;
        }
        Spine.Animation anim = mAnimator.skeleton.data.FindAnimation(animName);
        return anim == null ? 0 : anim.Duration;
    }

    private void _HookState()
    {
        Spine.AnimationState state = mAnimator.state;
        // Subscribes again only when the skeleton's state object has changed, so the same state is
        // never hooked twice.
        if (state != mHookedState)
        {
            mHookedState = state;
            state.End += _OnAnimEnd;
        }
    }

    private void _OnAnimEnd(Spine.AnimationState state, int trackIndex)
    {
        if (mbChanging || trackIndex != 0 || state != mHookedState)
        {
            return;
        }
        if (mNextAnim != string.Empty)
        {
            // The queued animation is played through Play, which clears it again.
            Play(mNextAnim, mbNextLoop);
            return;
        }
        if (mOwner != null && mOwner.mCurrentAI != null && !mOwner.mCurrentAI.GetFinished())
        {
            mOwner.mCurrentAI.OnAnimFinish();
        }
    }
}
