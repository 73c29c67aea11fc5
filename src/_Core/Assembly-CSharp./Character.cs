/*
 * The player-controlled character: a RoleObject subclass that registers itself as the static Self,
 * builds affect buffers from equipment, suits, active pets and learned talents, and turns input
 * into movement, jumps and skills. Movement, move-state changes and skill starts are mirrored to
 * the server as net events, each picking its UDP event name when UseUDPSend reports mbUDPReadyOK.
 * Static area bounds, the area lock and the auto-battle flag are shared by all instances and read
 * by SetPosition, InAreaRange and SendMoveState. InitData resets per-session state, while Start
 * attaches the camera, rebuilds buffs outside towns and begins monster collection in stage scenes.
 * The scene type (town, arena town, PVP, stage) switches behaviour in many methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 主角
/// </summary>
public class Character : RoleObject
{
    /// <summary>
    /// Sets camp 1000, turns auto battle off and caches the three jump clips that Jump and
    /// OnJumpFinish play.
    /// </summary>
    public Character()
    {
        // Self is overwritten by every new Character; Attack and StartAI go through it rather than
        // through this.
        Self = this;

        SetCamp(1000);

        msNowAutoBattle = false;

        // Auto battle was just switched off, so an open battle window must redraw its auto-battle
        // button to match.
        CommonBattleWindow wnd = UI.GetWindow("CommonBattleWindow") as CommonBattleWindow;
        if (wnd != null && wnd.IsOpen())
        {
            wnd.UpdateAutoBattleButton();
        }

        // Each clip is checked for null before it is played, so a clip that fails to load only
        // silences that sound.
        mJumpClip1 = SoundManager.GetClip("Sound/Char/jump_start", string.Empty);
        mJumpClip2 = SoundManager.GetClip("Sound/Char/jump_start2", string.Empty);
        mJumpEndClip = SoundManager.GetClip("Sound/Char/jump_end", string.Empty);
    }


    /// <summary>
    /// Every move, sync and skill request calls this to choose between the UDP event name and the
    /// regular one.
    /// </summary>
    public static bool UseUDPSend()
    {
        return mbUDPReadyOK;
    }

    /// <summary>
    /// With the area lock off, every position counts as inside. The bounds are exclusive: with
    /// mAreaMin.x 0 and mAreaMax.x 1000, x = 0 and x = 1000 are outside and x = 500 is inside.
    /// </summary>
    public static bool InAreaRange(Vector3 pos)
    {
        if (!mbLockAreaRange)
        {
            return true;
        }
        return pos.x > mAreaMin.x && pos.x < mAreaMax.x && pos.y > mAreaMin.y && pos.y < mAreaMax.y;
    }

    public static int HadSucceedTask(string taskName)
    {
        LOG.logError("HadSucceedTask is not use");
        return 0;
    }

    public static void AddTaskSucceedCount(string taskName)
    {

    }

    /// <summary>
    /// Puts the character back into a fresh state. It finishes lingering effects and events,
    /// restores full HP from attribute data, clears buffs and followers, rebuilds the title, troop
    /// marks and VIP display, and clears movement blocks.
    /// </summary>
    public void InitData()
    {
        // The enter-area event is static and shared, so it is finished here, but the field is not
        // cleared.
        if (msEnterAreaEvent != null)
        {
            msEnterAreaEvent.Finish();
        }

        StopAI();

        mbLockAreaRange = false;
        mbSuperArmor = false;
        mDied = false;
        mShouldBeAlert = false;
        mForceHoldMove = false;
        if (mHpWarnEffect != null)
        {
            mHpWarnEffect.Finish();
        }
        mHpWarnEffect = null;

        // Max HP has to be set first so that GetMaxHp already returns the new value when current
        // HP is filled.
        SetMaxHp(mAttributeData.mMaxHp);
        SetHp(GetMaxHp());

        SetVisible(true);

        ClearAllBuffers();

        SetArea(0);

        SetMoveSpeed(mAttributeData.mMoveSpeed);

        ObjSpineAnimation spineAnimation = mAnim as ObjSpineAnimation;
        if (spineAnimation != null)
        {
            // Spine models are forced to face right, and the SetDirection(1f) call below keeps the
            // facing vector consistent with that.
            mbRight = true;
            if (spineAnimation.mAnimator == null)
            {
                spineAnimation.InitAnim(this);
            }
        }
        SetDirection(1f);

        mFollowerObjList.Clear();

        // The old title object is finished and dropped so that ShowTitleAndName creates a new one
        // with the current level and name.
        if (mTitleAndName != null)
        {
            mTitleAndName.Finish();
            mTitleAndName = null;
        }

        mTitleData = CharacterGameData.Self.mRoleTitleData;

        msNowAutoBattle = false;

        mChatTextEvent = null;

        mTempTotalDamage = 0;
		
		ShowTitleAndName();

        // Captain logo and team tag are shown only while the character belongs to a troop.
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            ShowCaptainLogo(CharacterGameData.Self.mRoleTroopData.mbIsLeader);

            ShowTeamTag(CharacterGameData.Self.mRoleTroopData.mTroopData.mTroopIndex);
        }

        mVipLevel = CharacterGameData.Self.mRoleBaseData.mVipLevel;

        ShowVipLevel();

        // Clears obstacle blocks and the hold state so a new session does not start pinned against
        // an old obstacle.
        ResetBlockState();

        if (mDeadEffect != null)
        {
            mDeadEffect.Finish();
        }
        mDeadEffect = null;

        SetVisible(true);

        SetVisibleRender(true);

        StopExpression(mExpressionID);
    }

    public override int HitFlyFinishSkill()
    {
        // Returns 4120 only when the current scene is a PVPScene, and 0 in every other scene.
        return (GameScene.Self as PVPScene != null) ? 4120 : 0;
    }

    public override void SetReceievedData(NiceData data)
    {
        // Reads the ground and air attack skill ids first, then attributes. Speed is reapplied
        // when the attribute speed changed or the live speed disagrees with it, e.g. saved 300 and
        // received 320 leads to SetMoveSpeed(320).
        base.SetReceievedData(data);
        mAttackSkill = (int)data["ATTACK_SKILL"];
        mJumpAttackSkill = (int)data["ATTACK_JUM_SKILL"];

        int saveSpeed = mAttributeData.mMoveSpeed;
        UpdateAttributeData(data);
        if (saveSpeed != mAttributeData.mMoveSpeed || GetMoveSpeed() != mAttributeData.mMoveSpeed)
        {
            SetMoveSpeed(mAttributeData.mMoveSpeed);
        }

    }

    // 角色出生相关信息随着具体地图而确定
    public override void InitPosition(Vector3 pos)
    {
        base.InitPosition(pos);

        // 设置主摄像机主角
        GameObject mainCamera = Camera.main.gameObject;
        // Needs a camera tagged MainCamera, because Camera.main is null without one. The track
        // script is attached and its camera and move positions are reset before the sorting order
        // is refreshed.
        CameraTrack trackScript = mainCamera.GetComponent<CameraTrack>();
        if (trackScript != null)
        {
            trackScript.AttachToCharater();
            trackScript.InitCameraPostition();
            trackScript.InitMoveObjPos();
        }

        OrderInLayer();
    }

    // 游戏开始前的初始化(角色)
    public override void Start()
    {
        // Positions the character only once a scene exists. Buffs are cleared and then rebuilt
        // only outside towns, so in towns the character has no equipment, pet or talent buffs.
        // Monster collection starts only in stage scenes.
        if (GameScene.Self != null)
        {
            this.InitPosition(GetPosition());
        }

        base.Start();

        ClearAllBuffers();
        if (GameScene.Self as TownScene == null)
        {
            InitAffectBuff();
        }

        ShowEquipEffect();
        
        StartCollectAttactMonsters();


        PlayExpression(100);
    }

    /// <summary>
    /// Finishes and removes every affect buffer whose mEquipId is nonzero, which covers single-item
    /// buffs and suit-group buffs tagged with a nonzero group id. Removals are staged in mTempList
    /// because removing from mAffectList inside its own foreach would throw.
    /// </summary>
    public void ClearEquipAffectBuff()
    {
        mTempList.Clear();
        foreach (AffectBuffer buff in mAffectList)
        {
            if (buff.mEquipId != 0)
            {
                buff.Finish();
                mTempList.Add(buff);
            }
        }
        foreach (AffectBuffer buff in mTempList)
        {
            mAffectList.Remove(buff);
        }
    }
    
    public void FrushEquipGroupAffectBuff(int suitGroupID, int suitCount)
    {
        // Looks up the suit record. A missing group is logged and skipped without affecting the
        // other groups.
        DataTable.DataRecord r = DataCenter.mEquipGroup.GetRecord(suitGroupID);
        
        if (r == null)
        {
            Debug.LogError(String.Format("Equip Group [{0}] Not Found in Config!!!", suitGroupID));
            return;
        }

        // Checks activation tiers 1 to 5 of the suit, where a threshold of 0 marks an unused tier.
        // For suitCount 3 with thresholds 2 and 4, only tier 1 is active.
        for (int i = 1; i < 6; i++)
        {
            int difNum = (int)r["ACTIVE_NUM_" + i.ToString()];
            if (difNum == 0)
            {
                continue;
            }
            if (suitCount >= difNum)
            {
                int type = (int)r["ATTR_TYPE_" + i.ToString()];

                // Only attribute type 75 produces a buffer here. Other tier types are skipped.
                if (type != 75)
                {
                    continue;
                }

                // ATTR_NUM is read as a float and truncated to a buffer index; non-positive values
                // create nothing.
                float bufferIndex = (float)r["ATTR_NUM_" + i.ToString()];
                if (bufferIndex > 0)
                {
                    AffectBuffer buffer = GameBuffer.CreateBuffer((int)bufferIndex, 0) as AffectBuffer; // bufferadd
                    if (buffer != null)
                    {
                        // Owner, tag and flag are set before DoEvent so the buffer applies to this
                        // character. mEquipId holds the group id, which ClearEquipAffectBuff
                        // relies on.
                        buffer.mOwner = this;
                        buffer.mEquipId = suitGroupID;
                        buffer.IsEquipAttriBuff = true;

                        buffer.DoEvent();

                        mAffectList.Add(buffer);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Existing buffers are not cleared here, because InitAffectBuff clears them first. For each
    /// equipped item, the main ATTR slot, four EXTRA_ATTR slots and five WEAPON_ATTR slots are
    /// scanned. Each slot of type 75 with a positive number spawns a buffer tagged with the item
    /// index. Suit bonuses are added afterwards.
    /// </summary>
    public void FrushEquipAffectBuff()
    {
        mGroupTempData.Clear();
        // Maps each suit group id to its equipped items. The list length is the piece count that
        // sets the active suit tiers.
        Dictionary<int, List<EquipData>> groups = RoleEquipData.GetEquipGroups(CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList);
        foreach (EquipData equip in CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList)
        {
            int equipIndex = equip.mIndex;

            int type = (int)DataCenter.mEquipConfig.GetData(equipIndex, "ATTR_TYPE");
            if (type == 75)
            {
                int bufferIndex = (int)DataCenter.mEquipConfig.GetData(equipIndex, "ATTR_NUM");
                if (bufferIndex > 0)
                {
                    AffectBuffer buffer = GameBuffer.CreateBuffer(bufferIndex, 0) as AffectBuffer; // bufferadd
                    if (buffer != null)
                    {
                        buffer.mOwner = this;
                        buffer.mEquipId = equipIndex;
                        buffer.IsEquipAttriBuff = true;

                        buffer.DoEvent();

                        mAffectList.Add(buffer);
                    }
                }
            }

            // The extra slots run from 1 to 4 inclusive and are read in the same way as the main
            // attribute slot.
            for (int i = 1; i <= 4; i++)
            {
                int type2 = (int)DataCenter.mEquipConfig.GetData(equipIndex, "EXTRA_ATTR_" + i);
                if (type2 == 75)
                {
                    int bufferIndex = (int)DataCenter.mEquipConfig.GetData(equipIndex, "EXTRA_ATTR_NUM_" + i);
                    if (bufferIndex > 0)
                    {
                        AffectBuffer buffer = GameBuffer.CreateBuffer(bufferIndex, 0) as AffectBuffer; // bufferadd
                        if (buffer != null)
                        {
                            buffer.mOwner = this;
                            buffer.mEquipId = equipIndex;
                            buffer.IsEquipAttriBuff = true;

                            buffer.DoEvent();

                            mAffectList.Add(buffer);
                        }
                     }
                }
            }

            // The weapon slots run from 1 to 5 inclusive.
            for (int i = 1; i <= 5; i++)
            {
                int type2 = (int)DataCenter.mEquipConfig.GetData(equipIndex, "WEAPON_ATTR_" + i);
                if (type2 == 75)
                {
                    int bufferIndex = (int)DataCenter.mEquipConfig.GetData(equipIndex, "WEAPON_ATTR_NUM_" + i);
                    if (bufferIndex > 0)
                    {
                        AffectBuffer buffer = GameBuffer.CreateBuffer(bufferIndex, 0) as AffectBuffer; // bufferadd
                        if (buffer != null)
                        {
                            buffer.mOwner = this;
                            buffer.mEquipId = equipIndex;
                            buffer.IsEquipAttriBuff = true;

                            buffer.DoEvent();

                            mAffectList.Add(buffer);
                        }
                    }
                }
            }

           
        }

        // Suit tiers are added after all per-item buffers, once for each group present among the
        // equipped items.
        foreach (var pair in groups)
        {
            FrushEquipGroupAffectBuff(pair.Key, pair.Value.Count);
        }
    }

    public void FlushPetSkillEffect()
    { 
        // Returns early if no pet data or pet list exists. Only pets marked mbUsing contribute.
        if (null == CharacterGameData.Self.mRolePetData || null == CharacterGameData.Self.mRolePetData.mRolePetList)
	    {
		    return;
        }
        foreach (PetData pet in CharacterGameData.Self.mRolePetData.mRolePetList)
	    {
            if (!pet.mbUsing)
            {
                continue;
            }
            // mSkillList and mSkillLevelLsit are read as parallel lists with the same index, so
            // each skill's level sits at its own position.
            for (int skillIndex = 0; skillIndex < pet.mSkillList.Count; skillIndex++)
            {
                int geniusId = pet.mSkillList[skillIndex];
                int level = pet.mSkillLevelLsit[skillIndex];
                if (level <= 0)
                {//未学习
                    continue;
                }

                DataTable.DataRecord r = DataCenter.mGeniusConfig.GetRecord(geniusId);
                if (r == null)
                {
                    continue;
                }

                // Skills whose genius record is missing or has no positive BUFFER_ID are skipped.
                // The buffer carries the genius id and the learned level instead of an equip id.
                int buffId = (int)r["BUFFER_ID"];
                if (buffId <= 0)
                {
                    continue;
                }

                AffectBuffer buffer = GameBuffer.CreateBuffer(buffId, 0) as AffectBuffer;
                if (buffer == null)
                { 
                    continue;
                }
                buffer.mOwner = this;
                buffer.mGeniusId = geniusId;
                buffer.IsEquipAttriBuff = true;
                buffer.mLevel = level;
                

                buffer.DoEvent();

                mAffectList.Add(buffer);
            }
	    }
    }

    public void FrushGeniusAffectBuff()
    {
        // Only learned, non-null talents contribute. The buffer id comes from the BUFF_ID column,
        // and any buffer that is not a DamageAlter is skipped.
        if (null == CharacterGameData.Self.mRoleTalentData || null == CharacterGameData.Self.mRoleTalentData.mCharTalentDataList)
	    {
		    return;
        }
        foreach (TalentData talent in CharacterGameData.Self.mRoleTalentData.mCharTalentDataList)
	    {
            if (null == talent || !talent.IsLearned())
            {
                continue;
            }
            int geniusId = talent.mID;

            int buffId = (int)DataCenter.mGeniusConfig.GetData(geniusId, "BUFF_ID");
            if (buffId <= 0)
            {
                continue;
            }
            DamageAlter modifier = GameBuffer.CreateBuffer(buffId, 0) as DamageAlter;
            if (modifier != null)
            {
                modifier.mOwner = this;
                modifier.mGeniusId = geniusId;
                modifier.IsEquipAttriBuff = true;
                // The talent's level is copied onto the modifier before DoEvent, so the effect is
                // applied at that level.
                modifier.mLevel = talent.mLevel;
                

                modifier.DoEvent();

                mAffectList.Add(modifier as AffectBuffer);
            }
	    }
    }

    public override void InitAffectBuff()
    {
        // Clears the list first so repeated calls do not stack buffers, then adds buffers in a
        // fixed order: equipment with suits, then pets, then talents.
        mAffectList.Clear();
        FrushEquipAffectBuff();

        FlushPetSkillEffect();//宠物技能
        FrushGeniusAffectBuff();//角色天赋
    }

    public override void OnInitModelObject()
    {
        // Reads move speed from the CharBase table for this config index and falls back to 10 when
        // it is zero or negative, before base initialisation uses it.
        mMoveSpeed = (float)TableManager.GetData("CharBase", mConfigIndex, "MOVE_SPEED"); // 移动速度
        if (mMoveSpeed <= 0)
        {
            mMoveSpeed = 10f;
        }
        base.OnInitModelObject();
    }

    public override void OnStartSuperArmor()
    {
    }

    public override void OnTriggerProp(GameObject stageProp)
    {
        // Forwards a prop collider's enter to its StageObject owner. Colliders without
        // ActiveColliderEvent or without an owner, and owners that are not StageObjects, are
        // ignored.
        ActiveColliderEvent e = stageProp.GetComponent<ActiveColliderEvent>();
        if (e != null && e.mOwner != null)
        {
            StageObject prop = e.mOwner as StageObject;
            if (prop != null)
            {
                prop.OnTrigger();
            }
        }
    }

    public override void OnTriggerExitProp(GameObject stageProp)
    {
        // Same lookup as OnTriggerProp, but it forwards the exit.
        ActiveColliderEvent e = stageProp.GetComponent<ActiveColliderEvent>();
        if (e != null && e.mOwner != null)
        {
            StageObject prop = e.mOwner as StageObject;
            if (prop != null)
            {
                prop.OnTriggerExit();
            }
        }
    }

    public override bool ChangeAction(ActionState moveState)
    {
        // Refuses a third jump, since mJumpCount reaches 2 after a double jump, a jump attack or a
        // drop. The scene then decides whether the state is allowed.
        if (moveState == ActionState.eJump && mJumpCount >= 2)
        {
            return false;
        }
        if (GameScene.Self.AllowState(moveState))
        {
            if (base.ChangeAction(moveState))
            {
                // Every accepted state except idle is reported to the server.
                if (moveState != ActionState.eIdle)
                {
                    SendMoveState(moveState);
                }

                return true;
            }
        }

        return false;
    }

    // 更新角色移动(主城)
    public bool UpdateTownMove(ref Vector3 moveDir, bool bImm)
    {
        // Town movement starts a step only when no move is running, unless bImm forces it.
        // Vertical input is scaled to 60% before the 175 step, so dir (1,1) targets an offset of
        // (175,105). moveDir is passed by ref, so the caller sees the scaled y. The method returns
        // true only when a move actually started.
        if (!IsMoving() || bImm)
        {            
            moveDir.y *= 0.6f;
            Vector3 targetPos = GetPosition() + moveDir * sStepLength;
            MoveTo(targetPos, null, null);
            if (IsMoving())
            {
                PlayEffect(902);
                // 面向目标位置
                SetDirection(moveDir.x);

                // 发送移动协议
                Logic.tEvent netEvent = null;
                if (UseUDPSend())
                {
                    netEvent = Net.gNetEventCenter.StartEvent("CS_ActiveMoveUDP");
                }
                else
                {
                    netEvent = Net.gNetEventCenter.StartEvent("CS_ActiveMove");
                }
                // Slots 4 and 5 carry the target, 0 the id, 1 and 2 the current position, and 3
                // the current walk path id, or 0 off a path.
                netEvent.set(4, targetPos.x);
                netEvent.set(5, targetPos.y);

                netEvent.set(0, GetID());
                netEvent.set(1, GetPosition().x);
                netEvent.set(2, GetPosition().y);
                netEvent.set(3, mWalkGround != null ? mWalkGround.mWalkPath.mID : 0);
                netEvent.Start();

                return true;
            }            
        }

        return false;
    }

    // 更新角色移动(战斗)
    public void UpdateMoveInBattle(ref Vector3 dir, bool bImm)
    {
        // Battle movement is horizontal only. Dead or held characters do nothing, as do steps
        // toward a side SetPosition has pinned. A dir.x of 0 counts as leftward.
        if (IsDead())
        {
            return;
        }

        if (HoldMove())
        {
            return;
        }
        if (dir.x > 0)
        {
            if (mNowHoldMove == HoldMoveState.eHoldRight)
            {
                return;
            }
        }
        else if (mNowHoldMove == HoldMoveState.eHoldLeft)
        {
            return;
        }

        if (!IsMoving() || bImm)
        {
            // A fresh step clears the hold state. A running AI that neither allows moving nor
            // breaks on this move state blocks the step.
            mNowHoldMove = HoldMoveState.eNoneHold;

            if (mCurrentAI != null && !mCurrentAI.GetFinished())
            {
                ActionState moveState = dir.x > 0 ? ActionState.eMoveRight : ActionState.eMoveLeft;
                if (!mCurrentAI.AllowMove() && !mCurrentAI.MoveBreak(moveState))
                {
                    return;
                }
            }

            Vector3 unitDir = Vector3.right;
            if (dir.x < 0)
            {
                unitDir.x = -1;
            }
            Vector2 pos = new Vector2(GetPosition().x, GetPosition().y);
            Vector2 out_pos;
            LinePath path = null;
            // In the air the character steps 175 straight along x without a path. On the ground
            // the target comes from the walk path, and if no path is found there is no move.
            if (IsJumping())
            {
                out_pos.x = GetPosition().x + sStepLength * unitDir.x;
                out_pos.y = GetPosition().y;
            }
            else
            {
                path = GameScene.Self.GetTargetPosByLength(mWalkGround, pos, unitDir, sStepLength * unitDir.x, out out_pos);
                if (path != null)
                {
                    // When the path gives less than 10 units of horizontal progress, another
                    // ground path found from the current position, excluding the current one, is
                    // tried. On success the character drops onto it, sends CS_Jump and skips the
                    // normal move. out_pos is overwritten by that search.
                    if (Mathf.Abs(out_pos.x - GetPosition().x) < 10f)
                    {
                        LinePath targetPath = GameScene.Self.FindGroundWalkPathExclude(GetPosition(), out out_pos, mWalkGround);
                        if (targetPath != null)
                        {
                            mWalkGround = targetPath;

                            mMoveComponent.StartDrop(this, mJumpDropSpeed, targetPath);

                            Logic.tEvent netEvent = Logic.EventCenter.Self.StartEvent("CS_Jump");
                            netEvent.set("JUMP_X", GetPosition().x);
                            netEvent.set("JUMP_Y", GetPosition().y);
                            netEvent.set("PATHID", targetPath.mWalkPath.mID);
                            netEvent.set("LINEID", targetPath.mLineID);
                            netEvent.set("ID", GetID());
                            netEvent.Dump();
                            netEvent.Start();
                            
                            return;
                        }
                    }
                }
                else
                {
                    return;
                }
            }
            // MoveTo receives the target path's walk path, or null in the air. The event adds slot
            // 9 for the target path id and slot 7 for the jumping flag on top of the town fields.
            MoveTo(out_pos, null, path != null ? path.mWalkPath : null);
            if (IsMoving())
            {
                PlayEffect(902);
                // 发送移动协议
                Logic.tEvent netEvent = null;
                if (UseUDPSend())
                {
                    netEvent = Net.gNetEventCenter.StartEvent("CS_ActiveMoveUDP");
                }
                else
                {
                    netEvent = Net.gNetEventCenter.StartEvent("CS_ActiveMove");
                }
                netEvent.set(4, out_pos.x);
                netEvent.set(5, out_pos.y);

                netEvent.set(0, GetID());
                netEvent.set(1, GetPosition().x);
                netEvent.set(2, GetPosition().y);
                netEvent.set(3, mWalkGround != null ? mWalkGround.mWalkPath.mID : 0);
                netEvent.set(9, path != null ? path.mWalkPath.mID : 0);
                netEvent.set(7, IsJumping());
                netEvent.Start();
            }
        }
    }

    public override void SendMoveState(ActionState moveState)
    {
        // During auto battle no move state is sent.
        if (msNowAutoBattle)
        {
            return;
        }

        // 发送移动信息
        Logic.tEvent netEvent = null;
        if (UseUDPSend())
        {
            netEvent = Net.StartEvent("CS_SyncPositionUDP");
        }
        else
        {
            netEvent = Net.StartEvent("CS_SyncPosition");
        }

        // Slots: 0 is the id, 1 and 2 the current position, 5 whether facing right, 4 the state, 7
        // whether at most one jump is used, and 3 the walk path id.
        netEvent.set(0, GetID());
        netEvent.set(1, GetPosition().x); // 发送当前位置，以免出问题时进行校正
        netEvent.set(2, GetPosition().y);
        netEvent.set(5, GetDirection().x > 0);
        netEvent.set(4, (int)moveState);
        netEvent.set(7, (mJumpCount <= 1));
        netEvent.set(3, mWalkGround != null ? mWalkGround.mWalkPath.mID : 0);
        netEvent.Start();
    }

    public override void OnMoveEnd()
    {
        // 如果是组队跟随，那么直接退出。因为可能有自动走路的需要
        if (CharacterGameData.Self.mRoleTroopData.mbIsFollowing ||
            CharacterGameData.Self.mbAutoMoving)
        {
            base.OnMoveEnd();
            return;
        }

        // In towns, a joystick that still asks for movement keeps the move going instead of
        // idling. In battle the joystick is consulted only when no side is pinned.
        if ((GameScene.Self as TownScene != null) || (GameScene.Self as ArenaTownScene != null))
        {
            if (UIYaoGanButton.NeedMove())
            {
                return;
            }
        }
        else
        {
	        if ( mNowHoldMove == HoldMoveState.eNoneHold )
	        {
		        if ( UIYaoGanBattleButton.NeedMove() )
		        {
			        return ;
		        }
	        }
        }

        ResetIdle();

        // Only towns restart the default AI node after stopping.
        if (GameScene.Self as TownScene != null)
        {
            StopAI();
            mAINode = StartAINode("Node_CharDefault");
            mAINode.DoEvent();
        }
    }

    public override void Jump()
    {
        // Jumping is blocked while dead, during an unfinished hit-fly stiffness, while held, or
        // after two jumps. The first jump plays clip 1 and the second clip 2.
        if (IsDead())
        {
            return;
        }

        AI_HitFlyStiff hitFlyStiffEvent = mCurrentAI as AI_HitFlyStiff;
        if (hitFlyStiffEvent != null && !hitFlyStiffEvent.GetFinished())
        {
            return;
        }

        if (HoldMove())
        {
            return;
        }

        if (mJumpCount >= 2)
        {
            return;
        }

        if (mJumpCount <= 0)
        {
            if (mJumpClip1 != null)
            {
                Sound.PlayModelSound(this, mJumpClip1);
            }
        }
        else
        {
            if (mJumpClip2 != null)
            {
                Sound.PlayModelSound(this, mJumpClip2);
            }
        }

        // The count is raised before base.Jump so that ChangeAction already sees the new count.
        ++mJumpCount;

        base.Jump();
    }

    public override void OnJumpFinish()
    {
        base.OnJumpFinish();
        // The landing effect 901 and sound play only if a jump was counted. Both counters are then
        // reset, so the next airborne period may use jump attacks again.
        if (mJumpCount > 0)
        {
            PlayEffect(901);
            if (mJumpEndClip != null)
            {
                Sound.PlayModelSound(this, mJumpEndClip);
            }
        }
        mJumpSkillCount = 0;//主角跳跃重置跳跃技能控制
        mJumpCount = 0;

        UIYaoGanBattleButton.NeedMove();

    }

    public override void Update(float d)
    {
        base.Update(d);
    }

    public override void UpdateAttributeData(tNiceData data)
    {
        // The HP display is refreshed only when the base update changed current HP.
        int saveHp = GetHp();
        base.UpdateAttributeData(data);

        // 改变当前血量
        if (saveHp != GetHp())
        {
            ShowHp();
        }
    }

    #region 普通攻击相关

    public float GetSkillOriginCD(int skillId)
    {
        // The raw CD_TIME value from the skill table, before any buffs.
        float cd = (float)DataCenter.mSkillConfigTable.GetData(skillId, "CD_TIME");
        return cd;
    }

    public float GetSkillCD(int skillId)
    {
        // Each SkillCDAlter that affects the skill adds its change computed from the original CD,
        // so modifiers add rather than compound. For example, base 10 with alters giving 8 and 9
        // results in 10 + (8 - 10) + (9 - 10) = 7.
        float cd = GetSkillOriginCD(skillId);

        float finalCD = cd;
        foreach (AffectBuffer affect in mAffectList)
        {
            SkillCDAlter skillAffect = affect as SkillCDAlter;
            if (skillAffect == null)
            {
                continue;
            }
            if (skillAffect.HaveAffect(skillId))
            {
                finalCD += (skillAffect.GetAffectedCDValue(cd) - cd);
            }
        }

        return finalCD;
    }

    // 主角特有的攻击方式 
    public void Attack()
    {
        // A limitation skill overrides everything but fires only on the ground. In the air the
        // jump attack is allowed up to JUMP_SKILL_COUNT times per airborne period, and otherwise
        // the ground attack is used.
        if (mLimitationSkill > 0)
        {
	        if (!mbJumping)
	        {
		        _StartSkill(mLimitationSkill);
	        }
        }
        else if (mbJumping)
        {
            if (mJumpSkillCount < (int)DataCenter.mGlobalConfig.GetData("JUMP_SKILL_COUNT", "VALUE"))
            {
                // 结束跳跃上升状态
                Skill skill = _StartSkill(Self.mJumpAttackSkill);
                if (skill != null)
                {
                    // Setting the count to 2 forbids any further jump until landing, and the
                    // jump-end animation cuts the rise short.
                    mJumpCount = 2;
                    PlayNextAnim(CommonParam.JumpEndAnim, false);
                    ++mJumpSkillCount;
                }
            }
        }
        else
        {
            _StartSkill(mAttackSkill);
        }
    }

    public Skill _StartSkill(int nSkillIndex)
    {
        // Refuses while dead or while a running AI holds the lock.
        if (IsDead())
        {
            return null;
        }
        if (mCurrentAI != null && !mCurrentAI.GetFinished() && mCurrentAI.LockAI())
        {
            return null;
        }

        int skillLevel = 1;
        SingleSkillDatas skillData = null;
        // The level comes from mPerOpenWinData and defaults to 1. A stored level of 0 or less is
        // logged and forced to 1.
        if (CharacterGameData.mPerOpenWinData.TryGetValue(nSkillIndex, out skillData))
        {
            skillLevel = skillData.mLevel;
        }
        if (skillLevel <= 0)
        {
            EditorLOG.logError(string.Format("skill[{0}] level was zero!!!", nSkillIndex));
            skillLevel = 1;
        }

        Skill skill = DoSkill(nSkillIndex, null, null, skillLevel);
        if (skill == null)
        {
            return null;
        }

        // A fresh event id and random seed are attached to the skill, and both are sent (slots 3
        // and 14) before the skill runs locally.
        skill.mIndexID = Net.gNetEventCenter.AlloctEventID();
        skill.mRandSeed = (int)DataCenter.mSkillRandTool.GetUint();

        Logic.tEvent netEvent;
        if (UseUDPSend())
        {
            netEvent = Net.gNetEventCenter.StartEvent("CS_RequestUseKillUDP");
        }
        else
        {
            netEvent = Net.gNetEventCenter.StartEvent("CS_RequestUseKill");
        }
        // Slot 8 holds the standing path, 6 and 7 the position, 1 the skill, 2 the facing and 4
        // the value -1.
        netEvent.set(0, GetID());
        netEvent.set(14, skill.mRandSeed);
        // 站立的地方
        netEvent.set(8, mWalkGround != null ? mWalkGround.mWalkPath.mID : 0);
        netEvent.set(6, GetPosition().x);
        netEvent.set(7, GetPosition().y);
        netEvent.set(1, nSkillIndex);
        netEvent.set(2, GetDirection().x > 0);
        netEvent.set(4, -1);
        netEvent.set(3, skill.mIndexID);
        netEvent.Start();

        skill.DoEvent();
        return skill;
    }

    #endregion

    public override Skill DoSkill(int skillIndex, BaseObject target, Logic.tEvent extData, int skillLevel)
    {
        // While the animation is held, no skill can start.
        if (HoldAnim())
        {
            return null;
        }

        DataTable.DataRecord skillData = DataCenter.mSkillConfigTable.GetRecord(skillIndex);
        if (skillData == null)
        {
            EditorLOG.logError(string.Format("DoSkill: error skillIndex of {0}", skillIndex));
            return null;
        }
        // The event type comes from CHARACTER_TYPE and falls back to TYPE when that is empty.
        string skillName = (string)skillData.getData("CHARACTER_TYPE");
        if (skillName == string.Empty)
        {
            skillName = (string)skillData.getData("TYPE");
        }

        Skill skill = null;
        bool bReUse = false;
        // 此处做优化[谨慎]!!!
        if (!mFreeSkillList.TryGetValue(skillIndex, out skill))
        {
            skill = Logic.EventCenter.Self.StartEvent(skillName) as Skill;
            if (skill != null)
            {
                if (!skill.Init(this, target, skillIndex, skillLevel))
                {
                    LOG.logError("Skill init fail >" + skillIndex);
                    return null;
                }
                mFreeSkillList[skillIndex] = skill; // 先加入集合
            }
        }
        else
        {
            bReUse = true;
        }

        if (skill != null)
        {
            // While an AI runs, a combination attack may interrupt only itself, another
            // combination skill, or an AI allowing a common-attack break. Any other skill needs
            // NotCommonAttackBreak.
            if (mCurrentAI != null && !mCurrentAI.GetFinished())
            {
                bool bCombination = (skill as AttackCombinationSkill) != null;
                if (bCombination)
                {
                    if (mCurrentAI != skill && 
                        (mCurrentAI as AttackCombinationSkill) == null &&
                        !mCurrentAI.CommonAttackBreak())
                    {
                        return null;
                    }
                }
                else if (!mCurrentAI.NotCommonAttackBreak())
                {
                    return null;
                }
            }

            // A reused instance is reset and re-owned before target, level and logic data are
            // assigned.
            if (bReUse)
            {
                skill.InitData();
                skill.SetOwner(this);
            }
            skill.mTarget = target;
            skill.mSkillLevel = skillLevel;
            skill.mLogicData = extData;

            // The previous AI is stopped before this skill becomes current. Movement stops if the
            // skill forbids moving.
            StopAI();

            if (!skill.AllowMove())
            {
                StopMove();
            }

            mCurrentAI = skill;

            if (msNowAutoBattle)
            {
                CommonBattleWindow.Self.OnAutoStartSkill(skillIndex);
            }
            
            return skill;
        }
        else
        {
            LOG.logError("No exist skill >" + skillName);
        }

        return null;
    }

    public override bool ApplySkillHit(SkillPart skillPart)
    {
        // 对NPC部分技能不能命中
        return (skillPart.mOwnerSkill.mOwner as GameMonster) != null || (skillPart.mOwnerSkill.mOwner as PVPPlayer) != null;
    }

    public override bool CloseModelEffect(bool bAll = false)
    {
        // Finishes the pending hit-effect event before the base closes model effects.
        if (mHitEffectEvent != null)
        {
            mHitEffectEvent.Finish();
        }

        return base.CloseModelEffect(bAll);
    }

    public override void OnHitDamage()
    {
        if (IsDead())
        {
            return;
        }

        // Plays expression 101 and re-creates the screen effect 900 when it is missing or
        // finished. The camera shakes only if the configured time exceeds 0.1, using the
        // configured range and rate.
        PlayExpression(101, 3);

        if (mHitScreenEffect == null || mHitScreenEffect.GetFinished())
        {
            mHitScreenEffect = BaseEffect.CreateEffect(this, null, 900);
        }
        if (mHitScreenEffect != null)
        {
            mHitScreenEffect.DoEvent();
        }

        float shakeTime = (float)DataCenter.mGlobalConfig.GetData("CHARACTER_HIT_SHAKE_SCREEN_TIME", "VALUE");
        if (shakeTime > 0.1)
        {
            float shakeRange = (float)DataCenter.mGlobalConfig.GetData("CHARACTER_HIT_SHAKE_RANGE", "VALUE");
            float shakeRate = (float)DataCenter.mGlobalConfig.GetData("CHARACTER_HIT_SHAKE_RATE", "VALUE");
            Effect_ShakeCamera.Shake(shakeRange, shakeTime, shakeRate);
        }

        if (mHitEffectEvent != null && !mHitEffectEvent.GetFinished())
        {
            return;
        }

        if (mHitEffectEvent != null && !mHitEffectEvent.GetFinished())
        {
            return;
        }

        // CloseModelEffect also finishes mHitEffectEvent through the override above, and if it
        // returns false no new hit effect starts.
        if (!CloseModelEffect(false))
        {
            return;
        }

        // The hit-effect event is created once and reused: it is reset with SetFinished(false) and
        // run again on every new hit.
        if (mHitEffectEvent == null)
        {
            mHitEffectEvent = Logic.EventCenter.Self.StartEvent("TM_ApplyHitEffect");
        }
        TM_ApplyHitEffect e = mHitEffectEvent as TM_ApplyHitEffect;
        e.mOwner = this;
        mHitEffectEvent.SetFinished(false);
        mHitEffectEvent.DoEvent();
    }

    public override void PlayHitSound()
    {
        // Uses the gender-specific rate and sound. A rate of 0 or less stays silent, and otherwise
        // the sound plays unless the 0 to 100 roll exceeds the rate, e.g. rate 30 plays on rolls
        // up to 30.
        int ramRate = 0;
        if (mCharGender == CHAR_GENDER.GENDER_FEMAIL)
        {
            ramRate = (int)mConfigRecord["HIT_SOUND_WOMAN_RATE"];
        }
        if (mCharGender == CHAR_GENDER.GENDER_MALE)
        {
            ramRate = (int)mConfigRecord["HIT_SOUND_MAN_RATE"];
        }
        if(ramRate <= 0)
        {
            return ;
        }

        int ram = UICommon.GenerateRandomNum(0, 100);
        if(ram > ramRate)
        {
            return ;
        }

        int sid = 0;
        if (mCharGender == CHAR_GENDER.GENDER_FEMAIL)
        {
            sid = (int)mConfigRecord["HIT_SOUND_WOMAN"];
        }
        if (mCharGender == CHAR_GENDER.GENDER_MALE)
        {
            sid = (int)mConfigRecord["HIT_SOUND_MAN"];
        }        

        Sound.PlayAudioOnModel(this, sid);
    }

    public override void PlayMissSound()
    {
        // A gender that is neither female nor male leaves the sound id at 0.
        int sid = 0;
        if (mCharGender == CHAR_GENDER.GENDER_FEMAIL)
        {
            sid = (int)mConfigRecord["MISS_SOUND_WOMAN"];
        }
        if (mCharGender == CHAR_GENDER.GENDER_MALE)
        {
            sid = (int)mConfigRecord["MISS_SOUND_MAN"];
        }

        Sound.PlayAudioOnModel(this, sid);
    }

    public override void ApplyHitEffect(int attackerID, int skillID, int effectIndex, float s, BoundBox range)
    {
        base.ApplyHitEffect(attackerID, skillID, effectIndex, s, range);
    }

    public void ShowBossAlert()
    {
        // The boss id is cleared after showing, so each alert uses the id set before it.
        UI.RunActive("BattleWindow", "ShowBossAlert", mCurBossID);
        mCurBossID = 0;
    }

    public override void SetMaxHp(int maxHp)
    {
        // Keeps the battle window's HP display in step with the model.
        base.SetMaxHp(maxHp);
        CommonBattleWindow.Self.SetRoleMaxHp();
    }

    public override void ShowHp()
    {
        base.ShowHp();
        CommonBattleWindow.Self.SetRoleCurHpLabel(GetHp());
    }

    public void ResetBlockState()
    {
        mCanMoveLeft = true;
        mCanMoveRight = true;
        mNowHoldMove = HoldMoveState.eNoneHold;
    }

    public override bool HoldMove()
    {
        // Movement is held when the base says so or when mForceHoldMove is set.
        bool bHold = base.HoldMove();
        if (bHold)
        {
            return bHold;
        }
        return mForceHoldMove;
    }

    public override void SetPosition(Vector3 pos)
    {
        // Without a main model object, position updates are ignored.
        if (mMainObject == null)
        {
            return;
        }
        
        // When a side is blocked and the new x passes the obstacle, the character is pinned at the
        // obstacle's x. The hold state is recorded for that side and the move stops, so
        // UpdateMoveInBattle refuses further steps that way.
        if (!mCanMoveRight && pos.x > mCurObstrustPos.x)
        {// 战斗中走向障碍物
            pos = new Vector3(mCurObstrustPos.x, pos.y, pos.z);
            base.SetPosition(pos);
            mNowHoldMove = HoldMoveState.eHoldRight;
            ChangeAction(ActionState.eMoveStop);
            return;
        }
        else if (!mCanMoveLeft && pos.x < mCurObstrustPos.x)
        {// 战斗中走向障碍物
            pos = new Vector3(mCurObstrustPos.x, pos.y, pos.z);
            base.SetPosition(pos);
            mNowHoldMove = HoldMoveState.eHoldLeft;
            ChangeAction(ActionState.eMoveStop);
            return;
        }
        else
        {
            // Outside towns, with the area lock on and auto battle off, positions are kept inside
            // the area with margins: the bottom at mAreaMin.y, the top 100 below mAreaMax.y, and
            // 50 inside each side. Only the direction of travel is checked. While moving, an
            // update crossing a margin is dropped; when standing it is clamped, e.g. with
            // mAreaMax.x 2000, x 1980 becomes 1950.
            if (GameScene.Self as TownScene == null && mbLockAreaRange && !msNowAutoBattle)
            {
                if (pos.y < mPosition.y)
                {
                    if (pos.y < mAreaMin.y)
                    {
                        if (IsMoving())
                        {
                            return;
                        }
                        pos.y = mAreaMin.y;
                    }
                }
                else
                {
                    if (pos.y > mAreaMax.y - 100)
                    {
                        pos.y = mAreaMax.y - 100;
                        if (IsMoving())
                        {
                            return;
                        }
                    }
                }

                if (pos.x < mPosition.x)
                {
                    if (pos.x < mAreaMin.x + 50)
                    {
                        if (IsMoving())
                        {
                            return;
                        }
                        pos.x = mAreaMin.x + 50;
                    }
                }
                else
                {
                    if (pos.x > mAreaMax.x - 50)
                    {
                        if (IsMoving())
                        {
                            return;
                        }
                        pos.x = mAreaMax.x - 50;
                    }
                }
            }

            base.SetPosition(pos);
        }

        if (GameScene.Self as TownScene != null)
        {
            _CheckVisibleObject();
        }
    }

    public void _CheckVisibleObject()
    {
      
    }

    public override void OnDead()
    {
        // The HP warning is finished before base death handling. In a troop, a message is shown,
        // and then the camera moves to another player's view.
        if (mHpWarnEffect != null)
        {
            mHpWarnEffect.Finish();
        }
        base.OnDead();


        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            UI.ShowTopMessage(GameCommon.Translate("死亡后仍可获得经验"));
        }

        CameraTrack trackScript = Camera.main.GetComponent<CameraTrack>();
        if (trackScript != null)
        {
            trackScript.AttachToRandomPlayerView(3);
        }
    }

    protected override AINode StartAI()
    {
        // Towns use Node_CharDefault and other scenes Node_CharacterAttack. The node is started
        // through Self but stored on this instance.
        string defaultNode = GameScene.Self as TownScene != null ? "Node_CharDefault" : "Node_CharacterAttack";
        StopAI();
        mAINode = Self.StartAINode(defaultNode);
        mAINode.DoEvent();

        return mAINode;
    }

    public void InitPet()
    {
        // Does nothing when no pet is in use.
        PetData petData = CharacterGameData.Self.mRolePetData.mUsingPetData;
        if (petData != null)
        {
            InitPet(petData.mIndex, petData.mEvolveLevel, petData.mLevel, petData.mName, petData.mGreeting);
        }
    }

    public override void InitSortingOrder()
    {
        // Towns use OrderInLayer. Elsewhere the order comes from the gender's model record, where
        // 0 becomes 100 and troop members get +4, so ORDER 0 in a troop gives 104.
        if (GameScene.Self as TownScene != null)
        {
            OrderInLayer();
        }
        else
        {
            if (mMeshRenderer != null && mConfigRecord != null)
            {
                int modelID = 0;
                if (mCharGender == CHAR_GENDER.GENDER_MALE)
                {
                    modelID = (int)mConfigRecord["MODEL_MAN"];
                }
                else if (mCharGender == CHAR_GENDER.GENDER_FEMAIL)
                {
                    modelID = (int)mConfigRecord["MODEL_WOMAN"];
                }
                DataTable.DataRecord r = DataCenter.mModelTable.GetRecord(modelID);
                if (r != null)
                {
                    mOrder = (int)r["ORDER"];
                    if (mOrder == 0)
                    {
                        mOrder = 100;
                    }
                    if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
                    {
                        mOrder += 4;
                    }
                    mMeshRenderer.sortingOrder = mOrder;
                }
            }

            UpdateChiBangOrder();
        }
    }

    public override void OnClick()
    {
    }

    public override void ShowTitleAndName()
    {
        // The title is created once as "Lv.{level} {name}" in green with a dark outline. Later
        // calls refresh only its titles and do not rebuild the name text. With an empty name
        // nothing is created, but an existing title still follows silent mode.
        if (!string.IsNullOrEmpty(mName))
        {
            if (mTitleAndName == null)
            {
                mTitleAndName = Logic.EventCenter.Self.StartEvent("UI_TitleAndName") as UITitleAndName;
                if (mTitleAndName != null)
                {
                    mTitleAndName.mName = string.Format("Lv.{0} {1}", mLevel, mName);
                    mTitleAndName.mStrNameColor = GameCommon.GetStrColorByRGB(125, 255, 0);
                    mTitleAndName.mOutLineColor = new Color(20f / 255, 35f / 255, 0);
                    mTitleAndName.Start(this);
                }
            }
            else
            {
                mTitleAndName.SetTitlesInfo();
            }
        }

        if (mTitleAndName != null)
        {
            if (mIsInSilentMode)
            {
                mTitleAndName.SetVisible(false);
            }
            else
            {
                mTitleAndName.SetVisible(true);
            }
        }
    }

    #region 杀怪

    public GameMonster GetCurrentAttackMonster()
    {
        // All monster helpers pass through to the collection event, which exists only in stage
        // scenes, so elsewhere they return null or do nothing.
        if (mAttackMonsterNode != null)
        {
            return mAttackMonsterNode.GetCurrentMonster();
        }
        return null;
    }

    public void SetCurrentAttackMonster(GameMonster monster, bool isInitCurrentHp = true)
    {
        if (mAttackMonsterNode != null)
        {
            mAttackMonsterNode.SetCurrentMonster(monster, isInitCurrentHp);
        }
    }

    public void StartCollectAttactMonsters()
    {
        // Created only in a StageScene, so mAttackMonsterNode stays null in other scenes.
        if (GameScene.Self as StageScene != null)
        {
            mAttackMonsterNode = Logic.EventCenter.Start("CollectAttackedMonstersEvent") as CollectAttackedMonstersEvent;
            if (mAttackMonsterNode != null)
            {
                mAttackMonsterNode.Init();
            }
        }
    }

    public void SetAttackMonster(GameMonster monster, int totalDamage)
    {
        if (mAttackMonsterNode != null)
        {
            mAttackMonsterNode.SetAttackMonster(monster, totalDamage);
        }
    }

    public void ValidateMonsterHp(GameMonster monster, int nowHp)
    {
        if (mAttackMonsterNode != null)
        {
            mAttackMonsterNode.ValidateMonsterHp(monster, nowHp);
        }
    }

    #endregion

    public override bool FollowStart(int followedDBID)
    {
        // The troop following flag is set only when the base accepts the follow. OnMoveEnd reads
        // this flag.
        if (base.FollowStart(followedDBID))
        {
            CharacterGameData.Self.mRoleTroopData.mbIsFollowing = true;
            return true;
        }
        return false;
    }

    public override bool FollowEnd()
    {
        // The flag is cleared even if the base refuses, and a stop state is sent only on success.
        CharacterGameData.Self.mRoleTroopData.mbIsFollowing = false;
        if (base.FollowEnd())
        {
            SendMoveState(ActionState.eMoveStop);
            return true;
        }
        return false;
    }

    public override void ShowAutoMovePathLogo(bool visible)
    {
        // The path logo and the follow logo (next method) both use the same AutoMoveWindow.
        if (visible)
        {
            UI.OpenWindow("AutoMoveWindow");
        }
        else
        {
            UI.CloseWindow("AutoMoveWindow", true);
        }
    }

    public override void ShowFollowLogo(bool visible)
    {
        if (visible)
        {
            UI.OpenWindow("AutoMoveWindow");
        }
        else
        {
            UI.CloseWindow("AutoMoveWindow", true);
        }
    }

    public override void StartShake(float rate, float rotationAngle, float time)
    {
        
    }

    public static void SetNpcCanDoFalse()
    {
        // Clears the task-done flag on every NpcObject in the object map and skips other object
        // types.
        foreach (BaseObject obj in ObjectManager.Self.mObjectMap.Values)
        {
            NpcObject npc = obj as NpcObject;
            if (npc == null)
            {
                continue;
            }
            npc.mHaveDoTask = false;
        }
    }


	public static void SetNpcCanAcceptFalse()
	{
		// Same walk as SetNpcCanDoFalse, but it clears the accept flag.
		foreach (BaseObject obj in ObjectManager.Self.mObjectMap.Values)
		{
			NpcObject npc = obj as NpcObject;
			if (npc == null)
			{
				continue;
			}
			npc.mHaveAcceptTask = false;
		}
	}

    /// <summary>
    /// Step length in world units, used by both town and battle movement.
    /// </summary>
    private static float sStepLength = 175; // 一步长度 约为1.7m

    /// <summary>
    /// Which side SetPosition last pinned against an obstacle.
    /// </summary>
    private enum HoldMoveState
    {
        eNoneHold,
        eHoldLeft,
        eHoldRight,
    }

    /// <summary>
    /// The obstacle x that SetPosition compares new positions against when a side is blocked.
    /// </summary>
    public Vector3 mCurObstrustPos;

    public ActionState mMoveState;

    /// <summary>
    /// Bounds for InAreaRange and the SetPosition clamp, used only while mbLockAreaRange is true.
    /// </summary>
    public static Vector2 mAreaMin;
    public static Vector2 mAreaMax;

    public static bool mbUDPReadyOK = false;

    /// <summary>
    /// While true, move sync and the area clamp are skipped and started skills are reported to the
    /// battle window.
    /// </summary>
    public static bool msNowAutoBattle;

    public static bool mbLockAreaRange;

    // 自动跳跃次数
    public int mJumpCount;

    private BaseEffect mHpWarnEffect;

    public bool mShouldBeAlert;

    public int mCurBossID;

    public int mCurrentAreaID;

    /// <summary>
    /// Shared by all instances and finished by InitData.
    /// </summary>
    public static Logic.tEvent msEnterAreaEvent;

    /// <summary>
    /// Reused across hits, unlike the screen effect, which is re-created once finished.
    /// </summary>
    private Logic.tEvent mHitEffectEvent;
    private Logic.tEvent mHitScreenEffect;

    /// <summary>
    /// Cleared by ResetBlockState and by each fresh battle step.
    /// </summary>
    private HoldMoveState mNowHoldMove = HoldMoveState.eNoneHold;

    /// <summary>
    /// When true, HoldMove reports a hold regardless of the base. InitData resets it.
    /// </summary>
    public bool mForceHoldMove = false;

    /// <summary>
    /// When false, SetPosition pins the character at mCurObstrustPos on that side.
    /// </summary>
    public bool mCanMoveLeft = true;
    public bool mCanMoveRight = true;

    public AudioClip mJumpClip1;
    public AudioClip mJumpClip2;
    public AudioClip mJumpEndClip;

    // 跳跃屏蔽杀招的使用，跳跃或者下落一次性只能通过限定杀招跳砸一个怪物
    private int mJumpSkillCount;
    
    /// <summary>
    /// Exists only in stage scenes.
    /// </summary>
    private CollectAttackedMonstersEvent mAttackMonsterNode;

    // 自动杀怪计数
    public static int msClientActionCount = 0;

    /// <summary>
    /// Scratch list that ClearEquipAffectBuff uses to remove buffers outside the foreach.
    /// </summary>
    private List<AffectBuffer> mTempList = new List<AffectBuffer>();
    private Dictionary<int, int> mGroupTempData = new Dictionary<int, int>();
    /// <summary>
    /// Set by each constructor, so it refers to the most recently created Character.
    /// </summary>
    public static Character Self;
}
