public class GameNetEvent
{
    /// <summary>
    /// Calls Net.Register once per message name, pairing the name string with a factory for the
    /// event class that name builds. The strings are the only link between a name and its class, so
    /// renaming one here, including odd spellings such as CS_ReuqestScenePause or SC_AddjustWZ,
    /// leaves any code still using the old string without a match. Most entries pass (0, true); the
    /// first argument, the second argument and the factory kind vary by group as noted below.
    /// </summary>
    public static void InitRegister()
    {
        // ArenaScene.RegisterNetEvent runs first, so arena events are registered before any name
        // in this list.
        ArenaScene.RegisterNetEvent();

        // CS_ActiveMoveUDP, CS_SyncPositionUDP, CS_RequestUseKillUDP and CS_SkillHitObjectJumpUDP
        // each derive from an SC_ event class and override Start to call tUDPSyncEvent.Start, so
        // starting one writes it into a UDP packet, or only logs an error while
        // Character.mbUDPReadyOK is false; these four and SC_NotifyPlayerUDPAddr pass false as the
        // second argument.
        Net.Register("CS_ActiveMoveUDP", new Logic.DefineEventPoolFactory<CS_ActiveMoveUDP>(0, false));
        Net.Register("CS_SyncPositionUDP", new Logic.DefineEventPoolFactory<CS_SyncPositionUDP>(0, false));
        Net.Register("CS_RequestUseKillUDP", new Logic.DefineEventPoolFactory<CS_RequestUseKillUDP>(0, false));
        Net.Register("CS_SkillHitObjectJumpUDP", new Logic.DefineEventPoolFactory<CS_SkillHitObjectJumpUDP>(0, false));
		// Its handler reads PLAYER_ID and UDP_ADDR and writes the address to that player's
		// RoleObject.mUDPAddr; unlike the four senders above, it is built through DefineFactory.
		Net.Register("SC_NotifyPlayerUDPAddr", new Logic.DefineFactory<SC_NotifyPlayerUDPAddr>(0, false));

        //登录与转服
        Net.Register("LoginGameServerEvent", new Logic.DefineFactory<LoginGameServerEvent>(0, true));
        Net.Register("CS_RequestResourcesList", new Logic.DefineFactory<CS_RequestResourcesList>(0, true));
        Net.Register("Net_CloseEvent", new Logic.DefineFactory<Net_CloseEvent>(0, true));
        Net.Register("Net_ConnectGSFailEvent", new Logic.DefineFactory<Net_ConnectGSFailEvent>(0, true));
        Net.Register("CS_QuestEnterGame", new Logic.DefineFactory<CS_QuestEnterGame>(0, true));
        Net.Register("TM_TickTestNet", new Logic.DefineFactory<TM_TickTestNet>(0, true));
        Net.Register("CS_HeartBeat", new Logic.DefineFactory<CS_HeartBeat>(0, true));
        Net.Register("SC_NotifyChangeServerInfo", new Logic.DefineFactory<SC_NotifyChangeServerInfo>(0, true));
        Net.Register("CS_CheckChangeServer", new Logic.DefineFactory<CS_CheckChangeServer>(0, true));
        // SC_MergeMsgEvent is the only entry in the login and server-change group registered
        // through DefineEventPoolFactory; the rest of that group use DefineFactory with (0, true).
        Net.Register("SC_MergeMsgEvent", new Logic.DefineEventPoolFactory<SC_MergeMsgEvent>(0, true));
        Net.Register("CS_EnterGameByUC", new Logic.DefineFactory<CS_EnterGameByUC>(0, true));
        Net.Register("CS_RequestChangeServer", new Logic.DefineFactory<CS_RequestChangeServer>(0, true));

        //角色和关卡相关
        Net.Register("CS_RequestCreateMainRole", new Logic.DefineFactory<CS_RequestCreateMainRole>(0, true));
        Net.Register("CS_RequestRoleData", new Logic.DefineFactory<CS_RequestRoleData>(0, true));
        Net.Register("CS_RequestFirstGuideRoleData", new Logic.DefineFactory<CS_RequestFirstGuideRoleData>(0, true));
        Net.Register("CS_RequestStageData", new Logic.DefineFactory<CS_RequestStageData>(0, true));
        Net.Register("CS_RequestMapReward", new Logic.DefineFactory<CS_RequestMapReward>(0, true));
        Net.Register("CS_RequestStateOpenReward", new Logic.DefineFactory<CS_RequestStateOpenReward>(0, true));
        Net.Register("CS_RequestBuyPhyPower", new Logic.DefineFactory<CS_RequestBuyPhyPower>(0, true));

        Net.Register("SC_NotifyPlayerLeaveScene", new Logic.DefineFactory<SC_NotifyPlayerLeaveScene>(0, true));
        Net.Register("SC_SceneSettlement", new Logic.DefineFactory<SC_SceneSettlement>(0, true));
        Net.Register("CS_SceneSettlementDone", new Logic.DefineFactory<CS_SceneSettlementDone>(0, true));
        Net.Register("CS_RequestStageFriendInteraction", new Logic.DefineFactory<CS_RequestStageFriendInteraction>(0, true));


        Net.Register("SC_SceneTeleport", new Logic.DefineFactory<SC_SceneTeleport>(0, true));
        Net.Register("SC_RequestEnterStageFailed", new Logic.DefineFactory<SC_RequestEnterStageFailed>(0, true));
        // Scene pause and resume build a plain Logic.CEvent rather than a dedicated class, and the
        // Reuqest spelling is part of each key string.
        Net.Register("CS_ReuqestScenePause", new Logic.DefineFactory<Logic.CEvent>(0, true));
        Net.Register("CS_ReuqestSceneResume", new Logic.DefineFactory<Logic.CEvent>(0, true));

        // NetRequest serves several names, including CS_GM_AddItem, the award and sign-check
        // requests and CS_RequestEnterStoryLine, so the factory entry alone does not tell these
        // apart; only the name string does.
        Net.Register("CS_NotifyGuideFinish", new Logic.DefineFactory<NetRequest>(0, true));

        //角色数据和RPG
        Net.Register("SC_CreateMainCharacter", new Logic.DefineFactory<SC_CreateMainCharacter>(0, true));

        // GS_NotifyDataChanged is built through DefineEventPoolFactory, as are most of the
        // position, jump, attack, skill and move entries that follow.
        Net.Register("GS_NotifyDataChanged", new Logic.DefineEventPoolFactory<GS_NotifyDataChanged>(0, true));

        // CS_SyncPosition, CS_ModifyPosition and CS_Jump pass false while SC_SyncPosition and
        // SC_Jump pass true; CS_SyncPosition builds a generic Logic.tArrayDataNetEvent and the
        // other two a plain Logic.CEvent.
        Net.Register("CS_SyncPosition", new Logic.DefineEventPoolFactory<Logic.tArrayDataNetEvent>(0, false));
        Net.Register("SC_SyncPosition", new Logic.DefineEventPoolFactory<SC_SyncPosition>(0, true));
        Net.Register("CS_ModifyPosition", new Logic.DefineEventPoolFactory<Logic.CEvent>(0, false));
        Net.Register("CS_Jump", new Logic.DefineEventPoolFactory<Logic.CEvent>(0, false));
        // SC_Jump's handler sets the object's walk ground to the line found by LINEID and starts a
        // drop along it using JUMP_X.
        Net.Register("SC_Jump", new Logic.DefineEventPoolFactory<SC_Jump>(0, true));
        Net.Register("SC_SyncAttack", new Logic.DefineEventPoolFactory<SC_SyncAttack>(0, true));

        // CS_SyncAttack passes true, unlike the CS_ position and jump entries just above.
        Net.Register("CS_SyncAttack", new Logic.DefineEventPoolFactory<Logic.CEvent>(0, true));

        //技能
        Net.Register("SC_RequestTryDoSkill", new Logic.DefineEventPoolFactory<SC_RequestTryDoSkill>(0, true));
        // SC_UseSkill is also the base class of CS_RequestUseKillUDP, whose _DoEvent sets key 10
        // to false before running this same handling.
        Net.Register("SC_UseSkill", new Logic.DefineEventPoolFactory<SC_UseSkill>(0, true));
        // CS_RequestUseKill builds a generic Logic.tArrayDataNetEvent; its UDP counterpart at the
        // top builds CS_RequestUseKillUDP instead.
        Net.Register("CS_RequestUseKill", new Logic.DefineEventPoolFactory<Logic.tArrayDataNetEvent>(0, true));
        Net.Register("CS_BreakSkill", new Logic.DefineEventPoolFactory<Logic.CEvent>(0, true));
        // SC_BreakSkill finishes the target's current Skill only when that skill's mIndexID equals
        // the SKILL_INDEX received, so a break sent for a different skill index is ignored.
        Net.Register("SC_BreakSkill", new Logic.DefineEventPoolFactory<SC_BreakSkill>(0, true));
        // SC_SyncRemoveActive and SC_CreateActive use DefineFactory, while the skill and move
        // entries around them use DefineEventPoolFactory.
        Net.Register("SC_SyncRemoveActive", new Logic.DefineFactory<SC_SyncRemoveActive>(0, true));

        Net.Register("SC_CreateActive", new Logic.DefineFactory<SC_CreateActive>(0, true));
        // CS_ActiveMove and SC_ActiveMove both pass false; SC_ActiveMove is also the base class of
        // the UDP sender CS_ActiveMoveUDP.
        Net.Register("CS_ActiveMove", new Logic.DefineEventPoolFactory<Logic.tArrayDataNetEvent>(0, false));
        Net.Register("SC_ActiveMove", new Logic.DefineEventPoolFactory<SC_ActiveMove>(0, false));

        //传送
        Net.Register("SC_JumpToPath", new Logic.DefineFactory<SC_JumpToPath>(0, true));

        // SC_DamageHp, SC_AddjustWZ, SC_ActiveStop and SC_ActiveAttack all go through
        // DefineEventPoolFactory with (0, true).
        Net.Register("SC_DamageHp", new Logic.DefineEventPoolFactory<SC_DamageHp>(0, true));
        Net.Register("SC_AddjustWZ", new Logic.DefineEventPoolFactory<SC_AddjustWZ>(0, true));
        
        Net.Register("SC_ActiveStop", new Logic.DefineEventPoolFactory<SC_ActiveStop>(0, true));

        Net.Register("SC_ActiveAttack", new Logic.DefineEventPoolFactory<SC_ActiveAttack>(0, true));

        //角色属性和装备
        Net.Register("SC_CharPublic", new Logic.DefineFactory<SC_CharPublic>(0, true));
        Net.Register("SC_Equipment", new Logic.DefineFactory<SC_Equipment>(0, true));
                        
        Net.Register("SC_CharSelf", new Logic.DefineFactory<SC_CharSelf>(0, true));

        //GM 命令
        Net.Register("CS_GM_SetRoleLevel", new Logic.DefineFactory<CS_GM_SetRoleLevel>(0, true));
        // Among the GM entries, CS_GM_AddItem alone builds a generic NetRequest; the level, skill
        // point, exp and equipment commands each have their own class.
        Net.Register("CS_GM_SetSkillPoint", new Logic.DefineFactory<CS_GM_SetSkillPoint>(0, true));
        Net.Register("CS_GM_AddExp", new Logic.DefineFactory<CS_GM_AddExp>(0, true));
        Net.Register("CS_GM_AddEquip", new Logic.DefineFactory<CS_GM_AddEquip>(0, true));
        Net.Register("CS_GM_AddItem", new Logic.DefineFactory<NetRequest>(0, true));

        // SC_SkillHitObjectJump is also the base class of CS_SkillHitObjectJumpUDP registered at
        // the top.
        Net.Register("SC_SkillHitObjectJump", new Logic.DefineFactory<SC_SkillHitObjectJump>(0, true));

        Net.Register("SC_ApplySkillStiff", new Logic.DefineEventPoolFactory<SC_ApplySkillStiff>(0, true));

        //死亡
        Net.Register("SC_NotifyDead", new Logic.DefineFactory<SC_NotifyDead>(0, true));

        //BUFFER
        Net.Register("SC_AppendBuffer", new Logic.DefineEventPoolFactory<SC_AppendBuffer>(0, true));
        // The buffer append, self-overlap and remove messages all go through
        // DefineEventPoolFactory.
        Net.Register("SC_SelfOverlapBuffer", new Logic.DefineEventPoolFactory<SC_SelfOverlapBuffer>(0, true));
        Net.Register("SC_RemoveBuffer", new Logic.DefineEventPoolFactory<SC_RemoveBuffer>(0, true));

        //场景处理
        Net.Register("CS_RequestEnterStage", new Logic.DefineFactory<CS_RequestEnterStage>(0, true));
        // CS_RequestEnterGuildStage is bound to the CS_RequestEnterStage class, so the guild stage
        // request and the normal stage request build the same type and differ here only in their
        // name string.
        Net.Register("CS_RequestEnterGuildStage", new Logic.DefineFactory<CS_RequestEnterStage>(0, true));

        Net.Register("SC_SucceedUseProp", new Logic.DefineFactory<SC_SucceedUseProp>(0, true));

        Net.Register("SC_LockEnemy", new Logic.DefineFactory<SC_LockEnemy>(0, true));

        //掉落
        Net.Register("SC_DropItems", new Logic.DefineEventPoolFactory<SC_DropItems>(0, true));

        //动作和特效
        Net.Register("SC_PlayAnimation", new Logic.DefineFactory<SC_PlayAnimation>(0, true));
        Net.Register("SC_PlayEffect", new Logic.DefineFactory<SC_PlayEffect>(0, true));

        // CS_AutoSearchPath builds a plain Logic.CEvent, while SC_AutoSearchPath has a class of
        // its own.
        Net.Register("CS_AutoSearchPath", new Logic.DefineFactory<Logic.CEvent>(0, true));
        Net.Register("SC_AutoSearchPath", new Logic.DefineFactory<SC_AutoSearchPath>(0, true));

        //场景世界
        Net.Register("SC_StageState", new Logic.DefineFactory<SC_StageState>(0, true));

        // The stage timing, wave and camp entries use DefineFactory; SC_SyncDirection is the one
        // among them that goes through DefineEventPoolFactory.
        Net.Register("SC_TimeLimit", new Logic.DefineFactory<SC_TimeLimit>(0, true));
        Net.Register("SC_TotaWaves", new Logic.DefineFactory<SC_TotaWaves>(0, true));
        Net.Register("SC_WavesStart", new Logic.DefineFactory<SC_WavesStart>(0, true));
        Net.Register("SC_SyncCamp", new Logic.DefineFactory<SC_SyncCamp>(0, true));
        Net.Register("SC_SyncDirection", new Logic.DefineEventPoolFactory<SC_SyncDirection>(0, true));

        //活动
        Net.Register("SC_UnloadPassengers", new Logic.DefineFactory<SC_UnloadPassengers>(0, true));
        Net.Register("SC_FindBoss", new Logic.DefineFactory<SC_FindBoss>(0, true));
        Net.Register("SC_StartEnterArea", new Logic.DefineFactory<SC_StartEnterArea>(0, true));

        Net.Register("SC_SyncSay", new Logic.DefineEventPoolFactory<SC_SyncSay>(0, true));

        //剧情
        Net.Register("SC_StartStageTalk", new Logic.DefineFactory<SC_StartStageTalk>(0, true));
        // CS_GetOffVehicle builds a plain Logic.CEvent with no class of its own.
        Net.Register("CS_GetOffVehicle", new Logic.DefineFactory<Logic.CEvent>(0, true));

        Net.Register("SC_HuntPrey", new Logic.DefineFactory<SC_HuntPrey>(0, true));

        //幻兽
        Net.Register("SC_EatPrey", new Logic.DefineFactory<SC_EatPrey>(0, true));
        Net.Register("SC_PetInfo", new Logic.DefineFactory<SC_PetInfo>(0, true));

        //社交
        Net.Register("CS_RequestFriendList", new Logic.DefineFactory<CS_RequestFriendList>(2, true));
        // Every friend entry, whether request, notification or friend login and logout, passes 2
        // as the first argument instead of the 0 used by most other entries.
        Net.Register("CS_RequestRecommendFriend", new Logic.DefineFactory<CS_RequestRecommendFriend>(2, true));
        Net.Register("CS_RequestSearchFriend", new Logic.DefineFactory<CS_RequestSearchFriend>(2, true));
        Net.Register("CS_RequestAddFriend", new Logic.DefineFactory<CS_RequestAddFriend>(2, true));
        Net.Register("CS_RequestDeleteFriend", new Logic.DefineFactory<CS_RequestDeleteFriend>(2, true));
        Net.Register("CS_RequestFriendRequestData", new Logic.DefineFactory<CS_RequestFriendRequestData>(2, true));
        Net.Register("CS_AcceptFriend", new Logic.DefineFactory<CS_AcceptFriend>(2, true));

        Net.Register("SC_NotifyAddFriend", new Logic.DefineFactory<SC_NotifyAddFriend>(2, true));
        Net.Register("SC_NotifyAcceptFriend", new Logic.DefineFactory<SC_NotifyAcceptFriend>(2, true));
        Net.Register("SC_NotifyDeleteFriend", new Logic.DefineFactory<SC_NotifyDeleteFriend>(2, true));

        Net.Register("SC_FriendLogin", new Logic.DefineFactory<SC_FriendLogin>(2, true));
        Net.Register("SC_FriendLogout", new Logic.DefineFactory<SC_FriendLogout>(2, true));

        //邮件
        Net.Register("CS_RequestMailList", new Logic.DefineFactory<CS_RequestMailList>(2, true));
        // The first argument is 2 for the mail list, read, delete and mail-count entries, and 0
        // for CS_SaveItemFromMail.
        Net.Register("CS_ReadedMail", new Logic.DefineFactory<CS_ReadedMail>(2, true));
        Net.Register("CS_DeleteMail", new Logic.DefineFactory<CS_DeleteMail>(2, true));
        Net.Register("CS_SaveItemFromMail", new Logic.DefineFactory<CS_SaveItemFromMail>(0, true));


        Net.Register("SC_NotifyMailNum", new Logic.DefineFactory<SC_NotifyMailNum>(2, true));
        // CS_RequestReturnToMainTown builds a plain Logic.CEvent through DefineFactoryLog, the
        // factory also used by the last three entries in this method.
        Net.Register("CS_RequestReturnToMainTown", new Logic.DefineFactoryLog<Logic.CEvent>(0, true));


        //花
        Net.Register("CS_SendFlower", new Logic.DefineFactory<CS_SendFlower>(2, true));

        Net.Register("SC_StarDeduct", new Logic.DefineFactory<SC_StarDeduct>(0, true));

        //基础
        Net.Register("SC_AddExp", new Logic.DefineEventPoolFactory<SC_AddExp>(0, true));

        Net.Register("SC_PaymentSuccess", new Logic.DefineFactory<SC_PaymentSuccess>(0, true));


        //天赋系统
        Net.Register("CS_RequestGeniusLevelUp", new Logic.DefineFactory<CS_RequestGeniusLevelUp>(0, true));
        // The talent, class-step and task-complete entries all use DefineFactory with (0, true),
        // each with its own class.
        Net.Register("CS_RequestGeniusUnlock", new Logic.DefineFactory<CS_RequestGeniusUnlock>(0, true));
        Net.Register("CS_RequestUpgradeClassStep", new Logic.DefineFactory<CS_RequestUpgradeClassStep>(0, true));
        Net.Register("SC_GeniusTaskRunning", new Logic.DefineFactory<SC_GeniusTaskRunning>(0, true));
        Net.Register("SC_GeniusTaskComplete", new Logic.DefineFactory<SC_GeniusTaskComplete>(0, true));
        Net.Register("SC_OccupationTaskComplete", new Logic.DefineFactory<SC_OccupationTaskComplete>(0, true));


        //装备
        Net.Register("SC_AddEquip", new Logic.DefineFactory<SC_AddEquip>(0, true));
        Net.Register("SC_RemoveEquip", new Logic.DefineFactory<SC_RemoveEquip>(0, true));

        //物品道具
        Net.Register("SC_AddItem", new Logic.DefineEventPoolFactory<SC_AddItem>(0, true));
        Net.Register("SC_RemoveItem", new Logic.DefineEventPoolFactory<SC_RemoveItem>(0, true));

        Net.Register("SC_StartTransForm", new Logic.DefineFactory<SC_StartTransForm>(0, true));
        Net.Register("SC_StartTransFormAnim", new Logic.DefineFactory<SC_StartTransFormAnim>(0, true));

        // SC_NotifyPauseAI starts the object's AI_PausingWait AI and may play its battle idle
        // animation; SC_MonsterRunAlway can reset the walk path from NOW_PATH before starting the
        // Node_MonsterRunAlway node.
        Net.Register("SC_NotifyPauseAI", new Logic.DefineFactory<SC_NotifyPauseAI>(0, true));
        Net.Register("SC_NotifyContinueAI", new Logic.DefineFactory<SC_NotifyContinueAI>(0, true));
        Net.Register("SC_MonsterRunAlway", new Logic.DefineFactory<SC_MonsterRunAlway>(0, true));

        Net.Register("SC_AddPtp", new Logic.DefineFactory<SC_AddPtp>(0, true));

        Net.Register("SC_ScriptAlert", new Logic.DefineFactory<SC_ScriptAlert>(0, true));

        // Online award time sync, award accept and sign check share the generic NetRequest type,
        // so only their name strings distinguish them here.
        Net.Register("CS_RequestOnlineAwardTimeSync", new Logic.DefineFactory<NetRequest>(0, true));
        Net.Register("CS_RequestAccetAward", new Logic.DefineFactory<NetRequest>(0, true));
        Net.Register("CS_RequestCheckSign", new Logic.DefineFactory<NetRequest>(0, true));

        //活动
        Net.Register("CS_ReturnToLeaderScene", new Logic.DefineFactory<NetRequest>(0, true));

        Net.Register("CS_RequestActiveData", new Logic.DefineFactory<NetRequest>(0, true));
        

        //使用UDP传的技能
        Net.Register("CS_SkillDamage", new Logic.DefineEventPoolFactory<Logic.tArrayDataNetEvent>(0, true));
        // These skill damage and hit-jump entries sit under the UDP comment yet are registered as
        // generic tArrayDataNetEvent entries with true; the classes shown sending through
        // tUDPSyncEvent are the *UDP ones at the top.
        Net.Register("CS_SkillHitObjectJump", new Logic.DefineEventPoolFactory<Logic.tArrayDataNetEvent>(0, true));
        Net.Register("CS_ApplySkillDamage", new Logic.DefineEventPoolFactory<Logic.tArrayDataNetEvent>(0, true));

        //原来任务系统
        Net.Register("SC_NotifyAcceptedTask", new Logic.DefineFactory<SC_NotifyAcceptedTask>(0, true));
        // SC_NodifyTaskFinish uses the same Nodify spelling in both the key string and the class
        // name.
        Net.Register("SC_NodifyTaskFinish", new Logic.DefineFactory<SC_NodifyTaskFinish>(0, true));
        Net.Register("SC_NotifyConditionChange", new Logic.DefineFactory<SC_NotifyConditionChange>(0, true));
        Net.Register("CS_RequestTaskTable", new Logic.DefineFactory<CS_RequestTaskTable>(0, true));
        Net.Register("CS_RequestCanAcceptTaskTable", new Logic.DefineFactory<CS_RequestCanAcceptTaskTable>(0, true));

        //强制设置同步AI
        Net.Register("SC_SyncStopAI", new Logic.DefineFactory<SC_SyncStopAI>(0, true));
        Net.Register("CS_RequestSaoDang", new Logic.DefineFactory<CS_RequestSaoDang>(0, true));
        Net.Register("SC_ChangeAttackSkill", new Logic.DefineFactory<SC_ChangeAttackSkill>(0, true));
        Net.Register("CS_RequestBuySaoDangJuan", new Logic.DefineFactory<CS_RequestBuySaoDangJuan>(0, true));

        //新活动系统
        Net.Register("CS_RequestBuyExtraClearCount", new Logic.DefineFactory<NetRequest>(0, true));

        // The daily activity start, join, run-once and complete requests and the
        // SC_DailyActivityRunOnce reply each have their own class.
        Net.Register("CS_RequestDailyActivityStart", new Logic.DefineFactory<CS_RequestDailyActivityStart>(0, true));
        Net.Register("CS_RequestJoinDailyActive", new Logic.DefineFactory<CS_RequestJoinDailyActive>(0, true));
        Net.Register("CS_RequestDailyActivityRunOnce", new Logic.DefineFactory<CS_RequestDailyActivityRunOnce>(0, true));
        Net.Register("CS_RequestDailyActivityComplete", new Logic.DefineFactory<CS_RequestDailyActivityComplete>(0, true));
        Net.Register("SC_DailyActivityRunOnce", new Logic.DefineFactory<SC_DailyActivityRunOnce>(0, true));

        //新NPC系统
        Net.Register("SC_DailyNPC", new Logic.DefineFactory<SC_DailyNPC>(0, true));
        Net.Register("SC_NPCList", new Logic.DefineFactory<SC_NPCList>(0, true));
        // CS_RequestPhyPower builds a plain Logic.CEvent, while CS_RequestBuyPhyPower near the top
        // has its own class.
        Net.Register("CS_RequestPhyPower", new Logic.DefineFactory<Logic.CEvent>(0, true));


        //工会入侵世界BOSS  SC_WorldBossDie
        Net.Register("SC_WorldBossDie", new Logic.DefineEventPoolFactory<SC_WorldBossDie>(0, true));
        
        //have free object
        Net.Register("SC_NotifyWinOperate", new Logic.DefineEventPoolFactory<SC_NotifyWinOperate>(0, true));
        // Like SC_NotifyWinOperate, CS_NotifyTeamWinOperate goes through DefineEventPoolFactory,
        // but it builds a plain Logic.CEvent.
        Net.Register("CS_NotifyTeamWinOperate", new Logic.DefineEventPoolFactory<Logic.CEvent>(0, true));

        //SC_Disconnect 协议 由服务器主动断开.
        Net.Register("SC_Disconnect", new Logic.DefineEventPoolFactory<SC_Disconnect>(0, true));
        //v0.84
        Net.Register("CS_RequestEnterStoryLine", new Logic.DefineFactory<NetRequest>(0, true));
        // The story line entries mix dedicated classes for the SC_ notices with a plain
        // Logic.CEvent for CS_ScriptGuideStart and CS_StoryLineAwaker and a NetRequest for
        // CS_RequestStageView.
        Net.Register("SC_StoryLineActivated", new Logic.DefineFactory<SC_StoryLineActivated>(0, true));
        Net.Register("SC_StoryLineDone", new Logic.DefineFactory<SC_StoryLineDone>(0, true));
        Net.Register("CS_ScriptGuideStart", new Logic.DefineFactory<Logic.CEvent>(0, true));
        Net.Register("CS_RequestStageView", new Logic.DefineFactory<NetRequest>(0, true));
        Net.Register("CS_StoryLineAwaker", new Logic.DefineFactory<Logic.CEvent>(0, true));

        //--点击或剧情场景对象
        Net.Register("SC_SceneOperate", new Logic.DefineFactory<SC_SceneOperate>(0, true));
        // The scene operate, refresh and close notices each have their own class and use
        // DefineFactory.
        Net.Register("SC_SceneOperateRefresh", new Logic.DefineFactory<SC_SceneOperateRefresh>(0, true));
        Net.Register("SC_SceneOperateClose", new Logic.DefineFactory<SC_SceneOperateClose>(0, true));

        //--场景BUFF
        Net.Register("SC_StageBuffStart", new Logic.DefineFactory<SC_StageBuffStart>(0, true));
        Net.Register("SC_StageBuffFinish", new Logic.DefineFactory<SC_StageBuffFinish>(0, true));
        // SC_NotifyChargeHit and the guide-exit and period-quota entries after it use
        // DefineFactoryLog rather than DefineFactory.
        Net.Register("SC_NotifyChargeHit", new Logic.DefineFactoryLog<SC_NotifyChargeHit>(0, true));

        //引导离开通知
        Net.Register("SC_GuideExitNotify", new Logic.DefineFactoryLog<SC_GuideExitNotify>(0, true));
        //服务器通知周期内配额
        Net.Register("SC_SyncPeriodQuota", new Logic.DefineFactoryLog<SC_SyncPeriodQuota>(0, true));

    }
};
