/*
 * Drives the shared, already started game through town features. Each test calls ToTown to log in
 * a fresh account with a new role and waits for the town. It then clicks and drags through Host,
 * reads screen dumps through WaitFor and WaitForGone, and compares the client's state with the
 * in-process server's ServerRole. Two tests also use a SecondPlayer, which acts through script
 * commands. Because the game and server outlive each test, names are made unique, and any change
 * to CommonParam.UseSDKType is undone in Dispose.
 */
using System;
using UnityEngine;
using Xunit;

// The town, in the shared game: the common windows that the jobs open (a question, a cost, an invitation, the help
// text, the server's notices); the GM command of the main window, whose level-up opens the functions of that level;
// the main window's own jobs: vitality bought with diamonds, the mail tip, its launched and shrunk buttons; walking in
// the town with the joystick over its walk map, and the other players there, their pets and levels; the town's NPCs and
// its tasks; a new role's guide (Guide, GuideWindow*) into its first stage, kept as done by the server
[Collection("Game")]
public class TownTests : IDisposable
{
    /// <summary>
    /// Shared by every test in the "Game" collection, so login and window state carry over from
    /// test to test.
    /// </summary>
    readonly GameFixture mGame;
    /// <summary>
    /// Captured when the test object is built so Dispose can put it back whatever the test changed.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public TownTests(GameFixture game)
    {
        mGame = game;
    }

    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
    }

    static string NewName()
    {
        // "T" plus the first 7 hex digits of a new Guid gives an 8-character name, different on
        // each call, so roles never clash on the shared server.
        return "T" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }

    // a new account with a new role of that name, in the town: the main window's screen
    string ToTown(string name)
    {
        Assert.NotNull(mGame.LoginNewAccount(name));
        GameFixture.TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        // The task-and-troop window is awaited for up to 10 seconds as the sign that role creation
        // ended in the town, and its screen is returned.
        string screen = mGame.WaitFor("task_troop_window", 10f);
        Assert.NotNull(screen);
        return screen;
    }

    [Fact]
    public void CommonWindowsShowTheirCallersTextAndRunTheirActions()
    {
        ToTown(NewName());
        // Left null until the callback runs, so each check below tells "answered true", "answered
        // false" and "never called" apart.
        bool? answer = null;
        UI.OpenMessageWindow("确定要退出队伍吗?", ok => answer = ok);
        // The leading space and trailing newline match only the dump line that names the window
        // itself, not longer names that contain it.
        string screen = mGame.WaitFor(" message_window\n", 1f);
        Assert.Contains("text label \"确定要退出队伍吗?\"", screen);
        Assert.Contains("message_cancel_button_label label \"取消\"", screen);
        Host.Click("message_ok_button");
        Assert.NotNull(mGame.WaitForGone(" message_window\n", 2f));
        Assert.True(answer);

        // The window shows the count from the call as "X50".
        UI.OpenMessageWithSpriteWindow("购买60体力需要消耗", (int)RESOURCE_TYPE.RESOURCE_DIAMOND, 0, 50, ok => answer = ok);
        Assert.Contains("cost_num label \"X50\"", mGame.WaitFor("message_with_sprite_window", 1f));
        Host.Click("message_with_sprite_cancel_button");
        Assert.NotNull(mGame.WaitForGone("message_with_sprite_window", 2f));
        Assert.False(answer);

        UI.OpenAutoTweenMessageWindow(CHAR_PROFESSION.FIGHTER_ONE, ok => answer = ok, eAutoTweenType.eInviteTeam, 0, "Tom", "邀请你加入队伍");
        screen = mGame.WaitFor("auto_tween_message_window", 1f);
        Assert.Contains("text label \"邀请你加入队伍\"", screen);
        Assert.Contains("button_name label \"同意\"", screen);
        Host.Click("tween_meesage_ok_button");
        // The answer is checked before the window has gone, so the callback runs when the button
        // is clicked.
        Assert.True(answer);
        Assert.NotNull(mGame.WaitForGone("auto_tween_message_window", 2f));

        // The help window is opened by firing the button's event directly, with no click needed.
        Logic.EventCenter.Start("Button_help_button").DoEvent();
        screen = mGame.WaitFor("help_tip_window", 1f);
        Assert.Contains("header_text label \"行走与任务\"", screen);
        Assert.Contains("text label \"体力用于进入关卡, 随时间恢复, 也可以用钻石购买。\"", screen);
        Host.Click("help_tip_window_close_button");
        Assert.NotNull(mGame.WaitForGone("help_tip_window", 1f));

        mGame.mServer.mTownServer.SendGMNotice("服务器将于今晚维护");
        Assert.Contains("text label \"服务器将于今晚维护\"", mGame.WaitFor("notify_gm_window", 2f));
        // The notice window closes by itself within five seconds, with no click.
        Assert.NotNull(mGame.WaitForGone("notify_gm_window", 5f));
    }

    // the GM command's three inputs, sent
    static void SendGMCommand(string level, string skillPoint, string exp)
    {
        // Each input is typed even when it is empty. The checks after the second command show that
        // an empty field leaves its value alone: the level stays 5.
        GameFixture.TypeText("level_input", level);
        GameFixture.TypeText("sp_input", skillPoint);
        GameFixture.TypeText("exp_input", exp);
        Host.Click("gm_commod_btn_bg");
    }

    [Fact]
    public void GMCommandSetsLevelSkillPointsAndExperienceAndTheLevelOpensItsFunctions()
    {
        string name = NewName();
        // A new role has no talent button; level 5 must add it.
        Assert.DoesNotContain("talent_button", ToTown(name));
        SendGMCommand("5", "", "");

        string screen = mGame.WaitFor("open_function_window", 3f);
        Assert.NotNull(screen);
        Assert.Contains("level_label label \"5\"", screen);
        Assert.Contains("text label \"恭喜玩家" + name + "等级提升到5级!\"", screen);
        // The open-function window must give way to the main window, whose title area then holds
        // the new talent button.
        screen = mGame.WaitFor("title_button", 8f);
        Assert.Contains("talent_button", screen);
        Assert.DoesNotContain("open_function_window", screen);

        SendGMCommand("", "7", "150");
        Assert.NotNull(mGame.WaitFor("role_exp_bar slider 0.06", 2f));
        ServerRole role = mGame.mServer.mRoleServer.FindRole(name);
        // The level is checked on both sides: the server's role and the client's character.
        Assert.Equal(5, role.mLevel);
        Assert.Equal(5, Character.Self.GetLevel());
        Assert.Equal(7, role.mSkillPoint);
        Assert.Equal(7, CharacterGameData.Self.mRoleBaseData.mSkillPoint);

        // two levels' notices at once: the second is shown once the first is over, from its event kept till then
        SendGMCommand("1", "", "");
        // Level 1 is sent just before level 10. The level-10 notice, whose text differs from the
        // level-5 one, must still appear within 8 seconds.
        SendGMCommand("10", "", "");
        Assert.NotNull(mGame.WaitFor("text label \"恭喜玩家" + name + "等级提升到10级, 实力大增!\"", 8f));
    }

    [Fact]
    public void GMCommandGivesEquipment()
    {
        string name = NewName();
        ToTown(name);
        GameFixture.TypeText("equip_id_input", "11001");
        GameFixture.TypeText("item_num_input", "2");
        // Equipment id 11001 with a count of 2 is given through the same GM button as the level.
        Host.Click("gm_commod_btn_bg");
        Host.Wait(0.5f);
        Host.Click("role_equip_button");
        Assert.NotNull(mGame.WaitFor("bag_icon_button sprite \"wq_1\"", 2f));
        Host.Click("close_role_equip_window_button");
        // Two pieces give two records in the server's equipment table, one per piece.
        Assert.Equal(2, mGame.mServer.mRoleServer.FindRole(name).mEquipTable.GetRecordCount());
        // The inputs are emptied so that a later GM command in the shared game does not give the
        // equipment again.
        GameFixture.TypeText("equip_id_input", string.Empty);
        GameFixture.TypeText("item_num_input", string.Empty);
    }

    [Fact]
    public void VitalityIsBoughtWithDiamondsUntilTheyAreTooFew()
    {
        ToTown(NewName());
        Host.Click("stage_button");
        // A new role starts with 100 vitality.
        Assert.Contains("vitality_num label \"100\"", mGame.WaitFor("stage_info_window", 2f));
        Host.Click("add_vitality_button");
        Assert.Contains("cost_num label \"X100\"", mGame.WaitFor("message_with_sprite_window", 1f));
        Host.Click("message_with_sprite_ok_button");
        // The first purchase costs 100 and adds 60, so 100 becomes 160.
        Assert.Contains("vitality_num label \"160\"", mGame.WaitFor("\"购买成功\"", 2f));

        Host.Click("add_vitality_button");
        Host.Click("message_with_sprite_ok_button");
        Assert.NotNull(mGame.WaitFor("vitality_num label \"220\"", 2f));
        Host.Click("add_vitality_button");
        // The third purchase costs 400. The price grows with each purchase, and here it is more
        // than the diamonds left.
        Assert.Contains("cost_num label \"X400\"", mGame.WaitFor("message_with_sprite_window", 1f));
        Host.Click("message_with_sprite_ok_button");
        // After the refused purchase, vitality stays at 220.
        Assert.Contains("vitality_num label \"220\"", mGame.WaitFor("钻石不足", 2f));

        // back in the town, the main window shows what the server changed
        Host.Click("close_stage_info_window");
        string screen = mGame.WaitFor(" main_window\n", 2f);
        Assert.Contains("diamond_num label \"200\"", screen);
        // Vitality may pass its cap, so the main window shows 220 over 100.
        Assert.Contains("vitality_num label \"220/100\"", screen);
    }

    [Fact]
    public void MainWindowShowsTheMailTipAndLaunchesAndShrinksItsButtons()
    {
        string name = NewName();
        ToTown(name);
        // The indentation matters. With no mail, the mail tip is directly followed by the GM
        // button one level up. After a mail arrives, a new_icon child appears one level deeper.
        Assert.Contains("    mail_tip_btn sprite \"\"\n      gm_commod", Host.Show());
        // The server sends this role a mail carrying one change-name card.
        mGame.mServer.mMailServer.SendMail(mGame.mServer.mRoleServer.FindRole(name), 13001, (int)RESOURCE_TYPE.RESOURCE_ITEM, MiscServer.CHANGE_NAME_CARD_INDEX, 1);
        Assert.NotNull(mGame.WaitFor("\"你有新邮件未读取\"", 2f));
        // The equipment window is opened and closed, and the mail tip is then read from the main
        // window's next dump.
        Host.Click("role_equip_button");
        Assert.NotNull(mGame.WaitFor("role_equip_window", 1f));
        Host.Click("close_role_equip_window_button");
        Assert.Contains("    mail_tip_btn sprite \"\"\n        new_icon", mGame.WaitFor(" main_window\n", 2f));

        Assert.Contains("open_icon", Host.Show());
        // The toggle swaps open_icon for close_icon and back again. Each dump must hold only one
        // of the two.
        Host.Click("launch_shrink_button");
        string screen = mGame.WaitFor("close_icon", 1f);
        Assert.DoesNotContain("open_icon", screen);
        Host.Click("launch_shrink_button");
        Assert.DoesNotContain("close_icon", mGame.WaitFor("open_icon", 1f));
    }

    [Fact]
    public void TownLoadsTheWalkMapThatTheBuildPackedFromItsTextGrid()
    {
        ToTown(NewName());
        // The town scene exposes the block map loaded for walking.
        BlockData map = (GameScene.Self as TownScene).GetBlockData();

        // The map is 120 cells wide and 20 high.
        Assert.Equal(new int[] { 120, 20 }, map.GetMapSize());
        Assert.False(map.IsBlock(60, 10));
        // Column 0 is blocked along the left edge; interior cells such as (69,9) and (21,18) are
        // blocked too, while (21,1) beside them is free.
        Assert.True(map.IsBlock(0, 10));
        Assert.True(map.IsBlock(69, 9));
        Assert.True(map.IsBlock(21, 18));
        Assert.False(map.IsBlock(21, 1));
    }

    [Fact]
    public void JoystickWalksTheRoleUntilABlockedCellStopsItAndTheServerKnowsWhere()
    {
        string name = NewName();
        ToTown(name);
        // A new role starts at the origin.
        Assert.Equal(Vector3.zero, Character.Self.GetPosition());

        // A straight upward drag moves only y. After 4 seconds the role has stopped between 400
        // and 450, where a blocked cell halts it.
        Host.Drag("yao_button", new Vector2(0f, 100f), 4f);
        Host.Wait(1f);
        Vector3 pos = Character.Self.GetPosition();
        Assert.Equal(0f, pos.x);
        Assert.InRange(pos.y, 400f, 450f);

        // One second of left drag must move x to between -100 and -700.
        Host.Drag("yao_button", new Vector2(-100f, 0f), 1f);
        Host.Wait(1f);
        pos = Character.Self.GetPosition();
        Assert.InRange(pos.x, -700f, -100f);
        ServerRole role = mGame.mServer.mRoleServer.FindRole(name);
        // The server's town position must equal the client's exactly, so the walk reached the
        // server.
        Assert.Equal(new Vector2(pos.x, pos.y), new Vector2(role.mTownX, role.mTownY));
    }

    // the character of another player in the town, by its name
    static ActiveObject FindRoleObject(string name)
    {
        // Walks every object the client knows and returns the first role that is not the local
        // Character and carries the name, or null if none does.
        foreach (BaseObject obj in ObjectManager.Self.mObjectMap.Values)
        {
            if (obj is RoleObject && !(obj is Character) && obj.mName == name)
            {
                return obj as ActiveObject;
            }
        }
        return null;
    }

    [Fact]
    public void AnotherPlayerAppearsWithItsNameWalksAndLeaves()
    {
        ToTown(NewName());
        string other = NewName();
        // The second player logs in with "a" before the name as its account. Disposing it at the
        // end of the block takes it out of the town.
        using (SecondPlayer second = new SecondPlayer("a" + other))
        {
            Assert.NotNull(second.EnterTown(other));
            // The other player is seen at level 1 through its head label.
            Assert.NotNull(mGame.WaitFor("label \"Lv.1 " + other + "\"", 3f));
            ActiveObject otherRole = FindRoleObject(other);
            Assert.Equal(0f, otherRole.GetPosition().x);

            // The second player walks right for one second, and this client must see it move to an
            // x between 100 and 700.
            second.Run("drag yao_button 100,0 1", "wait 1");
            Host.Wait(1f);
            Assert.InRange(otherRole.GetPosition().x, 100f, 700f);
        }
        // After the second player has left, both its label and its object must disappear within 5
        // seconds.
        Assert.NotNull(mGame.WaitForGone("Lv.1 " + other, 5f));
        Assert.Null(FindRoleObject(other));
    }

    [Fact]
    public void AnotherPlayersPetAndLevelAreSeenAsTheyChange()
    {
        string other = NewName();
        using (SecondPlayer second = new SecondPlayer("a" + other))
        {
            Assert.NotNull(second.EnterTown(other));
            // The pet is composed and sent to fight before this player enters, so this client must
            // show it on arrival.
            second.Run("click pet_button", "wait 2", "click pet_compose_button", "wait 2", "click compose_window/pet_close_small_window",
                "click pet_fight_button", "wait 2");
            ToTown(NewName());
            Assert.NotNull(mGame.WaitFor("label \"Lv.1 小火龙\"", 3f));

            // The second click on the fight button recalls the pet. The GM then raises that player
            // to level 5, and the pet's label must vanish as the new level shows.
            second.Run("click pet_fight_button", "wait 2", "click close_pet_window_button", "type level_input 5", "click gm_commod_btn_bg", "wait 2");
            Assert.DoesNotContain("小火龙", mGame.WaitFor("label \"Lv.5 " + other + "\"", 3f));
        }
    }

    [Fact]
    public void TaskIsFollowedWalkedToByAClickAndFinishedWithItsAward()
    {
        string name = NewName();
        ToTown(name);
        // The guide is passed so that the task list, not the guide, takes the first clicks.
        mGame.PassGuide(mGame.mServer.mRoleServer.FindRole(name));
        string screen = mGame.WaitFor("name_label label \"拜见村长\"", 2f);
        Assert.NotNull(screen);
        Assert.Contains("info_label label \"去(800,0)拜见主城的村长\"", screen);
        Assert.Contains("npc_name label \"村长\"", screen);

        // Clicking the task starts the automatic walk. The task's rewards, 150 and 1000, show once
        // it is done.
        Host.Click("btn");
        Assert.NotNull(mGame.WaitFor("auto_move_window", 1f));
        screen = mGame.WaitFor("reward_item_count label \"150\"", 6f);
        Assert.NotNull(screen);
        Assert.Contains("task_name_label label \"拜见村长\"", screen);
        Assert.Contains("reward_item_count label \"1000\"", screen);
        Assert.DoesNotContain("auto_move_window", screen);
        Assert.Contains("name_label label \"寻找铁匠\"", screen);
        Assert.Contains("level_label label \"2\"", screen);
        // The walk ends short of the task's point at x 800, between 600 and 800.
        Assert.InRange(Character.Self.GetPosition().x, 600f, 800f);
        ServerRole role = mGame.mServer.mRoleServer.FindRole(name);
        Assert.Equal(101000, role.mGold);
        // Only task 9001 is recorded as finished.
        Assert.Equal(new int[] { 9001 }, role.mFinishedTaskList);

        // the task window is the Lua script's, which the talent's task reaches (TalentWindow)
        LuaWindow taskWindow = UI.GetWindow("TaskWindow") as LuaWindow;
        // The Lua task window answers GetTaskBtn even while it is closed.
        Assert.NotNull(taskWindow.RunLuaFun("GetTaskBtn", taskWindow));
        Assert.False(taskWindow.IsOpen());
    }

    [Fact]
    public void NewRoleIsGuidedIntoItsFirstStageAndTheDoneGuideDoesNotComeBack()
    {
        string name = NewName();
        ToTown(name);
        // The guide leads from the stage button to the first stage and its enter button, three
        // clicks in order.
        string screen = mGame.WaitFor("click_guide_rdown", 2f);
        Assert.Contains("text label \"点击这里, 进入关卡\"", screen);
        Host.Click("click_guide_rdown");
        Assert.Contains("text label \"选择第一个关卡\"", mGame.WaitFor("click_guide_ltop", 2f));
        Host.Click("click_guide_ltop");
        Assert.Contains("enter_stage_window", mGame.WaitFor("click_guide_rdown2", 2f));
        Host.Click("click_guide_rdown2");
        Assert.NotNull(mGame.WaitFor("common_battle_window", 5f));
        // The server keeps guide 1001 as done, and that is why a new login shows no guide.
        Assert.Equal(1001, mGame.mServer.mRoleServer.FindRole(name).mGuideID);

        // a new login: the town without the guide
        mGame.LoginAgain();
        // No guide element may appear within one second of logging in again.
        Assert.Null(mGame.WaitFor("click_guide", 1f));
    }
}
