/// <summary>
/// 子弹
/// </summary>
public class Bullet : ParabolaBullet
{
}
