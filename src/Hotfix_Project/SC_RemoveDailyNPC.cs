/// <summary>
/// Removes the first NPC whose mNpcDBID matches the event ID by calling Destroy then OnDestroy; it
/// stops searching after that match.
/// </summary>
public class SC_RemoveDailyNPC : Logic.CEvent
{
    public SC_RemoveDailyNPC()
    {
    }

    public override bool _DoEvent()
    {
        int id = getInt("ID");

        foreach (BaseObject obj in ObjectManager.Self.mObjectMap.Values)
        {
            NpcObject npc = obj as NpcObject;
            if (npc != null && npc.mNpcDBID == id)
            {
                npc.Destroy();
                npc.OnDestroy();
                break;
            }
        }
        return true;
    }
}
