/// <summary>
/// Stops the story of the StoryLineObject named by OBJ_ID and, when GUIDE_ID is positive, wakes the
/// guide flag objects for that guide, then defers to base event handling.
/// </summary>
public class SC_StoryLineDone : Logic.CEvent
{
    public SC_StoryLineDone()
    {
    }

    public override bool _DoEvent()
    {
        int objID = (int)get("OBJ_ID");

        StoryLineObject obj = ObjectManager.Self.GetObject(objID) as StoryLineObject;
        if (obj != null)
        {
            obj.StoryStop();
        }

        int guideId = (int)get("GUIDE_ID");
        if (guideId > 0)
        {
            GuideFlagObject.AwakeGuideFlagObjectByStoyrLine(guideId);
        }

        return base._DoEvent();
    }
}
