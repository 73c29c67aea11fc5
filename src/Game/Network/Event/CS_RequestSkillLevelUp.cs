/*
 * Handles the reply to a skill level-up request. On success it raises the cached level of the
 * SKILL_ID skill, capped at its maximum, and refreshes the skill window if it is open.
 */
using Logic;

class CS_RequestSkillLevelUp : tNetEvent
{
    public CS_RequestSkillLevelUp()
    {
    }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE rc = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (rc == ERROR_CODE.ERROR_NONE) {

            // SKILL_ID is read from this request event, not from respEvent.
            int skillID = (int)get("SKILL_ID");


            SingleSkillDatas sd = null;

            // An id missing from mPerOpenWinData skips both the level change and the window
            // update.
            if (CharacterGameData.mPerOpenWinData.TryGetValue(skillID, out sd)) {
                if (sd.mLevel < sd.mMaxLevel) {
                    sd.mLevel++;
                }

                if (RoleSkillWindow.Self.IsOpen()) {
                    RoleSkillWindow.Self.ProcessSkillUpgrade(rc);
                }
            }

        } else {
            UI.ShowTopMessage(rc);

        }

    }

}
