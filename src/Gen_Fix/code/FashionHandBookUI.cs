/*
 * Supplies the fashion handbook to HandBooksWindow: four fixed groups and, per group, the equip
 * config records flagged IS_FASHION that fit the player's occupation and the group's quality band.
 * A group's list is built on first request by scanning every equip record, then sorted and cached.
 * The same pass records each produced item by id so that GetItem can find it later. Quality
 * thresholds are read from global config the first time a group test runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FashionHandBookUI : IHandBookUI {

    /// <summary>
    /// Built on the first GetHandBookItemGroups call and then returned as the same list; indices 0
    /// to 3 are the group numbers passed to the other methods, and only index 3 has UsingSuit
    /// false.
    /// </summary>
    private List<HandBookItemGroupModel> mGroups = new List<HandBookItemGroupModel>();
    /// <summary>
    /// Quality thresholds loaded lazily by _IsInGroup; zero means they have not been read yet.
    /// </summary>
    private int mHighQuality = 0;
    private int mRareQuality = 0;
    /// <summary>
    /// Per-group item lists, filled on the first EnumItems or GetItems call for that group and
    /// never rebuilt, so a later change of the player's occupation does not change a cached list.
    /// </summary>
    private Dictionary<int, List<HandBookItemUIModel>> mItemGroupCache = new Dictionary<int, List<HandBookItemUIModel>>();
    /// <summary>
    /// Item id to model, filled as groups are enumerated, so GetItem misses any id whose group has
    /// not been listed yet; the first model added for an id is kept.
    /// </summary>
    private Dictionary<int, HandBookItemUIModel> mItemCache = new Dictionary<int, HandBookItemUIModel>();

    public HandBookUIModel GetHandBookUIModel() {
        return new HandBookUIModel() { HandBookName = GameCommon.Translate( "时装图鉴" ) };
    }

    public List<HandBookItemGroupModel> GetHandBookItemGroups() {
        if ( mGroups.Count <= 0 ) {
            mGroups.Add( new HandBookItemGroupModel() { GroupName = GameCommon.Translate( "低级时装" ), UsingSuit = true } );
            mGroups.Add( new HandBookItemGroupModel() { GroupName = GameCommon.Translate( "高级时装" ), UsingSuit = true } );
            mGroups.Add( new HandBookItemGroupModel() { GroupName = GameCommon.Translate( "稀有时装" ), UsingSuit = true } );
            mGroups.Add( new HandBookItemGroupModel() { GroupName = GameCommon.Translate( "其它时装" ), UsingSuit = false } );
        }
        return mGroups;
    }

    /// <summary>
    /// Shares the cache with GetItems, so whichever call comes first builds the group.
    /// </summary>
    public IEnumerable<HandBookItemUIModel> EnumItems( int group ) {
        if ( mItemGroupCache.ContainsKey( group ) ) {
            return mItemGroupCache[ group ].AsEnumerable();
        }
        mItemGroupCache.Add( group, _EnumItemsInGroup( group ) );
        return mItemGroupCache[ group ].AsEnumerable();
    }

    public List<HandBookItemUIModel> GetItems( int group ) {
        if ( mItemGroupCache.ContainsKey( group ) ) {
            return mItemGroupCache[ group ];
        }

        mItemGroupCache.Add( group, _EnumItemsInGroup( group ) );
        return mItemGroupCache[ group ];
    }

    /// <summary>
    /// Maps the zero-based group to a quality band: group 0 is below the advanced threshold, group
    /// 1 runs from advanced up to but not including rare, group 2 is rare and above, group 3 takes
    /// any quality, and other indices match nothing. With thresholds 3 and 5, quality 4 passes for
    /// groups 1 and 3.
    /// </summary>
    private bool _IsInGroup( int group, QUALITY_TYPE quality ) {
        if ( mHighQuality == 0 ) {
            // These values are set as a global config ...
            mHighQuality = ( int )DataCenter.mGlobalConfig.GetData( "FASHION_ADVANCED_QUALITY", "VALUE" );
            mRareQuality = ( int )DataCenter.mGlobalConfig.GetData( "FASHION_RARE_QUALITY", "VALUE" );
        }

        switch ( group + 1) {
        case 1:
            return ( int )quality < mHighQuality;
        case 2:
            return ( int )quality >= mHighQuality && ( int )quality < mRareQuality;
        case 3:
            return ( int )quality >= mRareQuality;
        case 4:
            return true;
        default:
            return false;
        }
    }

    private List<HandBookItemUIModel> _EnumItemsInGroup( int group ) {
        List<HandBookItemUIModel> _items = new List<HandBookItemUIModel>();

        var commonModel = new HandBookItemUIModel() {
            ItemName = GameCommon.Translate( "时装" ),
                IsFramgment = false,
                IconUIAtlas = "EquipIconAtlas",
                IconUIAtlasSprite = string.Empty,
                SuitName = string.Empty,
        };

        // Fallback occupation, used when no player role data is loaded.
        int occupation = 3;
        if ( CharacterGameData.Self != null && CharacterGameData.Self.mRoleBaseData != null ) {
            occupation = CharacterGameData.Self.mRoleBaseData.mOccupation;
        }

        var itemRes = DataCenter.mEquipConfig;
        foreach ( var iterRes in itemRes.GetAllRecord()) {
            var itemDR = iterRes.Value;
            if ( itemDR == null ) {
                continue;
            }

            // check fashion flag
            var itemFashion = ( bool )itemDR[ "IS_FASHION" ];
            if ( !itemFashion ) {
                continue;
            }
            var itemOc = ( int )itemDR[ "OCCUPATION" ];

            var itemGd = ( int )itemDR[ "GENDER" ];

            // 公用的 ...
            if ( itemOc != occupation && itemOc != 4 ) {
                continue;
            }

            // check quality types
            var itemQual = ( QUALITY_TYPE )( int )itemDR[ "QUALITY" ];
            if ( !_IsInGroup( group, itemQual ) ) {
                continue;
            }

            // read item info
            var itemName = ( string )itemDR[ "NAME" ];
            var itemAltas = ( string )itemDR[ "ATLAS" ];
            var itemIcon = ( string )itemDR[ "ICON" ];
            var itemType = ( int )itemDR[ "TYPE" ];
            var itemGroupId = ( int )itemDR[ "GROUPID" ];
            var itemId = ( int )itemDR[ "ID" ];

            string suitName = string.Empty;
            int sortOrder = itemType;
            // Groups 0 to 2 keep only suit items, labelled with the equip group's NAME and sorted
            // by TYPE. Group 3 keeps only items without a suit, sorted by quality and then id. Any
            // other combination is dropped.
            if ( itemGroupId > 0 && group != 3) {
                var itemGroupDR = DataCenter.mEquipGroup.GetRecord( itemGroupId );
                if ( itemGroupDR != null ) {
                    suitName = ( string )itemGroupDR[ "NAME" ];
                }
            } else if ( group == 3 && itemGroupId <= 0 ) {
                // 因为非套装的部分比较重要～所以先放置着
                sortOrder = ( int )itemQual << 26;
                sortOrder |= itemId;
            } else {
                // 因为非公用时装～不处理
                continue;
            }

            var uiModel =
                new HandBookItemUIModel( commonModel ) {
                ItemName = itemName,
                    QCHint = itemQual,
                    IconUIAtlas = itemAltas,
                    IconUIAtlasSprite = itemIcon,
                    SuitId = itemGroupId,
                    SuitName = suitName,
                    SortOrder = sortOrder,
                    Id = itemId,
            };
            _items.Add( uiModel );

            // append to item cache
            if ( !mItemCache.ContainsKey( itemId ) ) {
                mItemCache.Add( itemId, uiModel );
            }
        }

        // The key places SuitId above bit 10, so items cluster by suit and then by SortOrder: suit
        // 5 with TYPE 2 gives 5<<10|2 = 5122. For an item with SuitId 0, the key is just its
        // SortOrder.
        return _items.OrderBy( item => ( item.SuitId << 10 | item.SortOrder ) ).ToList();
    }

    /// <summary>
    /// Unknown ids get a model with Id -1, which ItemSelectBtn treats as no item.
    /// </summary>
    public HandBookItemUIModel GetItem( int itemId ) {
        if ( !mItemCache.ContainsKey( itemId ) ) {
            return new HandBookItemUIModel() { Id = -1 };
        }
        return mItemCache[ itemId ];
    }

    /// <summary>
    /// Opens the fashion tips window for the item's id with the equip button disabled and parentWin
    /// as its mParent; if that window is not found, nothing happens.
    /// </summary>
    public void ShowItemTips( System.Action<bool> parentWin, ref HandBookItemUIModel item ) {
        var equip = new EquipData( item.Id );

        var tipsWin = UI.GetWindow( "FashionTipsWindow" ) as FashionTipsWindow;
        if ( tipsWin != null ) {
            tipsWin.EnableEquipButton( false );
            tipsWin.mParent = parentWin;
            tipsWin.Open( equip );
        }
    }
}
