/*
 * Handles this server event by doing nothing and reporting success.
 */
using Logic;

internal class SC_GuildMemberLogout : CEvent
{
	public SC_GuildMemberLogout()
	{
	}

	public override bool _DoEvent()
	{
		return true;
	}
}
