/*
 * Applies a server direction value to the named active object, ignoring unknown ids.
 */
using Logic;

public class SC_SyncDirection : CEvent
{
    public override bool _DoEvent()
    {
        int i_id = get("ID");

        ActiveObject obj = ObjectManager.Self.GetObject(i_id) as ActiveObject;
        if (obj != null)
        {
            float dir = get("DIR");
            obj.SetDirection(dir, false);
        }
        return true;
    }
};
