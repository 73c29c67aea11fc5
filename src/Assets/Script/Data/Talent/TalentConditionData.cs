/// <summary>
/// 天赋或转职的一个条件: 某个天赋达到某个等级
/// </summary>
public class TalentConditionData
{
    public int mID;     //天赋ID
    public int mLevel;  //需要达到的等级
}
