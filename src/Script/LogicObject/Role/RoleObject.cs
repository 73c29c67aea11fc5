/*
 * Turns server data for a role into a Spine-based character and keeps its look, expressions and
 * attached extras current. SetReceievedData reads profession, VIP level, equipment, titles and the
 * pet. Each worn item is stored by location in mUseEquipDic and by change part and display
 * priority in mChangeEquipDic. StartChangeModelPart then picks the highest-priority positive model
 * index, and ChangeModelPart rebuilds a per-object skin, clearing the main record's slots and
 * attaching those from the part's resource. Expressions swap slot attachments listed in the
 * Expression table, guarded by a priority and an event id that the timed finish callback must
 * match, while Update runs an idle blink loop.
 */
using UnityEngine;
using Logic;
using DataTable;
using Spine;
using System.Collections.Generic;
using System;
using System.Linq;

public class RoleObject : ActiveObject
{
    /// <summary>
    /// Chooses the MODEL_MAN or MODEL_WOMAN column in InitLevel and
    /// InitChangeModelPartDataWhenEmpty; any other value leaves the model index at 0.
    /// </summary>
    public CHAR_GENDER mCharGender = CHAR_GENDER.GENDER_MALE;
    public CHAR_PROFESSION mProfession = CHAR_PROFESSION.FIGHTER_ONE;
    /// <summary>
    /// Created by InitPet and torn down by UnloadPet, which also runs on death and destroy.
    /// </summary>
    public PetObject mPet = null;
    public int mTeamID = 0; //东荒队伍ID
    public int mVipLevel = 0;
    public int mWorldBattleStar = 0; //荒岛决斗星数
    public bool mIsQualified = false;
    /// <summary>
    /// Written only by ShowCaptainLogo; ShowTeamTag reads it to decide whether the tag is made
    /// visible.
    /// </summary>
    protected bool mbLeader = false;

    public BaseEffect mClickEffect = null;
    /// <summary>
    /// HP snapshot kept by RecordHitFlyHp; GetHitFlyHpRate measures HP lost since this value.
    /// </summary>
    protected int mHitFlyHp = 0;
    protected BaseEffect mDeadEffect = null;
    /// <summary>
    /// Single tail event per role; StartTailEffect creates it once and afterwards only restarts it.
    /// </summary>
    protected tEvent mTailEffectEvent = null;
    /// <summary>
    /// Update moves this object to the bone only when both it and mChiBangByBone are set.
    /// </summary>
    protected GameObject mChiBang = null;
    protected Bone mChiBangByBone = null;
    /// <summary>
    /// One model config record per eModelPart, indexed by the enum value. CreateModel for eMain
    /// fills every entry with the same record, so an entry equal to the eMain record means that
    /// part has not been replaced.
    /// </summary>
    protected DataRecord[] mModelPart = new DataRecord[(int)eModelPart.eTotal];

    public ulong mUDPAddr = 0; //从界面上每次触发的点击信息的来源地址，主要是根据这个地址能够判断是通过哪个设备触发的点击事件
    /// <summary>
    /// Scale captured in OnInitModelObject; OnPress scales from it and restores it.
    /// </summary>
    private Vector3 mOldScale = Vector3.zero;
    /// <summary>
    /// Time spent in the current blink phase, counted only while the Idle expression is active.
    /// </summary>
    private float mExpressionTime = 0;
    /// <summary>
    /// True during the short eyes-closed phase of the idle blink.
    /// </summary>
    private bool mbBiYaning = false;
    /// <summary>
    /// Id of the expression now shown; a finish callback carrying any other id is ignored.
    /// </summary>
    protected ulong mExpressionID = 0;
    /// <summary>
    /// Requests with a lower priority than this are refused by PlayExpression.
    /// </summary>
    private int mExpressionPriority = 0;
    /// <summary>
    /// Expression table index now shown; 0 means none, and StopExpression acts only when it is
    /// above 0.
    /// </summary>
    private int mExpressionIndex = 0;
    /// <summary>
    /// Seconds to wait with eyes open before the next blink.
    /// </summary>
    private float mExpressionDelayTime = 6f;
    public RoleChatTextEvent mChatTextEvent = null;
    protected List<BaseEffect> mEquipEffects = new List<BaseEffect>(); // 时装效果
    private EffectData mSelectedGroupEffect; // 时装组合特效
    private EffectData mSelectedWeaponEffect; // 时装武器特效
    /// <summary>
    /// Change part -&gt; (display priority -&gt; model index). The eEmpty priority holds the
    /// gender's default model as a fallback.
    /// </summary>
    private Dictionary<int, Dictionary<eEquipShowPriority, int>> mChangeEquipDic = new Dictionary<int, Dictionary<eEquipShowPriority, int>>();
    /// <summary>
    /// Equipment TYPE (location) -&gt; equip config index; one entry per location, and a later item
    /// replaces the earlier one.
    /// </summary>
    private Dictionary<int, int> mUseEquipDic = new Dictionary<int, int>();//穿戴装备或者时装索引
    /// <summary>
    /// Skills cached by index, so a repeated DoSkill reuses the same Skill object.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, Skill> mFreeSkillList = new System.Collections.Generic.Dictionary<int, Skill>();
    public RoleTitleData mTitleData = null;
    /// <summary>
    /// Created lazily in OnMoveEnd and finished in OnMoveBegin.
    /// </summary>
    private TM_RoleWaitToIdle mWaitToIdle = null;

    public RoleObject()
    {

    }

    public override void OnInitModelObject()
    {
        base.OnInitModelObject();
        // Taken after base init so OnPress always restores the model's own initial scale.
        mOldScale = mMainObject.transform.localScale;
    }

    //创建角色模型
    public override bool CreateMainObject(int modelIndex)
    {
        // The base model is built first so CreateChiBang runs against the new main object.
        bool r = base.CreateMainObject(modelIndex);
        CreateChiBang();
        return r;
    }
    
    //创建角色羽毛
    public void CreateChiBang()
    {
    }

    //初始化模型等级，角色职业，角色性别
    public override bool InitLevel(int level)
    {
        // A model is built only when mConfigRecord exists and the gender's column gives an index
        // above 0. The method returns true in every case.
        mLevel = level;
        if (mConfigRecord != null)
        {
            int nModelIndex = 0;
            if (mCharGender == CHAR_GENDER.GENDER_MALE)
            {
                nModelIndex = (int)mConfigRecord["MODEL_MAN"];
            }
            else if (mCharGender == CHAR_GENDER.GENDER_FEMAIL)
            {
                nModelIndex = (int)mConfigRecord["MODEL_WOMAN"];
            }
            if (nModelIndex > 0)
            {
                CreateMainObject(nModelIndex);
            }
        }

        return true;
    }

    //获取角色血量击飞概率
    public override float GetHitFlyHpRate()
    {
        // HP lost since the recorded snapshot. Example: snapshot 1000 and current 700 gives 300.
        // With max HP 2000 and mFlyHpRate 5, one step is 100 HP, so nRate is 3 and the result is 3
        // * mFlyHpShanBiRate. The division truncates, so a loss smaller than one step returns 0.
        int nHpMinus = mHitFlyHp - GetHp();
        if (nHpMinus > 0)
        {
            int nOneRateAvoidHp = (int)(GetMaxHp() * (DataCenter.msGlobalData.mFlyHpRate * 0.01f));//掉血多少掉一次落地概率
            if (nOneRateAvoidHp > 0)
            {
                int nRate = nHpMinus / nOneRateAvoidHp;
                return ((float)nRate * DataCenter.msGlobalData.mFlyHpShanBiRate);
            }
        }

        return 0;
    }

    //记录角色击飞血量
    public override void RecordHitFlyHp(int hp)
    {
        // A snapshot is taken only when none is held, or when hp is 0, which clears it. A second
        // non-zero call keeps the first snapshot until it is cleared.
        if (mHitFlyHp == 0 || hp == 0)
            mHitFlyHp = hp;
    }

    public override void SetReceievedData(NiceData data)
    {
        // Base fields are set first; the default model parts below read mConfigRecord and
        // mCharGender.
        base.SetReceievedData(data);

        mIsQualified = (bool)data["QUALIFIED"];
        mUDPAddr = (ulong)data["UDP_ADDR"];
        mWorldBattleStar = (int)data["BATTLE_STAR"];

        int nOccupation = (int)data["OCCUPATION"];
        mProfession = (CHAR_PROFESSION)nOccupation;

        int nEquipCount = (int)data["EQUIP_COUNT"];
        mVipLevel = (int)data["VIP_LEVEL"];

        // Seeds parts 1 to 5 with the default model at eEmpty priority before equipment is layered
        // over them, so every part keeps a fallback.
        InitChangeModelPartDataWhenEmpty();

        // Equipment arrives as EQUIP_0 to EQUIP_{n-1}. Each known item records its location,
        // registers its model at the priority given by its type and reapplies that part at once.
        // An unknown index is logged and skipped.
        if (nEquipCount > 0)
        {
            for (int i = 0; i < nEquipCount; i++)
            {
                string index = "EQUIP_" + i;
                int nEquipDeepModelIndex = (int)data[index];
                DataRecord commonEquipRecord = DataCenter.mEquipConfig.GetRecord(nEquipDeepModelIndex);
                if (commonEquipRecord != null)
                {
                    int changeIndex = (int)commonEquipRecord["CHANGE_INDEX"];
                    int changePart = (int)commonEquipRecord["CHANGE_PART"];
                    int equiptype = (int)commonEquipRecord["TYPE"];
                    AddUseEquip(equiptype, nEquipDeepModelIndex);
                    AddOrRemoveChangeModelPartData(changePart, UICommon.GetEquipShowPriority(equiptype), changeIndex);
                    StartChangeModelPart(changePart);
                }
                else
                {
                    LOG.logError("EquipConfig DataRecord is null >>>" + nEquipDeepModelIndex);
                }
                
            }
        }

        int[] idList;
        // mTitleData is replaced only when a TITLE array is present; otherwise the previous titles
        // stay.
        if (data.GetIntArray("TITLE", out idList))
        {
            RoleTitleData title = new RoleTitleData();
            title.InitOthersTitleByIdnex(idList);
            mTitleData = title;
        }

        // Pet fields are read only in town and PVP scenes. InitPet returns at once when the pet id
        // is 0.
        if (GameScene.Self is TownScene || GameScene.Self is PVPScene)
        {
            int nPetID = (int)data["PET_ID"];
            int nPetEvolve = (int)data["PET_EVOLVE"];
            string sPetNAME = (string)data["PET_NAME"];
            string sPetTIP = (string)data["PET_TIP"];
            int nPetLevel = (int)data["PET_LEVEL"];
            InitPet(nPetID, nPetEvolve, nPetLevel, sPetNAME, sPetTIP);
        }
    }
    
    //移除模型上未启用的碰撞体
    public override void OnModelChanged()
    {
        base.OnModelChanged();

        // The true argument also collects colliders on inactive children; every disabled one is
        // destroyed and enabled ones stay.
        BoxCollider2D[] cs = mMainObject.GetComponentsInChildren<BoxCollider2D>(true);
        foreach (var tmp in cs)
        {
            if (tmp.enabled == false)
            {
                MonoBehaviour.Destroy(tmp);
            }
        }
    }

    public virtual void InitAffectBuff()
    {

    }

    protected override AINode StartAI()
    {
        // Starts the AI node named "Node_RoleAINode" and runs it at once.
        AINode node = StartAINode("Node_RoleAINode");

        node.Run();
        return node;
    }

    //角色update
    public override void Update(float onceTime)
    {
        base.Update(onceTime);
        if(mChiBang != null && mChiBangByBone != null)
        {
            // Places the object at the bone's world X/Y and rotates its up axis toward the
            // direction of that position vector.
            Quaternion rotation = Quaternion.FromToRotation(Vector3.up, new Vector3(mChiBangByBone.WorldX, mChiBangByBone.WorldY, 0.0f));
            mChiBang.transform.localPosition = new Vector3(mChiBangByBone.WorldX, mChiBangByBone.WorldY, 0.0f);
            mChiBang.transform.localRotation = rotation;
        }

        // The blink loop runs only while the Idle expression is active. Dying while idle switches
        // to the Dead expression, which changes mExpressionIndex and stops the loop.
        if (mExpressionIndex == (int)eExpressionIndex.Idle)
        {
            if (IsDead())
            {
                PlayExpression((int)eExpressionIndex.Dead);
            }
            else
            {
                mExpressionTime += onceTime;
                if (mbBiYaning)
                {
                    // Eyes stay closed for 0.2 s. The next delay comes from the integer overload
                    // of Random.Range, so it is 1 to 4 whole seconds.
                    if (mExpressionTime > 0.2f)
                    {
                        mExpressionTime = 0.0f;
                        mbBiYaning = false;
                        mExpressionDelayTime = UnityEngine.Random.Range(1, 5);
                        ChangeExpression("BIAOQING_CHUSHI", true);
                    }
                }
                else
                {
                    // When the open-eyes delay runs out, the timer resets and the eyes-closed
                    // attachments are shown.
                    if (mExpressionTime > mExpressionDelayTime)
                    {
                        mExpressionTime = 0.0f;
                        mbBiYaning = true;
                        ChangeExpression("BIAOQING_BIYAN", true);
                    }
                }
            }
        }
    }

    public override Skill DoSkill(int skillIndex, BaseObject target, tEvent extData, int skillLevel)
    {
        // While the AI node holds its lock, no skill starts and null is returned.
        if (mAINode != null && mAINode.LockAI())
        {
            return null;
        }

        Skill freeSkill = null;
        // A cached skill is reset, given this owner and made the current AI after StopAI.
        // base.DoSkill is not called on this path, so target, extData and skillLevel are not
        // passed on.
        if (mFreeSkillList.TryGetValue(skillIndex, out freeSkill))
        {
            StopAI();
            freeSkill.InitData();
            freeSkill.SetOwner(this);
            mCurrentAI = freeSkill;
            return freeSkill;
        }

        // On first use the base creates the skill; only a non-null result is cached under
        // skillIndex.
        Skill skill = base.DoSkill(skillIndex, target, extData, skillLevel);
        if (skill != null)
        {
            mFreeSkillList[skillIndex] = skill;
        }
        return skill;
    }

    //开启尾焰
    public override void StartTailEffect(bool bStart)
    {
        if (bStart)
        {
            // The first start creates and runs the event. Later starts rerun it only if it has
            // finished, so a running tail is left alone. Stopping finishes the event but keeps the
            // reference for reuse.
            MD_ModelTailManager evt = mTailEffectEvent as MD_ModelTailManager;
            if (evt == null)
            {
                evt = EventCenter.Start("MD_ModelTailManager") as MD_ModelTailManager;
                mTailEffectEvent = evt;

                evt.mMainObject = mMainObject;
                evt.DoEvent();
            }
            else if (evt.GetFinished())
            {
                evt.mMainObject = mMainObject;
                evt.SetFinished(false);
                evt.DoEvent();
            }
        }
        else
        {
            if (mTailEffectEvent != null)
            {
                mTailEffectEvent.Finish();
            }
        }
    }

    //获取角色对应的部件slot命
    public string GetSlotsName(eModelPart part)
    {
        // Spine slot names used by CreateModel's single-slot swap. Only hair, weapon and face are
        // mapped; other parts get "unkwon".
        switch (part)
        {
            case eModelPart.eHair:
                return "head";
            case eModelPart.eWeapon:
                return "gun";
            case eModelPart.eFace:
                return "act_zs_biaoqing";
        }
        return "unkwon";
    }

    //获取角色的部件索引
    public string GetPartIndex(eModelPart part)
    {
        // Model table column names. The columns hold ';'-separated slot entries read by _HidePart,
        // _AttackModelPart and CreateModel.
        switch (part)
        {
            case eModelPart.eHair:
                return "HAIR";
            case eModelPart.eWeapon:
                return "WEAPON";
            case eModelPart.eFace:
                return "FACE";
            case eModelPart.eTrousers:
                return "TROUSERS";
            case eModelPart.eBody:
                return "BODY";
        }
        return "unkwon";
    }

    //改变角色模型部件
    public override void ChangeModelPart(int modelIndex, eModelPart part)
    {
        // Model effects are closed before the skeleton is reset.
        CloseModelEffect(true);

        DataRecord bodyRecord = mModelPart[(int)eModelPart.eBody];
        if (bodyRecord != null)
        {
            // When the current body record has PART_MUTEX set, only body and weapon changes go
            // through. Any other part returns here before mModelPart or the skeleton is touched.
            if ((bool)bodyRecord["PART_MUTEX"] &&
                part != eModelPart.eBody && part != eModelPart.eWeapon)
            {
                //当前身体是隐藏的情况下，除了换裸体外，其它部分不进行消除隐藏设置
                return;
            }
        }

        // The current animation name and loop flag are saved so they can be replayed after the
        // reset below.
        string name = GetCurrentAnimName();
        bool bLoop = mAnim.IsLoop();

        DataRecord config = DataCenter.mModelTable.GetRecord(modelIndex);
        if (config == null)
            return;

        SkeletonAnimation skeleton_animation = GameCommon.GetComponentTryChild<SkeletonAnimation>(mMainPart);
        if (skeleton_animation == null)
        {
            return;
        }
        bool bFlipX = skeleton_animation.skeleton.FlipX;
        bool bRunning = mAnim.IsLoop();

        // Clearing the tracks and resetting returns the skeleton to its setup pose before
        // attachments are rebuilt.
        skeleton_animation.state.ClearTracks();
        skeleton_animation.AnimationName = string.Empty;
        skeleton_animation.Reset();

        // Copies the "default" skin into a new skin named "game" and sets it on the skeleton. Any
        // earlier "game" skin is removed from the skeleton data's list before the new one is
        // added, so the name is listed once.
        var defaultSkin = skeleton_animation.skeleton.data.FindSkin("default");
        if (defaultSkin != null)
        {
            Spine.Skin skin = new Spine.Skin("game");
            defaultSkin.CopyTo(skin);
            skeleton_animation.skeleton.Skin = skin;//要保证后续的换皮肤的时候具有过度的功能，就不能移除mSkin节点，因此这里替换成非sharesharemet的方式的初始化

            Spine.Skin gameSkin = skeleton_animation.skeleton.data.FindSkin("game");
            if (gameSkin != null)
            {
                skeleton_animation.skeleton.data.skins.Remove(gameSkin);
            }
            skeleton_animation.skeleton.data.skins.Add(skin);
            
            skeleton_animation.skeleton.SetSkin("game");//通过这个设置让skin节点产生修改
            skeleton_animation.initialSkinName = "game";
        }

        // The saved flip is restored, then the new part's record is stored.
        skeleton_animation.skeleton.FlipX = bFlipX;
        mModelPart[(int)part] = config;


        // Every part whose record differs from the main record is rebuilt from scratch. _HidePart
        // clears the slots that the main record lists for that part and notes which of them were
        // showing. _AttackModelPart then attaches the part's entries.
        DataRecord body = mModelPart[(int)eModelPart.eMain];

        for (eModelPart i = eModelPart.eMain; i < eModelPart.eTotal; ++i)
        {
            if (mModelPart[(int)i] != null)
            {
                if (mModelPart[(int)i] != body)
                {
                    Dictionary<string, bool> showSlot = new Dictionary<string, bool>();
                    _HidePart(i, body, ref showSlot);
                    _AttackModelPart(i, ref showSlot);
                }
            }
        }

        // valid is set around one manual _LateUpdate so the mesh reflects the new attachments at
        // once; valid ends false.
        skeleton_animation.valid = true;
        skeleton_animation._LateUpdate();
        skeleton_animation.valid = false;
        if (name != string.Empty)
        {
            mAnim.Play(name, bLoop);
        }

        // The skin rebuild removed expression attachments, so the current expression is reapplied
        // at its priority.
        if (mExpressionIndex > 0)
        {
            PlayExpression(mExpressionIndex, mExpressionPriority);
        }
        OnModelChanged();
    }

    //隐藏角色部件
    public void _HidePart(eModelPart part, DataRecord modelConfig, ref Dictionary<string, bool> showSlot)
    {
        SkeletonAnimation skel = GameCommon.GetComponentTryChild<SkeletonAnimation>(mMainPart);
        if (skel == null)
        {
            return;
        }

        DataRecord attack_record = modelConfig;
        if (attack_record != null)
        {
            // Column format: entries separated by ';', each split on '/', with the second field
            // naming the slot. For example "a/head/h1;a/hair/h2" targets slots head and hair. An
            // empty or null value leaves the skeleton unchanged.
            string att = (string)attack_record[GetPartIndex(part)];

            if (att == string.Empty || att == null)
                return;
            char[] ss = new char[] { ';' };
            string[] atts = att.Split(ss);
            char[] space = new char[] { '/' };
            foreach (var attack in atts)
            {
                string[] slot = attack.Split(space);
                if (slot.Length > 1)
                {
                    Slot bodySlot = skel.skeleton.FindSlot(slot[1]);
                    if (bodySlot != null)
                    {
                        // Records whether the slot had an attachment before clearing it;
                        // _AttackModelPart uses this to decide visibility.
                        showSlot[slot[1]] = bodySlot.Attachment != null;
                        bodySlot.Attachment = null;
                    }
                }
            }
        }
    }

    //装备角色部件
    public void _AttackModelPart(eModelPart part, ref Dictionary<string, bool> showSlot)
    {
        SkeletonAnimation skel = GameCommon.GetComponentTryChild<SkeletonAnimation>(mMainPart);
        if (skel == null)
        {
            return;
        }

        DataRecord attack_record = mModelPart[(int)part];
        if (attack_record != null)
        {
            GameObject main_part;
            // A record equal to the main one takes attachments from the role's own model.
            // Otherwise the prefab at RES_FILE is loaded as a template only, without being
            // instantiated.
            if (attack_record == mModelPart[(int)eModelPart.eMain])
            {
                main_part = mMainPart;
            }
            else
            {
                string path = (string)attack_record.getData("RES_FILE");
                main_part = Resources.Load(path, typeof(GameObject)) as GameObject;
            }

            if (main_part != null)
            {
                var others = GameCommon.GetComponentTryChild<SkeletonAnimation>(main_part);
                if (others != null)
                {
                    string att = (string)attack_record[GetPartIndex(part)];

                    if (att == string.Empty || att == null)
                        return;
                    char[] ss = new char[] { ';' };
                    string[] atts = att.Split(ss);
                    char[] space = new char[] { '/' };
                    foreach (var attack in atts)
                    {
                        string[] slot = attack.Split(space);
                        if (slot.Length > 1)
                        {
                            Slot bodySlot = skel.skeleton.FindSlot(slot[1]);
                            var bodyIndex = skel.skeleton.FindSlotIndex(slot[1]);

                            if (bodyIndex >= 0 && bodySlot != null)
                            {
                                try
                                {
                                    // The whole entry string is looked up in the template's
                                    // skeleton data. The result is registered in the role's skin
                                    // at that slot index under the third field as its name.
                                    var attackment = SpineAttachment.GetAttachment(attack, others.skeletonDataAsset);
                                    if (attackment == null)
                                    {
                                        LOG.logError(others.skeletonDataAsset.name + " No exist >" + attack);
                                    }
                                    skel.skeleton.Skin.AddAttachment(bodyIndex, slot[2], attackment);

                                    bool bbody = false;
                                    bool bpart = showSlot.TryGetValue(slot[1], out bbody);
                                    // The attachment is shown if the slot already has one, if it
                                    // was showing before _HidePart, or if _HidePart never touched
                                    // it. A slot that was empty before hiding stays empty,
                                    // although the attachment is still registered in the skin.
                                    if (bodySlot.Attachment != null || bbody || !bpart)
                                        bodySlot.Attachment = attackment;
                                }
                                catch (Exception ee)
                                {
                                    LOG.logError(ee.ToString());
                                }
                                catch
                                {

                                    LOG.logError("Attack fail >" + attack + ", to >" + slot[1]);
                                }
                            }
                        }
                    }
                }
            }
            // Refreshes the skeleton after each part, even when no attachment was added.
            skel._LateUpdate();
        }
    }

    //播放角色表情动画
    public override ulong PlayExpression(int nExpressionIndex, int priority = 0)
    {
        //高优先级打断低优先级
        if (priority < mExpressionPriority)
        {
            return 0;
        }

        NiceTable expressionTable = TableManager.GetTable("Expression");
        if (expressionTable == null)
        {
            LOG.logError("Expression table no exist");
            return 0;
        }
        DataRecord cfg = expressionTable.GetRecord(nExpressionIndex);
        if (cfg == null)
        {
            LOG.logError("No exist Expression config >" + nExpressionIndex);
            return 0;
        }

        //播放动画
        string modelFieldName = (string)cfg["MODEL_FIELD"];
        // An empty MODEL_FIELD returns 0 without changing any expression state.
        if (modelFieldName != string.Empty)
        {
            ChangeExpression(modelFieldName, true);

            mExpressionIndex = nExpressionIndex;
            // Entering Idle restarts the blink timer with a random float delay of 0.5 to 3.0
            // seconds.
            if (mExpressionIndex == (int)eExpressionIndex.Idle)
            {
                mExpressionTime = 0f;
                mExpressionDelayTime = UnityEngine.Random.Range(0.5f, 3.0f);
                mbBiYaning = false;
            }
            mExpressionPriority = priority;
            // A fresh id is issued on every play. The timer passes it to OnExpressionFinish after
            // TIME seconds, and StopExpression ignores ids that no longer match, so an older timer
            // cannot end a newer expression. When TIME is 0 or less, no timer is set.
            mExpressionID = EventCenter.Self.AlloctEventID();

            //使用时间判断动画是否结束
            float play_time = (float)cfg["TIME"];
            if(play_time > 0)
                EventCenter.WaitAction(this, "OnExpressionFinish", mExpressionID, play_time);
            return mExpressionID;
        }
        return 0;
    }

    //停止角色表情动画
    public override void StopExpression(ulong expressionID)
    {
        // Hides the current expression's attachments, clears index, id and priority, then plays
        // Idle at priority 0.
        if (expressionID == mExpressionID && mExpressionIndex > 0)
        {
            ChangeExpression((string)TableManager.GetData("Expression", mExpressionIndex, "MODEL_FIELD"), false);
            mExpressionID = 0;
            mExpressionIndex = 0;
            mExpressionPriority = 0;
            PlayExpression((int)eExpressionIndex.Idle);
        }
    }

    //表情播放结束
    public bool OnExpressionFinish(System.Object param)
    {
        // The parameter is the expression id given to WaitAction. Returning true reports the
        // callback as handled.
        ulong expressionID = (ulong)param;
        StopExpression(expressionID);
        return true;
    }

    //改变角色表情
    public void ChangeExpression(string modelFieldName, bool bShow)
    {
        DataRecord body = mModelPart[(int)eModelPart.eMain];
        if (body != null)
        {
            // Reads the eMain record's column named by modelFieldName; each ';'-separated entry is
            // shown or hidden in turn.
            string atts = (string)body[modelFieldName];
            char[] ss = new char[] { ';' };
            string[] att_array = atts.Split(ss);
            foreach (var attack in att_array)
            {
                _ShowOrHideAttackment(attack, bShow);
            }
        }
    }

    //显示或者隐藏角色表情
    public void _ShowOrHideAttackment(string slotAndAttackment, bool bShow)
    {
        SkeletonAnimation skel = GameCommon.GetComponentTryChild<SkeletonAnimation>(mMainPart);
        if (skel == null)
        {
            return;
        }

        char[] space = new char[] { '/' };
        string[] slotSplit = slotAndAttackment.Split(space);
        if (slotSplit.Length > 1)
        {
            Slot bodySlot = skel.skeleton.FindSlot(slotSplit[1]);
            if (bodySlot != null)
            {
                // Showing needs at least three '/' fields. Otherwise, and whenever bShow is false,
                // the slot is cleared. A missing attachment is logged and leaves the slot as it
                // was.
                if (slotSplit.Length > 2 && bShow)
                {
                    var attackment = SpineAttachment.GetAttachment(slotAndAttackment, skel.skeletonDataAsset);
                    if (attackment == null)
                    {
                        LOG.logError(skel.skeletonDataAsset.name + " No exist Attachment >" + slotAndAttackment);
                    }
                    else
                    {
                        bodySlot.Attachment = attackment;
                    }
                }
                else
                {
                    bodySlot.Attachment = null;
                }
            }
            else
            {
                LOG.logError("No exist slot >" + slotSplit[1]);
            }
        }
    }

    //创建角色模型
    public override bool CreateModel(int modelIndex, eModelPart part)
    {
        // For eMain, every part entry gets this config, existing children are destroyed, and then
        // the base builds the model. mbUseAttachmentTimeLine is turned off on the new skeleton.
        if (part == eModelPart.eMain)
        {
            DataRecord config = DataCenter.mModelTable.GetRecord(modelIndex);
            for (int i = 0; i < (int)eModelPart.eTotal; ++i)
            {
                mModelPart[i] = config;
            }

            foreach (Transform child in mMainObject.transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            bool bb = base.CreateModel(modelIndex, part);
            SkeletonAnimation skeletonAnimation = GameCommon.GetComponentTryChild<SkeletonAnimation>(mMainPart);
            if (skeletonAnimation != null)
            {
                skeletonAnimation.Skeleton.mbUseAttachmentTimeLine = false;
            }
            return bb;
        }

        // Other parts need the main part to exist. Only the one slot from GetSlotsName is
        // replaced, with the attachment named in the part's column. mModelPart is not updated, and
        // the result is true only when the slot was set.
        if (mMainPart == null)
            return false;

        DataRecord cfg = DataCenter.mModelTable.GetRecord(modelIndex);
        if (cfg != null)
        {
            string resPath = (string)cfg.getData("RES_FILE");
            GameObject templatePart = Resources.Load(resPath, typeof(GameObject)) as GameObject;
            if (templatePart != null)
            {
                var templateAnim = templatePart.GetComponent<SkeletonAnimation>();
                if (templateAnim != null)
                {
                    SetVisible(true);
                    SkeletonAnimation skeletonAnimation = mMainPart.GetComponentInChildren<SkeletonAnimation>();
                    if (skeletonAnimation == null)
                    {
                        return false;
                    }
                    Slot slot = skeletonAnimation.skeleton.FindSlot(GetSlotsName(part));
                    if (slot != null)
                    {
                        try
                        {
                            slot.Attachment = SpineAttachment.GetAttachment((string)cfg[GetPartIndex(part)], templateAnim.skeletonDataAsset);
                            return true;
                        }
                        catch (System.Exception ee)
                        {
                            LOG.logError(ee.ToString());
                        }
                        catch
                        {

                            LOG.logError("Attack fail >" + (string)cfg[GetPartIndex(part)]);
                        }
                    }
                    else
                    {
                        LOG.logError("Solt no found >" + GetSlotsName(part));
                    }
                    return false;
                }
            }
        }

        return false;
    }

    //初始化角色渲染层级
    public virtual void InitSortingOrder()
    {
        // Town scenes use OrderInLayer. Elsewhere, a role in the current troop adds its member
        // index to mOrder; for example, mOrder 10 at index 2 becomes 12. Each call adds the index
        // again.
        if (GameScene.Self is TownScene)
        {
            //这里用层级排序主要是为了保证当重复执行层级排序的时候，已经计算了优先级的时候不会再重复计算
            OrderInLayer();
        }
        else
        {
            if (mMeshRenderer != null && CharacterGameData.Self.mRoleTroopData.HaveTroop())
            {
                for (int i = 0; i < CharacterGameData.Self.mRoleTroopData.mTroopData.mMemberList.Count; i++)
                {
                    if (mDBID == CharacterGameData.Self.mRoleTroopData.mTroopData.mMemberList[i].mDBID)
                    {
                        mOrder += i;
                        break;
                    }
                }

                mMeshRenderer.sortingOrder = mOrder;
            }

            UpdateChiBangOrder();
        }
    }

    //更新羽毛的层级
    public void UpdateChiBangOrder()
    {
        if(mMeshRenderer != null && mChiBang != null)
        {
            var render = GameCommon.GetComponentTryChild<MeshRenderer>(mChiBang);
            if(render != null)
            {
                // Keeps the wing one sorting step behind the body.
                render.sortingOrder = mMeshRenderer.sortingOrder - 1;
            }
        }
    }

    //更新角色层级
    public override void OrderInLayer()
    {
        base.OrderInLayer();

        //更新羽毛的层级
        if (GameScene.Self is TownScene)
        {
            UpdateChiBangOrder();
        }
    }

    //销毁角色
    public override void OnDestroy()
    {
        // Base teardown runs first, then the pet, equipment effects, death effect, chat bubble and
        // click effect are released.
        base.OnDestroy();
        UnloadPet();

        ClearEquipEffect();
        if (mDeadEffect != null)
            mDeadEffect.Finish();
        mDeadEffect = null;
        if (mChatTextEvent != null)
        {
            mChatTextEvent.Finish();
            // Clearing the owner lets SayTextPool hand this event to another role.
            mChatTextEvent.SetOwner(null);
        }
        mOldScale = Vector3.zero;
        if (mClickEffect != null)
        {
            mClickEffect.Finish();
            mClickEffect = null;
        }
    }

    //角色死亡播放死亡动画
    public override void OnDead()
    {
        base.OnDead();
        StopAI();
        UnloadPet();
        StopMove(true);

        // DEAD_EFFECT is read without a null check on mConfigRecord. A positive index plays the
        // effect scaled by 60.
        int nDeadEffectIndex = (int)mConfigRecord["DEAD_EFFECT"];
        if (nDeadEffectIndex > 0)
        {
            mDeadEffect = PlayEffect(nDeadEffectIndex);
            if (mDeadEffect != null && mDeadEffect.IsOk())
            {
                
                float newscale = 60f;
                
                mDeadEffect.Scale(newscale);
            }
        }

        // Only a role with a name triggers the top message.
        if (!string.IsNullOrEmpty(mName))
        {
            UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家 {0} 已经阵亡"), mName));
        }

        // The role is moved to the ground before the non-looping death animation.
        ToNearGround();

        ImmPlayAnim(CommonParam.DeadAnim, false);
    }

    //角色死亡隐藏节点
    public void OnDeadHide(System.Object p)
    {
        // Hides the role only if it is still dead when this runs. Delayed death effects are
        // finished either way.
        if (IsDead())
        {
            SetVisible(false);
        }

        if (mDelayEffectOnDie.Count > 0)
        {
            foreach (BaseEffect effect in mDelayEffectOnDie)
            {
                effect.Finish();
            }
            mDelayEffectOnDie.Clear();
        }

        CameraTrack cameraTrack = Camera.main.GetComponent<CameraTrack>();
        // If the camera is tracking this role, it switches to another player's view, passing 3.0f.
        if (cameraTrack != null && cameraTrack.mTraceActObj == this)
        {
            cameraTrack.AttachToRandomPlayerView(3.0f);
        }
    }

    //播放说话气泡
    public virtual void Say(string sayText)
    {
        // The first call takes a finished, ownerless bubble from the pool. If none is free, it
        // starts a new event and registers it in the pool. Later calls only reset the text.
        if (mChatTextEvent == null)
        {
            mChatTextEvent = SayTextPool.FindFinishAndOwnerIsNullEvent(SAY_CHAT_TYPE.eRoleChat) as RoleChatTextEvent;
            if (mChatTextEvent != null)
            {
                mChatTextEvent.SetOwner(this);
                mChatTextEvent.Reset(sayText);
            }
            else
            {
                mChatTextEvent = EventCenter.Self.StartEvent("RoleChatTextEvent") as RoleChatTextEvent;
                if (mChatTextEvent != null)
                {
                    mChatTextEvent.Start(this, sayText);
                    SayTextPool.OnCreatEvent(SAY_CHAT_TYPE.eRoleChat, mChatTextEvent);
                }
            }
        }
        else
        {
            mChatTextEvent.Reset(sayText);
        }
    }

    //初始化角色宠物
    public void InitPet(int petIndex, int evolveLevel, int level, string name, string greeting)
    {
        // Id 0 means no pet and nothing changes. A negative id is logged below.
        if (petIndex == 0)
        {
            return;
        }

        if (petIndex > 0)
        {
            UnloadPet();

            // Takes the first free object id counting down from -1000 to -1499. If all are taken,
            // the id stays Int32.MinValue.
            int start = -1500; //从-1000到-1500之间找空闲索引
            int end = -1000;
            int index = Int32.MinValue;
            for(int i = end; i > start; i--)
            {
                if(ObjectManager.Self.GetObject(i) == null)
                {
                    index = i;
                    break;
                }
            }
            mPet = ObjectManager.Self.CreateObject(OBJECT_TYPE.ePET, index) as PetObject;
            mPet.Init(petIndex, evolveLevel);
            mPet.InitPosition(GetPosition());
            mPet.SetOwner(this);
            mPet.SetPetLevel(level);

            DataRecord config = DataCenter.mPetConfig.GetRecord(petIndex);
            if (config != null)
            {
                // An empty name or greeting is filled from the pet config. The greeting is the
                // first chat record, in GetAllRecord order, whose GROUP_ID equals TALK.
                if (name == string.Empty)
                    name = (string)config["NAME"];

                if (greeting == string.Empty)
                {
                    int talk = (int)config["TALK"];
                    foreach (var chat in DataCenter.mMonsterChat.GetAllRecord().Values)
                    {
                        if ((int)chat["GROUP_ID"] == talk)
                        {
                            greeting = (string)chat["CHAT_TEXT"];
                            break;
                        }
                    }
                }
            }
            else
            {
                LOG.logError("PetConfig DataRecord is null >>>" + petIndex);
            }
            mPet.mName = name;
            mPet.mGreeting = greeting;
            mPet.Start();

            mPet.PlayIdleAnim(false);
            mPet.ShowTitleAndName();
        }
        else
        {
            LOG.logError("can not find pet>>>>" + petIndex);
        }
    }

    //销毁宠物
    public void UnloadPet()
    {
        if (mPet != null)
        {
            // The pet is removed from ObjectManager before its owner is cleared and it is
            // destroyed.
            ObjectManager.Self.RemoveObject(mPet.mID);
            mPet.SetOwner(null);
            mPet.OnDestroy();
            mPet = null;
        }
    }

    public void SetChangeEquipDic(Dictionary<int, Dictionary<eEquipShowPriority, int>> changeEquipDic)
    {
        // Stores the given dictionary itself, so later edits through either reference are shared.
        mChangeEquipDic = changeEquipDic;
    }

    public Dictionary<int, Dictionary<eEquipShowPriority, int>> GetChangeEquipDic()
    {
        return mChangeEquipDic;
    }

    public void InitChangeModelPartDataWhenEmpty()
    {
        // Covers change parts 1 to 5; part 0 gets no default.
        for (int i = 1; i < 6; i++)
        {
            int nModelIndex = 0;
            if(mCharGender == CHAR_GENDER.GENDER_MALE)
            {
                nModelIndex = (int)mConfigRecord["MODEL_MAN"];
            }
            else if(mCharGender == CHAR_GENDER.GENDER_FEMAIL)
            {
                nModelIndex = (int)mConfigRecord["MODEL_WOMAN"];
            }

            AddOrRemoveChangeModelPartData(i, eEquipShowPriority.eEmpty, nModelIndex);
        }
    }

    public void AddOrRemoveChangeModelPartData(int changePart, eEquipShowPriority ePriority, int changeID)
    {
        // Inserts or overwrites the model index for this part and priority.
        if (mChangeEquipDic.ContainsKey(changePart))
        {
            if (mChangeEquipDic[changePart].ContainsKey(ePriority))
            {
                mChangeEquipDic[changePart][ePriority] = changeID;
            }
            else
            {
                mChangeEquipDic[changePart].Add(ePriority, changeID);
            }
        }
        else
        {
            Dictionary<eEquipShowPriority, int> tmpDic = new Dictionary<eEquipShowPriority, int>();
            tmpDic.Add(ePriority, changeID);
            mChangeEquipDic.Add(changePart, tmpDic);
        }
    }

    public override void StartChangeModelAllPart()
    {
        foreach (int changePart in mChangeEquipDic.Keys)
        {
            StartChangeModelPart(changePart);
        }
    }

    public void StartChangeModelPart(int changePart)
    {
        Dictionary<eEquipShowPriority, int> tmpDic = null;
        if (mChangeEquipDic.TryGetValue(changePart, out tmpDic))
        {
            // Priorities are sorted as integers and walked from highest down. The first positive
            // model index is applied and the method returns. Storing 0 under a priority lets the
            // next lower one show. Part 0 is never applied.
            List<int> priorityList = new List<int>();
            foreach (eEquipShowPriority priority in tmpDic.Keys)
            {
                priorityList.Add((int)priority);
            }
            priorityList.Sort();
            for (int i = priorityList.Count - 1; i > -1; i--)
            {
                int changeID = tmpDic[(eEquipShowPriority)priorityList[i]];
                if (changeID > 0 && changeID != 0)
                {
                    if(changePart != 0)
                    {
                        ChangeModelPart(changeID, (eModelPart)changePart);
                        return;
                    }
                }
            }
        }
        else
        {
            LOG.logError("do not contain equipIndex of changePart>>>" + changePart);
        }
    }

    public virtual void ClearEquipEffect() //清除脚下效果
    {
        foreach (var effect in mEquipEffects)
        {
            effect.Finish();
        }
        mEquipEffects.Clear();
    }

    private void CheckEquipEffects()
    {
        // Both selections are reset to none before equipment is scanned again.
        mSelectedGroupEffect.effectId = 0;
        mSelectedWeaponEffect.effectId = 0;

        foreach (var equip in mUseEquipDic)
        {
            int equipId = equip.Value;

            DataTable.DataRecord equipData = DataCenter.mEquipConfig.GetRecord(equipId);
            if (equipData == null)
            {
                LOG.logError("EquipConfig DataRecord is null >>> " + equipId);
                continue;
            }

            bool bHandWeapon = (bool)equipData["WEAPON_TYPE"];
            // The first hand weapon in dictionary order ends the scan, whether or not it has an
            // effect. A weapon's effect is selected only when SHOW_EFFECT is above 0.
            if (bHandWeapon)
            {
                int nShowEffect = (int)equipData["SHOW_EFFECT"];
                if (nShowEffect > 0)
                {
                    mSelectedWeaponEffect = new EffectData { effectId = nShowEffect, effectScale = (float)equipData["SHOW_EFFECT_SCALE"] };
                }
                break;
            }
        }

        // Picks the group with the most worn items; on a tie the lower group id wins. For example,
        // groups 7 and 4 with 3 items each select group 4.
        var groupEquipIds = RoleEquipData.GetEquipGroups(mUseEquipDic.Select((KeyValuePair<int, int> kv) => kv.Value));
        int nHighGroupId = 0;
        int nHighGroupCount = 0;
        if (groupEquipIds.Count > 0)
        {
            foreach (var group in groupEquipIds)
            {
                int nEquipCount = group.Value.Count;
                if(nEquipCount > nHighGroupCount)
                {
                    nHighGroupCount = nEquipCount;
                    nHighGroupId = group.Key;
                }
                else if(nEquipCount == nHighGroupCount)
                {
                    if(nHighGroupId > group.Key)
                    {
                        nHighGroupId = group.Key;
                    }
                }
            }
        }

        if(nHighGroupId > 0)//在整个装备库获取组合数量最多的装备组合进行显示
        {
            var groupEffects = RoleEquipData.GetEquipGroupEffectInfos(nHighGroupId);

            // Searches down from the worn count to the nearest defined tier. For example, 4 worn
            // items with tiers 2 and 3 defined select tier 3.
            for (int i = nHighGroupCount; i > 0; --i)
            {
                if (groupEffects.ContainsKey(i))
                {
                    mSelectedGroupEffect = groupEffects[i];
                    break;
                }
            }
        }
    }

    public override void Start()
    {
        // Equipment effects are shown before sorting order is set.
        base.Start();
        ShowEquipEffect();

        InitSortingOrder();
    }

    public virtual void ShowEquipEffect()
    {
        // Old effects are finished before new selections are made, so repeated calls do not stack
        // effects.
        ClearEquipEffect();
        CheckEquipEffects();

        if (mSelectedWeaponEffect.effectId > 0) //显示武器特效
        {
            float effectScale = mSelectedWeaponEffect.effectScale;
            // Effect scale is clamped to at least 1.
            if (effectScale < 1)
            {
                effectScale = 1;
            }

            BaseEffect effect = PlayEffect(mSelectedWeaponEffect.effectId);
            if (effect != null)
            {
                effect.Scale(effectScale);
                mEquipEffects.Add(effect);
            }
        }


        if (mSelectedGroupEffect.effectId > 0) //显示组合特效
        {
            float effectScale = mSelectedGroupEffect.effectScale;
            if (effectScale < 1)
            {
                effectScale = 1;
            }

            BaseEffect effect = PlayEffect(mSelectedGroupEffect.effectId);
            if (effect != null)
            {
                effect.Scale(effectScale);
                mEquipEffects.Add(effect);
            }
        }
    }

   public int GetEquipIndexByType(int locationType)
   {
        // Returns 0 when nothing is worn at that location.
        if (mUseEquipDic.ContainsKey(locationType))
        {
            return mUseEquipDic[locationType];
        }
        return 0;
    }


    public void AddUseEquip(int locationType, int index)
   {
        if (mUseEquipDic.ContainsKey(locationType))
        {
            mUseEquipDic[locationType] = index;
        }
        else
        {
            mUseEquipDic.Add(locationType, index);
        }
    }

    public void RemoveUseEquip(int locationType, int index)
    {
        // Removes the entry by location alone.
        if (mUseEquipDic.ContainsKey(locationType))
        {
            mUseEquipDic.Remove(locationType);
        }
    }

    public int GetUsingFashionHeadIndex()
    {
        // Returns the worn fashion-head equip index only when its ICON_HEAD is above 0; otherwise
        // returns 0.
        int type = (int)EQUIP_LOCATION.FASHION_HEAD;
        if (mUseEquipDic.ContainsKey(type))
        {
            int equipId = mUseEquipDic[type];
            DataTable.DataRecord equipData = DataCenter.mEquipConfig.GetRecord(equipId);
            if (equipData != null)
            {
                int headIconIndex = (int)equipData["ICON_HEAD"];
                if (headIconIndex > 0)
                {
                    return equipId;
                }
            }
            else
            {
                LOG.logError("EquipConfig DataRecord is null >>> " + equipId);
            }
        }
        return 0;
    }

    public override void OnPress(bool bPress)
    {
        if (bPress)
        {
            // Pressing enlarges the model to 110% of the captured scale; releasing restores it.
            mMainObject.transform.localScale = mOldScale * 1.1f;
        }
        else
        {
            mMainObject.transform.localScale = mOldScale; ;
        }
    }

    public override void OnClick()
    {
        // Clicks react only in town. The previous click effect is finished, effect 20020 plays,
        // and the info window opens with this role.
        if (GameScene.Self is TownScene)
        {
            if (mClickEffect != null)
            {
                mClickEffect.Finish();
            }            
            mClickEffect = PlayEffect(20020);
            UI.OpenWindow("WatchPlayerInfoWindow", this);
        }
    }

    public override void SetLevel(int nLevel)
    {
        base.SetLevel(nLevel);
        if (mTitleAndName != null)
        {
            // Name plate text is "Lv.N " followed by the name.
            mTitleAndName.mName = string.Format("Lv.{0} ", mLevel) + mName;
            mTitleAndName.SetNameInfo();

            ShowVipLevel();
        }
    }

    //显示角色血条以及名字与称号
    public override void ShowTitleAndName()
    {
        // No name plate is made for models on the UI layer.
        if (mMainObject.layer == CommonParam.UILayer)
        {
            return;
        }

        if (!string.IsNullOrEmpty(mName))
        {
            // The first call creates and starts the name plate; later calls only refresh the
            // titles.
            if (mTitleAndName == null)
            {
                base.ShowTitleAndName();
                if (mTitleAndName != null)
                {
                    mTitleAndName.mName = string.Format("Lv.{0} ", mLevel) + mName;
                    mTitleAndName.mOutLineColor = Color.black;
                    mTitleAndName.Start(this);
                    ShowVipLevel();
                }
            }
            else
            {
                mTitleAndName.SetTitlesInfo();
            }
        }

        if (mTitleAndName != null)
        {
            // Plate visibility follows mIsInSilentMode whenever a plate exists.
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

    //广播角色经验变化
    public void ShowExpChanged(int changedExp)
    {
        if (mTitleAndName == null)
        {
            return;
        }

        mTitleAndName.ShowExpChanged(changedExp);
    }

    //显示角色是否在队伍里面
    public void ShowTeamTag(int teamIndex)
    {
        if (mTitleAndName == null)
        {
            return;
        }

        string atlasName = "TroopAtlas";
        string textureName = "zudui_53";
        mTitleAndName.InitTeamTag(teamIndex, atlasName, textureName);
        // The tag is made visible only if the leader flag is already set; otherwise it is left as
        // InitTeamTag set it.
        if (mbLeader)
        {
            mTitleAndName.VisibleTeamTag(true, true);
        }


    }

    //显示角色是否为队长
    public void ShowCaptainLogo(bool visible)
    {
        if (mTitleAndName == null)
        {
            return;
        }

        // The flag is stored only when a name plate exists, since the method returns before that
        // otherwise.
        mbLeader = visible;
        mTitleAndName.VisibleTeamTag(mbLeader, true);
    }

    //显示角色vip等级
    public void ShowVipLevel()
    {
        if (mTitleAndName == null)
        {
            return;
        }

        mTitleAndName.ShowVipLevel(mVipLevel);
    }

    //显示是否是自动移动路径
    public virtual void ShowAutoMovePathLogo(bool visible)
    {

    }

    //是否组队跟随
    public virtual void ShowFollowLogo(bool visible)
    {

    }

    //角色移动开始
    public override void OnMoveBegin()
    {
        // Starting to move cancels any pending switch to idle.
        if (mWaitToIdle != null)
        {
            mWaitToIdle.Finish();
        }
    }

    //角色移动结束
    public override void OnMoveEnd()
    {
        // The current AI can consume the move end; otherwise the wait-to-idle event is created
        // once and rerun.
        if (mCurrentAI != null && mCurrentAI.OnMoveEnd())
            return;

        if (mWaitToIdle == null)
        {
            mWaitToIdle = EventCenter.Start("TM_RoleWaitToIdle") as TM_RoleWaitToIdle;
            mWaitToIdle.mRole = this;
        }
        mWaitToIdle.DoEvent();
    }

    //位置发生变化时调用
    public override void OnPositionChanged()
    {
        base.OnPositionChanged();
        // After each move, equipment effects are re-layered one step behind the body.
        EffectOrderInLayer();
    }

    //设置特效层级
    public virtual void EffectOrderInLayer()
    {
        foreach (var effect in mEquipEffects)
        {
            // Finished effects are skipped, and nothing changes without a mesh renderer.
            if (effect != null && !effect.GetFinished() && mMeshRenderer != null)
            {
                effect.SetRenderLayer(mMeshRenderer.sortingOrder - 1);
            }
        }
    }

    public override bool SetRangeVisible(bool bv)
    {
        // Effects are toggled only when the base reports true, and only those that report IsOk.
        bool result = base.SetRangeVisible(bv);
        if (result)
        {
            foreach (var effect in mEquipEffects)
            {
                if (effect.IsOk())
                {
                    effect.GetMainNode().SetActiveBetter(bv);
                }
            }
        }
        return result;
    }
}
