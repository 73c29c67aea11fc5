// GUILD_ACTIVE_1 .. GUILD_ACTIVE_4 of GlobalConfig
public enum eGuildActiveDegree
{
	eDegreeD = 1,
	eDegreeC,
	eDegreeB,
	eDegreeA,
	eMax
}
