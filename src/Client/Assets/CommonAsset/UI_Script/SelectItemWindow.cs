/*
 * Popup for selling part or all of one item stack. Init routes four button events to the handler
 * methods by name and registers the CS_SellItem reply type. Open takes an ItemData, starts the
 * count at one and calls Refresh, which fills the view and caches labels, sprites and the unit
 * price. The add, reduce and max handlers change the count and redraw it. The OK handler sends the
 * item index and count, and on success the reply calls SoldSuccess, which reports count and total
 * gold to mSoldCallBack and closes the window.
 */
using UnityEngine;
using Logic;
/// <summary>
/// 出售物品界面
/// </summary>
public class SoldItemWindow : tWindow
{
    private ItemData mItemData;
    private int mSoldNum;
    private int mPrice;

    private UILabel mSoldNumLabel;
    private UILabel mGoldNumLabel;

    private UISprite mAddSprite;
    private UISprite mReduceSprite;

    /// <summary>
    /// Set by the opener; it receives the sold count and the total gold (count times unit price)
    /// and is cleared after one call.
    /// </summary>
    public System.Action<int,int> mSoldCallBack;

    public SoldItemWindow() { }

    public override void Init()
    {
        // The factory is given each handler's method name as a string, so renaming SoldItemMax and
        // the other handlers means changing these strings too.
        Logic.EventCenter.StaticRegister("Button_sold_item_max", new Logic.WindowEventFactory(this, "SoldItemMax"));
        Logic.EventCenter.StaticRegister("Button_sold_item_add", new Logic.WindowEventFactory(this, "SoldItemAdd"));
        Logic.EventCenter.StaticRegister("Button_sold_item_reduce", new Logic.WindowEventFactory(this, "SoldItemReduce"));
        Logic.EventCenter.StaticRegister("Button_sold_item_ok_button", new Logic.WindowEventFactory(this, "SoldItemOkButton"));

        // Lets Net.StartEvent("CS_SellItem") in the OK handler return a CS_SellItem, whose reply
        // handler runs the stored callback.
        Net.Register(@"CS_SellItem", new Logic.DefineFactory<CS_SellItem>(0, true));
    }

    public override void Open(object param)
    {
        // Any other parameter type leaves the window unopened, with no error.
        if (param.GetType() == typeof(ItemData))
        {
            PlayTweenAlphaAnim("black_background", true, null, null);
            PlayTweenScaleAnim(mWinPrefabName, true, null, null);
            base.Open(param);

            mItemData = param as ItemData;
            if (mItemData == null)
            {
                LOG.logError("mItemData is null");
                Close();
                return;
            }
            // Selling starts from one unit; Refresh then draws the count and total.
            mSoldNum = 1;
            Refresh(param);
        }
    }

    public override void OnClose()
    {
        // Drops the cached UI references and the callback, so the next Open rebuilds them through
        // Refresh and a callback from an earlier opening cannot fire.
        mItemData = null;
        mSoldNum = 0;
        mPrice = 0;

        mSoldNumLabel = null;
        mGoldNumLabel = null;

        mAddSprite = null;
        mReduceSprite = null;

        mSoldCallBack = null;
    }

    public override bool Refresh(object param)
    {
        // Without the config row, Refresh returns false and the window stays open but unfilled.
        DataTable.DataRecord rec = DataCenter.mItemConfig.GetRecord(mItemData.mIndex);
        if (rec == null)
        {
            LOG.logError("ItemConfig DataRecord is null >>> " + mItemData.mIndex.ToString());
            return false;
        }

        GameObject soldItem = GetSub("sold_item_ok_button");
        if (soldItem != null)
        {
            SetAllLabels(soldItem, GameCommon.Translate("确定"));
        }

        string describe = UICommon.GetResDescribe(mItemData.mIndex, 5);
        SetText("label_describe", describe);

        string type = (string)rec["DES_TYPE"];
        SetText("type", type);

        UILabel name = GetComponent<UILabel>("name");
        if (name != null)
        {
            UICommon.SetResName(name, RESOURCE_TYPE.RESOURCE_ITEM, mItemData.mIndex);
        }
        UICommon.SetResSprite(GetSub("icon"), 5, mItemData.mIndex);
        SetText("num", mItemData.mNum.ToString());
        UICommon.SetResFrameSpriteWithQuality(mGameObjUI, "frame_icon", (int)rec["QUALITY"],mItemData.mIndex == 10);

        UICommon.SetResSprite(mGameObjUI, "gold_icon", RESOURCE_TYPE.RESOURCE_GOLD, 0);

        mSoldNumLabel = GetComponent<UILabel>("sold_num");
        mGoldNumLabel = GetComponent<UILabel>("gold_num");

        // Unit price per item; the gold label shows count times price, e.g. 3 sold at price 50
        // shows 150.
        mPrice = (int)rec["PRICE"];

        // Both count buttons are marked for long press, and this 0.02 value is stored as their
        // SPACE_TIME.
        float fWaitTimeForLongPress = 0.02f;

        GameObject add = GetSub("sold_item_add");
        mAddSprite = add.GetComponentInChildren<UISprite>();
        GameCommon.GetButtonData(add).set("NEED_LONG_PRESS", true);
        GameCommon.GetButtonData(add).set("SPACE_TIME", fWaitTimeForLongPress);

        GameObject remove = GetSub("sold_item_reduce");
        mReduceSprite = remove.GetComponentInChildren<UISprite>();
        GameCommon.GetButtonData(remove).set("NEED_LONG_PRESS", true);
        GameCommon.GetButtonData(remove).set("SPACE_TIME", fWaitTimeForLongPress);

        ShowSoldNumAndToalPrice();
        return true;
    }

    /// <summary>
    /// Redraws the count and the total. The add button is greyed out and its collider disabled once
    /// the count reaches the stack size, and the reduce button at a count of one, so the buttons
    /// match the limits AddOrReduceNum keeps.
    /// </summary>
    private void ShowSoldNumAndToalPrice()
    {
        if (mSoldNumLabel != null)
        {
            mSoldNumLabel.text = mSoldNum.ToString();
        }

        if (mGoldNumLabel != null)
        {
            mGoldNumLabel.text = (mSoldNum * mPrice).ToString();
        }

        if (mAddSprite != null)
        {
            UICommon.SetUISpriteGrayState(mAddSprite, mSoldNum == mItemData.mNum);
            // The collider sits on the sprite's parent, the button object itself.
            mAddSprite.transform.parent.GetComponent<Collider2D>().enabled = mSoldNum != mItemData.mNum;
        }

        if (mReduceSprite != null)
        {
            UICommon.SetUISpriteGrayState(mReduceSprite, mSoldNum == 1);
            mReduceSprite.transform.parent.GetComponent<Collider2D>().enabled = mSoldNum > 1;
        }
    }

    /// <summary>
    /// Steps the count by one within 1 to the stack size; at a limit it returns without redrawing.
    /// E.g. with a stack of 5 and a count of 5, add does nothing.
    /// </summary>
    private void AddOrReduceNum(bool bAdd)
    {
        if (bAdd)
        {
            if (mSoldNum == mItemData.mNum)
            {
                return;
            }
            mSoldNum = mSoldNum + 1;
        }
        else
        {
            if (mSoldNum == 1)
            {
                return;
            }
            mSoldNum = mSoldNum - 1;
        }
        ShowSoldNumAndToalPrice();
    }

    private void SoldSuccess()
    {
        if (mSoldCallBack != null)
        {
            // The total comes from the current count, e.g. 4 items at price 25 report (4, 100).
            mSoldCallBack(mSoldNum,mSoldNum * mPrice);
            mSoldCallBack = null;
        }
        Close();
    }

    //--------------------------------------------------------------
    public void SoldItemReduce(NiceData data)
    {
        AddOrReduceNum(false);
    }

    public void SoldItemAdd(NiceData data)
    {
        AddOrReduceNum(true);
    }

    public void SoldItemMax(NiceData data)
    {
        // Jumps straight to the full stack and redraws only if the count changes.
        if (mSoldNum != mItemData.mNum)
        {
            mSoldNum = mItemData.mNum;
            ShowSoldNumAndToalPrice();
        }
    }

    public void SoldItemOkButton(NiceData data)
    {
        if (mItemData == null)
        {
            return;
        }

        int itemIndex = mItemData.mIndex;
        // An index of 0 is not sent to the server.
        if (itemIndex == 0)
        {
            return; 
        }

        CS_SellItem cmd = Net.StartEvent(@"CS_SellItem") as CS_SellItem;
        // CS_SellItem calls this only for ERROR_NONE, so on any other result the window stays open
        // and only the error message shows.
        cmd.mCallBack = SoldSuccess;
        cmd.set("ITEM_INDEX", itemIndex);
        cmd.set("NUM", mSoldNum);
        cmd.Start();
    }
}
