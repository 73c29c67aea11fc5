/*
 * Shows the star rewards for one stage chapter in three tiers and lets the player claim the ones
 * they have earned. Open sends a request for the chapter's star total and builds the window only
 * after the reply succeeds. Refresh then fills each tier from the stage map table, the award table
 * and the claimed-tier list in the player data. The claim button sends a second request. On
 * success it marks the tier as claimed locally. Otherwise it may pick up a newer star count from
 * the reply and redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DataTable;
using Logic;

public class StageStarAwardWindow : tWindow
{
    /// <summary>
    /// Chapter passed to Open. Both requests and the table lookup in Refresh key on it, so it must
    /// be set before either runs.
    /// </summary>
    int mCurChapter = 0;

    /// <summary>
    /// Star total taken from the server reply. Refresh compares it with each tier's STAR threshold
    /// to decide whether that tier can be claimed.
    /// </summary>
    int mGainTotalStar = 0;

    public override void Init()
    {
        // Clicks on any button named stage_get_award_button are routed to StageGetAwardButton on
        // this window.
        EventCenter.StaticRegister("Button_stage_get_award_button", new WindowEventFactory(this, "StageGetAwardButton"));

        Net.Register("CS_RequestStageChapterStars", new DefineFactory<NetRequest>());
    }

    public override void Open(object param)
    {
        // The caller must pass a boxed int chapter id, or this cast throws.
        mCurChapter = (int)param;

        NetRequest req = (NetRequest)Net.StartEvent("CS_RequestStageChapterStars");
        req.set("CHAPTER_ID", mCurChapter);
        req.Start((ntResp) =>
        {
            ERROR_CODE code = (ERROR_CODE)(int)ntResp.get("RESULT");
            if (code != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(code);
                return;
            }

            // The base open runs only after a successful reply, so on an error code the window
            // never appears and only the top message shows.
            base.Open(param);
            
            PlayTweenAlphaAnim("black_bg");
            PlayTweenScaleAnim(mWinPrefabName);

            mGainTotalStar = (int)ntResp.get("STARS");

            Refresh();

            // Runs after the window is open so the close button it looks up exists.
            CloseWinButton();
        });
    }

    void CloseWinButton()
    {
        UIButtonClose close_button = GetComponent<UIButtonClose>("close_stage_star_award_window");
        if (close_button != null)
        {
            // Closing plays the shrink tween and closes when it ends. It also tells an open
            // StageInfoWindow to hide its star award view right away, without waiting for the
            // tween.
            close_button.mCloseHandle = delegate()
            {
                PlayTweenScaleAnim(mWinPrefabName, false, null, ()=>
                {
                    Close();
                });

                StageInfoWindow mStageInfoWin = UI.GetWindow("StageInfoWindow") as StageInfoWindow;
                if (mStageInfoWin != null && mStageInfoWin.IsOpen())
                    mStageInfoWin.ShowStarAwardWindow(false);
            };
        }
    }

    public override bool Refresh(object param = null)
    {
        // Order ids of the tiers already claimed in this chapter. This may be null, which Refresh
        // treats as none claimed.
        List<int> list = CharacterGameData.Self.mRoleStageData.GetChapterGainAwardList(mCurChapter);

        UIGrid grid = GetComponent<UIGrid>("grid");
        grid.MaxCount = 3;

        List<Transform> childList = grid.GetChildList();
        // The three tiers map to ORDER_ID 1 to 3. The grid is forced to three children first so
        // that childList[i] exists.
        for (int i = 0; i < 3; i++)
        {
            int order_id = i + 1;
            GameObject obj = childList[i].gameObject;


            //--更新对应章节的条件信息
            DataRecord config_record = null;
            // Linear scan for the row matching both this chapter and this tier. A missing row logs
            // an error and leaves that tier's slot untouched.
            foreach (DataRecord record in DataCenter.mStageMaps.GetAllRecord().Values)
            {
                if ((int)record["MAP_ID"] == mCurChapter && (int)record["ORDER_ID"] == order_id)
                {
                    config_record = record;
                    break;
                }
            }

            if (config_record == null)
            {
                LOG.logError("DataRecord is null");
                continue;
            }

            //--更新对应章节的奖励信息
            int award_index = (int)config_record["AWARD_INDEX"];
            DataRecord record_award = DataCenter.mAwardConfig.GetRecord(award_index);
            if (record_award == null)
            {
                LOG.logError("AwardConfig DataRecord is null >>>" + award_index);
                continue;
            }

            //--最大显示数是:AWARD_TYPE_1 - AWARD_TYPE_3
            List<int> awardCountCanShowList = new List<int>();
            // Collects the suffixes 1 to 9 whose AWARD_TYPE is nonzero, keeping their order.
            for (int j = 1; j < 10; j++)
            {
                if ((int)record_award["AWARD_TYPE_" + j] == 0)
                {
                    continue;
                }

                awardCountCanShowList.Add(j);
            }

            // At most three rewards are shown. For example, if only AWARD_TYPE_2 and AWARD_TYPE_5
            // are nonzero, the list is [2, 5], two slots show, and they read AWARD_*_2 and
            // AWARD_*_5.
            int awardCount = Math.Min(3, awardCountCanShowList.Count);

            UIGrid awardGrid = GameCommon.FindComponent<UIGrid>(obj, "award_grid");
            awardGrid.MaxCount = awardCount;

            List<Transform> childTrans = awardGrid.GetChildList();
            for (int awardIndex = 0; awardIndex < awardCount; awardIndex++)
            {
                GameObject awardIndexObj = childTrans[awardIndex].gameObject;
                string tableIndex = awardCountCanShowList[awardIndex].ToString();
                int type = (int)record_award["AWARD_TYPE_" + tableIndex];
                int num = (int)record_award["AWARD_NUM_" + tableIndex];
                int index = (int)record_award["AWARD_ID_" + tableIndex];
                UICommon.SetResSprite(awardIndexObj, "small_tips_button_icon", type, index);
                GameCommon.GetButtonData(awardIndexObj, "small_tips_button").set("INDEX", index);
                GameCommon.GetButtonData(awardIndexObj, "small_tips_button").set("TYPE", type);
                UICommon.SetResFrameSprite(awardIndexObj, "frame_icon", type, index, num);
                // The count label is shown only when more than one of a reward is given.
                GameCommon.SetUIVisiable(awardIndexObj, "num", (num > 1));
                if (num > 1)
                {
                    GameCommon.SetUIText(awardIndexObj, "num", num.ToString());
                }
            }

            string str = GameCommon.Translate("一阶段");
            if (i == 1)
            {
                str = GameCommon.Translate("二阶段");
            }
            else if (i == 2)
            {
                str = GameCommon.Translate("三阶段");
            }

            GameCommon.SetUIText(obj, "title_text", str);

            int need_star = (int)config_record["STAR"];
            // For example, 14 stars against a threshold of 15 shows 14/15 and the tier cannot be
            // claimed.
            bool can_get = (mGainTotalStar >= need_star);
            GameCommon.SetUIText(obj, "num_text", string.Format("{0}/{1}", mGainTotalStar, need_star));


            //--可领取奖励
            bool had_get = (list != null && list.Contains(order_id));
            GameCommon.SetUIVisiable(obj, had_get, "had_get_sprite");

            GameObject button_get = GameCommon.FindObject(obj, "stage_get_award_button");
            // A claimed tier hides the button and shows the claimed sprite instead.
            button_get.SetActiveBetter(!had_get);
            if (!had_get)
            {
                //--有没有达到领取星星的要求
                string str_get = can_get ? GameCommon.Translate("领取") : GameCommon.Translate("未达成");
                UILabel[] labels = button_get.GetComponentsInChildren<UILabel>(true);
                foreach (var lab in labels)
                {
                    lab.spacingX = can_get ? 10 : 0;
                    lab.text = str_get;
                }

                // POS and CHAPTER are written only when the tier is claimable. StageGetAwardButton
                // reads POS, so a click on an unmet tier relies on the button being disabled by
                // SetButtonInfo.
                if (can_get)
                {
                    GameCommon.GetButtonData(button_get).set("POS", order_id);
                    GameCommon.GetButtonData(button_get).set("CHAPTER", mCurChapter);
                }

                eButtonLabelOutlineColor color = can_get ? eButtonLabelOutlineColor.eBlue : eButtonLabelOutlineColor.eGray;
                UICommon.SetButtonInfo(button_get, color, can_get);
            }
        }

        return true;
    }

    public override void OnClose()
    {
        // Clears the chapter and star total so a later Open starts from the new request rather
        // than stale values.
        mCurChapter = 0;
        mGainTotalStar = 0;
    }

    public void StageGetAwardButton(NiceData data)
    {
        int pos = (int)data.get("POS");

        // The tier's order id is sent as AWARD_COUNT together with the current chapter.
        NetRequest req = (NetRequest)Net.StartEvent("CS_RequestMapReward");
        req.set("MAP_ID", mCurChapter);
        req.set("AWARD_COUNT", pos);
        req.Start((ntResp) =>
        {
            int chapter = (int)ntResp["RESULT"];
            // A RESULT of 1 is handled as success. Any other value is shown as an error code.
            if (chapter == 1)
            {
                UI.ShowTopMessage(GameCommon.Translate("领取成功"));

                CharacterGameData.Self.mRoleStageData.AwardCountGetSuccess(mCurChapter, pos);
                // The reply may arrive after the window has closed, so the redraw happens only
                // while it is still open.
                if(IsOpen())
                    Refresh();
            }
            else
            {
                UI.ShowTopMessage((ERROR_CODE)chapter);

                // On failure, a positive STAR_COUNT in the reply replaces the local star total,
                // and the tiers are redrawn against it.
                int star = (int)ntResp["STAR_COUNT"];
                if (star > 0)
                {
                    mGainTotalStar = star;
                    Refresh();
                }
            }
        });
    }
}
