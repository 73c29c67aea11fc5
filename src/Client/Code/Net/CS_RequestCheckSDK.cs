/*
 * Sends the version, the resource MD5, IOS=false and SDK=0 with a 10-second wait; the reply's
 * RESULT is read but not acted on.
 */
using Core;

class CS_RequestCheckSDK : tNetEvent
{
    public override bool _DoEvent()
    {
		set("VER",CommonParam.ClientVer);
        set("RES_MD5",ResourceManager.GetResourcesMD5());
        set("IOS", false);
        set("SDK", 0);
        WaitTime(10f);
        return true;
    }

    public override void _OnResp(Logic.tEvent respEvent)
    {
        LOGIN_INFO tResult = (LOGIN_INFO)(int)respEvent.get("RESULT");
    }
}
