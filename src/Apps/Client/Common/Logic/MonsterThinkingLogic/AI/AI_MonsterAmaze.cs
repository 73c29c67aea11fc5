/*
 * Plays a monster's startled reaction as a timed AI event. On a GameMonster owner it first starts
 * battle. It then stops movement, moves the owner to the event's POS_X/POS_Y, and applies the PATH
 * and RIGHT values only when they are set. It plays the "shock" animation with the configured
 * shock effect and waits; _OnTimeOver ends the event when that wait expires.
 */
using UnityEngine;

public class AI_MonsterAmaze : ObjectAI
{
	public override bool _DoEvent ()
	{
		GameMonster m = GetOwner() as GameMonster;
		if(m!= null)
		{
			m.OnBattleStart();
		}
		
		GetOwner().StopMove(false , false);
		
		GetOwner().SetPositionByServer(new Vector3((float)get("POS_X"), (float)get("POS_Y")));
		int pathID = (int)get("PATH");
		if(pathID > 0)
			GetActive().ResetWalkPath(pathID , false);
		int right = (int)get("RIGHT");
		if(right != 0)
			GetOwner().SetDirection(right, false);
		
		GetOwner().ImmPlayAnim("shock", false);
		
		int effectID = (int)DataCenter.mGlobalConfig.GetData("SHOCK_EFFECT", "VALUE");
		BaseEffect effect = GetOwner().PlayEffect(effectID, null);
		if(effect != null)
		{
			float scale = (float)DataCenter.mGlobalConfig.GetData("SHOCK_EFFECT_SCALE", "VALUE");
			if(scale > 0.001f)
				effect.Scale(scale);
			
			SpineEffect spe = effect as SpineEffect;
			if(spe != null)
			{
				// Puts the spine effect 60 units above the body top, measured from the owner's
				// position, and Update(0) applies the new location at once.
				spe.mLocation.mPosition = new Vector3(0 , GetOwner().GetBodyTopPos().y - GetOwner().GetPosition().y + 60 , 0);
				spe.Update(0);
			}
		}
		
		// The duration falls back in order: event TIME, then the AMAZE_TIME config, then 3
		// seconds. Values under 0.001 count as unset, so TIME 0 and AMAZE_TIME 0 give 3.0.
		float stiffTime = (float)get("TIME");
		if(stiffTime < 0.001f)
			stiffTime = (float)GetConfig("AMAZE_TIME");
		if(stiffTime < 0.001f)
			stiffTime = 3.0f;

		WaitTime(stiffTime);
		return true;
	}
	
	public override void _OnTimeOver ()
	{
		Finish();
	}
}
