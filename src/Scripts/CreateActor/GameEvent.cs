/*
 * Fills the shared Logic.EventCenter.Self registry with string keys, each paired with a factory
 * object that is generic over the class the key stands for. Four static entry points split the
 * keys into groups: AI nodes and actions, timed and notification events, effects, and, called from
 * inside the effects method, skills and buffers. RegisterEffect calls RegisterSkill and
 * RegisterGameBuffer before adding its own keys, so that one call covers all three groups, and
 * RegisterAIEvent starts with MonsterThinkingAI.RegisterAI. No method here keeps state or checks
 * for an existing key, so calling one twice does whatever EventCenter.RegisterEvent does with a
 * repeated key.
 */
using UnityEngine;

/// <summary>
/// Holds only static registration methods and has no fields or instance members.
/// </summary>
class GameEvent
{
    /// <summary>
    /// Registers the AI behaviour keys, meaning the Node_ entries, the AI_ entries and one last
    /// node. In this method every key string is exactly its class name, so a text search for the
    /// key also finds the class.
    /// </summary>
    static public void RegisterAIEvent()
    {
        // Runs before any key below is added, so whatever MonsterThinkingAI.RegisterAI sets up is
        // already in place when the Node_ and AI_ registrations happen.
        MonsterThinkingAI.RegisterAI();

        // The first two node keys use DefineEventPoolFactory and the next three use
        // DefineFactoryLog. The wrapper is picked line by line, so moving one type to another
        // wrapper changes only its own line.
        Logic.EventCenter.Self.RegisterEvent("Node_DefaultAINode", new Logic.DefineEventPoolFactory<Node_DefaultAINode>());
        Logic.EventCenter.Self.RegisterEvent("Node_EmptyAINode", new Logic.DefineEventPoolFactory<Node_EmptyAINode>());
        Logic.EventCenter.Self.RegisterEvent("Node_MonsterAINode", new Logic.DefineFactoryLog<Node_MonsterAINode>());
        Logic.EventCenter.Self.RegisterEvent("Node_RoleAINode", new Logic.DefineFactoryLog<Node_RoleAINode>());
        Logic.EventCenter.Self.RegisterEvent("Node_CharacterStartEnterArea", new Logic.DefineFactoryLog<Node_CharacterStartEnterArea>());

        Logic.EventCenter.Self.RegisterEvent("Node_HuntPrey", new Logic.DefineFactoryLog<Node_HuntPrey>());
        Logic.EventCenter.Self.RegisterEvent("Node_CharacterAttack", new Logic.DefineFactoryLog<Node_CharacterAttack>());

        Logic.EventCenter.Self.RegisterEvent("Node_PetAINode", new Logic.DefineFactoryLog<Node_PetAINode>());

        // These node keys, up to Node_MonsterRunAlway, use the plain DefineFactory wrapper.
        Logic.EventCenter.Self.RegisterEvent("Node_NpcDefault", new Logic.DefineFactory<Node_NpcDefault>());
        Logic.EventCenter.Self.RegisterEvent("Node_CharDefault", new Logic.DefineFactory<Node_CharDefault>());
        Logic.EventCenter.Self.RegisterEvent("Node_CharacterAuto", new Logic.DefineFactory<Node_CharacterAuto>());
		
		// Node_FakeRoleDefault
		Logic.EventCenter.Self.RegisterEvent("Node_FakeRoleDefault", new Logic.DefineFactory<Node_FakeRoleDefault>());
        Logic.EventCenter.Self.RegisterEvent("Node_MonsterRunAlway", new Logic.DefineFactory<Node_MonsterRunAlway>());

        // AI_PausingWait, AI_MoveTo and AI_HitFlyStiff are the pooled AI_ entries. The other AI_
        // keys use DefineFactoryLog or DefineFactory.
        Logic.EventCenter.Self.RegisterEvent("AI_PausingWait", new Logic.DefineEventPoolFactory<AI_PausingWait>());
        Logic.EventCenter.Self.RegisterEvent("AI_MoveTo", new Logic.DefineEventPoolFactory<AI_MoveTo>());
        Logic.EventCenter.Self.RegisterEvent("AI_JumpToTargetPath", new Logic.DefineFactoryLog<AI_JumpToTargetPath>());
        Logic.EventCenter.Self.RegisterEvent("AI_AutoMovePath", new Logic.DefineFactoryLog<AI_AutoMovePath>());
        Logic.EventCenter.Self.RegisterEvent("AI_Follow", new Logic.DefineFactoryLog<AI_Follow>());
        Logic.EventCenter.Self.RegisterEvent("AI_PetFollow", new Logic.DefineFactoryLog<AI_PetFollow>());
        Logic.EventCenter.Self.RegisterEvent("AI_SinCurveWave", new Logic.DefineFactoryLog<AI_SinCurveWave>());
        Logic.EventCenter.Self.RegisterEvent("AI_Parabola", new Logic.DefineFactoryLog<AI_Parabola>());
		Logic.EventCenter.Self.RegisterEvent("AI_HitFlyStiff", new Logic.DefineEventPoolFactory<AI_HitFlyStiff>());
        Logic.EventCenter.Self.RegisterEvent("AI_StiffMoveByOther", new Logic.DefineFactory<AI_StiffMoveByOther>());
		Logic.EventCenter.Self.RegisterEvent("AI_CaptiveStart", new Logic.DefineFactory<AI_CaptiveStart>());
        Logic.EventCenter.Self.RegisterEvent("AI_PlayAnimList", new Logic.DefineFactory<AI_PlayAnimList>());
        Logic.EventCenter.Self.RegisterEvent("AI_HuntPrey", new Logic.DefineFactory<AI_HuntPrey>());
        Logic.EventCenter.Self.RegisterEvent("AI_PetFly", new Logic.DefineFactory<AI_PetFly>());
        Logic.EventCenter.Self.RegisterEvent("AI_PetMove", new Logic.DefineFactory<AI_PetMove>());
        Logic.EventCenter.Self.RegisterEvent("AI_CheckSomeOneCloseToMe", new Logic.DefineFactory<AI_CheckSomeOneCloseToMe>());
        Logic.EventCenter.Self.RegisterEvent("AI_WaitNetReponse", new Logic.DefineFactory<AI_WaitNetReponse>());

        // The only key in this method without a Node_ or AI_ prefix, though its string still
        // matches its class name.
        Logic.EventCenter.Self.RegisterEvent("WaBaoAINode", new Logic.DefineFactory<WaBaoAINode>());
    }

    /// <summary>
    /// Registers keys for timers, UDP state notices, sounds, hit feedback, fading, talk and
    /// activity events. Despite the method name, not every key has the TM_ prefix: SC_, NPC_, MD_
    /// and unprefixed names appear as well. As in the AI method, each key here matches its class
    /// name exactly.
    /// </summary>
    static public void RegisterTimeEvent()
    {
        // Keys go in textual order, and no line in this method reads a key added above it, so
        // reordering these lines changes only the order in which EventCenter receives them.
        Logic.EventCenter.Self.RegisterEvent("SC_NotifyReceiveUDPInfo", new Logic.DefineFactory<SC_NotifyReceiveUDPInfo>());
        Logic.EventCenter.Self.RegisterEvent("TM_SkipUDPStateEvent", new Logic.DefineFactory<TM_SkipUDPStateEvent>());
        Logic.EventCenter.Self.RegisterEvent("TM_NotifyUDPInfoEvent", new Logic.DefineFactory<TM_NotifyUDPInfoEvent>());
        Logic.EventCenter.Self.RegisterEvent("TM_WaitDestory", new Logic.DefineFactory<TM_WaitDestory>());

        Logic.EventCenter.Self.RegisterEvent("TM_WaitToBeginOutShow", new Logic.DefineFactory<TM_WaitToBeginOutShow>());

        Logic.EventCenter.Self.RegisterEvent("TM_SoundWaitCloseEvent", new Logic.DefineFactory<TM_SoundWaitCloseEvent>());

        Logic.EventCenter.Self.RegisterEvent("TM_BgSoundEvent", new Logic.DefineFactory<TM_BgSoundEvent>());
        // TM_SkillCD is the only pooled entry among these first timer keys. Every neighbour from
        // SC_NotifyReceiveUDPInfo to TM_ApplyHitEffect uses DefineFactory.
        Logic.EventCenter.Self.RegisterEvent("TM_SkillCD", new Logic.DefineEventPoolFactory<TM_SkillCD>());
        Logic.EventCenter.Self.RegisterEvent("TM_WaitPlaySound", new Logic.DefineFactory<TM_WaitPlaySound>());
        Logic.EventCenter.Self.RegisterEvent("TM_HitEffectEvent", new Logic.DefineFactory<TM_HitEffectEvent>());
        Logic.EventCenter.Self.RegisterEvent("HitShakeEffect", new Logic.DefineFactory<HitShakeEffect>());
        Logic.EventCenter.Self.RegisterEvent("HitAnimScale", new Logic.DefineFactory<HitAnimScale>());
        Logic.EventCenter.Self.RegisterEvent("TM_RoleWaitToIdle", new Logic.DefineFactory<TM_RoleWaitToIdle>());
        Logic.EventCenter.Self.RegisterEvent("TM_ApplyHitEffect", new Logic.DefineFactory<TM_ApplyHitEffect>());

        // From here through MD_ModelTailManager, the TM_, NPC_ and MD_ keys all use
        // DefineEventPoolFactory.
        Logic.EventCenter.Self.RegisterEvent("TM_ObjectFadeout", new Logic.DefineEventPoolFactory<TM_ObjectFadeout>());

		Logic.EventCenter.Self.RegisterEvent("TM_SuperArmorShowEffect", new Logic.DefineEventPoolFactory<TM_SuperArmorShowEffect>());
		Logic.EventCenter.Self.RegisterEvent("TM_NpcChangeScale", new Logic.DefineEventPoolFactory<TM_NpcChangeScale>());

        Logic.EventCenter.Self.RegisterEvent("TM_MonsterSay", new Logic.DefineEventPoolFactory<TM_MonsterSay>());
        Logic.EventCenter.Self.RegisterEvent("NPC_WindowOnCloseEvent", new Logic.DefineEventPoolFactory<NPC_WindowOnCloseEvent>());

        Logic.EventCenter.Self.RegisterEvent("MD_ModelTailEvent", new Logic.DefineEventPoolFactory<MD_ModelTailEvent>());
        Logic.EventCenter.Self.RegisterEvent("MD_ModelTailManager", new Logic.DefineEventPoolFactory<MD_ModelTailManager>());

        // CollectAttackedMonstersEvent, Activity_Realm_Npc_Event and World_Boss_Npc_Event use
        // DefineFactoryLog, while World_Boss_Count_Down and TM_FakeStageTalkEvent use plain
        // DefineFactory.
        Logic.EventCenter.Self.RegisterEvent("CollectAttackedMonstersEvent", new Logic.DefineFactoryLog<CollectAttackedMonstersEvent>());

        Logic.EventCenter.Self.RegisterEvent("Activity_Realm_Npc_Event", new Logic.DefineFactoryLog<Activity_Realm_Npc_Event>());


        Logic.EventCenter.Self.RegisterEvent("World_Boss_Npc_Event", new Logic.DefineFactoryLog<World_Boss_Npc_Event>());
        Logic.EventCenter.Self.RegisterEvent("World_Boss_Count_Down", new Logic.DefineFactory<World_Boss_Count_Down>());

        Logic.EventCenter.Self.RegisterEvent("TM_FakeStageTalkEvent", new Logic.DefineFactory<TM_FakeStageTalkEvent>());
    }

    /// <summary>
    /// Adds the skill and buffer keys first through the two calls, then the text, camera, sound,
    /// Spine and UI effect keys. One call is enough for all three groups, and calling RegisterSkill
    /// or RegisterGameBuffer on their own as well runs those registrations a second time.
    /// </summary>
    static public void RegisterEffect()
    {
        // RegisterSkill runs before RegisterGameBuffer, and both finish before any effect key of
        // this method is added.
        RegisterSkill();
        RegisterGameBuffer();

        // Normal
        Logic.EventCenter.Self.RegisterEvent("UI_PaoPaoText", new Logic.DefineFactory<UI_PaoPaoText>());
        // The key is not the class name: "MonsterSayText" gets a factory for MonsterSayTextEvent,
        // so a search for the key string will not find the class declaration.
        Logic.EventCenter.Self.RegisterEvent("MonsterSayText", new Logic.DefineFactory<MonsterSayTextEvent>());
        Logic.EventCenter.Self.RegisterEvent("RoleChatTextEvent", new Logic.DefineFactory<RoleChatTextEvent>());

        // "UI_TitleAndName" is bound to UITitleAndName, which has no underscore. Effect_MoveText
        // and Object_Transparent, just below, keep their class names as keys.
        Logic.EventCenter.Self.RegisterEvent("UI_TitleAndName", new Logic.DefineFactory<UITitleAndName>());
        Logic.EventCenter.Self.RegisterEvent("Effect_MoveText", new Logic.DefineFactory<Effect_MoveText>());
        Logic.EventCenter.Self.RegisterEvent("Object_Transparent", new Logic.DefineFactory<Object_Transparent>());
        //Skill->Effect
        Logic.EventCenter.Self.RegisterEvent("Effect_ShakeCamera", new Logic.DefineFactory<Effect_ShakeCamera>());


        // BaseEffect and Effect are separate keys with separate factories, and each key is bound
        // only to its own class.
        Logic.EventCenter.Self.RegisterEvent("BaseEffect", new Logic.DefineFactory<BaseEffect>());
        Logic.EventCenter.Self.RegisterEvent("Effect", new Logic.DefineFactory<Effect>());
        Logic.EventCenter.Self.RegisterEvent("ImageEffect", new Logic.DefineFactory<ImageEffect>());
        Logic.EventCenter.Self.RegisterEvent("SoundEffect", new Logic.DefineFactory<SoundEffect>());

        // These keys drop the Effect suffix: "Spine" maps to SpineEffect and "ScreenSpine" maps to
        // ScreenSpineEffect.
        Logic.EventCenter.Self.RegisterEvent("Spine", new Logic.DefineFactory<SpineEffect>());
		Logic.EventCenter.Self.RegisterEvent("ScreenSpine", new Logic.DefineFactory<ScreenSpineEffect>());
	
		// UIEffect is the last key that RegisterEffect adds, after everything from both nested
		// calls.
		Logic.EventCenter.Self.RegisterEvent("UIEffect", new Logic.DefineFactory<UIEffect>());
    }
	
	/// <summary>
	/// Registers the buffer, abnormal-state, alteration and immunity keys, and every one of them
	/// uses DefineFactoryLog. RegisterEffect also calls this method, so these keys are added
	/// whenever that method runs.
	/// </summary>
	static public void RegisterGameBuffer()
	{
			// GameBuffer
		Logic.EventCenter.Self.RegisterEvent("GameBuffer", new Logic.DefineFactoryLog<GameBuffer>());
		Logic.EventCenter.Self.RegisterEvent("ValueBuffer", new Logic.DefineFactoryLog<ValueBuffer>());
		Logic.EventCenter.Self.RegisterEvent("HealingBuffer", new Logic.DefineFactoryLog<HealingBuffer>());
		Logic.EventCenter.Self.RegisterEvent("DiseasesBuffer", new Logic.DefineFactoryLog<DiseasesBuffer>());
		Logic.EventCenter.Self.RegisterEvent("DevourBuffer", new Logic.DefineFactoryLog<DevourBuffer>());

		Logic.EventCenter.Self.RegisterEvent("ChangeModelBuffer", new Logic.DefineFactoryLog<ChangeModelBuffer>());

		Logic.EventCenter.Self.RegisterEvent("TransformBuffer", new Logic.DefineFactoryLog<TransformBuffer>());
		// "AbnormalState" is bound to AbnormalStateBuffer, with the Buffer suffix left off the
		// key. The ABState keys below do match their class names.
		Logic.EventCenter.Self.RegisterEvent("AbnormalState", new Logic.DefineFactoryLog<AbnormalStateBuffer >());


		// Seven ABState keys follow, one for each state class.
		Logic.EventCenter.Self.RegisterEvent("ABStateBleed", new Logic.DefineFactoryLog<ABStateBleed>());
		Logic.EventCenter.Self.RegisterEvent("ABStateBurn", new Logic.DefineFactoryLog<ABStateBurn>());
		Logic.EventCenter.Self.RegisterEvent("ABStateElectric", new Logic.DefineFactoryLog<ABStateElectric>());
		Logic.EventCenter.Self.RegisterEvent("ABStateFrozen", new Logic.DefineFactoryLog<ABStateFrozen>());
		Logic.EventCenter.Self.RegisterEvent("ABStateDizziness", new Logic.DefineFactoryLog<ABStateDizziness>());
		Logic.EventCenter.Self.RegisterEvent("ABStateWeakness", new Logic.DefineFactoryLog<ABStateWeakness>());
		Logic.EventCenter.Self.RegisterEvent("ABStatePoison", new Logic.DefineFactoryLog<ABStatePoison>());

		// Each Alter key pairs with a class of the same name. The extra space inside some generic
		// brackets makes no difference in C#.
		Logic.EventCenter.Self.RegisterEvent("AttackAddDamageAlter", new Logic.DefineFactoryLog<AttackAddDamageAlter >());
		Logic.EventCenter.Self.RegisterEvent("AbnormalStateAlter", new Logic.DefineFactoryLog<AbnormalStateAlter>());
		Logic.EventCenter.Self.RegisterEvent("TargetAlter", new Logic.DefineFactoryLog<TargetAlter >());
		Logic.EventCenter.Self.RegisterEvent("SelfHpAlter", new Logic.DefineFactoryLog<SelfHpAlter >());

		Logic.EventCenter.Self.RegisterEvent("ShieldBuff", new Logic.DefineFactoryLog<ShieldBuff>());
		Logic.EventCenter.Self.RegisterEvent("AttackRebound", new Logic.DefineFactoryLog<AttackRebound>());
		Logic.EventCenter.Self.RegisterEvent("HeadKillAlter", new Logic.DefineFactoryLog<HeadKillAlter>());
		Logic.EventCenter.Self.RegisterEvent("TargetHpAlter", new Logic.DefineFactoryLog<TargetHpAlter>());
		Logic.EventCenter.Self.RegisterEvent("SelfHpDamageAlter", new Logic.DefineFactoryLog<SelfHpDamageAlter>());
		Logic.EventCenter.Self.RegisterEvent("WeaknessABStateAlter", new Logic.DefineFactoryLog<WeaknessABStateAlter>());
		Logic.EventCenter.Self.RegisterEvent("AttackHintAlter", new Logic.DefineFactoryLog<AttackHintAlter>());
		Logic.EventCenter.Self.RegisterEvent("SkillDamageAlter", new Logic.DefineFactoryLog<SkillDamageAlter>());
		Logic.EventCenter.Self.RegisterEvent("SkillCDAlter", new Logic.DefineFactoryLog<SkillCDAlter>());
		Logic.EventCenter.Self.RegisterEvent("ABStateKeepTimeAlter", new Logic.DefineFactoryLog<ABStateKeepTimeAlter>());

		Logic.EventCenter.Self.RegisterEvent("ModleSclaBuff", new Logic.DefineFactoryLog<ModleSclaBuff>());

		Logic.EventCenter.Self.RegisterEvent("CampChangeBuff", new Logic.DefineFactoryLog<CampChangeBuff>());
		
		Logic.EventCenter.Self.RegisterEvent("EliteGlory", new Logic.DefineFactoryLog<EliteGlory>());
		// BufferTriggerBuffer and SkillTriggerBuffer are separate keys, each bound to its own
		// class in this buffer group.
		Logic.EventCenter.Self.RegisterEvent("BufferTriggerBuffer", new Logic.DefineFactoryLog<BufferTriggerBuffer>());
	
		Logic.EventCenter.Self.RegisterEvent("SkillTriggerBuffer", new Logic.DefineFactoryLog<SkillTriggerBuffer>());
		
		// The group ends with WuDiAffectBuff, SuperArmorAffectBuff and ControlImmunity, all with
		// DefineFactoryLog like the rest of the method.
		Logic.EventCenter.Self.RegisterEvent("WuDiAffectBuff", new Logic.DefineFactoryLog<WuDiAffectBuff>());
		Logic.EventCenter.Self.RegisterEvent("SuperArmorAffectBuff", new Logic.DefineFactoryLog<SuperArmorAffectBuff>());
		Logic.EventCenter.Self.RegisterEvent("ControlImmunity", new Logic.DefineFactoryLog<ControlImmunity>());
	}

    /// <summary>
    /// Registers skill classes, their parts and their projectile types, using all three factory
    /// wrappers. Several keys here drop or change part of the class name, so a key cannot be
    /// assumed to equal its type name.
    /// </summary>
    static public void RegisterSkill()
    {
        // Skill part
        Logic.EventCenter.Self.RegisterEvent("Skill", new Logic.DefineFactory<BaseSkill>());
		// FlySkill keeps its class name as its key. The base skill above it, however, is
		// registered as "Skill" for the class BaseSkill.
		Logic.EventCenter.Self.RegisterEvent("FlySkill",new Logic.DefineFactory<FlySkill>());

        // "RandAttack" is bound to RandAttackSkill. The next three keys match their classes and
        // use DefineFactoryLog.
        Logic.EventCenter.Self.RegisterEvent("RandAttack", new Logic.DefineFactory<RandAttackSkill>());
        Logic.EventCenter.Self.RegisterEvent("RandAllSkill", new Logic.DefineFactoryLog<RandAllSkill>());
        Logic.EventCenter.Self.RegisterEvent("AOESkill", new Logic.DefineFactoryLog<AOESkill >());
        Logic.EventCenter.Self.RegisterEvent("LurkerSkill", new Logic.DefineFactoryLog<LurkerSkill >());

        Logic.EventCenter.Self.RegisterEvent("TwisterSkill", new Logic.DefineFactoryLog<TwisterSkill>());
        Logic.EventCenter.Self.RegisterEvent("ThreeBulletSkill", new Logic.DefineFactoryLog<ThreeBulletSkill>());

        // "Summon" is bound to SummonSkill, while "AttackSkill" is bound to the class Attack. In
        // the first the key drops the Skill suffix, and in the second the key adds it.
        Logic.EventCenter.Self.RegisterEvent("Summon", new Logic.DefineFactoryLog<SummonSkill>());
        Logic.EventCenter.Self.RegisterEvent("AttackSkill", new Logic.DefineFactoryLog<Attack>());

        // The part keys from here to JianWuLastPart use DefineEventPoolFactory, except
        // MoveFlyStiffTool, PlayMovePart, MoveBackPart and MoveBackTool, which use
        // DefineFactoryLog.
        Logic.EventCenter.Self.RegisterEvent("SkillPart", new Logic.DefineEventPoolFactory<SkillPart>());
        Logic.EventCenter.Self.RegisterEvent("ChargePart", new Logic.DefineEventPoolFactory<ChargePart>());
        Logic.EventCenter.Self.RegisterEvent("ChargeLastPart", new Logic.DefineEventPoolFactory<SkillPart>());
        Logic.EventCenter.Self.RegisterEvent("DevourStartPart", new Logic.DefineEventPoolFactory<DevourStartPart>());
        Logic.EventCenter.Self.RegisterEvent("DevourPart", new Logic.DefineEventPoolFactory<DevourPart>());
        Logic.EventCenter.Self.RegisterEvent("SuckBloodPart", new Logic.DefineEventPoolFactory<SuckBloodPart>());
        Logic.EventCenter.Self.RegisterEvent("JumpPart", new Logic.DefineEventPoolFactory<JumpPart>());
        Logic.EventCenter.Self.RegisterEvent("DropPart", new Logic.DefineEventPoolFactory<DropPart>());
        Logic.EventCenter.Self.RegisterEvent("MovePart", new Logic.DefineEventPoolFactory<MovePart>());
        Logic.EventCenter.Self.RegisterEvent("MoveFlyStiffTool", new Logic.DefineFactoryLog<MoveFlyStiffTool>());
        Logic.EventCenter.Self.RegisterEvent("PlayMovePart", new Logic.DefineFactoryLog<PlayMovePart>());
        Logic.EventCenter.Self.RegisterEvent("MoveBackPart", new Logic.DefineFactoryLog<MoveBackPart>());
        Logic.EventCenter.Self.RegisterEvent("MoveBackTool", new Logic.DefineFactoryLog<MoveBackTool >());
        Logic.EventCenter.Self.RegisterEvent("JianWuFirst", new Logic.DefineEventPoolFactory<JianWuFirst >());
        Logic.EventCenter.Self.RegisterEvent("JianWuLastPart", new Logic.DefineEventPoolFactory<JianWuLastPart >());

        // Every bullet and part key in this block is pooled. "BulletPart" is the only one whose
        // class name differs: it is bound to BulletSkillPart.
        Logic.EventCenter.Self.RegisterEvent("AOESkillPart", new Logic.DefineEventPoolFactory<AOESkillPart >());
        Logic.EventCenter.Self.RegisterEvent("AOESkillPartEx", new Logic.DefineEventPoolFactory<AOESkillPartEx>());
        Logic.EventCenter.Self.RegisterEvent("AOESkillPartEx_2", new Logic.DefineEventPoolFactory<AOESkillPartEx_2>());
        Logic.EventCenter.Self.RegisterEvent("BulletPart", new Logic.DefineEventPoolFactory<BulletSkillPart >());
        Logic.EventCenter.Self.RegisterEvent("Bullet", new Logic.DefineEventPoolFactory<Bullet >());
        Logic.EventCenter.Self.RegisterEvent("CircleBullet", new Logic.DefineEventPoolFactory<CircleBullet >());
        Logic.EventCenter.Self.RegisterEvent("ParabolaBulletPart", new Logic.DefineEventPoolFactory<ParabolaBulletPart >());
        Logic.EventCenter.Self.RegisterEvent("ParabolaBullet", new Logic.DefineEventPoolFactory<ParabolaBullet >());
        Logic.EventCenter.Self.RegisterEvent("LineBulletPart", new Logic.DefineEventPoolFactory<LineBulletPart >());
        Logic.EventCenter.Self.RegisterEvent("MortarBullet", new Logic.DefineEventPoolFactory<MortarBullet >());
        Logic.EventCenter.Self.RegisterEvent("MortarPart", new Logic.DefineEventPoolFactory<MortarPart >());

        // DevourSkillPart through HoverPart use DefineFactoryLog, and the BlackHole keys after
        // them go back to DefineEventPoolFactory.
        Logic.EventCenter.Self.RegisterEvent("DevourSkillPart", new Logic.DefineFactoryLog<DevourSkillPart >());
        Logic.EventCenter.Self.RegisterEvent("DevourMonsterPart", new Logic.DefineFactoryLog<DevourMonsterPart >());
        Logic.EventCenter.Self.RegisterEvent("HellFireSkillPart", new Logic.DefineFactoryLog<HellFireSkillPart >());
        Logic.EventCenter.Self.RegisterEvent("HoverPart", new Logic.DefineFactoryLog<HoverPart >());
        // BlackHoleSkill and its four numbered start parts each get their own key, and the number
        // is part of both the key and the class name.
        Logic.EventCenter.Self.RegisterEvent("BlackHoleSkill", new Logic.DefineEventPoolFactory<BlackHoleSkill >());
        Logic.EventCenter.Self.RegisterEvent("BlackHoleStartPart_1", new Logic.DefineEventPoolFactory<BlackHoleStartPart_1 >());
        Logic.EventCenter.Self.RegisterEvent("BlackHoleStartPart_2", new Logic.DefineEventPoolFactory<BlackHoleStartPart_2 >());
        Logic.EventCenter.Self.RegisterEvent("BlackHoleStartPart_3", new Logic.DefineEventPoolFactory<BlackHoleStartPart_3 >());
        Logic.EventCenter.Self.RegisterEvent("BlackHoleStartPart_4", new Logic.DefineEventPoolFactory<BlackHoleStartPart_4 >());

        // The combination, devour and cyclone skill keys in this block are all pooled.
        Logic.EventCenter.Self.RegisterEvent("CombinationSkill", new Logic.DefineEventPoolFactory<CombinationSkill >());
        Logic.EventCenter.Self.RegisterEvent("DevourSkill", new Logic.DefineEventPoolFactory<DevourSkill >());
        Logic.EventCenter.Self.RegisterEvent("DevourAidsSkill", new Logic.DefineEventPoolFactory<DevourAidsSkill >());
        Logic.EventCenter.Self.RegisterEvent("CycloneSkill", new Logic.DefineEventPoolFactory<CycloneSkill >());
        Logic.EventCenter.Self.RegisterEvent("AttackCombinationSkill", new Logic.DefineEventPoolFactory<AttackCombinationSkill>());
        Logic.EventCenter.Self.RegisterEvent("JumpCombinationSkill", new Logic.DefineEventPoolFactory<JumpCombinationSkill>());


        // From RollingSkillPart to PushSkill, every key uses DefineFactoryLog.
        Logic.EventCenter.Self.RegisterEvent("RollingSkillPart", new Logic.DefineFactoryLog<RollingSkillPart>());

        Logic.EventCenter.Self.RegisterEvent("BombSkill", new Logic.DefineFactoryLog<BombSkill>());
        Logic.EventCenter.Self.RegisterEvent("BombSkillPart", new Logic.DefineFactoryLog<BombSkillPart >());
        Logic.EventCenter.Self.RegisterEvent("SameCampTargetSkill", new Logic.DefineFactoryLog<SameCampTargetSkill >());
        Logic.EventCenter.Self.RegisterEvent("SelfTargetOnlySkill", new Logic.DefineFactoryLog<SelfTargetOnlySkill >());
        
        Logic.EventCenter.Self.RegisterEvent("GrabSkillPart", new Logic.DefineFactoryLog<GrabSkillPart>());
        // "PushSkill" is bound to PushSkillPart, a part class, even though the key names a skill.
        Logic.EventCenter.Self.RegisterEvent("PushSkill", new Logic.DefineFactoryLog<PushSkillPart >());
        
        // The four Assault keys close the method, and all of them use DefineEventPoolFactory.
        Logic.EventCenter.Self.RegisterEvent("AssaultWindSkill", new Logic.DefineEventPoolFactory<AssaultWindSkill>());
        Logic.EventCenter.Self.RegisterEvent("AssaultStartPart", new Logic.DefineEventPoolFactory<AssaultStartPart >());
        Logic.EventCenter.Self.RegisterEvent("AssaultWindPart", new Logic.DefineEventPoolFactory<AssaultWindPart>());
        Logic.EventCenter.Self.RegisterEvent("AssaultWindMoveTool", new Logic.DefineEventPoolFactory<AssaultWindMoveTool>());
    }
}
