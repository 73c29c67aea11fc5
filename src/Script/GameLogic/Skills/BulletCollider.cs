/*
 * Passes 2D trigger contacts on a bullet model to its ParabolaBullet, which hits the owner of the
 * first ActiveColliderEvent found on the touched object or its parents. A bullet that is unset or
 * already finished ignores contacts.
 */
using UnityEngine;

/// <summary>
/// 子弹模型上的触发器: 碰到对象 (模型上的 ActiveColliderEvent) 时子弹打中它
/// </summary>
public class BulletCollider : MonoBehaviour
{
    public ParabolaBullet mOwnerBullet;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (mOwnerBullet == null || mOwnerBullet.GetFinished())
        {
            return;
        }
        ActiveColliderEvent target = other.gameObject.GetComponentInParent<ActiveColliderEvent>();
        if (target != null && target.mOwner != null)
        {
            mOwnerBullet.Hit(target.mOwner);
        }
    }
}
