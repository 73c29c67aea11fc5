/// <summary>
/// Handlers for arena network messages, registered by name in ArenaScene.RegisterNetEvent.
/// SC_NotifyArenaStart starts the battle timer in an ArenaScene. SC_NotifyArenaResult shows the
/// outcome window chosen by the RESULT field. SC_NotityArenaFinish shows the final success window
/// two seconds after the finish notice. SC_NotifyStartArenaActivity announces the arena activity.
/// CS_RequestEnterArena only waits six seconds and ignores its response.
/// </summary>
public class CS_RequestEnterArena : tNetEvent
{
    public override bool _DoEvent()
    {
        WaitTime(6.0f);
        return true;
    }

    public override void _OnResp(Logic.tEvent respEvent)
    {

    }
}

public class SC_NotifyArenaStart : Logic.CEvent
{
    public override bool _DoEvent()
    {
        // Ignored unless the current scene is an ArenaScene. The TIME value goes on to the battle
        // window.
        ArenaScene arenaScene = GameScene.Self as ArenaScene;
        if (arenaScene != null)
            arenaScene.StartBattle((int)get("TIME"));
        return true;
    }
}
public class SC_NotifyArenaResult : Logic.CEvent
{
    public override bool _DoEvent()
    {
        // RESULT picks the window. Defense outcomes open ArenaDefenseResultWindow and attack
        // outcomes open ArenaAttackResultWindow, and both receive this event. Any other value only
        // shows a message.
        ARENA_BATTLE_RESULT result = (ARENA_BATTLE_RESULT)(int)get("RESULT");
        switch (result)
        {
            case ARENA_BATTLE_RESULT.eARENA_RESULT_FAIL:
                UI.ShowTopMessage(GameCommon.Translate("很遗憾，你被打败，即将退出当前斗兽场"));
                UI.OpenWindow("ArenaDefenseResultWindow", this);
                break;
            case ARENA_BATTLE_RESULT.eARENA_RESULT_SUCCEED:
                UI.ShowTopMessage(GameCommon.Translate("恭喜守擂成功"));
                UI.OpenWindow("ArenaDefenseResultWindow", this);
                break;
            case ARENA_BATTLE_RESULT.eARENA_ATTACK_FAIL:
                UI.ShowTopMessage(GameCommon.Translate("很遗憾挑战失败, 提高战斗力再来吧"));
                UI.OpenWindow("ArenaAttackResultWindow", this);
                break;
            case ARENA_BATTLE_RESULT.eARENA_ATTACK_SUCCEED:
                UI.ShowTopMessage(GameCommon.Translate("恭喜你挑战成功, 拿下了擂主的宝座"));
                UI.OpenWindow("ArenaAttackResultWindow", this);
                break;
            default:
                UI.ShowTopMessage(GameCommon.Translate("哎呀，代码写错了吧?!"));
                break;
        }
        return true;
    }
}

public class SC_NotityArenaFinish : Logic.CEvent
{
    public override bool _DoEvent()
    {
        ArenaDefenseWaitWindow wnd = UI.GetWindow("ArenaDefenseWaitWindow") as ArenaDefenseWaitWindow;
        if (wnd != null)
            wnd.ResetFlame(5, false);

        WaitTime(2.0f);
        return true;
    }

    public override void _OnTimeOver()
    {
        // Only eARENA_RESULT_SUCCEED opens ArenaSucceedWindow. Any other result only shows a
        // message.
        ARENA_BATTLE_RESULT result = (ARENA_BATTLE_RESULT)(int)get("RESULT");
        if (result == ARENA_BATTLE_RESULT.eARENA_RESULT_SUCCEED)
        {
            UI.ShowTopMessage(GameCommon.Translate("经过浴血奋战，恭喜你成为武林霸主"));
            UI.OpenWindow("ArenaSucceedWindow", this);
        }
        else
            UI.ShowTopMessage(GameCommon.Translate("哎呀，代码写错了吧?!"));
    }
}

public class SC_NotifyStartArenaActivity : Logic.CEvent
{
    public override bool _DoEvent()
    {
        UI.ShowTopMessage(GameCommon.Translate("斗兽场活动开始"));
        UI.OpenWindow("ArenaActivityStartWindow");
        ArenaMainWindow wnd = UI.GetWindow("ArenaMainWindow") as ArenaMainWindow;
        // Refreshes the main window only when it is already open.
        if (wnd != null && wnd.IsOpen())
            wnd.UpdateRequestInfo(null);
        return true;
    }
}
