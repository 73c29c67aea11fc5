/*
 * Handles the server's reply to a role-data request: it checks the result code, restores the
 * binary player record into an indexed array, and fills the shared CharacterGameData.Self state
 * from it. That state covers base stats, skills, equipment, items, titles, pets, talents, stages,
 * activities, lottery, power and quotas. It then reads a public-data block for team, guild, mail
 * and friend counts and starts follow-up friend-list and cash-data requests. Finally it finishes
 * the event, tells the loading window the server is ready, and preloads resources. The nested
 * PLAYER_DATA enum gives each field's slot in the restored array.
 */
using Logic;
using UnityEngine;
using DataTable;

public class CS_RequestRoleData : tNetEvent
{
    /// <summary>
    /// Sending adds nothing to the base behaviour; all handling of this event happens in _OnResp.
    /// </summary>
    public override bool _DoEvent()
    {
        return base._DoEvent();
    }

    public override void _OnResp(tEvent respEvent)
    {
        // RESULT is unboxed to int first and then cast to ERROR_CODE, so the stored value must be
        // an int.
        ERROR_CODE resCode = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (resCode == ERROR_CODE.ERROR_NONE)
        {
            //公共信息
            NiceData evt = respEvent.getNice("PUBLIC_DATA");
            //person data
            ArrayNiceData nodeData = new ArrayNiceData();
            DataBuffer buff = respEvent.getData("PLAYER_DATA");
            if (buff != null)
            {
                // Rewinds the buffer so restore reads the record from its first byte.
                buff.seek(0);
                // If restore fails, the method returns here, so Finish and the loading-window and
                // preload steps at the end never run for this response.
                if (!nodeData.restore(ref buff))
                {
                    UI.ShowTopMessage(GameCommon.Translate("严重代码错误，角色数据恢复失败"));
                    LOG.logError("角色数据恢复失败");
                    return;
                }
            }
            if(nodeData != null)
            {
                string accountId = nodeData.get((int)PLAYER_DATA.ACCOUNT_ID);
                RoleBaseData roleBaseData = new RoleBaseData();

                roleBaseData.SetRoleBaseData(null);
                roleBaseData.mDBID = nodeData.get((int)PLAYER_DATA.ID);
                roleBaseData.mName = nodeData.get((int)PLAYER_DATA.NAME);
                roleBaseData.mGold = nodeData.get((int)PLAYER_DATA.GOLD);
                roleBaseData.mDiamond = nodeData.get((int)PLAYER_DATA.DIAMOND);
                roleBaseData.mBuyDiamond = nodeData.get((int)PLAYER_DATA.BUY_DIAMOND);
                roleBaseData.mLevel = nodeData.get((int)PLAYER_DATA.LEVEL);
                roleBaseData.mLevelExp = nodeData.get((int)PLAYER_DATA.EXP);
                roleBaseData.mVipLevel = nodeData.get((int)PLAYER_DATA.VIP_LEVEL);
                roleBaseData.mVipLevelExp = nodeData.get((int)PLAYER_DATA.VIP_EXP);
                roleBaseData.mGoldMineLevel = nodeData.get((int)PLAYER_DATA.GOLD_LEVEL);
                roleBaseData.mGoldMineExp = nodeData.get((int)PLAYER_DATA.GOLD_EXP);
                roleBaseData.mGoldMineCount = nodeData.get((int)PLAYER_DATA.GOLD_COUNT);
                roleBaseData.mForgePoint = nodeData.get((int)PLAYER_DATA.FORGE_POINT);
                roleBaseData.mSkillPoint = nodeData.get((int)PLAYER_DATA.SP);
                roleBaseData.mTalentPoint = nodeData.get((int)PLAYER_DATA.PTP);
                roleBaseData.mFriendlyPoint = nodeData.get((int)PLAYER_DATA.FRIEND_POINT);
                roleBaseData.mWeekFriendlyPoint = nodeData.get((int)PLAYER_DATA.WEEK_FPADD);
                roleBaseData.mtotalFriendlyPoint = nodeData.get((int)PLAYER_DATA.TOTAL_FPADD);
                roleBaseData.mGender = nodeData.get((int)PLAYER_DATA.GENDER);
                roleBaseData.mOccupation = nodeData.get((int)PLAYER_DATA.OCCUPATION);
                // The OCCUPATION field packs two numbers: the last two digits are the occupation
                // level and the rest is the occupation. The remainder must be taken before the
                // division overwrites the field; for example, 304 gives level 4 and occupation 3.
                roleBaseData.mOccupationLevel = roleBaseData.mOccupation % 100;
                roleBaseData.mOccupation /= 100;
                roleBaseData.mPowerBuyCount = nodeData.get((int)PLAYER_DATA.POWER_BUY_COUNT);
                roleBaseData.mHornorPoint = nodeData.get((int)PLAYER_DATA.HORNOR_POINT);
                roleBaseData.mLoginDay = nodeData.get((int)PLAYER_DATA.LOGIN_DAY);       
                roleBaseData.mbGuildSign = nodeData.get((int)PLAYER_DATA.GUILD_SIGNED);
                roleBaseData.mGuildDonate = nodeData.get((int)PLAYER_DATA.GUILD_DONATE);
       
                roleBaseData.mGuildTotalContribution = nodeData.get((int)PLAYER_DATA.GUILD_CONTRIBUTION_LEFT);
                roleBaseData.mRoleCreateTime = nodeData.get((int)PLAYER_DATA.REGISTER_TIME);

                // Chat is told about login using the record's UDPATE_TIME field.
                Chatter.Instance.AfterLogin(nodeData.get((int)PLAYER_DATA.UDPATE_TIME));

                CharacterGameData.Self.mRoleBaseData = roleBaseData;

                // The `as` cast yields null when the stored object is not a NiceTable, and that
                // null is what the Init or Set call then receives; the same holds for every table
                // read below.
                DataTable.NiceTable skillData = nodeData.getObject((int)PLAYER_DATA.SKILL_DATA) as DataTable.NiceTable;

                CharacterGameData.Self.mRoleSkill.Init(skillData);
                CharacterGameData.Self.InitSkillList();

                DataTable.NiceTable equipData = nodeData.getObject((int)PLAYER_DATA.EQUIP_DATA) as DataTable.NiceTable;
                RoleEquipData roleEquipData = new RoleEquipData();
                roleEquipData.SetEquipData(equipData);
                CharacterGameData.Self.mRoleEquipData = roleEquipData;

                DataTable.NiceTable itemData = nodeData.getObject((int)PLAYER_DATA.ITEM_DATA) as DataTable.NiceTable;
                RoleItemData roleItemData = new RoleItemData();
                roleItemData.SetItemData(itemData);
                CharacterGameData.Self.mRoleItemData = roleItemData;

                DataTable.NiceTable titleData = nodeData.getObject((int)PLAYER_DATA.TITLE) as DataTable.NiceTable;
                RoleTitleData roleTitleData = new RoleTitleData();
                roleTitleData.SetTitleData(titleData);
                CharacterGameData.Self.mRoleTitleData = roleTitleData;

                DataTable.NiceTable petData = nodeData.getObject((int)PLAYER_DATA.PET_DATA) as DataTable.NiceTable;
                RolePetData rolePetData = new RolePetData();
                rolePetData.SetPetData(petData);
                CharacterGameData.Self.mRolePetData = rolePetData;

                DataTable.NiceTable talenData = nodeData.getObject((int)PLAYER_DATA.GENIUS) as DataTable.NiceTable;
                RoleTalentData roleTalentData = new RoleTalentData();
                roleTalentData.SetRoleTalent(talenData);
                CharacterGameData.Self.mRoleTalentData = roleTalentData;

                // Stage state is built from two tables, STAGE_DATA and STAGE_MAP, before it is
                // stored on the character.
                DataTable.NiceTable stageData = nodeData.getObject((int)PLAYER_DATA.STAGE_DATA) as DataTable.NiceTable;
                RoleStageData roleStageData = new RoleStageData();
                roleStageData.SetStageData(stageData);

                DataTable.NiceTable chapterData = nodeData.getObject((int)PLAYER_DATA.STAGE_MAP) as DataTable.NiceTable;
                roleStageData.SetChapterData(chapterData);

                CharacterGameData.Self.mRoleStageData = roleStageData;

                DataTable.NiceTable activeData = nodeData.getObject((int)PLAYER_DATA.ACTIVE_DATA) as DataTable.NiceTable;
                ActivityData actData = new ActivityData();
                actData.Init(activeData);
                CharacterGameData.Self.mActivityData = actData;

                int PhysicalAward = nodeData.get((int)PLAYER_DATA.ONLINE_AWARD);
                CharacterGameData.Self.mOnline.SetOnlineAwardFlag(PhysicalAward);
                // The online-award count start comes from the response event itself, not from the
                // player record, and is unboxed as a long.
                CharacterGameData.Self.mOnline.CountStartServerTime = (long)respEvent.get("ALAWARD_COUNT_START");

                CharacterGameData.Self.mOnline.SetMonthCheckFlag(nodeData.get((int)PLAYER_DATA.MONTH_FLAG));

                DataTable.NiceTable luckDrawData = nodeData.getObject((int)PLAYER_DATA.LOTTERY_DATA) as DataTable.NiceTable;
                RoleLuckDrawData rolelluckDrawData = new RoleLuckDrawData();
                rolelluckDrawData.SetLuckDrawData(luckDrawData);
                CharacterGameData.Self.mRoleLuckDrawData = rolelluckDrawData;

                // Current power and its refresh time come from the player record, while the cap
                // and regeneration interval come from the response event. All four go into one
                // Init call.
                int power = nodeData.get((int)PLAYER_DATA.POWER);
                long powerFrushTime = nodeData.get((int)PLAYER_DATA.POWER_FRUSH_TIME);
                int powerMax = respEvent.get("POWER_MAX");
                int powerInterval = respEvent.get("POWER_INTERVAL");
                CharacterGameData.Self.mPhysicalPower.Init(powerMax, powerInterval, power, powerFrushTime);

                DataTable.NiceTable quotasTable = nodeData.getObject((int)PLAYER_DATA.PERIOD_INT_QUOTA) as DataTable.NiceTable;
                CharacterGameData.Self.mPeriodQuotas.InitQuotasByServerData(quotasTable);

                // GUIDE_ID2 serves twice: here it is cast to a 64-bit mask of opened functions,
                // and below it is passed again with GUIDE_ID to the guide system through the array
                // indexer.
                ulong openFunctionMask = (ulong)nodeData.get((int)PLAYER_DATA.GUIDE_ID2);
                OpenFunction.OnGameStart(openFunctionMask);

                Guide.InitGuide(nodeData[(int)PLAYER_DATA.GUIDE_ID], nodeData[(int)PLAYER_DATA.GUIDE_ID2]);

                // The enter-game report is only made when a server was selected during login; it
                // uses that server's ID and name.
                if (LoginProcess.mSelectServerInfo != null)
                    QuickListener.onEnterGame((int)LoginProcess.mSelectServerInfo["ID"], (string)LoginProcess.mSelectServerInfo["SERVER_NAME"]);

                // This notification follows every assignment above, so listeners see fully
                // initialised character data.
                ClientLocalMessages.GameLogicEventMessage.OnCharDataInited();
            }

            // PUBLIC_DATA holds values that are not in the player record. A nonzero team ID makes
            // the main window show the troop prompt before the team ID and leader flag are stored.
            int teamID = (int)evt["TEAM_ID"];
            if (teamID != 0)
            {
                UI.RunActive("MainWindow", "NeedTroopPrompt", 1);
            }
            CharacterGameData.Self.mRoleTroopData.mTeamID = teamID;
            CharacterGameData.Self.mRoleTroopData.mbIsLeader = (bool)evt["IS_LEADER"];

            int guildID = (int)evt["GUILD_ID"];
            CharacterGameData.Self.mRoleGuildData.mID = (int)evt["GUILD_ID"];
            // The guild ID is stored even when it is zero or negative, but guild data is fetched
            // only for a positive ID; its callback builds guild chat from that response.
            if (guildID > 0)
            {
                CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((response, request) =>
                {
                    CharacterGameData.Self.mRoleGuildData.InitGuildChat(response);
                });
            }

            tEvent reqFriendList = Net.StartEvent("CS_RequestFriendList");
            // The friend-list request carries a "_DB_" flag set to true.
            reqFriendList.set("_DB_", true);
            reqFriendList.Start();

            tNetEvent cashDataReq = Net.StartEvent("CS_RequestCashData") as tNetEvent;
            // The callback is attached before Start, so it is in place when the response arrives.
            // It only updates the first-cash and festival buttons when the main window exists and
            // is open.
            cashDataReq.mOnResponseCallBack =
                (tEvent response, tEvent request) =>
                {
                    MainWindow w = UI.GetWindow("MainWindow") as MainWindow;
                    if (w != null && w.IsOpen())
                    {
                        w.VisibleFirstCashBtn();
                        w.VisibleFestivalButton();
                    }
                };


            cashDataReq.Start();
            // These static flags on the shop and welfare windows are set as soon as the cash
            // request has been started.
            ShopWindow.mFirstRefreshed = true;
            WelfareWindow.mFirstRefreshed = true;

            DataTable.NiceTable dailyData = nodeData.getObject((int)PLAYER_DATA.DAILY_MISSIONS) as DataTable.NiceTable;
            // The common local daily-mission list is set first, and then the server's
            // DAILY_MISSIONS table is applied.
            CharacterGameData.Self.mDailyMission.SetDailyMissionsFromLocal(eDailyMissionsTag.eCommon);
            CharacterGameData.Self.mDailyMission.SetDailyMissionsFromServer(dailyData);


            CharacterGameData.Self.mRoleBaseData.mMailCount = (int)evt["MAIL_COUNT"];
            // The counts become booleans with "> 0"; for example, 0 unread mails gives false and 3
            // gives true.
            CharacterGameData.Self.mMailData.HaveUnReadMail = (int)evt["UNREAD_MAIL_COUNT"] > 0;
            CharacterGameData.Self.mFriendApplierData.HaveApplyChar = (int)evt["FRIEND_INVITE_COUNT"] > 0;
        }
        else if (resCode != ERROR_CODE.ERROR_NONE)
        {
            // On an error result, only the code is shown. The steps after this branch still run.
            UI.ShowTopMessage(resCode);
        }
        // Finish and the following loading, window-cache and value-pool setup run for both success
        // and error results, but not after a restore failure.
        Finish();
        UI.RunActive("LoadingWindow", "ServerReady", true);
        
        DataCenter.Self.PreloadResources();
        UI.CacheOpenWindow();
        PaoTextValuePool.InitPaoPaoValue();
        DropValuePool.Self.InitValue();
    }

    // 服务器自动通过playerData表转换
    public enum PLAYER_DATA
    {
        /// <summary>
        /// Each value is a slot index in the restored ArrayNiceData, numbered 0 to 80 without gaps.
        /// Changing a member's number changes which slot every read above takes.
        /// </summary>
        ID = 0,
        GSKEY = 1,
        CLIENT_PORT = 2,
        ACCOUNT_ID = 3,
        NAME = 4,
        GENDER = 5,
        OCCUPATION = 6,
        HEAD = 7,
        BOT_CONFIG_ID = 8,
        LEVEL = 9,
        EXP = 10,
        VIP_LEVEL = 11,
        VIP_EXP = 12,
        GOLD_LEVEL = 13,
        GOLD_EXP = 14,
        GOLD_COUNT = 15,
        MAP_ID = 16,
        MAP_X = 17,
        MAP_Y = 18,
        DIAMOND = 19,
        GOLD = 20,
        POWER = 21,
        FRIEND_POINT = 22,
        FLOWER_POINT = 23,
        SP = 24,
        PTP = 25,
        FORGE_POINT = 26,
        HORNOR_POINT = 27,
        FIGHT_POWER = 28,
        LOGIN_DAY = 29,
        BUY_DIAMOND = 30,
        REGISTER_TIME = 31,
        LOGIN_TIME = 32,
        UDPATE_TIME = 33,
        CHAT_BAN_TIME = 34,
        DAILY_TIME = 35,
        MONTHLY_TIME = 36,
        /// <summary>
        /// This slot is read into a long and handed to physical-power Init together with the POWER
        /// slot.
        /// </summary>
        POWER_FRUSH_TIME = 37,
        POWER_FRUSH_STATE = 38,
        POWER_BUY_COUNT = 39,
        PVP_BUY_TICKET = 40,
        PVP_TICKET = 41,
        PVP_TICKET_DAY = 42,
        /// <summary>
        /// Slots 43 to 49 hold NiceTable objects that are read with getObject rather than get.
        /// </summary>
        ITEM_DATA = 43,
        EQUIP_DATA = 44,
        BUFF_ITEM = 45,
        PET_DATA = 46,
        SKILL_DATA = 47,
        STAGE_DATA = 48,
        STAGE_MAP = 49,
        SHOP_DATA = 50,
        TASK = 51,
        TASK_DATA = 52,
        TITLE = 53,
        GENIUS = 54,
        ACTIVITY_POINT = 55,
        ACTIVITY_AWARD_FLAG = 56,
        ACTIVE_DATA = 57,
        TOTAL_FPADD = 58,
        WEEK_FPADD = 59,
        COOPERATE_FPADD = 60,
        COOPERATE_TIME = 61,
        /// <summary>
        /// The value in this slot is passed as an int to the online-award flag setter.
        /// </summary>
        ONLINE_AWARD = 62,
        OLAWARD_TIME_DISCOUNT = 63,
        OLAWARD_TIME = 64,
        MONTH_FLAG = 65,
        WEEK_CHECK_TIME = 66,
        WEEK_SIGN = 67,
        /// <summary>
        /// Both guide slots are passed to Guide.InitGuide, and GUIDE_ID2 is also used as the
        /// opened-function mask.
        /// </summary>
        GUIDE_ID = 68,
        GUIDE_ID2 = 69,
        LOTTERY_DATA = 70,
        IS_GUIDED = 71,
        CASH_DATA = 72,
        /// <summary>
        /// This quota table goes to mPeriodQuotas through InitQuotasByServerData.
        /// </summary>
        PERIOD_INT_QUOTA = 73,
        GUILD_SIGNED = 74,
        GUILD_DONATE = 75,
        GUILD_CONTRIBUTION_LEFT = 76,
        DAILY_MISSION_REFRESH = 77,
        /// <summary>
        /// The daily-mission table is read outside the success block's nodeData check, after the
        /// friend and cash requests have started.
        /// </summary>
        DAILY_MISSIONS = 78,
        PROVED_LEVEL = 79,
        TODAY_PROVED_LEVEL = 80,
    };
};
