// the first chapter of each kind of stage
public enum eStageType
{
	eNone,
	eCommon = 1,
	eElite = 101,
	eHero = 201
}
