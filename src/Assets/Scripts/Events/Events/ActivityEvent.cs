/*
 * Handles three server-pushed events that only change what the client shows: an experience gain, a
 * prestige gain and a scripted battle alert. Each handler reads its fields from the event by name.
 * Each returns true whether or not anything was shown, so a missing character, scene or window is
 * ignored.
 */
using UnityEngine;
using DataTable;

public class SC_AddExp : Logic.CEvent
{
    public override bool _DoEvent()
    {
        // EXP
        int add_exp = (int)this["EXP"];
        // The gain is shown only when it is positive, a player character exists and the current
        // scene is a stage. Zero or negative EXP does nothing.
        if(add_exp > 0 && Character.Self != null 
            && GameScene.Self as StageScene != null)
        {
            // if you in stage level , then show exp changed
            Character.Self.ShowExpChanged(add_exp);
        }

        return true;
    }
}

public class SC_AddPtp : Logic.CEvent
{
    public override bool _DoEvent()
    {
        int ptp = (int)this["PTP"];
        // Any non-zero value, negative included, is shown through the translated format with the
        // amount substituted.
        if (ptp != 0)
        {
            UI.ShowTopMessage(
                string.Format(GameCommon.Translate("声望+{0}"),ptp));
        }

        return true;
    }
}

public class SC_ScriptAlert : Logic.CEvent
{
    public override bool _DoEvent()
    {
        BattleWindow window = UI.GetWindow("BattleWindow") as BattleWindow;
        if (window == null)
            return true;

        // TEXT is a string table id. Its DESCRIBE text is used as a format string that takes
        // PARAM_1 to PARAM_3 as its {0} to {2} arguments.
        int text_id = (int)this["TEXT"];
        if (text_id > 0)
        {
            DataRecord record = DataCenter.mStringList.GetRecord(text_id);
            if (record != null)
            {
                string des = (string)record["DESCRIBE"];
                if (!string.IsNullOrEmpty(des))
                {
                    window.ShowAlertText(
                        string.Format(des,
                        (int)this["PARAM_1"],
                        (int)this["PARAM_2"],
                        (int)this["PARAM_3"]));
                }
            }
        }

        // The title is cleared first, so a countdown without a usable CD_TITLE record does not
        // keep a title from an earlier alert.
        long count_down = (long)this["COUNT_DOWN"];
        if (count_down > 0)
        {
            window.SetCountDownTitle(string.Empty);

            text_id = (int)this["CD_TITLE"];
            if (text_id > 0)
            {
                DataRecord record = DataCenter.mStringList.GetRecord(text_id);
                if (record != null)
                {
                    string title = (string)record["DESCRIBE"];
                    if (!string.IsNullOrEmpty(title))
                    {
                        window.SetCountDownTitle(title);
                    }
                }
            }

            window.ShowSpecialCountDown(count_down);
        }

        return true;
    }
}
