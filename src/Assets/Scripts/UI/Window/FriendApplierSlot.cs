/*
 * Binds one pending friend request to a row of the apply list. SetInfo fills in the name, level,
 * profession and head icon. It also stores the player on the icon, agree and refuse buttons under
 * FRIEND_CUR, so the window's click handlers can read the player back. Agreed and Refused hide
 * both buttons and show a processed label with the matching text. mObj and mPbi must be set before
 * SetInfo is called.
 */
using UnityEngine;

public class FriendApplierSlot
{
    public GameObject mObj;
    public PlayerBasicInfo mPbi;

    public void SetInfo()
    {
        SetName();
        SetLevel();
        SetProfession();
        SetIcon();
        SetAgreeBtn();
        SetRefuseBtn();
        SetProcessedLabel();
    }

    void SetName()
    {
        GameCommon.SetUIText(mObj, "friend_apply_list_window_item_name_label", mPbi.mName);
    }

    void SetLevel()
    {
        GameCommon.SetUIText(mObj, "friend_apply_list_window_item_level_label", string.Format("Lv.{0}", mPbi.mLevel));
    }

    void SetProfession()
    {
        string profession = UICommon.GetProfessionNameByEnum(mPbi.mProfession);
        GameCommon.SetUIText(mObj, "friend_apply_list_window_item_profession_label", profession);
    }

    void SetIcon()
    {
        UICommon.SetRoleHeadIcon(mObj, "friend_apply_list_window_item_icon_sprite", mPbi.mProfession, mPbi.mHead);
        GameCommon.GetButtonData(mObj, "friend_apply_list_window_item_icon_btn").set("FRIEND_CUR", mPbi);
    }

    /// <summary>
    /// With processed false, the button is shown and carries the player. With true, the button is
    /// hidden and its stored data is left as it was.
    /// </summary>
    void SetAgreeBtn(bool processed = false)
    {
        GameObject go = GameCommon.FindObject(mObj, "friend_apply_list_window_item_agree_button");
        GameObjectExt.SetActiveBetter(go, !processed);
        if (!processed)
        {
            GameCommon.GetButtonData(go).set("FRIEND_CUR", mPbi);
        }
    }
    
    void SetRefuseBtn(bool processed = false)
    {
        GameObject go = GameCommon.FindObject(mObj, "friend_apply_list_window_item_refuse_button");
        GameObjectExt.SetActiveBetter(go, !processed);
        if (!processed)
        {
            GameCommon.GetButtonData(go).set("FRIEND_CUR", mPbi);
        }
    }
    
    /// <summary>
    /// The default of false hides the label when the row is first filled. Agreed and Refused pass
    /// true and then set the label's text.
    /// </summary>
    void SetProcessedLabel(bool processed = false)
    {
        GameCommon.SetUIVisiable(mObj, "friend_apply_list_window_item_processed_label", processed);
    }
    
    public void Agreed()
    {
        SetAgreeBtn(true);
        SetRefuseBtn(true);
        SetProcessedLabel(true);
        // The label text is set after the label is made visible, and this is the only difference
        // from Refused.
        GameCommon.SetUIText(mObj, "friend_apply_list_window_item_processed_label", GameCommon.Translate("已同意"));
    }

    public void Refused()
    {
        SetAgreeBtn(true);
        SetRefuseBtn(true);
        SetProcessedLabel(true);
        GameCommon.SetUIText(mObj, "friend_apply_list_window_item_processed_label", GameCommon.Translate("已拒绝"));
    }

    public void Selected()
    {
        
    }
    
    public void UnSelected()
    {
    }
}
