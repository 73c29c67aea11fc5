/*
 * Window that shows one handbook at a time, drawn from a static registry of IHandBookUI providers.
 * SetHandBook chooses the active providers, OnOpen resets the choice, and Refresh draws the first
 * active handbook's title, its group buttons and the selected group's items. Group and item
 * buttons carry a group index or an item id in their button data, and ItemGroupSelectBtn and
 * ItemSelectBtn read that data back. Groups flagged UsingSuit are laid out as a table of suit
 * rows, and other groups as one flat grid. A tips window opened for an item reports back through
 * _OnChild.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class HandBooksWindow : tWindow {

    /// <summary>
    /// Per-window state for one active handbook. mTagIndex is its position in the SetHandBooks
    /// arguments and decides which handbook shows first; mSelectedGroup survives re-showing the
    /// same handbook.
    /// </summary>
    private class HandBookUISTate {
        public int mTagIndex;
        public IHandBookUI mHandBook;
        public eHandBooksType mHandBookType;
        public int mSelectedGroup;
    }

    /// <summary>
    /// eNone means no handbook has been chosen yet; GetOrSetCurrentHandBookUIState resolves it.
    /// </summary>
    private eHandBooksType mCurrentHandBook = eHandBooksType.eNone;
    private Dictionary<eHandBooksType, HandBookUISTate> mHandBookUIStates = new Dictionary<eHandBooksType, HandBookUISTate>();
    private UIScrollView mScrollView;
    /// <summary>
    /// Static, so it is shared by every window; RegisterHandBookUI replaces an existing entry of
    /// the same type.
    /// </summary>
    private static Dictionary<eHandBooksType, IHandBookUI> mHandBookUIs = new Dictionary<eHandBooksType, IHandBookUI>() {
      { eHandBooksType.eFashion, new FashionHandBookUI() },
      { eHandBooksType.ePet, new PetHandBookUI() },
    };

    /// <summary>
    /// Callback told when this window hides or shows around a child tips window.
    /// </summary>
    public System.Action<bool> mParent;

    public HandBooksWindow()
        : base() {
        return;
    }

    public static void RegisterHandBookUI( eHandBooksType handBookType, IHandBookUI ui ) {
        if ( mHandBookUIs.ContainsKey( handBookType ) ) {
            mHandBookUIs.Remove( handBookType );
        }

        mHandBookUIs.Add( handBookType, ui );
    }

    /// <summary>
    /// Passed to the tips window; it toggles this window's root object and forwards the same flag
    /// to mParent.
    /// </summary>
    private void _OnChild( bool isOpen ) {
        if ( mGameObjUI != null ) {
            mGameObjUI.SetActiveBetter( isOpen );
        }

        if ( mParent != null ) {
            mParent( isOpen );
        }
    }

    /// <summary>
    /// Replaces the active set. Types without a registered provider are skipped but still use up
    /// their tag index, and a repeated type makes Dictionary.Add throw.
    /// </summary>
    private void SetHandBooks( params eHandBooksType[] handBookTypes ) {
        mHandBookUIStates.Clear();
        for ( int i = 0; i < handBookTypes.Length; ++i ) {
            var handBookType = handBookTypes[ i ];
            if ( mHandBookUIs.ContainsKey( handBookType ) ) {
                mHandBookUIStates.Add( handBookType, new HandBookUISTate() {
                    mHandBook = mHandBookUIs[ handBookType ],
                        mHandBookType = handBookType,
                        mTagIndex = i
                } );
            }
        }
    }

    /// <summary>
    /// With no active set, ShowHandBook returns without drawing, so this call has to come before
    /// the window refreshes.
    /// </summary>
    public void SetHandBook( eHandBooksType handBookType ) {
        SetHandBooks( handBookType );
    }

    public override void Init() {
        base.Init();

        // The factory method names match the public ItemGroupSelectBtn and ItemSelectBtn below,
        // which read the GROUP and ITEM_ID values stored in button data.
        Logic.EventCenter.StaticRegister( "Button_group_select_button", new WindowEventFactory( this, "ItemGroupSelectBtn" ) );
        Logic.EventCenter.StaticRegister( "Button_item_select_button", new WindowEventFactory( this, "ItemSelectBtn" ) );
    }

    public override void OnOpen() {
        UI.BringWindowToTop( this );

        PlayTweenAlphaAnim( "black_background", true );
        PlayTweenScaleAnim( mWinPrefabName, true );

        // Clearing the current handbook makes each open fall back to the active handbook with the
        // lowest tag index.
        this.mCurrentHandBook = eHandBooksType.eNone;

        mScrollView = this.GetComponent<UIScrollView>( "scroll_view" );

        this.Refresh( null );
    }

    public override void OnClose() {
        base.OnClose();
    }

    public override bool Refresh( object param ) {
        ShowHandBook();
        return true;
    }

    private void _setHandBookName( string name ) {
        this.SetUIText( "bg", "handbook_name", name );
    }

    private void _setHandBookLogo( string UIAtlasName, string spriteName ) {
    }

    /// <summary>
    /// Writes the same name into every label under the group button, inactive ones included.
    /// </summary>
    private void _setGroupName( GameObject groupGObj, string name ) {
        var tarLabels = groupGObj.GetComponentsInChildren<UILabel>( true );
        foreach ( var tarLabel in tarLabels ) {
            tarLabel.text = name;
        }
    }

    private void _setGroupLogo( GameObject groupGObj, string UIAtlasName, string spriteName ) {
    }

    private void _setSuitName( GameObject suitGObj, string name ) {
        var tarSuitName = GameCommon.FindObject( suitGObj, "suit_name" );
        if ( tarSuitName != null ) {
            GameCommon.SetUIText( tarSuitName, name );
        }
    }

    /// <summary>
    /// Every label under the item gets the name, coloured by quality.
    /// </summary>
    private void _setItemName( GameObject itemGObj, QUALITY_TYPE qcHint, string name ) {
        var tarLabels = itemGObj.GetComponentsInChildren<UILabel>( true );
        foreach ( var tarLabel in tarLabels ) {
            UICommon.SetLabelWithQuality( tarLabel, name, ( int )qcHint );
        }
    }

    private void _setItemLogo( GameObject itemGObj, string UIAtlasName, string spriteName ) {
        var tarLogoIcon = GameCommon.FindObject( itemGObj, "logo_icon" );
        if ( tarLogoIcon != null ) {
            GameCommon.SetSprite( tarLogoIcon, UIAtlasName, spriteName );
        }
    }

    /// <summary>
    /// The frame art depends on both the quality and whether the item is a fragment.
    /// </summary>
    private void _setItemQCFrame( GameObject itemGObj, QUALITY_TYPE qcHint, bool isFragment ) {
        string newFrameAtlas = null;
        string newFrameSprite = null;
        UICommon.GetFrameAtlasAndSprite( qcHint, out newFrameAtlas, out newFrameSprite, isFragment );

        var tarFrameBG = GameCommon.FindObject( itemGObj, "qc_frame_bg" );
        if ( tarFrameBG != null ) {
            GameCommon.SetSprite( tarFrameBG, newFrameAtlas, newFrameSprite );
        }
    }

    private void _setItemMiniLogo( GameObject itemGObj ) {
    }

    /// <summary>
    /// Drops a current handbook that is no longer in the active set, then falls back to the active
    /// one with the lowest tag index and makes it current. Returns null only when the active set is
    /// empty.
    /// </summary>
    private HandBookUISTate GetOrSetCurrentHandBookUIState() {
        HandBookUISTate uiState = null;

        if ( mCurrentHandBook != eHandBooksType.eNone && !mHandBookUIStates.ContainsKey( mCurrentHandBook ) ) {
            mCurrentHandBook = eHandBooksType.eNone;
        }

        if ( mCurrentHandBook == eHandBooksType.eNone ) {
            uiState = mHandBookUIStates.Values.OrderBy<HandBookUISTate, int>( hbs => hbs.mTagIndex ).FirstOrDefault();
            if ( uiState == null ) {
                return null;
            }
            mCurrentHandBook = uiState.mHandBookType;
        }

        if(uiState == null){
            uiState = mHandBookUIStates[mCurrentHandBook];
        }

        return uiState;
    }

    /// <summary>
    /// Unlike GetOrSetCurrentHandBookUIState, this does not resolve eNone. A current type missing
    /// from the active set makes the indexer throw.
    /// </summary>
    private HandBookUISTate GetCurrentHandBookUIState() {
        if ( mCurrentHandBook == eHandBooksType.eNone ) {
            return null;
        }

        return mHandBookUIStates[ mCurrentHandBook ];
    }

    /// <summary>
    /// Called from Refresh: resolves the handbook, writes its title, then draws the groups, which
    /// in turn draw the items.
    /// </summary>
    private void ShowHandBook() {
        var handbookUIState = GetOrSetCurrentHandBookUIState();
        if ( handbookUIState == null ) {
            return;
        }

        var handbook = handbookUIState.mHandBook;
        var handbookModel = handbook.GetHandBookUIModel();
        {
            var handbookName = handbookModel.HandBookName;
            _setHandBookName( handbookName );
        }
        _setHandBookLogo( handbookModel.IconUIAtlas, handbookModel.IconUIAtlasSprite );

        ShowGroups();
    }

    private void ShowGroups() {
        var handbookUIState = GetCurrentHandBookUIState();
        if ( handbookUIState == null ) {
            return;
        }

        var handbook = handbookUIState.mHandBook;
        var groups = handbook.GetHandBookItemGroups();
        if ( groups.Count <= 0 ) {
            return;
        }

        var groupCount = groups.Count;

        var gridGroup = this.GetComponent<UIGrid>( "button_grid" );
        // The loop below indexes the grid children by position, assuming the grid has at least
        // groupCount children after MaxCount is set.
        gridGroup.MaxCount = groupCount;

        var groupChildList = gridGroup.GetChildList();
        for ( int i = 0; i < groupCount; ++i ) {
            var groupModel = groups[ i ];
            var groupGObj = groupChildList[ i ].gameObject;
            {
                var groupName = groupModel.GroupName;
                _setGroupName( groupGObj, groupName );
            }
            _setGroupLogo( groupGObj, groupModel.IconUIAtlas, groupModel.IconUIAtlasSprite );

            // Clear select state.
            GameCommon.SetUIVisiable( groupGObj, false, "select_sprite" );

            // update group bottom event binding data
            var groupSelectGObj = GameCommon.FindObject( groupGObj, "group_select_button" );
            var btnData = GameCommon.GetButtonData( groupSelectGObj );
            // This index comes back as data["GROUP"] in ItemGroupSelectBtn.
            btnData.set("GROUP", i);
        }

        // Restores the group last selected in this handbook, falling back to 0 if the group list
        // is now shorter.
        var groupIndex = handbookUIState.mSelectedGroup;
        if ( groupIndex >= groupCount ) {
            groupIndex = 0;
        }
        SelectItemGroup(groupIndex);
    }

    /// <summary>
    /// The group button currently showing its select sprite, hidden again before another button is
    /// highlighted.
    /// </summary>
    private GameObject mSelectedGroupObj = null;

    /// <summary>
    /// Moves the highlight to the chosen group button, stores the index in the current state and
    /// redraws the items. An index past the button count does nothing.
    /// </summary>
    private void SelectItemGroup( int groupIndex ){
        var gridGroup = this.GetComponent<UIGrid>( "button_grid" );
        var groupChildList = gridGroup.GetChildList();
        if ( groupIndex >= groupChildList.Count ) {
            return;
        }
        var groupGObj = groupChildList[ groupIndex ].gameObject;

        // clear last selecting state.
        if ( mSelectedGroupObj != null ) {
            GameCommon.SetUIVisiable( mSelectedGroupObj, false, "select_sprite" );
        }

        if ( groupGObj != null ) {
            mSelectedGroupObj = groupGObj;
            GameCommon.SetUIVisiable( groupGObj, true, "select_sprite" );
        }
        
        // update state and items.
        var handbookUIState = GetCurrentHandBookUIState();
        if ( handbookUIState == null ) {
            return;
        }
        handbookUIState.mSelectedGroup = groupIndex;
        ShowGroupItems( handbookUIState );

    }

    /// <summary>
    /// Shows the flat grid and hides the suit table. It then either hands off to the suit layout
    /// and empties the grid, or fills one grid cell per item with its name, icon, quality frame and
    /// ITEM_ID.
    /// </summary>
    private void ShowGroupItems( HandBookUISTate handbookUIState ) {
        GameCommon.SetUIVisiable( mGameObjUI, true, "content_grid" );
        GameCommon.SetUIVisiable( mGameObjUI, false, "content_table_suits" );

        var gridItem = this.GetComponent<UIGrid>( "content_grid" );

        var handbook = handbookUIState.mHandBook;
        var groups = handbook.GetHandBookItemGroups();
        if ( handbookUIState.mSelectedGroup >= groups.Count ) {
            gridItem.MaxCount = 0;
            return;
        }

        var usingSuit = groups[ handbookUIState.mSelectedGroup ].UsingSuit;
        if ( usingSuit ) {
            ShowGroupItemsBySuit( handbookUIState );
            gridItem.MaxCount = 0;
            return ;
        }

        var items = handbook.GetItems( handbookUIState.mSelectedGroup );

        gridItem.MaxCount = items.Count;

        var itemChildList = gridItem.GetChildList();
        for ( int i = 0; i < items.Count; ++i ) {
            var itemModel = items[ i ];
            var itemGObj = itemChildList[ i ].gameObject;
            {
                var itemName = itemModel.ItemName;
                _setItemName( itemGObj, itemModel.QCHint, itemName );
            }
            _setItemLogo( itemGObj, itemModel.IconUIAtlas, itemModel.IconUIAtlasSprite );
            _setItemQCFrame( itemGObj, itemModel.QCHint, itemModel.IsFramgment );
            _setItemMiniLogo( itemGObj );

            var itemSelectGO = GameCommon.FindObject( itemGObj, "item_select_button" );
            var itemData = GameCommon.GetButtonData( itemSelectGO );
            itemData.set( "ITEM_ID", itemModel.Id );
        }

        // Requests a wait of twice the last frame's duration.
        this.WaitTime( Time.deltaTime * 2.0f );
    }

    private void ShowGroupItemsBySuit( HandBookUISTate handbookUIState ) {
        GameCommon.SetUIVisiable( mGameObjUI, false, "content_grid" );
        GameCommon.SetUIVisiable( mGameObjUI, true, "content_table_suits" );

        var tableSuits = this.GetComponent<UITable>( "content_table_suits" );

        var handbook = handbookUIState.mHandBook;
        var selectedGrpIndex = handbookUIState.mSelectedGroup;

        var items = handbook.GetItems( selectedGrpIndex );
        // GroupBy keeps the order in which each SuitId first appears, so suit rows follow the
        // order of the cached, already-sorted list.
        var itemsForSuits = items
            .GroupBy( item => item.SuitId, item => item )
            .Select( _suits => _suits )
            .ToList();

        var tableSuitsCount = itemsForSuits.Count;
        tableSuits.MaxCount = tableSuitsCount;

        var tableSuitsChildList = tableSuits.GetChildList();
        for ( int i = 0; i < tableSuitsCount; ++i ) {
            var suitGObj = tableSuitsChildList[ i ].gameObject;
            var suitItems = itemsForSuits[ i ];
            // Items inside a suit are ordered by SortOrder, and the first item supplies the row's
            // suit name.
            var orderedSuitItems = suitItems.OrderBy( item => item.SortOrder ).ToList();
            {
                if ( orderedSuitItems.Count <= 0 ) {
                    continue;
                }

                var suitName = orderedSuitItems[ 0 ].SuitName;
                _setSuitName( suitGObj, suitName );
            }

            // start update grid

            var tarGrid = GameCommon.FindObject( suitGObj, "grid" );
            var gridItem = tarGrid.GetComponent<UIGrid>();
            var itemCount = gridItem.maxPerLine;

            // get real count of lines
            var lineCount = ( orderedSuitItems.Count - 1 ) / itemCount + 1;

            // get the max count of this group
            var maxCount = Mathf.Max( orderedSuitItems.Count, lineCount * itemCount );

            gridItem.MaxCount = maxCount;

            var gridItemChildList = gridItem.GetChildList();
            for ( int j = 0; j < maxCount; ++j ) {
                var itemGObj = gridItemChildList[ j ].gameObject;
                if ( j < orderedSuitItems.Count ) {
                    GameCommon.SetUIVisiable( itemGObj, true, "info" );
                    {
                        var itemModel = orderedSuitItems[ j ];
                        {
                            var itemName = itemModel.ItemName;
                            _setItemName( itemGObj, itemModel.QCHint, itemName );
                        }
                        _setItemLogo( itemGObj, itemModel.IconUIAtlas, itemModel.IconUIAtlasSprite );
                        _setItemQCFrame( itemGObj, itemModel.QCHint, itemModel.IsFramgment );
                        _setItemMiniLogo( itemGObj );

                        var itemSelectGO = GameCommon.FindObject( itemGObj, "item_select_button" );
                        var itemData = GameCommon.GetButtonData( itemSelectGO );
                        itemData.set( "ITEM_ID", itemModel.Id );
                    }
                } else {
                    // Padding cells keep their place in the line but hide their content.
                    GameCommon.SetUIVisiable( itemGObj, false, "info" );
                }
            }
        }

        this.WaitTime( Time.deltaTime * 2.0f );
    }

    /// <summary>
    /// Repositions the suit table and resets the scroll view, then turns the scroll view's object
    /// off and on again.
    /// </summary>
    public override void _OnTimeOver() {
        var tarTable = this.GetComponent<UITable>( "content_table_suits" );
        if ( tarTable != null ) {
            tarTable.Reposition();
        }

        var tarScroll = this.GetComponent<UIScrollView>( "scroll_view" );
        if ( tarScroll != null ) {
            tarScroll.ResetPosition();
            tarScroll.gameObject.SetActive( false );
            tarScroll.gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// Hands this window's _OnChild to the provider so the tips window can hide and restore this
    /// window.
    /// </summary>
    private void ShowItemTips( ref HandBookItemUIModel item ) {
        var handbookUIState = GetCurrentHandBookUIState();
        if ( handbookUIState != null ) {
            var theHandBook = handbookUIState.mHandBook;
            theHandBook.ShowItemTips( _OnChild, ref item );
        }
    }

    public void ItemGroupSelectBtn( NiceData data ) {
        var groupIndex = ( int )data[ "GROUP" ];
        SelectItemGroup( groupIndex );
    }

    /// <summary>
    /// ITEM_ID comes from the button data set when the items were drawn. Ids missing from the
    /// provider's cache come back with Id -1 and are ignored, as is any id of 0 or less.
    /// </summary>
    public void ItemSelectBtn( NiceData data ) {
        var handbookUIState = GetCurrentHandBookUIState();
        if ( handbookUIState == null ) {
            return;
        }

        var itemId = ( int )data[ "ITEM_ID" ];

        var handbook = handbookUIState.mHandBook;
        var itemUIModel = handbook.GetItem( itemId );
        if ( itemUIModel.Id <= 0 ) {
            return;
        }

        ShowItemTips( ref itemUIModel );
    }

}
