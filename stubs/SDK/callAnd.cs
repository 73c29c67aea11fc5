// Stands in for the Ali channel SDK bridge (Android): ready at once, sign-in answers for SDKAccount, payment unpaid.
using UnityEngine;

public class callAnd : MonoBehaviour
{
    public static callAnd Self;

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
        SDKAccount.Unpaid("callAnd", orderID, goods, amount);
    }

    public void exit()
    {
        Application.Quit();
    }
}
