/*
 * Stage that, after the base settlement, shows the escort result on the main window. Settlement
 * hands MainWindow.CallActionOnce a callback that captures the event and mMyBiaoCheQuality, which
 * InitUI sets to 4. On a win with HAVE_AWARD and a positive quality, a positive GOLDS becomes one
 * reward of type 2 and ID 0 in WaBaoRewardWindow; any other win shows the translated completion
 * text as a top message, and a loss shows nothing.
 */
using System.Collections.Generic;

public class YaBiaoStage:StageScene
{
    public int mMyBiaoCheQuality;
    public YaBiaoStage()
    {
    }

    public override void InitUI()
    {
        base.InitUI();
        mMyBiaoCheQuality = 4;
    }

    public override void Settlement(Logic.tEvent evt)
    {
        base.Settlement(evt);

        System.Action<MainWindow> action = null;
        // IS_WIN is read now, while HAVE_AWARD and GOLDS are read from evt only when the callback
        // runs.
        bool isWin = (bool)evt["IS_WIN"];

        action = (MainWindow mainWin) =>
        {
            if (isWin)
            {
                bool haveAward = (bool)(evt["HAVE_AWARD"]);
                if(haveAward && mMyBiaoCheQuality > 0)
                {
                    int money = (int)evt["GOLDS"];
                    if(money > 0)
                    {
                        List<ResourceReward> myList = new List<ResourceReward>();
                        ResourceReward reward = new ResourceReward();
                        reward.mRewardType = 2;
                        reward.mRewardID = 0;
                        reward.mRewardCount = money;
                        myList.Add(reward);
                        if(myList.Count > 0)
                        {
                            WaBaoRewardWindow win = UI.GetWindow("WaBaoRewardWindow") as WaBaoRewardWindow;
                            if(win != null)
                            {
                                // An already open window is closed first, so it is reopened with
                                // the new list and description.
                                if(win.IsOpen())
                                {
                                    win.CloseWin();
                                }

                                win.rewardList = myList;
                                win.Open(true);
                                win.SetDescribe(GameCommon.Translate("您成功护送的奖励："));
                            }
                        }
                    }
                }
                else
                {
                    UI.ShowTopMessage(GameCommon.Translate("护送完成"));
                }
            }
        };

        MainWindow.CallActionOnce(action);
    }
    
}
