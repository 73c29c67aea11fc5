/*
 * Handles the skill list reply by loading the SKILL_DATA table into the character's skill store,
 * then rebuilding the skill list from it.
 */
using Logic;

class CS_RequestSkillList : tNetEvent
{
    public CS_RequestSkillList()
    {
    
    }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        ERROR_CODE rc = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (rc == ERROR_CODE.ERROR_NONE) {
            DataTable.NiceTable nt = respEvent.getTable("SKILL_DATA");
            // A missing table skips both steps without any message.
            if (nt != null) {

                CharacterGameData.Self.mRoleSkill.Init(nt);
                CharacterGameData.Self.InitSkillList();
            }


        } else {
            UI.ShowTopMessage(rc);
        }

        // The base handling runs after both the success branch and the failure branch.
        base._OnResp(respEvent);
    }
}
