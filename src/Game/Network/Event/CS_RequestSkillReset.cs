/*
 * Shows a translated success or failure message for a skill reset reply, chosen only by RESULT,
 * then runs the base response handling.
 */
using Logic;

class CS_RequestSkillReset : tNetEvent
{
    public CS_RequestSkillReset()
    {

    }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE rc = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (rc == ERROR_CODE.ERROR_NONE) {
            UI.ShowTopMessage(GameCommon.Translate("技能重置成功"));
        } else {
            UI.ShowTopMessage(GameCommon.Translate("技能重置失败"));
        }

        base._OnResp(respEvent);
    }
}
