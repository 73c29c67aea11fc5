/*
 * Drives scripted tutorial steps inside a battle by forwarding show/hide and focus-guide requests
 * to the common battle window, with guide completion reported through Action<int> callbacks. It
 * also pauses and resumes the scene by starting network events and slowing Time.timeScale, and it
 * locks the player's movement. It can also walk the player to a point, polling in unscaled time
 * until the player arrives or stops. Window calls go through CommonBattleWindowNotNull, so each
 * one does nothing, or returns false, while no window exists.
 */
using System;
using Logic;
using DataTable;
using UnityEngine;

// 战役引导专用
public class GuideHelpForBattle
{
    /// <summary>
    /// Cached window reference; it is filled on the first lookup that succeeds and then kept.
    /// </summary>
    private CommonBattleWindow mCommonBattleWin;
    private tEvent mMovementUpdateEvent = null;

    public GuideHelpForBattle()
    {
    }

    /// <summary>
    /// Resolves CommonBattleWindow.Self lazily; while Self is null the cache stays null and the
    /// lookup is retried on the next call.
    /// </summary>
    private bool CommonBattleWindowNotNull()
    {
        if (mCommonBattleWin == null)
        {
            mCommonBattleWin = CommonBattleWindow.Self;
        }

        return mCommonBattleWin != null;
    }

    public void ShowGuideText(int textStrId, int showTime = 3)
    {
        if (CommonBattleWindowNotNull())
        {
            // Reads the DESCRIBE column of the string table for this id; if the text is missing or
            // empty, nothing is shown.
            string message = (string)DataCenter.mStringList.GetData(textStrId, "DESCRIBE");
            if (!string.IsNullOrEmpty(message))
            {
                // Replaces the {player} placeholder with the player character's name before
                // display.
                message = message.Replace("{player}", Character.Self.mName);
                mCommonBattleWin.ShowGuideText(message, showTime);
            }
        }
    }

    public void ShowGuideText(string text, int showTime = 3)
    {
        if (CommonBattleWindowNotNull())
        {
            mCommonBattleWin.ShowGuideText(text, showTime);
        }
    }

    public void ShowText(bool isShow)
    {
        if (CommonBattleWindowNotNull())
        {
            mCommonBattleWin.ShowGuideText(isShow);
        }
    }

    public void ShowMask(bool isShow)
    {
        if (CommonBattleWindowNotNull())
        {
            mCommonBattleWin.ShowMask(isShow);
        }
    }

    public void ShowYaoGan(bool isShow)
    {
        if (CommonBattleWindowNotNull())
        {
            mCommonBattleWin.ShowYaoGan(isShow);
        }
    }

    public void ShowAttackSlot(bool isShow)
    {
        if (CommonBattleWindowNotNull())
        {
            mCommonBattleWin.ShowAttackSlot(isShow);
        }
    }

    public void ShowJumpSlot(bool isShow)
    {
        if (CommonBattleWindowNotNull())
        {
            mCommonBattleWin.ShowJumpSlot(isShow);
        }
    }

    public void ShowSkillSlot(bool isShow, int skillIndex = -1)
    {
        if (CommonBattleWindowNotNull())
        {
            mCommonBattleWin.ShowSkillSlot(isShow, skillIndex);
        }
    }

    public void ShowAutoBattleButton(bool isShow)
    {
        if (CommonBattleWindowNotNull())
        {
            mCommonBattleWin.ShowAutoBattleButton(isShow);
        }
    }

    public void ShowPauseButton(bool isShow)
    {
        // The back-to-town button belongs to BattleWindow rather than the common window, so it is
        // looked up by name on every call and skipped if that lookup gives no BattleWindow.
        var window = UI.GetWindow("BattleWindow") as BattleWindow;
        if (window != null)
        {
            window.ShowBackTownButton(isShow);
        }
    }

    /// <summary>
    /// Returns false when there is no window; otherwise it returns whatever the window's guide call
    /// returns, and the window invokes the callback with an int.
    /// </summary>
    public bool GuideOnYaoGan(Action<int> oGuideFinished, bool isForced = true, int timeOut = -1, bool bOnlyOne = true)
    {
        if (CommonBattleWindowNotNull())
        {
            return mCommonBattleWin.GuideOnYaoGan(oGuideFinished, isForced, timeOut, bOnlyOne);
        }

        return false;
    }

    public bool GuideOnAttcak(Action<int> oGuideFinished, bool isForced = true, int timeOut = -1, bool bOnlyOne = true)
    {
        if (CommonBattleWindowNotNull())
        {
            return mCommonBattleWin.GuideOnAttcak(oGuideFinished, isForced, timeOut, bOnlyOne);
        }

        return false;
    }

    public bool GuideOnJump(Action<int> oGuideFinished, bool isForced = true, int timeOut = -1, bool bOnlyOne = true)
    {
        if (CommonBattleWindowNotNull())
        {
            return mCommonBattleWin.GuideOnJump(oGuideFinished, isForced, timeOut, bOnlyOne);
        }

        return false;
    }

    public bool GuideOnSkill(int[] focusSkills, Action<int> oGuideFinished, bool isForced = true, int timeOut = -1, bool bOnlyOne = true)
    {
        if (CommonBattleWindowNotNull())
        {
            return mCommonBattleWin.GuideOnSkill(focusSkills, oGuideFinished, isForced, timeOut, bOnlyOne);
        }

        return false;
    }

    public bool GuideOnSkill(int focusSkill, Action<int> oGuideFinished, bool isForced = true, int timeOut = -1, bool bOnlyOne = true)
    {
        if (CommonBattleWindowNotNull())
        {
            return mCommonBattleWin.GuideOnSkill(focusSkill, oGuideFinished, isForced, timeOut, bOnlyOne);
        }

        return false;
    }

    public bool GuideCanStartSkill(int skillInex)
    {
        if (CommonBattleWindowNotNull())
        {
            return mCommonBattleWin.GuideCanStartSkill(skillInex);
        }

        return false;
    }

    public void PuaseAllMonsAI()
    {
        // Starts the scene-pause network event; no reply is awaited here.
        tEvent evt = Net.StartEvent("CS_ReuqestScenePause");
        evt.Start();
    }

    public void ResumeAllMonsAI()
    {
        tEvent evt = Net.StartEvent("CS_ReuqestSceneResume");
        evt.Start();
    }

    public void PauseGame()
    {
        PuaseAllMonsAI();

        // Uses 0.001 rather than 0, so scaled time still creeps forward: one real second advances
        // game time by one millisecond.
        Time.timeScale = 0.001f;

        // Ends any running camera shake at once, because at this timescale it would barely
        // progress.
        if (Effect_ShakeCamera.Self != null)
        {
            Effect_ShakeCamera.Self.Finish();
        }
    }

    public void ResumeGame()
    {
        ResumeAllMonsAI();
        // Always restores 1.0, whatever the timescale was before PauseGame.
        Time.timeScale = 1.0f;
    }

    public void StopGuiding()
    {
        if (CommonBattleWindowNotNull())
        {
            mCommonBattleWin.StopGuiding();
        }
    }

    public bool IsGuiding()
    {
        return UI.GetWindow("FirstGuideWindow").IsOpen();
    }

    /// <summary>
    /// Sets the player's mForceHoldMove flag; UnLockCharMove clears it.
    /// </summary>
    public void LockCharMove()
    {
        Character.Self.mForceHoldMove = true;
    }

    public void UnLockCharMove()
    {
        Character.Self.mForceHoldMove = false;
    }

    /// <summary>
    /// Polling callback that returns true to keep waiting and false to stop, and it calls
    /// onComplete only when it stops. It stops if there is no player, if isFinishWhenBreak is set
    /// and the player is not moving, or if the player is close to the target.
    /// </summary>
    bool _WaitForCharMoveCompletion(Action onComplete, Vector3 targetPos, bool isFinishWhenBreak = true)
    {
        if (Character.Self == null)
        {
            if (onComplete != null)
                onComplete();
            return false;
        }

        if (isFinishWhenBreak && !Character.Self.IsMoving())
        {
            if (onComplete != null)
                onComplete();
            return false;
        }

        // Only the x distance counts. Example: with a target x of 500, x 480 gives 20, which is
        // not below 20, so waiting continues; x 481 completes.
        if (Mathf.Abs((Character.Self.GetPosition() - targetPos).x) < 20.0f)
        {
            if (onComplete != null)
                onComplete();
            return false;
        }
        else
        {
            // When breaks must not end the wait, a player who has stopped short is sent to the
            // target again.
            if (!isFinishWhenBreak)
            {
                if (!Character.Self.IsMoving())
                {
                    WalkPath path = Character.Self.mWalkGround != null ? Character.Self.mWalkGround.mWalkPath : null;
                    Character.Self.MoveTo(targetPos);
                }
            }

            return true;
        }
    }

    public void MoveCharToPosition(Vector3 pos, bool isFinishWhenBreak = true, Action onComplete = null)
    {
        // Stops the character AI first so it does not issue its own moves during the scripted
        // walk.
        Character.Self.StopAI();

        WalkPath path = Character.Self.mWalkGround != null ? Character.Self.mWalkGround.mWalkPath : null;   
        Character.Self.MoveTo(pos);
        if (onComplete != null)
        {
           // Polls in unscaled time so the check still runs while PauseGame holds timeScale at
           // 0.001; without onComplete, nothing polls.
           MainStart.Instance.WaitUpdateInUnScaledTime(() =>
           {
               return _WaitForCharMoveCompletion(onComplete, pos, isFinishWhenBreak);
           }, 0.5f);
        }
    }

    public void StartShowScriptDialog()
    {

    }

    public void AppendStageBuffShow(int stageBuffId)
    {

    }

    public void RemoveStageBuffShow(int stageBuffId)
    {

    }

    public void ShowLittleGameStepHint()
    {

    }
}
