/*
 * Throws the owner along a sine-curve arc to a random x distance in the player character's facing
 * direction, using drop settings from global config. It finishes when the curve reports done.
 */
using UnityEngine;

public class AI_SinCurveWave : ObjectAI
{
    private SinCurveWave mSinCurveWave = new SinCurveWave();

    public AI_SinCurveWave()
    {
    }

    public override void InitData()
    {
        base.InitData();
        mSinCurveWave = new SinCurveWave();
    }

    public override bool _DoEvent()
    {
        float randomX = UnityEngine.Random.Range((int)DataCenter.mGlobalConfig.GetData("DropMinX", "VALUE"), (int)DataCenter.mGlobalConfig.GetData("DropMaxX", "VALUE"));
        // The distance is a random integer from DropMinX up to, but not including, DropMaxX,
        // scaled by the player's facing x.
        float endX = GetOwner().GetPosition().x + Character.Self.GetDirection().x * randomX;

        mSinCurveWave.Start((float)DataCenter.mGlobalConfig.GetData("DropTotalTime", "VALUE"), new Vector2(GetOwner().GetPosition().x, GetOwner().GetPosition().y), new Vector2(endX, GetOwner().GetPosition().y), (float)DataCenter.mGlobalConfig.GetData("DropSinCurveHeight", "VALUE"));
        StartUpdate();
        return true;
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
        // SinCurveWave.Update returns false while the arc is still running.
        if (!mSinCurveWave.Update(secondTime, out vector))
        {
            GetOwner().SetPosition(new Vector3(vector.x, vector.y, 0));
        }
        else
        {
            Finish();

            return false;
        }

        return true;
    }
}
