/*
 * Reports Unity's game clock as the event manager's current time, and turns server second counts
 * into DateTime values.
 */
using System;
using Logic;

internal class GameTimeManager : TimeEventManager
{
    public static readonly System.DateTime BasicTime = new System.DateTime(1970, 1, 1);

    protected float mLastTime = UnityEngine.Time.time;

    public GameTimeManager()
    {

    }

    public override float GetNowTime()
    {
        return UnityEngine.Time.time;
    }

    /// <summary>
    /// 检查服务器时间
    /// </summary>
    /// <param name="seconds">服务器时间（秒）</param>
    public static DateTime CheckServerTime(ulong seconds)
    {
        // Counts from 1970-01-01, so 86400 gives 1970-01-02; a result past DateTime.MaxValue
        // throws.
        return BasicTime.AddSeconds(seconds);
    }
}
