/*
 * Opens the direction-hint window and loops the effect animation matching mGoDir on the dir_sprite
 * child; a direction not listed closes the window at once.
 */
using UnityEngine;
public class GoDirWindow: tWindow
{
	public eGoDirection mGoDir;
	public override void OnOpen ()
	{
		bool mFilpX = true;
		int mAngle = 0;
		string mAniName = string.Empty;
		switch (mGoDir)
		{
		case eGoDirection.eGoLeft:
			mFilpX = true;
			mAngle = 180;
			mAniName = "eff_go_l";
			break;
		case eGoDirection.eGoRight:
			mFilpX = false;
			mAngle = 0;
			mAniName = "eff_go_r";
			break;
		// The up variants share eff_go_s and the down variants share eff_go_x, whichever side they
		// start from.
		case eGoDirection.eLeftGoUp:
			mFilpX = true;
			mAngle = 90;
			mAniName = "eff_go_s";
			break;
		case eGoDirection.eLeftGoDown:
			mFilpX = true;
			mAngle = 270;
			mAniName = "eff_go_x";
			break;
		case eGoDirection.eRightGoUp:
			mFilpX = false;
			mAngle = 90;
			mAniName = "eff_go_s";
			break;
		case eGoDirection.eRightGoDown:
			mFilpX = false;
			mAngle = 270;
			mAniName = "eff_go_x";
			break;
		default:
			Close();
			return;
		}
		GameObject mEffectObj = GetSub("dir_sprite");
		if(mEffectObj!=null)
		{
			SkeletonAnimation mEffectAnim = GameCommon.GetComponentTryChild<SkeletonAnimation>(mEffectObj, true);
			if(mEffectAnim !=null)
			{
				mEffectAnim.loop = true;
				// Setting a name the skeleton does not have can throw; the error is logged and the
				// window stays open.
				try {
				    mEffectAnim.AnimationName = mAniName;
                } catch { LOG.logError("No exist anim >" + mAniName); }
			}
		}
	}
}
