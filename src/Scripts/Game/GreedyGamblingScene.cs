/*
 * Tracks the gold carried in a stage and shows it, with the current odds, in the gold window. The
 * window is shown at UI init and again whenever a stage run state arrives. Settlement is scheduled
 * by name after a delay that is shorter on a loss. The gold and gambling windows close along with
 * the scene.
 */
using UnityEngine;
using DataTable;
using Logic;
using GameDefine;

public class GreedyGamblingScene : StageScene
{
    public int mNowGolds = 0; // 当前玩家身上的金币
    /// <summary>
    /// Starts at 1 and is copied into GoldsShowWindow.mNowOdds each time the hint is shown.
    /// </summary>
    public int mNowGoldsOdd = 1;

    public override void OnStoryLineStart(StoryLineObject storyLine)
    {
        base.OnStoryLineStart(storyLine);
    }

    public override void InitUI()
    {
        BattleGuide.NeedGuideNotify = true;
        base.InitUI();
        ShowGoldsHint();
    }

    public GreedyGamblingScene() : base()
    {
    }

    // 在显示结算窗口的时候 显示倍数
    public override void OpenSettlementWindow(object obj)
    {
        // If the battle window is not open, no settlement is scheduled.
        if (!UI.GetWindow("BattleWindow").IsOpen())
        {
            return;
        }

        // Waits 2 seconds, or 0.5 seconds on a loss; a null or non-event argument keeps 2 seconds.
        float time = 2.0f;
        Logic.tEvent evt = obj as Logic.tEvent;
        if (evt != null)
        {
            bool win = (bool)evt.get("IS_WIN");
            if (win == false)
            {
                time = 0.5f;
            }
        }

        // Calls WaitOpenSettlementWindow on this scene by name, with the same argument, after the
        // delay.
        EventCenter.WaitAction(this, "WaitOpenSettlementWindow", obj, time);
    }

    public override void Close()
    {
        UI.CloseWindow("GoldsShowWindow");// 这样会调用GoldsShowWindow所对应对象中的OnClose()
        UI.CloseWindow("GreedyGamblingWindow");
        base.Close();
    }

    public override void SetStageCurrentRunState(tNiceData stataData)
    {
        base.SetStageCurrentRunState(stataData);

        NiceData stateData = stataData.getObject("STAGE_DATA") as NiceData;
        // Without STAGE_DATA the previous gold count is kept, but the hint is still refreshed.
        if (stateData != null)
        {
            mNowGolds = (int)(stateData.get("GOLDS")); // 获取到目前携带的金币数
        }

        ShowGoldsHint();
    }

    public void ShowGoldsHint()
    {
        GoldsShowWindow window = UI.GetWindow("GoldsShowWindow") as GoldsShowWindow;
        if (window != null)
        {
            window.mNowOdds = mNowGoldsOdd;

            // The first call opens the window and later calls refresh it, so the new odds show
            // either way.
            if (window.IsOpen() == false)
            {
                window.Open(null);
            }
            else
            {
                window.Refresh(null);
            }
        }
    }
}
