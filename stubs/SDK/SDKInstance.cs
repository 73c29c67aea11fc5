// Stands in for the 360 SDK bridge: its answers go to the callbacks the game sets, the sign-in's as the SDK's JSON
// (access_token = SDKAccount's account).
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class SDKInstance
{
    public static readonly SDKInstance instance = new SDKInstance();

    public Action<object[]> initSdkCallBack;
    public Action<object[]> loginCallBack;

    public void initSdk()
    {
        initSdkCallBack(new object[0]);
    }

    public void login()
    {
        Dictionary<string, string> answer = new Dictionary<string, string>();
        answer["access_token"] = SDKAccount.Name;
        loginCallBack(new object[] { JsonMapper.ToObject(JsonSerializer.Serialize(answer)) });
    }

    public void quit()
    {
        Application.Quit();
    }
}
