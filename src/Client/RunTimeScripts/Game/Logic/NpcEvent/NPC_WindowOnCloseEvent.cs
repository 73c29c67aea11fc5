/*
 * Finishes the click effect of the NPC whose id is stored in the event's NPC_ID value, when that
 * NPC exists and has one.
 */
using UnityEngine;

public class NPC_WindowOnCloseEvent : Logic.CEvent
{
	public NPC_WindowOnCloseEvent()
	{

	}

	public override bool _DoEvent()
	{
		int id = (int)get( "NPC_ID" );
		NpcObject npc = ObjectManager.Self.GetObject( id ) as NpcObject;
		if ( npc != null )
		{
			if ( npc.mClickEffect != null )
			{
				npc.mClickEffect.Finish();
			}
		}

		return true;
	}
}
