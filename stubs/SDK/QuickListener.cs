// Stands in for the Quick SDK's listener: it takes the SDK's answers (ready, signed in for SDKAccount, signed out)
// and passes on the game's reports (statistics that record nothing) and payments (unpaid).
using UnityEngine;

public class QuickListener : MonoBehaviour
{
    void Awake()
    {
        quicksdk.QuickSDK.getInstance().setListener(this);
        MainStart.mbSDKInitOk = true;
    }

    public void onLoginSuccess()
    {
        SDKAccount.LoginSucceed();
    }

    public void onLogoutSuccess()
    {
        LoginProcess.mQuickSDKUID = string.Empty;
        LoginProcess.mQuickToken = string.Empty;
        GlobalModule.ResetGameData();
    }

    public static void Pay(long orderID, int goods, float amount)
    {
        SDKAccount.Unpaid("QuickSDK", orderID, goods, amount);
    }

    public static void onExit()
    {
        Application.Quit();
    }

    public static void onCreatRole(int serverID, string serverName, int roleID, string roleName, CHAR_GENDER gender, CHAR_PROFESSION profession, long createTime)
    {
    }

    public static void onEnterGame(int serverID, string serverName)
    {
    }

    public static void onUpdateRoleInfo(int serverID, string serverName, int level)
    {
    }
}
