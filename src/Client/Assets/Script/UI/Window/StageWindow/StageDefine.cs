/// <summary>
/// First chapter index of each stage kind, taken from eStageType: 1, 101, 201.
/// </summary>
public static class StageDefine
{
	public const int CommonChapterBeginIndex = (int)eStageType.eCommon;
	public const int EliteChapterBeginIndex = (int)eStageType.eElite;
	public const int HeroChapterBeginIndex = (int)eStageType.eHero;
}
