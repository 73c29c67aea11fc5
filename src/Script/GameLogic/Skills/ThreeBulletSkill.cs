/// <summary>
/// 三发子弹技能
/// </summary>
public class ThreeBulletSkill : BaseSkill
{
}
