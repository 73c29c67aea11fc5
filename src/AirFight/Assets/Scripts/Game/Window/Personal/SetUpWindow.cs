/*
 * Drives a personal settings panel. On open it loads the sound-effect, background-music and volume
 * settings from PlayerPrefs into three fields, and Refresh then draws the role details, the toggle
 * buttons and the volume slider from those fields. Button events registered in Init go to the
 * public handlers at the bottom. Each toggle handler changes one field, saves it, redraws its part
 * of the panel and pushes the new value to SoundManager. Dragging the slider saves the volume and
 * turns on any channel that is off. The role-change and logout handlers tear down the main window
 * and the game data before returning to login.
 */
using UnityEngine;

public class SetUpWindow : tWindow
{
    /// <summary>
    /// True while sound effects play; set in OnOpen from the saved value and afterwards changed
    /// only through the open and close handlers.
    /// </summary>
    private bool mbSoundOpenState = false;
    private bool mbBgMusicOpenState = false;
    /// <summary>
    /// Volume from 0 to 1, shown on the slider and shared by both channels; a closed channel is
    /// sent 0 instead, so this rate is kept while muted.
    /// </summary>
    private float mShowVolumeRate = 0f;

    public SetUpWindow()
    {
    }

    public override void Init()
    {
        // Each button event is paired with a handler named by a string; these strings match the
        // public handler names further down, so renaming a handler means changing its string here
        // too.
        Logic.EventCenter.StaticRegister("Button_set_up_open_button", new WindowEventFactory(this, "SoundOpenButton"));
        Logic.EventCenter.StaticRegister("Button_set_up_close_button", new WindowEventFactory(this, "SoundCloseButton"));

        Logic.EventCenter.StaticRegister("Button_set_up_bg_music_open_button", new WindowEventFactory(this, "BgMusicOpenButton"));
        Logic.EventCenter.StaticRegister("Button_set_up_bg_music_close_button", new WindowEventFactory(this, "BgMusicCloseButton"));

        Logic.EventCenter.StaticRegister("Button_change_role_button", new WindowEventFactory(this, "ChangeRoleButton"));
        Logic.EventCenter.StaticRegister("Button_exit_login_button", new WindowEventFactory(this, "ExitLoginButton"));
        Logic.EventCenter.StaticRegister("Button_gift_code_button", new WindowEventFactory(this, "GiftCodeButton"));
        Logic.EventCenter.StaticRegister("Button_real_name_authentication_button", new WindowEventFactory(this, "RealNameAuthenticationButton"));
    }
    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        // A stored 1 reads as on and -1 as off; with no saved key the getters return 1, so both
        // channels start on the first time.
        mbSoundOpenState = GetSoundOpenState() > 0 ? true : false;
        mbBgMusicOpenState = GetBgMusicOpenState() > 0 ? true : false;
        // Defaults to 1, full volume, when nothing has been saved.
        mShowVolumeRate = GetVolumeRate();

        // The fields must be loaded before Refresh, since every Show method reads them.
        Refresh(null);
    }
    public override void OnClose()
    {
        mbSoundOpenState = false;
        mShowVolumeRate = 0f;

    }
    public override bool Refresh(object param)
    {
        ShowButtons();

        ShowDetailInfo();

        ShowSoundState();
        ShowBgMusicState();

        ShowVolumeSlide();
        ShowVolumeSlideGray();
        return true;
    }

    private void ShowButtons()
    {
        // The unboxing cast needs this config entry to hold a bool.
        bool show_gift_code = (bool)DataCenter.mGlobalConfig.GetData("SHOW_GIFT_CODE", "VALUE");

        GameObject gift_code_button_go = this.GetSub("gift_code_button");
        if (gift_code_button_go != null)
            GameObjectExt.SetActiveBetter(gift_code_button_go, show_gift_code);

        GameObject exit_login_button_go = this.GetSub("exit_login_button");
        if (exit_login_button_go != null)
        {
            // With the gift-code button shown, the exit button sits at x 0; otherwise it moves to
            // x 170. Its y and z are kept.
            Vector3 localpos = exit_login_button_go.transform.localPosition;
            exit_login_button_go.transform.localPosition = new Vector3(show_gift_code ? 0 : 170, localpos.y, localpos.z);
        }

    }

    private void ShowDetailInfo()
    {
        GameObject detail_info_go = GetSub("detail_info");
        UICommon.SetRoleSelfHeadIcon(detail_info_go, "head_icon", false);

        GameCommon.SetUIText(detail_info_go, "name", CharacterGameData.Self.mRoleBaseData.mName);
        GameCommon.SetUIText(detail_info_go, "level", CharacterGameData.Self.mRoleBaseData.mLevel.ToString());

        // Shown as current over needed, for example 350 and 1000 give "350/1000".
        int nowlevelExp = CharacterGameData.Self.mRoleBaseData.mLevelExp;
		int totalExp = CharacterGameData.Self.mRoleBaseData.mCurNeedExp; 
        GameCommon.SetUIText(detail_info_go, "exp", string.Format("{0}/{1}", nowlevelExp,totalExp));

        // The translated placeholder stays unless the role belongs to a guild.
        string guild_name = GameCommon.Translate("无");
        if (CharacterGameData.Self.mRoleGuildData.HaveGuild())
            guild_name = CharacterGameData.Self.mRoleGuildData.mName;
        GameCommon.SetUIText(detail_info_go, "guild_name", guild_name);

        GameCommon.SetUIText(detail_info_go, "server_name", GetServerName());
        // The line number comes from the town scene's logic thread, and it is 0 outside a town.
        GameCommon.SetUIText(detail_info_go, "line", string.Format(GameCommon.Translate("{0}线"), GetLoginThreadID()));
    }
    /// <summary>
    /// Tries three sources in turn: the server id saved with the account, then the server picked at
    /// login, then the last key of the server table. If none yields a record, it falls back to a
    /// translated placeholder.
    /// </summary>
    private string GetServerName()
    {
        string serverName = GameCommon.Translate("未知");
        string username = string.Empty, password = string.Empty;
        int serverid;
        DataTable.DataRecord serverInfo = null;
        if (LoginGameServerEvent.ReadAccountPassword(out username, out password, out serverid))
            serverInfo = LoginProcess.GetServerInfo(serverid);
       
        if (serverInfo == null)
            serverInfo = LoginProcess.mSelectServerInfo;
        if (serverInfo == null && LoginProcess.mServerInfoTable != null && LoginProcess.mServerInfoTable.GetRecordCount() > 0)
        {
            // The loop keeps overwriting serverid, so it ends on the last key the table
            // enumerates; a key of 0 or less is not looked up.
            foreach (int value in LoginProcess.mServerInfoTable.GetAllRecord().Keys)
            {
                serverid = value;
            }
            if (serverid > 0)
                serverInfo = LoginProcess.GetServerInfo(serverid);
        }
        if (serverInfo != null)
            serverName = (string)serverInfo["SERVER_NAME"];

        return serverName;
    }
    private int GetLoginThreadID()
    {
        int thread_id = 0;
        // Only a TownScene carries a logic thread id.
        if (GameScene.Self is TownScene)
        {
            return (GameScene.Self as TownScene).mLogicThreadID;
        }
        return thread_id;
    }

    /// <summary>
    /// 游戏音乐音效
    /// </summary>
    private void ShowSoundState()
    {
        // The open and close buttons get opposite flags for their select sprite, so one of the two
        // looks selected.
        GameObject set_up_open_button_go = this.GetSub("set_up_open_button");
        GameCommon.SetUIVisiable(set_up_open_button_go, mbSoundOpenState, "select_sprite");

        GameObject set_up_close_button_go = this.GetSub("set_up_close_button");
        GameCommon.SetUIVisiable(set_up_close_button_go, !mbSoundOpenState, "select_sprite");
    }
    private void ChangeSoundState()
    {
        float volumeRate = 0f;
        // Off sends a rate of 0 and on sends the slider's rate, e.g. slider 0.6 gives 0.6, and a
        // closed channel gives 0.
        if (mbSoundOpenState)
        {
            volumeRate = mShowVolumeRate;
        }
        SoundManager.ChangeSoundVolumeRate(volumeRate);
    }

    private void SaveSoundState()
    {
        // Saved as 1 or -1 so that the greater-than-zero test in OnOpen recovers the flag.
        PlayerPrefs.SetInt(SoundManager.msSoundOpenStateKey, mbSoundOpenState ? 1 : -1);
    }
    private int GetSoundOpenState()
    {
        // The default of 1 means sound is on when nothing has been saved.
        int ret = 1;
        if (PlayerPrefs.HasKey(SoundManager.msSoundOpenStateKey))
        {
            ret = PlayerPrefs.GetInt(SoundManager.msSoundOpenStateKey);
        }
        return ret;
    }

    /// <summary>
    /// 游戏背景音乐
    /// </summary>
    private void ShowBgMusicState()
    {
        GameObject bgMusic_open_button_go = this.GetSub("set_up_bg_music_open_button");
        GameCommon.SetUIVisiable(bgMusic_open_button_go, mbBgMusicOpenState, "select_sprite");

        GameObject bgMusic_close_button_go = this.GetSub("set_up_bg_music_close_button");
        GameCommon.SetUIVisiable(bgMusic_close_button_go, !mbBgMusicOpenState, "select_sprite");
    }
    /// <summary>
    /// Same rule as ChangeSoundState, applied to background music through its own SoundManager
    /// call.
    /// </summary>
    private void ChangeBgMusicState()
    {
        float volumeRate = 0f;
        if (mbBgMusicOpenState)
        {
            volumeRate = mShowVolumeRate;
        }
        SoundManager.ChangeBgMusicVolumeRate(volumeRate);
    }

    private void SaveBgMusicState()
    {
        PlayerPrefs.SetInt(SoundManager.msBgMusicOpenStateKey, mbBgMusicOpenState ? 1 : -1);
    }
    private int GetBgMusicOpenState()
    {
        // The default of 1 means music is on when nothing has been saved.
        int ret = 1;
        if (PlayerPrefs.HasKey(SoundManager.msBgMusicOpenStateKey))
        {
            ret = PlayerPrefs.GetInt(SoundManager.msBgMusicOpenStateKey);
        }
        return ret;
    }

    /// <summary>
    /// 音量
    /// </summary>
    private void ShowVolumeSlide()
    {
        UISlider slider = this.GetComponent<UISlider>("volume_slider");
        if (slider == null)
            return;

        // Clearing first keeps repeated Refresh calls from stacking handlers, and the value
        // assignment below runs with no handler attached.
        slider.onChange.Clear();
        // Clamped because the saved rate comes straight from PlayerPrefs.
        slider.value = Mathf.Clamp01(mShowVolumeRate);
        slider.onChange.Add(new EventDelegate(delegate ()
        {
            // The guard skips saving when the value has not moved. The field is set before
            // ChangeVolumeRate, so a forced channel opening uses the new rate.
            if (mShowVolumeRate != slider.value)
            {
                mShowVolumeRate = slider.value;
                SaveVolumeRate();
                ChangeVolumeRate();
            }
        }));
    }
    private void ShowVolumeSlideGray()
    {
        GameObject volume_slider_go = this.GetSub("volume_slider");
        // Every sprite under the slider is grayed, not only the thumb.
        UISprite[] sprites = volume_slider_go.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            // Gray only when both channels are off; one open channel keeps the slider normal.
            UICommon.SetUISpriteGrayState(sprite, !mbSoundOpenState && !mbBgMusicOpenState);
        }

    }
    private void ChangeVolumeRate()
    {
        //拖动音量强制开启音乐音效
        if (!mbSoundOpenState)
            SoundOpenButton(null);
        if (!mbBgMusicOpenState)
            BgMusicOpenButton(null);

        // Applied after the channels are opened, so the final volume is the slider value.
        SoundManager.ChangeVolumeRate(mShowVolumeRate);
    }
    private void SaveVolumeRate()
    {
        PlayerPrefs.SetFloat(SoundManager.msVolumeRateKey, mShowVolumeRate);
    }
    private float GetVolumeRate()
    {
		// Full volume when no rate has been saved.
		float ret = 1;
        if (PlayerPrefs.HasKey(SoundManager.msVolumeRateKey))
        {
            ret = PlayerPrefs.GetFloat(SoundManager.msVolumeRateKey);
        }
        return ret;
    }

    public void SoundOpenButton(NiceData data)
    {
        // A click on a toggle that is already open does nothing, so the state is not saved again.
        if (mbSoundOpenState)
            return;

        // Order: set the flag, save it, redraw the toggles, push the volume, then update the
        // slider's gray state, which reads both flags.
        mbSoundOpenState = true;
        SaveSoundState();
        ShowSoundState();
        ChangeSoundState();
        ShowVolumeSlideGray();
    }
    public void SoundCloseButton(NiceData data)
    {
        // A click on a toggle that is already closed does nothing.
        if (!mbSoundOpenState)
            return;

        mbSoundOpenState = false;
        SaveSoundState();
        ShowSoundState();
        ChangeSoundState();
        ShowVolumeSlideGray();
    }

    public void BgMusicOpenButton(NiceData data)
    {
        // Same order as SoundOpenButton, applied to background music.
        if (mbBgMusicOpenState)
            return;

        mbBgMusicOpenState = true;
        SaveBgMusicState();
        ShowBgMusicState();
        ChangeBgMusicState();
        ShowVolumeSlideGray();
    }
    public void BgMusicCloseButton(NiceData data)
    {
        if (!mbBgMusicOpenState)
            return;

        mbBgMusicOpenState = false;
        SaveBgMusicState();
        ShowBgMusicState();
        ChangeBgMusicState();
        ShowVolumeSlideGray();
    }

    /// <summary>
    /// 换人
    /// </summary>
    /// <param name="data"></param>
    public void ChangeRoleButton(NiceData data)
    {
        // Tears down the main window and the game data, then asks an existing LoginWindow to log
        // in again. The close tween calls Close when it ends.
        UI.CloseWindow("MainWindow", true);
        PlayTweenScaleAnim(mWinPrefabName, false, null, Close);
        GlobalModule.ResetGameData();

        LoginWindow loginWindow = UI.GetWindow("LoginWindow") as LoginWindow;
        if (loginWindow != null)
        {
            // If no LoginWindow exists, nothing here starts the new login.
            loginWindow.LoginButton(null);
        }
    }
    /// <summary>
    /// 退出游戏
    /// </summary>
    /// <param name="data"></param>
    public void ExitLoginButton(NiceData data)
    {
        // With the QUICK SDK only its logout is called; this branch does not close windows or
        // reset game data itself.
        if(CommonParam.UseSDKType == SDK_TYPE.QUICK)
        {
            quicksdk.QuickSDK.getInstance().logout();
        }
        else
        {
            // Same teardown as ChangeRoleButton, but the login window is opened rather than told
            // to log in.
            UI.CloseWindow("MainWindow", true);
            PlayTweenScaleAnim(mWinPrefabName, false, null, Close);
            GlobalModule.ResetGameData();
            UI.OpenWindow("LoginWindow");
        }
    }

    /// <summary>
    /// 礼品码兑换
    /// </summary>
    /// <param name="data"></param>
    public void GiftCodeButton(NiceData data)
    {
        UI.OpenWindow("CdKeyWindow");
    }

    public void RealNameAuthenticationButton(NiceData data)
    {
        UI.OpenWindow("RealNameAuthenticationWindow");
    }
}
