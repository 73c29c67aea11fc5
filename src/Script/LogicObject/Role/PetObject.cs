/*
 * Pet that follows a RoleObject owner and moves at the owner's speed when one is set. Its overhead
 * label reads "Lv.N name"; the label is created once and later only has its text rewritten. No
 * label is shown for UI pets, pets without a model, models on the UI layer, or empty names. Its AI
 * is Node_PetAINode.
 */
using UnityEngine;

/// <summary>
/// 宠物: 跟随主人的角色对象, 配置来自宠物表
/// </summary>
public class PetObject : ActiveObject
{
    public string mGreeting = string.Empty;
    public bool mbIsUI = false;
    protected RoleObject mOwner = null;

    public PetObject()
    {
    }

    public void SetOwner(RoleObject owner)
    {
        mOwner = owner;
    }

    public RoleObject GetOwner()
    {
        return mOwner;
    }

    // 宠物跟着主人走, 和主人一样快
    public override float GetMoveSpeed()
    {
        return mOwner != null ? mOwner.GetMoveSpeed() : base.GetMoveSpeed();
    }

    public void SetPetLevel(int level)
    {
        mLevel = level;
        // Changes nothing until ShowTitleAndName has created mTitleAndName.
        SetNameInfo();
    }

    // 名字变化后刷新头顶名字
    public void SetNameInfo()
    {
        if (mTitleAndName != null)
        {
            // Level 12 with name X gives "Lv.12 X".
            mTitleAndName.mName = string.Format("Lv.{0} ", mLevel) + mName;
            mTitleAndName.SetNameInfo();
        }
    }

    public override void ShowTitleAndName()
    {
        if (mbIsUI || mMainObject == null || mMainObject.layer == CommonParam.UILayer || string.IsNullOrEmpty(mName))
        {
            return;
        }

        if (mTitleAndName == null)
        {
            base.ShowTitleAndName();
            if (mTitleAndName != null)
            {
                mTitleAndName.mName = string.Format("Lv.{0} ", mLevel) + mName;
                mTitleAndName.Start(this);
            }
        }
        else
        {
            SetNameInfo();
        }
    }

    protected override AINode StartAI()
    {
        // Any current AI is stopped before the pet node is started and run. A null node is
        // returned as is.
        StopAI();
        AINode node = StartAINode("Node_PetAINode");
        if (node != null)
        {
            node.Run();
        }
        return node;
    }
}
