/*
 * A mortar shell flies the ParabolaBullet arc, but its AppendBulletCollider adds nothing, so its
 * flight ends through HitGround. MortarPart starts one registered MortarBullet per CreateBullet
 * and logs an error when none is registered.
 */
using UnityEngine;
using DataTable;
using Utility;

public class MortarBullet : ParabolaBullet {
    public override void AppendBulletCollider(float effectScale) {
    }
}

public class MortarPart : BulletSkillPart {
    public MortarPart() {

    }

    public override void CreateBullet(object p) {
        MortarBullet b = Logic.EventCenter.Start("MortarBullet") as MortarBullet;
        if (b != null) {
            b.mSkillPart = this;
            b.DoEvent();
        }
        else {
            LOG.logError("No register Bullet");
        }
    }
}
