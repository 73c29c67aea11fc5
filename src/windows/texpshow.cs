/*
 * Shows a floating hint with a text line and an experience counter over the current Chopin stage
 * scene. A static Self reference is set in Open and cleared in Close, so OnExpGained adds to the
 * scene's mNowExp and redraws only while an instance is registered. Refresh finds its child
 * objects on first use and shows the hint text when mShowHint is set. It also writes the running
 * total and, for totals above 1, replays a scale tween and rolls the number up. The whole UI root
 * is hidden when neither part has anything to show.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
public class ExpShowWindow : tWindow
{
    public string mShowHint;
    private ChopinStageScene mChopinMusicScene;
    /// <summary>
    /// Start value for the number roll; OnOpen resets it to 0 and nothing else in this class
    /// changes it.
    /// </summary>
    private int mLastExpNum;
    /// <summary>
    /// Registered instance; it is null whenever no window has been opened or after Close, and
    /// OnExpGained then does nothing.
    /// </summary>
    private static ExpShowWindow Self;
    private GameObject mGObjExpMultyOdd;
    private GameObject mGObjExp;

    /// <summary>
    /// Experience is added to the scene total even while the window is registered but not open; the
    /// scene is looked up again if GameScene.Self was not a ChopinStageScene at Open time.
    /// </summary>
    public static void OnExpGained(int expNum)
    {
        if (Self != null)
        {
            if (Self.mChopinMusicScene == null)
            {
                Self.mChopinMusicScene = GameScene.Self as ChopinStageScene;
            }
            if (Self.mChopinMusicScene != null)
            {
                Self.mChopinMusicScene.mNowExp += expNum;
            }
            if (Self.IsOpen())
            {
                Self.Refresh(null);
            }
        }
    }

    public override void Init()
    {
        base.Init();
    }

    public override void Open(object param)
    {
        this.mChopinMusicScene = GameScene.Self as ChopinStageScene;
        Self = this;
        base.Open(param);
    }

    public override void OnOpen()
    {
        base.OnOpen();
        this.mLastExpNum = 0;
        Refresh(null);
    }

    public override void Close()
    {
        Self = null;
        base.Close();
    }

    public override bool Refresh(object param)
    {
        // Child lookups are cached in fields, so later refreshes skip the search unless the object
        // was not found.
        if (this.mGObjExpMultyOdd == null)
        {
            this.mGObjExpMultyOdd = GameCommon.FindObject(mGameObjUI, "stat_hint_state");
        }
        if (this.mGObjExp == null)
        {
            this.mGObjExp = GameCommon.FindObject(mGameObjUI, "stat_hint_anim_num");
        }
        bool bVisiable = false;
        if (this.mGObjExpMultyOdd != null)
        {
            if (!string.IsNullOrEmpty(this.mShowHint))
            {
                this.mGObjExpMultyOdd.SetActiveBetter(true);
                GameCommon.SetUIText(this.mGObjExpMultyOdd, "stat_hint_text", this.mShowHint);
                bVisiable = true;
            }
            else
            {
                this.mGObjExpMultyOdd.SetActiveBetter(false);
            }
        }
        if ((this.mGObjExp != null) && (this.mChopinMusicScene != null))
        {
            bVisiable = true;
            this.mGObjExp.SetActiveBetter(true);
            GameCommon.SetUIText(this.mGObjExp, "stat_hint_anim_num_text", this.mChopinMusicScene.mNowExp.ToString());
            GameObject parentObj = this.mGObjExp;
            UISprite component = this.GetComponent<UISprite>("stat_hint_anim_icon");
            if (component != null)
            {
                if ((component.atlas == null) || (component.atlas.name != "ItemIconAtlas"))
                {
                    component.atlas = GameCommon.LoadUIAtlas("ItemIconAtlas");
                }
                component.spriteName = "exp";
            }
            // Totals of 0 or 1 show the plain text, with no tween or roll.
            if (this.mChopinMusicScene.mNowExp > 1)
            {
                GameObject tweenObj = GameCommon.FindObject(parentObj, "stat_hint_anim_num_tween");
                if (tweenObj != null)
                {
                    TweenScale tweenScale = tweenObj.GetComponent<TweenScale>();
                    if (tweenScale != null)
                    {
                        if (tweenScale.enabled == false)
                        {
                            tweenScale.enabled = true;
                        }
                        tweenScale.ResetToBeginning();
                        tweenScale.PlayForward();
                    }
                    // The roll start is mNowExp minus this difference, which equals mLastExpNum:
                    // with a total of 5 and mLastExpNum 0, the difference is 5 and the text rolls
                    // from 0 to 5.
                    int iAnimateRollNum = this.mChopinMusicScene.mNowExp - this.mLastExpNum;
                    tWindow.ChangeNumber(tweenObj, "stat_hint_anim_num_text", (this.mChopinMusicScene.mNowExp - iAnimateRollNum), this.mChopinMusicScene.mNowExp, 1f);
                }
                bVisiable = true;
            }
        }
        mGameObjUI.SetActiveBetter(bVisiable);
        return base.Refresh(param);
    }
}
