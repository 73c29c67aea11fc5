/*
 * Handles this server event by doing nothing and reporting success.
 */
using Logic;

internal class SC_AcceptImpeach : CEvent
{
	public SC_AcceptImpeach()
	{
	}

	public override bool _DoEvent()
	{
		return true;
	}
}
