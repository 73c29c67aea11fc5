/*
 * Animates a layered monster HP bar in which HP is shown as a number of stacked bars that cycle
 * through sprite names. Init finds the widgets and fills the four effect colours, and
 * InitSpriteName supplies the sprite names. StartChange then sets the start HP, the target HP and
 * the step, and draws the bar. Each Update moves the HP one step toward the target, recomputes the
 * fractional layer count, and redraws the sprites when its integer part changes. The slider shows
 * the fraction of the current layer. At least one sprite name is needed, because the display
 * indexes the name list from its first entry.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ChangeMonsterHpHelp : MonoBehaviour
{
    private GameObject mInfosObj;
    /// <summary>
    /// Current HP expressed in layers, possibly fractional: 3.5 means three full layers plus half
    /// of a fourth.
    /// </summary>
    private float mfNowHpCount;
    /// <summary>
    /// HP per layer, fixed by StartChange; it converts HP back into layers in Update.
    /// </summary>
    private float mfAverageHp;
    private int mTargetHp;
    private int mNowHp;
    /// <summary>
    /// Signed HP change applied each frame: positive when healing, negative when losing HP.
    /// </summary>
    private int mSpace;
    public Action mCallBack;

    private UISlider mHpBar;
    private UISprite mHpBackground;
    private UISprite mHpForeground;
    private UISprite mThumbSprite;
    private UILabel mHpLabel;
    private UILabel mHpCount;

    private List<string> mSpriteNameList = new List<string>();
    private List<Color> mEffectColorList = new List<Color>();

    public void Init()
    {
        mInfosObj = this.gameObject;
        mHpBar = GameCommon.FindComponent<UISlider>(mInfosObj, "monster_hp_bar");
        mHpBackground = GameCommon.FindComponent<UISprite>(mInfosObj, "monster_hp_bar_background");
        mHpForeground = GameCommon.FindComponent<UISprite>(mInfosObj, "monster_hp_bar_foreground");
        // The slider thumb is optional; with no thumb, its sprite is never changed or hidden.
        if (mHpBar.thumb != null)
        {
            mThumbSprite = mHpBar.thumb.GetComponentInChildren<UISprite>();
        }
        mHpLabel = GameCommon.FindComponent<UILabel>(mInfosObj, "monster_hp_label");
        mHpCount = GameCommon.FindComponent<UILabel>(mInfosObj, "monster_hp_count");

        // The four colours match the first four sprite positions; any position past the fourth
        // uses white instead.
        mEffectColorList.Add(GetColorByRGB(5, 30, 0));
        mEffectColorList.Add(GetColorByRGB(0, 45, 85));
        mEffectColorList.Add(GetColorByRGB(120, 35,0));
        mEffectColorList.Add(GetColorByRGB(75, 0, 90));

        if (mThumbSprite != null)
        {
            mHpBar.onChange.Clear();
            // The thumb is hidden once the value drops below 0.001, so an empty bar shows no knob.
            mHpBar.onChange.Add(new EventDelegate(() =>
            {
                if (mThumbSprite != null)
                {
                    GameObjectExt.SetActiveBetter(mThumbSprite.gameObject, mHpBar.value >= 0.001);
                }
            }));
        }
    }

    private Color GetColorByRGB(float r, float g, float b)
    {
        // Takes 0 to 255 channel values; the three-argument Color constructor leaves alpha at 1.
        return new Color(r / 255.0f, g / 255.0f, b / 255.0f);
    }

    //sprite 排列顺序从左到右
    public void InitSpriteName(params string[] names)
    {
        for (var i = 0; i < names.Length; i++)
        {
            // Names are appended, so a second call adds to the list after the first one.
            mSpriteNameList.Add(names[i]);
        }
    }

    /// <summary>
    /// Example: nowHpCount 3.5 with beginHp 700 gives 200 HP per layer, and fSpace 2.7 becomes a
    /// step of 2, negated to -2 if the target is below 700.
    /// </summary>
    public void StartChange(float nowHpCount, int beginHp, int targetHp, float fSpace)
    {
        mfNowHpCount = nowHpCount;
        mNowHp = beginHp;
        mTargetHp = targetHp;

        // With a widget missing, the component is disabled, so Update never animates, although the
        // values above are already stored.
        if (mHpBar == null ||
             mHpBackground == null ||
             mHpForeground == null)
        {
            this.enabled = false;
            return;
        }
        this.enabled = true;

        // The division is done in float because nowHpCount is a float.
        mfAverageHp = mNowHp / nowHpCount;
        mSpace = (int)fSpace;
        // Steps under one are raised to one, so the HP always moves toward the target.
        if (mSpace < 1)
        {
            mSpace = 1;
        }
        if (targetHp < beginHp)
        {
            mSpace = -mSpace;
        }

        ShowBossHpInfos();
    }

    private void ShowBossHpInfos()
    {
        // The ceiling counts the partly filled top layer: 3.5 shows as "x4". Zero or less is
        // treated as one layer.
        int nowCount = Mathf.CeilToInt(mfNowHpCount);
        if (nowCount <= 0)
        {
            nowCount = 1;
        }

        // With one layer there is nothing underneath, so the count label and the background bar
        // are hidden.
        bool showCount = nowCount != 1;

        if (mHpCount != null)
        {
            GameObjectExt.SetActiveBetter(mHpCount.gameObject, showCount);
            if (showCount)
            {
                mHpCount.text = string.Format("x{0}", nowCount);
            }
        }


        if (mHpBackground != null)
        {
            GameObjectExt.SetActiveBetter(mHpBackground.gameObject, showCount);
        }
            

        if (!showCount)
        {//如果只有一层，直接显示出来
            if (mHpForeground != null)
            {
                mHpForeground.spriteName = mSpriteNameList[0];

                if (mThumbSprite != null)
                    mThumbSprite.spriteName = mHpForeground.spriteName + "_1";
            }
            if (mHpLabel != null)
            {
                mHpLabel.effectColor = mEffectColorList[0];
            }

            if (mHpCount != null)
            {
                mHpCount.effectColor = mEffectColorList[0];
            }
        }
        else
        {
            int HpSpriteCount = mSpriteNameList.Count;
            // The sprite position is the layer count modulo the name count, kept 1-based. With
            // three names, 4 layers gives position 1, and 6 layers gives 0, which is turned into
            // 3.
            int pai = nowCount % HpSpriteCount;
            if (pai == 0)
            {//如果整除，就显示最后一张
                pai = HpSpriteCount;
            }

            Color backColor = pai <= mEffectColorList.Count ? mEffectColorList[pai - 1] : Color.white;
            string ForceSpriteName = mSpriteNameList[pai - 1];
            // The background shows the sprite of the layer below, wrapping from the first name to
            // the last: position 1 with three names uses the third name behind it.
            string backSpriteName = ((pai == 1) ? mSpriteNameList[HpSpriteCount - 1] : mSpriteNameList[pai - 2]);

            if (mHpBackground != null)
            {
                mHpBackground.spriteName = backSpriteName;
            }
            if (mHpForeground != null)
            {
                mHpForeground.spriteName = ForceSpriteName;

                if (mThumbSprite != null)
                    mThumbSprite.spriteName = mHpForeground.spriteName + "_1";
            }

            if (mHpLabel != null)
            {
                mHpLabel.effectColor = backColor;
            }

            if (mHpCount != null)
            {
                mHpCount.effectColor = backColor;
            }
        }
        // Shows the fraction of the top layer: 3.5 + 1 - 4 = 0.5, while an exact 3.0 gives 3 + 1 -
        // 3 = 1, a full bar.
        mHpBar.value = mfNowHpCount + 1 - nowCount;
    }

    public void Update()
    {
        if (mNowHp != mTargetHp)
        {
            // The step is applied once per frame, so the animation speed depends on the frame
            // rate, not on elapsed time.
            mNowHp += mSpace;
            // Overshoot is clamped to the target, and the component then disables itself. The
            // callback fires only when the final HP is zero.
            if ((mSpace > 0 && mNowHp >= mTargetHp) ||
                (mSpace < 0 && mNowHp <= mTargetHp))
            {
                mNowHp = mTargetHp;
                if (mNowHp == 0 && mCallBack != null)
                {
                    mCallBack();
                }
                this.enabled = false;
            }

            float newHpCount = mNowHp / mfAverageHp;
            // The layer counts are compared by truncation, so going from 3.0 to 2.98 triggers a
            // redraw of the sprites.
            if ((int)newHpCount != (int)mfNowHpCount)
            {//可能需要刷新了
                mfNowHpCount = newHpCount;
                ShowBossHpInfos();
            }

            if (mHpBar != null)
            {
                // At exactly zero the bar is set to 0; the fraction formula would give 0 + 1 - 0 =
                // 1 and show it full.
                if (newHpCount != 0)
                {
                    mHpBar.value = newHpCount + 1 - Mathf.CeilToInt(newHpCount);
                }
                else
                {
                    mHpBar.value = newHpCount;
                }
            }
        }

    }
}
