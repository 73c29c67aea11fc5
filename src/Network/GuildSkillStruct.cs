/// <summary>
/// 行会的一个技能: 技能ID和它当前等级的配置ID (GuildSkills 表)
/// </summary>
public struct GuildSkillStruct
{
	/// <summary>
	/// mConfigID is the GuildSkills row of the current level, not the skill ID.
	/// </summary>
	public int mID;
	public int mConfigID;
}
