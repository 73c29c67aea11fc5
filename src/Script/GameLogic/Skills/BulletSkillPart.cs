/// <summary>
/// 子弹部件: 到放特效的时候发射子弹 (子弹用部件的 EFFECT 作模型), 子弹打中目标时由本部件计算伤害
/// </summary>
public class BulletSkillPart : SkillPart
{
    public override void _PlayAttackEffect()
    {
        CreateBullet(null);
    }

    public virtual void CreateBullet(object p)
    {
        // The event center builds the bullet from its "Bullet" registration. A null result is only
        // logged, and no bullet is fired.
        Bullet b = Logic.EventCenter.Start("Bullet") as Bullet;
        if (b != null)
        {
            // The part is attached before DoEvent starts the bullet.
            b.mSkillPart = this;
            b.DoEvent();
        }
        else
        {
            LOG.logError("No register Bullet");
        }
    }
}
