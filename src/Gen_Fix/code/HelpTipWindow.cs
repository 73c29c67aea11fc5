/*
 * Help popup that plays its open tweens and fills a table from one help config record: up to ten
 * INFO_n texts, each with an optional HEADER_n title and a divider below every row except the
 * last. After the table is laid out, the background is sized to the content plus a margin, capped
 * at 450.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpTipWindow : tWindow {

    private class HelpText {
        public string mText = string.Empty;
        public string mHeaderText = string.Empty;
    }

    public override void Open( object param ) {
        base.Open( param );

        PlayTweenAlphaAnim( "black_background", true );
        PlayTweenScaleAnim( mWinPrefabName, true );

        this.Refresh( param );
    }

    public override bool Refresh( object param ) {
        var tarScroll = this.GetComponent<UIScrollView>( "scroll_view" );
        tarScroll.ResetPosition();

        // param still has to unbox to int, but the record looked up is always id 1000.
        int id = ( int )param;
        id = 1000; // Hot Fix ...

        string text = string.Empty;

        var dr = DataCenter.mHelpConfig.GetRecord( id );
        if ( dr == null ) {
            LOG.logError( "HelpConfig DataRecord is null >>> " + id );
            return false;
        }

        var helps = new List<HelpText>();

        // Columns INFO_1 to INFO_10 are read, and an entry whose INFO is empty is skipped along
        // with its header.
        for ( int i = 0; i < 10; i++ ) {
            text = ( string )dr[ "INFO_" + ( i + 1 ).ToString() ];
            if ( text != string.Empty ) {
                var help = new HelpText();
                help.mText = text;
                help.mHeaderText = ( string )dr[ "HEADER_" + ( i + 1 ).ToString() ];
                helps.Add( help );
            }
        }

        var table = this.GetComponent<UITable>( "table" );
        table.MaxCount = helps.Count;

        var tableChildList = table.GetChildList();
        for ( int i = 0; i < helps.Count; i++ ) {
            var tableLineObj = tableChildList[ i ].gameObject;
            string tipStr = helps[ i ].mText;
            if ( string.IsNullOrEmpty( tipStr ) ) {
                continue;
            }
            // Turns the two-character backslash-n sequences stored in config into real line
            // breaks.
            tipStr = tipStr.Replace( "\\n", "\n" );
            var textLb = GameCommon.FindComponent<UILabel>( tableLineObj, "text" );
            textLb.text = tipStr;

            var header = helps[ i ].mHeaderText;
            GameCommon.SetUIVisiable( tableLineObj, "header_text", !string.IsNullOrEmpty( header ) );
            if ( !string.IsNullOrEmpty( header ) ) {
                GameCommon.SetUIText( tableLineObj, "header_text", header );
            }

            var lineSpObj = GameCommon.FindObject( tableLineObj, "line" );
            // Places the divider directly below the text, at minus the label's height.
            lineSpObj.transform.localPosition = new Vector3( 0.0f, ( float )-textLb.height, 0.0f );

            GameCommon.SetUIVisiable( tableLineObj, "line", !( i == helps.Count - 1 ) );
        }

        table.Reposition();

        var helpsBound = NGUIMath.CalculateRelativeWidgetBounds( table.transform );
        var bgSp = this.GetComponent<UISprite>( "background" );
        // Content 200 high gives a background of 350; anything over 300 is capped at 450.
        bgSp.height = Mathf.Min( ( int )helpsBound.size.y + 150, 450 );

        return true;
    }
}
