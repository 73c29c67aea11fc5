/*
 * Shows the guild's current level next to the values for the next level, and lets an officer pay
 * guild funds to level the guild up. Refresh works out whether the funds are enough and stores the
 * refusal text on the OK button's data. The click handler reads that text back, so Refresh must
 * run before a click is handled. On a successful server reply, the handler updates the shared
 * guild data, closes this window and tells the open guild windows to redraw their level.
 */
using UnityEngine;

public class GuildUpgrateWindow : tWindow 
{
	#region UI_MESSAGE_DEFINE
	public override void Init() 
	{
        // The handler is named by a string, so it must match the method name GuildUpgrateOkButton
        // exactly.
        Logic.EventCenter.StaticRegister( "Button_guild_upgrate_ok_button", new WindowEventFactory( this, "GuildUpgrateOkButton" ) );
	}
	#endregion

	#region MAIN_LOGIC
	public override void OnOpen()
	{
		PlayTweenAlphaAnim( "black_background", true );
		PlayTweenScaleAnim( mWinPrefabName, true ); 
		Refresh( null );
	}
	
	public override bool Refresh( object param )
	{
        // 静态文字
        SetText( "guild_level", GameCommon.Translate( "公会等级:" ) );
        SetText( "guild_shop", GameCommon.Translate( "公会商店:" ) );
        SetText( "guild_skill_limit", GameCommon.Translate( "技能上限:" ) );
        SetText( "guild_fight_exp", GameCommon.Translate( "战备状态经验加成" ) );
        SetText( "guild_fight_attack", GameCommon.Translate( "战备状态攻击加成" ) );
        SetText( "guild_capital_text", GameCommon.Translate( "公会资金:" ) );

        RoleGuildData data = CharacterGameData.Self.mRoleGuildData;
        SetText( "cur_level", data.mLevel.ToString() );
        // Each "after_" field asks the same getter for mLevel + 1. At level 3, for example, it
        // shows the values for level 4 beside those for level 3.
        SetText( "after_level", (data.mLevel + 1).ToString() );

        SetText( "cur_shop_level", data.GetShopLevel().ToString() );
        SetText( "after_shop_level", data.GetShopLevel( data.mLevel + 1 ).ToString() );

        SetText( "cur_skill_count", data.GetSkillCount( data.mLevel ).ToString() );
        SetText( "after_skill_count", data.GetSkillCount( data.mLevel + 1 ).ToString() );

        SetText( "cur_exp_percent", string.Format( "{0}%", data.GetExpPercent( data.mLevel ) ) );
        SetText( "after_exp_percent", string.Format( "{0}%", data.GetExpPercent( data.mLevel + 1 ) ) );

        SetText( "cur_attack_percent", string.Format( "{0}%", data.GetAttackPercent( data.mLevel ) ) );
        SetText( "after_attack_percent", string.Format( "{0}%", data.GetAttackPercent( data.mLevel + 1 ) ) );

        bool enoughCost = data.IsEnoughUpgrateCost();
        // The colour prefix is placed in front of the cost text: RGB (255,210,55) when the funds
        // are enough, (240,30,50) when they are short.
        string capitalStrColor = enoughCost ? GameCommon.GetStrColorByRGB( 255, 210, 55 ) : GameCommon.GetStrColorByRGB( 240, 30, 50 );
        SetText( "need_capital_count", string.Format( "{0}{1}", capitalStrColor, data.GetUpgrateCost() ) );

        GameObject okButton = GetSub( "guild_upgrate_ok_button" );
        eButtonLabelOutlineColor okButtonOutColor = enoughCost ? eButtonLabelOutlineColor.eGreen : eButtonLabelOutlineColor.eRed;
        SetAllLabels( okButton, GameCommon.Translate( "升级公会" ) );

        // An empty MESSAGE tells the click handler it may send the request. A non-empty one makes
        // the click show that text instead.
        string message = string.Empty;
        if( !enoughCost )
        {
            message = GameCommon.Translate( "公会资金不足" );
        }
        GameCommon.GetButtonData( okButton ).set( "MESSAGE", message );
        UICommon.SetButtonInfo( okButton, okButtonOutColor );

		return true;
	}
	#endregion

    #region process_events
    public void GuildUpgrateOkButton( NiceData data )
    {
        // The role check comes before the funds check, so a normal member sees the permission text
        // even when funds are short.
        if( CharacterGameData.Self.mRoleGuildData.IsNormalMember() )
        {
            UI.ShowTopMessage( GameCommon.Translate( "只有会长或者副会长才能操作" )  );
            return;
        }

        string message = (string)( data.get( "MESSAGE" ) );
        if( !string.IsNullOrEmpty( message ) )
        {
            UI.ShowTopMessage( message );
            return;
        }
        
        tNetEvent evt = Net.StartEvent( "CS_GuildLevelUp" ) as tNetEvent;
        // The callback is set before Start so the reply is handled. It reads EXP, LEVEL and MONEY
        // as ints, and MONEY is cast to uint for UpgrateSeccess.
        evt.mOnResponseCallBack = ( respEvt, requestEvt ) =>
            {
                UI.ShowTopMessage( GameCommon.Translate( "升级成功" ) );

                int exp = (int)( respEvt[ "EXP" ] );
                int level = (int)( respEvt[ "LEVEL" ] );
                int money = (int)( respEvt[ "MONEY" ] );
                CharacterGameData.Self.mRoleGuildData.UpgrateSeccess( level, exp, (uint)money );

                // 关闭自己
                PlayTweenScaleAnim( mWinPrefabName, false, null, () =>
                {
                        Close();
                } );

                // 通知其他关联窗口
                MyGuildWindow myGuildWindow = UI.GetWindow( "MyGuildWindow" ) as MyGuildWindow;
                if( myGuildWindow != null && myGuildWindow.IsOpen() )
                {
                    myGuildWindow.UpgrateSuccess(); 
                }

                MyGuildBaseInfoWindow myGuildBaseWindow = UI.GetWindow( "MyGuildBaseInfoWindow" ) as MyGuildBaseInfoWindow;
                if( myGuildBaseWindow != null && myGuildBaseWindow.IsOpen() )
                {
                    myGuildBaseWindow.UpgrateSuccess();
                }
            };
        evt.Start();
    }
    #endregion
}
