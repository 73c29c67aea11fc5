/*
 * Shows the guild's fragment donation requests in a recycling scroll list, lets the player donate
 * a fragment to another member's request, and animates each request's progress. Opening the window
 * fetches the current asking list from RoleGuildData, rebuilds mAllDonateList with the player's
 * own requests first, and starts a coroutine that binds the wrap content rows to that list. The
 * static OnNewAsking and OnDonated handlers change the same list from outside, but only while the
 * window is open. After a donation reply the local gain count goes up and the list is redrawn with
 * that row's bar tweened. A bar that reaches full slides its row out, removes the entry and
 * redraws without the tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DataTable;
using Logic;

public class GuildDonateFrangmentWindow : tWindow
{
    /// <summary>
    /// Backs the scroll rows in display order. It is null while the window is closed, and the
    /// static handlers check for that before touching it.
    /// </summary>
    List<DonateInfo> mAllDonateList = null;

    /// <summary>
    /// Set while binding rows whenever a row belongs to the player, and cleared only in OnClose.
    /// While it is set, SelectDonateFragmentButton refuses to open a new request.
    /// </summary>
    bool mbSelfRequestDonating = false;

    /// <summary>
    /// Handle of the running refresh coroutine, kept so that the next refresh can stop it before
    /// its staggered layout finishes.
    /// </summary>
    Coroutine mUIRefreshCo = null;

    public override void Init()
    {
        // Each button name is routed to a public method of this class named by string, so renaming
        // those handlers breaks the clicks.
        EventCenter.StaticRegister("Button_guild_donate_frangment_button", new WindowEventFactory(this, "DonateFragmentButton"));
        EventCenter.StaticRegister("Button_guild_request_donate_frangment_button", new WindowEventFactory(this, "SelectDonateFragmentButton"));
        EventCenter.StaticRegister("Button_guild_donate_frangment_back_button", new WindowEventFactory(this, "GuildDonateFragmentBackButton"));
    }

    public override void OnOpen()
    {
        // Shows the parent guild window's donate info section; GuildDonateFragmentBackButton hides
        // it again.
        MyGuildWindow myGuildWindow = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
        if (null != myGuildWindow)
        {
            myGuildWindow.VisibleGuildFrangmentDonateInfo(true);
        }
        // The list arrives asynchronously. The IsOpen check drops a reply that lands after
        // closing, because OnClose has already set the list to null.
        RoleGuildData.GetCurrentFragmentAskingList((ERROR_CODE error, NiceTable fragmentAsks) => 
        {
            if (!IsOpen())
            {
                return;
            }
            if (null == mAllDonateList)
            {
                mAllDonateList = new List<DonateInfo>();
            }
            mAllDonateList.Clear();
            // The error code is not inspected. On a null table InitDonateList returns at once, so
            // the list stays empty and the refresh shows no rows.
            InitDonateList(fragmentAsks);
            RefreshDonateInfo();
        });
    }

    public override void OnClose()
    {
        mbSelfRequestDonating = false;
        if (null != mAllDonateList)
        {
            mAllDonateList.Clear();
        }
        mAllDonateList = null;
        mUIRefreshCo = null;
    }

    /// <summary>
    /// Rebuilds the list from the server rows and skips any asker the guild member dictionary
    /// reports as null. The player's own requests are gathered separately and each is inserted at
    /// index 0, so they end up before everyone else's but in reverse table order: own rows A then B
    /// display as B, A.
    /// </summary>
    private void InitDonateList(NiceTable table)
    {
        if (null == table)
        {
            return;
        }
        if (null != mAllDonateList)
        {
            mAllDonateList.Clear();
        }
        else
        {
            mAllDonateList = new List<DonateInfo>();
        }
        List<DonateInfo> selfInfo = new List<DonateInfo>();
        foreach(var item in table.GetAllRecord().Values)
        {
            int owner = (int)item["ASKER_ID"];
            if (null == CharacterGameData.Self.mRoleGuildData.mMemberDic[owner])
            {
                LOG.logError("owner of donate info is not guild member, remove >>> id = " + owner.ToString());
                continue;
            }
            DonateInfo info = new DonateInfo();
            info.mID = owner;
            info.mItemIndex = (int)item["FRAGMENT_INDEX"];
            info.mGainCount = (int)item["OBTAIN_COUNT"];
            info.mRequestCount = (int)item["ASK_COUNT"];
            if (info.mID == CharacterGameData.Self.mRoleBaseData.mDBID)
            {
                selfInfo.Add(info);
            }
            else
            {
                mAllDonateList.Add(info);
            }
        }
        foreach(var item in selfInfo)
        {
            mAllDonateList.Insert(0, item);
        }
    }

    /// <summary>
    /// Appends a new request at the end with zero gain and refreshes. Unlike InitDonateList, it
    /// does not move the player's own request to the front.
    /// </summary>
    static public void OnNewAsking(tEvent tNotifyEvt)
    {
        GuildDonateFrangmentWindow win = UI.GetWindow("GuildDonateFrangmentWindow") as GuildDonateFrangmentWindow;
        if (null != win && win.IsOpen() && null != win.mAllDonateList)
        {
            win.mAllDonateList.Add(new DonateInfo() { mItemIndex = (int)tNotifyEvt["FRAGMENT_INDEX"],
                mID = (int)tNotifyEvt["ASKER_ID"],
                mRequestCount = (int)tNotifyEvt["ASK_COUNT"],
                mGainCount = 0});
            win.Refresh();
        }
    }

    /// <summary>
    /// The top message for the player's own request is shown whether or not the window is open. The
    /// list update changes only the first entry matching both owner and fragment, and it takes the
    /// server's count rather than adding one.
    /// </summary>
    static public void OnDonated(int fragmentIndex, int ownerId, int nowCount)
    {
        if (ownerId == CharacterGameData.Self.mRoleBaseData.mDBID)
        {
            string fragmentName = UICommon.GetResourceName((int)RESOURCE_TYPE.RESOURCE_ITEM, fragmentIndex);
            UI.ShowTopMessage(eUIMessageCode.UIM_FRAGMENT_DONATED, fragmentName);
        }
        GuildDonateFrangmentWindow win = UI.GetWindow("GuildDonateFrangmentWindow") as GuildDonateFrangmentWindow;
        if (null != win && win.IsOpen() && null != win.mAllDonateList)
        {
            for (int i = 0; i < win.mAllDonateList.Count; ++i)
            {
                if (win.mAllDonateList[i].mID == ownerId && win.mAllDonateList[i].mItemIndex == fragmentIndex)
                {
                    win.mAllDonateList[i].mGainCount = nowCount;
                    win.Refresh();
                    break;
                }
            }
        }
    }

    private void RefreshDonateInfo(bool bTween = true, DonateInfo handleInfo = null)
    {
        // Stopping first keeps two coroutines from rewriting the same rows' positions at once.
        if (null != mUIRefreshCo)
        {
            tWindowExtend.StopCoroutine(this, mUIRefreshCo);
        }
        mUIRefreshCo = tWindowExtend.StartCoroutine(this, RefreshDonateInfoCoroutine(bTween, handleInfo));
    }

    private IEnumerator RefreshDonateInfoCoroutine(bool bTween = true, DonateInfo handleInfo = null)
    {
        // The item callback captures this count, so entries added later stay hidden until the next
        // refresh.
        int maxCount = mAllDonateList.Count;
        var wrap = GetComponent<UIWrapContent>("wrap_content");
        wrap.cullContent = false;
        // Real indices run downward from 0: index 0 is the first entry, -1 the second, and so on.
        // With 3 entries minIndex is -2, and real indices 0, -1, -2 map to list positions 0, 1, 2.
        // With an empty list minIndex is 1, above maxIndex, and the bounds check hides every row.
        wrap.minIndex = 1 - maxCount;
        wrap.maxIndex = 0;
        wrap.onInitializeItem = (GameObject go, int wrapIndex, int realIndex) => 
        {
            if ((-realIndex) >= 0 && (-realIndex) < maxCount)
            {
                go.SetActiveBetter(true);
                SetSingleDonateInfo(go, mAllDonateList[(-realIndex)], handleInfo);
            }
            else
            {
                go.SetActiveBetter(false);
            }
        };
        // Reorders the children by name and lays them out again, which runs the callback above to
        // bind each row.
        wrap.SortAlphabetically();
        // The tweened path first stacks the active rows at the origin. After 0.1 seconds it drops
        // them into place one per frame, in name order, each at -i times itemSize: with an
        // itemSize of 100 the third row lands at y = -200.
        if (bTween)
        {
            UIScrollView sv = NGUITools.FindInParents<UIScrollView>(wrap.gameObject);
            if (sv != null)
            {
                sv.ResetPosition();
            }
            Transform tran = wrap.transform;
            for (int i = 0; i < tran.childCount; ++i)
            {
                if (tran.GetChild(i).gameObject.activeSelf)
                {
                    tran.GetChild(i).localPosition = Vector3.zero;
                }
            }

            yield return new WaitForSeconds(0.1f);
            List<Transform> childTrans = new List<Transform>();
            for (int i = 0; i < wrap.transform.childCount; ++i)
            {
                childTrans.Add(wrap.transform.GetChild(i));
            }
            childTrans.Sort(UIGrid.SortByName);
            for (int i = 0, imax = childTrans.Count; i < imax; ++i)
            {
                yield return new WaitForEndOfFrame();
                Transform t = childTrans[i];
                t.localPosition = new Vector3(0, -i * wrap.itemSize, 0);
            }
        }
    }

    /// <summary>
    /// Fills one row. The name and quality label come from the pet the fragment belongs to, or
    /// otherwise from the equipment it composes. Only the row owned by tweenBarInfo's owner
    /// animates its bar; every other row sets its value directly.
    /// </summary>
    private void SetSingleDonateInfo(GameObject obj, DonateInfo info, DonateInfo tweenBarInfo = null)
    {
        if (null == obj)
        {
            return;
        }

        int fragmentIndex = info.mItemIndex;
        int itemType = (int)DataCenter.mItemConfig.GetData(fragmentIndex, "TYPE");
        if (itemType == (int)ITEM_TYPE.PET_FRAGMENT)
        {
            DataRecord petItem = null;
            // Linear scan for the first pet whose PATCH column equals the fragment index. If none
            // matches, the name and quality labels are left unchanged.
            foreach(var item in DataCenter.mPetConfig.GetAllRecord().Values)
            {
                if ((int)item["PATCH"] == fragmentIndex)
                {
                    petItem = item;
                    break;
                }
            }
            if (null != petItem)
            {
                UICommon.SetResName(obj, "equip_name", RESOURCE_TYPE.RESOURCE_PET, (int)petItem["INDEX"]);
                int quality = (int)petItem["QAULITY"];
                UICommon.SetLabelWithQuality(obj, "equip_quality_level", GameCommon.Translate("宠物"), quality);
            }
        }
        else
        {
            int equipID = 0;
            // equipID stays 0 when no composition row has this fragment as ITEM_INDEX. The record
            // lookup then uses 0 and logs an error if that record is null.
            foreach(var item in DataCenter.mEquipComposition.GetAllRecord().Values)
            {
                if ((int)item["ITEM_INDEX"] == fragmentIndex)
                {
                    equipID = (int)item["EQUIP_INDEX"];
                    break;
                }
            }
            DataRecord equipItem = DataCenter.mEquipConfig.GetRecord(equipID);

            if (null != equipItem)
             {
                 UICommon.SetResName(obj, "equip_name", RESOURCE_TYPE.RESOURCE_EQUIP, equipID);
                 int quality = (int)equipItem["QAULITY"];
                 int quliaty_level = (int)equipItem["QUALITY_LEVEL"];
                 UICommon.SetLabelWithQuality(obj, "equip_quality_level", string.Format(GameCommon.Translate("{0}品"), quliaty_level), quality);
             }
             else
             {
                 LOG.logError("EquipConfig DataRecord is null >>> " + equipID.ToString());
             }
        }

        UICommon.SetResSprite(obj, "icon", RESOURCE_TYPE.RESOURCE_ITEM, fragmentIndex);
        UICommon.SetResFrameSprite(obj, "frame_bg", RESOURCE_TYPE.RESOURCE_ITEM, fragmentIndex);
        string owner_name = string.Empty;
        bool bSelf = (CharacterGameData.Self.mRoleBaseData.mDBID == info.mID);
        GuildMemberData member = CharacterGameData.Self.mRoleGuildData.GetMemberData(info.mID);
        if (null != member)
        {
            if (bSelf)
            {
                owner_name = GameCommon.GetStrColorByRGB(0, 255, 0) + member.mName + GameCommon.Translate("(自己)");
            }
            else
            {
                owner_name = member.mName;
            }
        }
        else
        {
            LOG.logError("GuildMemberData is null >>> " + info.mID);
        }
        // This is a side effect of binding: rendering any row of the player's own sets the flag
        // that blocks new requests.
        if (bSelf)
        {
            mbSelfRequestDonating = true;
        }
        GameCommon.SetUIText(obj, "name", owner_name);
        // Gained over requested: 3 of 5 gives 0.6. A value of 1.0 or more marks the request as
        // full.
        float lenPercent = (float)(info.mGainCount) / (float)(info.mRequestCount);
        UISlider bar = GameCommon.FindComponent<UISlider>(obj, "progress_bar");
        if (null != bar)
        {
            if (null != tweenBarInfo && tweenBarInfo.mID == info.mID)
            {
                // A full bar chains MoveOut after the tween, so the row slides away only once the
                // fill has finished.
                bool bMove = lenPercent >= 1.0f;
                System.Action endAction = null;
                if (bMove)
                {
                    endAction = () => {
                        MoveOut(obj, info.mID);        
                    };
                }
                tWindowExtend.StartCoroutine(this, TweenBar(lenPercent, bar, endAction));
            }
            else
            {
                bar.value = lenPercent;
            }
        }
        GameCommon.SetUIText(obj, "progress_des", string.Format("{0}/{1}", info.mGainCount, info.mRequestCount));
        int haveCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(fragmentIndex);
        GameCommon.SetUIText(obj, "have_count", haveCount.ToString());
        
        GameCommon.SetUIVisiable(obj, "self_icon", bSelf);
        GameObject selfDonate = GameCommon.FindObject(obj, "guild_donate_frangment_button");
        if (null != selfDonate)
        {
            selfDonate.SetActiveBetter(!bSelf);
        }
        // The donate button appears only on other members' rows. Its outline is green when the
        // player holds at least one fragment and gray otherwise. The stored INFO is read back by
        // DonateFragmentButton, and the button stays usable even when gray.
        if (!bSelf)
        {
            eButtonLabelOutlineColor color = haveCount > 0?eButtonLabelOutlineColor.eGreen:eButtonLabelOutlineColor.eGray;
            UICommon.SetButtonInfo(selfDonate, color);
            NiceData buttonData = GameCommon.GetButtonData(selfDonate);
            buttonData.set("INFO", info);
            buttonData.set("PARENT", info.mItemIndex);
        }
    }

    /// <summary>
    /// The step is computed once from the first frame's unscaled delta and then added every frame.
    /// Going from 0.4 to 0.6 with a 0.016 second delta gives 0.0032 per frame, about 63 frames. The
    /// loop ends only when the value reaches or passes endValue, and the end action runs at that
    /// moment.
    /// </summary>
    IEnumerator TweenBar(float endValue, UISlider bar, System.Action endAction)
    {
        float startValue = bar.value;
        float totalTime = 1.0f;
        float addValue = (endValue - startValue) * Time.unscaledDeltaTime / totalTime;
        while(true)
        {
            startValue += addValue;
            if (startValue >= endValue)
            {
                startValue = endValue;
                bar.value = startValue;
                if (null != endAction)
                {
                    endAction();
                }
                break;
            }
            else
            {
                bar.value = startValue;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Slides the row 750 units left over 0.5 seconds. It then removes the first entry with that
    /// owner id, puts the row back at its old position so the wrap can reuse the object, and
    /// redraws without the tween. The break right after Remove keeps the foreach from running on
    /// over the changed list.
    /// </summary>
    void MoveOut(GameObject obj, int id)
    {
        if (null == obj)
        {
            return;
        }
        TweenPosition tween = obj.GetComponent<TweenPosition>();
        if (null != tween)
        {
            NGUITools.Destroy(tween);
        }
        Vector3 pos = obj.transform.localPosition;
        tween = TweenPosition.Begin(obj, 0.5f, new Vector3(pos.x - 750f, pos.y, 0f));
        tween.AddOnFinished(() => {
            foreach(var item in mAllDonateList)
            {
                if (item.mID == id)
                {
                    mAllDonateList.Remove(item);
                    break;
                }
            }
            NGUITools.Destroy(tween);
            obj.transform.localPosition = pos;
            RefreshDonateInfo(false);
        });
        tween.PlayForward();
    }

    /// <summary>
    /// The reverse of MoveOut: the row jumps 750 units left and tweens back to where it was. The
    /// position is reset on finish as well.
    /// </summary>
    void MoveIn(GameObject obj)
    {
        if (null == obj)
        {
            return;
        }
        TweenPosition tween = obj.GetComponent<TweenPosition>();
        if (null != tween)
        {
            NGUITools.Destroy(tween);
        }
        Vector3 pos = obj.transform.localPosition;
        obj.transform.localPosition = new Vector3(pos.x - 750, pos.y, 0);
        tween = TweenPosition.Begin(obj, 0.5f, pos);
        tween.AddOnFinished(() => {
            NGUITools.Destroy(tween);
            obj.transform.localPosition = pos;
        });
        tween.PlayForward();
    }

    // ---------------logic functions---------------

    public void AddSelfDonateRequest()
    {
        // Refetches the whole list after the player places a request, redraws without the tween,
        // and slides the wrap's first child transform in.
        RoleGuildData.GetCurrentFragmentAskingList((ERROR_CODE error, NiceTable fragmentAsks) =>
        {
            if (!IsOpen())
            {
                return;
            }
            InitDonateList(fragmentAsks);
            RefreshDonateInfo(false);
            var wrap = GetComponent<UIWrapContent>("wrap_content");
            MoveIn(wrap.transform.GetChild(0).gameObject);
        });
    }


    public void GuildDonateFragmentBackButton(NiceData data)
    {
        // The window closes only when the function info window opens successfully.
        if (null != UI.OpenWindow("MyGuildFunctionInfoWindow"))
        {
            Close();
            MyGuildWindow myGuildWindow = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
            if (null != myGuildWindow)
            {
                myGuildWindow.VisibleGuildFrangmentDonateInfo(false);
            }
        }
    }
    //捐赠碎片
    public void DonateFragmentButton(NiceData data)
    {
        // Both checks run on local data before any request is sent: the player must hold the
        // fragment and the request must not be full. The server call passes only the owner id.
        DonateInfo info = data.getObject("INFO") as DonateInfo;
        if (null == info)
        {
            return;
        }
        int fragmentIndex = info.mItemIndex;      
        int haveCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(fragmentIndex);
        if (haveCount <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("您没有该碎片,无法捐赠"));
            return;
        }
        if (info.mGainCount >= info.mRequestCount)
        {
            UI.ShowTopMessage(GameCommon.Translate("捐赠已满,无法捐赠"));
            return;
        }
        int playerID = info.mID;
        RoleGuildData.RequestFragmentDonate(playerID, (ERROR_CODE error, tEvent rsp) =>
        {
            // response tell us what kind of donate reward we can recieve
            int awardType = (int)rsp.get("AWARD_TYPE");
            DataRecord fragmentDonate = DataCenter.mFragmentDonateAwardConfig.GetRecord(awardType);
            if (null != fragmentDonate)
            {
                int rewardType = 0;
                int rewardID = 0;
                int rewardNum = 0;
                string rewardName = string.Empty;
                // Reward columns are numbered from 1 to 10 and read in pairs of ID and count. The
                // loop stops at the first type of zero or below, and rewards with an empty name
                // show no message.
                for (int i = 0; i < 10; ++i)
                {
                    rewardType = (int)fragmentDonate["AWARD_TYPE_" + (i + 1).ToString()];
                    if (rewardType <= 0)
                    {
                        break;
                    }
                    rewardID = (int)fragmentDonate["AWARD_ID_" + (i + 1).ToString()];
                    rewardNum = (int)fragmentDonate["AWARD_NUM_" + (i + 1).ToString()];
                    rewardName = UICommon.GetResourceName(rewardType, rewardID);
                    if (!string.IsNullOrEmpty(rewardName))
                    {
                        UI.ShowTopMessage(string.Format("{0} +{1}", rewardName, rewardNum));
                    }
                }
            }
            else
            {
                LOG.logError("mFragmentDonateAwardConfig DataRecord is null >>> " + awardType.ToString());
            }
            // Reward messages are shown even if the window has closed; the list is updated only
            // while it is open.
            if (!IsOpen())
            {
                return;
            }
            DonateInfo handleInfo = null;
            // Matches on owner id alone and takes the first match, then adds one locally instead
            // of using a server count.
            foreach(var item in mAllDonateList)
            {
                if (item.mID == playerID)
                {
                    item.mGainCount += 1;
                    handleInfo = item;
                    break;
                }
            }

            RefreshDonateInfo(false, handleInfo);
        });
    }
    //向帮派请求捐赠
    public void SelectDonateFragmentButton(NiceData data)
    {
        // The flag is set only while rows are being bound, so it covers the player's own requests
        // currently on display.
        if (mbSelfRequestDonating)
        {
            UI.ShowTopMessage(GameCommon.Translate("您有碎片正在请求捐赠中,本次请求结束后再来请求"));
            return;
        }
        UI.OpenWindow("GuildDonateSelectWindow");
    }

    /// <summary>
    /// A class, not a struct, so count changes made through list items are seen by every holder,
    /// including button data and the pending tween.
    /// </summary>
    private class DonateInfo
    {
        public int mID;
        public int mItemIndex;
        public int mRequestCount;
        public int mGainCount;
    }
}
