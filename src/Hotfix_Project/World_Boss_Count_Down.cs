/*
 * Countdown event that, every mUpdateInterval seconds, decrements mCountDownTime and passes the
 * new value to a named Lua function on a named window. It finishes once that window is closed.
 */
using UnityEngine;

public class World_Boss_Count_Down : Logic.CEvent
{
    int mCountDownTime;
    string mLuaWindowName = string.Empty;
    string mLuaFunctionName = string.Empty;
    float mUpdateInterval;
    float mLastShowTime;

    public World_Boss_Count_Down()
    {
    }

    void ShowCountDown()
    {
        LuaWindow window = UI.GetWindow(mLuaWindowName) as LuaWindow;
        if (window != null)
        {
            // A missing window skips the call without finishing; a closed one finishes the
            // countdown.
            if (window.IsOpen())
            {
                window.RunLuaFun(mLuaFunctionName, mCountDownTime);
            }
            else
            {
                Finish();
            }
        }
    }

    void StartCountDown()
    {
        StartUpdate();
    }

    public void Start(string winName, string functionName, int countDownTime, float updateInterval)
    {
        this.mLuaWindowName = winName;
        this.mLuaFunctionName = functionName;
        this.mCountDownTime = countDownTime;
        this.mUpdateInterval = updateInterval;

        // With no function name or a non-positive count, the parameters are stored but updates
        // never start.
        if (string.IsNullOrEmpty(mLuaFunctionName))
        {
            return;
        }
        if(mCountDownTime <= 0)
        {
            return;
        }

        StartCountDown();
    }

    public override bool Update(float d)
    {
        // Returning false at zero ends the updates.
        if (mCountDownTime <= 0)
        {
            return false;
        }
        // Starting with count 3 and interval 1, the window receives 2, then 1, then 0, one per
        // elapsed second. mLastShowTime starts at 0, so the first tick comes as soon as game time
        // reaches the interval.
        if (Time.time >= this.mLastShowTime + mUpdateInterval)
        {
            mLastShowTime = Time.time;
            mCountDownTime -= 1;
            ShowCountDown();
        }
        return true;
    }
}
