// Stands in for the UC SDK's message receiver: SDK ready -> the game's server check, signed in -> the game's UC login.
using UnityEngine;

public class UCCallbackMessage : MonoBehaviour
{
    public static UCCallbackMessage Self;

    void Awake()
    {
        Self = this;
    }

    public void OnInitSucc()
    {
        MainStart.mbSDKInitOk = true;
        MainStart.Instance.CheckStartConnectServer();
    }

    public void OnLoginSucc(string sid)
    {
        MainStart.Instance.OnUCLoginSucceed(sid);
    }
}
