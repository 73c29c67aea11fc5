/*
 * Passes this server event to GuildDonateFrangmentWindow.OnNewAsking, then reports it handled.
 */
using Logic;

internal class SC_AddNewAsking : CEvent
{
	public SC_AddNewAsking()
	{
	}

	public override bool _DoEvent()
	{
		GuildDonateFrangmentWindow.OnNewAsking(this);
		return true;
	}
}
