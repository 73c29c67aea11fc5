/// <summary>
/// Spine 动画特效: 模型上的 SkeletonAnimation 播放配置的动作 (ANIMATION, LOOP)
/// </summary>
public class SpineEffect : BaseEffect
{
    public override bool _DoEvent()
    {
        bool ret = base._DoEvent();
        // Searches the effect's node and its children; an empty ANIMATION leaves the current
        // animation as it is, and the base result is returned either way.
        SkeletonAnimation anim = GameCommon.GetComponentTryChild<SkeletonAnimation>(mMainNode, true);
        string animName = (string)mConfig["ANIMATION"];
        if (anim != null && animName != string.Empty)
        {
            anim.loop = (bool)mConfig["LOOP"];
            anim.AnimationName = animName;
        }
        return ret;
    }
}
