// Stands in for the Ali channel SDK bridge (iOS): ready at once, sign-in answers for SDKAccount, payment unpaid.
using UnityEngine;

public class callAndIOS : MonoBehaviour
{
    public static callAndIOS Self;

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
        SDKAccount.Unpaid("callAndIOS", orderID, goods, amount);
    }
}
