/*
 * Runs a popup that buys a guild festival cake with diamonds. Opening it reads the cost from
 * config record 1 and writes it into the "cost_num" labels. Init binds the buy button to
 * Btn_BuyGuildFestival, which checks the player's diamonds, asks for confirmation and then
 * requests the "Func_GuildFestivalCake" game function. The response updates the cached guild
 * experience and funds and fills a reward list shown in GainRewardWindow. mCostDiamond is set in
 * OnOpen and read by the button handler, so OnOpen must run before a click.
 */
using UnityEngine;
using System.Collections.Generic;
using DataTable;
using Logic;

public class GuildCakeWindow : tWindow
{
    /// <summary>
    /// Diamond cost, refreshed on each open. It stays 0 when record 1 is missing, and then every
    /// balance passes the check in Btn_BuyGuildFestival.
    /// </summary>
    private int mCostDiamond;
    private DataRecord mCakeCfgRec = null;

    public GuildCakeWindow()
    {
    }



    public override void Init()
    {
        // Maps the buy button's event name to the Btn_BuyGuildFestival handler on this window
        // instance.
        EventCenter.StaticRegister("Button_guild_cake_buy_button", new WindowEventFactory(this, "Btn_BuyGuildFestival"));
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);
        mCakeCfgRec = DataCenter.mGuildFestivalCakeConfig.GetRecord(1);

        // Resetting before the lookup means a missing record gives a cost of 0, not the value from
        // the previous open.
        mCostDiamond = 0;
        if (null != mCakeCfgRec)
        {
            mCostDiamond = (int)mCakeCfgRec["COST_DIAMOND"];
        }
        UnityEngine.GameObject cpart = GameCommon.FindObject(GetMGameObjUI(), "cost_num");
        if (cpart != null)
        {
            GameCommon.SetAllLabelText(cpart, mCostDiamond.ToString());
        }
    }

    public void Btn_BuyGuildFestival(NiceData data)
    {
        // Only a local check. Equal values pass, so a cost of 100 with exactly 100 diamonds goes
        // ahead.
        if (mCostDiamond > CharacterGameData.Self.mRoleBaseData.mDiamond)
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_NO_ENOUGH_DIAMOND);
            return;
        }
        string content = GameCommon.Translate("本次购买庆典蛋糕给所有公会玩家发福利需要消耗");
        // Declining closes this window. Confirming sends the request, and this window is not
        // closed on that path.
        UI.OpenMessageWithSpriteWindow(content, 1, 0, mCostDiamond, (bool confirmed) => {
            if (!confirmed)
            {
                Close();
                return;
            }
            var gameFunc = GameFunctionRegistry.GetGameFunction("Func_GuildFestivalCake") as GuildFunctions.GuildFunction;
            if (gameFunc != null)
            {
                gameFunc.RequestRunOnce<tEvent>((errorCode, rsp) => {
                    if (ERROR_CODE.ERROR_NONE != errorCode)
                    {
                        UI.ShowTopMessage(errorCode);
                        return;
                    }
                    if (null != rsp)
                    {
                        int gExp = 0;
                        uint gFunds = 0;
                        int expInc = 0;
                        int fundsInc = 0;
                        // These casts expect every field to be in the response. The totals replace
                        // the cached guild values only when they are positive, so a 0 leaves the
                        // local value as it was.
                        gExp = (int)rsp["GUILD_EXP"];
                        // The funds field is read as an int and then converted to uint.
                        gFunds = (uint)((int)rsp["GUILD_FUNDS"]);
                        expInc = (int)rsp["GUILD_EXP_INC"];
                        fundsInc = (int)rsp["GUILD_FUNDS_INC"];
                        List<ResourceReward> awardList = new List<ResourceReward>();
                        if (gExp > 0)
                        {
                             CharacterGameData.Self.mRoleGuildData.mExp = gExp;
                        }
                        if (gFunds > 0)
                        {
                            CharacterGameData.Self.mRoleGuildData.mCapitalCount = gFunds;
                        }
                        ResourceReward temp;
                        if (expInc > 0)
                        {
                            // Each increment becomes a reward entry with ID 0, so the reward type
                            // alone identifies guild experience or capital.
                            temp = new ResourceReward();
                            temp.mRewardType = (int)RESOURCE_TYPE.RESOURCE_GUILD_EXP;
                            temp.mRewardID = 0;
                            temp.mRewardCount = expInc;
                            awardList.Add(temp);
                        }
                        if (fundsInc > 0)
                        {
                            temp = new ResourceReward();
                            temp.mRewardType = (int)RESOURCE_TYPE.RESOURCE_GUILD_CAPITAL;
                            temp.mRewardID = 0;
                            temp.mRewardCount = fundsInc;
                            awardList.Add(temp);
                        }
                        // read reward consts
                        for (int i = 1; i <= 4; ++i)
                        {
                            // Handles up to four extra reward slots. A slot is skipped when its
                            // type or count is 0 or less, so type 3 with count 0 is dropped and
                            // its index is never read.
                            int rewardType = (int)rsp["REWARD_TYPE_" + i];
                            if (rewardType <= 0)
                            {
                                continue;
                            }
                            int rewardNum = (int)rsp["REWARD_NUM_" + i];
                            if (rewardNum <= 0)
                            {
                                continue;
                            }
                            temp = new ResourceReward();
                            temp.mRewardType = (int)rewardType;
                            temp.mRewardID = (int)rsp["REWARD_INDEX_" + i];
                            temp.mRewardCount = rewardNum;
                            awardList.Add(temp);
                        }

                        if (awardList.Count > 0)
                        {
                            GainRewardWindow award = UI.GetWindow("GainRewardWindow") as GainRewardWindow;
                            if (null != award)
                            {
                                // An already open reward window is closed first, so that Open runs
                                // again with the new list and title.
                                if (award.IsOpen())
                                {
                                    award.Close();
                                }
                                award.mRewardList = awardList;
                                award.mTitleName = GameCommon.Translate("庆典蛋糕");
                                award.Open(true);
                            }
                        }

                    }
                });
            }
            else
            {
                // If the function is not registered, the code only logs an error, sends no request
                // and shows no message.
                EditorLOG.logError("Func_GuildFestivalCake NOT exists!");
            }
        });
    }
}
