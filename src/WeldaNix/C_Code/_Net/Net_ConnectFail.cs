/*
 * Handles a failed connect by showing the address, then clearing the stored game-server address
 * and restarting through OnConnectLoginFail.
 */
using Logic;
using UnityEngine;

public class Net_ConnectFailEvent : Logic.CEvent
{
    public override bool _DoEvent()
    {
        string ip = (string)get("IP");
        int port = (int)get("PORT");
        GameCommon.ShowDebugInfo(0.1f, 0.3f, "ERROR: NET connect fail > " + ip + ":" + port.ToString());
        LoginGameServerEvent.OnConnectLoginFail();
        return true;
    }
}
