/// <summary>
/// Looks up the OBJ_ID object and, if it is a StoryLineObject, starts its story before deferring to
/// base event handling.
/// </summary>
public class SC_StoryLineActivated : Logic.CEvent
{
    public SC_StoryLineActivated()
    {
    }

    public override bool _DoEvent()
    {
        int objID = (int)get("OBJ_ID");

        StoryLineObject obj = ObjectManager.Self.GetObject(objID) as StoryLineObject;
        if (obj != null)
        {
            obj.StoryStart();
        }

        return base._DoEvent();
    }
}
