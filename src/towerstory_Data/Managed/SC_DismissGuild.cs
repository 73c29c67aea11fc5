/*
 * Handles this server event by doing nothing and reporting success.
 */
using Logic;

internal class SC_DismissGuild : CEvent
{
	public SC_DismissGuild()
	{
	}

	public override bool _DoEvent()
	{
		return true;
	}
}
