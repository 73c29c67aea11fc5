/*
 * Handles a failed game-server connect by showing the address and handing over to
 * LoginGameServerEvent.OnConnectFail.
 */
using Logic;
using UnityEngine;

public class Net_ConnectGSFailEvent : Logic.CEvent
{
    public override bool _DoEvent()
    {
        string ip = (string)get("IP");
        int port = (int)get("PORT");
        GameCommon.ShowDebugInfo(0.1f, 0.3f, "ERROR: NET connect game server fail > " + ip + ":" + port.ToString());
        LoginGameServerEvent.OnConnectFail();
        return true;
    }
}
