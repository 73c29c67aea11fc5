/*
 * Plays a timed boss introduction for one monster. Open finds the monster's row in the boss
 * illustration table, and only if it finds one does it open the window and call UpdateUI. UpdateUI
 * hides every part, builds a schedule of TimeAction entries and records the start time. Update
 * then fires each entry once the elapsed time passes its offset, revealing and tweening the edges,
 * portrait, name, level, rarity, peculiarity icons and descriptions in turn, and closes the window
 * at the configured total time. OnClose may start a stage talk, and Reset clears all state for the
 * next opening.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossIllustrationWindow : tWindow
{
    private int mMonsterID = 0;
    private DataTable.DataRecord mRecord;

    private float mTime;
    private float mCurKey = 0;
    private List<TimeAction> mTimeActionList = null;
    private float mTotalTime = 0.0f;

    #region param set
    public override void Open(object param)
    {
        // param must be a boxed int; any other type throws an invalid cast here.
        mMonsterID = (int)param;

        // When no record is found, GetRecordByMonster has already logged the error and closed the
        // window, so base.Open and UpdateUI are skipped.
        if (GetRecordByMonster())
        {
            base.Open(param);
            UpdateUI();
        }
    }

    public override void PlayOpenSound()
    {
        if (null != mRecord)
        {
            // The open sound id comes from the record, so no sound plays when no record was
            // loaded.
            mCfgOpenSound = (int)mRecord["OPEN_SOUND"];
            base.PlayOpenSound();
        }
    }

    public override void OnClose()
    {
        if (mClickCloseCallBack != null)
            mClickCloseCallBack();

        if (null != mRecord)
        {
            // A positive STAGE_TALK_ID starts that stage talk as the window closes; the record
            // must be read here because Reset clears it next.
            int staleTalkID = (int)mRecord["STAGE_TALK_ID"];
            if (staleTalkID > 0)
            {
                UI.StartStageTalk(staleTalkID);
            }
        }

        Reset();
    }

    void Reset()
    {
        mMonsterID = 0;
        mRecord = null;
        mTimeActionList = null;
        mTime = 0f;
        mCurKey = 0f;
        mTotalTime = 0f;
    }
    #endregion

    #region action interval time list
    void GetIntervalTimeList()
    {
        if (mTimeActionList == null)
            mTimeActionList = new List<TimeAction>();

        // The list is reused but cleared, so each opening builds its schedule from scratch.
        mTimeActionList.Clear();

        // Offsets are seconds after mTime, in ascending order and 0.2 s apart, so each part
        // appears in sequence.
        mTimeActionList.Add(new TimeAction(0.2f, delegate()
        {
            SetDownTriangleEdge();
            SetTopTriangleEdge();
        }));

        mTimeActionList.Add(new TimeAction(0.4f, delegate()
        {
            SetPortrait();
        }));

        mTimeActionList.Add(new TimeAction(0.6f, delegate()
        {
            SetName();
        }));

        mTimeActionList.Add(new TimeAction(0.8f, delegate()
        {
            SetLevel();
        }));

        mTimeActionList.Add(new TimeAction(1.0f, delegate()
        {
            SetRare();
        }));

        mTimeActionList.Add(new TimeAction(1.2f, delegate()
        {
            this.StartCoroutine(SetPeculiarity());
        }));

        mTimeActionList.Add(new TimeAction(1.4f, delegate()
        {
            SetDescribeUp();
        }));

        mTimeActionList.Add(new TimeAction(1.6f, delegate()
        {
            SetDescribeDown();
        }));

        // The closing entry uses mTotalTime, which is read from the global config, and closes the
        // window once the elapsed time passes that value.
        mTimeActionList.Add(new TimeAction(mTotalTime, delegate()
        {
            Close();
        }));
    }
    #endregion

    #region get record
    bool GetRecordByMonster()
    {
        // The total duration is read before the search so that GetIntervalTimeList can schedule
        // the close.
        mTotalTime = DataCenter.mGlobalConfig.GetData("BossIllustration", "VALUE").Float();

        // Linear scan over all records; the first record whose MONSTER_ID matches wins.
        foreach (var item in DataCenter.mBossIllustration.GetAllRecord())
        {
            DataTable.DataRecord record = item.Value;

            if (null == record)
                continue;

            int monsterID = record["MONSTER_ID"];
            if (monsterID == mMonsterID)
            {
                mRecord = record;
                return true;
            }
        }

        // No match: the error is logged, the window is closed, and false tells Open to skip the
        // rest.
        LOG.logError(string.Format("boss illustration cfg not have index =:{0}", mMonsterID));
        Close();

        return false;
    }
    #endregion

    #region update UI
    void UpdateUI()
    {
        if (null == mRecord)
        {
            LOG.logError(string.Format("boss illustration cfg not have index =:{0}", mMonsterID));
            Close();
            return;
        }
        // All animated parts start hidden; each timed action makes its own part visible when it
        // runs.
        SetVisible(false, new string[] { 
            "down_triangle_edge", 
            "top_triangle_edge", 
            "background_mask", 
            "name", 
            "level", 
            "rare", 
            "peculiarity", 
            "label_des_up", 
            "label_des_down", 
            "boss_portrait" });

        
        GetIntervalTimeList();

        SetBg();

        // Time.time at this point is the reference that Update measures every offset against.
        mTime = Time.time;
        StartUpdate();
    }

    public override bool Update(float secondTime)
    {
        if (mTimeActionList == null || mTimeActionList.Count <= 0)
            return false;

        // An entry is skipped once its offset is at or below mCurKey. Otherwise it runs when the
        // elapsed time exceeds its offset, and mCurKey moves up to that offset. Example: at 0.5 s
        // elapsed with mCurKey at 0.2, the 0.4 entry runs and mCurKey becomes 0.4, while the 0.6
        // entry waits. If several entries are due in one frame, they all run in list order.
        foreach (TimeAction action in mTimeActionList)
        {
            if (action == null)
                continue;

            if (action.mTime <= mCurKey)
                continue;

            if (Time.time - mTime > action.mTime)
            {
                mCurKey = action.mTime;

                if (action.mAction != null)
                    action.mAction();
            }
        }

        if (mCurKey == 5f)
            return false;

        return true;
    }

    void SetPortrait()
    {
        SetVisible("boss_portrait", true);

        GameObject animObj = GetSub("boss_portrait");
        if (animObj != null)
        {
            UITexture tex = animObj.GetComponent<UITexture>();
            if (tex != null)
            {
                // A missing portrait path logs an error and returns before the tweens start, so
                // the portrait stays visible but does not move.
                string path = mRecord["PORTRAIT"];
                if (string.IsNullOrEmpty(path))
                {
                    LOG.logError("cfg have a null portrait path");
                    return;
                }

                tex.mainTexture = GameCommon.LoadTexture(path);
            }

            // The portrait starts at x=375 and slides to x=-375 in 0.2 s. When that ends, it bobs
            // between y=10 and y=-10 in an endless one-second ping-pong.
            TweenPosition tweenPos = TweenPosition.Begin(animObj, 0.2f, new Vector3(-375, 0, 0));
            tweenPos.value = new Vector3(375, 0, 0);
            tweenPos.style = UITweener.Style.Once;

            tweenPos.AddOnFinished(delegate()
            {
                TweenPosition newTweenPos = TweenPosition.Begin(animObj, 1, new Vector3(-375, -10, 0));
                newTweenPos.value = new Vector3(-375, 10, 0);
                newTweenPos.style = UITweener.Style.PingPong;
            });
        }
    }

    void SetName()
    {
        SetVisible("name", true);

        GameObject animObj = GetSub("name");
        if (animObj != null)
        {
            UITexture textureName = GameCommon.FindComponent<UITexture>(animObj, "texture_name");
            if (textureName != null)
            {
                string path = mRecord["NAME"];
                if (string.IsNullOrEmpty(path))
                {
                    LOG.logError("cfg have a null name path");
                    return;
                }

                textureName.mainTexture = GameCommon.LoadTexture(path);
            }

            // The name starts at x=-740 and slides to x=0 in 0.2 s.
            TweenPosition tweenPos = TweenPosition.Begin(animObj, 0.2f, new Vector3(0, 0, 0));
            tweenPos.value = new Vector3(-740, 0, 0);
            tweenPos.style = UITweener.Style.Once;
        }
    }

    void SetLevel()
    {
        SetVisible("level", true);

        GameObject animObj = GetSub("level");
        if (animObj != null)
        {
            // LEVEL is read from this window's own data through get, not from the record.
            SetText("label_level_code", this.get("LEVEL").String());

            // The level block slides from x=-275 to x=0 in 0.1 s.
            TweenPosition tweenPos = TweenPosition.Begin(animObj, 0.1f, new Vector3(0, 0, 0));
            tweenPos.value = new Vector3(-275, 0, 0);
            tweenPos.style = UITweener.Style.Once;
        }
    }

    void SetRare()
    {
        SetVisible("rare", true);

        GameObject animObj = GetSub("rare");
        if (animObj != null)
        {
            UISprite spriteRare = GameCommon.FindComponent<UISprite>(animObj, "sprite_rare");
            if (spriteRare != null)
            {
                // RARE values 0 to 2 each assign a sprite name; any other value leaves the sprite
                // as it was.
                int iRare = mRecord["RARE"];
                if (iRare == 0)
                    spriteRare.spriteName = "boss3_cx_1";
                else if (iRare == 1)
                    spriteRare.spriteName = "boss3_cx_1";
                else if (iRare == 2)
                    spriteRare.spriteName = "boss3_cx_1";
            }

            // The rarity block slides from x=-425 to x=0 in 0.1 s.
            TweenPosition tweenPos = TweenPosition.Begin(animObj, 0.1f, new Vector3(0, 0, 0));
            tweenPos.value = new Vector3(-425, 0, 0);
            tweenPos.style = UITweener.Style.Once;
        }
    }

    /// <summary>
    /// Coroutine that collects an icon name for each peculiarity flag equal to 1, in this fixed
    /// order, then shows them in the five icon slots.
    /// </summary>
    IEnumerator SetPeculiarity()
    {
        SetVisible("peculiarity", true);
        GameObject objPecu = GetSub("peculiarity");
        if (objPecu != null)
        {
            List<string> pecList = new List<string>();

            if (mRecord["PECULIARITY_BING"].Int() == 1)
            {
                pecList.Add("boss3_cx_2");
            }
            if (mRecord["PECULIARITY_KONGZHI"].Int() == 1)
            {
                pecList.Add("boss3_cx_3");
            }
            if (mRecord["PECULIARITY_SHANGHAI"].Int() == 1)
            {
                pecList.Add("boss3_cx_4");
            }
            if (mRecord["PECULIARITY_HUO"].Int() == 1)
            {
                pecList.Add("boss3_cx_5");
            }
            if (mRecord["PECULIARITY_AN"].Int() == 1)
            {
                pecList.Add("boss3_cx_6");
            }
            if (mRecord["PECULIARITY_GUANG"].Int() == 1)
            {
                pecList.Add("boss3_cx_7");
            }
            if (mRecord["PECULIARITY_FANGYU"].Int() == 1)
            {
                pecList.Add("boss3_cx_8");
            }
            if (mRecord["PECULIARITY_LIANJI"].Int() == 1)
            {
                pecList.Add("boss3_cx_9");
            }
            if (mRecord["PECULIARITY_ZHAOHUAN"].Int() == 1)
            {
                pecList.Add("boss3_cx_10");
            }
            if (mRecord["PECULIARITY_DANTI"].Int() == 1)
            {
                pecList.Add("boss3_cx_11");
            }
            if (mRecord["PECULIARITY_QUNTI"].Int() == 1)
            {
                pecList.Add("boss3_cx_12");
            }

			WaitForSeconds wfs = new WaitForSeconds(0.1f);

            // Only five slots exist, so any set flags past the fifth are not shown. Slot i slides
            // from x=0 out to its position, for example i=2 goes to (427, 0), since 235+96*2=427
            // and -16+8*2=0.
            for (int i = 0; i < 5; ++i)
            {
                UISprite sprite = GetComponent<UISprite>(string.Format("peculiarity_{0}", i + 1));
                if (sprite != null)
                {
                    if (pecList.Count > i)
                    {                        
                        sprite.gameObject.SetActiveBetter(true);
                        sprite.spriteName = pecList[i];

                        int posX = 235 + 96 * i;
                        int posY = -16 + 8 * i;

                        TweenPosition tp = TweenPosition.Begin(sprite.gameObject, 0.2f, new Vector3(posX, posY, 0));
                        tp.value = new Vector3(0, posY, 0);
                        tp.style = UITweener.Style.Once;

                        // The 0.1 s wait follows only shown icons, so the icons appear one after
                        // another and hidden slots add no delay; one WaitForSeconds instance is
                        // reused for every wait.
                        yield return wfs;
                    }
                    else
                    {
                        sprite.gameObject.SetActiveBetter(false);
                    }
                }
            }
        }
    }

    void SetDescribeUp()
    {
        SetVisible("label_des_up", true);

        TypewriterEffect te = GetTypeWriterEffect("label_des_up");
        if (te != null)
        {
            // Finish completes any running typewriter pass before the text changes, and
            // ResetToBeginning replays the effect on the new text.
            te.Finish();
            SetText("label_des_up", this.mRecord["DESCRIBE_UP"]);
            te.ResetToBeginning();
        }
    }

    void SetDescribeDown()
    {
        SetVisible("label_des_down", true);

        TypewriterEffect te = GetTypeWriterEffect("label_des_down");
        if (te != null)
        {
            te.Finish();
            SetText("label_des_down", this.mRecord["DESCRIBE_DOWN"]);
            te.ResetToBeginning();
        }
    }

    void SetDownTriangleEdge()
    {
        SetVisible("down_triangle_edge", true);

        GameObject animObj = GetSub("down_triangle_edge");
        if (animObj != null)
        {
            // The lower edge slides from y=-36 to y=36 in 0.2 s, and the upper edge does the
            // reverse at x=415.
            TweenPosition tweenPos = TweenPosition.Begin(animObj, 0.2f, new Vector3(-415f, 36f, 0f));
            tweenPos.value = new Vector3(-415, -36, 0);
            tweenPos.style = UITweener.Style.Once;
        }
    }

    void SetTopTriangleEdge()
    {
        SetVisible("top_triangle_edge", true);

        GameObject animObj = GetSub("top_triangle_edge");
        if (animObj)
        {
            TweenPosition tweenPos = TweenPosition.Begin(animObj, 0.2f, new Vector3(415, -36, 0));
            tweenPos.value = new Vector3(415, 36, 0);
            tweenPos.style = UITweener.Style.Once;
        }
    }

    void SetBg()
    {
        SetVisible("background_mask", true);
    }
    #endregion

    /// <summary>
    /// Pairs an offset in seconds from the window start with the action to run at that time.
    /// </summary>
    class TimeAction
    {
        public float mTime;
        public System.Action mAction;

        public TimeAction(float time, System.Action action)
        {
            mTime = time;
            mAction = action;
        }
    }
}
