/*
 * Handles this server event by doing nothing and reporting success.
 */
using Logic;

internal class SC_GuildAcceptApply : CEvent
{
	public SC_GuildAcceptApply()
	{
	}

	public override bool _DoEvent()
	{
		return true;
	}
}
