/*
 * Shows speech-bubble text above monsters and roles in the NGUI overlay and keeps those bubble
 * events in a static pool keyed by chat type, so a caller can find one that is finished and has no
 * owner. SayTextPool builds one shared parent panel under the UI camera and caches a true-type
 * font. MonsterSayTextEvent.Start builds a label and a sliced background under that panel. Each
 * Update moves the bubble to the owner's position plus an offset, converted to UI space, and fades
 * it through a ValueAnimation or counts down a plain timer. On finish it hides itself and drops a
 * dead owner; if WaitTime stored a value, it rearms with a random delay, and _OnTimeOver shows the
 * same text again. RoleChatTextEvent only swaps in role settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class SayTextPool 
{
    /// <summary>
    /// Shared parent for every bubble, built once and cached so later calls skip the lookups.
    /// </summary>
    public static GameObject msParentPanel = null;
    
    public static GameObject GetParentPanel()
    {
        // An existing "chat_say_panel" is reused before a new one is built.
        if ( msParentPanel == null )
        {
            // 先查找创建
            msParentPanel = GameCommon.FindUI( "chat_say_panel" );
            
            if( msParentPanel == null )
            {
                // 先find UI摄像机物体，再此下创建
                GameObject UICamera = GameCommon.FindUI( "Camera" );
                // Returning null leaves msParentPanel unset, so the next call tries both lookups
                // again.
                if( UICamera == null )
                {
                    LOG.logError( "can not find UICamera >>>> 'Camera'" );
                    return null;
                }

                // Identity local transform under the UI camera on the UI layer, so the camera
                // renders every bubble parented here.
                msParentPanel = new GameObject( "chat_say_panel" );
                msParentPanel.transform.parent = UICamera.transform;
                msParentPanel.transform.localPosition = Vector3.zero;
                msParentPanel.transform.localScale = Vector3.one;
                msParentPanel.transform.localRotation = Quaternion.identity;
                msParentPanel.layer = CommonParam.UILayer;
                UIPanel panel = msParentPanel.AddComponent< UIPanel >();
                // Pins the panel's render queue to start at 2100 rather than letting NGUI order
                // it.
                panel.renderQueue = UIPanel.RenderQueue.StartAt;
                panel.startingRenderQueue = 2100;
            }
        }

        return msParentPanel;
    }

    public static Font msFont = null;
    public static Font GetFont()
    {
        // A failed load leaves msFont null, so every later call retries the load and logs again;
        // Start then keeps the label's default font.
        if( msFont == null )
        {
            msFont = Resources.Load< Font >( "Fonts/FZCYJT" );
            if( msFont == null )
            {
                LOG.logError( "Resources Load Font is null >>> 'Fonts/FZCYJT'" );
            }
        }
        return msFont;
    }

    /// <summary>
    /// Holds every event registered through OnCreatEvent, per chat type; nothing here ever removes
    /// an entry.
    /// </summary>
    public static Dictionary< SAY_CHAT_TYPE, List< MonsterSayTextEvent > > msPoolDic = 
                                              new Dictionary<SAY_CHAT_TYPE, List<MonsterSayTextEvent>>();

    /// <summary>
    /// Appends without a duplicate check, so registering the same event twice lists it twice.
    /// </summary>
    public static void OnCreatEvent( SAY_CHAT_TYPE type, MonsterSayTextEvent evt )
    {
        if( msPoolDic.TryGetValue( type, out List<MonsterSayTextEvent> list ) == false )
        {
            list = new List< MonsterSayTextEvent >();
        }

        list.Add( evt );
        // Only needed for a newly created list; an existing list is the same reference already
        // stored.
        msPoolDic[ type ] = list;
    }

    /// <summary>
    /// Linear scan returning the first event that is both finished and ownerless, or null if the
    /// type was never registered or nothing matches.
    /// </summary>
    public static MonsterSayTextEvent FindFinishAndOwnerIsNullEvent( SAY_CHAT_TYPE type )
    {
        if( msPoolDic.TryGetValue( type, out List<MonsterSayTextEvent> list ) == false )
        {
            return null;
        }

        for( int i = 0; i < list.Count; i++ )
        {
            MonsterSayTextEvent evt = list[i];
            if( evt.GetOwner() == null && evt.GetFinished() == true)
            {
                return evt;
            }
        }

        return null;
    }

    public static void FinishAndOwnerIsNullForAll()
    {
        // 已经死亡的所有对象置空
        for (int i = 0; i < 2; i++)
        {
            // Only the SAY_CHAT_TYPE values 0 and 1 are visited; any other type in the dictionary
            // is left as is.
            if (msPoolDic.TryGetValue((SAY_CHAT_TYPE)i, out List<MonsterSayTextEvent> list))
            {
                for (int j = 0; j < list.Count; j++)
                {
                    MonsterSayTextEvent evt = list[j];
                    evt.Finish();
                    // Clearing the owner after Finish drops it even when it is alive, which makes
                    // every listed event a match for FindFinishAndOwnerIsNullEvent.
                    evt.SetOwner(null);
                }
            }
        }
    }
}

/// <summary>
/// One bubble of text that follows a BaseObject, fades or times out, and can be shown again later.
/// </summary>
public class MonsterSayTextEvent : Logic.CEvent
{
    /// <summary>
    /// Created only in Start when a fade time is set; _showOnce restarts this same instance.
    /// </summary>
    private ValueAnimation mValueAlpha;

    private BaseObject mOwner;
    /// <summary>
    /// World-space offset from the owner's position, rebuilt from config before AddOffset on every
    /// show so it never accumulates.
    /// </summary>
    public Vector3 mOffset;
    public float mFadeOutTime;
    /// <summary>
    /// Seconds the bubble stays; it is the fade duration when fading, otherwise a countdown.
    /// </summary>
    public float mLastTime;
    public int mFontSize;

    public string mName;

    private GameObject mTextUIObj;

    private UILabel mTextLabel;

    public UILabel.Overflow mOverflow = UILabel.Overflow.ResizeFreely;
    public string mSpriteName = string.Empty;
    public string mAtlasName = string.Empty;
    public Vector3 mBgHeightOffset = Vector3.zero;

    private UISprite mTextBackground;

    /// <summary>
    /// Upper bound (exclusive) of the random repeat delay, stored by WaitTime; 0 means show once.
    /// </summary>
    private int mRandOnceTime = 0;
    /// <summary>
    /// When above 0.01 it replaces the configured stay time on each re-show.
    /// </summary>
    public  float mDelyShowTime = 0;

    public MonsterSayTextEvent()
    {

    }

    // 设置默认值给缺省属性，如果外部特殊情况PostEvent之后还可以修改值，保证唯一性
    public virtual void SetValueFromGlobalConfig()
    {
        mOffset = new Vector3(0, (float)(DataCenter.mGlobalConfig.GetData("MonsterChatTextHeight", "VALUE")), 0);
        mFadeOutTime = (float)(DataCenter.mGlobalConfig.GetData("MonsterChatTextFadeOutTime", "VALUE"));
        mLastTime = (float)(DataCenter.mGlobalConfig.GetData("MonsterChatTextStayTime", "VALUE"));
        mFontSize = (int)(DataCenter.mGlobalConfig.GetData("MonsterChatTextSize", "VALUE"));
        mName = "show_monster_chat";
        mSpriteName = "zd3_pt_12";
        mAtlasName = "BattleAtlas";
        mOverflow = UILabel.Overflow.ResizeFreely;
        mBgHeightOffset = new Vector3(-25, -28, 0);
    }

    public void SetOwner(BaseObject owner)
    {
        mOwner = owner;
    }

	public BaseObject GetOwner()
    {
        return mOwner;
    }

    /// <summary>
    /// Empty text returns before any UI exists, so a later Update returns false at once.
    /// </summary>
    public void Start(BaseObject owner, string showText)
    {
        if( string.IsNullOrEmpty( showText ) )
        {
            return;
        }

        // Config must load before AddOffset, since AddOffset adds onto the config height in
        // mOffset.
        SetValueFromGlobalConfig();

        // 此event的拥有者：头顶怪物，头顶角色这种事件属于谁携带
        SetOwner(owner);

        AddOffset();

        mTextUIObj = new GameObject(mName);
        mTextUIObj.layer = CommonParam.UILayer;
        GameObject father = SayTextPool.GetParentPanel();
        mTextUIObj.transform.parent = father.transform;
        mTextUIObj.transform.localPosition = Vector3.zero;
        mTextUIObj.transform.localScale = Vector3.one;
        mTextUIObj.transform.localRotation = Quaternion.identity;

        // 添加文字
        GameObject LabelObj = NGUITools.AddChild(mTextUIObj);
        mTextLabel = LabelObj.AddComponent<UILabel>();
        mTextLabel.fontSize = mFontSize;
        // Bottom-left pivot makes the text grow up and right from the origin; SetInfo then shifts
        // it left by half its width to centre it.
        mTextLabel.width = 160;
        mTextLabel.overflowMethod = mOverflow;
        mTextLabel.pivot = UIWidget.Pivot.BottomLeft;
        // Turns the two-character sequence backslash-n into a real line break.
        showText = showText.Replace(@"\n","\n");
        mTextLabel.text = showText;
        
        Font SayTextFont = SayTextPool.GetFont();
        if( SayTextFont != null )
        {
            mTextLabel.trueTypeFont = SayTextFont;
        }

        // 加上背景
        GameObject backgroundObj = NGUITools.AddChild(mTextUIObj);
        mTextBackground = backgroundObj.AddComponent<UISprite>();
        mTextBackground.type = UIBasicSprite.Type.Sliced;
        mTextBackground.pivot = mTextLabel.pivot;
        // One depth below the label so the background draws behind the text.
        mTextBackground.depth = mTextLabel.depth - 1;
        GameCommon.SetSprite(backgroundObj, mAtlasName, mSpriteName, false);
        // Runs after text and font are set because it reads the label's printed size and height.
        SetInfo();

        if (mFadeOutTime != 0)
        {
            mValueAlpha = new ValueAnimation();
            // Counts from mLastTime/mFadeOutTime down to 0 over mLastTime; Update applies only
            // values below 1. Assuming a linear ramp, a stay time of 3 and fade time of 1 start at
            // 3 and stay opaque for 2 seconds, then fade over the last second.
            mValueAlpha.Start(mLastTime / mFadeOutTime, 0f, mLastTime);
        }

        StartUpdate();
    }

    /// <summary>
    /// Roles sit at the top of their model bounds (bounds max y minus the root y), or 180 up when
    /// no bounds are returned; others add the config X_AXIS/Y_AXIS values.
    /// </summary>
    private void AddOffset()
    {
        if (mOwner == null || mOwner.mMainObject == null)
        {
            return;
        }

        if (mOwner is RoleObject)
        {
            // VIP表情偏移调整
            Bounds bound = new Bounds();
            if ((mOwner as ActiveObject).GetModelMainBounds(ref bound))
            {
                mOffset += new Vector3(0, bound.max.y - mOwner.mMainObject.transform.position.y, 0);
            }
            else
            {
                mOffset += new Vector3(0, 180f, 0f);
            }
        }
        else
        {
            // 怪物表情偏移调整
            int xAxis = (int)(mOwner.mConfigRecord["X_AXIS"]);
            int yAxis = (int)(mOwner.mConfigRecord["Y_AXIS"]);
            mOffset += new Vector3(xAxis, yAxis);
        }
    }

    private void SetInfo()
    {

        // Height-resizing labels shrink to fit short text: a printed width of 100 gives width 105
        // and a background 155 wide; at 155 or more the width stays at its set value.
        if (mTextLabel.overflowMethod == UILabel.Overflow.ResizeHeight)
        {
            if (mTextLabel.printedSize.x < 155f)
            {
                mTextLabel.width = (int)mTextLabel.printedSize.x + 5;
            }
        }
        mTextBackground.width = mTextLabel.width + 50;
        mTextBackground.height = mTextLabel.height + 45;
        // Integer division, so width 105 puts the label at x = -52.
        mTextLabel.transform.localPosition = new Vector3(-mTextLabel.width / 2, 0, 0);
        mTextBackground.transform.localPosition = mTextLabel.transform.localPosition + mBgHeightOffset;
    }

    /// <summary>
    /// Empty text leaves the current bubble untouched.
    /// </summary>
    public void Reset( string showText )
    {
        if( string.IsNullOrEmpty( showText ) )
        {
            return;
        }

        showText = showText.Replace(@"\n", "\n");

        // Restores the full 160 width first, so an earlier shrink in SetInfo does not wrap the new
        // text.
        if (mTextLabel.overflowMethod == UILabel.Overflow.ResizeHeight)
        {
            mTextLabel.width = 160;
        }

        mTextLabel.text = showText;

        _showOnce();
    }

    /// <summary>
    /// Reloads config, which also resets mLastTime and mOffset, then reapplies the owner offset and
    /// layout and restarts the fade from full alpha.
    /// </summary>
    public void _showOnce()
    {
        SetValueFromGlobalConfig();
        mTextLabel.alpha = 1;
        mTextBackground.alpha = 1;

        if (mDelyShowTime > 0.01f)
        {
            mLastTime = mDelyShowTime;
        }

        // Clearing the finished flag lets Update keep the bubble alive again.
        SetFinished( false );
        GameObjectExt.SetActiveBetter(mTextUIObj, true);

        AddOffset();
        SetInfo();

        if (mFadeOutTime != 0)
        {
            mValueAlpha.Start(mLastTime / mFadeOutTime, 0f, mLastTime);
        }

        StartUpdate();
    }

    /// <summary>
    /// Returns true while the bubble should keep updating and false once it has no UI object or has
    /// finished.
    /// </summary>
    public override bool Update(float secondTime)
    {
        if (mTextUIObj == null)
        {
            return false;
        }

        // Without a live owner object the bubble stays at its last position.
        if (mOwner != null && mOwner.mMainObject != null)
        {
            Vector3 pos = mOwner.mMainObject.transform.position;

            Vector3 posUI = tWindow.WorldToUIPosition(pos + mOffset);

            mTextUIObj.transform.position = posUI;
        }

        if (mFadeOutTime != 0)
        {
            // A true result from the animation ends the bubble; otherwise alphas below 1 are
            // applied and reaching 0 finishes it.
            if (!mValueAlpha.Update(secondTime, out float alpha))
            {
                if (alpha < 1.0f)
                {
                    mTextLabel.alpha = alpha;
                    mTextBackground.alpha = alpha;
                }

                if (alpha <= 0)
                {
                    Finish();
                }
            }
            else
            {
                Finish();
            }
        }
        else
        {
            // Without a fade the bubble stays fully visible until the countdown reaches zero.
            mLastTime -= secondTime;
            if (mLastTime <= 0)
            {
                Finish();
            }
        }

        if (GetFinished())
        {
            if (mRandOnceTime > 0)
            {
                // Repeats only while an owner remains. The upper bound is exclusive, so an
                // mRandOnceTime of 10 gives a delay of 3 to 9 seconds, passed to the base
                // WaitTime.
                if (mOwner != null)
                {
                    int randTime = UnityEngine.Random.Range(3, mRandOnceTime);
                    SetFinished(false);
                    base.WaitTime(randTime);
                }
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// Hides through both alpha and deactivation, and drops the owner only when it is dead, so a
    /// live owner keeps its bubble.
    /// </summary>
    public override bool _OnFinish()
    {
        mTextLabel.alpha = 0;
        mTextBackground.alpha = 0;
        if (mTextUIObj != null)
        {
            GameObjectExt.SetActiveBetter(mTextUIObj, false);
        }

        if (mOwner != null && mOwner.IsDead())
        {
            SetOwner(null);
        }

        base._OnFinish();
        
        return true;
    }

    /// <summary>
    /// Does not wait here; it only records the value, truncated to int, as the repeat bound that
    /// Update later uses.
    /// </summary>
    public override bool WaitTime(float t)
    {
        mRandOnceTime = (int)t;
        return true;
    }

    /// <summary>
    /// Shows the same text again after the repeat delay.
    /// </summary>
    public override void _OnTimeOver()
    {
        _showOnce();
    }
}

/// <summary>
/// Same bubble with role config keys, a height-resizing label (which enables the width shrink in
/// SetInfo and Reset) and a different background sprite.
/// </summary>
public class RoleChatTextEvent : MonsterSayTextEvent
{
    public RoleChatTextEvent()
    {
    }

    public override void SetValueFromGlobalConfig()
    {
        mOffset = new Vector3(0, (float)(DataCenter.mGlobalConfig.GetData("RoleChatTextHeight", "VALUE")), 0);
        mFadeOutTime = (float)(DataCenter.mGlobalConfig.GetData("RoleChatTextFadeOutTime", "VALUE"));
        mLastTime = (float)(DataCenter.mGlobalConfig.GetData("RoleChatTextStayTime", "VALUE"));
        mFontSize = (int)(DataCenter.mGlobalConfig.GetData("RoleChatTextSize", "VALUE"));
        mName = "show_role_chat";
        mOverflow = UILabel.Overflow.ResizeHeight;
        mSpriteName = "zhandou_63";
        mAtlasName = "ReuseCommonAtlas";
        mBgHeightOffset = new Vector3(-25, -25, 0);
    }
}
