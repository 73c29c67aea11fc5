-- WaBaoNpcWindow: an activity's NPC in the town (a TreasureMapRealm row: the treasure digging's monsters), which the code
-- reaches as a LuaWindow (Activity_Realm_Npc_Event opens it with the NPC's NPC_ID, ACTIVITY_ID, ...; WaBaoMonsterWindow
-- does so when the monster a dig brought up has shown itself). It gives way to its NPC's activity's window
-- (ActivityCommonWindow), where the digging goes on, done by itself again (WaBaoAINode left it silent); an NPC of no
-- activity (the town's 村长) has none. That window closed, or at once for none, the town's main window (which the NPC's
-- event closed) comes back.
WaBaoNpcWindow = {}

function WaBaoNpcWindow:OnOpen(win)
    local activityID = win:getInt("ACTIVITY_ID")
    win:Close()
    AdjustAutoDoTask.ResetAutoDoTaskFlag()
    if activityID > 0 then
        UI.OpenWindow("ActivityCommonWindow", activityID).mClickCloseCallBack = function()
            UI.OpenWindow("MainWindow", nil)
        end
    else
        UI.OpenWindow("MainWindow", nil)
    end
end
