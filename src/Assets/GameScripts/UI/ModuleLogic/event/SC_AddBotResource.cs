using Logic;

public class SC_AddBotResource : CEvent
{
    public SC_AddBotResource()
    {
    }

    public override bool _DoEvent()
    {
        int num = (int)this.get("EXP");
        if (num > 0)
        {
            this.ShowMessage(RESOURCE_TYPE.RESOURCE_EXP, num, 0);
        }
        num = (int)this.get("GOLD");
        if (num > 0)
        {
            this.ShowMessage(RESOURCE_TYPE.RESOURCE_GOLD, num, 0);
        }
        return true;
    }

    private void ShowMessage(RESOURCE_TYPE eType, int count, int index = 0)
    {
        int num = (int)eType;
        string resourceName = UICommon.GetResourceName(num, index);
        int resourceQuality = UICommon.GetResourceQuality(num, index, count);
        string strColorByQuality = UICommon.GetStrColorByQuality(resourceQuality);
        UI.ShowTopMessage(string.Format(GameCommon.Translate("参加篝火活动,获得{0}{1}X{2}"), strColorByQuality, resourceName, count));
    }
}
