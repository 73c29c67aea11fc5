/*
 * Handles this server event by doing nothing and reporting success.
 */
using Logic;

internal class SC_ModifyGuild : CEvent
{
	public SC_ModifyGuild()
	{
	}

	public override bool _DoEvent()
	{
		return true;
	}
}
