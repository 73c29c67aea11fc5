/// <summary>
/// 直线子弹部件
/// </summary>
public class LineBulletPart : BulletSkillPart
{
}
