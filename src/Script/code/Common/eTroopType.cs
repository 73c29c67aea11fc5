/// <summary>
/// Six values numbered 0 through 5, starting with eStage.
/// </summary>
public enum eTroopType
{
	eStage,
	eEliteStage,
	eHeroStage,
	eWaiZhuan,
	eActivety,
	eGuild
}
