/*
 * Handles this server event by doing nothing and reporting success.
 */
using Logic;

internal class SC_GuildStageProgress : CEvent
{
	public SC_GuildStageProgress()
	{
	}

	public override bool _DoEvent()
	{
		return true;
	}
}
