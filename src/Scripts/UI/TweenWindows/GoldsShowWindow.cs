/*
 * Shows the gold collected in the current greedy-gambling scene as an animated counter. Open
 * stores the window in the static Self and caches the scene, and Close clears Self, so
 * OnGoldsGained adds gold to the scene's total and redraws only while a window is registered.
 * Refresh hides the odds indicator, writes the total, sets the gold icon and, when the total is
 * above 1, counts the number up from the last shown value.
 */
using UnityEngine;
using Logic;
using DataTable;

public class GoldsShowWindow : tWindow
{
    public int mNowOdds = 1;
    private GreedyGamblingScene mGreedyGamblingStage;
    private int mLastGoldsNum = 0;
    private static GoldsShowWindow Self = null;
    private GameObject mGObjGoldMultyOdd = null;
    private GameObject mGObjGold = null;
    public GoldsShowWindow()
    {
    }
    public static void OnGoldsGained(int goldsNum)
    {
        // With no window registered this returns before touching the scene, so such gains are not
        // added to mNowGolds here.
        if (GoldsShowWindow.Self == null)
        {
            return;
        }
        // The scene is looked up again in case it was not a GreedyGamblingScene when the window
        // opened.
        if(GoldsShowWindow.Self.mGreedyGamblingStage == null)
        {
            GoldsShowWindow.Self.mGreedyGamblingStage = GameScene.Self as GreedyGamblingScene;
        }
        if (GoldsShowWindow.Self.mGreedyGamblingStage != null)
        {
            GoldsShowWindow.Self.mGreedyGamblingStage.mNowGolds += goldsNum;
        }

        if (GoldsShowWindow.Self.IsOpen())
        {
            GoldsShowWindow.Self.Refresh();
        }
    }
    
    public override void Init()
    {
        base.Init();
    }


    public override void Open(object param)
    {
        mGreedyGamblingStage = GameScene.Self as GreedyGamblingScene;
        Self = this;
        base.Open(param);
    }

    public override void OnOpen()
    {
        base.OnOpen();
        Refresh();
        // Resetting after the first refresh makes the next refresh count up from 0 to the new
        // total.
        this.mLastGoldsNum = 0;
    }

    public override void Close()
    {
        Self = null;
        base.Close();
    }

    public override bool Refresh(object param = null)
    {
        if(mGObjGoldMultyOdd == null)
        {
            mGObjGoldMultyOdd = GameCommon.FindObject(mGameObjUI, "stat_hint_state");
        }
        if(mGObjGold == null)
        {
            mGObjGold = GameCommon.FindObject(mGameObjUI, "stat_hint_anim_num");
        }
        bool visiable = false;
        if (mGObjGoldMultyOdd != null)
        {            
            mGObjGoldMultyOdd.SetActiveBetter(false);
        }
        if (mGObjGold != null && mGreedyGamblingStage != null)
        {
            mGObjGold.SetActiveBetter(true);
            GameCommon.SetUIText(mGObjGold, "stat_hint_anim_num_text", mGreedyGamblingStage.mNowGolds.ToString());

            var icon = GetComponent<UISprite>("stat_hint_anim_icon");
            if (icon != null)
            {
                // The atlas is loaded only when it is missing or a different one, so repeated
                // refreshes reuse it.
                if (icon.atlas == null || icon.atlas.name != "ItemIconAtlas")
                {
                    icon.atlas = GameCommon.LoadUIAtlas("ItemIconAtlas");
                }
                icon.spriteName = "gold";
            }
            visiable = true;

            if (mGreedyGamblingStage.mNowGolds > 1)
            {
                var counter = GameCommon.FindObject(mGObjGold, "stat_hint_anim_num_tween");
                if (counter != null)
                {
                    var scale = counter.GetComponent<TweenScale>();
                    if (scale != null)
                    {
                        if (!scale.enabled)
                        {
                            scale.enabled = true;
                        }
                        scale.ResetToBeginning();
                        scale.PlayForward();
                    }
                    // The counter runs from the previously shown total to the new one: last 10 and
                    // total 25 give value 15, so it counts from 10 to 25.
                    int value = mGreedyGamblingStage.mNowGolds - this.mLastGoldsNum;
                    this.mLastGoldsNum = mGreedyGamblingStage.mNowGolds;
                    
                    tWindow.ChangeNumber(counter, "stat_hint_anim_num_text", (mGreedyGamblingStage.mNowGolds - value), mGreedyGamblingStage.mNowGolds);
                }
                visiable = true;
            }
        }
        // The whole window stays hidden unless both the gold object and the scene were found.
        mGameObjUI.SetActiveBetter(visiable);
        return base.Refresh(param);
    }
}
