/*
 * Handles the reply to a skill intensify request. On success it passes the response's SKILL_ID to
 * the skill window's evolve handling; otherwise it shows the error code.
 */
using Logic;

class CS_RequestSkillIntensify : tNetEvent
{
    public CS_RequestSkillIntensify()
    {
    }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE rc = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (rc == ERROR_CODE.ERROR_NONE) {
            int skillID = (int)respEvent.get("SKILL_ID");

            RoleSkillWindow window = RoleSkillWindow.Self;
            window.ProcessSkillEvolve(skillID);

        } else {
            UI.ShowTopMessage(rc);
        }
    
    }

}
