/*
 * Holds shared drop tuning read from the global config. Every ItemDropObject reads these values in
 * Init and Start, so InitValue must run before any drop is created. Until then every field is
 * zero.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class DropValuePool
{
    public static DropValuePool Self = new DropValuePool();

    public float mDropMinX;

    public float mDropMaxX;

    /// <summary>
    /// Delay before a drop can be pulled. ItemDropObject compares it against time summed from
    /// Update's onceTime.
    /// </summary>
    public float mStayTime;

    /// <summary>
    /// Pull radius: after the stay time, a player closer than this draws the drop toward them.
    /// </summary>
    public float mDistance1;

    /// <summary>
    /// Pickup radius: once the drop moves within this of the player, it dies.
    /// </summary>
    public float mDistance2;

    public float mDropTotalTime;

    public float mDropSinCurveHeight;

    public float mDropUpSpeed;

    public float mDropDirectSpeed;

    public float mDropUpAccelerationSpeed;

    public void InitValue()
    {
        this.mDropMinX = (float)DataCenter.mGlobalConfig.GetData("DropMinX", "VALUE");
        this.mDropMaxX = (float)DataCenter.mGlobalConfig.GetData("DropMaxX", "VALUE");
        this.mStayTime = (float)DataCenter.mGlobalConfig.GetData("DropStayTime", "VALUE");
        this.mDistance1 = (float)DataCenter.mGlobalConfig.GetData("DropDistance1", "VALUE");
        this.mDistance2 = (float)DataCenter.mGlobalConfig.GetData("DropDistance2", "VALUE");
        this.mDropTotalTime = (float)DataCenter.mGlobalConfig.GetData("DropTotalTime", "VALUE");
        this.mDropSinCurveHeight = (float)DataCenter.mGlobalConfig.GetData("DropSinCurveHeight", "VALUE");
        this.mDropUpSpeed = (float)DataCenter.mGlobalConfig.GetData("DropUpSpeed", "VALUE");
        this.mDropDirectSpeed = (float)DataCenter.mGlobalConfig.GetData("DropDirectSpeed", "VALUE");
        this.mDropUpAccelerationSpeed = (float)DataCenter.mGlobalConfig.GetData("DropUpAccelerationSpeed", "VALUE");
    }
}
