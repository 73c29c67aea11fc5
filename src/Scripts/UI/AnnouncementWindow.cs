/*
 * Loads an announcement table from an updated resource file once per run, keeps the records whose
 * begin and end moments bracket the current server time, and shows them one at a time in this
 * window. ShowAnnouncementInfExists is the entry point: it fills the static table, calls
 * FilterOutValidAnnouncementAtCurrentMoment to build msValidAnnouncements, then opens the window.
 * OnOpen and the read button each call ShowNextAnnouncement, which steps through that shared list
 * and closes the window once it runs past the end.
 */
using System;
using System.Collections.Generic;
using DataTable;
using UnityEngine;

public class AnnouncementWindow : tWindow
{
    /// <summary>
    /// Cleared by the first call to ShowAnnouncementInfExists, so every later call returns at once
    /// even if nothing was shown.
    /// </summary>
    public static bool msIsFirstShow = true;
    /// <summary>
    /// Filled in table order by FilterOutValidAnnouncementAtCurrentMoment and read by
    /// ShowNextAnnouncement.
    /// </summary>
    public static List<DataRecord> msValidAnnouncements = new List<DataRecord>();
    public static NiceTable msAnnouncementTableFromServer;

    /// <summary>
    /// Index of the next record in msValidAnnouncements to display; reset to 0 on open and after
    /// the last record.
    /// </summary>
    int mCurrentAnnouncementId = 0;
    NiceTable mAnnouncementTable = null;

    public static void FilterOutValidAnnouncementAtCurrentMoment()
    {
        msValidAnnouncements.Clear();

        if (msAnnouncementTableFromServer == null || msAnnouncementTableFromServer.GetRecordCount() <= 0)
        {
            return;
        }

        // Server time in seconds is turned into a DateTime and shifted to local time before the
        // comparisons below.
        DateTime curTime = GameCommon.ServerUTCTimeToLocalTime(GameCommon.TotalSeconds2DateTime(CommonParam.NowServerTime()));
        foreach (KeyValuePair<int, DataRecord> pair in msAnnouncementTableFromServer.GetAllRecord())
        {
            DataRecord dataRecord = pair.Value;
            if (dataRecord == null)
                continue;
            string anouncementDate = (string)dataRecord["ANOUNCE_DATE"];
            string anoucementTime = (string)dataRecord["ANOUNCE_TIME"];
            string endDate = (string)dataRecord["END_DATE"];
            string endTime = (string)dataRecord["END_TIME"];
			DateTime beginDateTime;
            if (!DateTime.TryParse(anouncementDate, out beginDateTime))
                continue;
			//date只用来获取年月日，先去掉小时字段。
			//然后再取时分秒值，和年月日相加，构造一个新的时间对象。
			beginDateTime = beginDateTime.AddHours(-beginDateTime.Hour);
            DateTime tempParsedTime;
			if(DateTime.TryParse(anoucementTime, out tempParsedTime))
			{
				// Example: a date with no time part parses to midnight, and a time of 10:30:00
				// adds 10 h and 30 min, giving 10:30 on that day; if the time fails to parse, the
				// begin stays at midnight.
				beginDateTime = beginDateTime.AddHours(tempParsedTime.Hour);
				beginDateTime = beginDateTime.AddMinutes(tempParsedTime.Minute);
				beginDateTime = beginDateTime.AddSeconds(tempParsedTime.Second);
			}
			DateTime endDateTime;
            if (!DateTime.TryParse(endDate, out endDateTime))
                continue;
			//如同上面的操作。
			endDateTime = endDateTime.AddHours(-endDateTime.Hour);
			if(DateTime.TryParse(endTime, out tempParsedTime))
			{
				endDateTime = endDateTime.AddHours(tempParsedTime.Hour);
				endDateTime = endDateTime.AddMinutes(tempParsedTime.Minute);
				endDateTime = endDateTime.AddSeconds(tempParsedTime.Second);
			}
            // Both bounds are inclusive: a current time equal to the begin or end moment keeps the
            // record.
            if (curTime < beginDateTime || curTime > endDateTime)
                continue;
            msValidAnnouncements.Add(dataRecord);
        }
    }

    public static void ShowAnnouncementInfExists()
    {
        // The flag is cleared before any check, so a missing file, failed load or absent window
        // still uses up the single attempt.
        if (msIsFirstShow == false)
            return;
        msIsFirstShow = false;

        if (Core.ResourceManager.HasUpdateResourcesFile("t_announcement.csv"))
        {
            AnnouncementWindow foundWindow = UI.GetWindow("AnnouncementWindow") as AnnouncementWindow;
            if (foundWindow != null)
            {
                if (msAnnouncementTableFromServer == null)
                {
                    msAnnouncementTableFromServer = new NiceTable();
                }
                string announcementDataTableFileNameFromServer = GameCommon.MakeGamePathFileName("t_announcement.csv");
                if (msAnnouncementTableFromServer.LoadTable(announcementDataTableFileNameFromServer) == false)
                {
                    msAnnouncementTableFromServer = null;
                }
            }
        }

        if (msAnnouncementTableFromServer != null)
        {
            AnnouncementWindow foundWindow = UI.GetWindow("AnnouncementWindow") as AnnouncementWindow;
            if (foundWindow != null)
            {
                FilterOutValidAnnouncementAtCurrentMoment();
                foundWindow.Open(null);
            }
        }
    }

    public override void OnOpen()
    {
        VirtualButton();
        CloseWinButton();
        PlayTweenScaleAnim(mWinPrefabName, true);

        // Reset so each open starts from the first valid announcement; with an empty list the
        // window closes right away.
        mCurrentAnnouncementId = 0;
        if (!ShowNextAnnouncement())
        {
            Close();
        }
    }

    private void CloseWinButton()
    {
        UIButtonClose closeButton = GetComponent<UIButtonClose>("announce_read_btn");
        if (closeButton != null)
        {
            // Each press of the read button shows the next record instead of closing; only when
            // none is left does the window close.
            closeButton.mCloseHandle = delegate()
            {
                if (!ShowNextAnnouncement())
                {
                    Close();
                }
            };
        }
    }

    public override void Close()
    {
        // base.Close and the VirtualButton call run only after the scale-out tween finishes.
        PlayTweenScaleAnim(mWinPrefabName, false, null, delegate()
        {
            base.Close();
            VirtualButton();
        });
    }

    private void VirtualButton()
    {
        LoginWindow loginWin = UI.GetWindow("LoginWindow") as LoginWindow;
        if (loginWin != null && loginWin.IsOpen())
        {
            loginWin.VirtualButton();
        }
        RegisterAccountWindow registerAccountWin = UI.GetWindow("RegisterAccountWindow") as RegisterAccountWindow;
        if (registerAccountWin != null && registerAccountWin.IsOpen())
        {
            registerAccountWin.VirtualButton();
        }
    }

    private bool ShowNextAnnouncement()
    {
        if (msValidAnnouncements.Count <= 0)
        {
            return false;
        }

        DataRecord announcementRec = null;
        // Past the last record the index wraps to 0 and false is returned, which both callers take
        // as the signal to close.
        if (mCurrentAnnouncementId >= msValidAnnouncements.Count)
        {
            mCurrentAnnouncementId = 0;
            return false;
        }
        announcementRec = msValidAnnouncements[mCurrentAnnouncementId];
        mCurrentAnnouncementId++;

        if (announcementRec != null)
        {
            ShowHeadTitle(announcementRec);
            ShowTime(announcementRec);
            ShowContents(announcementRec);
            return true;
        }
        return false;
    }

    private void ShowHeadTitle(DataRecord announcementRec)
    {
        string headTitle = (string)announcementRec["HEAD_TITLE"];
        SetText("head_title", headTitle);
    }

    private void ShowTime(DataRecord announcementRec)
    {
        string announcementDate = (string)announcementRec["ANOUNCE_DATE"];
        SetText("time", announcementDate);
    }

    private void ShowContents(DataRecord announcementRec)
    {
        string announcementContents = (string)announcementRec["CONTENT"];
        // The literal two-character sequence backslash-n in the table text becomes a real line
        // break.
        announcementContents = announcementContents.Replace("\\n", "\n");
        SetText("content_lable", announcementContents);
    }
}
