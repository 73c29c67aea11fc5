/*
 * Fetches the guild battle record list from the server and opens the window only when the reply
 * carries no error. Refresh reads a count-prefixed buffer of records, flags each record that
 * involves the player's own guild, and sorts the list. It then fills a wrap list through a
 * coroutine that calls ShowSingleInfo for each row. The running coroutine is held in
 * mTweenWrapContent and is stopped before a new fill starts and when the window closes, so two
 * fills never write rows at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using System.Diagnostics.Contracts;

public class GuildBattleAllResultWindow : tWindow
{
    /// <summary>
    /// Handle to the row-filling coroutine; null when none is running.
    /// </summary>
    private Coroutine mTweenWrapContent;

    public override void Open(object param)
    {
        NetRequest request = Net.StartEvent("CD_RequestGuildBattleRecord") as NetRequest;
        request.Start((resp) =>
        {
            string error = (string)resp.get("ERROR");
            if (!string.IsNullOrEmpty(error))
            {
                UI.ShowTopMessage(error);
                return;
            }

            // The base open and the tween run only after a successful reply, so a failed request
            // shows its message and leaves the window closed.
            base.Open(param);
            TweenWindowOpen("black_background");
            Refresh(resp);
        });
    }

    public override bool Refresh(object param)
    {
        tEvent resp = param as tEvent;
        if (resp == null)
        {
            TweenWindowClose();
            return false;
        }

        int guildId = CharacterGameData.Self.mRoleGuildData.mID;
        DataBuffer buffer = resp.getObject("RECORD_DATA") as DataBuffer;
        if (buffer == null)
        {
            string error = (string)resp.get("ERROR");
            if (!string.IsNullOrEmpty(error)) UI.ShowTopMessage(error);
            TweenWindowClose();
            return false;
        }

        // 解析数据
        int count = 0;
        // Fields are read in the exact order the reply writes them: a count, then for each record
        // the left ID, name, level and icon, the right ID, name, level and icon, and the result.
        // Any change here must match the sender.
        buffer.seek(0);
        buffer.read(out count);
        List<GuildBattleRecord> recordList = new List<GuildBattleRecord>();
        for (int i = 0; i < count; ++i)
        {
            GuildBattleRecord record;
            record = new GuildBattleRecord();
            buffer.read(out record.mLeftID);
            buffer.readString(out record.mLeftName);
            buffer.read(out record.mLeftLevel);
            buffer.read(out record.mLeftIcon);
            buffer.read(out record.mRightID);
            buffer.readString(out record.mRightName);
            buffer.read(out record.mRightLevel);
            buffer.read(out record.mRightIcon);
            buffer.read(out record.mResult);
            // A record belongs to the player when the own guild ID is on either side; e.g. own ID
            // 7 with sides 3 and 7 gives true.
            record.mbSelf = record.mLeftID == guildId || record.mRightID == guildId;
            recordList.Add(record);
        }
        recordList.Sort(sortGuildBattleRecord);

        // 填充窗口
        UIWrapContent wrap = this.GetComponent<UIWrapContent>("wrap");
        if (mTweenWrapContent != null)
        {
            this.StopCoroutine(mTweenWrapContent);
            mTweenWrapContent = null;
        }

        mTweenWrapContent = this.StartCoroutine(UICommon.TweenWrapContent(wrap, recordList.Count, (obj, index) =>
        {
            // The index check keeps the callback from reading past the list if the wrap asks for a
            // row outside it.
            if (recordList != null && index >= 0 && recordList.Count > index)
            {
                ShowSingleInfo(obj, recordList[index]);
            }
        }));

        UIScrollView scroll = NGUITools.FindInParents<UIScrollView>(wrap.gameObject);
        if (scroll != null)
        {
            scroll.ResetPosition();
        }
        return true;
    }

    public override void OnClose()
    {
        if (mTweenWrapContent != null)
        {
            this.StopCoroutine(mTweenWrapContent);
            mTweenWrapContent = null;
        }
    }

    private int sortGuildBattleRecord(GuildBattleRecord a, GuildBattleRecord b)
    {
        SortListParam sp1 = new SortListParam(a.mbSelf, b.mbSelf, false);
        return UICommon.SortList(sp1);
    }

    private void ShowSingleInfo(GameObject obj, GuildBattleRecord data)
    {
        // mResult 1 marks a left win and 2 a right win; any other value shows the equal icon,
        // which exists only on the left panel.
        bool bLeftWin = data.mResult == 1;
        bool bRightWin = data.mResult == 2;

        // Icon indices below 1 are raised to 1, so 0 or a negative value shows sprite "1".
        int leftIcon = Mathf.Max(1, data.mLeftIcon);
        string leftName = data.mLeftName;
        int leftLevel = data.mLeftLevel;
        GameObject left = GameCommon.FindObject(obj, "left_info");
        GameCommon.SetUISprite(left, "icon", leftIcon.ToString());
        GameCommon.SetUIText(left, "name", leftName);
        GameCommon.SetUIText(left, "level", string.Format(GameCommon.Translate("公会等级 {0}"), leftLevel));
        GameCommon.SetUIVisiable(left, "win_icon", bLeftWin);
        GameCommon.SetUIVisiable(left, "equal_icon", !bLeftWin && !bRightWin);

        int rightIcon = Mathf.Max(1, data.mRightIcon);
        string rightName = data.mRightName;
        int rightLevel = data.mRightLevel;
        GameObject right = GameCommon.FindObject(obj, "right_info");
        GameCommon.SetUISprite(right, "icon", rightIcon.ToString());
        GameCommon.SetUIText(right, "name", rightName);
        GameCommon.SetUIText(right, "level", string.Format(GameCommon.Translate("公会等级 {0}"), rightLevel));
        GameCommon.SetUIVisiable(right, "win_icon", bRightWin);
    }
}
