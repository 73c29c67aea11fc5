/*
 * Ends a skill on notice: looks up the object by ID and finishes its current AI only when that AI
 * is a Skill whose mIndexID equals SKILL_INDEX, so a break carrying another index leaves the
 * current skill running.
 */
using Logic;

public class SC_BreakSkill : Logic.CEvent
{
    public SC_BreakSkill()
    { 
          
    }

    /// <summary>
    // 对象ID	int
    // 技能索引ID	
    /// </summary>
    public override bool _DoEvent()
    {
        ActiveObject pObj = ObjectManager.Self.GetObject((int)get("ID")) as ActiveObject;
        if (pObj != null)
        {
            ulong nIndex = (ulong)get("SKILL_INDEX");

            Skill pAI = pObj.mCurrentAI as Skill;
            if (pAI != null && pAI.mIndexID == nIndex)
            {
                pAI.Finish();
            }
        }

        return true;
    }
};
