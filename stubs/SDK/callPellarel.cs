// Stands in for the Taiwan channel SDK bridge: ready at once, sign-in answers for SDKAccount, payment unpaid.
using UnityEngine;

public class callPellarel : MonoBehaviour
{
    public static callPellarel Self;

    void Awake()
    {
        Self = this;
        MainStart.mbSDKInitOk = true;
    }

    public void login()
    {
        SDKAccount.LoginSucceed();
    }

    public void Pay(long orderID, int goods, float amount)
    {
        SDKAccount.Unpaid("callPellarel", orderID, goods, amount);
    }

    // reports to the channel's statistics, which record nothing here
    public void createrole(string roleName, string roleID)
    {
    }

    public void setserverindex(int serverIndex)
    {
    }

    public void OnPaySuccess(int goodsType)
    {
    }
}
