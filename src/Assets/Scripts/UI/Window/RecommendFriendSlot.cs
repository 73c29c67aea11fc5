/*
 * Binds one player to a row of the add-friend grid. SetInfo fills in the name, level, profession
 * and head icon. It also stores the player on the icon and add buttons under FRIEND_STRUCT, where
 * AddFriendWindow's handlers read it. HaveApplied switches between the add button and the waiting
 * label; AddFriendWindow calls it with true after sending a request.
 */
using UnityEngine;

public class RecommendFriendSlot
{
    public GameObject mObj;
    public PlayerBasicInfo mPbi;

    public void SetInfo()
    {
        SetName();
        SetLevel();
        SetProfession();
        SetIcon();
        HaveApplied();
    }

    private void SetName()
    {
        GameCommon.SetUIText(mObj, "add_friend_window_item_name_label", mPbi.mName);
    }

    private void SetLevel()
    {
        GameCommon.SetUIText(mObj, "add_friend_window_item_level_label", string.Format("Lv.{0}", mPbi.mLevel));
    }

    private void SetProfession()
    {
        string profession = UICommon.GetProfessionNameByEnum(mPbi.mProfession);
        GameCommon.SetUIText(mObj, "add_friend_window_item_profession_label", profession);
    }

    private void SetIcon()
    {
        UICommon.SetRoleHeadIcon(mObj, "add_friend_window_item_icon_sprite", mPbi.mProfession, mPbi.mHead);
        GameCommon.GetButtonData(mObj, "add_friend_window_item_icon").set("FRIEND_STRUCT", mPbi);
    }

    private void SetAddBtn(bool applied = false)
    {
        GameCommon.SetUIVisiable(mObj, "add_friend_window_item_add_button", !applied);
        if (!applied)
        {
            GameCommon.GetButtonData(mObj, "add_friend_window_item_add_button").set("FRIEND_STRUCT", mPbi);
        }
    }

    private void SetWaitAgree(bool applied = false)
    {
        GameCommon.SetUIVisiable(mObj, "add_friend_window_item_wait_agree", applied);
    }

    /// <summary>
    /// The default of false gives a fresh row, with the add button shown and the waiting label
    /// hidden. Passing true reverses both and leaves the add button's stored data as it was.
    /// </summary>
    public void HaveApplied(bool applied = false)
    {
        SetAddBtn(applied);
        SetWaitAgree(applied);
    }
    
    public void Selected()
    {

    }
    
    public void UnSelected()
    {
    }
}
