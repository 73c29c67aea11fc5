/// <summary>
/// 环形子弹
/// </summary>
public class CircleBullet : Bullet
{
}
