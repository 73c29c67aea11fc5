/*
 * Represents a movable, animated 2D game object, and builds on the base object with attribute
 * data, ground placement, jumping, animation, buffs, shadow and title UI, camera-range culling and
 * follower chains. Init reads the object's skills from config, and SetReceievedData applies server
 * attributes and stores pre-start buffs. Start plays the idle animation, starts the AI and
 * attaches the stored buffs. Update then ticks the move component, fires OnLookEnemy and culls the
 * object by distance from the camera. Movement, jumping and dropping go through mMoveComponent.
 * Scene queries keep mWalkGround set to the line the object stands on. The unfinished entries of
 * mAffectList decide whether movement, animation and AI are held, and whether the object is
 * invulnerable or in super armor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ActiveObject : BaseObject
{
    /// <summary>
    /// Every move, jump, drop and stop is handed to this component, and IsJumping and IsMoving ask
    /// it rather than reading local flags.
    /// </summary>
    public Move2DComponent mMoveComponent = new Move2DComponent_Town();
    public float mMoveSpeed = 1f;
    /// <summary>
    /// Replaced by InitJumpData from config, where a negative value becomes 480, and again by
    /// UpdateAttributeData from the attribute data.
    /// </summary>
    public float mJumpHeight = 480f;
    public float mJumpSpeed = 100f;
    public float mJumpDropSpeed = 200f;

    public SimpleRNG.SimpleRNGCore mRandom = new SimpleRNG.SimpleRNGCore();

    /// <summary>
    /// Set by CreateModel to the loaded model object. GetAttackPoint measures the attack height in
    /// this object's local space.
    /// </summary>
    protected GameObject mMainPart;         //主部件（判断攻击点）
    public Transform mLastOldParent;
    public int mLastOldRenderOrder = 0;
    /// <summary>
    /// Set to null at the very end of OnDestroy.
    /// </summary>
    public tObjectAnim mAnim = new ObjSpineAnimation();
    public BaseAttributeData mAttributeData = new BaseAttributeData();
    public Vector3 mLookAtPos;
    public float mAttackHeight = 0.0f;
    protected NiceSprite mShadow;
    
    public Logic.tEvent mWarnEffect;
    public Logic.tEvent mShakeEvent;

    /// <summary>
    /// Buffers finished and emptied by ClearAllBuffers along with mStartBuffer and mAffectList.
    /// </summary>
    public Dictionary<int, GameBuffer> mBufferBuffers = new Dictionary<int, GameBuffer>();
    public GameBuffer mStartBuffer;
    public Skill mAffectMoveSkill;
    /// <summary>
    /// Active affect buffs. HoldMove, HoldAnim, HoldAI, NowWuDi and IsSuperArmor scan this list and
    /// skip finished entries. AppendBuffer adds to it. Start, ClearAllBuffers and OnDestroy empty
    /// it, and RemoveFinishedAffectedBuffer replaces it with a compacted list.
    /// </summary>
    public List<AffectBuffer> mAffectList = new List<AffectBuffer>();
    /// <summary>
    /// Filled by SetReceievedData from the BUFF_DATA blob, then attached and emptied by Start.
    /// </summary>
    protected List<GameBuffer> mPreStartBuffs = new List<GameBuffer>();
    public List<BaseEffect> mDelayEffectOnDie = new List<BaseEffect>();
    /// <summary>
    /// Objects following this one. A follower's index plus one is the slot passed to its AI_Follow.
    /// </summary>
    public List<ActiveObject> mFollowerObjList = new List<ActiveObject>();

    public Logic.tEvent mJianTouEvent;
    public Logic.tEvent mSayTalkEvent;

    public BaseObject mAttacker;
    public int mOrder;

    public tLocation mHeadLocation = tLocation.Create(ELocationType.BONE, new Vector3(0, 1.2f, 0));
    /// <summary>
    /// Facing flag. True keeps the main object at identity rotation, and false turns it 180 degrees
    /// around Y.
    /// </summary>
    public bool mbRight = true;
    public MeshRenderer mMeshRenderer;
    public bool mbRangeVisible;

    public int mAttackSkill;
    public int mJumpAttackSkill;
    public int mLimitationSkill;
    /// <summary>
    /// DB id of the object being followed. FollowEnd treats a negative value as not following, and
    /// resets the id to 0 after it leaves.
    /// </summary>
    public int mFollowedDBID;
    public int mLastAttackerId = 0;

    protected UITitleAndName mTitleAndName;
    public HpBar mUIShowHpBar;
    private bool mIsLittleTimeSlideBreakable;
    /// <summary>
    /// Id of the last slider shown. HideLittleTimeSlide hides the slider only for this id or for a
    /// negative id.
    /// </summary>
    private int mSliderID;
    /// <summary>
    /// Last enemy that OnLookEnemy fired for, so the hook runs once per newly assigned enemy.
    /// </summary>
    protected BaseObject mLookEnemy;
    private TM_SuperArmorShowEffect mSuperArmorEffect;
    /// <summary>
    /// Line the object currently stands on. ToNearGround, ModifyGroundHeight, ResetWalkPath and
    /// ResetWalkLine set it. IsSamePath compares the mWalkPath of two objects' lines.
    /// </summary>
    public LinePath mWalkGround;
    /// <summary>
    /// Set by Jump and JumpEx and cleared by OnJumpFinish. When it is already set, the next jump
    /// plays the second jump animation.
    /// </summary>
    public bool mbJumping;

    public ActiveObject()
    {

    }
    public void SetAttributeData(BaseAttributeData data)
    {
        mAttributeData = data;
    }

    public BaseAttributeData GetAttributeData()
    {
        return mAttributeData;
    }

    /// <summary>
    /// Returns 0 when either the data or its base array is missing. Otherwise the enum's integer
    /// value indexes the array and the entry is truncated to int.
    /// </summary>
    public int GetBaseAttr(CHAR_ATTR_INDEX attrId)
    {
        if (mAttributeData == null || mAttributeData.mBaseAttr == null)
        {
            return 0;
        }

        return (int)mAttributeData.mBaseAttr[(int)attrId];
    }

    /// <summary>
    /// Base initialization runs first so mConfigRecord is available. A missing record is logged,
    /// but the base result is still returned and the skill ids stay unchanged.
    /// </summary>
    public override bool Init(int configIndex, int level)
    {
        bool bSuccess = base.Init(configIndex, level);
        mAttributeData.SetOwer(this);

        if (mConfigRecord != null)
        {
            mAttackSkill = (int)mConfigRecord["ATTACK_SKILL"];
            mJumpAttackSkill = (int)mConfigRecord["JUMP_SKILL"];
        }
        else
        {
            EditorLOG.logError(string.Format("config of object[{0}] NOT inited!!!", configIndex));
        }

        mbRangeVisible = true;
        return bSuccess;
    }

    /// <summary>
    /// Attributes are applied first. Any earlier pre-start buffs are then dropped, and the blob is
    /// read from offset 0: a count, then that many buffs. Entries that fail to build are skipped,
    /// and the rest wait until Start attaches them.
    /// </summary>
    public virtual void SetReceievedData(NiceData data)
    {
        UpdateAttributeData(data);

        mPreStartBuffs.Clear();
        DataBuffer buffData = data.getObject("BUFF_DATA") as DataBuffer;
        if (buffData!=null)
        {
            buffData.seek(0);
            int buffCount = 0;
            buffData.read(out buffCount);
            for (int i = 0; i < buffCount; ++i)
            {
                GameBuffer gameBuff = GameBuffer.BuildPreStartBuff((BaseObject)this, buffData);
                if (gameBuff != null)
                {
                    mPreStartBuffs.Add(gameBuff);
                }
            }
        }
    }
    public override void ShowHp()
    {
        // The base call runs first, then the local HP bar label gets the same value.
        base.ShowHp();

        if (mUIShowHpBar != null)
        {
            mUIShowHpBar.SetPlayerHpLabel(GetHp());
        }
    }

    /// <summary>
    /// Creates the title-and-name UI event only once. Later calls reuse the existing one.
    /// </summary>
    public virtual void ShowTitleAndName()
    {
        if(mTitleAndName==null)
            mTitleAndName = Logic.EventCenter.Self.StartEvent("UI_TitleAndName") as UITitleAndName;
    }

    /// <summary>
    /// Each call takes a fresh id from the shared mServerID counter. For example, if mServerID is
    /// 7, the slider gets id 8. After that, HideLittleTimeSlide(8) hides it and
    /// HideLittleTimeSlide(7) does nothing.
    /// </summary>
    public virtual int ShowLittleTimeSlide(float  seconds , bool  isLeftToRight = true , bool isBreakable = false, DataTable.DataRecord skillRecord = null)
    {
        if (mTitleAndName == null)
            mTitleAndName = Logic.EventCenter.Self.StartEvent("UI_TitleAndName") as UITitleAndName;
        
        mTitleAndName.ShowUISlide(this, seconds, isLeftToRight, skillRecord);

        mIsLittleTimeSlideBreakable = isBreakable;
        mSliderID = ++mServerID;

        return mSliderID;
    }

    /// <summary>
    /// Hides only when the last slider was shown as breakable. The default id -1 is used, so the
    /// hide does not depend on which slider is showing.
    /// </summary>
    public virtual void BreakHideLittleTimeSlide()
    {
        if (!mIsLittleTimeSlideBreakable)
        {
            return;
        }
        HideLittleTimeSlide();
    }

    public virtual void HideLittleTimeSlide(int sliderID = -1)
    {
        if (mTitleAndName != null)
        {
            if (sliderID < 0 || sliderID == mSliderID)
            {
                mTitleAndName.VisibleUISlide(false);
            }
        }
    }
    /// <summary>
    /// Looks for a MeshRenderer under a child named "dragon". When the renderer or the main object
    /// is missing, it returns false and leaves bounds untouched.
    /// </summary>
    public bool GetModelMainBounds(ref Bounds bounds)
    {
        if (mMainObject != null)
        {
            MeshRenderer meshRenderer = GameCommon.FindComponent<MeshRenderer>(mMainObject, "dragon");
            if (meshRenderer != null)
            {
                bounds = meshRenderer.bounds;
                return true;
            }
        }
        return false;
    }

    public virtual int GetFightpower()
    {
        return mAttributeData.mFightPower;
    }

    /// <summary>
    /// The current HP is copied into the attribute data before it is updated. Max HP is applied
    /// first, then HP only when the resulting value is positive, so a zero or negative HP keeps the
    /// object's current HP. Jump height always follows the attributes; a non-positive value is only
    /// warned about.
    /// </summary>
    public virtual void UpdateAttributeData(tNiceData data)
    {
        mAttributeData.mHp = GetHp();
        mAttributeData.UpdateAttributeData(data);
        SetMaxHp(mAttributeData.mMaxHp);
        if (mAttributeData.mHp > 0)
        {
            SetHp(mAttributeData.mHp);
        }

        mJumpHeight = mAttributeData.mJumpHeight;
        if (mJumpHeight <= 0)
        {
            EditorLOG.logWarn(string.Format("Jump heigt of object {0} was zero!", GetID()));
        }
    }

    /// <summary>
    /// Casts a ray straight down from pos, up to 6000 units, against the ground layer only. A hit
    /// on targetCol wins even if other ground is closer. Otherwise the hit with the smallest ray
    /// distance is used. With no hit, height stays at pos.y, the collider is null, and the result
    /// is false.
    /// </summary>
    public static bool CheckGroundHeight(Vector3 pos, Collider2D targetCol, out float height, out Collider2D resultColl)
    {
        int layerMask = 0;
        layerMask = 1 << CommonParam.GroundLayer;
        RaycastHit2D[] hitList = Physics2D.RaycastAll(new Vector2(pos.x, pos.y), new Vector2(0.0f, -1.0f * 1.0f), 3000.0f * 2, layerMask);
        if (hitList != null && hitList.Length > 0)
        {
            //优先使用人物碰撞的出发点
            foreach (RaycastHit2D hitInfo in hitList)
            {
                if (hitInfo.collider == targetCol)
                {
                    height = hitInfo.point.y;
                    resultColl = targetCol;
                    return true;
                }
            }

            //最近的
            float dis = -1.0f;
            RaycastHit2D temphit = new RaycastHit2D();
            foreach (RaycastHit2D hitInfo in hitList)
            {
                float d = hitInfo.distance;
                if (dis < 0.0f || d < dis)
                {
                    temphit = hitInfo;
                    dis = d;
                }
            }

            if (dis >= 0.0f)
            {
                height = temphit.point.y;
                resultColl = temphit.collider;
                return true;
            }
        }
        height = pos.y;
        resultColl = null;
        return false;
    }
    /// <summary>
    /// The ray starts 4000 units above pos and runs 4000 units down, so it covers the span from
    /// pos.y+4000 down to pos.y. The fallback picks the hit whose y is nearest pos.y. For example,
    /// with pos.y 100 and hits at 900 and 150, it picks 150, because 50 is less than 800.
    /// </summary>
    public static bool CheckNearTopGroundHeight(Vector3 pos, Collider2D targetCol, out float height, out Collider2D resultColl)
    {
        int layerMask = 0;
        layerMask = 1 << CommonParam.GroundLayer;
        RaycastHit2D[] hitList = Physics2D.RaycastAll(new Vector2(pos.x, pos.y + 4000.0f), new Vector2(0.0f, -1.0f * 1.0f), 4000.0f, layerMask);
        if (hitList != null && hitList.Length > 0)
        {
            //优先使用人物碰撞的出发点
            foreach (RaycastHit2D hitInfo in hitList)
            {
                if (hitInfo.collider == targetCol)
                {
                    height = hitInfo.point.y;
                    resultColl = targetCol;
                    return true;
                }
            }

            //最近的
            float dis = -1.0f;
            RaycastHit2D temphit = new RaycastHit2D();
            foreach (RaycastHit2D hitInfo in hitList)
            {
                float d = Mathf.Abs(hitInfo.point.y - pos.y);
                if (dis < 0.0f || d < dis)
                {
                    temphit = hitInfo;
                    dis = d;
                }
            }

            if (dis >= 0.0f)
            {
                height = temphit.point.y;
                resultColl = temphit.collider;
                return true;
            }
        }
        height = pos.y;
        resultColl = null;
        return false;
    }

    /// <summary>
    /// Linecasts from pos to pos + dir*dis on the ground layer, so the segment length scales with
    /// the magnitude of dir. On a hit, hitDis is the distance from pos to the nearest hit.
    /// Otherwise hitDis is dis and the result is false.
    /// </summary>
    public static bool CheckBlock(Vector3 pos, Vector3 dir, float dis, out float hitDis)
    {
        int layerMask = 0;
        layerMask = 1 << CommonParam.GroundLayer;
        Vector3 endPos = pos + dir * dis;
        RaycastHit2D[] hitList = Physics2D.LinecastAll(new Vector2(pos.x, pos.y), new Vector2(endPos.x, endPos.y), layerMask);

        if (hitList != null && hitList.Length > 0)
        {
            //取最近的
            float rhDis = -1.0f;
            RaycastHit2D temphit = new RaycastHit2D();
            foreach (RaycastHit2D hitInfo in hitList)
            {
                float d = hitInfo.distance;
                if (rhDis < 0.0f || d < rhDis)
                {
                    temphit = hitInfo;
                    rhDis = d;
                }
            }

            if (rhDis >= 0.0f)
            {
                hitDis = temphit.distance;
                return true;
            }
        }
        hitDis = dis;
        return false;
    }

    public override float GetTopHeight()
    {
        // Reads TOP_HEIGHT through GetConfig and casts it straight to float.
        return (float)GetConfig("TOP_HEIGHT", true);
    }
    /// <summary>
    /// InitJumpData runs first and reads mConfigRecord without a null check. The Rigidbody2D is
    /// made kinematic with rotation frozen, so physics forces and gravity do not move the object
    /// and the move component controls its position. Sorting order and the shadow follow the layer
    /// setup. Super armor visuals start if super armor is already active.
    /// </summary>
    public override void OnInitModelObject()
    {
        InitJumpData();

        base.OnInitModelObject();
        SetCastShadow(false);

        mHeadLocation.SetApplyDirection(EDirectionType.NONE);
        mHeadLocation.SetParam("Bip01 Head");

        mAnim.InitAnim(this);

        Rigidbody2D rigid = mMainObject.GetComponent<Rigidbody2D>();
        if (rigid == null)
        {
            rigid = mMainObject.AddComponent<Rigidbody2D>();
        }
        rigid.gravityScale = 1.0f;
        rigid.freezeRotation = true;
        rigid.isKinematic = true;
        SetLayer(ModelLayer());

        OrderInLayer();
        InitShadow();

        if (IsSuperArmor())
        {
            OnStartSuperArmor();
        }
    }

    /// <summary>
    /// Layer applied to the model by OnInitModelObject and CreateModel. Subclasses override it to
    /// place themselves on another layer.
    /// </summary>
    public virtual int ModelLayer()
    {
        return CommonParam.PlayerLayer;
    }

    /// <summary>
    /// A negative JUMP_HEIGHT falls back to 480, but zero is kept. Jump and drop speeds are copied
    /// from config without any check.
    /// </summary>
    public void InitJumpData()
    {
        int monsterConfigId = (int)mConfigRecord["BATTLE_ID"];
        mJumpHeight = (float)mConfigRecord["JUMP_HEIGHT"];
        if (mJumpHeight < 0)
        {
            mJumpHeight = 480.0f;
        }
        mJumpSpeed = (float)mConfigRecord["JUMP_SPEED"];
        mJumpDropSpeed = (float)mConfigRecord["JUMP_DROP_SPEED"];
    }

    /// <summary>
    /// Uses the first enabled BoxCollider2D on the main object or its children, and falls back to
    /// the object position when there is none.
    /// </summary>
    public override Vector3 GetBodyCenter()
    {
        BoxCollider2D collider = GameCommon.GetEnableComponentTryChild<BoxCollider2D>(mMainObject);
        if (collider != null)
        {

            return collider.bounds.center;
        }
        else
        {
            return GetPosition();
        }
    }
    /// <summary>
    /// Bottom centre of the collider box. For example, a centre y of 50 with a height of 100 gives
    /// a y of 0.
    /// </summary>
    public override Vector3 GetBodyPos()
    {
        BoxCollider2D collider = GameCommon.GetEnableComponentTryChild<BoxCollider2D>(mMainObject);
        if (collider != null)
        {
            Vector3 pos = collider.bounds.center;
            pos.y -= collider.bounds.size.y * 0.5f;
            return pos;
        }
        else
        {
            return GetPosition();
        }
    }

    /// <summary>
    /// Top centre of the collider box. For example, a centre y of 50 with a height of 100 gives a y
    /// of 150.
    /// </summary>
    public override Vector3 GetBodyTopPos()
    {
        BoxCollider2D collider = GameCommon.GetEnableComponentTryChild<BoxCollider2D>(mMainObject);
        if (collider != null)
        {
            Vector3 pos = collider.bounds.center;
            pos.y += collider.bounds.size.y * 0.5f;
            return pos;
        }
        else
        {
            return GetPosition();
        }
    }

    /// <summary>
    /// Returns false while the super armor effect is still running, unless bAll is set. In that
    /// case the effect is finished and the method returns true.
    /// </summary>
    public virtual bool CloseModelEffect(bool bAll = false)
    {
        if (mSuperArmorEffect != null && !mSuperArmorEffect.GetFinished())
        {
            if (!bAll)
            {
                return false;
            }
            else
                mSuperArmorEffect.Finish();
        }

        return true;
    }
    /// <summary>
    /// While a super armor effect is running, CloseModelEffect returns false and this method
    /// returns without restarting it. A finished effect is reused: it is finished again, its
    /// finished flag is reset, its owner is set and the event is restarted.
    /// </summary>
    public virtual void OnStartSuperArmor()
    {

        if (!CloseModelEffect())
            return;

        if (mSuperArmorEffect == null)
        {
            mSuperArmorEffect = Logic.EventCenter.Start("TM_SuperArmorShowEffect") as TM_SuperArmorShowEffect;
        }
        else
        {
            mSuperArmorEffect.Finish();
            mSuperArmorEffect.SetFinished(false);
        }
        
        mSuperArmorEffect.mOwner = this;
        mSuperArmorEffect.DoEvent();
    }

    /// <summary>
    /// The current animation name and loop flag are captured before InitAnim rebinds to the new
    /// model, then replayed on it. Without this, a model swap would drop the running animation.
    /// </summary>
    public override void OnModelChanged()
    {
        string nowAnim = mAnim.NowAnim();
        bool bLoop =  mAnim.IsLoop();

        mAnim.InitAnim(this);
        if (nowAnim != null && nowAnim != string.Empty)
        {
            mAnim.Play(nowAnim, bLoop);
        }

        if (IsSuperArmor())
        {
            OnStartSuperArmor();
        }
    }
    
    /// <summary>
    /// AI and movement stop first, including any jump and without move callbacks. Events, affect
    /// buffs, the shadow, UI and all buffers are finished next. Base teardown runs after that, and
    /// mAnim is cleared last.
    /// </summary>
    public override void OnDestroy()
    {
        StopAI();
        StopMove(true, false);

        if (mJianTouEvent != null)
        {
            mJianTouEvent.Finish();
        }

        foreach (AffectBuffer buff in mAffectList)
        {
            if (buff != null)
            {
                buff.Finish();
            }
        }
        mAffectList.Clear();

        if (mShadow != null)
        {
            mShadow.Destroy();
            mShadow = null;
        }

        if (mWarnEffect != null)
        {
            mWarnEffect.Finish();
            mWarnEffect = null;
        }

        if (mTitleAndName != null)
        {
            mTitleAndName.Finish();
            mTitleAndName = null;
        }

        if (mStartBuffer != null)
        {
            mStartBuffer.Finish();
            mStartBuffer = null;
        }

        if (mSayTalkEvent != null)
        {
            mSayTalkEvent.Finish();
        }

        ClearAllBuffers();

        base.OnDestroy();
        mAnim = null;
    }

    /// <summary>
    /// Loads RES_FILE from RES_BUNDLE as a child of the main object. On success it records the
    /// part, its attack height and the sorting order from ORDER, where 0 becomes 100. It stores the
    /// body renderer for OrderInLayer, adds a collider event owned by this object, replays the
    /// animation and reapplies visibility. It then updates the skeleton immediately rather than
    /// waiting for the next frame.
    /// </summary>
    public override bool CreateModel(int modelIndex, eModelPart part)
    {
        DataTable.DataRecord modelRecord = DataCenter.mModelTable.GetRecord(modelIndex);
        if (modelRecord != null)
        {
            string file = (string)modelRecord.getData("RES_FILE");
            GameObject obj = GameCommon.CreateObjectFromBundleOrLocal(file, (string)modelRecord["RES_BUNDLE"], mMainObject);
            if (obj == null)
            {
                LOG.logError("No exist model res >" + file);
                return false;
            }
            obj.SetActiveBetter(true);

            obj.transform.localRotation = Quaternion.identity;
            mMainPart = obj;

            mAttackHeight = (float)modelRecord["ATTACK_HEIGHT"];

            MeshRenderer meshrenderer = obj.GetComponentInChildren<MeshRenderer>();
            if (meshrenderer != null)
            {
                mOrder = (int)modelRecord["ORDER"];
                if (mOrder == 0)
                {
                    mOrder = 100;
                }
                meshrenderer.sortingOrder = mOrder;
            }
            if (part == eModelPart.eBody)
            {
                mMeshRenderer = meshrenderer;
            }
            SetLayer(ModelLayer());

            ActiveColliderEvent evt = obj.AddComponent<ActiveColliderEvent>();
            evt.mOwner = this;

            OnModelChanged();
            SetVisible(mbVisible);

            SkeletonAnimation anim = GameCommon.GetComponentTryChild<SkeletonAnimation>(mMainObject);
            if (anim != null)
            {
                anim.UpdateSkeleton();
                anim._LateUpdate();
            }
            return true;
        }
        else
        {
            ActiveColliderEvent evt = mMainObject.AddComponent<ActiveColliderEvent>();
            evt.mOwner = this;
        }
        return false;
    }

    /// <summary>
    /// Only the body part is rebuilt; other parts are ignored.
    /// </summary>
    public override void ChangeModelPart(int modelIndex, eModelPart part)
    {
        if (part == eModelPart.eBody)
        {
            CreateModel(modelIndex, part);
        }
    }

    /// <summary>
    /// Does nothing while a buff holds the animation, or while LOCK_MOVE is set in config unless
    /// bAlwaySet is true. It also does nothing when the target is within 0.001 in x, so the object
    /// does not flip when the target is straight above or below it. Otherwise the object faces
    /// right exactly when the target's x is greater.
    /// </summary>
    public override void SetLookDirection(Vector3 lookPos, bool bAlwaySet = false)
    {
        if (HoldAnim())
        {
            return;
        }
        if (Mathf.Abs(lookPos.x - GetPosition().x) < 0.001f)
        {
            return;     //约等于
        }
        if (!bAlwaySet && (bool)GetConfig("LOCK_MOVE", false))
        {
            return;
        }
        mbRight = lookPos.x > GetPosition().x;
        if (mMainObject != null)
        {
            mMainObject.transform.rotation = mbRight ? Quaternion.identity : Quaternion.Euler(new Vector3(0, 180.0f, 0));
        }
    }

    /// <summary>
    /// Faces right only for a strictly positive x, so x equal to 0 faces left.
    /// </summary>
    public override void SetDirection(float x, bool bAlwaySet = false)
    {
        if (HoldAnim())
        {
            return;
        }
        if (!bAlwaySet && (bool)GetConfig("LOCK_MOVE", false))
        {
            return;
        }
        mbRight = x > 0.0f;
        if (mMainObject != null)
        {
            mMainObject.transform.rotation = mbRight ? Quaternion.identity : Quaternion.Euler(new Vector3(0, 180.0f, 0));
        }
    }

    public override Vector3 GetDirection()
    {
        return mbRight ? Vector3.right : Vector3.left;
    }

    /// <summary>
    /// The point sits at the attack height in the model's local space, so it follows the model's
    /// rotation and flip. It is Vector3.zero when no model is loaded.
    /// </summary>
    public override Vector3 GetAttackPoint()
    {
        if (mMainPart != null)
        {
            return mMainPart.transform.TransformPoint(new Vector3(0.0f, mAttackHeight, 0.0f));
        }
        return Vector3.zero;
    }
    public override void SetMoveSpeed(float speed)
    {
        mMoveSpeed = speed;
    }

    public override float GetMoveSpeed()
    {
        return mMoveSpeed;
    }

    public void ShowShadow(bool bShow)
    {
        if (mShadow != null)
        {
            mShadow.SetVisible(bShow);
        }
    }

    /// <summary>
    /// Any existing shadow is destroyed before the material loads, so a missing material leaves the
    /// object with no new shadow and returns null. The tint is set on the material Resources.Load
    /// returns, which is the shared asset, so every shadow using it gets the same alpha. The
    /// 70-degree X rotation tilts the sprite toward the ground plane.
    /// </summary>
    public virtual NiceSprite CreateShadow(string materialPath, float size, float alpha)
    {
        if (mShadow != null)
        {
            mShadow.Destroy();
        }

        Material mat = Resources.Load<Material>(materialPath);
        if (mat == null)
        {
            return null;
        }
        Color col = Color.white;
        col.a = alpha;
        mat.color = col;

        NiceSprite shadow = NiceSprite.Create("shadow", null, true, mMainObject);
        shadow.SetMaterail(mat);

        shadow.mSprite.transform.localRotation = Quaternion.Euler(new Vector3(70, 0, 0));
        shadow.mSprite.transform.localScale = new Vector3(size, size);
        mShadow = shadow;

        // CreateModel sets mOrder only when it finds a renderer; 100 is the same default it uses.
        if (mOrder == 0)
        {
            //没有获取order
            mOrder = 100;
        }
        ShadowSortingOrder(mOrder);
        return mShadow;
    }

    public virtual void InitShadow()
    {
        CreateShadow("CommonRes/shadow_mat", 1.5f, 1);
    }

    /// <summary>
    /// No-op without a shadow. Otherwise the order goes to the first MeshRenderer under the shadow
    /// sprite.
    /// </summary>
    public void ShadowSortingOrder(int order)
    {
        if (mShadow == null)
        {
            return;
        }
        MeshRenderer meshrenderer = mShadow.mSprite.GetComponentInChildren<MeshRenderer>();
        if (meshrenderer != null)
        {
            meshrenderer.sortingOrder = order;
        }
    }
    /// <summary>
    /// Requires the model object and logs an error without one. The static
    /// Character.mbLockAreaRange is turned off only for the base placement, then its saved value is
    /// restored. The object then snaps to the nearest ground, re-sorts, registers with the scene
    /// and moves its title UI.
    /// </summary>
    public override void InitPosition(Vector3 pos)
    {
        if (mMainObject == null)
        {
            LOG.logError("Mest call Init when before InitPosition");
            return;
        }
        bool bSave0 = Character.mbLockAreaRange;
        Character.mbLockAreaRange = false;
        base.InitPosition(pos);
        Character.mbLockAreaRange = bSave0;

        ToNearGround();

        OnPositionChanged();

        if (GameScene.Self != null)
        {
            GameScene.Self.ActiveEnterScene(this);
        }

        if (mTitleAndName != null)
        {
            mTitleAndName.UpdatePosition();
        }
    }
    /// <summary>
    /// Silent mode is the inverse of visibility. Only the children of the main object are toggled,
    /// not the main object itself. After the animation, HP, shadow and title are updated, every
    /// unfinished affect buffer is told that silent mode started or ended.
    /// </summary>
    public override void SetVisible(bool bV)
    {
        mbVisible = bV;
        mIsInSilentMode = !bV;

        if ((!bV) && (mAnim != null))
        {
            mAnim.Stop();
        }

        if (mMainObject != null)
        {
            foreach (Transform subRoot in mMainObject.transform)
            {
                subRoot.gameObject.SetActiveBetter(bV);
            }
        }

        if (bV)
        {
            mAnim.Play();
        }
        SetVisibleHp(bV);

        if (mShadow != null)
        {
            mShadow.SetVisible(bV);
        }

        if (mTitleAndName != null)
        {
            mTitleAndName.SetVisible(bV);
        }

        foreach (AffectBuffer buff in mAffectList)
        {
            if (!buff.GetFinished())
            {
                if (mIsInSilentMode)
                {
                    buff.OnSilentStart();
                }
                else
                {
                    buff.OnSilentEnd();
                }
            }
        }
    }

    /// <summary>
    /// Skipped while mShakeEvent is set and unfinished. Otherwise it starts a new HitShakeEffect,
    /// with rotationAngle as its magnitude, time as its duration and rate as its rate.
    /// </summary>
    public virtual void StartShake(float rate, float rotationAngle, float time)
    {
        if (mShakeEvent != null && !mShakeEvent.GetFinished())
        {
            return;
        }

        HitShakeEffect shake = Logic.EventCenter.Start("HitShakeEffect") as HitShakeEffect;
        shake.mOwner = this;
        shake.Magnitude = rotationAngle;
        shake.Duration = time;
        shake.mRate = rate;
        shake.DoEvent();
    }

    /// <summary>
    /// True when any unfinished affect buffer holds the AI.
    /// </summary>
    public override bool HoldAI()
    {
        foreach (AffectBuffer buff in mAffectList)
        {
            if (buff != null && !buff.GetFinished() && buff.HoldAI())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Refused when LockMove is true. The target is flattened to z 0. The run animation starts only
    /// when not jumping and not already running, so an ongoing run loop is not restarted.
    /// OnMoveBegin fires only when the move component accepted the move.
    /// </summary>
    public override bool MoveTo(Vector3 targetPos, ObjectAI finishAI = null, WalkPath targetPath = null)
    {
        if (LockMove())
            return false;

        SetLookDirection(targetPos);
        targetPos.z = 0.0f;

        if (mMoveComponent.StartMove(this, targetPos, targetPath))
        {
            if (!IsJumping() && mAnim.NowAnim() != CommonParam.RunAnimName)
            {
                this.PlayAnim(CommonParam.RunAnimName, true);
            }
            OnMoveBegin();
            return true;
        }
        return false;
    }

    /// <summary>
    /// A jump is refused only when the current AI is still running, disallows movement and
    /// disallows being broken by a jump. Any other state stops the move with callbacks but keeps
    /// any jump. It returns true even if Jump itself is then blocked by HoldMove.
    /// </summary>
    public override bool ChangeAction(ActionState moveState)
    {
        if (moveState == ActionState.eJump)
        {
            if (mCurrentAI != null && !mCurrentAI.GetFinished() && !mCurrentAI.AllowMove() && !mCurrentAI.JumpBreak())
            {
                return false;
            }
            Jump();
        }
        else
        {
            StopMove(false, true);
        }
        return true;
    }

    /// <summary>
    /// The base version only logs an error; its message says only the main character uses this.
    /// </summary>
    public virtual void SendMoveState(ActionState moveState)
    {
        LOG.logError("只有主角才会调用此功能");
    }

    /// <summary>
    /// False when obj is not an ActiveObject or either object has no ground line. Two different
    /// lines still count as the same path when they share the same mWalkPath.
    /// </summary>
    public override bool IsSamePath(BaseObject obj)
    {
        ActiveObject createrObj = obj as ActiveObject;
        if (createrObj == null)
        {
            return false;
        }
        if (createrObj.mWalkGround != null && mWalkGround != null)
        {
            if (createrObj.mWalkGround.mWalkPath == mWalkGround.mWalkPath)
            {
                return true;
            }
        }
        return false;
    }

    public virtual void Attack()
    {
        Attack(null);
    }

    //自由落体
    public LinePath SetDrop(float dropSpeed, LinePath curLinePath)
    {
        if (dropSpeed < 0.001f)
        {
            dropSpeed = 1500.0f;
        }

        Vector2 newGroundPos;
        LinePath linePath = GameScene.Self.FindGroundWalkPathExclude(GetPosition(), out newGroundPos, curLinePath);
        if (linePath != null)
        {
            mMoveComponent.StartDrop(this, dropSpeed, linePath, -1.0f, 0.0f);
            return linePath;
        }
        else
        {
            //落到一个向上的平台?
            linePath = GameScene.Self.FindNearUpGroundWalkPathExclude(GetPosition(), out newGroundPos, curLinePath);
            if (linePath != null)
            {
                mMoveComponent.StartJump(this, newGroundPos.y - GetPosition().y + 20.0f, 0.0f, mJumpSpeed, mJumpDropSpeed, linePath, 0.0f);
                return linePath;
            }
        }

        return curLinePath;
    }
    //碰撞发现了变化
    public virtual bool ModifyGroundHeight(LinePath currentColl)
    {
        if (currentColl != null)
        {
            if (mWalkGround == currentColl)
            {
                return false;
            }
            Vector2 newGroundPos;
            if (currentColl.Intersect(GetPosition().x, out newGroundPos))
            {
                SetPosition(new Vector3(newGroundPos.x, newGroundPos.y));
                OnPositionChanged();
                mWalkGround = currentColl;
                return true;
            }
        }
        return ToNearGround();
    }

    /// <summary>
    /// Returns false with no scene or no ground found. Otherwise the ground line, position and
    /// sorting all update together.
    /// </summary>
    public virtual bool ToNearGround()
    {
        if (GameScene.Self == null)
        {
            return false;
        }

        Vector2 pos;
        LinePath linePath = GameScene.Self.FindNearGround(GetPosition(), out pos);
        if (linePath != null)
        {
            mWalkGround = linePath;
            SetPosition(new Vector3(pos.x, pos.y));
            OnPositionChanged();
            return true;
        }
        return false;
    }
    /// <summary>
    /// An id of 0 or below changes nothing and returns true. Errors are logged and return false.
    /// With bResetPos, movement and any jump stop, with callbacks, before the object snaps to the
    /// path at its current x. mWalkGround is set to the specific line of the path hit at that x.
    /// </summary>
    public bool ResetWalkPath(int pathID, bool bResetPos)
    {
        if (pathID > 0)
        {
            WalkPath walkPath = GameScene.Self.FindWalkPath(pathID);
            if (walkPath == null)
            {
                LOG.logError("行走路径不存在>" + pathID);
                return false;
            }
            Vector2 pos;
            LinePath linePath;
            if (!walkPath.Intersect(GetPosition().x, out pos, out linePath))
            {
                LOG.logError("当前 x " + GetPosition() + "不能落在路径>" + pathID);
                return false;
            }
            if (bResetPos)
            {
                mMoveComponent.Stop(this, true, true);
                SetPosition(new Vector3(pos.x, pos.y));
            }
            mWalkGround = linePath;
        }
        return true;
    }

    /// <summary>
    /// Same rules as ResetWalkPath, but for a single line looked up by id.
    /// </summary>
    public bool ResetWalkLine(int lineID, bool bResetPos)
    {
        if (lineID > 0)
        {
            LinePath line = GameScene.Self.FindWalkLine(lineID);
            if (line == null)
            {
                LOG.logError("行走路径不存在>" + lineID);
                return false;
            }
            Vector2 pos;
            if (!line.Intersect(GetPosition().x, out pos))
            {
                LOG.logError("当前 x " + GetPosition() + "不能落在路径>" + lineID);
                return false;
            }
            if (bResetPos)
            {
                mMoveComponent.Stop(this, true, true);
                SetPosition(new Vector3(pos.x, pos.y));
            }
            mWalkGround = line;
        }
        return true;
    }

    /// <summary>
    /// Blocked while a buff holds movement. A jump started while already jumping plays the second
    /// jump animation, which allows a double jump. The drop animation is queued only if the rise
    /// animation actually started. The shadow hides until OnJumpFinish.
    /// </summary>
    public virtual void Jump()
    {
        if (HoldMove())
        {
            return;
        }

        bool lastJumping = mbJumping;
        mbJumping = true;
        mMoveComponent.StartJump(this, mJumpHeight, 0.0f, mJumpSpeed, mJumpDropSpeed);
        ShowShadow(false);
        string jumpUpAnim = lastJumping ? CommonParam.JumpAnim_2 : CommonParam.JumpAnim_1;
        if (this.PlayAnim(jumpUpAnim, false))
        {
            PlayNextAnim(CommonParam.JumpDropAnim, false);
        }
    }

    /// <summary>
    /// Unlike Jump, this does not check HoldMove. It plays the animations before starting the
    /// movement and can pass a target line to land on.
    /// </summary>
    public virtual void JumpEx(LinePath jumpToPath = null)
    {
        
        bool lastJumping = mbJumping;
        mbJumping = true;
        ShowShadow(false);
        string jumpUpAnim = lastJumping ? CommonParam.JumpAnim_2 : CommonParam.JumpAnim_1;
        if (this.PlayAnim(jumpUpAnim, false))
        {
            PlayNextAnim(CommonParam.JumpDropAnim, false);
        }

        mMoveComponent.StartJump(this, mJumpHeight, 0.0f, mJumpSpeed, mJumpDropSpeed, jumpToPath);

    }

    /// <summary>
    /// Only plays for a living object. The single-argument PlayAnim plays it without looping.
    /// </summary>
    public void PlayJumpAnim()
    {
        if (!IsDead())
        {
            this.PlayAnim(CommonParam.JumpAnim_1);
        }
    }

    public void PlayRunAnim()
    {
        if (!IsDead())
        {
            this.PlayAnim(CommonParam.RunAnimName);
        }
    }

    /// <summary>
    /// Skipped while the animation is held or with no config. The field's value is the animation
    /// name, and an empty value plays nothing.
    /// </summary>
    public override void PlayConfigAnim(string animConfigField, bool bLoop)
    {
        if (HoldAnim())
        {
            return;
        }
        if (mConfigRecord == null)
        {
            return;
        }
        string animName = (string)mConfigRecord[animConfigField];
        if (animName != string.Empty)
        {
            mAnim.Play(animName, bLoop);
        }
    }

    /// <summary>
    /// After playing, the skeleton is updated and its late update runs at once, so the pose shows
    /// without waiting a frame.
    /// </summary>
    public override void ImmPlayAnim(string anim, bool bLoop = true)
    {
        if (HoldAnim())
        {
            return;
        }

        mAnim.Play(anim, bLoop);
        SkeletonAnimation sa = GameCommon.GetComponentTryChild<SkeletonAnimation>(mMainObject);
        if (sa != null)
        {
            sa.UpdateSkeleton();
            sa._LateUpdate();
        }
    }

    /// <summary>
    /// Skipped while held, and also while moving unless bImm is set. Each call flips
    /// mbNowFristHitAnim. Calls that flip it to true use HitAnim, and the other calls use HitAnim_2
    /// only when it has a length above 0.01. The current AI can veto the animation only on
    /// immediate hits. A hit expression is shown afterwards.
    /// </summary>
    public override void PlayHitAnim(bool bGeDang, bool bImm, bool bNextIdleAnim)
    {
        if (HoldAnim())
        {
            return;
        }

        if (!bImm && IsMoving())
        {
            return;
        }

        string animName = string.Empty;
        mbNowFristHitAnim = !mbNowFristHitAnim;
        if (mbNowFristHitAnim)
        {
            animName = CommonParam.HitAnim;
        }
        else
        {
            if (mAnim.GetAnimTime(CommonParam.HitAnim_2) > 0.01f)
            {
                animName = CommonParam.HitAnim_2;
            }
            else
            {
                animName = CommonParam.HitAnim;
            }
        }

        if (bImm && mCurrentAI != null && !mCurrentAI.GetFinished() && !mCurrentAI.AllowPlayAnimation(animName))
        {
            return;
        }

        mAnim.Play(animName, false);
        if (bNextIdleAnim)
        {
            PlayNextAnim(CommonParam.IdleAnimName, true);
        }

        PlayExpression((int)TM_ExpressionShowEffect.eExpressionBag.eHit, 3);
    }

    /// <summary>
    /// Toggled by PlayHitAnim to alternate between the two hit animations.
    /// </summary>
    protected bool mbNowFristHitAnim = false;
    /// <summary>
    /// The current AI is always asked first, then the AI node. If either reports that it handled
    /// the landing, the method returns with the shadow still hidden. Otherwise the shadow returns
    /// per visibility and, unless hit-fly stiffness is running, the run loop plays while moving.
    /// When not moving, the landing animation plays followed by a looping idle, provided no
    /// unfinished Skill is the current AI.
    /// </summary>
    public virtual void OnJumpFinish()
    {
        mbJumping = false;
        bool shouldResetAnim = false;
        if (mCurrentAI != null && !mCurrentAI.GetFinished())
        {
            shouldResetAnim = mCurrentAI.OnJumpEnd();
        }
        if (mAINode != null)
        {
            if (mAINode.OnJumpEnd())
            {
                return;
            }
        }
        if (shouldResetAnim)
        {
            return;
        }

        ShowShadow(mbVisible);

        if (mCurrentAI == null || mCurrentAI.GetFinished() || !(mCurrentAI is AI_HitFlyStiff))
        {
            if (IsMoving())
            {
                this.PlayAnim(CommonParam.RunAnimName, true);
            }
            else if (!(mCurrentAI is Skill) || mCurrentAI.GetFinished())
            {
                this.PlayAnim(CommonParam.JumpEndAnim, false);
                PlayNextAnim(GetIdleAnim(), true);
            }
        }
    }

    public virtual void OnTriggerProp(GameObject stageProp)
    {

    }

    public virtual void OnTriggerExitProp(GameObject stageProp)
    {

    }

    public bool IsJumping()
    {
        return mMoveComponent.IsJumping();
    }

    public override bool IsMoving()
    {
        return mMoveComponent.IsMoving();
    }

    /// <summary>
    /// Sets the attack state, faces the target and plays a non-looping "attack" animation through
    /// the guarded PlayAnim.
    /// </summary>
    public override void Attack(Vector3 attackPos)
    {
        mState = EObjectState.ATTACK;
        SetLookDirection(attackPos);
        this.PlayAnim("attack");
    }

    /// <summary>
    /// A living object shows itself and loops idle at normal speed; a dead one starts hidden.
    /// Affect buffs are dropped, without being finished, before the AI starts and before the
    /// pre-start buffs are attached. This keeps the clear from removing those buffs. The stored
    /// buffs are then discarded so a later Start cannot attach them twice.
    /// </summary>
    public override void Start()
    {
        base.Start();

        //初始状态都是静止动作
        if (!IsDead())
        {
            SetVisible(true);
            mAnim.SetSpeed(1.0f);
            mAnim.Play(GetIdleAnim(), true);
        }
        else
        {
            SetVisible(false);
        }

        mAffectList.Clear();
        StartAI();

        if (mPreStartBuffs.Count > 0)
        {
            for (int i = 0; i < mPreStartBuffs.Count; i++)
            {
                GameBuffer pGameBuff = mPreStartBuffs[i];
                if (pGameBuff != null)
                {
                    GameBuffer.AttachGameBuffToActiveObject(pGameBuff, this);
                }
            }

            mPreStartBuffs.Clear();
        }
    }

    /// <summary>
    /// Skipped entirely once the object is marked for destruction. OnLookEnemy fires once per newly
    /// assigned enemy closer than LookBound. Because mLookEnemy is not reset when that enemy leaves
    /// range, coming back does not fire the hook again. Camera-range visibility is checked every
    /// update.
    /// </summary>
    public override void Update(float onceTime)
    {
        if (mNeedDestroy)
            return;
        base.Update(onceTime);
        mMoveComponent.Update(this, onceTime);
        if (mEnemy != null)
        {
            if (mEnemy != mLookEnemy)
            {
                float dis = Vector3.Distance(GetPosition(), mEnemy.GetPosition());
                if (dis < LookBound())
                {
                    mLookEnemy = mEnemy;
                    OnLookEnemy();
                }
            }
        }
        if (mShowHpBar != null)
        {
            mShowHpBar.Update(onceTime);
        }

        JudgeRangeVisible();
    }

    protected virtual bool NeedAutoMove() { return false; }

    /// <summary>
    /// True when any unfinished buffer in the affect list holds movement.
    /// </summary>
    public override bool HoldMove()
    {
        foreach (GameBuffer buff in mAffectList)
        {
            if (buff != null && !buff.GetFinished() && buff.HoldMove())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same check as HoldMove, but not virtual, so subclass overrides of HoldMove do not change it.
    /// </summary>
    public bool BufferHoldMove()
    {
        foreach (GameBuffer buff in mAffectList)
        {
            if (buff != null && !buff.GetFinished() && buff.HoldMove())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when any unfinished affect buffer holds animation. Most animation methods here return
    /// early when it is true.
    /// </summary>
    public override bool HoldAnim()
    {
        foreach (GameBuffer buff in mAffectList)
        {
            if (buff != null && !buff.GetFinished() && buff.HoldAnim())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The scene gets the first chance to place the object. Only when it declines is the position
    /// set directly and sorting refreshed.
    /// </summary>
    public virtual void SetScenePosition(Vector3 pos)
    {
        if (!GameScene.Self.ModifyPosition(this, pos))
        {
            SetPosition(pos);
            OnPositionChanged();
        }
    }

    public override void SetPosition(Vector3 pos)
    {
        // The title UI follows the object on every position change.
        base.SetPosition(pos);
        if (mTitleAndName != null)
        {
            mTitleAndName.UpdatePosition();
        }
    }
    public override void OnPositionChanged()
    {
        base.OnPositionChanged();
        // Sorting order is recomputed from the new y after base handling.
        OrderInLayer();
    }
    /// <summary>
    /// The HP bar is placed at the head bone location computed by mHeadLocation.
    /// </summary>
    public override void _UpdateHpBarPos()
    {
        if (mShowHpBar == null || mMainObject == null)
        {
            return;
        }
        Vector3 pos = mHeadLocation.Update(this);
        mShowHpBar.SetPos(pos);
    }

    public override void StopMove(bool bStopJump = false, bool bCallBack = true)
    {
        if (mMoveComponent != null)
        {
            mMoveComponent.Stop(this, bStopJump, bCallBack);
        }
    }

    /// <summary>
    /// The current AI, then the AI node, can handle the end of movement. If neither does, the
    /// animation is reset to match the object's state.
    /// </summary>
    public override void OnMoveEnd()
    {
        if (mCurrentAI != null && !mCurrentAI.GetFinished() && mCurrentAI.OnMoveEnd())
        {
            return;
        }
        if (mAINode != null)
        {
            if (mAINode.OnMoveEnd())
            {
                return;
            }
        }
        ResetAnim();
    }
    public virtual void OnMoveBegin()
    {
    }
    public override void OnLookEnemy()
    {
    }
    /// <summary>
    /// A dead object ignores the buff hold so its death animation can play. An AI whose apply has
    /// not finished can veto the name. The animation never loops, and a missing one logs a warning.
    /// </summary>
    public override void PlayAnim(string animName)
    {
        if (HoldAnim() && !IsDead())
        {
            return;
        }

        if (mMainObject == null || (mCurrentAI != null && !mCurrentAI.IsApplyFinish() && !mCurrentAI.AllowPlayAnimation(animName)))
        {
            return;
        }

        if (!mAnim.Play(animName, false))
        {
            LOG.logWarn(mMainObject.name + " > No exist animation > " + animName);
        }
    }
    /// <summary>
    /// Unlike the single-argument version, a buff hold blocks this even when the object is dead. It
    /// returns whether the animation started.
    /// </summary>
    public override bool PlayAnim(string animName, bool bLoop)
    {
        if (HoldAnim())
        {
            return false;
        }

        if (mMainObject == null || (mCurrentAI != null && !mCurrentAI.IsApplyFinish() && !mCurrentAI.AllowPlayAnimation(animName)))
        {
            return false;
        }

        if (mAnim != null && mAnim.Play(animName, bLoop))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Queues the animation to play after the current one, unless a buff holds animation.
    /// </summary>
    public override void PlayNextAnim(string animName, bool bLoop = true)
    {
        if (HoldAnim())
        {
            return;
        }

        mAnim.PlayNextAnim(animName, bLoop);
    }
    public override string GetCurrentAnimName()
    {
        return mAnim.NowAnim();
    }
    /// <summary>
    /// Keeps FELL_ANIM if it is already playing. Otherwise dead gives the death animation once,
    /// moving gives a looping run, and jumping while alive forces non-looping, switching to the
    /// drop animation when dropping. Anything left unchosen becomes a looping idle. For example,
    /// rising in a jump without moving ends up as a looping idle. The animation is replayed only
    /// when its name differs from the current one.
    /// </summary>
    public override void ResetAnim()
    {
        if (HoldAnim() && !IsDead())
        {
            return;
        }

        string feelAnim = (string)GetConfig("FELL_ANIM", true);
        if (feelAnim != string.Empty)
        {
            if (GetCurrentAnimName() == feelAnim)
            {
                return;
            }
        }
        bool bLoop = true;
        string playAnim = string.Empty;
        if (IsDead())
        {
            playAnim = CommonParam.DeadAnim;
            bLoop = false;
        }
        else if (IsMoving())
        {
            playAnim = CommonParam.RunAnimName;
            bLoop = true;
        }

        if (IsJumping() && !IsDead())
        {
            if (mMoveComponent.IsDroping())
            {
                playAnim = CommonParam.JumpDropAnim;
            }
            bLoop = false;
        }

        if (playAnim == string.Empty)
        {
            playAnim = GetIdleAnim();
            bLoop = true;
        }
        if (GetCurrentAnimName() != playAnim)
        {
            this.PlayAnim(playAnim, bLoop);
        }
    }
    public override bool IsAnimStoped()
    {
        return mAnim != null && mAnim.IsStop();
    }
    /// <summary>
    /// Any NavMeshAgent is disabled. Movement stops without stopping a jump or firing callbacks,
    /// unless a running AI asks to keep moving after death. The death animation plays unless it or
    /// FELL_ANIM is already playing. HideAllBuffer finishes every buffer, not just hiding them.
    /// </summary>
    public override void OnDead()
    {
        base.OnDead();
        if (mJianTouEvent != null)
        {
            mJianTouEvent.Finish();
        }
        UnityEngine.AI.NavMeshAgent nav = mMainObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
        if (nav != null)
        {
            nav.enabled = false;
        }

        if (mCurrentAI == null || mCurrentAI.GetFinished() || mCurrentAI.StopMoveWhenDead())
        {
            StopMove(false, false);
        }

        if (GetCurrentAnimName() != CommonParam.DeadAnim && GetCurrentAnimName() != (string)GetConfig("FELL_ANIM", true))
        {
            this.PlayAnim(CommonParam.DeadAnim);
        }

        if (mShowHpBar != null)
        {
            mShowHpBar.SetVisible(false);
        }

        HideAllBuffer();

        if (mTitleAndName != null)
        {
            mTitleAndName.Finish();
            mTitleAndName = null;
        }

    }
    /// <summary>
    /// The idle reset and idle expression are applied only to living objects.
    /// </summary>
    public override void OnIdle()
    {
        base.OnIdle();
        if (!IsDead())
        {
            ResetAnim();

            PlayExpression((int)TM_ExpressionShowEffect.eExpressionBag.eIdle, 0);
        }
    }

    public override Vector3 GetTopPosition()
    {
        return mHeadLocation.Update(this);
    }
    public virtual void StartTailEffect(bool bStart)
    {

    }

    /// <summary>
    /// Only objects with a positive id accept skill hits.
    /// </summary>
    public override bool ApplySkillHit(SkillPart skillPart)
    {
        return GetID() > 0;
    }

    public virtual void PlayHitSound()
    {

    }

    public virtual void PlayMissSound()
    {

    }

    /// <summary>
    /// Every created buffer gets this object as owner and is started. Only AffectBuffer instances
    /// are tracked in mAffectList, so other buffer types are not seen by the hold checks. The
    /// result is null when creation fails.
    /// </summary>
    public GameBuffer AppendBuffer(int bufferIndex, float keepTime, int level = 1)
    {

        GameBuffer buffer = GameBuffer.CreateBuffer(bufferIndex, 0, keepTime, level);
        if (buffer != null)
        {
            buffer.mOwner = this;
            AffectBuffer affectBuff = buffer as AffectBuffer;
            if (affectBuff != null)
            {
                mAffectList.Add(affectBuff);
            }
            buffer.DoEvent();
        }

        return buffer;
    }

    public virtual void InitBufferUI(int iAffectConfig)
    {

    }

    public void RefreshAllBufferUIPos()
    {
    }

    public void HideAllBuffer()
    {
        ClearAllBuffers();
    }

    /// <summary>
    /// Returns the first entry whose config id matches, even if it has finished.
    /// </summary>
    public override AffectBuffer GetAffectedBufferByIndex(int index)
    {
        foreach (AffectBuffer affectBuff in mAffectList)
        {
            if (affectBuff.mConfigId == index)
            {
                return affectBuff;
            }
        }
        return null;
    }

    /// <summary>
    /// Spare list swapped with mAffectList by RemoveFinishedAffectedBuffer so compaction allocates
    /// nothing.
    /// </summary>
    private List<AffectBuffer> tempBuffList = new List<AffectBuffer>();

    /// <summary>
    /// Unfinished buffers are copied into the spare list, which then becomes mAffectList. The old
    /// list is cleared and kept as the next spare. Anything holding a reference to the previous
    /// mAffectList sees it emptied.
    /// </summary>
    public void RemoveFinishedAffectedBuffer()
    {
        tempBuffList.Clear();
        for (int i = 0; i < mAffectList.Count; i++)
        {
            if (!mAffectList[i].GetFinished())
            {
                tempBuffList.Add(mAffectList[i]);
            }
        }
        var iterTemp = mAffectList;
        mAffectList = tempBuffList;
        tempBuffList = iterTemp;

        tempBuffList.Clear();
    }

    /// <summary>
    /// True when the base reports invulnerability or any unfinished buffer is a WuDiAffectBuff.
    /// </summary>
    public override bool NowWuDi()
    {
        if (base.NowWuDi())
        {
            return true;
        }

        AffectBuffer wuDiBuff = mAffectList.Where(delegate(AffectBuffer buff) {
            return !buff.GetFinished() && buff is WuDiAffectBuff;
        }).FirstOrDefault();
        return wuDiBuff != null;
    }

    /// <summary>
    /// True when the base reports super armor or any unfinished buffer is a SuperArmorAffectBuff.
    /// </summary>
    public override bool IsSuperArmor()
    {
        if (base.IsSuperArmor())
        {
            return true;
        }

        AffectBuffer armorBuff = mAffectList.Where(delegate(AffectBuffer buff) {
            return !buff.GetFinished() && buff is SuperArmorAffectBuff;
        }).FirstOrDefault();
        return armorBuff != null;
    }
    /// <summary>
    /// Each start, keyed and affect buffer is finished before its container is emptied.
    /// </summary>
    public void ClearAllBuffers()
    {
        if (mStartBuffer != null)
        {
            mStartBuffer.Finish();
        }
        mStartBuffer = null;

        foreach (GameBuffer buffer in mBufferBuffers.Values)
        {
            if (buffer != null)
            {
                buffer.Finish();
            }
        }
        mBufferBuffers.Clear();

        foreach (AffectBuffer buffer in mAffectList)
        {
            if (buffer != null)
            {
                buffer.Finish();
            }
        }
        mAffectList.Clear();
    }
    /// <summary>
    /// Only in town scenes with a body renderer. The order is 1000 minus y, so an object lower on
    /// screen draws in front. For example, y 300 gives 700 and y 500 gives 500.
    /// </summary>
    public virtual void OrderInLayer()
    {
        if (GameScene.Self is TownScene && mMeshRenderer!=null)
        {
	        mMeshRenderer.sortingOrder = (int)(1000.0f - GetPosition().y);
        }
    }
    public virtual void OnClick()
    {
    }
    public virtual void OnPress(bool bPress)
    {
    }

    /// <summary>
    /// Characters and UI-layer objects are skipped. The first test uses signed offsets, so only
    /// objects more than 1000 right of or 800 above the camera fail it. The squared 3D distance, z
    /// included, must then be under 1,000,000. An in-range object is shown only if mbVisible is
    /// set, and an out-of-range one is always hidden.
    /// </summary>
    public void JudgeRangeVisible()
    {
        if (!(this is Character) && mMainObject != null && mMainObject.layer != CommonParam.UILayer)
        {
            Vector3 thePos = mMainObject.transform.position;
            Vector3 cameraPos = Camera.main.transform.position;
            if ((thePos.x - cameraPos.x <= 1000.0f) && (thePos.y - cameraPos.y <= 800.0f))
            {
                if (Vector3.SqrMagnitude(thePos - cameraPos) < 1000 * 1000)
                {
                    if (mbVisible)
                        SetRangeVisible(true);
                }
                else
                {
                    SetRangeVisible(false);
                }
            }
            else
            {
                SetRangeVisible(false);
            }
        }
    }

    /// <summary>
    /// Returns false on the UI layer or when the state would not change. Otherwise it toggles the
    /// animation, children, HP bar and shadow like SetVisible does, but leaves mbVisible, silent
    /// mode, title UI and buffs untouched.
    /// </summary>
    public virtual bool SetRangeVisible(bool bv)
    {
        if (mMainObject.layer == CommonParam.UILayer)
            return false;
        
        if (mbRangeVisible != bv)
            mbRangeVisible = bv;
        else
            return false;

        if ((!bv) && (mAnim != null))
        {
            mAnim.Stop();
        }

        if (mMainObject != null)
        {
            foreach (Transform subRoot in mMainObject.transform)
            {
                subRoot.gameObject.SetActiveBetter(bv);
            }
        }

        if (bv)
        {
            mAnim.Play();
        }
        SetVisibleHp(bv);

        if (mShadow != null)
        {
            mShadow.SetVisible(bv);
        }

        return true;
    }

    /// <summary>
    /// Works only in town scenes with a followed object found by DB id. Any current following ends
    /// first. The object joins the end of the followed object's list and its slot is the new list
    /// size. For example, with two followers already present it gets slot 3. It returns false if it
    /// was already in the list or AI_Follow failed to start.
    /// </summary>
    public virtual bool FollowStart(int followedDBID)
    {
        if (!(GameScene.Self is TownScene))
        {
            return false;
        }

        ActiveObject FollowedObject = null;
        BaseObject obj = ObjectManager.Self.FindObjectByDBID(followedDBID);
        if (obj != null)
        {
            FollowedObject = obj as ActiveObject;
        }
        if (FollowedObject == null)
        {
            return false;
        }

        //一个对象同一时刻只能有一个AI_Follow
        FollowEnd();
        if (!FollowedObject.mFollowerObjList.Contains(this))
        {
            FollowedObject.mFollowerObjList.Add(this);
            mFollowedDBID = followedDBID;

            //自己开始跟随
            AI_Follow aiFollow = StartAI("AI_Follow") as AI_Follow;
            if (aiFollow != null)
            {

                aiFollow.SetFollowObj(FollowedObject);
                aiFollow.SetFollowPos(FollowedObject.mFollowerObjList.Count);
                aiFollow.DoEvent();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns false when not following or when the followed object is gone. Otherwise this object
    /// leaves the list and every remaining follower restarts AI_Follow with its slot renumbered to
    /// index + 1, closing the gap. This object's AI then stops.
    /// </summary>
    public virtual bool FollowEnd()
    {
        if (mFollowedDBID < 0)
        {
            return false;
        }

        ActiveObject FollowedObject = null;
        BaseObject obj = ObjectManager.Self.FindObjectByDBID(mFollowedDBID);
        if (obj != null)
        {
            FollowedObject = obj as ActiveObject;
        }
        if (FollowedObject == null)
        {
            return false;
        }

        if (FollowedObject.mFollowerObjList.Contains(this))
        {
            FollowedObject.mFollowerObjList.Remove(this);
            for (int i = 0; i < FollowedObject.mFollowerObjList.Count; ++i)
            {
                ActiveObject temp = FollowedObject.mFollowerObjList[i];
                AI_Follow aiFollow = temp.StartAI("AI_Follow") as AI_Follow;
                if (aiFollow != null)
                {
                    aiFollow.SetFollowObj(FollowedObject);
                    aiFollow.SetFollowPos(i + 1);
                    aiFollow.DoEvent();
                }
            }
            //取消跟随
            {
                StopAI();
            }

            mFollowedDBID = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each follower's AI stops and its followed id resets before the list is emptied. No
    /// renumbering is needed because nobody is left.
    /// </summary>
    public void AllFollowerEnd()
    {
        foreach (ActiveObject FollowerObject in mFollowerObjList)
        {
            FollowerObject.StopAI();
            FollowerObject.mFollowedDBID = 0;
        }

        mFollowerObjList.Clear();
    }

    /// <summary>
    /// Tints every material of the first MeshRenderer under the skeleton. In Unity, reading
    /// MeshRenderer.materials yields instances owned by that renderer, so the tint does not reach
    /// other objects using the same material.
    /// </summary>
    public void ChangeColor(Color col)
    {
        SkeletonAnimation sa = GameCommon.GetComponentTryChild<SkeletonAnimation>(mMainObject);
        if (sa != null)
        {
            MeshRenderer mr = GameCommon.GetComponentTryChild<MeshRenderer>(sa.gameObject);
            if (mr != null)
            {
                Material[] allmat = mr.materials;
                for (int i = 0; i < allmat.Length; ++i)
                {
                    allmat[i].color = col;
                }
            }
        }
    }
}
