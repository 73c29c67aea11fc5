/*
 * Handles this server event by doing nothing and reporting success.
 */
using Logic;

internal class SC_GuildAcceptInvite : CEvent
{
	public SC_GuildAcceptInvite()
	{
	}

	public override bool _DoEvent()
	{
		return true;
	}
}
