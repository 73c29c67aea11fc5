/*
 * Shows the guild battle result for both sides. Open does nothing unless the role has a guild.
 * Refresh needs a NiceData result and closes the window if it gets none. RESULT picks the win,
 * loss or draw panels. Each guild icon comes from the data. The self guild's name and level come
 * from the local guild data, and the enemy guild's from the data. The confirm button only closes
 * the window.
 */
using UnityEngine;
using Logic;
public class GuildBattleSettlementWindow : tWindow
{
    public GuildBattleSettlementWindow() {}
    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_battle_settlement_sure_button", new WindowEventFactory(this, "SettlementSureButton"));
    }

    public override void Open(object param)
    {
        if (!CharacterGameData.Self.mRoleGuildData.HaveGuild()) {
            return;
        }
        base.Open(param);
        Refresh(param);
    }

    public override bool Refresh(object param)
    {
        NiceData data = param as NiceData;
        if (data == null) {
            Close();
            return false;
        }
        // RESULT 1 is a win and 2 a loss; any other value shows the draw panels. Each state turns
        // on the matching self panel and its opposite on the enemy side.
        int result = (int)data["RESULT"];
        bool isSelfWin = (result == 1);
        bool isSelfFail = (result == 2);
        SetVisible(isSelfWin, "self_win_result", "enemy_fail_result");
        SetVisible(isSelfFail, "self_fail_result", "enemy_win_result");
        SetVisible(!isSelfWin && !isSelfFail, "self_equal_result", "enemy_equal_result");
        int icon = (int)data["SELF_ICON"];
        // Icon IDs below 1 are raised to 1, so an icon of 0 shows sprite "1".
        icon = System.Math.Max(1, icon);
        string name = (string)data["SELF_NAME"];
        int level = (int)data["SELF_LEVEL"];
        GameCommon.SetUISprite(mGameObjUI, "self_guild_icon", icon.ToString());
        GameObject subObj = GetSub("self_info");
        // The self name and level shown here come from the role's guild data, not from the data.
        GameCommon.SetUIText(subObj, "name", CharacterGameData.Self.mRoleGuildData.mName);
        GameCommon.SetUIText(subObj, "level", string.Format(GameCommon.Translate("公会等级 {0}"), CharacterGameData.Self.mRoleGuildData.mLevel));
        icon = (int)data["ENEMY_ICON"];
        icon = System.Math.Max(1, icon);
        name = (string)data["ENEMY_NAME"];
        level = (int)data["ENEMY_LEVEL"];
        GameCommon.SetUISprite(mGameObjUI, "enemy_guild_icon", icon.ToString());
        subObj = GetSub("enemy_info");
        GameCommon.SetUIText(subObj, "name", name);
        GameCommon.SetUIText(subObj, "level", string.Format(GameCommon.Translate("公会等级 {0}"), level));
        return true;
    }

    public void SettlementSureButton(NiceData data)
    {
        Close();
    }
}
