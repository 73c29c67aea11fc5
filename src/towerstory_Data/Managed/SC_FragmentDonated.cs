/*
 * Forwards a fragment donation update, with its fragment index, owner id and new count, to
 * GuildDonateFrangmentWindow.OnDonated.
 */
using Logic;

internal class SC_FragmentDonated : CEvent
{
	public SC_FragmentDonated()
	{
	}

	public override bool _DoEvent()
	{
		int fragmentIndex = (int)base.get("FRAGMENT_INDEX");
		int ownerId = (int)base.get("OWNER_ID");
		int nowCount = (int)base.get("NOW_COUNT");
		GuildDonateFrangmentWindow.OnDonated(fragmentIndex, ownerId, nowCount);
		return true;
	}
}
