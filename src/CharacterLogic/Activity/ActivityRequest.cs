/*
 * Handles the server reply to an activity request and offers to switch between two paired activity
 * types, with small holders for skill data and model scaling. _OnResp looks up the activity named
 * by the request's own ACTIVITY_ID, records it as the automatic activity and resets the auto-task
 * flag when the reply reports an error. TipChange finds an unfinished activity of the other type
 * and opens a countdown prompt that starts it on confirmation. ModelScale keeps scale changes
 * pending until UpdateScale applies them to an object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;

public class ActivityRequest : NetRequest
{
    /// <summary>
    /// Set on each response; left null when the lookup fails.
    /// </summary>
    public ActivityDataEntry mDataEntry;

    public ActivityRequest()
    {
       
    }

    public override void _OnResp(Logic.tEvent respEvent)
    {
        // ACTIVITY_ID is read from this request's own parameters, while RESULT is read from the
        // response event.
        int activityId = (int)get("ACTIVITY_ID");
        mDataEntry = CharacterGameData.Self.mActivityData.GetActivityEntry(activityId);
        if(mDataEntry == null)
        {
            LOG.logError(string.Format("activity data is null of id = {0}",activityId));
            return;
        }
        // Recorded before the completion check, so an activity whose entries are all complete
        // still becomes the automatic one.
        DailyActivity.mAutoActivityID = activityId;
        bool complete = mDataEntry.HaveAllComplete();
        if (complete)
        {
            return;
        }
        // Only reached when some part of the activity is unfinished; a fully complete activity
        // never resets the flag.
        int result = (int)respEvent.get("RESULT");
        if (result != (int)ERROR_CODE.ERROR_NONE)
        {
            AdjustAutoDoTask.ResetAutoDoTaskFlag();
        }
    }

    public void AutoChangeActivity(ActivityDataEntry data)
    {
        // Only these two types are paired with each other; any other type opens no prompt.
        ACTIVITY_TYPE fromType = DailyActivity.GetActivityTypeFromId(data.mActivityId);
        if (fromType == ACTIVITY_TYPE.TREASURE_MAP)
        {
            //海贼王
            TipChange(data, ACTIVITY_TYPE.WABAO_TEAM,
                        GameCommon.Translate("海贼王次数已用完，是否进行组队挖宝活动？"));
        }
        else if (fromType == ACTIVITY_TYPE.WABAO_TEAM)
        {
            //挖宝
            TipChange(data, ACTIVITY_TYPE.TREASURE_MAP,
                        GameCommon.Translate("组队挖宝次数已用完，是否进行海贼王活动？"));
        }
    }

    private void TipChange(ActivityDataEntry changeFrom, ACTIVITY_TYPE changeTo, string content)
    {
        var list = CharacterGameData.Self.mActivityData.mCurrentActivities;
        if (list == null || list.Count <= 0)
        {
            return;
        }
        ActivityDataEntry entry = null;
        // The first match in enumeration order wins, and the source activity is skipped so it
        // cannot be offered as its own replacement.
        foreach (KeyValuePair<int, ActivityDataEntry> current in list)
        {
            ActivityDataEntry child = current.Value;
            if (child.mActivityId == changeFrom.mActivityId)
            {
                continue;
            }
            ACTIVITY_TYPE chgType = DailyActivity.GetActivityTypeFromId(child.mActivityId);
            if (chgType == changeTo && !child.HaveAllComplete())
            {
                entry = child;
                break;
            }
        }
        if (entry == null)
        {
            return;
        }
        UI.OpenCountDownMessageWindow(content, GameCommon.Translate("是"), GameCommon.Translate("否"),
            9, true, selectOK =>
            {
                if (selectOK)
                {
                    // The lambda captures the chosen entry, so the confirmation starts that
                    // activity.
                    DailyActivity.OnCommonWinStartBattle(entry.mActivityId, entry);
                }
            }
        );
    }
}

public class SkillInfo
{
    public int mSkillID = 0;
    public float mStartTime = 0.0f;
    public float mCDTime = 0.0f;
    public float mAttackRange = 0.0f;
}

public class ModelScale
{
    public bool mHaveShifedModelScale = false;
    public float mShiftedModelScale;
    public bool mNeedUpdate = false;

    public Vector3 mOrigineModelScale = Vector3.one;         // 模型原始的缩放比例

    public List<ModleSclaBuff> mAllScaleBuffers = new List<ModleSclaBuff>();

    public void SetScale(Vector3 s)
    {
        mOrigineModelScale = s;
        mNeedUpdate = true;
    }

    public void ShiftScale(float shifted)
    {
        mHaveShifedModelScale = true;
        mShiftedModelScale = shifted;
        mNeedUpdate = true;
    }

    public void RestoreShift()
    {
        mHaveShifedModelScale = false;
        mNeedUpdate = true;
    }

    /// <summary>
    /// With a shift of 1.5 and an original scale of (1,1,1), the object gets (1.5,1.5,1.5);
    /// RestoreShift brings back the unshifted original.
    /// </summary>
    public void UpdateScale(BaseObject obj)
    {
        if (mNeedUpdate)
        {
            if (mHaveShifedModelScale)
                obj._SetScale(mOrigineModelScale * mShiftedModelScale);
            else
                obj._SetScale(mOrigineModelScale);
        }

        // Cleared on every call, so setter calls take effect only at the next UpdateScale.
        mNeedUpdate = false;
    }
}
