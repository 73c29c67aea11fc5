// Stands in for Spine's Unity components (global namespace, as the game names them): SkeletonDataAsset,
// SkeletonRenderer, SkeletonAnimation and the SpineSlot/SpineAttachment attributes. Plain state, nothing drawn.
using System;
using UnityEngine;

public class SkeletonDataAsset : UnityEngine.Object
{
    Spine.SkeletonData mSkeletonData;

    // no skeleton file comes with the views: the data starts empty
    public Spine.SkeletonData GetSkeletonData(bool quiet)
    {
        if (mSkeletonData == null)
            mSkeletonData = new Spine.SkeletonData();
        return mSkeletonData;
    }
}

public class SkeletonRenderer : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public string initialSkinName;
    public bool valid;

    Spine.Skeleton mSkeleton;

    public Spine.Skeleton skeleton
    {
        get
        {
            if (mSkeleton == null)
                Reset();
            return mSkeleton;
        }
    }

    public Spine.Skeleton Skeleton
    {
        get { return skeleton; }
    }

    public virtual void Reset()
    {
        Spine.SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new Spine.SkeletonData();
        mSkeleton = new Spine.Skeleton(data);
        if (!string.IsNullOrEmpty(initialSkinName) && data.FindSkin(initialSkinName) != null)
            mSkeleton.SetSkin(initialSkinName);
    }

    // the mesh is built and drawn by the engine's renderer, which draws nothing here
    public void _LateUpdate()
    {
    }

    public void ReloadShader()
    {
    }
}

public class SkeletonAnimation : SkeletonRenderer
{
    public bool loop;
    public float timeScale = 1;

    Spine.AnimationState mState;
    string mAnimationName;

    public Spine.AnimationState state
    {
        get
        {
            if (mState == null)
                Reset();
            return mState;
        }
    }

    public string AnimationName
    {
        get { return mAnimationName; }
        set
        {
            if (mAnimationName == value)
                return;
            mAnimationName = value;
            if (string.IsNullOrEmpty(value))
                state.ClearTrack(0);
            else
                state.SetAnimation(0, FindAnimation(value), loop);
        }
    }

    // a skeleton that the code names no animation plays the one its art gives it, which the views lack: a blank of no time
    public override void Reset()
    {
        base.Reset();
        mState = new Spine.AnimationState();
        mState.SetAnimation(0, FindAnimation(mAnimationName ?? string.Empty), loop);
    }

    // an animation the (empty) skeleton data lacks plays for no time
    Spine.Animation FindAnimation(string name)
    {
        return skeleton.data.FindAnimation(name) ?? new Spine.Animation(name, 0f);
    }

    void Update()
    {
        state.Update(Time.deltaTime * timeScale);
    }

    // poses the skeleton at once: the plain animations have no timelines to apply
    public void UpdateSkeleton()
    {
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class SpineSlot : Attribute
{
}

// an inspector hint on a field naming an attachment as "skin/slot/attachment"
[AttributeUsage(AttributeTargets.Field)]
public class SpineAttachment : Attribute
{
    public SpineAttachment(bool currentSkinOnly, bool returnAttachmentPath, bool placeholdersOnly, string slotField, string dataField)
    {
    }

    public static Spine.Attachment GetAttachment(string attachmentPath, SkeletonDataAsset skeletonDataAsset)
    {
        string[] path = attachmentPath.Split('/');
        if (path.Length < 3)
            return null;
        Spine.SkeletonData data = skeletonDataAsset.GetSkeletonData(true);
        Spine.Skin skin = data.FindSkin(path[0]);
        return skin != null ? skin.GetAttachment(data.FindSlotIndex(path[1]), path[2]) : null;
    }
}
