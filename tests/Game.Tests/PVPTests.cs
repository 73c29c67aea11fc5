using System;
using Xunit;

// The PVP ladder, in the shared game: the PVP window of the main window's pvp button, the opponents placed above the role
// (their fight power), a fight with one of them played by the server's AI, its end and the places swapped, the records and
// the season told back in the town; a fight refused without a ticket, a ticket bought with diamonds and refused without them;
// the PVP shop paid in honour
[Collection("Game")]
public class PVPTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// The SDK type found at construction is put back in Dispose.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public PVPTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
    }

    static string NewName()
    {
        // The name is "P" and 7 hex digits of a new Guid.
        return "P" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }

    // a new account with a new role of that name, in the town, with the PVP window open: the screen
    string ToPVPWindow(string name)
    {
        Assert.NotNull(mGame.LoginNewAccount(name));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        Assert.NotNull(mGame.WaitFor("no_task label", 10f));
        Host.Click("pvp_button");
        return mGame.WaitFor("pvp_player_window", 3f);
    }

    // the opponent of that name in the PVP player window: its player_<i>
    static string Opponent(string screen, string name)
    {
        // The name must be in the window, after at least one character of the screen.
        int at = screen.IndexOf("name label \"" + name + "\"");
        Assert.True(at > 0);
        // This is the last "player_" before the name, the slot that holds it.
        at = screen.LastIndexOf("player_", at);
        // Only one digit is taken: a slot "player_3" gives "player_grid/player_3"; "player_12"
        // would give "player_grid/player_1".
        return "player_grid/" + screen.Substring(at, "player_0".Length);
    }

    [Fact]
    public void FightWithTheRolePlacedAboveIsWonAndTheirPlacesSwapped()
    {
        string defenderName = NewName();
        // The defender is made first, so it is placed one above the new role: rank - 1.
        ToPVPWindow(defenderName);
        ServerRole defender = mGame.mServer.mRoleServer.FindRole(defenderName);
        Host.Click("close_pvp_window_button");

        string name = NewName();
        string screen = ToPVPWindow(name);
        ServerRole role = mGame.mServer.mRoleServer.FindRole(name);
        int rank = mGame.mServer.mPVPServer.Rank(role);
        Assert.Equal(rank - 1, mGame.mServer.mPVPServer.Rank(defender));
        Assert.Contains("pvp_rank_num label \"" + rank + "\"", screen);
        // A new role has 5 tickets.
        Assert.Contains("pvp_fight_count label \"5\"", screen);
        Host.Click(Opponent(screen, defenderName));
        screen = mGame.WaitFor("pvp_start_button", 2f);
        Assert.Contains("name label \"" + defenderName + "\"", screen);
        Host.Click("pvp_start_button");
        Assert.NotNull(mGame.WaitFor("other_cur_hp_label label \"1000\"", 5f));

        // the opponent's role comes up and attacks; the role's attack kills it
        for (int i = 0; i < 40 && role.mScene.mPlayer.mHp == role.mMaxHp; ++i)
        {
            Host.Wait(0.5f);
        }
        Assert.True(role.mScene.mPlayer.mHp < role.mMaxHp);
        Assert.NotNull(mGame.WaitFor("role_cur_hp_label label \"" + role.mScene.mPlayer.mHp + "\"", 2f));
        // At most 80 attacks 0.3 s apart, about 24 s, until the win window comes up.
        for (int i = 0; i < 80 && !Host.Show().Contains("pvp_win_window"); ++i)
        {
            Host.Click("attack_button");
            Host.Wait(0.3f);
        }
        screen = mGame.WaitFor("pvp_win_window_close_button", 5f);
        Assert.NotNull(screen);
        // The places are swapped: the role takes rank - 1 and the defender takes rank.
        Assert.Equal(rank - 1, mGame.mServer.mPVPServer.Rank(role));
        Assert.Equal(rank, mGame.mServer.mPVPServer.Rank(defender));
        Assert.Contains("rank_num label \"1\"", screen);
        // The fight used one ticket: 5 - 1 = 4.
        Assert.Equal(4, role.mPVPTicket);
        Assert.True(role.mPVPHonor > 0);
        // The server's honour and the client's agree.
        Assert.Equal(role.mPVPHonor, CharacterGameData.Self.mRoleBaseData.mHornorPoint);

        // a season ends: back in the town the PVP window opens again and tells the place
        mGame.mServer.mPVPServer.EndSeason();
        Host.Click("pvp_win_window_close_button");
        screen = mGame.WaitFor("pvp_season_noitfy_window", 10f);
        Assert.NotNull(screen);
        // The role left the fight's scene.
        Assert.Null(role.mScene);
        Assert.Contains("ranking_num label \"" + (rank - 1) + "\"", screen);
        Assert.Contains("pvp_rank_num label \"" + (rank - 1) + "\"", mGame.WaitFor("pvp_rank_num label \"" + (rank - 1) + "\"", 3f));
        Host.Click("pvp_season_noitfy_window_close_button");

        Host.Click("pvp_record_button");
        screen = mGame.WaitFor("describle_info", 3f);
        Assert.Contains("您挑战了玩家 [FAC33CFF]" + defenderName + "[-],并战胜了对手,名次上升到[FAC33CFF]" + (rank - 1) + "[-]", screen);
        // The defender's first record holds the place it fell to, negated: -rank.
        Assert.Equal(-rank, (int)defender.mPVPRecordTable.GetRecord(1)["RANKING"]);
        Host.Click("pvp_record_back_button");
        Host.Click("close_pvp_window_button");
    }

    [Fact]
    public void PVPShopSellsForHonourAndRefusesWithoutIt()
    {
        string name = NewName();
        ToPVPWindow(name);
        ServerRole role = mGame.mServer.mRoleServer.FindRole(name);
        Host.Click("pvp_shop_button");
        Assert.NotNull(mGame.WaitFor("label_describe_no_refresh label \"用竞技场的荣誉购买\"", 2f));
        Host.Click("right_slot_btn#2");
        Assert.Contains("sprite_currency sprite \"rongyu\"", mGame.WaitFor("shop_buy_window", 1f));
        Host.Click("buy_btn");
        Assert.NotNull(mGame.WaitFor("\"荣誉不足\"", 1f));
        Host.Click("close_shop_buy_win_btn");

        // the honour that won fights give (WIN_HONOR) pays the shop's price
        role.mPVPHonor = 50;
        // The client is told of the change; the shop then shows 50 honour.
        mGame.mServer.mRoleServer.SendRoleChanged(role);
        Assert.NotNull(mGame.WaitFor("icon sprite \"rongyu\"\n          num label \"50\"", 2f));
        Host.Click("right_slot_btn#2");
        Host.Click("buy_btn");
        Assert.NotNull(mGame.WaitFor("\"购买成功\"", 2f));
        // The item costs 20 honour: 50 - 20 = 30.
        Assert.Equal(50 - 20, role.mPVPHonor);
        Assert.Equal(1, mGame.mServer.mRoleServer.GetItemCount(role, 10002));
    }

    [Fact]
    public void OpponentShowsItsFightPower()
    {
        string defenderName = NewName();
        ToPVPWindow(defenderName);
        Host.Click("close_pvp_window_button");
        ServerRole defender = mGame.mServer.mRoleServer.FindRole(defenderName);
        // The equipment added is worn (USE_SLOT 1); the defender then shows fight power 100.
        defender.mEquipTable.GetRecord(mGame.mServer.mEquipServer.AddEquip(defender, 11001)).set("USE_SLOT", 1);

        string screen = ToPVPWindow(NewName());
        // The list and the start window nest these labels at different depths, hence the different
        // indents.
        Assert.Contains("name label \"" + defenderName + "\"\n            level label \"Lv.1\"\n            fighting_num label \"100\"", screen);
        Host.Click(Opponent(screen, defenderName));
        Assert.Contains("name label \"" + defenderName + "\"\n        level label \"Lv.1\"\n        fighting_num label \"100\"",
            mGame.WaitFor("pvp_start_button", 2f));
        Host.Click("pvp_start_window_close_button");
        Host.Click("close_pvp_window_button");
    }

    [Fact]
    public void FightIsRefusedWithoutATicketWhichDiamondsBuy()
    {
        string defenderName = NewName();
        ToPVPWindow(defenderName);
        Host.Click("close_pvp_window_button");
        string name = NewName();
        string screen = ToPVPWindow(name);
        ServerRole role = mGame.mServer.mRoleServer.FindRole(name);

        // a ticket is bought only when none is left
        Host.Click("pvp_add_fight_count_button");
        Assert.NotNull(mGame.WaitFor("消耗完当前所有次数后才可购买", 2f));

        // the day's tickets used up: the fight is refused
        role.mPVPTicket = 0;
        // The window is closed and opened again so that it reads the ticket count of 0.
        Host.Click("close_pvp_window_button");
        Host.Click("pvp_button");
        screen = mGame.WaitFor("pvp_fight_count label \"0\"", 3f);
        Host.Click(Opponent(screen, defenderName));
        Assert.NotNull(mGame.WaitFor("pvp_start_button", 2f));
        Host.Click("pvp_start_button");
        Assert.NotNull(mGame.WaitFor("挑战次数不足", 3f));
        // No scene was made, so the fight never started.
        Assert.Null(role.mScene);

        // without diamonds the client refuses the price; with them the server sells the ticket
        role.mDiamond = 10;
        mGame.mServer.mRoleServer.SendRoleChanged(role);
        // The client is given time to get the new diamond count before the price is checked.
        Host.Wait(0.5f);
        Host.Click("pvp_start_window_close_button");
        Host.Click("pvp_add_fight_count_button");
        // A ticket costs 20 diamonds; 10 is too few, and the ticket count stays 0.
        Assert.Contains("cost_num label \"X20\"", mGame.WaitFor("message_with_sprite_ok_button", 2f));
        Host.Click("message_with_sprite_ok_button");
        Assert.NotNull(mGame.WaitFor("钻石不足", 2f));
        Assert.Equal(0, role.mPVPTicket);

        role.mDiamond = 100;
        mGame.mServer.mRoleServer.SendRoleChanged(role);
        Host.Wait(0.5f);
        Host.Click("pvp_add_fight_count_button");
        Assert.NotNull(mGame.WaitFor("message_with_sprite_ok_button", 2f));
        Host.Click("message_with_sprite_ok_button");
        screen = mGame.WaitFor("购买PVP入场卷成功", 3f);
        Assert.Contains("pvp_fight_count label \"1\"", screen);
        // 100 - 20 = 80 diamonds left, and 1 ticket.
        Assert.Equal(80, role.mDiamond);
        Assert.Equal(1, role.mPVPTicket);
        Host.Click("pvp_start_window_close_button");
        Host.Click("close_pvp_window_button");
    }
}
