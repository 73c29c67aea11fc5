/*
 * Animates a floating combat number or status hint that rises from a battle object in the UI
 * layer. Start reads tuning values from PaoTextValuePool, builds a label with an optional hint
 * sprite under the pool's parent, picks a font by text type, and calls StartShow. StartShow places
 * the text above the object with a random jitter mirrored by its direction, then sets up two eased
 * moves and restarts four value animations. Update then scales and moves the text along the first
 * path, runs a quick size pulse, and drifts along the second path while fading until the fade
 * completes. ResetStart replays an existing object with new text, and _OnFinish only deactivates
 * it.
 */
using UnityEngine;

public class UI_PaoPaoText : BaseEffect
{
    public GameObject mTextObject = null;
    public UILabel mTextLabel = null;
    public float mfSizeRatio = 1f;

    /// <summary>
    /// First leg from the spawn point to posToUp; the second object covers posToUp to posToMax.
    /// </summary>
    private SubSpeedMove mMoveValue = null;
    private SubSpeedMove mMoveValue1 = null;
    /// <summary>
    /// 1 to mLastSize over mTime1; the two fast animations pulse mLastSize to mMaxSize and back,
    /// each over half of mTime2, and the alpha animation fades 1 to 0 over mTime4.
    /// </summary>
    private ValueAnimation mValueSize = new ValueAnimation();
    private ValueAnimation mValueFastSize1 = new ValueAnimation();
    private ValueAnimation mValueFastSize2 = new ValueAnimation();
    private ValueAnimation mValueAlpha = new ValueAnimation();
    /// <summary>
    /// Time.time at the last show, used by Update to decide when the second phase begins.
    /// </summary>
    private float mStartTime = 0.0f;

    /// <summary>
    /// Defaults only; Start overwrites all of these from PaoTextValuePool.
    /// </summary>
    private float mLastSize = 2.0f;
    private float mMaxSize = 3.0f;
    private float mTime1 = 0.4f;
    private float mTime2 = 0.2f;
    private float mTime3 = 0.4f;
    private float mTime4 = 0.3f;

    private float mWidth = 0.3f;
    private float mHeight = 0.3f;
    private float mWidth1 = 0.3f;
    private float mHeight1 = 0.3f;

    // 飘字额外位置偏移,用于特殊文字的位置偏移.
    private Vector3 mOffsetExtraPos = Vector3.zero;
    
    /// <summary>
    /// Returns the sprite name for a hint in the hint atlas, or an empty string for any hint not
    /// listed, including NULL.
    /// </summary>
    private string HintSpriteNameFromEnum( PAOTEXT_HINT hint )
    {
        string spriteName = string.Empty;
        switch (hint)
        {
            case PAOTEXT_HINT.REBOUND:
                spriteName = "piaozi1_fantan";
                break;
            case PAOTEXT_HINT.SHIELD:
                spriteName = "piaozi1_hudun";
                break;
            case PAOTEXT_HINT.DIZZINESS:
                spriteName = "piaozi1_xuanyun";
                break;
            case PAOTEXT_HINT.FROZEN:
                spriteName = "piaozi1_bingdong";
                break;
            case PAOTEXT_HINT.BLEED:
                spriteName = "piaozi1_liuxue";
                break;
            case PAOTEXT_HINT.BURN:
                spriteName = "piaozi1_zhuoshao";
                break;
            case PAOTEXT_HINT.SHOCK:
                spriteName = "piaozi1_gandian";
                break;
            case PAOTEXT_HINT.ENLARGE:
                spriteName = "piaozi1_fangda";
                break;
            case PAOTEXT_HINT.MISS:
                spriteName = "piaozi1_miss";
                break;
			case PAOTEXT_HINT.DWINDLE:
				spriteName = "piaozi1_suoxiao";
				break;
			case PAOTEXT_HINT.TRANSFORM:
				spriteName = "piaozi1_bianxing";
				break;
			case PAOTEXT_HINT.POISON:
				spriteName = "piaozi1_zhongdu";
				break;
			case PAOTEXT_HINT.SUPERARMOR:
				spriteName = "piaozi1_bati";
				break;
			case PAOTEXT_HINT.ABOSORB:
				spriteName = "piaozi1_xishou";
				break;
			case PAOTEXT_HINT.WEAKNESS:
				spriteName = "piaozi1_yishang";
				break;
			case PAOTEXT_HINT.WUDI:
				spriteName = "piaozi1_mianyi";
				break;
		    case PAOTEXT_HINT.BREAK_SKILL:
				spriteName = "piaozi1_pozhao";
				break;

            // 属性加减益：
            case PAOTEXT_HINT.CRIT:
                spriteName = "piaozi1_01";
                break;
            case PAOTEXT_HINT.CURE:
                spriteName = "piaozi1_06";
                break;
            case PAOTEXT_HINT.CURE_APPLY:
                spriteName = "piaozi1_huifu";
                break;
            case PAOTEXT_HINT.FAILURE:
                spriteName = "piaozi1_shibai";
                break;

            case PAOTEXT_HINT.SPEED_PROMOTE:
                spriteName = "piaozi1_jiasu";
                break;
            case PAOTEXT_HINT.SPEED_DEMOTE:
                spriteName = "piaozi1_jiansu";
                break;
            case PAOTEXT_HINT.ATTACK_PROMOTE:
                spriteName = "piaozi1_07";
                break;
            case PAOTEXT_HINT.ATTACK_DEMOTE:
                spriteName = "piaozi1_08";
                break;

            case PAOTEXT_HINT.DEFENCE_PROMOTE:
                spriteName = "piaozi1_02";
                break;
            case PAOTEXT_HINT.DEFENCE_DEMOTE:
                spriteName = "piaozi1_09";
                break;

            case PAOTEXT_HINT.MAXHP_PROMOTE:
                spriteName = "piaozi1_15";
                break;
            case PAOTEXT_HINT.MAXHP_DEMOTE:
                spriteName = "piaozi1_14";
                break;

            case PAOTEXT_HINT.CRIT_PROMOTE:
                spriteName = "piaozi1_03";
                break;
            case PAOTEXT_HINT.CRIT_DEMOTE:
                spriteName = "piaozi1_10";
                break;

            case PAOTEXT_HINT.ACCURACY_PROMOTE:
                spriteName = "piaozi1_04";
                break;
            case PAOTEXT_HINT.ACCURACY_DEMOTE:
                spriteName = "piaozi1_11";
                break;

            case PAOTEXT_HINT.DODGE_PROMOTE:
                spriteName = "piaozi1_05";
                break;
            case PAOTEXT_HINT.DODGE_DEMOTE:
                spriteName = "piaozi1_12";
                break;

            case PAOTEXT_HINT.ATTACK_SPEED_PROMOTE:
                spriteName = "piaozi1_16";
                break;
            case PAOTEXT_HINT.ATTACK_SPEED_DEMOTE:
                spriteName = "piaozi1_18";
                break;

            default:
                break;
        }

        return spriteName;
    }

    private void StartShow(BaseObject parentobject)
    {
        // A missing object or main object returns before the animations restart or the text is
        // placed.
        if (parentobject == null || parentobject.mMainObject == null)
        {
            return;
        }

        // All four animations restart on every show, so ResetStart replays the full sequence.
        mValueSize.Start(1.0f, mLastSize, mTime1);
        mValueFastSize1.Start(mLastSize, mMaxSize, mTime2 * 0.5f);
        mValueFastSize2.Start(mMaxSize, mLastSize, mTime2 * 0.5f);
        mValueAlpha.Start(1f, 0f, mTime4);

        // bLeft is true when the object's direction has positive x; it mirrors both the jitter and
        // the drift.
        bool bLeft = parentobject.GetDirection().x > 0 ? true : false;

        // Monsters replace the default 180 upward offset with their config values rather than
        // adding to it.
        Vector3 offset = new Vector3(0f, 180f, 0f);
        if (parentobject is GameMonster)
        {
            int xAxis = (int)(parentobject.mConfigRecord[ "X_AXIS" ]);
            int yAxis = (int)(parentobject.mConfigRecord[ "Y_AXIS" ]);
            offset = new Vector3(xAxis, yAxis);
        }
	
        // 计算飘字位置,往特效坐标上移动特定位置。
        Vector3 pos = parentobject.mMainObject.transform.position + offset;

        pos += mOffsetExtraPos;

        // Offsets are added in world space before converting to UI space.
        pos = tWindow.WorldToUIPosition(pos);

        // 修改飘字初始位置,随机上下左右的值.
        float randX    = Random.Range(PaoTextValuePool.msFontInitMinX, PaoTextValuePool.msFontInitMaxX);
        float randY    = Random.Range(PaoTextValuePool.msFontInitMinY, PaoTextValuePool.msFontInitMaxY);

        // Both jitter values flip sign, so a roll of (10, 5) becomes (-10, -5).
        if(bLeft == true)
        {
            randX *= -1.0f;
            randY *= -1.0f;
        }

        pos.x += randX;
        pos.y += randY;

        pos.z = 0.0f;
        mTextObject.transform.position = pos;
        
        mStartTime = Time.time;
        
        StartUpdate();

        Vector3 posToUp = pos;
        // Moves sideways by mWidth away from the side bLeft names and always up by mHeight.
        if (!bLeft)
        {
            posToUp.x += mWidth;
        }
        else
        {
            posToUp.x -= mWidth;
        }
        posToUp.y += mHeight;

        mMoveValue = new SubSpeedMove();
        // 2·distance/time² is the rate at which a uniform change covers a distance from rest in
        // the given time (d = ½·a·t²): a distance of 0.5 over 0.4 seconds gives 1.0/0.16 = 6.25.
        float speed1 = (posToUp - pos).magnitude * 2.0f / (Mathf.Pow(mTime1, 2.0f));
        mMoveValue.SetPos(pos, posToUp, speed1);

        Vector3 posToMax = posToUp;
        if (!bLeft)
        {
            posToMax.x += mWidth1;
        }
        else
        {
            posToMax.x -= mWidth1;
        }
        posToMax.y += mHeight1;

        mMoveValue1 = new SubSpeedMove();
        // The second leg uses the fade time, so the drift and the fade run over the same span.
        float speed2 = (posToMax - posToUp).magnitude * 2.0f / (Mathf.Pow(mTime4, 2.0f));
        mMoveValue1.SetPos(posToUp, posToMax, speed2);
    }

    public void Start(BaseObject parentobject, PAOTEXT_HINT hint, string showText, PAOTEXT_TYPE textType )
    {
        // Sizes are rolled per instance from the common ranges; the crit type rolls them again
        // from its own ranges.
        mLastSize = Random.Range(PaoTextValuePool.msCommonMinSize, PaoTextValuePool.msCommonMaxSize);
        mMaxSize = Random.Range(PaoTextValuePool.msCommonMinSize1, PaoTextValuePool.msCommonMaxSize1);
        
        mTime1 = PaoTextValuePool.msTime1;
        mTime2 = PaoTextValuePool.msTime2;
        mTime3 = PaoTextValuePool.msTime3;
        mTime4 = PaoTextValuePool.msTime4;
        
        mWidth = PaoTextValuePool.msWidth;
        mHeight = PaoTextValuePool.msHeight;
        mWidth1 = PaoTextValuePool.msWidth1;
        mHeight1 = PaoTextValuePool.msHeight1;

        // Reset each time, so only the extra-damage type shifts the text 30 units down.
        mOffsetExtraPos = Vector3.zero;

        // new 一个控件
        GameObject parent = new GameObject("show_damage");
        parent.layer = CommonParam.UILayer;

        GameObject father = PaoTextValuePool.msParentObj;
        parent.transform.parent = father.transform;
        parent.transform.localPosition = Vector3.zero;
        parent.transform.localScale = Vector3.one;
        parent.transform.localRotation = Quaternion.identity;

        mTextLabel = parent.AddComponent<UILabel>();
        mTextLabel.fontSize = 32;
        mTextLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        mTextLabel.text = showText;
        // Depth 100 for every type except system text, which is raised to 101.
        mTextLabel.depth = 100;
        mfSizeRatio = 1.0f;

        string fontPath = string.Empty;

        // Any type not listed leaves fontPath empty, and the label keeps its default font.
        switch (textType)
        {
            case PAOTEXT_TYPE.DAMAGE:
                fontPath = "Fonts/BattleDamage";
                break;

            case PAOTEXT_TYPE.CURE:
                fontPath = "Fonts/AddHp";
                break;

            case PAOTEXT_TYPE.CRIT:
                fontPath = "Fonts/BattleCrit";
                mLastSize = Random.Range(PaoTextValuePool.msCritMinSize, PaoTextValuePool.msCritMaxSize);
                mMaxSize = Random.Range(PaoTextValuePool.msCritMinSize1, PaoTextValuePool.msCritMaxSize1);
                break;
            case PAOTEXT_TYPE.EXTRA_DAMAGE:
                fontPath = "Fonts/ExtraDamage";
                mOffsetExtraPos = new Vector3(0,-30,0);
                break;
            case PAOTEXT_TYPE.SELF_DAMAGE:
                fontPath = "Fonts/MySelfDamage";
                break;

            case PAOTEXT_TYPE.SYSTEM:
                fontPath = "Fonts/FZCYJT";
                mTextLabel.depth = 101;
                break;
        }

        if (hint != PAOTEXT_HINT.NULL)
        {
            UIAtlas atlas     = PaoTextValuePool.msHintAtlas;
            string spriteName = HintSpriteNameFromEnum(hint);
                             
            UISprite sprite   = NGUITools.AddSprite(parent, atlas, spriteName);
            sprite.MakePixelPerfect();

            // With both a sprite and text, Time.deltaTime is handed to the base WaitTime;
            // _OnTimeOver below is what moves the sprite beside the label.
            if(string.IsNullOrEmpty(showText) == false)
            {
                WaitTime(Time.deltaTime);
            }
        }

        if (string.IsNullOrEmpty(fontPath) == false)
        {
            // Bitmap font is tried first, with a true-type font at the same path as the fallback.
            UIFont font = PaoTextValuePool.GetUIFont(fontPath);
            if (font != null)
            {
                mTextLabel.bitmapFont = font;
            }
            else
            {
                Font ttfont = PaoTextValuePool.GetFont(fontPath);
                if (ttfont != null)
                {
                    mTextLabel.trueTypeFont = ttfont;
                }
            }
        }

        // Assigned before StartShow, which positions this object.
        mTextObject = parent;

        StartShow(parentobject);
    }

    /// <summary>
    /// Reuses the object, font, sizes, sprite and extra offset from Start; the hint only decides
    /// whether the sprite placement runs again.
    /// </summary>
    public void ResetStart(BaseObject parentobject, PAOTEXT_HINT hint, string showText)
    {
        GameObjectExt.SetActiveBetter(mTextObject, true);

        mTextLabel.text = showText;
        mTextLabel.alpha = 1.0f;

        if (hint != PAOTEXT_HINT.NULL)
        {
            if (string.IsNullOrEmpty(showText) == false)
            {
                WaitTime(Time.deltaTime);
            }
        }

        StartShow(parentobject);
    }

    public override void _OnTimeOver()
    {
        // Text with no hint sprite has nothing to place.
        UISprite sprite = mTextObject.GetComponentInChildren<UISprite>();
        if (sprite == null)
        {
            return;
        }

        float width = sprite.width * sprite.transform.localScale.x;
        float height = sprite.height * sprite.transform.localScale.y;
        // Puts the sprite left of the centred label: a label width of 100 and a sprite width of 80
        // at scale 1 give x = -50 - 32 = -82.
        sprite.transform.localPosition = new Vector3(-mTextLabel.width * 0.5f - width * 0.4f, 0f, 0f);
    }

    public override bool Update( float d )
    {
        if( mTextObject == null )return false;

        // Base growth scale, which the pulse below replaces while it runs.
        mValueSize.Update(d, out float scale);

        if (mMoveValue.Update( d,  out Vector3 pos ))
        {
            // Within mTime1 + mTime3 of the show, the pulse runs, moving to its second half once
            // the first half's Update returns true.
            if (Time.time - mStartTime < mTime1 + mTime3)
            {
                if (mValueFastSize1.Update(d, out scale))
                {
                    mValueFastSize2.Update(d, out scale);
                }
            }
            else
            {
                // After that window the text drifts along the second leg and fades; the alpha
                // animation reporting true finishes it and skips the final write.
                mMoveValue1.Update(d, out pos);

                if (mValueAlpha.Update(d, out float alpha))
                {
                    Finish();
                    return false;
                }

                if (mTextLabel != null)
                    mTextLabel.alpha = alpha;
            }
        }

        // Takes whichever move wrote pos last this frame, flattened onto z = 0.
        pos.z = 0f;
        mTextObject.transform.position = pos;

        // Uniform scale from whichever size animation ran last this frame.
        mTextObject.transform.localScale = Vector3.one * scale;
        
        return true;
    }

    public override bool _OnFinish()
    {
        // The object is only deactivated, so ResetStart can show it again.
        GameObjectExt.SetActiveBetter(mTextObject, false);
        return true;
    }
}
