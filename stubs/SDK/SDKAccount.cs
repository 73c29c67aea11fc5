// The SDK stand-ins' one setting and their shared answers. Setting: the environment variable SDK_ACCOUNT names the
// account that every sign-in answers for (unset: the name of the user running the game, as a device's account).
using System;
using UnityEngine;

public static class SDKAccount
{
    public static string Name
    {
        get
        {
            string account = Environment.GetEnvironmentVariable("SDK_ACCOUNT");
            return string.IsNullOrEmpty(account) ? Environment.UserName : account;
        }
    }

    // a channel SDK's login success: its user id is the account, with a fresh session token; then on to the server
    public static void LoginSucceed()
    {
        LoginProcess.mQuickSDKUID = Name;
        LoginProcess.mQuickToken = Guid.NewGuid().ToString("N");
        LoginProcess.CheckLoginSelectLG();
    }

    // no money is taken here: every payment comes back unpaid, and the server never reports the order paid
    public static void Unpaid(string sdk, long orderID, int goods, float amount)
    {
        Debug.Log(string.Format("{0}: payment of order {1} (goods {2}, amount {3}) not made", sdk, orderID, goods, amount));
    }
}
