/*
 * Builds the interactive objects placed in a stage, such as props, fruits, chests, captives, event
 * zones, ladders and blocks, as subclasses of StageObject, each paired with a factory that returns
 * its OBJECT_TYPE, creates an instance and names its config table. Use sends a CS_UseStageProp
 * network event carrying the object's ID and position. OnSucceedUse and OnFinishUse are where each
 * subclass finishes the use by dying, hiding, animating or unblocking. Init must run before the
 * base InitPosition, because the model object it checks is built there. The file also adds a
 * guarded NPC monster that reports its HP to the battle window, and an AI node that resets the
 * owner's animation when its current AI finishes.
 */
using System;
using UnityEngine;
using Logic;
using DataTable;

public class StageObject : ActiveObject
{
    /// <summary>
    /// Set only by OnSucceedUse. Once true, the base Use sends nothing more. CaptiveProp overrides
    /// Use and never reads it.
    /// </summary>
    private bool mbUsed = false;
	public StageObject()
	{

	}

    /// <summary>
    /// Stage objects never take hit stiffness, whatever hits them.
    /// </summary>
    public override bool NeedApplyHitStiff()
    {
        return false;
    }

    public override void Start()
    {
        base.Start();
        StartAINode("Node_DefaultAINode");  
    }

    /// <summary>
    /// Runs the base init first and adds the idle effect only when that succeeded and a config
    /// record exists. An IDLE_EFFECT of 0 or less means no effect.
    /// </summary>
    public override bool Init(int configIndex, int level)
    {
        bool retVal = base.Init(configIndex, level);
        if (retVal && mConfigRecord != null)
        {
            int effectID = (int)mConfigRecord["IDLE_EFFECT"];
            if (effectID > 0)
            {
                BaseEffect idleEffect = AttachEffect(effectID);
                if (idleEffect != null)
                {
                    float scale = (float)mConfigRecord["IDLE_EFFECT_SCALE"];
                    // A scale of 0.001 or below keeps the effect's own size. For example, 1.5
                    // scales the effect to 1.5, while 0 leaves it unchanged.
                    if (scale > 0.001f)
                    {
                        idleEffect.Scale(scale);
                    }
                }
            }
        }
        return retVal;
    }

    /// <summary>
    /// Precondition: Init has built mMainObject. Subclasses that override this skip both the check
    /// and the camp 2 setting.
    /// </summary>
    public override void InitPosition(Vector3 pos)
    {
        if (mMainObject == null)
        {
            LOG.logError("Mest call Init when before InitPosition");
            return;
        }
        SetPosition(pos);
        SetCamp(2);
        OnPositionChanged();
    }

    public virtual void OnTrigger()
    {

    }

    public virtual void OnTriggerExit()
    {
      
    }

    public override void OnStartSuperArmor()
    {
        
    }

    public override void InitShadow()
    {
        
    }

    /// <summary>
    /// The base treats every object as a friend. Fruit and chest return false, and the captive
    /// returns its freed state.
    /// </summary>
    public override bool IsFriend(BaseObject other)
    {
        return true;
    }

    /// <summary>
    /// Nothing is marked here, so each call made before OnSucceedUse sends another event.
    /// </summary>
    public virtual void Use() 
    {
        if (!mbUsed)
        {
		    // 使用
		    tEvent evt = Net.gNetEventCenter.StartDefaultEvent("CS_UseStageProp");
		    evt.set("PROP_ID", GetID());
            Vector3 pos = GetPosition();
		    evt.set("X", pos.x);
		    evt.set("Y", pos.y);
		    evt.Start();
        }
	}

	public void OnSucceedUse()
	{
		//标记为快速模式下的怪物死亡
		BattleWindow window = UI.GetWindow("BattleWindow") as BattleWindow;
		if (window != null) 
		{
			// Reports the use to the battle window as a kill, passing the config index negated
			// together with this object.
			window.OnMonsterKilled(-mConfigIndex, this);
		}
        mbUsed = true;
	}

    public virtual void OnFinishUse(tEvent evt)
    { }

    /// <summary>
    /// With DIE_TIME above 0.001 seconds, the current AI is stopped and a waiting AI keeps the
    /// object visible for that long. Otherwise the object is hidden at once. Effects are cleared in
    /// both cases.
    /// </summary>
    public override void Die()
    {
        mDied = true;
        ClearEffect();
        float destroyTime = (float)mConfigRecord["DIE_TIME"];
		if (destroyTime > 0.001f)
		{
            StopAI();
            ObjectAI deathAI = StartAI("TM_WaitDestory");
			deathAI.WaitTime(destroyTime);
		}
		else
        {
			SetVisible(false);
        }
    }

    public override void UpdateAttributeData(tNiceData niceData)
    {
    }

    public override void ShowTitleAndName()
    {
        // Shows the title only when IS_SHOW_NAME is positive and a name exists.
        int isShowName = (int)mConfigRecord["IS_SHOW_NAME"];
        if (isShowName > 0 && !string.IsNullOrEmpty(mName))
        {
            UITitleAndName st = EventCenter.Self.StartEvent("UI_TitleAndName") as UITitleAndName;
            if (st != null)
            {
                // Finishes any earlier title first, so the object holds at most one title.
                if (mTitleAndName != null)
                {
                    mTitleAndName.Finish();
                    mTitleAndName = null;
                }
                mTitleAndName = st;
                // RGB 110, 29, 48 is scaled into Unity's 0 to 1 colour range.
                st.mOutLineColor = new Color(110.0f / 255.0f, 29.0f / 255.0f, 48.0f / 255.0f);
                st.mName = mName;
                st.mStrNameColor = GameCommon.GetStrColorByRGB(255, 255, 98);
                st.mNameLogo = string.Empty;

                st.Start(this);
            }
        }      
    }
};

public class PropObject : StageObject
{
    /// <summary>
    /// When true, Start throws the prop along a parabola away from the player.
    /// </summary>
    public bool mbIsTreasure = false;

	public PropObject()
	{
        SetCamp(0);
	}

    public override void Start()
    {
        base.Start();

        if (mbIsTreasure)
        {
            // The int overload of Random.Range leaves out its maximum, so DropMinX 100 and
            // DropMaxX 200 give a distance from 100 to 199. At x 500 with a facing x of -1 and a
            // distance of 150, endX is 350.
            float distance = UnityEngine.Random.Range((int)DataCenter.mGlobalConfig.GetData("DropMinX", "VALUE"), (int)DataCenter.mGlobalConfig.GetData("DropMaxX", "VALUE"));
            float endX = GetPosition().x + Character.Self.GetDirection().x * distance;
            AI_Parabola ai = StartAI("AI_Parabola") as AI_Parabola;
            ai.Start(endX, (float)DataCenter.mGlobalConfig.GetData("DropTotalTime", "VALUE"), (float)DataCenter.mGlobalConfig.GetData("DropSinCurveHeight", "VALUE"));
            ai.DoEvent();
        }
    }

    /// <summary>
    /// A prop always has 1 max HP.
    /// </summary>
    public override int GetMaxHp()
    {
        return 1;
    }

    public override void OnInitModelObject()
    {
        base.OnInitModelObject();
        // Camp 0 is set again once the model exists, as well as in the constructor.
        SetCamp(0);
        mMainObject.name = GetID() + "_Prop";
    }

    public override int ModelLayer()
    {
        return CommonParam.StageProp;
    }

	public override void OnTrigger()
	{
		Use();
	}

    public override bool ApplySkillHit(SkillPart skillPart)
	{
        return false;
	}

    /// <summary>
    /// Die may start a delayed removal that keeps the prop visible. SetVisible(false) hides it at
    /// once in either case.
    /// </summary>
    public override void OnFinishUse(tEvent evt)
	{
        Die();
        SetVisible(false);
	}

    public override void Die()
    {
        base.Die();
    }
}

public class PropFactory : ObjectFactory
{
    public PropFactory()
    { }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.ePROP;
    }

    public override BaseObject NewObject()
    {
        return new PropObject();
    }

    public override NiceTable GetConfigTable()
    {
        return DataCenter.mPropConfig;
    }
}

public class FruitObject : StageObject
{
    /// <summary>
    /// Becomes true only after a player hit and a landing, and is never reset.
    /// </summary>
    private bool mbActivated = false;
    private Logic.tEvent mUpdateCheckActivated;

    public FruitObject()
    { }

    public override void InitPosition(Vector3 pos)
    {
        SetPosition(pos);
        OnPositionChanged();
    }

    public override void OnInitModelObject()
    {
        base.OnInitModelObject();
        SetCamp(2);
        mMainObject.name = GetID() + "_Fruit";
    }

    public override int ModelLayer()
    {
        return CommonParam.StageProp;
    }

    /// <summary>
    /// A fruit can be used only after it has been activated.
    /// </summary>
    public override void OnTrigger()
    {
        if (mbActivated)
        {
            Use();
        }
    }

    public override bool IsFriend(BaseObject other)
    {
        return false;
    }

    public override bool ApplySkillHit(SkillPart skillPart)
    {
        // Only a Character's hit starts the check, and only while the fruit is inactive, alive and
        // has no check already pending. The check polls OnUpdateCheck by name every 0.5 seconds.
        if (skillPart.GetActive() is Character && (!mbActivated) && (!IsDead()) && (mUpdateCheckActivated == null))
        {
            mUpdateCheckActivated = EventCenter.WaitUpdate(this, "OnUpdateCheck", null, 0.5f);
        }
        return false;
    }

    /// <summary>
    /// Returns true to keep polling while the fruit is still jumping. Once it lands it activates,
    /// ends the poll and returns false. The event field stays set, so ApplySkillHit never starts a
    /// second poll.
    /// </summary>
    public bool OnUpdateCheck(object p)
    {
        if (!mMoveComponent.IsJumping())
        {
            mbActivated = true;
            mUpdateCheckActivated.Finish();
            return false;
        }
        return true;
    }

    public override void OnFinishUse(tEvent evt)
    {
        Die();
        SetVisible(false);
    }
}

public class FruitObjectFactory : ObjectFactory
{
    public FruitObjectFactory()
    { }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eFRUIT;
    }

    public override BaseObject NewObject()
    {
        return new FruitObject();
    }

    public override NiceTable GetConfigTable()
    {
        return DataCenter.mPropConfig;
    }
}

public class ChestObject : StageObject
{

    public ChestObject()
    { }

    public override void OnInitModelObject()
    {
        base.OnInitModelObject();
        SetCamp(2);
        mMainObject.name = GetID() + "_Chest";
        // Plays the idle animation only when one is configured, with the loop flag taken from
        // config.
        string idleAnim = (string)mConfigRecord["IDLE_ANIM"];
        if (idleAnim != string.Empty)
        {
            PlayAnim(idleAnim, (bool)mConfigRecord["IDLE_ANIM_LOOP"]);
        }
    }

    public override int ModelLayer()
    {
        return CommonParam.StageProp;
    }

    public override bool IsFriend(BaseObject other)
    {
        return false;
    }

    /// <summary>
    /// Each Character hit sets camp 0 and takes 1 HP. Use is called only while the chest is not yet
    /// dead, and that check runs before the HP change. Skill hits always report false.
    /// </summary>
    public override bool ApplySkillHit(SkillPart skillPart)
    {
        if (skillPart.GetActive() is Character)
        {
            SetCamp(0);
            if (!IsDead())
            {
                Use();
            }
            ChangeHp(-1);
        }
        return false;
    }

    public override void OnFinishUse(tEvent evt)
    {
        // The use animation starts before Die. With a DIE_TIME of 0 the chest is hidden straight
        // away, while a positive DIE_TIME leaves time for the animation to show.
        string useAnim = (string)mConfigRecord["USE_ANIM"];
		if (useAnim != string.Empty)
		{
			PlayAnim(useAnim, (bool)mConfigRecord["USE_ANIM_LOOP"]);
		}
        Die();
    }
}

public class ChestFactory : ObjectFactory
{
    public ChestFactory()
    { }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eCHEST;
    }

    public override BaseObject NewObject()
    {
        return new ChestObject();
    }

    public override NiceTable GetConfigTable()
    {
        return DataCenter.mPropConfig;
    }
}

public class CaptiveProp : StageObject
{
    /// <summary>
    /// Set by a Character's hit and cleared by a hit from anything else. It drives IsFriend and
    /// blocks ResetAnim.
    /// </summary>
    private bool mIsFree = false;
    public MonsterSayTextEvent mChatTextEvent= null;

    public CaptiveProp()
    {
    }

    public override void Start()
    {
        base.Start();
        Logic.tEvent ai = StartAI("AI_CaptiveStart");
        ai.DoEvent();
    }

    /// <summary>
    /// While freed, the base animation reset is skipped.
    /// </summary>
    public override void ResetAnim()
    {
        if (mIsFree)
        {
            return;
        }
        base.ResetAnim();
    }

    public override void InitPosition(Vector3 pos)
    {
        SetPosition(pos);
        OnPositionChanged();
        // Unlike the base, this also registers the captive with the scene as entering it.
        GameScene.Self.ActiveEnterScene(this);
    }

    public override void OnInitModelObject()
    {
        base.OnInitModelObject();
        SetCamp(2);
        mMainObject.name = GetID() + "_Captive";
    }

    public override int ModelLayer()
    {
        return CommonParam.StageProp;
    }

    public override void OnTrigger()
    {  }

    /// <summary>
    /// Only the first Character hit while not freed calls Use. Any other attacker's hit clears
    /// mIsFree, which lets a later Character hit use the captive again.
    /// </summary>
    public override bool ApplySkillHit(SkillPart skillPart)
    {
        if (skillPart.GetActive() is Character)
        {
            if (!mIsFree)
            {
                mIsFree = true;
                Use();
            }
        }
        else
        {
            mIsFree = false;
        }
        return false;
    }

    public override bool IsFriend(BaseObject other)
    {
        return mIsFree;
    }

    /// <summary>
    /// Ignores mbUsed and reports the kill immediately. The sent position is 60 units along the
    /// facing direction, so at (100, 0) facing (1, 0) X is 160.
    /// </summary>
    public override void Use()
    {
        if (!IsDead())
        {
            Vector3 pos = GetPosition();
            pos += GetDirection() * 60;
            tEvent evt = Net.gNetEventCenter.StartDefaultEvent("CS_UseStageProp");
            evt.set("PROP_ID", GetID());
            evt.set("X", pos.x);
            evt.set("Y", pos.y);
            evt.Start();
		    // 标记为快速模式下的怪物死亡
		    BattleWindow window = UI.GetWindow("BattleWindow") as BattleWindow;
		    if (window != null) 
		    {
			    window.OnMonsterKilled(-mConfigIndex, this);
		    }
        }
    }

    public override void OnFinishUse(tEvent netEvt)
    {
        Say(null);
        StopAI();
    }

    /// <summary>
    /// A null or empty text does nothing. An event already held is reset with the new text.
    /// Otherwise a finished, ownerless pooled event is claimed, and if there is none a new event is
    /// started and added to the pool.
    /// </summary>
    public virtual void Say(string sayText)
    {
        if (string.IsNullOrEmpty(sayText))
        {
            return;
        }

        if (mChatTextEvent == null)
        {
            //先取可用的...
            mChatTextEvent = SayTextPool.FindFinishAndOwnerIsNullEvent(SAY_CHAT_TYPE.eMonsterSay);
            if (mChatTextEvent != null)
            {
                mChatTextEvent.SetOwner(this);
                mChatTextEvent.Reset(sayText);
            }
            else
            {
                mChatTextEvent = EventCenter.Self.StartEvent("MonsterSayText") as MonsterSayTextEvent;
                if (mChatTextEvent != null)
                {
                    mChatTextEvent.Start(this, sayText);
                    SayTextPool.OnCreatEvent(SAY_CHAT_TYPE.eMonsterSay, mChatTextEvent);
                }
            }
        }
        else
        {
            mChatTextEvent.Reset(sayText);
        }
    }
}

public class CaptivePropFactory : ObjectFactory
{
    public CaptivePropFactory()
    { }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eCAPTIVE;
    }

    public override BaseObject NewObject()
    {
        return new CaptiveProp();
    }

    public override NiceTable GetConfigTable()
    {
        return DataCenter.mPropConfig;
    }
}

public class EventObject : StageObject
{
    private BaseObject mRescue;

	public EventObject()
	{

	}

    /// <summary>
    /// Ignores the argument and always stores 1.
    /// </summary>
    public override void SetMaxHp(int maxHp)
    {
        mMaxHp = 1;//手动置满血
    }

    public override int GetMaxHp()
    {
        return 1;//手动置满血
    }

    public override void InitPosition(Vector3 pos)
    {
        SetPosition(pos);
        OnPositionChanged();
    }

    public override void OnInitModelObject()
    {
        base.OnInitModelObject();
        SetCamp(2);
        mMainObject.name = GetID() + "_Event";

        // Plays the configured idle animation in the same way as the chest.
        string idleAnim = (string)mConfigRecord["IDLE_ANIM"];
		if (idleAnim != string.Empty)
		{
			PlayAnim(idleAnim, (bool)mConfigRecord["IDLE_ANIM_LOOP"]);
		}
    }

    public override int ModelLayer()
    {
        return CommonParam.StageProp;
    }

    public override void OnTrigger()
    {
        Use();
    }

    public override bool ApplySkillHit(SkillPart skillPart)
    {
		return false;
	}

    public override void OnFinishUse(tEvent evt)
    {
		string useAnim = (string)mConfigRecord["USE_ANIM"];
		if (useAnim != string.Empty)
		{
			PlayAnim(useAnim, (bool)mConfigRecord["USE_ANIM_LOOP"]);
		}
        Die();
    }

    /// <summary>
    /// Makes sure a trigger BoxCollider2D exists. A new one gets an ActiveColliderEvent owned by
    /// this object.
    /// </summary>
    public override void UpdateAttributeData(tNiceData niceData)
    {
        BoxCollider2D collider = mMainObject.GetComponentTryChild<BoxCollider2D>(true);
        if(collider == null)
        {
            collider = mMainObject.AddComponent<BoxCollider2D>();
            ActiveColliderEvent col = collider.gameObject.AddComponent<ActiveColliderEvent>();
            col.mOwner = this;
        }
        collider.isTrigger = true;
        float minX = (float)niceData["MIN_X"];
        float minY = (float)niceData["MIN_Y"];
        float maxX = (float)niceData["MAX_X"];
        float maxY = (float)niceData["MAX_Y"];
        // Only the size comes from the bounds, not the offset. MIN_X -50, MAX_X 50, MIN_Y 0 and
        // MAX_Y 120 give a size of 100 by 120.
        collider.size = new Vector2(maxX - minX, maxY - minY);
    }
}

public class EventObjectFactory : ObjectFactory
{
    public EventObjectFactory()
    { }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eSTAGEEVENT;
    }

    public override BaseObject NewObject()
    {
        return new EventObject();
    }

    public override NiceTable GetConfigTable()
    {
        return DataCenter.mPropConfig;
    }
}

public class TriggerObject : StageObject
{
    /// <summary>
    /// The ID read from WALL_ID. A value of 0 means there is no block to release.
    /// </summary>
    private int mBlockID = 0;
    private Logic.tEvent mUpdateCheckActivated;

	public TriggerObject()
	{

	}

    public override void InitPosition(Vector3 pos)
    {
        SetPosition(pos);
        OnPositionChanged();
        GameScene.Self.ActiveEnterScene(this);
    }

    public override void OnInitModelObject()
    {
        base.OnInitModelObject();
        mMainObject.name = GetID() + "_KeelLadder"; //龙骨梯
    }

    public override int ModelLayer()
    {
        return CommonParam.StageProp;
    }

    /// <summary>
    /// Once the ladder has landed, the poll ends and the linked block's OnFinishUse runs with a
    /// null event. For a BlockObject that kills and destroys it. Returning false stops the polling.
    /// </summary>
    public bool OnUpdateCheck(object p)
    {
        if (!mMoveComponent.IsJumping())
        {
            mUpdateCheckActivated.Finish();
            if (mBlockID != 0)
            {
                StageObject blockObj = ObjectManager.Self.GetObject(mBlockID) as StageObject;
                if (blockObj != null)
                {
                    blockObj.OnFinishUse(null);
                }
            }
            return false;//检测结束
        }
        return true;
    }

    /// <summary>
    /// evt must not be null, because WALL_ID is read from it. Only one landing poll is ever
    /// started.
    /// </summary>
    public override void OnFinishUse(tEvent evt)
    {
        SetDrop(400, null);
        mBlockID = (int)evt.get("WALL_ID");
        if (mUpdateCheckActivated == null)
        {
            mUpdateCheckActivated = EventCenter.WaitUpdate(this, "OnUpdateCheck", null, 0.5f);
        }
    }
}

public class TriggerFactory : ObjectFactory
{
    public TriggerFactory()
    { }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eTRIGGER;
    }

    public override BaseObject NewObject()
    {
        return new TriggerObject();
    }

    public override NiceTable GetConfigTable()
    {
        return DataCenter.mPropConfig;
    }
}

public class BlockObject : StageObject
{
	public BlockObject()
	{

	}

    public override void InitPosition(Vector3 pos)
    {
        SetPosition(pos);
        OnPositionChanged();
    }

    public override void OnInitModelObject()
    {
        base.OnInitModelObject();
        mMainObject.name = GetID() + "_Obstruct";   // 阻挡对象
    }

    public override int ModelLayer()
    {
        return CommonParam.StageProp;
    }

    public override void OnTrigger()
    {
        if (IsDead())
        {
            return;
        }

        // A block to the right of the player stops rightward movement, and one to the left stops
        // leftward movement.
        bool front = (GetPosition().x - Character.Self.GetPosition().x) > 0;
        if (front)
        {
            Character.Self.mCanMoveRight = false;
        }
        else
        {
            Character.Self.mCanMoveLeft = false;
        }

        BoxCollider2D col = mMainObject.GetComponentInChildren<BoxCollider2D>();
        if(col != null)
        {
            // Stores the collider edge facing the player: the min bound for a block to the right
            // and the max bound for a block to the left. With the block at x 500 and the player at
            // 450, movement right is blocked at the min edge.
            Character.Self.mCurObstrustPos = front ? col.bounds.min : col.bounds.max;
        }
    }

    public override void OnTriggerExit()
    {
        Character.Self.ResetBlockState();
    }

    public override void OnFinishUse(tEvent evt)
	{
        Die();
	}

    /// <summary>
    /// The player's block state is released before the object is destroyed, so the player is not
    /// left stopped at a removed wall.
    /// </summary>
    public override void Die()
    {
        base.Die();
        OnTriggerExit();
        Destroy();
    }
}

public class BlockFactory : ObjectFactory
{
    public BlockFactory()
    { }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eBLOCK;
    }

    public override BaseObject NewObject()
    {
        return new BlockObject();
    }

    public override NiceTable GetConfigTable()
    {
        return DataCenter.mPropConfig;
    }
}

public class ActivePropObject : StageObject
{
    public ActivePropObject()
    {
    }

    public override void InitPosition(Vector3 pos)
    {
        SetPosition(pos);
        OnPositionChanged();
    }

    public override void OnInitModelObject()
    {
        base.OnInitModelObject();
        mMainObject.name = GetID() + "_ActiveProp";
    }
}

public class ActivePropFactory : ObjectFactory
{
    public ActivePropFactory()
    { }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.eActiveProp;
    }

    public override BaseObject NewObject()
    {
        return new ActivePropObject();
    }

    public override NiceTable GetConfigTable()
    {
        return DataCenter.mPropConfig;
    }
}
class ProtectedNPCObject : GameMonster
{
    public ProtectedNPCObject()
    {
        // Gives the guarded NPC its own camp, 1000.
        SetCamp(1000);
    }

    public override void Start()
    {
        base.Start();
        SetVisible(true); //被守护目标
    }

    public override void ShowHp()
    {
        base.ShowHp();
        // Each time the HP display updates, the current and max HP are also sent to the battle
        // window's label.
        NiceData evt = new ExNiceData();
        evt.set("CURHP", GetHp());
        evt.set("MAXHP", GetMaxHp());
        UI.RunActive("BattleWindow","SetPNPCCurHpLabel", evt);
    }

    public override void Update(float t)
    {
        base.Update(t);
    }
}

public class ProtectedNPCObjectFactory : ObjectFactory
{
    public ProtectedNPCObjectFactory()
    { }

    public override OBJECT_TYPE GetObjectType()
    {
        return OBJECT_TYPE.ePROTECTEDNPC;
    }

    public override BaseObject NewObject()
    {
        return new ProtectedNPCObject();
    }

    public override NiceTable GetConfigTable()
    {
        // Unlike the stage-object factories, this one reads the monster config table.
        return DataCenter.mMonsterConfigTable;
    }
}

public class Node_RoleAINode : AINode
{
    public Node_RoleAINode()
    {
    }

    public override void Run()
    {
    }

    public override void Next()
    { }

    /// <summary>
    /// Run and Next do nothing. When an AI finishes, the owner's animation is reset only if the
    /// node is not stopping and the finished AI is the current one.
    /// </summary>
    public override void OnAIFinish(ObjectAI aiEvent)
    {
        if (!IsStoping() && aiEvent.IsNowAI())
        {
            mOwner.ResetAnim();
        }
    }
}
