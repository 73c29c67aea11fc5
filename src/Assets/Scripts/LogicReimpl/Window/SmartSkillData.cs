/// <summary>
/// 服务器下发的一个已学会的技能: 技能ID, 等级, 技能槽
/// </summary>
public class SmartSkillData
{
    public int mId;
    public int mLevel;
    public int mSlot;
}
