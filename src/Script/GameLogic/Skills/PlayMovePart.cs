/// <summary>
/// 播放移动的部件
/// </summary>
public class PlayMovePart : SkillPart
{
}
