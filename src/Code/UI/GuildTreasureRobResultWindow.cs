/*
 * Shows a win or lose icon from a boolean result. On closing, it passes the stored BEFORE_ROB_TYPE
 * to an open GuildTreasureAlreadyJoinWindow through EndRob, then destroys itself.
 */
using UnityEngine;

public class GuildTreasureRobResultWindow : tWindow
{
    #region main_logic
    public override void OnClose()
    {
        int type = (int)get( "BEFORE_ROB_TYPE" );

        GuildTreasureAlreadyJoinWindow joinWindow = UI.GetWindow( "GuildTreasureAlreadyJoinWindow" ) as GuildTreasureAlreadyJoinWindow;
        if( joinWindow != null && joinWindow.IsOpen() )
        {
            joinWindow.EndRob( type );
        }
        Destroy();
    }

    public override void Open( object param )
    {
        // A non-bool parameter leaves the window unopened, because Refresh casts the parameter to
        // bool.
        if( param.GetType() != typeof( bool ) )
            return ;

        base.Open( param );

        TweenWindowOpen( "black_background" );

        Refresh( param );
    }

	public override bool Refresh( object param )
	{
        bool bResult = (bool)param;

        SetVisible( bResult, "win_icon" );
        SetVisible( !bResult, "lose_icon" );

		return true;
	}
    #endregion
}
