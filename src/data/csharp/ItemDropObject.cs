/*
 * A drop shown in the world that falls, waits, and then flies to the player to be collected. Init,
 * or ResetStart for an object being reused, loads the config record and builds the icon and name
 * label. Start runs a parabola AI for the fall and sets up a CurveWave for the pickup flight. In
 * Update, the appear effect becomes a stay effect once the fall ends. After mStayTime, a player
 * inside mDistance1 cancels the parabola and the CurveWave moves the drop toward them. Inside
 * mDistance2 it dies, showing a pickup message and reporting gold or exp. Effects play only for
 * quality 4 and above.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemDropObject : BaseObject
{
    /// <summary>
    /// Horizontal end point passed to the parabola. Set it through SetEndX before Start.
    /// </summary>
    public float mEndX;

    /// <summary>
    /// Time summed from Update since the last Init or ResetStart. The pull starts only after it
    /// passes mStayTime.
    /// </summary>
    private float mIdelTime;

    /// <summary>
    /// Set by NeedPalyEffect from the QUALITY column. Qualities 4 to 5 use the "_4" effects, and 6
    /// and above use the "_5" effects and effect 10207.
    /// </summary>
    private int mQulity;

    /// <summary>
    /// One-shot flags, so each effect is switched on only once per drop.
    /// </summary>
    private bool mbHavePlayStayEffect;

    private bool mbHavePlayDragEffect;

    private bool mbNeedPlayEffect;

    private BaseEffect mAppearEffect;

    /// <summary>
    /// Replaced in Start by the AI that StartAI returns. Set to null once the pull toward the
    /// player begins.
    /// </summary>
    private AI_Parabola mParbolaAI = new AI_Parabola();

    private CurveWave mCurveWave = new CurveWave();

    private float mStayTime;

    private float mDistance1;

    private float mDistance2;

    /// <summary>
    /// Stack count shown on the label and in the pickup message.
    /// </summary>
    protected int mCount;

    public RESOURCE_TYPE mType = RESOURCE_TYPE.RESOURCE_ITEM;

    public void SetType(RESOURCE_TYPE eType)
    {
        this.mType = eType;
    }

    public override bool Init(int configIndex, int level)
    {
        // Pool values are copied here, so each drop keeps the values it had when it was
        // initialised.
        this.mStayTime = DropValuePool.Self.mStayTime;
        this.mDistance1 = DropValuePool.Self.mDistance1;
        this.mDistance2 = DropValuePool.Self.mDistance2;
        this.mbHavePlayStayEffect = false;
        this.mbHavePlayDragEffect = false;
        this.mIdelTime = 0f;
        this.mConfigIndex = configIndex;
        this.mConfigRecord = this.mFactory.GetConfigTable().GetRecord(configIndex);
        if (this.mConfigRecord == null)
        {
            LOG.logError("No exist Drop config >" + configIndex.ToString());
            // Returning false reports that no config record exists for this index.
            return false;
        }
        // The level argument is used as the stack count.
        this.mCount = level;
        // Also sets mQulity, which Start and Update read.
        this.mbNeedPlayEffect = this.NeedPalyEffect();
        // Reuses an existing "drop_item" child, so repeated Init calls do not add duplicates.
        GameObject gameObject = GameCommon.FindObject(this.mMainObject, "drop_item");
        if (gameObject == null)
        {
            gameObject = GameCommon.CreateObject("Item/drop_item", this.mMainObject);
            gameObject.name = "drop_item";
        }
        // Hides every effect child, so only Update turns them on.
        GameCommon.SetUIVisiable(this.mMainObject, false, new string[]
        {
            "drag_effect_4",
            "drag_effect_5",
            "stay_effect_4",
            "stay_effect_5"
        });
        UISprite uISprite = GameCommon.FindComponent<UISprite>(this.mMainObject, "icon");
        this.SetIcon(uISprite);
        string itemName = (string)this.mConfigRecord["NAME"];
        UILabel componentInChildren = this.mMainObject.GetComponentInChildren<UILabel>();
        UICommon.SetResName(componentInChildren, this.mType, this.mConfigIndex, -1);
        // A count of 1 or less shows the name alone; a count of 3 appends "X 3".
        componentInChildren.text += ((this.mCount <= 1) ? string.Empty : ("X " + this.mCount.ToString()));
        // Places the label 10 units above the icon's height, and the background is made 50 wider
        // than the label.
        componentInChildren.transform.localPosition = new Vector3(0f, (float)(uISprite.height + 10), 0f);
        UISprite uISprite2 = GameCommon.FindComponent<UISprite>(this.mMainObject, "label_background");
        uISprite2.width = componentInChildren.width + 50;
        return true;
    }

    /// <summary>
    /// Virtual so subclasses can draw their icon differently; by default it uses the resource type
    /// and config index.
    /// </summary>
    public virtual void SetIcon(UISprite sprite)
    {
        UICommon.SetResSprite(sprite.gameObject, (int)this.mType, this.mConfigIndex);
        sprite.MakePixelPerfect();
    }

    public override void Start()
    {
        // The parabola's DoEvent is called directly, so the fall begins in the same call.
        this.StartAINode("Node_DefaultAINode");
        this.mParbolaAI = (base.StartAI("AI_Parabola") as AI_Parabola);
        this.mParbolaAI.Start(this.mEndX, DropValuePool.Self.mDropTotalTime, DropValuePool.Self.mDropSinCurveHeight);
        this.mParbolaAI.DoEvent();
        this.mCurveWave.Start(DropValuePool.Self.mDropUpSpeed, DropValuePool.Self.mDropDirectSpeed, DropValuePool.Self.mDropUpAccelerationSpeed);
        if (this.mbNeedPlayEffect)
        {
            // Quality below 6 uses effect 10206; quality 6 and above uses 10207.
            int effectId = (this.mQulity < 6) ? 10206 : 10207;
            this.mAppearEffect = this.PlayEffect(effectId, null);
            if (this.mAppearEffect != null)
            {
                float scaleVecRate = 60f;
                this.mAppearEffect.Scale(scaleVecRate);
            }
        }
    }

    /// <summary>
    /// Re-initialises a drop that was already built and restarts it. If the record is missing it
    /// returns without calling Start. Unlike Init, it does not copy the pool distances and does not
    /// create the "drop_item" child.
    /// </summary>
    public void ResetStart(int configIndex, int level)
    {
        this.mbHavePlayStayEffect = false;
        this.mbHavePlayDragEffect = false;
        this.mIdelTime = 0f;
        this.mConfigIndex = configIndex;
        this.mConfigRecord = this.mFactory.GetConfigTable().GetRecord(configIndex);
        if (this.mConfigRecord == null)
        {
            LOG.logError("No exist Drop config >" + configIndex.ToString());
            return;
        }
        this.mCount = level;
        this.mbNeedPlayEffect = this.NeedPalyEffect();
        GameCommon.SetUIVisiable(this.mMainObject, false, new string[]
        {
            "drag_effect_4",
            "drag_effect_5",
            "stay_effect_4",
            "stay_effect_5"
        });
        UISprite uISprite = GameCommon.FindObject(this.mMainObject, "icon").GetComponent<UISprite>();
        this.SetIcon(uISprite);
        string itemName = (string)this.mConfigRecord["NAME"];
        UILabel componentInChildren = this.mMainObject.GetComponentInChildren<UILabel>();
        UICommon.SetResName(componentInChildren, this.mType, this.mConfigIndex, -1);
        componentInChildren.text += ((this.mCount <= 1) ? string.Empty : ("X " + this.mCount.ToString()));
        componentInChildren.transform.localPosition = new Vector3(0f, (float)(uISprite.height + 10), 0f);
        UISprite uISprite2 = GameCommon.FindComponent<UISprite>(this.mMainObject, "label_background");
        uISprite2.width = componentInChildren.width + 50;
        this.Start();
    }

    public override void Update(float onceTime)
    {
        if (this.mMainObject == null || this.IsDead())
        {
            return;
        }
        // True once the fall is over, or once the parabola has been cancelled by the pull.
        if (this.mParbolaAI == null || (this.mParbolaAI != null && this.mParbolaAI.GetFinished()))
        {
            if (this.mbNeedPlayEffect && !this.mbHavePlayStayEffect)
            {
                if (this.mAppearEffect != null)
                {
                    this.mAppearEffect.Finish();
                    this.mAppearEffect = null;
                }
                // Quality 6 and above shows "stay_effect_5"; quality 4 to 5 shows "stay_effect_4".
                if (this.mQulity >= 6)
                {
                    GameCommon.SetUIVisiable(this.mMainObject, "stay_effect_5", true);
                }
                else if (this.mQulity >= 4)
                {
                    GameCommon.SetUIVisiable(this.mMainObject, "stay_effect_4", true);
                }
                this.mbHavePlayStayEffect = true;
            }
        }
        this.mIdelTime += onceTime;
        Vector3 vector = Character.Self.GetPosition() - this.GetPosition();
        // Squared lengths are compared to avoid a square root. For example, with mDistance1 = 3,
        // the pull starts when the squared distance is below 9.
        if (this.mIdelTime > this.mStayTime && Vector3.SqrMagnitude(vector) < this.mDistance1 * this.mDistance1)
        {
            if (this.mbNeedPlayEffect && !this.mbHavePlayDragEffect)
            {
                if (this.mQulity >= 6)
                {
                    GameCommon.SetUIVisiable(this.mMainObject, "drag_effect_5", true);
                }
                else if (this.mQulity >= 4)
                {
                    GameCommon.SetUIVisiable(this.mMainObject, "drag_effect_4", true);
                }
                GameCommon.SetUIVisiable(this.mMainObject, false, new string[]
                {
                    "stay_effect_4",
                    "stay_effect_5"
                });
                this.mbHavePlayDragEffect = true;
            }
            // Ends the fall so it does not fight the CurveWave movement.
            if (this.mParbolaAI != null)
            {
                this.mParbolaAI.Finish();
                this.mParbolaAI = null;
            }
            Vector3 position;
            this.mCurveWave.Update(onceTime, this.GetPosition(), vector, out position);
            this.SetPosition(position);
            // Measured again after the move, so pickup uses the new position.
            vector = (Character.Self.GetPosition() - this.GetPosition());
            if (Vector3.SqrMagnitude(vector) < this.mDistance2 * this.mDistance2)
            {
                this.Die();
            }
        }
    }

    public override void Die()
    {
        // Hidden first, but the message is shown only on the first death and only when a record
        // exists. base.Die runs last so the IsDead check still sees the state before death.
        this.SetVisible(false);
        if (!this.IsDead() && this.mConfigRecord != null)
        {
            string itemName = (string)this.mConfigRecord["NAME"];
            string strColorByQuality = UICommon.GetStrColorByQuality(this.GetQualityType());
            // The name is wrapped in its quality colour, and "[-]" closes the colour tag.
            UI.ShowTopMessage(string.Format(GameCommon.Translate("获得{0}X{1}"), strColorByQuality + itemName + "[-]", this.mCount));
            if (this.mType == RESOURCE_TYPE.RESOURCE_GOLD)
            {
                GoldsShowWindow.OnGoldsGained(this.mCount);
            }
            else if (this.mType == RESOURCE_TYPE.RESOURCE_EXP)
            {
                ExpShowWindow.OnExpGained(this.mCount);
            }
        }
        base.Die();
    }

    /// <summary>
    /// Virtual; by default reads the QUALITY column of the config record.
    /// </summary>
    public virtual QUALITY_TYPE GetQualityType()
    {
        int num = (int)this.mConfigRecord["QUALITY"];
        return (QUALITY_TYPE)num;
    }

    public void SetEndX(float endX)
    {
        this.mEndX = endX;
    }

    /// <summary>
    /// Has the side effect of setting mQulity. With no record it returns false and leaves mQulity
    /// unchanged.
    /// </summary>
    public bool NeedPalyEffect()
    {
        if (this.mConfigRecord == null)
        {
            return false;
        }
        this.mQulity = (int)this.mConfigRecord["QUALITY"];
        return this.mQulity >= 4;
    }

    /// <summary>
    /// These empty overrides stop the base class from handling animations for drops.
    /// </summary>
    public override void ResetAnim()
    {
    }

    public override void PlayAnim(string animName)
    {
    }
}
