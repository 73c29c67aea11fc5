/*
 * When a connection closes, shows a debug line with the address; 3 seconds later it times out the
 * last sent event, or restarts the game if there is none.
 */
using Logic;
using UnityEngine;

public class Net_CloseEvent : Logic.CEvent
{
    public override bool _DoEvent()
    {
        string ip = (string)get("IP");
        int port = (int)get("PORT");
        GameCommon.ShowDebugInfo(0.1f, 0.3f, "WARN: NET close > " + ip + ":" + port.ToString());
        WaitTime(3.0f);
        return true;
    }

    public override void _OnTimeOver()
    {
        if (Net.mLastSendEvent != null)
        {
            Net.mLastSendEvent.DoOverTime();
        }
        else
        {
            LOG.logWarn("Net_CloseEvent over time, then restart game");
            GlobalModule.RestartGame();
        }
    }
}
