/*
 * Runs a rock-paper-scissors round against up to three queued monsters, with an extra paid "cheat"
 * choice whose outcome the server decides. Open reads round state from mSceneViewOperate.ViewData,
 * and after a short delay Refresh starts a six-second countdown. During the countdown Update
 * animates both hands at random and submits a hand on timeout. A button click or that timeout goes
 * through SendGuess, which writes BUY and BET into ViewData and requests an update. The outcome
 * returns through OnServerViewNotify into GuessResult, which draws the result and arms
 * WaitTime(ResultEffectWait); _OnTimeOver then starts the next round until HAVE_NEXT is false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DataTable;
using Logic;
using UnityEngine;

public class GreedyGamblingWindow : tWindow
{
    /// <summary>
    /// Seconds passed to WaitTime after a result before _OnTimeOver may start the next round; the
    /// result panel itself stays up for 3 seconds.
    /// </summary>
    private const float ResultEffectWait = 1.8f;

    private UISprite mSelfIcon;
    private UISprite mOtherIcon;

    //Time
    private bool mbStartGuess = false;
    /// <summary>
    /// Rounds already played, read from BET_COUNT; it doubles as the index of the monster currently
    /// faced in icon_grid.
    /// </summary>
    private int mFingerGuessCount;
    /// <summary>
    /// Gold multiplier shown in both multiple labels; it changes only on a win, and OnClose copies
    /// it into the scene.
    /// </summary>
    private int mMultiple;

    private UILabel mCountDownLabel;
    /// <summary>
    /// Deadline in Time.realtimeSinceStartup seconds, set to now plus 6 by StartGuess.
    /// </summary>
    private float mEndTime;

    /// <summary>
    /// Cheats already used; the cheat cost in diamonds is this times 20, both in the label and in
    /// the resource check.
    /// </summary>
    private int mZuoBiCount;
    /// <summary>
    /// True for a troop member who is not the leader: such a player only watches, never
    /// auto-submits, and SendGuess refuses them.
    /// </summary>
    private bool mbJustShow;

    /// <summary>
    /// Set from outside before Open; while it is null no round data is read and SendGuess sends
    /// nothing.
    /// </summary>
    public SceneOperateView mSceneViewOperate;

    /// <summary>
    /// The integer values matter: button child i of type_grid carries value i+1, icons use
    /// value+18, and the win/lose hand arithmetic in GuessResult assumes eShiTou to eBu are 1 to 3.
    /// </summary>
    private enum eFingerGuess
    {
        eNone,
        eShiTou,//石头
        eJianDao,//剪刀
        eBu,//布
        eZuobi,//作弊
        eMax
    }

    /// <summary>
    /// Open clears this before filling it from CPT_n, so these initial entries are never displayed.
    /// </summary>
    private List<int>mMonsterList = new List<int>{2032, 2032, 2032};
    /// <summary>
    /// Copied from HAVE_NEXT with each result; once false, _OnTimeOver stops starting rounds.
    /// </summary>
    private bool mHaveNextMonster = true;

    /// <summary>
    /// Pending 3-second hide of result_info, kept so a newer result or closing the window can
    /// cancel it.
    /// </summary>
    private Coroutine mResultEffectCo;

    /// <summary>
    /// Raw choice as sent or as read back from BET, which can be eZuobi.
    /// </summary>
    private eFingerGuess mPlayerSelect;

    /// <summary>
    /// Hand actually shown for the player, a random one for a cheat; ShowResultInfo tints it red on
    /// a loss.
    /// </summary>
    private eFingerGuess mPlayerBet;

    /// <summary>
    /// Hand shown for the monster, derived from the outcome; ShowResultInfo tints it red on a win.
    /// </summary>
    private eFingerGuess mMonsterBet;

    public override void Init()
    {
        //猜拳按钮
        Logic.EventCenter.StaticRegister("Button_gambling_select_button", new WindowEventFactory(this, "GamblingSelectButton"));
    }

    public override void Open(object param)
    {
        // Marks the window unfinished before base.Open; OnClose ends with Finish.
        SetFinished(false);

        base.Open(param);

        //打开属性栏界面
        var propertyWin = UI.GetWindow("RolePropertyWindow") as RolePropertyWindow;
        if (propertyWin != null)
        {
            propertyWin.SetPropertyDataList(new int[] { 2, 1 });
            propertyWin.Open(true, this);
        }

        mFingerGuessCount = 0;

        mSelfIcon = GetComponent<UISprite>("self_icon");
        mOtherIcon = GetComponent<UISprite>("other_icon");

        mCountDownLabel = GetComponent<UILabel>("count_down");

        mbJustShow = CharacterGameData.Self.mRoleTroopData.HaveTroop() && !CharacterGameData.Self.mRoleTroopData.mbIsLeader;

        SetText("multiple_text", GameCommon.Translate("当前杀怪金币倍数"));
        SetText("count_down_text", GameCommon.Translate("点击猜拳"));

        //本人头像
        UICommon.SetRoleSelfHeadIcon(mGameObjUI, "self_head_icon", false);

        //出拳类型
        ShowGuessTypeInfo(eFingerGuess.eNone);

        mMonsterList.Clear();
        mHaveNextMonster = true;

        if (mSceneViewOperate != null)
        {
            mFingerGuessCount = (int) mSceneViewOperate.ViewData["BET_COUNT"];
            mMultiple = (int) mSceneViewOperate.ViewData["ODDS"];
            mZuoBiCount = (int) mSceneViewOperate.ViewData["CHEAT_COUNT"];
            var competitorCnt = (int) mSceneViewOperate.ViewData["COMPETITOR_COUNT"];
            // Takes CPT_1, CPT_2 and so on in order, skipping ids that are zero or negative and
            // stopping at three entries; e.g. with COMPETITOR_COUNT 4 and ids 5, 0, 7, 9 the list
            // becomes 5, 7, 9.
            for (var i = 0; i < competitorCnt; i++)
            {
                var idKey = string.Format("CPT_{0}", i + 1);
                var monsterIndex = (int) mSceneViewOperate.ViewData[idKey];
                if (monsterIndex > 0)
                {
                    mMonsterList.Add(monsterIndex);
                }
                if (mMonsterList.Count >= 3)
                {
                    break;
                }
            }
        }
        SetMonsterIcon(mMonsterList);

        // Refresh, which starts the countdown and the update loop, runs only after a 0.1 second
        // delay.
        this.StartCoroutine(WaitSecondsToAction(() =>
        {
            Refresh(param);
        }, 0.1f));
    }

    public override void OnClose()
    {
        //街边保存金币状态
        var gameScene = GameScene.Self as GreedyGamblingScene;
        if (gameScene != null)
        {
            // Hands the current multiplier to the scene before the state below is reset to zero.
            gameScene.mNowGoldsOdd = mMultiple;
            gameScene.ShowGoldsHint();
        }

        //结果特效计时器
        if (mResultEffectCo != null)
        {
            this.StopCoroutine(mResultEffectCo);
            mResultEffectCo = null;
        }

        mSelfIcon = null;
        mOtherIcon = null;
        mbStartGuess = false;
        mFingerGuessCount = 0;
        mMultiple = 0;

        mCountDownLabel = null;
        mEndTime = 0;

        mZuoBiCount = 0;

        mbJustShow = false;
        mSceneViewOperate = null;
        UI.ClosePartnerWindow("RolePropertyWindow", this);

        Finish();
    }

    public override bool Refresh(object param)
    {
        //怪物图标
        SetMonsterIcon(mMonsterList);

        //作弊消耗显示
        ShowZuoBiCostCount();

        //当前赔率
        ShowMultiple(false);

        //开始猜拳
        StartGuess();

        StartUpdate();

        return true;
    }

    public override bool Update(float secondTime)
    {
        if (IsOpen() == false)
        {
            return false;
        }

        //开始猜拳
        if (mbStartGuess)
        {
            //图标动画
            var playerIndex = NGUITools.RandomRange(1, 3);
            SetFingerGuessIcon(mSelfIcon, (eFingerGuess) playerIndex);
            playerIndex = NGUITools.RandomRange(1, 3);
            SetFingerGuessIcon(mOtherIcon, (eFingerGuess) playerIndex);

            //倒计时显示
            SetTimeCountDown();

            //超时默认出拳
            var bCountDown = mCountDownLabel.gameObject.activeInHierarchy;
            // On timeout the last random value drawn for the other icon is submitted as the
            // player's hand; SendGuess hides the countdown label, so this fires once per round.
            if (mEndTime < Time.realtimeSinceStartup && bCountDown && mbJustShow == false)
            {
                var type = (eFingerGuess) playerIndex;
                SendGuess(type);
            }
        }

        return IsOpen();
    }

    private void StartGuess()
    {
        mbStartGuess = true;
        // Each round gets six seconds from now.
        mEndTime = Time.realtimeSinceStartup + 6;

        mCountDownLabel.gameObject.SetActiveBetter(true);

        SetVisible(true, "vs_icon");
        SetVisible(false, "result_info");
        // With a null list this only restyles cells: earlier monsters get their beaten mark and
        // the current one shifts forward.
        SetMonsterIcon(null, true);
    }

    private void SetFingerGuessIcon(UISprite sprite, eFingerGuess eType, bool bRed = false)
    {
        var type = (int) eType;

        // e.g. eJianDao (2) gives "cq3_20"; the red tint marks the losing hand.
        sprite.spriteName = "cq3_" + (type + 18);
        sprite.color = bRed ? Color.red : Color.white;
    }

    //倒计时时间
    private void SetTimeCountDown()
    {
        if (mCountDownLabel.gameObject.activeInHierarchy == false)
        {
            return;
        }

        var diff = mEndTime - Time.realtimeSinceStartup;
        diff = Mathf.Max(0, diff);
        //秒数做向上取整
        var remain = Mathf.CeilToInt(diff);
        mCountDownLabel.text = string.Format("( {0}s )", remain);
    }

    private void EndTimeCountDown()
    {
        mCountDownLabel.gameObject.SetActiveBetter(false);
    }

    //设置怪物图标
    private void SetMonsterIcon(List<int> monsterIndexList, bool isNeedFocus = false)
    {
        // With a list, fills up to three cells with monster faces, clears their out_sprite and
        // lines them up; with null, touches only cells up to index mFingerGuessCount.
        var uiGrid = GetComponent<UIGrid>("icon_grid");
        if (monsterIndexList != null)
        {
            var count = Mathf.Min(3, monsterIndexList.Count);
            uiGrid.MaxCount = count;
            var childList = uiGrid.GetChildList();
            for (var i = 0; i < count; i++)
            {
                var objTemp = childList[i].gameObject;

                var monsterIdx = monsterIndexList[i];

                var record = DataCenter.mMonsterConfigTable.GetRecord(monsterIdx);
                // A missing config record is logged, and that cell keeps whatever it showed
                // before.
                if (record == null)
                {
                    LOG.logError("MonsterConfigTable DataRecord is null >>> " + monsterIdx);
                    continue;
                }

                objTemp.SetUISprite("head_icon", (string) record["FACE_ATLAS"], (string) record["FACE_ID"]);

                objTemp.SetUIVisiable(false, "out_sprite");

                // The cell at index mFingerGuessCount moves 20 units left when focus is asked;
                // every other cell sits at x 0 in a column spaced by cellHeight.
                var bNeedFocus = (i == mFingerGuessCount && isNeedFocus);
                var posY = -1 * i * uiGrid.cellHeight;
                objTemp.transform.localPosition = new Vector3(bNeedFocus ? -20 : 0, posY, 0);
            }
        }
        else
        {
            var childList = uiGrid.GetChildList();
            for (var i = 0; i < childList.Count; i++)
            {
                var objTemp = childList[i].gameObject;
                // e.g. with mFingerGuessCount 2, cells 0 and 1 show out_sprite, cell 2 is the
                // current one, and the loop stops there, leaving later cells untouched.
                var bWin = i < mFingerGuessCount;
                objTemp.SetUIVisiable(bWin, "out_sprite");

                var bNeedFocus = (i == mFingerGuessCount && isNeedFocus);
                var posY = -1 * i * uiGrid.cellHeight;
                objTemp.transform.localPosition = new Vector3(bNeedFocus ? -20 : 0, posY, 0);

                if (i == mFingerGuessCount)
                {
                    break;
                }
            }
        }
    }

    //出拳按钮
    private void ShowGuessTypeInfo(eFingerGuess eType)
    {
        // eNone unlocks every button and clears the selection; any other value marks that button
        // and sets CAN_START false, so clicks are refused until the next round.
        var bCanClick = eType == eFingerGuess.eNone;

        var uiGrid = GetComponent<UIGrid>("type_grid");
        var childList = uiGrid.GetChildList();
        var maxCnt = childList.Count;
        for (var i = 0; i < maxCnt; ++i)
        {
            var objTemp = childList[i].gameObject;
            var type = i + 1;

            objTemp.SetUIVisiable((int) eType == type, "select_icon");

            //猜拳类型按钮数据绑定
            var button = GameCommon.FindObject(objTemp, "gambling_select_button");
            // TYPE and CAN_START are what GamblingSelectButton reads back on click.
            var tTsetData = button.GetButtonData();
            tTsetData.set("TYPE", type);
            tTsetData.set("CAN_START", bCanClick);
        }
    }

    //作弊消耗显示
    private void ShowZuoBiCostCount()
    {
        var typeGrid = GetComponent<UIGrid>("type_grid");
        var childList = typeGrid.GetChildList();
        // The cheat button is child eZuobi - 1, index 3; with fewer than four children nothing is
        // shown. e.g. two cheats used shows a cost of 40.
        var idx = (int) eFingerGuess.eZuobi;
        if (idx < 0 || childList.Count < idx)
        {
            return;
        }

        var tmp = childList[idx - 1].gameObject;
        var diamondCnt = mZuoBiCount * 20;
        tmp.SetUIText("cost_num", diamondCnt.ToString());
        tmp.SetUIText("cost_text", GameCommon.Translate("我要作弊"));
    }

    //当前倍率
    private void ShowMultiple(bool bWin)
    {
        var winMulL = GetComponent<UILabel>("win_multiple");
        var threeMulL = GetComponent<UILabel>("common_multiple");
        // Both labels hold the same value; bWin only chooses which one is visible.
        winMulL.text = mMultiple.ToString();
        threeMulL.text = mMultiple.ToString();

        winMulL.gameObject.SetActiveBetter(bWin);
        threeMulL.gameObject.SetActiveBetter(!bWin);
    }

    //消息发送
    private void SendGuess(eFingerGuess eType)
    {
        // A troop member who is not the leader cannot submit; only the leader's choice is sent.
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop()
            && CharacterGameData.Self.mRoleTroopData != null
            && CharacterGameData.Self.mRoleTroopData.mbIsLeader == false)
        {
            UI.ShowTopMessage(GameCommon.Translate("你不是队长"));
            return;
        }

        mPlayerSelect = eType;

        EndTimeCountDown();

        ShowGuessTypeInfo(eType);

        if (mSceneViewOperate != null)
        {
            // BUY is 1 only for the cheat choice, and BET carries the enum value, so a cheat goes
            // out as BET 4.
            if (eType == eFingerGuess.eZuobi)
            {
                mSceneViewOperate.ViewData.set("BUY", 1);
            }
            else
            {
                mSceneViewOperate.ViewData.set("BUY", 0);
            }

            mSceneViewOperate.ViewData.set("BET", (int) eType);

            // Only a failed RESULT is handled here; a successful outcome arrives later through
            // OnServerViewNotify.
            mSceneViewOperate.RequestViewUpdate(rsp =>
            {
                var result = (int) rsp["RESULT"];
                if (result != 1)
                {
                    mbStartGuess = false;
                    SetVisible(false, "vs_icon");
                    UI.ShowTopMessage((ERROR_CODE) result);
                }
            });
        }
    }

    //赢(结果)
    private void ShowResultInfo(int resultState, int StreakWin = 0)
    {
        // Cancels a pending hide so an older timer cannot hide this newer result.
        if (mResultEffectCo != null)
        {
            this.StopCoroutine(mResultEffectCo);
            mResultEffectCo = null;
        }

        var resultInfo = GetSub("result_info");
        resultInfo.SetActiveBetter(true);

        // The sign of resultState picks the outcome: positive is a win, negative a loss, zero a
        // draw, and each of the win, lose and dogfall nodes is shown only for its case.
        var bWin = resultState > 0;
        var bLose = resultState < 0;
        var bEqual = resultState == 0;

        // A streak is shown only for two or more wins in a row, and only on a win.
        var bStreakWin = StreakWin > 1;

        var resultText = resultInfo.FindComponent<UILabel>("result_text");
        var startColor = new Color(30/255f, 10/255f, 40/255f);
        var txt = string.Empty;

        //胜场
        resultInfo.SetUIVisiable(bWin, "win");
        if (bWin)
        {
            startColor = new Color(110/255f, 35/255f, 175/255f);
            txt = string.Format(GameCommon.Translate("杀怪获得金币+{0}倍"), mMultiple);

            // On a win the monster's hand is tinted red; on a loss the player's is.
            SetFingerGuessIcon(mOtherIcon, mMonsterBet, true);
        }

        //败场
        resultInfo.SetUIVisiable(bLose, "lose");
        if (bLose)
        {
            SetFingerGuessIcon(mSelfIcon, mPlayerBet, true);
            txt = GameCommon.GetStrColorByRGB(240, 80, 80) + GameCommon.Translate("本区域怪物获得狂暴BUFF");
        }

        //平手 
        resultInfo.SetUIVisiable(bEqual, "dogfall");
        if (bEqual)
        {
            txt = GameCommon.Translate("倍数不变");
        }

        //连胜显示
        resultInfo.SetUIVisiable(bWin && bStreakWin, "streak_win");
        if (bWin && bStreakWin)
        {
            GetComponent<UILabel>("streak_win_label").text = string.Format(GameCommon.Translate("{0}连胜"), StreakWin);
        }

        resultText.effectColor = startColor;
        resultText.text = txt;

        // Hides the panel after 3 seconds unless a newer result or OnClose cancels it first.
        mResultEffectCo = this.StartCoroutine(WaitSecondsToAction(() =>
        {
            if (resultInfo != null)
            {
                resultInfo.SetActiveBetter(false);
            }
            mResultEffectCo = null;
        }, 3f));
    }

    private IEnumerator WaitSecondsToAction(Action action, float time)
    {
        yield return new WaitForSeconds(time);

        if (action != null)
        {
            action();
        }
    }

    //所有局数游戏结束
    private bool IsAllRoundFinis()
    {
        return !mHaveNextMonster;
    }


#region overide

    /// <summary>
    /// Runs when the base timer expires; the only timer armed here is WaitTime(ResultEffectWait) at
    /// the end of GuessResult, so 1.8 s after a result the buttons unlock and a new countdown
    /// starts unless no monster remains.
    /// </summary>
    public override void _OnTimeOver()
    {
        if (IsAllRoundFinis())
        {
            return;
        }

        ShowGuessTypeInfo(eFingerGuess.eNone);
        StartGuess();
    }

#endregion

#region SceneUpdate

    public void OnServerViewNotify()
    {
        GuessResult(mSceneViewOperate.ViewData);
    }

    public void GuessResult(object obj)
    {
        // Stops the random animation first so the icons set below stay in place.
        mbStartGuess = false;
        SetVisible(false, "vs_icon");

        var info = obj as NiceData;
        // BET_COUNT is read before SetMonsterIcon(null) so the beaten marks and the current
        // monster reflect the round just played.
        mFingerGuessCount = (int) info["BET_COUNT"];
        SetMonsterIcon(null);

        var compet = (int) info["COMPET"];

        var monsterBet = eFingerGuess.eNone;
        var playerBet = eFingerGuess.eNone;
        var bWin = true;

        mPlayerSelect = (eFingerGuess) (int) info["BET"];
        // A cheat only asks for the win: the displayed player hand is random, and the monster hand
        // is derived from it below.
        if (mPlayerSelect == eFingerGuess.eZuobi)
        {
            playerBet = (eFingerGuess) NGUITools.RandomRange(1, 3);
        }
        else
        {
            playerBet = mPlayerSelect;
        }

        // Monster hand from the outcome: on a win 1 + bet % 3, so 1→2, 2→3, 3→1; on a loss bet + 2
        // wrapped past 3, so 1→3, 2→1, 3→2; on a draw the same hand.
        if (compet > 0)
        {
            monsterBet = (eFingerGuess) (1 + (((int) playerBet) % 3));
        }
        else if (compet < 0)
        {
            bWin = false;
            var tempType = (int) playerBet + 2;
            if (tempType > 3)
            {
                tempType -= 3;
            }
            monsterBet = (eFingerGuess) tempType;
        }
        //平局
        else
        {
            monsterBet = playerBet;
            bWin = false;
        }

        //观战的人只显示 "猜拳类型信息"
        if (mbJustShow)
        {
            // Spectators hide their countdown and see the buttons locked, with the monster's hand
            // marked.
            EndTimeCountDown();
            ShowGuessTypeInfo(monsterBet);
        }

        //作弊特殊处理
        if (mPlayerSelect == eFingerGuess.eZuobi)
        {
            // Each completed cheat raises the next cheat cost by 20 diamonds.
            mZuoBiCount++;
            ShowZuoBiCostCount();
        }

        //成功后显示
        if (bWin)
        {
            // ODDS is read only on a win; draws and losses keep the previous multiplier.
            mMultiple = (int) info["ODDS"];
            ShowMultiple(bWin);
        }

        SetFingerGuessIcon(mSelfIcon, playerBet);
        SetFingerGuessIcon(mOtherIcon, monsterBet);

        //判断结果
        var StreakWin = (int) info["WIN_STREAK"];

        // Stored before ShowResultInfo, which tints one of them red.
        mPlayerBet = playerBet;
        mMonsterBet = monsterBet;
        ShowResultInfo(compet, StreakWin);

        mHaveNextMonster = (bool) info["HAVE_NEXT"];

        WaitTime(ResultEffectWait);
    }

#endregion SceneUpdate

#region 消息响应

    //按钮点击 (发送猜拳消息)
    public void GamblingSelectButton(NiceData data)
    {
        // CAN_START false means a hand was already chosen this round.
        var bCanStartFinger = (bool) data.get("CAN_START");
        if (bCanStartFinger == false)
        {
            UI.ShowTopMessage(GameCommon.Translate("下一局还未开始, 请稍等"));
            return;
        }

        var type = (int) data.get("TYPE");
        var eType = (eFingerGuess) type;
        if (eType == eFingerGuess.eZuobi)
        {
            // Uses the same cost formula as the label, mZuoBiCount * 20 diamonds.
            if (!UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND, 0, mZuoBiCount * 20, true))
            {
                return;
            }
        }

        SendGuess(eType);
    }

#endregion 消息
}
