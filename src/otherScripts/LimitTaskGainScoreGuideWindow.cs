/*
 * Lists the limited-time tasks that earn points for one welfare activity, each with a description,
 * progress, and an optional go button. Open and Refresh take the welfare type as an int, read the
 * activity's dictionary of task id to completion times, and join it with the matching records of
 * the time-limit mission table. The resulting rows are sorted and handed to a wrap content through
 * a coroutine, which is stopped before a new one starts and when the window closes.
 * LimitTaskGoButton reads the record and the remaining-count flag stored on a row's button and
 * opens that record's target window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;

/// <summary>
/// 限时任务获取积分指引窗口
/// </summary>
public class LimitTaskGainScoreGuideWindow : tWindow
{
    /// <summary>
    /// Row data joining one mission record with its completion count; mCompletionTimes is filled in
    /// by the caller after construction.
    /// </summary>
    private class LimitTaskGianScoreGuideData
    {
        public int mCompletionTimes;//将完成次数
        public DataTable.DataRecord mRecord;
        public int mTotalCount;//总次数
        public int mOrder;

        public LimitTaskGianScoreGuideData(DataTable.DataRecord r)
        {
            if (r == null)
            { return; }
            mRecord = r;
            mTotalCount = (int)r["REPEAT_COUNT"];
            mOrder = (int)r["ORDER"];
        }

        public bool Complete()
        {
            // True once the completed count reaches REPEAT_COUNT, e.g. 3 of 3.
            return (mCompletionTimes >= mTotalCount);
        }

        public bool JustShowText()
        {
            if (mRecord == null)
            { return false; }
            // A GOTO_WINDOW_INDEX of zero or less means the row has no target and shows only text;
            // a row without a record counts as having a target.
            return ((int)mRecord["GOTO_WINDOW_INDEX"] <= 0);
        }
    }

    /// <summary>
    /// Handle of the running fill coroutine, kept so that a later Refresh or OnClose can stop it
    /// before it writes more rows.
    /// </summary>
    private Coroutine mTweenWrapContent;

    public LimitTaskGainScoreGuideWindow()
    {
    }

    public override void Init()
    {
        EventCenter.StaticRegister("Button_limit_task_go_button", new WindowEventFactory(this, "LimitTaskGoButton"));
    }

    public override void Open(object param)
    {
		if (param.GetType() != typeof(int))
		{
			LOG.logError("param error");
			return;
		}
		base.Open(param); 
		TweenWindowOpen("black_background");
        Refresh(param);
    }

    public override bool Refresh(object param)
    {
		// Refresh checks the type again because it can also be called directly, without Open.
		if (param.GetType() != typeof(int))
		{
			LOG.logError("param error");
			return false;
		}
		int welfareType = (int)param;//活动ID.对应WelfareType

		WelfareActivities activity = CharacterGameData.Self.mWelfareData.GetActivitiesByWelfareID(welfareType);//做限时任务的活动
		if (activity == null)
		{
		    // Without activity data or its task dictionary the window closes itself instead of
		    // showing an empty list.
		    TweenWindowClose();
		    LOG.logError("WelfareActivities is null >>> CASH_TYPE.CASH_TIME_LIMIT_MISSIONS");
		    return false;
		}
		Dictionary<int, int> dic = activity.mLimitTaskGainWayDic;//限时任务活动信息    //TaskID,CompletionTimes
		if (dic == null)
		{
		    TweenWindowClose();
		    LOG.logError("WelfareActivities mLimitTaskGainWayDic null >>> CASH_TYPE.CASH_TIME_LIMIT_MISSIONS");
		    return false;
		}
        //遍历配置DataRecord,匹配
        List<LimitTaskGianScoreGuideData> dataList = new List<LimitTaskGianScoreGuideData>();
        foreach (var v in DataCenter.mTimeLimitCashMissions.GetAllRecord())
        {
            // Only table records whose key is in the activity's dictionary become rows, and each
            // takes its completion count from that dictionary.
            if (dic.ContainsKey(v.Key))
            {
                var d = new LimitTaskGianScoreGuideData(v.Value);
                d.mCompletionTimes = dic[v.Key];
                dataList.Add(d);//窗口数据  DataRecord,CompletionTimes，TotalCount
            }
        }
        //dataList排序
        dataList.Sort(Sort);

        int dataCount = dataList.Count;
		UIWrapContent wrapContent = this.GetComponent<UIWrapContent>("wrap");
		if (mTweenWrapContent != null)
		{
			this.StopCoroutine(mTweenWrapContent);
			mTweenWrapContent = null;
		}

		mTweenWrapContent = this.StartCoroutine(UICommon.TweenWrapContent(
			wrapContent, dataCount, delegate(GameObject go, int index)
		{
            LimitTaskGianScoreGuideData data = dataList[index];
            DataTable.DataRecord r = data.mRecord;
            int taskID = (int)r["INDEX"];
            int cTime = data.mCompletionTimes;
            int totalCount = data.mTotalCount;
            int score = (int)r["MISSION_POINTS"];//积分
            // A row still has attempts while the total exceeds completions, e.g. 2 of 3 gives
            // green and 3 of 3 gives red.
            bool haveCount = (totalCount > cTime);
            string colorStr = haveCount ? GameCommon.GetStrColorByRGB(90, 255, 105)  //绿  还有次数(未完)
                                        : GameCommon.GetStrColorByRGB(255, 80, 80);  //红  没有次数(已完)
            //文字描述
            string des = (string)r["DES"];
            if (!string.IsNullOrEmpty(des))
            {
                try
                {
                    // The progress suffix is formatted first, then the whole string is formatted
                    // with the score as {0}, so the record's DES must use {0} for the points; a
                    // bad format is logged with the task id and the partly built text is shown.
                    des += string.Format(GameCommon.Translate(", 上限{0}{1}[-]次({2}{3}/{4}[-])"),
                        colorStr, totalCount, colorStr, cTime, totalCount);
                    des = string.Format(des, score);//格式化字符串  注意格式化时数字对应位置的转换
                }
                catch
                {
                    LOG.logError(string.Format("TimeLimitCashMissions表中描述配置错误 >>> {0}", taskID));
                }
            }
            GameCommon.SetUIText(go, "des", des);
            //跳转
            GameObject gotoObj = GameCommon.FindObject(go, "limit_task_go_button");
            if (gotoObj != null)
            {
                bool justText = dataList[index].JustShowText();
                // Text-only rows hide the button; other rows store the record and remaining-count
                // flag that LimitTaskGoButton reads.
                gotoObj.SetActiveBetter(!justText);//不用前往的不显示按钮
                if (!justText)
                {
                    eButtonLabelOutlineColor textColor = haveCount ? eButtonLabelOutlineColor.eBlue
                                                                  : eButtonLabelOutlineColor.eRed;
                    UICommon.SetButtonInfo(gotoObj, textColor);
                    GameCommon.GetButtonData(gotoObj).set("RECORD", r);
                    GameCommon.GetButtonData(gotoObj).set("HAVE_COUNT", haveCount);
                }
            }
		}));

		// The scroll view is reset so a refreshed list starts at the top.
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(wrapContent.gameObject);
		if (scrollView != null)
		{ scrollView.ResetPosition(); }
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

    //排序 按达成情况、是否要跳转、配置order
    private int Sort(LimitTaskGianScoreGuideData a, LimitTaskGianScoreGuideData b)
    {
        SortListParam p1 = new SortListParam(a.Complete(), b.Complete(), true);
        SortListParam p2 = new SortListParam(a.JustShowText(), b.JustShowText(), true);
        SortListParam p3 = new SortListParam(a.mOrder, b.mOrder, true);
        return UICommon.SortList(p1, p2, p3);
    }

    //跳转
    public void LimitTaskGoButton(NiceData data)
    {
        bool haveCount = data.getBool("HAVE_COUNT");
        // Rows with no attempts left show a top message instead of jumping.
        if (!haveCount)
        { UI.ShowTopMessage(GameCommon.Translate("次数已用完")); return; }
        DataTable.DataRecord r = data.getObject("RECORD") as DataTable.DataRecord;
        if (r == null)
        { LOG.logError("DataRecord is null"); return; }
        int windowType = (int)r["GOTO_WINDOW_INDEX"];//在配置中跳转窗口ID
        //跳转
        tWindow window = UICommon.GotoWindow(windowType);
        // WelfareWindow and this window close only when the jump returns a window, so a failed
        // jump leaves both open.
        if (window != null)
        {
            UI.CloseWindow("WelfareWindow", true);
            TweenWindowClose();
        }
    }
}
