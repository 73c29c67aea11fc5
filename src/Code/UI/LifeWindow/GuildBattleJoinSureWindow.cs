/*
 * Confirmation dialog for signing the guild up for guild battle. On open, it shows the signup cost
 * from global config, in red when the player has no guild or the guild's capital is short, along
 * with a warning naming the minimum member count. The confirm button rechecks the member count and
 * capital locally and sends the signup request. On success, it updates the role's guild data,
 * shows a message, closes itself and notifies GuildBattleWindow if that window exists.
 */
using Logic;
public class GuildBattleJoinSureWindow : tWindow
{
    public GuildBattleJoinSureWindow() {}
    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_battle_join_sure_button", new WindowEventFactory(this, "JoinSureButton"));
    }

    public override void OnOpen()
    {
        TweenWindowOpen("black_background");
        Refresh(null);
    }

    public override bool Refresh(object param)
    {
        bool isEnough = false;
        // Without a guild, isEnough stays false and the cost is drawn in red.
        if (CharacterGameData.Self.mRoleGuildData.HaveGuild()) {
            isEnough = (CharacterGameData.Self.mRoleGuildData.mCapitalCount >= GetCostForGuildBattle());
        }
        string colorStr = isEnough ? GameCommon.GetStrColorByRGB(255, 210, 60) : "[ff0000]";
        SetText("cost_num", colorStr + GetCostForGuildBattle().ToString());
        SetText("warning_text", string.Format(GameCommon.Translate("报名成功后若公会人数少于{0},则自动取消参赛资格"), GetMinMember()));
        return true;
    }

    private int GetCostForGuildBattle()
    {
        return (int)DataCenter.mGlobalConfig.GetData("GUILD_BATTLE_SIGNUP_COST", "VALUE");
    }

    private int GetMinMember()
    {
        return (int)DataCenter.mGlobalConfig.GetData("GUILD_BATTLE_MIN_MEMBER", "VALUE");
    }

    private void JoinBattleSuccess()
    {
        UI.ShowTopMessage(GameCommon.Translate("成功报名公会战"));
        TweenWindowClose();
    }

    public void JoinSureButton(NiceData data)
    {
        // The same config values shown in Refresh gate the request, so a short guild never reaches
        // the server.
        if (CharacterGameData.Self.mRoleGuildData.mMemberCount < GetMinMember()) {
            UI.ShowTopMessage(GameCommon.Translate("公会人数不足,去邀请更多的小伙伴加入公会吧"));
            return;
        }
        if (CharacterGameData.Self.mRoleGuildData.mCapitalCount < GetCostForGuildBattle()) {
            UI.ShowTopMessage(GameCommon.Translate("公会资金不足"));
            return;
        }
        NetRequest netRequest = Net.StartEvent("CD_RequestSignUpGuildBattle") as NetRequest;
        netRequest.Start(resp => {
            bool result = (bool)resp.get("RESULT");
            // On failure, the server's ERROR text is shown only when it is non-empty, and the
            // dialog stays open.
            if (!result) {
                string error = (string)resp.get("ERROR");
                if (!string.IsNullOrEmpty(error)) {
                    UI.ShowTopMessage(error);
                }
                return;
            }
            // The role's guild data is updated before this dialog closes and before
            // GuildBattleWindow is told.
            CharacterGameData.Self.mRoleGuildData.JoinBattleSuccess(resp);
            this.JoinBattleSuccess();
            GuildBattleWindow window = UI.GetWindow("GuildBattleWindow") as GuildBattleWindow;
            if (window != null) {
                window.JoinBattleSuccess();
            }
        });
    }
}
