-- WorldBossNpcWindow: the world boss's NPC in the town, which the code reaches as a LuaWindow (World_Boss_Npc_Event opens it
-- with the NPC's NPC_ID; NpcObject and SC_WorldBossDie call BossDead and BossAway while it is open). It leads to the boss's
-- window (WorldBossWindow, for that NPC) and says when the boss is killed or gone. Closed, that window takes this one with it
-- and the town's main window (which the NPC's event closed) comes back.
WorldBossNpcWindow = {}

function WorldBossNpcWindow:OnOpen(win)
    win:SetVisible("state", false)
    UI.OpenWindow("WorldBossWindow", win:getInt("NPC_ID")).mClickCloseCallBack = function()
        win:Close()
        UI.OpenWindow("MainWindow", nil)
    end
end

function WorldBossNpcWindow:BossDead(win)
    win:SetVisible("state", true)
    win:SetText("state", "世界领主已经被击杀")
end

function WorldBossNpcWindow:BossAway(win)
    win:SetVisible("state", true)
    win:SetText("state", "世界领主已经离开")
end
