/*
 * Three events tint the mesh materials of an ActiveObject's Spine skeleton: a short reddish flash
 * on a hit, an alpha fade before the object is hidden, and a yellow and orange blink that lasts
 * while the owner has super armor. Each one looks for the SkeletonAnimation under
 * mOwner.mMainObject, keeps that renderer's MeshRenderer in a field, and puts the colours back
 * from that field in _OnFinish. If the owner, the animation or the renderer is missing, the flash
 * and the fade call Finish at once, while the super-armor blink only returns true and never starts
 * updating.
 */
using UnityEngine;
using Logic;

public class TM_ApplyHitEffect : CEvent
{
    public ActiveObject mOwner = null;

    MeshRenderer mMeshRenderer;

    //初始化
    public override bool _DoEvent()
    {
        if (mOwner != null)
        {
            SkeletonAnimation ma = GameCommon.GetComponentTryChild<SkeletonAnimation>(mOwner.mMainObject, true);
            if (ma != null)
            {
                MeshRenderer meshRenderer = GameCommon.GetComponentTryChild<MeshRenderer>(ma.gameObject, true);
                if (meshRenderer != null)
                {
                    mMeshRenderer = meshRenderer;
                    foreach (var m in meshRenderer.materials)
                    {
                        //保存透明度
                        float a = m.color.a;
                        // Only RGB is changed and the current alpha is kept, so a half-faded
                        // object is not made opaque by a hit.
                        m.color = new Color(1, 0.3f, 0.3f, a);
                    }
                    // Returns without calling Finish, so the tint stays on the materials until
                    // _OnTimeOver ends the event.
                    WaitTime(0.2f);
                    return true;
                }
            }
        }

        Finish();

        return true;
    }

    public override void _OnTimeOver()
    {
        Finish();
    }

    public override bool _OnFinish()
    {
        MeshRenderer meshRenderer = mMeshRenderer;
        if(meshRenderer != null)
        {
            foreach(var m in meshRenderer.materials)
            {
                // Sets RGB to white rather than to any colour the material had before the flash;
                // alpha is kept.
                float a = m.color.a;
                //保存透明度，恢复为白色
                m.color = new Color(1, 1, 1, a);
            }
        }

        return true;
    }
}

public class TM_ObjectFadeout : CEvent
{
    public ActiveObject mOwner = null;
    MeshRenderer mMeshRenderer;
    float mNowTime = 0;
    float mAllTime = 1.5f;

    public override bool _DoEvent()
    {
        if(mOwner != null)
        {
            SkeletonAnimation ma = GameCommon.GetComponentTryChild<SkeletonAnimation>(mOwner.mMainObject, true);
            if (ma != null)
            {
                // Unlike the other two events, this one reads the MeshRenderer only from the
                // animation's own GameObject, not from its children.
                MeshRenderer meshRenderer = ma.GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                {
                    mMeshRenderer = meshRenderer;

                    // The countdown starts from the full 1.5 s, so the first Update gives an alpha
                    // close to 1.
                    mNowTime = mAllTime;
                    this.StartUpdate();
                    WaitTime(mAllTime);
                    return true;
                }
            }
        }

        Finish();

        return true;
    }

    public override bool Update(float secondTime)
    {
        mNowTime -= secondTime;
        if(mNowTime <= 0)
        {
            // Clamping keeps alpha from going below 0 when the last frame step overshoots.
            mNowTime = 0;
        }

        // Alpha is the fraction of time left; for example, after 0.75 s of the 1.5 s, per is 0.5.
        float per = mNowTime / mAllTime;

        if(mMeshRenderer != null)
        {
            foreach(var m in mMeshRenderer.materials)
            {
                Color color = m.color;
                m.color = new Color(color.r, color.g, color.b, per);
            }
        }

        return true;
    }

    public override void _OnTimeOver()
    {
        Finish();
    }

    public override bool _OnFinish()
    {
        if(mMeshRenderer != null)
        {
            foreach(var m in mMeshRenderer.materials)
            {
                Color color = m.color;
                // Alpha goes back to 1 before SetVisible(false), so the object is hidden and its
                // materials are not left transparent for later reuse.
                m.color = new Color(color.r, color.g, color.b, 1.0f);
            }
        }

        if(mOwner != null)
        {
            mOwner.SetVisible(false);
        }

        return true;
    }
}

public class TM_SuperArmorShowEffect : CEvent
{
    public ActiveObject mOwner = null;

    MeshRenderer mMeshRenderer;

    bool mbIsStart;
    float mTime;

    Color mStartColor = new Color(1, 1, 0);
    Color mEndColor = new Color(1, 0.5f, 0);

    //初始化
    public override bool _DoEvent()
    {
        if (mOwner != null)
        {
            SkeletonAnimation ma = GameCommon.GetComponentTryChild<SkeletonAnimation>(mOwner.mMainObject, true);
            if (ma != null)
            {
                MeshRenderer meshRenderer = GameCommon.GetComponentTryChild<MeshRenderer>(ma.gameObject, true);
                if (meshRenderer != null)
                {
                    mMeshRenderer = meshRenderer;
                    // The blink starts on yellow, and mbIsStart records that the start colour is
                    // the one showing.
                    SetColor(mStartColor);
                    mbIsStart = true;
                    mTime = 0;
                    StartUpdate();
                }
            }
        }

        return true;
    }

    public void SetColor(Color c)
    {
        if(mMeshRenderer != null)
        {
            foreach(var m in mMeshRenderer.materials)
            {
                float a = m.color.a;
                // c is a struct copy, so giving it each material's alpha does not change the
                // caller's colour.
                c.a = a;
                m.color = c;
            }
        }
    }

    public override bool Update(float t)
    {
        // The blink ends itself once the owner is gone or no longer has super armor; false is
        // returned after Finish.
        if (mOwner == null || !mOwner.IsSuperArmor())
        {
            Finish();
            return false;
        }

        mTime += t;
        if (mTime < 0.1f)
        {
            return true;
        }
        // The timer is reset to 0 instead of having 0.1 subtracted, so any time past 0.1 s is
        // dropped and the blink can run slightly slower than 0.1 s per step.
        mTime = 0;

        mbIsStart = !mbIsStart;
        SetColor(mbIsStart ? mStartColor : mEndColor);

        return true;
    }

    public override bool _OnFinish()
    {
        if (mMeshRenderer != null)
        {
            SetColor(Color.white);
        }

        return true;
    }
}
