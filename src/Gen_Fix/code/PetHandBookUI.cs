/*
 * Handbook for the pet type that supplies only a translated title: it reports no groups and no
 * items, GetItem returns the Id -1 model that HandBooksWindow ignores, and ShowItemTips does
 * nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PetHandBookUI : IHandBookUI {

    public HandBookUIModel GetHandBookUIModel() {
        return new HandBookUIModel() { HandBookName = GameCommon.Translate( "宠物图鉴" ) };
    }

    public List<HandBookItemGroupModel> GetHandBookItemGroups() {
        return new List<HandBookItemGroupModel>();
    }

    public IEnumerable<HandBookItemUIModel> EnumItems( int group ) {
        yield break;
    }

    public List<HandBookItemUIModel> GetItems( int group ) {
        return new List<HandBookItemUIModel>();
    }

    public HandBookItemUIModel GetItem( int itemId ) {
        return new HandBookItemUIModel() { Id = -1 };
    }

    public void ShowItemTips( System.Action<bool> parentWin, ref HandBookItemUIModel item ) {
    }
}
