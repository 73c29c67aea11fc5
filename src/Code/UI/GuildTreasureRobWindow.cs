/*
 * Lists other guilds' treasure teams that can be robbed. The list is requested 20 at a time from
 * RoleGuildData, using a page counter that advances while more pages exist and wraps to 0 after
 * the last one, so the change button cycles through the pages. Rows are sorted and then filled by
 * a coroutine. The start button hands the chosen team's ID to
 * GuildTreasureAlreadyJoinWindow.StartRob, asking for confirmation first when the target is
 * stronger. The change button stays disabled from a click until a successful response.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildTreasureRobWindow : tWindow
{
    #region ui_message_define
    public override void Init()
    {
        // Button events are routed by name to the public handlers GuildTreasureRobStartButton and
        // GuildTreasureChangeButton on this window.
        Logic.EventCenter.StaticRegister( "Button_guild_treasure_rob_start_button", new WindowEventFactory( this, "GuildTreasureRobStartButton" ) );
        Logic.EventCenter.StaticRegister( "Button_guild_treasure_rob_change_button", new WindowEventFactory( this, "GuildTreasureChangeButton" ) );
    }
    #endregion

    #region variables
    /// <summary>
    /// Handle of the running row-fill coroutine, kept so Refresh and OnClose can stop it.
    /// </summary>
    Coroutine mTweenWrapContent = null;
    /// <summary>
    /// Page index sent with the next list request.
    /// </summary>
    int mRobListRequestPage = 0;
    #endregion

    #region main_logic
    public override void OnOpen()
    {
        TweenWindowOpen( "black_background" );
        mRobListRequestPage = 0;
        RequestTreasureListToRob();
    }

	void RequestTreasureListToRob()
	{
        // For example, page 0 answered with haveNext true sets the counter to 1, so the next
        // change click asks for page 1. A page answered with haveNext false resets the counter to
        // 0.
        RoleGuildData.RequestTreasureListToRob( mRobListRequestPage, 20, ( errorCode, list, haveNext ) =>
            {
                if( errorCode != ERROR_CODE.ERROR_NONE )
                {
                    UI.ShowTopMessage( errorCode );
                    return;
                }

                // A response that arrives after the window closed leaves both the page counter and
                // the rows untouched.
                if( !IsOpen() )
                    return ;

                if( haveNext )
                {
                    mRobListRequestPage++;
                }
                else
                {
                    mRobListRequestPage = 0;
                }

                Refresh( list );
                // The change button is re-enabled only here, after a successful response.
                ActivateRobChangeButton( true );
            });
	}

	public override bool Refresh( object param )
	{
        // A null param gives an empty list and therefore zero rows.
        List<GuildTreasureData> dataList = new List<GuildTreasureData>();
        if( param != null )
        {
            dataList = param as List<GuildTreasureData>;
        }

        dataList.Sort( SortRob );

        UIWrapContent wrapContent = GetComponent<UIWrapContent>( "wrap" );

        #region stop tween wrap
        // Stops the previous fill so it cannot keep writing rows from an older list.
        if( mTweenWrapContent != null )
        {
            this.StopCoroutine( mTweenWrapContent );
            mTweenWrapContent = null;
        }
        #endregion

        // The callback captures this sorted dataList, so each index maps to the sorted order.
        mTweenWrapContent = this.StartCoroutine(
                    UICommon.TweenWrapContent( wrapContent, dataList.Count, ( obj, index ) =>
                            {
                                ShowSingleTreasureInfo( obj, dataList[ index ] );
                            } ) );

        return true;
	}

    /// <summary>
    /// Compares by total fight power first, then by estimated rob income, with the flags shown.
    /// Fight power is truncated to int first, so 1500.7 and 1500.2 both become 1500, and income
    /// decides their order.
    /// </summary>
    int SortRob( GuildTreasureData a, GuildTreasureData b )
    {
 		SortListParam sp1 = new SortListParam( (int)a.mTotalFightPower, (int)b.mTotalFightPower, true );
        SortListParam sp2 = new SortListParam( a.GetRobEstimateIncome(), b.GetRobEstimateIncome(), false );
        return UICommon.SortList( sp1, sp2 );
    }

    #region show_single_treasure_info
    void ShowSingleTreasureInfo( GameObject obj, GuildTreasureData data )
    {
        DataTable.DataRecord record = data.mRecord;
        // A row whose data has no table record is left as it was.
        if( record == null )
            return ;

        int tokenType = (int)( record[ "TREASURE_TOKEN_TYPE" ] );
        int tokenID = (int)( record[ "TREASURE_TOKEN_ID" ] );

        GameObject tokenObj = GameCommon.FindObject( obj, "small_tips_button" );
        // TYPE and INDEX are stored on the token button next to its icon and frame.
        GameCommon.GetButtonData( tokenObj ).set( "TYPE", tokenType );
        GameCommon.GetButtonData( tokenObj ).set( "INDEX", tokenID );
        UICommon.SetResSprite( tokenObj, "icon", tokenType, tokenID );
        UICommon.SetResFrameSprite( tokenObj, "frame_icon", tokenType, tokenID );

        string strColor = GameCommon.GetStrColorByRGB( 175, 255, 114 );
        GameCommon.SetUIText( obj, "name", string.Format( GameCommon.Translate( "{0}{1}[-]的寻宝团({2}/{3})" ),
                                                            strColor,
                                                            data.mSuonerName,
                                                            data.mMemberCount, data.GetMaxMemberCount() ) );

        GameCommon.SetUIText( obj, "guild_name", string.Format( GameCommon.Translate( "公会: {0}" ), data.mGuildName ) );

        int incomeType = (int)( record[ "TREASURE_TYPE" ] );
        int incomeIndex = (int)( record[ "TREASURE_INDEX" ] );
        UICommon.SetResSprite( obj, "income_icon", incomeType, incomeIndex );
        GameCommon.SetUIText( obj, "estimate_income", data.GetRobEstimateIncome().ToString() );

        // Exactly one of the three sprites is shown. For example, own power 900 against a target
        // of 1000 shows only less_sprite.
        float dataSelfFightPower = CharacterGameData.Self.mRoleGuildData.mTreasureData.mTotalFightPower;
        float targetFightPower = data.mTotalFightPower;
        var fightPowerLabel = GameCommon.FindComponent<UILabel>( obj, "fight_power" );
        if( fightPowerLabel != null )
        {
            fightPowerLabel.text = targetFightPower.ToString();

            GameCommon.SetUIVisiable( fightPowerLabel.gameObject, dataSelfFightPower > targetFightPower, "greater_sprite" );
            GameCommon.SetUIVisiable( fightPowerLabel.gameObject, dataSelfFightPower == targetFightPower, "equal_sprite" );
            GameCommon.SetUIVisiable( fightPowerLabel.gameObject, dataSelfFightPower < targetFightPower, "less_sprite" );
        }

        GameObject startButton = GameCommon.FindObject( obj, "guild_treasure_rob_start_button" );
        // The start button carries the whole team data, which GuildTreasureRobStartButton reads
        // back as DATA.
        GameCommon.GetButtonData( startButton ).set( "DATA", data );
    }

    #endregion

    public override void OnClose()
    {
        #region stop tween wrap
        if( mTweenWrapContent != null )
        {
            this.StopCoroutine( mTweenWrapContent );
            mTweenWrapContent = null;
        }
        #endregion
    }
    #endregion

    #region process_events
    void ActivateRobChangeButton( bool bActivate )
    {
        GameObject changeButton = GetSub( "guild_treasure_rob_change_button" );
        if( changeButton != null )
        {
            // This ACTIVATE flag is what GuildTreasureChangeButton checks before sending another
            // request.
            GameCommon.GetButtonData( changeButton ).set( "ACTIVATE", bActivate );
        }
    }

    public void GuildTreasureRobStartButton( NiceData data )
    {
        GuildTreasureData robData = data.getObject( "DATA" ) as GuildTreasureData;
        if( robData == null )
            return ;

		if( CharacterGameData.Self.mRoleGuildData.mTreasureData == null )
		{
			UI.ShowTopMessage( GameCommon.Translate( "请先加入一个寻宝团" ) );
			return ;
		}

        // The ID is copied before the confirmation callback, which then uses only this value.
        int dataID = robData.mID;

        // Only a strictly stronger target asks for confirmation; equal power starts the rob
        // directly.
        if( robData.mTotalFightPower > CharacterGameData.Self.mRoleGuildData.mTreasureData.mTotalFightPower )
        {
            UI.OpenMessageWindow( GameCommon.Translate( "对方战力比你们高,还要继续打劫吗?" ),
            ( isOk ) =>
            {
                if( isOk )
                    RobStart( dataID );        // 发送打劫请求给server
            } );
        }
        else
        {
            RobStart( dataID );
        }

    }

    void RobStart( int id )
    {
        // The window closes even when no open GuildTreasureAlreadyJoinWindow exists to start the
        // rob.
        TweenWindowClose();

        GuildTreasureAlreadyJoinWindow joinWindow = UI.GetWindow( "GuildTreasureAlreadyJoinWindow" ) as GuildTreasureAlreadyJoinWindow;
        if( joinWindow != null && joinWindow.IsOpen() )
        {
            joinWindow.StartRob( id );        // 发送打劫请求给server
        }
    }

    public void GuildTreasureChangeButton( NiceData data )
    {
        // The flag is cleared on each accepted click and set again only by a successful response.
        // Clicks in between show the too-frequent message.
        bool bActivate = (bool)( data.get( "ACTIVATE" ) );
        if( bActivate )
        {
            RequestTreasureListToRob();
            ActivateRobChangeButton( false );
        }
        else
        {
            UI.ShowTopMessage( GameCommon.Translate( "你操作的太频繁了" ) );
        }
    }
    #endregion
}
