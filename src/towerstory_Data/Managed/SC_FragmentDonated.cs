using Logic;

internal class SC_FragmentDonated : CEvent
{
	public SC_FragmentDonated()
	{
	}

	public override bool _DoEvent()
	{
		int num = (int)base.get("FRAGMENT_INDEX");
		int num1 = (int)base.get("OWNER_ID");
		int num2 = (int)base.get("NOW_COUNT");
		GuildDonateFrangmentWindow.OnDonated(num, num1, num2);
		return true;
	}
}
