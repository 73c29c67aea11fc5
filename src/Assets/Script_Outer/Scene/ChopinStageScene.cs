/*
 * Stage scene that tracks a chosen music index and the experience gained, and keeps ExpShowWindow
 * showing the selected music's hint. Both values are loaded from STAGE_DATA when the run state is
 * restored, and experience grows through OnExpGained. Each change shows the hint again. The
 * settlement window opens after a delay that is shorter on a loss.
 */
using UnityEngine;

public class ChopinStageScene : StageScene
{
    public int mNowExp = 0;
    public int mNowMusicIndex = 0;

    public override void InitUI()
    {
        // Set before the base setup runs.
        BattleGuide.NeedGuideNotify = true;

        base.InitUI();

        ShowExpHint();
    }

    public override void OpenSettlementWindow(object obj)
    {
        // Does nothing unless BattleWindow is open.
        if (!UI.GetWindow("BattleWindow").IsOpen())
            return;

        // The delay is 2 s by default and 0.5 s when the event's IS_WIN is false. An argument that
        // is not an event keeps 2 s.
        float delayTime = 2.0f;
        Logic.tEvent evt = obj as Logic.tEvent;
        if (evt != null)
        {
            bool isWin = (bool)evt.get("IS_WIN");
            if (!isWin)
                delayTime = 0.5f;
        }
        Logic.EventCenter.WaitAction(this, "WaitOpenSettlementWindow", obj, delayTime);
    }

    public override void Close()
    {
        UI.CloseWindow("MusicSelectionWindow", true);
        UI.CloseWindow("ExpShowWindow", true);

        base.Close();
    }

    public override void SetStageCurrentRunState(tNiceData stataData)
    {
        base.SetStageCurrentRunState(stataData);
        NiceData stageData = stataData.getObject("STAGE_DATA") as NiceData;
        if (stageData != null)
        {
            mNowMusicIndex = (int)stageData.get("MUSIC");
            mNowExp = (int)stageData.get("EXP");
        }
        ShowExpHint();
    }

    public void OnExpGained(int exp)
    {
        mNowExp += exp;
        ShowExpHint();
    }

    public void ShowExpHint()
    {
        // An unknown index yields no entry, which leads to an empty hint.
        MusicSelectionEntry musicInfo = MusicSelectionWindow.GetMusicInfo(mNowMusicIndex);
        ExpShowWindow wnd = UI.GetWindow("ExpShowWindow") as ExpShowWindow;
        if (wnd != null)
        {
            if (musicInfo != null)
                wnd.mShowHint = musicInfo.mOddDesc;
            else
                wnd.mShowHint = string.Empty;
            // Opens the window the first time and refreshes it after that.
            if(!wnd.IsOpen())
                wnd.Open(null);
            else
                wnd.Refresh(null);
        }
    }
}
