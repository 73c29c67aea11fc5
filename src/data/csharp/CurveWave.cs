/*
 * Moves a point toward a target along an arc. The upward speed fades to nothing over time, the
 * speed toward the target keeps growing, and a step that would reach or pass the target lands
 * exactly on it. Start resets the clock, and each later Update advances it by one frame.
 */
using UnityEngine;

/// <summary>
/// 飞向目标的弧线: 先带一个向上的速度(逐渐消失), 朝目标的速度逐渐加快, 不越过目标
/// </summary>
public class CurveWave
{
    private float mUpSpeed = 0;
    private float mDirectSpeed = 0;
    private float mAccelerate = 0;
    private float mNowTime = 0;

    public void Start(float upSpeed, float directSpeed, float accelerate)
    {
        mUpSpeed = upSpeed;
        mDirectSpeed = directSpeed;
        mAccelerate = accelerate;
        mNowTime = 0;
    }

    public void Update(float secondTime, Vector3 nowPos, Vector3 toTarget, out Vector3 resultPos)
    {
        mNowTime += secondTime;
        // With accelerate 2, the upward factor is 0.5 at 0.25 s and stays 0 from 0.5 s on, while
        // the direct speed has doubled by 0.5 s.
        float upSpeed = mUpSpeed * Mathf.Max(0, 1 - mAccelerate * mNowTime);
        float directSpeed = mDirectSpeed * (1 + mAccelerate * mNowTime);
        Vector3 move = toTarget.normalized * directSpeed * secondTime;
        // Only the step toward the target is checked, before the upward part is added, so the arc
        // never pushes the point past the target.
        if (move.sqrMagnitude >= toTarget.sqrMagnitude)
        {
            resultPos = nowPos + toTarget;
            return;
        }
        move.y += upSpeed * secondTime;
        resultPos = nowPos + move;
    }
}
