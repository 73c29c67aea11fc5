/*
 * Handles a server message that makes the object with the given ID play a staged animation. If a
 * skill is still applying, nothing happens. Otherwise the object stops, moves to X/Y, gets its
 * path or ground height reset, and starts AI_PlayRandAnim with the message's animation, follow-up
 * and direction.
 */
using UnityEngine;

public class SC_PlayStageAnim : Logic.CEvent
{
	public SC_PlayStageAnim()
	{
	}
	
	public override bool _DoEvent ()
	{
		ActiveObject obj = ObjectManager.Self.GetObject((int)get("ID")) as ActiveObject;
		if(obj != null)
		{
			Skill skill = obj.mCurrentAI as Skill;
			// Returning false leaves the applying skill uninterrupted.
			if(skill != null && !skill.IsApplyFinish())
				return false;
			
			obj.StopMove(true , false);
			
			obj.SetPositionByServer(new Vector3((float)get("X") , (float)get("Y")));
			
			int pathID = (int)get("PATH");
			if(pathID > 0)
				obj.ResetWalkPath(pathID, true);
			else
				obj.ModifyGroundHeight(null);

			AI_PlayRandAnim ai = obj.StartAI("AI_PlayRandAnim") as AI_PlayRandAnim;
			if(ai != null)
			{
				ai.animType = (int)get("ANIM_TYPE");
				ai.nextType = (int)get("NEXT_TYPE");
				ai.bNextLoop = (bool)get("NEXT_LOOP");
				ai.fDir = (float)get("DIR");
				ai.DoEvent();
				// The animation runs for TIME seconds, or for 2 seconds when TIME is under 0.001.
				float lastSecond = (float)get("TIME");
				if(lastSecond < 0.001f)
					lastSecond = 2.0f;
				ai.WaitTime(lastSecond);
			}
		}
		return true;
	}
}
