/*
 * Waits two seconds after a guild PVP result arrives, then opens the win or the fail window and
 * passes this event as its data.
 */
using Logic;
using UnityEngine;

internal class SC_NotifyGuildPVPResult : CEvent
{
	public SC_NotifyGuildPVPResult()
	{
	}

	public override bool _DoEvent()
	{
		base.WaitTime((float)2);
		return true;
	}

	public override void _OnTimeOver()
	{
		bool isWin = (bool)base.get("WIN");
		if (!isWin)
		{
			UI.OpenWindow("GuildBattleSingleFailWindow", this);
		}
		else
		{
			UI.OpenWindow("GuildBattleSingleWinWindow", this);
		}
	}
}
