/*
 * Wraps one day cell of a monthly sign-in grid around its GameObject. SetGameItemInfoView fills
 * the reward icon, the day number and the count. Enable switches the cell between an unsigned
 * look, with its button on and icon in color, and a signed look, with its button off and icon
 * gray. The today marker is toggled separately. Every method returns early, or returns null, when
 * no GameObject is attached.
 */
using UnityEngine;
/// <summary>
/// 月签UI
/// </summary>
class MonthlySignUIDayItem
{
    private GameObject mItemUIGameObj;
    /// <summary>
    /// 是否Active,
    /// </summary>
    private bool mIsEnable;
    public bool IsEnable { get { return mIsEnable; } }

    public MonthlySignUIDayItem(GameObject ItemUIGObject)
    {
        SetUIGameObject(ItemUIGObject);
    }

    public void SetUIGameObject(GameObject ItemUIGObject)
    {
        mItemUIGameObj = ItemUIGObject;
        // Starts false and stays false for a null object; otherwise it takes the opposite of the
        // object's own active flag, so an inactive object counts as enabled.
        mIsEnable = false;

        if (mItemUIGameObj != null)
        {
            GameObject Unsigned = mItemUIGameObj;
            mIsEnable = !Unsigned.activeSelf;
        }
    }

    /// <summary>
    /// 设置UI是否Active
    /// </summary>
    /// <param name="isEnable"></param>
    public void Enable(bool isEnable)
    {
        if (mItemUIGameObj == null) return;

        // Only the button component is switched, not the object, so the cell stays visible when
        // disabled.
        var signedItem = GameCommon.FindComponent<UIButtonEvent>(mItemUIGameObj, "sign_info_button");
        signedItem.enabled = isEnable;

        if (isEnable)
        {
            GameCommon.SetUIVisiable(mItemUIGameObj, "signed", false);
            GameCommon.SetUIVisiable(mItemUIGameObj, "un_sign", true);
        }
        else
        {
            GameCommon.SetUIVisiable(mItemUIGameObj, "signed", true);
            GameCommon.SetUIVisiable(mItemUIGameObj, "un_sign", false);
        }

        // Disabled cells gray the icon and enabled ones restore it.
        UICommon.SetUISpriteGrayState(mItemUIGameObj, "icon", !isEnable);

        mIsEnable = isEnable;
    }

    /// <summary>
    /// 设置UI视图
    /// </summary>
    /// <param name="itemData"></param>
    /// <param name="day"></param>
    public void SetGameItemInfoView(MonthlySignDayInfo itemData, int day)
    {
        if (mItemUIGameObj == null) return;

        var UIIcon = GameCommon.FindComponent<UISprite>(mItemUIGameObj, "icon");

        UICommon.SetResSprite(UIIcon.gameObject, itemData.mType, itemData.mIndex);

        GameCommon.SetUIText(mItemUIGameObj, "order_num", day.ToString());

        // A count above 1 shows as "x" plus the count, e.g. 3 gives "x3"; a count of 1 or less
        // leaves the label empty.
        string numStr = itemData.mNum > 1 ? string.Format("x{0}", itemData.mNum) : string.Empty;

        GameCommon.SetUIText(mItemUIGameObj, "num", numStr);
    }

    /// <summary>
    /// 获取Item数据
    /// </summary>
    /// <returns></returns>
    public NiceData GetItemData()
    {
        if (mItemUIGameObj != null)
        {
            // Returns whatever data the cell's sign button carries.
            return GameCommon.GetButtonData(mItemUIGameObj, "sign_info_button");
        }

        return null;
    }

    /// <summary>
    /// 当天TweenScale
    /// </summary>
    public void TodayTweenScale()
    {
        if (mItemUIGameObj == null) return;

        // Only the today_sign child is shown; no tween is started here.
        GameCommon.SetUIVisiable(mItemUIGameObj, "today_sign", true);
    }

    /// <summary>
    /// 关闭当天TweenScale
    /// </summary>
    public void InvalidTodayTweenScale()
    {
        if (mItemUIGameObj == null) return;

        GameCommon.SetUIVisiable(mItemUIGameObj, "today_sign", false);
    }
}
