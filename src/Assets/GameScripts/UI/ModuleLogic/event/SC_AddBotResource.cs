/*
 * Shows the player what the bonfire activity gave them. For EXP and then GOLD, any positive amount
 * in the event data becomes a top message built from the resource's quality color, its name and
 * the count. An amount of zero or less shows nothing.
 */
using Logic;

public class SC_AddBotResource : CEvent
{
    public SC_AddBotResource()
    {
    }

    public override bool _DoEvent()
    {
        int amount = (int)this.get("EXP");
        if (amount > 0)
        {
            this.ShowMessage(RESOURCE_TYPE.RESOURCE_EXP, amount, 0);
        }
        amount = (int)this.get("GOLD");
        if (amount > 0)
        {
            this.ShowMessage(RESOURCE_TYPE.RESOURCE_GOLD, amount, 0);
        }
        return true;
    }

    private void ShowMessage(RESOURCE_TYPE eType, int count, int index = 0)
    {
        int resourceType = (int)eType;
        string resourceName = UICommon.GetResourceName(resourceType, index);
        // The quality, and so the color prefix, is looked up for this exact count, so larger
        // amounts may be colored differently.
        int resourceQuality = UICommon.GetResourceQuality(resourceType, index, count);
        string strColorByQuality = UICommon.GetStrColorByQuality(resourceQuality);
        UI.ShowTopMessage(string.Format(GameCommon.Translate("参加篝火活动,获得{0}{1}X{2}"), strColorByQuality, resourceName, count));
    }
}
