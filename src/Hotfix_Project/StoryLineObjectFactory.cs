/// <summary>
/// Factory for eStoryLineMonitor that creates StoryLineObject instances and gives
/// DataCenter.mPropConfig as their config table.
/// </summary>
public class StoryLineObjectFactory : ObjectFactory
{
    public StoryLineObjectFactory()
    {
    }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eStoryLineMonitor;
    }

    public override BaseObject NewObject()
    {
        return new StoryLineObject();
    }

    public override DataTable.NiceTable GetConfigTable()
    {
        return DataCenter.mPropConfig;
    }
}
