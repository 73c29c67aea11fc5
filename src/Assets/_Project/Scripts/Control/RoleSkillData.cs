/*
 * Holds the learned skills the server sent. Init replaces the list with one entry per row of
 * SKILL_ID, LEVEL and SLOT.
 */
using System.Collections.Generic;
using DataTable;

/// <summary>
/// 服务器下发的主角技能 (已学会的)
/// </summary>
public class RoleSkillData
{
    public List<SmartSkillData> mSkillList = new List<SmartSkillData>();

    public RoleSkillData()
    {
    }

    public void Init(NiceTable skillTable)
    {
        // Cleared first, so a null table leaves an empty list rather than stale skills.
        mSkillList.Clear();
        if (skillTable == null)
            return;

        foreach (DataRecord record in skillTable.GetAllRecord().Values)
        {
            SmartSkillData skill = new SmartSkillData();
            skill.mId = record.getInt("SKILL_ID");
            skill.mLevel = record.getInt("LEVEL");
            skill.mSlot = record.getInt("SLOT");
            mSkillList.Add(skill);
        }
    }
}
