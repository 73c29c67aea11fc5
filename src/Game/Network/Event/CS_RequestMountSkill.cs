/*
 * Handles the server reply to a mount-skill request. On success it maps each skill id in SLOT_1 to
 * SLOT_10 to its slot, gives the map to the character data and tells the skill window. On failure
 * it shows the error code.
 */
using System.Collections.Generic;

using Logic;

class CS_RequestMountSkill : tNetEvent
{
    public CS_RequestMountSkill()
    {
        
    }


	public override void _OnResp(tEvent respEvent)
	{
		respEvent.Dump();

		ERROR_CODE rc = (ERROR_CODE)(int)respEvent.get("RESULT");
		if (rc == ERROR_CODE.ERROR_NONE) {
            Dictionary<int, int> slot = new Dictionary<int, int>();

            for (int i = 0; i < 10; ++i) {
                int skillid;
                const string str = "SLOT_";
                
                string key = str + (i+1).ToString();
                // The slot values are read from this request event's own fields, not from
                // respEvent.
                if (get(key, out skillid)) {
                    if (skillid > 0) {
                        // The key is the skill id and the value is the zero-based slot index. Slot
                        // ids of 0 or less count as empty, and a skill id that appears twice would
                        // make Add throw.
                        slot.Add(skillid, i);
                    }
                }
            }

            CharacterGameData.ResetAllSlots(slot);
            RoleSkillWindow.Self.DragSkillSuccess();    //拖拽之后成功告诉窗口，要播放拖拽技能成功而开放的镶嵌点特效

		} else {
            UI.ShowTopMessage(rc);
        }
		
	}

}
