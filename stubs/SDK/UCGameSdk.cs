// Stands in for the UC SDK: its answers go to the UCCallbackMessage component, as the native side's messages do;
// the sign-in's session id is SDKAccount's account.
using UnityEngine;

public class UCGameSdk
{
    public static void initSDK(bool debugMode, int logLevel, int gameId, int serverId, int orientation, bool enablePayHistory, bool enableLogout)
    {
        UCCallbackMessage.Self.OnInitSucc();
    }

    public static void login()
    {
        UCCallbackMessage.Self.OnLoginSucc(SDKAccount.Name);
    }

    public static void exitSDK()
    {
        Application.Quit();
    }
}
