/*
 * Contract HandBooksWindow uses for each handbook type: title, group list, per-group items, lookup
 * by id and opening an item's tips.
 */
using System.Collections.Generic;

public interface IHandBookUI {
    HandBookUIModel GetHandBookUIModel();

    List<HandBookItemGroupModel> GetHandBookItemGroups();

    IEnumerable<HandBookItemUIModel> EnumItems( int group );

    List<HandBookItemUIModel> GetItems( int group );

    HandBookItemUIModel GetItem( int itemId );

    void ShowItemTips( System.Action<bool> parentWin, ref HandBookItemUIModel item );
}
