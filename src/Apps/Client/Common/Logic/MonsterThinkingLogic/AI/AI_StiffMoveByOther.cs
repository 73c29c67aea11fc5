/*
 * A hit-stiffness AI that only plays the hit animation. Its position and finish hooks return true
 * with no other work, and Update returns false.
 */
using UnityEngine;

public class AI_StiffMoveByOther : AI_HitFlyStiff
{
	public BaseObject mOther;
	public override bool _DoEvent ()
	{
		GetOwner().PlayHitAnim(false, true, false);
		return true;
	}
	
	public override bool OnChangePosition(ref Vector3 pos , Vector3 mPosition)
	{
		return true;
	}
	
	public override bool Update(float secondTime)
	{
		return false;
	}
	
	public override bool _OnFinish ()
	{
		return true;
	}
}
