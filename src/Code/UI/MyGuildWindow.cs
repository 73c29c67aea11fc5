/*
 * Hosts the guild screen: a shared header with the guild name, level and activity icon, plus four
 * page buttons (info, member, function, chat), each opening its own child window. meCurPage holds
 * the active page. OpenPageWindow and ClosePageWindow open and close the child window for that
 * page, and RefreshPageButtonSelectInfo moves a highlight over its button. Open caches the button
 * objects, sets the page from the parameter, then redraws from local data or after a server
 * refresh. The Visible* and UpgrateSuccess methods are called from other windows to hide header
 * parts or update the level.
 */
using UnityEngine;

public class MyGuildWindow : tWindow 
{
    #region UI_MESSAGE_DEFINE
    public override void Init()
    {
        // All four buttons share one handler; GuildPageButton tells them apart by the PAGE value
        // that InitPageButtonInfo stores on each button.
        Logic.EventCenter.StaticRegister( "Button_guild_info_button", new WindowEventFactory( this, "GuildPageButton" ) );
        Logic.EventCenter.StaticRegister( "Button_guild_member_button", new WindowEventFactory( this, "GuildPageButton" ) );
        Logic.EventCenter.StaticRegister( "Button_guild_function_button", new WindowEventFactory( this, "GuildPageButton" ) );
        Logic.EventCenter.StaticRegister( "Button_guild_chat_button", new WindowEventFactory( this, "GuildPageButton" ) );
    }
    #endregion

    #region MAIN_LOGIC
    /// <summary>
    /// mSelectButtonObj is the highlight moved onto the selected page button. These references are
    /// filled by InitParams on open and cleared by ResetParams on close.
    /// </summary>
    GameObject mSelectButtonObj = null;
    GameObject mInfoButtonObj = null;
    GameObject mMemberButtonObj = null;
    GameObject mFunctionButtonObj = null;
    GameObject mChatButtonObj = null;

    eGuildPage meCurPage = eGuildPage.eInfo;

	public override void Open( object param )
	{
		base.Open( param );

        RolePropertyWindow windows = UI.GetWindow( "RolePropertyWindow" ) as RolePropertyWindow;
        if( windows != null )
        {
            // The partner property bar is set to show exp and gold while this window is open;
            // OnClose closes it again.
            windows.SetPropertyDataList( new int[] { (int)RESOURCE_TYPE.RESOURCE_EXP, (int)RESOURCE_TYPE.RESOURCE_GOLD } );
            windows.Open( true, this );
        }

        // MainWindow is closed here and reopened by the close-button handler set in
        // CloseWinButton.
        UI.CloseWindow( "MainWindow", true );

        GameCommon.SelfAdaptiveScale( GetSub( "background_texture" ) );
        CloseWinButton();
        // InitParams must run before InitPageButtonInfo, which uses the cached buttons, and before
        // the page parameter is read, because it resets meCurPage to eInfo.
        InitParams();
        InitPageButtonInfo();

        // Only a boxed int above zero picks the page; null, a non-int or a value of 0 or less
        // keeps eInfo.
        if( param != null && param.GetType() == typeof( int ) )
        {
            int targetPage = (int)param;
            if( targetPage > 0 )
                meCurPage = (eGuildPage)targetPage;
        }

        bool bNotRefreshData;
        // NOT_NEED_REFRESH is a one-shot flag: a caller sets it to skip the server request once,
        // and it is cleared here so the next open fetches fresh data.
        if( this.get( "NOT_NEED_REFRESH", out bNotRefreshData ) )
        {
            bNotRefreshData = (bool)get( "NOT_NEED_REFRESH" );
            set( "NOT_NEED_REFRESH", false );
        }
        else
        {
            bNotRefreshData = false;
        }

        if( bNotRefreshData )
        {
            Refresh( null );
        }
        else
        {
            // 刷新公会信息
            CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer( ( respEvt, requestEvt ) =>
            {
                // 请求了，可能已经关了界面
                if( IsOpen() )
                    Refresh( null );
            }
            );
        }

        GuildBattleTime bTime = CharacterGameData.Self.mRoleGuildData.GetBattleTime();
        // If no battle time is held yet, defence arrangement info is requested. Nothing here waits
        // for the reply.
        if( bTime == null )
        {
            tNetEvent evt = Net.StartEvent( "CD_RequestGuildDefenceArrangementInfo" ) as tNetEvent;
            evt.Start();
        }
    }

    void InitParams()
    {
        meCurPage = eGuildPage.eInfo;
        mSelectButtonObj = GetSub( "select_info" );
        mInfoButtonObj = GetSub( "guild_info_button" );
        mMemberButtonObj = GetSub( "guild_member_button" );
        mFunctionButtonObj = GetSub( "guild_function_button" );
        mChatButtonObj = GetSub( "guild_chat_button" );
    }

    void ResetParams()
    { 
        mSelectButtonObj = null;
        mInfoButtonObj = null;
        mMemberButtonObj = null;
        mFunctionButtonObj = null;
        mChatButtonObj = null;
    }

    void InitPageButtonInfo()
    {
        SetAllLabels( mInfoButtonObj, GameCommon.Translate( "信息" ) );
        SetAllLabels( mMemberButtonObj, GameCommon.Translate( "成员" ) );
        SetAllLabels( mFunctionButtonObj, GameCommon.Translate( "功能" ) );
        SetAllLabels( mChatButtonObj, GameCommon.Translate( "聊天" ) );

        GameCommon.GetButtonData( mInfoButtonObj ).set( "PAGE", (int)( eGuildPage.eInfo ) );
        GameCommon.GetButtonData( mMemberButtonObj ).set( "PAGE", (int)( eGuildPage.eMember ) );
        GameCommon.GetButtonData( mFunctionButtonObj ).set( "PAGE", (int)( eGuildPage.eFunction ) );
        GameCommon.GetButtonData( mChatButtonObj ).set( "PAGE", (int)( eGuildPage.eChat ) );
    }

    void RefreshPageButtonSelectInfo()
    {
        GameObject selectObject = null;
        string labelStr = string.Empty;
        // Any page that is not info, member or function falls through to the chat button.
        if( meCurPage == eGuildPage.eInfo )
        {
            selectObject = mInfoButtonObj;
            labelStr = GameCommon.Translate( "信息" );
        }
        else if( meCurPage == eGuildPage.eMember )
        {
            selectObject = mMemberButtonObj;
            labelStr = GameCommon.Translate( "成员" );
        }
        else if( meCurPage == eGuildPage.eFunction )
        {
            selectObject = mFunctionButtonObj;
            labelStr = GameCommon.Translate( "功能" );
        }
        else
        {
            selectObject = mChatButtonObj;
            labelStr = GameCommon.Translate( "聊天" );
        }

        // The highlight is placed at the chosen button's local position and given its label, so it
        // looks like the pressed button.
        mSelectButtonObj.transform.localPosition = selectObject.transform.localPosition;
        GameCommon.SetAllLabelText( mSelectButtonObj, labelStr );
    }

    void CloseWinButton()
    {
        UIButtonClose closeButton = GetComponent<UIButtonClose>( "close_my_guild_window_button" );
        if( closeButton != null )
        {
            closeButton.mCloseHandle = () =>
            {
                Close();
                UI.OpenWindow( "MainWindow" );
            };
        }
    }

    public override void OnClose()
    {
        ResetParams();
        // With the default argument, this closes only the current page's child window.
        ClosePageWindow();
        UI.ClosePartnerWindow( "RolePropertyWindow", this );
        UI.CloseWindow( "GuildSkillInfoWindow", true );

        UI.CloseWindow( "GuildStageWindow", true );
        UI.CloseWindow( "GuildDonateFrangmentWindow", true );
        UI.CloseWindow( "GuildTreasureNotJoinWindow", true );
        UI.CloseWindow( "GuildTreasureAlreadyJoinWindow", true );
    }

    public override bool Refresh( object param )
    {
        RoleGuildData data = CharacterGameData.Self.mRoleGuildData;
        // Without guild data, nothing is drawn and false is returned.
        if( data == null )
            return false;

        #region set_info
        GameObject commonInfo = GetSub( "common_info" );
        string spriteName = GuildListWindow.GetSpriteNameByActiveDegree( data.mActiveDegree );
        GameCommon.SetUISpriteEx( commonInfo, "active_degree_icon", spriteName, true );
        GameCommon.SetUIText( commonInfo, "guild_name", data.mName );
        #endregion

        RefreshPageButtonSelectInfo();

        // 退回功能界面的菜单按键
        VisibleGuildSkillInfo( false );
        // 关闭阶段战斗按键
        VisibleGuildStageInfo( false );

        ShowMemberButtonNewIcon();
        ShowChatButtonNewIcon();

        ShowGuildLevel();

        // All four child windows are closed first, so none is left over from a page chosen
        // earlier. Then only the current one is reopened, passing false so the info window
        // animates in.
        ClosePageWindow( true );
        OpenPageWindow( false );

        return true;
    }

    void ShowGuildLevel()
    {
        GameObject commonInfo = GetSub( "common_info" );
        GameCommon.SetUIText( commonInfo, "guild_level", CharacterGameData.Self.mRoleGuildData.mLevel.ToString() );
    }

    void OpenPageWindow( bool bNotTween = true )
    {
        if( meCurPage == eGuildPage.eInfo )
        {
            UI.OpenWindow( "MyGuildBaseInfoWindow", bNotTween );
        }
        else if( meCurPage == eGuildPage.eMember )
        {
            UI.OpenWindow( "MyGuildMemberInfoWindow" );
        }
        else if( meCurPage == eGuildPage.eFunction )
        {
            int secondType;
            // SECOND_TYPE is used once: after it is read it is reset to 0, so later function-page
            // opens do not reuse it.
            if( get( "SECOND_TYPE", out secondType ) )
            {
                set( "SECOND_TYPE", 0 );
            }
            UI.OpenWindow( "MyGuildFunctionInfoWindow", secondType );
        }
        else if( meCurPage == eGuildPage.eChat )
        {
            UI.OpenWindow( "MyGuildChatInfoWindow" );
        }
    }

    void ClosePageWindow( bool bCloseAll = false )
    {
        if( bCloseAll || meCurPage == eGuildPage.eInfo )
        {
            UI.CloseWindow( "MyGuildBaseInfoWindow", true );
        }

        if( bCloseAll || meCurPage == eGuildPage.eMember )
        {
            UI.CloseWindow( "MyGuildMemberInfoWindow", true );
        }

        if( bCloseAll || meCurPage == eGuildPage.eFunction )
        {
            UI.CloseWindow( "MyGuildFunctionInfoWindow", true );
        }

        if( bCloseAll || meCurPage == eGuildPage.eChat )
        {
            UI.CloseWindow( "MyGuildChatInfoWindow", true );
        }
    }

    public void ShowMemberButtonNewIcon()
    {
        GameObject memberButton = GetSub( "guild_member_button" );
        if( memberButton == null )
            return ;

        bool bHaveApplication = CharacterGameData.Self.mRoleGuildData.mApplyDic.Count > 0;
        bool bMember = CharacterGameData.Self.mRoleGuildData.IsNormalMember();
        // The new icon shows only when join applications are waiting and the player is not a
        // normal member.
        GameCommon.SetUIVisiable( memberButton, "new_icon", bHaveApplication && !bMember );
    }

    public void ShowChatButtonNewIcon()
    {
        GameObject chatButton = GetSub( "guild_chat_button" );
        if( chatButton == null )
            return;

        bool bHaveUnReadMessage = CharacterGameData.Self.mRoleGuildData.GetUnreadMessageCount() > 0;
        GameCommon.SetUIVisiable( chatButton, "new_icon", bHaveUnReadMessage );
    }

    #region call_outter_method
    /// <summary>
    /// Called by the upgrade window after a level-up; only the level text is redrawn.
    /// </summary>
    public void UpgrateSuccess()
    {
        ShowGuildLevel();
    }

    public void VisibleGuildSkillInfo( bool bVisible )
    {
        // Showing a sub view hides the page buttons, level and name, and hiding it shows them
        // again. The fragment-donate and treasure variants below do the same.
        SetVisible( !bVisible, "button_parent", "guild_level", "guild_name" );
    }

    public void VisibleGuildFrangmentDonateInfo( bool bVisible )
    {
        SetVisible( !bVisible, "button_parent", "guild_level", "guild_name" );
    }

    public void VisibleGuildTreasureInfo( bool bVisible )
    {
        SetVisible( !bVisible, "button_parent", "guild_level", "guild_name" );
    }

    public void VisibleGuildStageInfo( bool bVisible )
    {
        // Unlike the other variants, this one leaves guild_level visible.
        SetVisible( !bVisible, "button_parent", "guild_name" );
    }
    #endregion

    #endregion 

    #region EVENT_PROCESS
    public void GuildPageButton( NiceData data )
    {
        int page = (int)data.get( "PAGE" );
        eGuildPage targetPage = (eGuildPage)page;
        // Pressing the page that is already shown does nothing.
        if( targetPage == meCurPage )
            return;

        // This must come before meCurPage is changed, because ClosePageWindow closes the window of
        // the current page; after the change it would close the new page's window instead.
        ClosePageWindow();

        meCurPage = targetPage;
        // The default argument is used here, so the info window opens without an animation when
        // the player switches pages.
        OpenPageWindow();

        RefreshPageButtonSelectInfo();
    }
    #endregion

}
