/*
 * Each test works the shared game by clicking and typing into named widgets through Host, then
 * checks the screen text that WaitFor hands back. ToTown restarts the game and registers a fresh
 * account and role under a new name, so no two tests share a role on the in-process server.
 * ToSettings and ToRenameCard start from the town that ToTown reaches. Dispose puts the SDK type
 * back, because ToTown changes it.
 */
using System;
using UnityEngine;
using Xunit;

// The small windows, in the shared game: the server's announcement at the start, the exit window on Android's back
// key; from the town's settings (SetUpWindow): the sound settings kept, a gift key sent to the server (its gift mailed),
// the real name check; from the bag (RoleEquipWindow, ItemTipsWindow): the rename card, whose new name the server gives
// the role
[Collection("Game")]
public class MiscTests : IDisposable
{
    readonly GameFixture mGame;
    /// <summary>
    /// Read when the test class is built, so that Dispose can restore it after ToTown sets it to
    /// NONE.
    /// </summary>
    readonly SDK_TYPE mSDKType = CommonParam.UseSDKType;

    public MiscTests(GameFixture game)
    {
        mGame = game;
    }

    // the bag is left as the player leaves it (RoleEquipWindow.OnClose needs the character that a restart clears)
    public void Dispose()
    {
        CommonParam.UseSDKType = mSDKType;
        Host.Click("close_role_equip_window_button");
    }

    /// <summary>
    /// Types an empty string into the input first, then the text.
    /// </summary>
    static void TypeText(string name, string text)
    {
        Host.Type(name, string.Empty);
        Host.Type(name, text);
    }

    /// <summary>
    /// "M" followed by the first 7 hex digits of a new Guid gives an 8-character name, so accounts
    /// and roles never clash with those made by earlier tests.
    /// </summary>
    static string NewName()
    {
        return "M" + Guid.NewGuid().ToString("N").Substring(0, 7);
    }

    // back at the login window, a new account with a new role of that name: the town's main window
    void ToTown(string name)
    {
        // With no SDK, the restart stops at the account login instead of logging in by itself.
        CommonParam.UseSDKType = SDK_TYPE.NONE;
        GlobalModule.RestartGame();
        Assert.NotNull(mGame.WaitFor("login_window_close_button", 5f));
        Host.Wait(1f);
        Host.Click("login_window_close_button");
        Assert.NotNull(mGame.WaitFor("register_account_button", 1f));
        Host.Click("register_account_button");
        Host.Wait(1f);
        TypeText("input_account", name);
        TypeText("input_password", "secret1");
        TypeText("input_password_again", "secret1");
        Host.Click("register_account_ok_button");
        Host.Wait(2f);
        Host.Click("login_button");
        // Registering and logging in can take up to 10 seconds to reach role creation.
        Assert.NotNull(mGame.WaitFor("creat_role_ok_button", 10f));
        TypeText("name_input", name);
        Host.Click("creat_role_ok_button");
        // The settings button only shows once the town's main window is up.
        Assert.NotNull(mGame.WaitFor("set_up_button", 10f));
    }

    void ToSettings()
    {
        ToTown(NewName());
        Host.Click("set_up_button");
        Assert.NotNull(mGame.WaitFor("set_up_window", 1f));
    }

    // the rename card that a new role carries: bag, its item page, the card's tips, use
    void ToRenameCard()
    {
        Host.Click("role_equip_button");
        Assert.NotNull(mGame.WaitFor("role_equip_window", 1f));
        Host.Click("item_button");
        Assert.NotNull(mGame.WaitFor("bag_icon_button", 1f));
        Host.Click("bag_icon_button");
        // The first bag slot must be the rename card, or the use button below would act on some
        // other item.
        Assert.Contains("item_name label \"[23aaff]改名卡\"", mGame.WaitFor("item_tips_window", 1f));
        Host.Click("item_common_button");
        Assert.NotNull(mGame.WaitFor("change_player_name_window", 1f));
    }

    [Fact]
    public void ServerAnnouncementComesUpOverTheLoginWindow()
    {
        // This is the screen the fixture captured at the login window, so the test needs no
        // navigation.
        Assert.Contains("head_title label \"欢迎来到游戏\"", mGame.mLoginWindowScreen);
        Assert.Contains("login_window_announcement_button", mGame.mLoginWindowScreen);
    }

    [Fact]
    public void BackKeyOpensTheExitWindowAndCancelClosesIt()
    {
        // Escape stands in for Android's back key.
        Host.Key("Escape");
        Assert.Contains("cancle_exit_application_label label \"取消\"", mGame.WaitFor("application_exit_window", 1f));
        Host.Click("cancle_exit_application_button");
        // Waits one frame so the window has closed before the screen is read.
        Host.Wait(Host.FrameTime);
        Assert.DoesNotContain("application_exit_window", Host.Show());
    }

    [Fact]
    public void SoundSettingsAreKeptInPlayerPrefs()
    {
        ToSettings();
        // The volume and the sound toggle are set, then the window is closed and reopened, so the
        // asserts below see values that were reloaded.
        Host.Type("volume_slider", "0.4");
        Host.Click("set_up_close_button");
        Host.Click("set_up_window_close_button");
        Host.Wait(0.5f);
        Host.Click("set_up_button");

        string screen = mGame.WaitFor("set_up_window", 1f);
        Assert.Contains("volume_slider slider 0.4", screen);
        Assert.Contains("set_up_close_button sprite \"\"\n        select_sprite", screen);
        Assert.Equal(-1, PlayerPrefs.GetInt(SoundManager.msSoundOpenStateKey));
        Assert.Equal(0.4f, PlayerPrefs.GetFloat(SoundManager.msVolumeRateKey));
    }

    [Fact]
    public void GiftKeyIsExchangedOnceThenRefusedAsUsed()
    {
        ToSettings();
        Host.Click("gift_code_button");
        Assert.NotNull(mGame.WaitFor("cd_key_window", 1f));
        Host.Type("cd_key_window/input", "WELCOME8");
        Host.Click("cd_key_exchange_button");
        // On success the key window closes and the game reports that the gift went to the mailbox.
        Assert.DoesNotContain("cd_key_window", mGame.WaitFor("\"兑换成功,请到邮箱中查看\"", 3f));
        // its gift comes by mail
        Assert.NotNull(mGame.WaitFor("\"你有新邮件未读取\"", 2f));
        ServerRole role = mGame.mServer.mRoleServer.FindRole(CharacterGameData.Self.mRoleBaseData.mName);
        // The key's gift is the first item of the role's first mail on the server.
        Assert.Equal(8888, role.mMailList[0].mItemList[0].mRewardCount);

        Host.Click("gift_code_button");
        // Sending the same key again is refused and the window stays open.
        Host.Type("cd_key_window/input", "WELCOME8");
        Host.Click("cd_key_exchange_button");
        Assert.Contains("cd_key_window", mGame.WaitFor("\"礼包码已被使用\"", 3f));
    }

    [Fact]
    public void UnknownGiftKeyIsRefused()
    {
        ToSettings();
        Host.Click("gift_code_button");
        Host.Type("cd_key_window/input", "ABCDEFGH");
        Host.Click("cd_key_exchange_button");
        // A key the server does not know is refused, and the window stays open.
        Assert.Contains("cd_key_window", mGame.WaitFor("\"无效的礼包码\"", 3f));
    }

    [Fact]
    public void RealNameWithAStandardIdNumberIsVerified()
    {
        ToSettings();
        Host.Click("real_name_authentication_button");
        Assert.NotNull(mGame.WaitFor("real_name_authentication_window", 1f));
        Host.Type("real_name_authentication_window/name_input", "张三丰");
        // An 18-digit ID number in the standard form.
        Host.Type("num_input", "110101199003071234");
        Host.Click("real_name_authentication_ok_button");
        Assert.DoesNotContain("real_name_authentication_window", mGame.WaitFor("\"验证成功\"", 2f));
    }

    [Fact]
    public void RenameCardFromTheBagRenamesTheRole()
    {
        ToTown(NewName());
        ToRenameCard();
        string name = NewName();
        TypeText("change_player_name_window/name_input", name);
        Host.Click("change_player_name_ok_button");

        string screen = mGame.WaitFor("\"修改成功\"", 3f);
        // The new name shows on the role's name label, and the server finds the role under that
        // name.
        Assert.Contains("name label \"" + name + "\"", screen);
        Assert.DoesNotContain("change_player_name_window", screen);
        Assert.NotNull(mGame.mServer.mRoleServer.FindRole(name));
    }

    [Fact]
    public void NameOfAnotherRoleIsRefused()
    {
        // The first role only holds the name; the second role, made next, tries to take it.
        string taken = NewName();
        ToTown(taken);
        ToTown(NewName());
        ToRenameCard();
        TypeText("change_player_name_window/name_input", taken);
        Host.Click("change_player_name_ok_button");

        // The refusal leaves the rename window open.
        Assert.Contains("change_player_name_window", mGame.WaitFor("\"该名字已被使用\"", 3f));
    }
}
