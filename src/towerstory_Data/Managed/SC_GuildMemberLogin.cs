/*
 * Handles this server event by doing nothing and reporting success.
 */
using Logic;

internal class SC_GuildMemberLogin : CEvent
{
	public SC_GuildMemberLogin()
	{
	}

	public override bool _DoEvent()
	{
		return true;
	}
}
