/*
 * Moves the owner along a sine-curve arc in x, then settles its y onto the walk path found at the
 * end x. Start must be called first to set up both the arc and the drop. Update drives the arc
 * first; once the arc reports done, it drives the y value until that also reports done, then calls
 * Finish.
 */
using UnityEngine;

public class AI_Parabola : ObjectAI
{
    private float mCurrentTime;

    private SinCurveWave mSinCurveWave = new SinCurveWave();
    private DropValue mYValue = new DropValue();

    public AI_Parabola()
    {
    }

    public override void InitData()
    {
        base.InitData();
        mCurrentTime = 0f;
    }

    public override bool _DoEvent()
    {
        mCurrentTime = 0f;
        StartUpdate();
        return true;
    }

    public void Start(float endX,float totalTime,float height)
    {
        mSinCurveWave.Start(totalTime, new Vector2(GetOwner().GetPosition().x, GetOwner().GetPosition().y), new Vector2(endX, GetOwner().GetPosition().y), height);
        float endWalkPathY = GetOwner().GetPosition().y;
        Vector2 outPoint = new Vector2();
        // The end height is looked up first on the path near the owner, then on the ground walk
        // path at endX. If neither hits, y stays at the start height.
        LinePath linePath = GameScene.Self.FindGroundOrUpNearPath(new Vector2(GetOwner().GetPosition().x, endWalkPathY), out outPoint);
        if (linePath != null && linePath.mWalkPath.Hit(endX, out outPoint) != null)
        {
            endWalkPathY = outPoint.y;
        }
        else
        {
            if (GameScene.Self.FindGroundWalkPath(new Vector3(endX, endWalkPathY,0), out outPoint) != null)
            {
                endWalkPathY = outPoint.y;
            }
        }

        // Drop speed matches the arc's horizontal speed: 300 units over 1.5 s gives 200 per
        // second, and Abs keeps it positive for leftward arcs.
        float speed = (endX - GetOwner().GetPosition().x) / totalTime;
        speed = Mathf.Abs(speed);
        mYValue.StartBySpeed(GetOwner().GetPosition().y, endWalkPathY, speed);
    }

    public override bool Update(float secondTime)
    {
        if (GetOwner().IsDead())
        {
            return false;
        }

        if (GetFinished())
        {
            return false;
        }

        Vector2 vector = new Vector2();
        if (!mSinCurveWave.Update(secondTime, out vector))
        {
            GetOwner().SetPosition(new Vector3(vector.x, vector.y, 0));
        }
        else
        {
            float y = GetOwner().GetPosition().y;

            // While the drop is still running, x stays at the arc's final x and only y changes.
            if (!mYValue.Update(secondTime,out y))
            {
                GetOwner().SetPosition(new Vector3(vector.x, y, 0));
            }
            else
            {
                Finish();
                return false;
            }
        }

        return true;
    }
}
