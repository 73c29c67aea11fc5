/*
 * Handles responses to daily activity requests and one server push. Each request response marks
 * the activity list for refetching from the server. It then passes the response to a
 * caller-supplied mOnResponse callback, which replaces the default handling, or else shows the
 * error or hands the result to DailyActivity. The level-too-small error is shown with the
 * activity's required level.
 */
using UnityEngine;
using Logic;
using DataTable;

public class CS_RequestDailyActivityStart : ActivityRequest
{
     public override void _OnResp(tEvent respEvent)
    {
        // assert get new all activity per day 
        CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer = true;

        // ACTIVITY_ID is read from the request event itself, not from the response.
        int activity_id = (int)this["ACTIVITY_ID"];
        ERROR_CODE result = (ERROR_CODE)(int)respEvent["RESULT"];
        if (mOnResponse != null)
        {
            mOnResponse(respEvent);
        }
        else
        {
            if (result != ERROR_CODE.ERROR_NONE)
            {
                // This error shows the level needed for the activity, taken from the local
                // activity entry.
                if (result == ERROR_CODE.ERROR_ACTION_LVEL_TOO_SMALL)
                {
                    ActivityDataEntry entry = CharacterGameData.Self.mActivityData.GetActivityEntry(activity_id);
                    UI.ShowTopMessage(result,entry.mNeedLevel.ToString());
                }
                else
                {
                    UI.ShowTopMessage(result);
                }
                return;
            }

            DailyActivity.HandleActivityStartResp(activity_id, respEvent);
        }
    }
}

class CS_RequestJoinDailyActive : ActivityRequest
{
    public void ShowError(tEvent respEvent)
    {
        int errorCode = (int)respEvent["RESULT"];
        int count = (int)respEvent["COUNT"];
        // COUNT is the number of player names sent as PLAYER_1 to PLAYER_COUNT. Empty names are
        // skipped and the rest joined, so A, empty, B gives A、B.
        if (count > 0)
        {
            string describe = (string)DataCenter.mStringList.GetData(errorCode, "DESCRIBE");
            string strName = string.Empty;
            for (int i = 1; i <= count; ++i)
            {
                string player_name = (string)respEvent[string.Format("PLAYER_{0}", i)];
                if (!string.IsNullOrEmpty(player_name))
                {
                    if (string.IsNullOrEmpty(strName))
                        strName = player_name;
                    else
                        strName = strName + "、" + player_name;
                }
            }

            // For result code 251 the description is a format string that receives the joined
            // names. Other codes put the names and a colon before the description.
            if (errorCode == 251)
            {
            
                UI.ShowTopMessage(string.Format(describe,strName));
            }
            else
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (!string.IsNullOrEmpty(strName))
                {
                    sb.Append(strName);
                    sb.Append(":");
                }

                sb.Append(describe);

                UI.ShowTopMessage(sb.ToString());
            }
        }
        else if (errorCode == (int)ERROR_CODE.ERROR_ACTION_LVEL_TOO_SMALL)
        {
            // With no names, the level error uses the activity's required level as its parameter.
            int activity_id = (int)this["ACTIVITY_ID"];
            ActivityDataEntry entry = CharacterGameData.Self.mActivityData.GetActivityEntry(activity_id);
            UI.ShowTopMessage((ERROR_CODE)errorCode, entry.mNeedLevel.ToString());
        }
        else
        {
            // Any other error uses the PALYER_NAME field from the response as its parameter.
            string name = (string)respEvent["PALYER_NAME"];
            UI.ShowTopMessage((ERROR_CODE)errorCode, name);
        }
    }
    public override void _OnResp(tEvent respEvent)
    {
        // base._OnResp runs first, before the refetch flag and the result handling.
        base._OnResp(respEvent);
        // assert get new all activity per day 
        CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer = true;

        int activity_id = (int)this["ACTIVITY_ID"];
        int result = (int)respEvent["RESULT"];
        if (mOnResponse != null)
        {
            mOnResponse(respEvent);
        }
        else
        {
            if (result != (int)ERROR_CODE.ERROR_NONE) // not allow join , return a error string 
            {
                // On failure the loading window is closed and the main window reopened if it is
                // closed, before the error is shown.
                UI.CloseWindow("LoadingWindow",true);
                MainWindow win = UI.GetWindow("MainWindow") as MainWindow;
                if (win != null && !win.IsOpen())
                    win.Open(true);
                ShowError(respEvent);
            }
            else
            {
                // Success is announced only as a local ACTIVITY_DID_STARTED event carrying the
                // activity id.
                DailyActivityLcalEventMsg.NotifyEvent(ClientLocalMessages.LocalEventType.ACTIVITY_DID_STARTED, activity_id);
            }

        }
        // Finish is reached on every path, with or without a callback.
        Finish();
    }
}

class CS_RequestDailyActivityRunOnce : ActivityRequest
{
    public override void _OnResp(tEvent respEvent)
    {
        base._OnResp(respEvent);
        // assert get new all activity per day 
        CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer = true;
        if (mOnResponse != null)
        {
            mOnResponse(respEvent);
        }
        else
        {
            int activity_id = (int)this["ACTIVITY_ID"];
            ERROR_CODE result = (ERROR_CODE)(int)respEvent["RESULT"];
            if (result != ERROR_CODE.ERROR_NONE)
            {
                if (result == ERROR_CODE.ERROR_ACTION_LVEL_TOO_SMALL)
                {
                    ActivityDataEntry entry = CharacterGameData.Self.mActivityData.GetActivityEntry(activity_id);
                    UI.ShowTopMessage(result, entry.mNeedLevel.ToString());
                }
                else
                {
                    UI.ShowTopMessage(result);
                }
                return;
            }

            DailyActivity.HandleActivityRunOnce(activity_id, respEvent);
        }
    }
}

class SC_DailyActivityRunOnce : Logic.CEvent
{
    public override bool _DoEvent()
    {
        // This server push returns false on an error result and so skips base._DoEvent.
        ERROR_CODE result = (ERROR_CODE)(int)this["RESULT"];
        if (result != ERROR_CODE.ERROR_NONE)
        {
            UI.ShowTopMessage(result);
            return false;
        }

        int activity_id = (int)this["ACTIVITY_ID"];
        DailyActivity.HandleActivityRunOnce(activity_id, this);
        return base._DoEvent();
    }
}

class CS_RequestDailyActivityComplete : ActivityRequest
{
    public override void _OnResp(tEvent respEvent)
    {
        base._OnResp(respEvent);
        // assert get new all activity per day 
        CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer = true;

        if (mOnResponse != null)
        {
            mOnResponse(respEvent);
        }
        else
        {
            ERROR_CODE result = (ERROR_CODE)(int)respEvent["RESULT"];
            if (result != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(result);
                return;
            }

            int activity_id = (int)this["ACTIVITY_ID"];
            DailyActivity.HandleActivityCompleted(activity_id, respEvent);
        }

        // The all-complete check runs after a callback or a success, but the early return on an
        // error result skips it.
        if (mDataEntry.HaveAllComplete())
        {
            AutoChangeActivity(mDataEntry);
        }
    }
}
