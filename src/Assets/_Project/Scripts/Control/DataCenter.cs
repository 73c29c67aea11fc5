/*
 * Builds and rebuilds the client's shared game state. StartInitGame runs once and, in a fixed
 * order, sets up resources, the event center with its time manager and logger, character data,
 * config tables, networking, event and function registration, Lua, equipment groups and the object
 * factories. Config tables are read into static NiceTable fields by name from TableManager, from
 * an update pack when one is enabled and present, otherwise from the bundled bytes resource.
 * ReloadConfigTable repeats the table load, the Lua restart and the factory and UI reset.
 * GlobalModule holds the reset and restart paths; RestartGame tears down objects, events, effects
 * and resources, reloads the tables and sends the player back to login.
 */
using System;
using UnityEngine;
using Logic;
using DataTable;
using System.Collections.Generic;
using Core;




/// <summary>
/// Static holder for loaded config tables and derived globals; the instance methods are reached
/// through Self, and the constructor does nothing.
/// </summary>
public class DataCenter
{
    /// <summary>
    /// 初始化游戏工程中用到的各种数据
    /// </summary>
    static bool sbInitGameData = false;
    static public DataCenter Self = new DataCenter();
    public DataCenter()
    {
    }
    /// <summary>
    /// Defaults to 1.0 and is overwritten in LoadConfigData from SCENE_PVP_DAMAGE_AFFECT. A read
    /// value below 0.00001, such as 0, falls back to 1.0.
    /// </summary>
    static public float mSceneDamageAffect = 1.0f;
    //战斗中会用到 用于随机浮动

    //客户端随机数，统一方法。
    public static SimpleRNG.SimpleRNGCore mSkillRandTool = new SimpleRNG.SimpleRNGCore();


    /// <summary>
    /// The order of steps matters. The event center and its time manager come before anything
    /// registers events, config tables load before InitGameFunctions receives mGameFunctionsConfig,
    /// and InitResetGameData runs last because it reads mGlobalConfig.
    /// </summary>
    static public void StartInitGame()
    {
        if (sbInitGameData)
            return;
        sbInitGameData = true;

        // Seeds Unity's global random state from the tick count, so each launch gets a different
        // sequence.
        UnityEngine.Random.InitState(System.Environment.TickCount);

        // GameObject.Find returns null when no active object named EffectNode exists, so the scene
        // must contain it before startup.
        BaseEffect.mEffectMainNode = GameObject.Find("EffectNode");

        Core.ResourceManager.Self.Init();

        // 注册时间工厂，所有的时间相关的都由工厂从调度器那借，用完还回去。
        Logic.EventCenter.Self = new Logic.EventCenter();
        (Logic.EventCenter.Self).InitSetTimeManager(new GameTimeManager());

        (Logic.EventCenter.Self).SetLog(new CLog());

        // 客户辉共用的一些地方必须初始化
        CharacterGameData.Self = new CharacterGameData();


        // Fills every static table field and the trace-effect settings; the steps below that read
        // those fields depend on this call having run.
        InitLoadConfigTable();
        // Networking is initialised before the login and game network handlers are registered on
        // the next lines.
        Net.Init();

        // 注册网络事件
        LoginProcess.RegisterNet();
        GameNetEvent.InitRegister();

        // These three registrations go to the event center created above.
        GameEvent.RegisterAIEvent();
        GameEvent.RegisterTimeEvent();
        GameEvent.RegisterEffect();

        SceneOperateView.RegisterSceneOperateViews();
        GameFunctionRegistry.RegisterGameFunctions();
        // mGameFunctionsConfig is only non-null here because InitLoadConfigTable ran earlier in
        // this method.
        GameFunctionRegistry.InitGameFunctions(mGameFunctionsConfig);

        // Lua is closed and then started, the same pair ReloadConfigTable uses, so each start goes
        // through one sequence.
        LuaTool.CloseLua();
        LuaTool.StartLua();
        

        RoleEquipData.InitGroups();

        // Registers object factories and prepares the UI and camera; requires the tables and the
        // main camera to be ready.
        Self.InitResetGameData();
    }

    /// <summary>
    /// Builds the arena notice table on first call and reuses it afterwards. The five columns are
    /// defined in order 0 to 4 with no rows loaded. It does not come from TableManager, so
    /// ReloadConfigTable and RestartGame leave it in place.
    /// </summary>
    public static DataTable.NiceTable GetArenaNoticeTable()
    {
        if (mArenaNoticeTable == null)
        {
            mArenaNoticeTable = new DataTable.NiceTable();
            mArenaNoticeTable.SetField("ID", FIELD_TYPE.FIELD_INT, 0);
            mArenaNoticeTable.SetField("ARENA_ID", FIELD_TYPE.FIELD_INT, 1);
            mArenaNoticeTable.SetField("NOTICE_INDEX", FIELD_TYPE.FIELD_INT, 2);
            mArenaNoticeTable.SetField("PLAYER_NAME", FIELD_TYPE.FIELD_STRING, 3);
            mArenaNoticeTable.SetField("OTHER_NAME", FIELD_TYPE.FIELD_STRING, 4);

            mArenaNoticeTable.mTableIndex = "1";
        }
        return mArenaNoticeTable;
    }

    /// <summary>
    /// 重新加载表格
    /// </summary>
    /// <returns></returns>
    static public bool ReloadConfigTable()
    {
        // Clearing first means the GetTable calls in LoadConfigData run against the newly loaded
        // set.
        TableManager.GetMe().ClearAll();

        InitLoadConfigTable();

        LuaTool.CloseLua();
        LuaTool.StartLua();

        Self.InitResetGameData();
        return true;
    }

    /// <summary>
    /// Loads config tables in two stages and then binds them. A successful update pack makes the
    /// bundled resource stage skip. Failures are logged and never thrown, and the method always
    /// returns true.
    /// </summary>
    static private bool InitLoadConfigTable()
    {        
        DataBuffer dataBuf = null;

        string configTablePackName = "t_configtable.pak";
        string configTableName = GameCommon.MakeGamePathFileName(configTablePackName);
        
        bool bLoadSucCfgTable = false;
        // 发包状况才使用
		if( CommonParam.UseUpdate )
		{
            if (Core.ResourceManager.HasUpdateResourcesFile(configTablePackName))
            {
                bLoadSucCfgTable = TableManager.GetMe().LoadFromPack(configTablePackName, "Config/ConfigTable.bytes");
                if (!bLoadSucCfgTable)
                {
                    LOG.logError("Config table packet load fail");
                }
            }
        }

        configTableName = "t_configtable.bytes";

        // Fallback path: reads the bundled bytes, wraps them in a ResourcesPack and extracts
        // ConfigTable.bytes from it. Each failing step logs its own error.
        if (!bLoadSucCfgTable)
        {
            dataBuf = GameCommon.LoadData(configTableName, LOAD_MODE.BYTES_RES);
            if (dataBuf != null )
            {
                ResourcesPack cfgTablePack = new ResourcesPack();
                bool suc = cfgTablePack.load(configTableName, dataBuf);
                if (suc)
                {
                    bool bCurSucPack = TableManager.Self._LoadConfigFromPack( cfgTablePack , "Config/ConfigTable.bytes" , "ConfigTable.pak" );
                    if( !bCurSucPack )
                    {
                        LOG.logError("Load all config fail from config pack >ConfigTable.pak");
                    }
                }
                else
                {
                    LOG.logError("Lua resources pack load fail >" + configTableName);
                    UI.ShowTopMessage("");
                }

            }
            else
            {
                LOG.logError("Read config resource pack fail >" + configTableName);
            }
        }
        // Runs whichever path succeeded, and also when neither did.
        Self.LoadConfigData();

        // Reads GlobalConfig rows TRACE_EFFECT_0 through TRACE_EFFECT_6 into msTrackEffect[0..6].
        // For example, i = 2 reads TRACE_EFFECT_2.
        for( int i = 0 ; i < 7 ; ++i )
        {//追踪特效
            SkillPart.msTrackEffect[i] =(int)mGlobalConfig.GetData( "TRACE_EFFECT_"+i.ToString() , "VALUE" );
        }
        
        // A scale below 0.001, such as 0 from an unset row, is replaced by 60, so the distance
        // scaling never uses a near-zero factor.
        SkillPart.msTrackEffectScale = (float)mGlobalConfig.GetData("TRACE_SCALE", "VALUE");
        if (SkillPart.msTrackEffectScale < 0.001f)
        {//追踪特效的距离缩放
            SkillPart.msTrackEffectScale = 60;
        }

        return true;
    }

    /// <summary>
    /// Each table field below is assigned in LoadConfigData by a TableManager name. Some names
    /// differ from the field name, for example mEquipRefine reads EquipForge and mGainWayConfig
    /// reads AccessConfig.
    /// </summary>
    public static NiceTable mWindowConfig;
    public static NiceTable mGlobalConfig;
    public static NiceTable mStringList;
    public static NiceTable mModelTable;
    public static NiceTable mMonsterConfigTable;
    public static NiceTable mBossConfigTable;
    public static NiceTable mSkillConfigTable;
    public static NiceTable mSkillPartTable;
    public static NiceTable mBattleProperty;
    public static NiceTable mBossConfig;
    public static NiceTable mEquipConfig;
    public static NiceTable mEquipExpConfig;
    public static NiceTable mItemAttribute;
    public static NiceTable mEquipIntensify;
    public static NiceTable mEquipRefine;
    public static NiceTable mEquipGroup;
    public static NiceTable mGemConfig;
    public static NiceTable mPropConfig;
    public static NiceTable mBufferConfig;
    public static NiceTable mItemConfig;
    public static NiceTable mEquipRefineLevel;
    public static NiceTable mGemPunchConfig;
    public static NiceTable mSceneConfig;
    public static NiceTable mSkillAdvance;
    public static NiceTable mTeamConfig;
    public static NiceTable mCharConfig;
    public static NiceTable mShop;
    public static NiceTable mFuWen;
    public static NiceTable mDecomposeConfig;
    public static NiceTable mFashionFushion;
    public static NiceTable mFashionCombiner;

    public static NiceTable mMonsterChat;
    
    public static NiceTable mHelpConfig;
    public static NiceTable mHuntGroup;

    public static NiceTable mPlayerTitle;
    public static NiceTable mTitleUsingLevel;
    public static NiceTable mTitleFloor;

    public static NiceTable mLevelExp;
    public static NiceTable mPetConfig;
    public static NiceTable mPetEvolve;
    public static NiceTable mPetEquip;
    public static NiceTable mGeniusConfig;
    public static NiceTable mOccupationTransfer;

    public static NiceTable mMailConfig;
    public static NiceTable mNameFirst;
    public static NiceTable mNameSecond;
    public static NiceTable mSensitiveCharacter;

    public static NiceTable mStageMaps;
    public static NiceTable mStageStar;
    public static NiceTable mNotifyConfig;
    public static NiceTable mGainWayConfig;

    public static NiceTable mGainWayGuideConfig;
    public static NiceTable mNpcConfig;
    public static NiceTable mNpcCopyConfig;
    public static NiceTable mResourceConfig;
    public static NiceTable mEquipComposition;
    public static NiceTable mAwardConfig;
    public static NiceTable mOnlineTimeStep;
    public static NiceTable mFightPower;
    public static NiceTable mFunctionTable;
    public static NiceTable mEquipFightPower;

    public static NiceTable mEffectConfig;

    public static NiceTable mActivetyConfig;

    // 签到
    public static NiceTable mMonthlySign;

    public static NiceTable mTaskConfig;
    public static NiceTable mTaskAcceptCondition;

    public static NiceTable mPackageItem;
    public static NiceTable mTreasureMapRealm;

    public static NiceTable mBiaoChe;

    // 购买体力
    public static NiceTable mPhyPowerBuy;

    public static NiceTable mConfigRelations;

    public static NiceTable mCharBase;

    public static NiceTable mWorldBossAward;
    public static NiceTable mWorldBoss;

    public static NiceTable mPVPRankingConfig;

    public static NiceTable mActionGuideConfig;

    public static NiceTable mRechargeConfig;

    public static NiceTable mVIPConfig;

    public static NiceTable mStageBuffConfig;

    public static NiceTable mRandomPropertyConfig;
    public static NiceTable mWorldBattleConfig;

    public static NiceTable mWaiZhuanConfig;

    public static NiceTable mAnnouncementTable;

    public static NiceTable mActivityPointConfig;

    public static NiceTable mCityWarAwardConfig;

    public static NiceTable mGoldMineLevelConfig;
    public static NiceTable mGoldMineCountConfig;

    public static NiceTable mGuildBaseConfig;
    public static NiceTable mGuildSkillConfig;
    public static NiceTable mGuildDonateConfig;

    public static NiceTable mAttachMagics;
    public static NiceTable mAttachMagicSlots;

    public static NiceTable mCashConfig;                // 充值领钻石和赞助钻石限时累计的活动配置表

    public static NiceTable mCashTimeConfig;            // 充值限时领钻石的活动配置表

    public static NiceTable mWelfareSubjects;           // 福利大厅表

    public static NiceTable mStageTalkTable;            // 关卡对话

    public static NiceTable mBossIllustration;
    //--------------- Core ---------------------------

    public static NiceTable mChopinMusicsConfig;

    //--------------- Common Tables ---------------------------

    public static NiceTable mSoundConfig;

    public static NiceTable mPeriodQuotasConfig;

    public static NiceTable mFragmentDonateAwardConfig;
    
    public static NiceTable mGameFunctionsConfig;

    public static NiceTable mGuildFunctionsConfig;
    public static NiceTable mGuildDailyMissionConfig;
    public static NiceTable mGuildFestivalCakeConfig;
    public static NiceTable mGuildMemberLevelConfig;
    public static NiceTable mGuildTreasureConfig;
    public static NiceTable mGuildTreasureEventConfig;
    public static NiceTable mGuildBattleTowersConfig;
    public static NiceTable mGuildBattleMonsterConfig;

    public static NiceTable mDailyMissions;

    public static NiceTable mNormalFightPowerConfig;

    public static NiceTable mStrongConfig;          //获得途径 表格 
    public static NiceTable mGotoWindowConfig;      //主界面 表额

    public static NiceTable mTimeLimitCashMissions;

    public static NiceTable mWorldChatCost;

    public static NiceTable mLocalNotification;

    /// <summary>
    /// Its fields are filled from GlobalConfig rows near the end of LoadConfigData.
    /// </summary>
    public static GlobalData msGlobalData;

    public static NiceTable mEquipmentAwake;
    public static NiceTable mTranslateChineseCode;

    /// <summary>
    /// Binds every table field by name, then derives global values from GlobalConfig, then groups
    /// monster chat lines. It has to run after the tables are loaded into TableManager, and it runs
    /// again on each reload.
    /// </summary>
    public void LoadConfigData()
    {
        NiceTable tab = TableManager.GetTable("WindowConfig");
        mWindowConfig = tab;

        mGlobalConfig = TableManager.GetTable("GlobalConfig");
        mStringList = TableManager.GetTable("StringList");
        mModelTable = TableManager.GetTable("ModelConfig");
        mMonsterConfigTable = TableManager.GetTable("MonsterConfig");
        // Reads the same MonsterConfig table as the line above, so both fields point to one table.
        mBossConfigTable = TableManager.GetTable("MonsterConfig");
        mSkillPartTable = TableManager.GetTable("SkillPart");
        mSkillConfigTable = TableManager.GetTable("Skill");
        mBattleProperty = TableManager.GetTable("BattleProperty");
        mEquipConfig = TableManager.GetTable("EquipConfig");
        mEquipExpConfig = TableManager.GetTable("EquipExpConfig");

        mItemAttribute = TableManager.GetTable("ItemAttribute");
        mEquipIntensify = TableManager.GetTable("EquipIntensify");
        mEquipRefine = TableManager.GetTable("EquipForge");
        mEquipRefineLevel = TableManager.GetTable("EquipForgeLevel");
        mPropConfig = TableManager.GetTable("PropConfig");
        mEquipGroup = TableManager.GetTable("EquipGroupConfig");

        mBufferConfig = TableManager.GetTable("BufferConfig");
        mGemConfig = TableManager.GetTable("GemConfig");
        mSceneConfig = TableManager.GetTable("SceneConfig");
        mItemConfig = TableManager.GetTable("ItemConfig");
        mGemPunchConfig = TableManager.GetTable("GemPunchConfig");
        mSkillAdvance = TableManager.GetTable("SkillAdvance");
        mTeamConfig = TableManager.GetTable("TeamConfig");
        mCharConfig = TableManager.GetTable("CharConfig");
        mShop = TableManager.GetTable("Shop");
        mFuWen = TableManager.GetTable("FuWenConfig");
        mDecomposeConfig = TableManager.GetTable("DecomposeConfig");
        mFashionCombiner = TableManager.GetTable("FashionCombiner");
        mFashionFushion = TableManager.GetTable("FashionFushion");
        mMonsterChat = TableManager.GetTable("MonsterChat");
        mHelpConfig = TableManager.GetTable("HelpConfig");
        mHuntGroup = TableManager.GetTable("HuntGroup");
        mPlayerTitle = TableManager.GetTable("PlayerTitle");
        mTitleUsingLevel = TableManager.GetTable("TitleUsingLevel");
        mTitleFloor = TableManager.GetTable("TitleFloor");

        mLevelExp = TableManager.GetTable("LevelExp");
        mPetConfig = TableManager.GetTable("PetConfig");
        mPetEvolve = TableManager.GetTable("PetEvolve");
        mPetEquip = TableManager.GetTable("PetEquip");

        mGeniusConfig = TableManager.GetTable("GeniusConfig");
        mOccupationTransfer = TableManager.GetTable("OccupationtTransfer");

        mMailConfig = TableManager.GetTable("MailConfig");
        mNameFirst = TableManager.GetTable("NameFirst");
        mNameSecond = TableManager.GetTable("NameSecond");
        mSensitiveCharacter = TableManager.GetTable("SensitiveCharacter");
        mStageMaps = TableManager.GetTable("StageMaps");
        mStageStar = TableManager.GetTable("StageStar");

        mNotifyConfig = TableManager.GetTable("NoticeConfig");
        mGainWayConfig = TableManager.GetTable("AccessConfig");
        mGainWayGuideConfig = TableManager.GetTable("AccessGuideConfig");

        mNpcConfig = TableManager.GetTable("NpcConfig");
        mNpcCopyConfig = TableManager.GetTable("NpcCopyConfig");
        mResourceConfig = TableManager.GetTable("ResourceConfig");

        mEquipComposition = TableManager.GetTable("EquipComposition");

        mAwardConfig = TableManager.GetTable("AwardConfig");
        mOnlineTimeStep = TableManager.GetTable("OnlineTime");
        mFightPower = TableManager.GetTable("FightPower");

        mFunctionTable = TableManager.GetTable("Function");
        mEquipFightPower = TableManager.GetTable("EquipFightPower");

        mEffectConfig = TableManager.GetTable("Effect");

        mActivetyConfig = TableManager.GetTable("ActivityConfig");

        // 签到
        mMonthlySign = TableManager.GetTable("MonthlySign");

        mTaskConfig = TableManager.GetTable("TaskConfig");
        mTaskAcceptCondition = TableManager.GetTable("TaskAcceptCondition");

        mPackageItem = TableManager.GetTable("PackageItem");
        mTreasureMapRealm = TableManager.GetTable("TreasureMapRealm");

        mBiaoChe = TableManager.GetTable("BiaoChe");

        // 购买体力
        mPhyPowerBuy = TableManager.GetTable("PhyPowerBuy");

        mCharBase = TableManager.GetTable("CharBase");
        mConfigRelations = TableManager.GetTable("ConfigRelations");
        mWorldBossAward = TableManager.GetTable("WorldBossAward");
        mWorldBoss = TableManager.GetTable("WorldBoss");

        mPVPRankingConfig = TableManager.GetTable("PVPRankingConfig");

        mActionGuideConfig = TableManager.GetTable("ActionGuide");

        mRechargeConfig = TableManager.GetTable("RechargeConfig");

        mVIPConfig = TableManager.GetTable("VIPConfig");

        mStageBuffConfig = TableManager.GetTable("StageBuff");

        mRandomPropertyConfig = TableManager.GetTable("RandomProperty");

        mWaiZhuanConfig = TableManager.GetTable("WaiZhuanActivity");

        mAnnouncementTable = TableManager.GetTable("Announcement");

        mActivityPointConfig = TableManager.GetTable("ActivityPointConfig");

        mCityWarAwardConfig = TableManager.GetTable("CityWarReward");

        mCashConfig = TableManager.GetTable("CashConfig");

        mCashTimeConfig = TableManager.GetTable("CashTimeConfig");

        mWelfareSubjects = TableManager.GetTable("WelfareSubjects");

        mStageTalkTable = TableManager.GetTable("StageTalk");

        mChopinMusicsConfig = TableManager.GetTable("ChopinMusics");

        mGoldMineLevelConfig = TableManager.GetTable("GoldMineLevel");
        mGoldMineCountConfig = TableManager.GetTable("GoldMineCount");

        mGuildBaseConfig = TableManager.GetTable("GuildBase");
        mGuildSkillConfig = TableManager.GetTable("GuildSkills");
        mGuildDonateConfig = TableManager.GetTable("GuildDonate");

        mAttachMagics = TableManager.GetTable("AttachMagics");
        mAttachMagicSlots = TableManager.GetTable("AttachMagicSlots");

        mBossIllustration = TableManager.GetTable("BossIllustration");

        mSoundConfig = TableManager.GetTable("SoundConfig");



        mPeriodQuotasConfig = TableManager.GetTable("PeriodQuotas");

        mFragmentDonateAwardConfig = TableManager.GetTable("PieceDonateReward");

        mGameFunctionsConfig = TableManager.GetTable("GameFunctions");
        mGuildFunctionsConfig = TableManager.GetTable("GuildFunctions");
        mGuildDailyMissionConfig = TableManager.GetTable("GuildDailyMissions");

        mGuildFestivalCakeConfig = TableManager.GetTable("GuildFestivalCake");
        mGuildMemberLevelConfig = TableManager.GetTable("GuildMemberLevel");

        mGuildTreasureConfig = TableManager.GetTable("GuildTreasure");
        mGuildTreasureEventConfig = TableManager.GetTable("GuildTreasureEvents");

        mGuildBattleTowersConfig = TableManager.GetTable("GuildBattleTowers");
        mGuildBattleMonsterConfig = TableManager.GetTable("GuildBattleMonster");

        mDailyMissions = TableManager.GetTable("DailyMissions");

        mNormalFightPowerConfig = TableManager.GetTable("NormalFightPowerConfig");

        mStrongConfig = TableManager.GetTable("StrongConfig");
        mGotoWindowConfig = TableManager.GetTable("GotoWindowConfig");

        mTimeLimitCashMissions = TableManager.GetTable("TimeLimitCashMissions");

        mWorldChatCost = TableManager.GetTable("WorldChatCost");

        mWorldBattleConfig = TableManager.GetTable("WorldBattle");

        mEquipmentAwake = TableManager.GetTable("EquipmentAwake");

        //通知表
        mLocalNotification = TableManager.GetTable("LocalNotification");

        mTranslateChineseCode = TableManager.GetTable("TranslateChineseCode");

        // Each value comes from the VALUE column of the named GlobalConfig row and is cast to the
        // field's type: the four DEAD_ values to float, the FLY_HP rates to int.
        msGlobalData.mDeadBeatTime = (float)mGlobalConfig.GetData("DEAD_BEAT_TIME", "VALUE");
        msGlobalData.mDeadBeatLength = (float)mGlobalConfig.GetData("DEAD_BEAT_LENGTH", "VALUE");
        msGlobalData.mDeadDropSpeed = (float)mGlobalConfig.GetData("DEAD_DROP_SPEED", "VALUE");
        msGlobalData.mDeadBeatHeight = (float)mGlobalConfig.GetData("DEAD_BEAT_HEIGHT", "VALUE");
        msGlobalData.mFlyHpRate = (int)mGlobalConfig.GetData("FLY_HP_RATE", "VALUE");
        msGlobalData.mFlyHpShanBiRate = (int)mGlobalConfig.GetData("FLY_HP_SHANBI_RATE", "VALUE");

        mSceneDamageAffect = (float)mGlobalConfig.GetData("SCENE_PVP_DAMAGE_AFFECT", "VALUE");
        if (mSceneDamageAffect < 0.00001f)
            mSceneDamageAffect = 1.0f;


        // Cleared before rebuilding so that a reload does not append a second copy of every index.
        mMonsterChatGroups.Clear();
        // Groups INDEX values by GROUP_ID in record enumeration order. For example, rows (3,1),
        // (3,2), (5,1) give 3 → [1,2] and 5 → [1]. A repeated index within a group is kept twice.
        foreach (DataRecord rd in mMonsterChat.GetAllRecord().Values)
        {
            int gid = (int)rd["GROUP_ID"];

            if (mMonsterChatGroups.ContainsKey(gid) == false)
            {
                mMonsterChatGroups.Add(gid, new List<int>());
            }

            int index = (int)rd["INDEX"];

            mMonsterChatGroups[gid].Add(index);
        }
    }

    /// <summary>
    /// Called from StartInitGame and from every ReloadConfigTable, so the factories are registered
    /// again on each reload. How repeats are handled is up to ObjectManager.
    /// </summary>
    public void InitResetGameData()
    {
        // 初始化必备工厂
        // 注册对象工厂人物
        // 必须调用
        ObjectManager.Self.RegisterObjectFactory(new CharacterFactory());
        ObjectManager.Self.RegisterObjectFactory(new RoleFactory());
        ObjectManager.Self.RegisterObjectFactory(new PetFactory());
        ObjectManager.Self.RegisterObjectFactory(new ProtectedNPCObjectFactory());
        ObjectManager.Self.RegisterObjectFactory(new NpcFactory());
        ObjectManager.Self.RegisterObjectFactory(new MonsterFactory());
        ObjectManager.Self.RegisterObjectFactory(new MonsterEliteFactory());
        ObjectManager.Self.RegisterObjectFactory(new PropFactory());
        ObjectManager.Self.RegisterObjectFactory(new ChestFactory());
        ObjectManager.Self.RegisterObjectFactory(new FruitObjectFactory());
        ObjectManager.Self.RegisterObjectFactory(new CaptivePropFactory());
        ObjectManager.Self.RegisterObjectFactory(new EventObjectFactory());
        ObjectManager.Self.RegisterObjectFactory(new ItemDropObjectFactory());
        ObjectManager.Self.RegisterObjectFactory(new EquipDropObjectFactory());
        ObjectManager.Self.RegisterObjectFactory(new ResourceDropObjectFactory());
        ObjectManager.Self.RegisterObjectFactory(new MonsterBossFactory());
        ObjectManager.Self.RegisterObjectFactory(new CarrierVehicleFactory());
        ObjectManager.Self.RegisterObjectFactory(new BigBossFactory());
        ObjectManager.Self.RegisterObjectFactory(new PartMonsterFactory());

        ObjectManager.Self.RegisterObjectFactory(new BlockFactory());
        ObjectManager.Self.RegisterObjectFactory(new TriggerFactory());
        ObjectManager.Self.RegisterObjectFactory(new ActivePropFactory());
        ObjectManager.Self.RegisterObjectFactory(new GuidFlagObjectFactory());

        ObjectManager.Self.RegisterObjectFactory(new PVPPlayerFactory());
        ObjectManager.Self.RegisterObjectFactory(new YaBiaoCheFactory());

        ObjectManager.Self.RegisterObjectFactory(new EmptyMoveObjectFactory());

        ObjectManager.Self.RegisterObjectFactory(new WorldBossFactory());

        ObjectManager.Self.RegisterObjectFactory(new StoryLineObjectFactory());

        ObjectManager.Self.RegisterObjectFactory(new SceneAIObjectFactory());

        // Stops camera sounds and readies the UI window after the factories are registered.
        Sound.StopAllCameraSound();

        UI.InitReadyWindow();


        // Camera.main is null when no camera is tagged MainCamera, so a tagged camera carrying
        // CameraTrack must exist. The CameraOffsetX value is cast to int.
        CameraTrack cameraTrack = Camera.main.GetComponent<CameraTrack>();
        cameraTrack.mOffsetX = (int)mGlobalConfig.GetData("CameraOffsetX", "VALUE");
    }

    /// <summary>
    /// 预读取一些资源
    /// </summary>
    static public bool mbPreloading = false;
    /// <summary>
    /// Creates each configured effect up to four times against a throwaway monster so the effect
    /// pool is warmed, then restores the flags and removes the monster. It does nothing unless
    /// bPreLoadResource is set.
    /// </summary>
    public void PreloadResources()
    {
        if (CommonParam.bPreLoadResource)
        {



            mbPreloading = true;

            // Effect sounds are muted while preloading and turned back on at the end of the block.
            BaseEffect.mbPlaySound = false;
            // 预读取动画和效果
            EffectPool.Self.mbPreload = true;
            // The monster with id -100000 only serves as the owner for created effects. The same
            // id is used to remove it below.
            BaseObject playerObj = ObjectManager.Self.CreateObject(OBJECT_TYPE.eMONSTER, -100000);
            {
                
                //遍历全部的
                DataTable.NiceTable effectSet = mEffectConfig;
                foreach (DataTable.DataRecord rd in effectSet.GetAllRecord().Values)
                {
                    int id = rd.getIndex();
                    int preload = (int)rd["PRE_LOAD"];

                    // Caps copies per effect at 4, so PRE_LOAD 10 creates 4 and PRE_LOAD 0 or
                    // below creates none.
                    preload = Math.Min(preload, 4);

                    // Records with an index of zero or below are skipped.
                    if (id > 0)
                    {
                        for (int i = 0; i < preload; ++i)
                        { BaseEffect e = BaseEffect.CreateEffect(playerObj, null, rd.getIndex()); }

                    }

                }
            }

            // Preload mode is switched off before FinishAll, then the owner is removed and sound
            // comes back on.
            EffectPool.Self.mbPreload = false;
            EffectPool.Self.FinishAll();
            mbPreloading = false;
            ObjectManager.Self.RemoveObject(-100000);
            BaseEffect.mbPlaySound = true;
        }
    }

   
    static public int mPlayerDBID = 0;

    /// <summary>
    /// Maps a chat group id to its line indices. It is rebuilt by LoadConfigData and also cleared
    /// by RestartGame.
    /// </summary>
    public static System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> mMonsterChatGroups = new  System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<int>>();

    /// <summary>
    /// Null until GetArenaNoticeTable builds it.
    /// </summary>
    public static DataTable.NiceTable mArenaNoticeTable = null;
}

/// <summary>
/// Static reset paths. ResetGameData clears play state only, while RestartGame also stops
/// networking, reloads the tables and returns to login.
/// </summary>
public class GlobalModule
{
    /// <summary>
    /// Clears objects, replaces the character data with a fresh instance and resets scene and
    /// open-function state. It leaves networking, events and config tables alone.
    /// </summary>
    public static void ResetGameData()
    {
        ObjectManager.Self.ClearAll(null);
        // 创建一个新的角色信息 如果和玩家对象一起被删掉的话还好了
        CharacterGameData.Self = new CharacterGameData();

        GameScene.InitClear();

        OpenFunction.mbStart = false;
        OpenFunction.mOpenIndexList.Clear();

    }

    /// <summary>
    /// Full teardown and return to login. Networking stops first, then objects, scene, events,
    /// effects, window factories and resources are cleared before the tables are reloaded and the
    /// login UI opens.
    /// </summary>
    public static void RestartGame()
    {
        Net.Stop();
        ObjectManager.Self.ClearAll(null);




        GameScene.InitClear();

        // 清零全局上的事件
        EventCenter.Self.InitClearAllEvent();
        EffectPool.Self.ClearAllEffect();

        // Only the WindowFactory registration is removed here; window factories get registered
        // again later.
        EventCenter.Self.ClearFactory(typeof(WindowFactory));

        // Resources are reinitialised before ReloadConfigTable loads the tables.
        Core.ResourceManager.Self.Init();

        OpenFunction.mbStart = false;
        OpenFunction.mOpenIndexList.Clear();

        // Cleared here, and LoadConfigData clears and rebuilds it again during the reload below.
        DataCenter.mMonsterChatGroups.Clear();           

        // Also restarts Lua and re-runs InitResetGameData, which registers the factories and
        // readies the UI again.
        DataCenter.ReloadConfigTable();
        Chatter.Instance.Clear();

        LoginAddress.InitClear();

        // The reference is set to null after Destroy so later null checks see it as gone.
        if (UITitleAndName.mNameParentObj != null)
        {
            UnityEngine.Object.Destroy(UITitleAndName.mNameParentObj);
            UITitleAndName.mNameParentObj = null;
        }

        TaskTroopWindow.ClearStaticData();
        SoundManager.ClearCachSound();

        // For the listed SDK types, a true result from CheckLoginSelectLG ends the method, so
        // StartLogin and the LoginWindow are skipped.
        if (CommonParam.UseSDKType == SDK_TYPE.QUICK // quick
            || CommonParam.UseSDKType == SDK_TYPE.ALYSDK //阿里门户
            || CommonParam.UseSDKType == SDK_TYPE.ALYSDK_IOS //阿里门户ios
            || CommonParam.UseSDKType == SDK_TYPE.TW_ANDROID // 台湾渠道
            || CommonParam.UseSDKType == SDK_TYPE.TW_IOS) // 台湾ios 渠道
        {
            if (LoginProcess.CheckLoginSelectLG())
                return;
        }

        LoginGameServerEvent.StartLogin();

        UI.OpenWindow("LoginWindow");
    }

    /// <summary>
    /// Only closes Lua. It is started again by StartInitGame or ReloadConfigTable, which both close
    /// and then start it.
    /// </summary>
    public static void ReadyUpdateResources()
    {
        LuaTool.CloseLua();
    }
}
