/*
 * Sets the camp of the named active object; unknown ids are ignored.
 */
using Logic;

public class SC_SyncCamp : CEvent
{
    public override bool _DoEvent()
    {
        int i_id = get("OBJECT_ID");

        ActiveObject obj = ObjectManager.Self.GetObject(i_id) as ActiveObject;
        if (obj != null)
        {
            obj.SetCamp((int)get("CAMP"));
        }
        return true;
    }
};
