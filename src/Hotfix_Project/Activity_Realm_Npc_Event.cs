/*
 * When triggered, loads the WaBaoNpcWindow Lua window with the owning NPC's IDs, treasure map
 * config index, type, activity and model. It then closes every window except task reward and opens
 * this one.
 */
using UnityEngine;

public class Activity_Realm_Npc_Event : ObjectAI
{
    /// <summary>
    /// Sent to the window as SHOW_GUIDE_EFFECT.
    /// </summary>
    public bool mShowGuideEffect;
    public Activity_Realm_Npc_Event()
    {
    }

    public override bool _DoEvent()
    {
        LuaWindow window = UI.GetWindow("WaBaoNpcWindow") as LuaWindow;
        if (window != null)
        {
            NpcObject npc = GetOwner() as NpcObject;
            // If the owner is not an NpcObject, the event logs an error, resets the auto-task flag
            // and reports failure.
            if(npc == null)
            {
                LOG.logError("npc is null");
                AdjustAutoDoTask.ResetAutoDoTaskFlag();
                return false;
            }
            window.set("NPC_ID", npc.mNpcID);
            window.set("NPC_DBID", npc.mNpcDBID);
            window.set("TREASURE_MAP_CONFIG_IDNEX", npc.mTreasureMapConfigIndex);
            window.set("SHOW_GUIDE_EFFECT", mShowGuideEffect);

            window.set("NPC_TYPE", npc.mType);
            window.set("ACTIVITY_ID", npc.mActivityID);
            window.set("MODEL_ID", npc.mModelIndex);

            UI.CloseAllWindowExceptTaskReward();
            window.Open(true);
        }
        // Also returns true when the window does not exist, in which case nothing is shown.
        return true;
    }

}
