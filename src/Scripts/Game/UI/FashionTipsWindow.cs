/*
 * Shows a tooltip panel for a fashion item passed to Open as an EquipData. The panel lists the
 * item's base info, its attribute lines, its suit bonuses and its rune slots. Open runs a fixed
 * sequence: InitData sets the layout constants and a scale tween plays. SetBaseInfo and
 * SetListLabelInfos then fill texts and collect label entries with precomputed offsets, SetLabels
 * places those entries at end of frame and sizes the view, and ShowComparEquipInfo may open a
 * comparison window. OnClose resets state and tears down this window, the comparison window and
 * any open GainWayWindow.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DataTable;

public class FashionTipsWindow : tWindow
{
    /// <summary>
    /// Item being shown. It is assigned in Open and cleared by ReleaseData. SetBaseInfo,
    /// SetListLabelInfos and ShowComparEquipInfo dereference it with no null check, so they must
    /// run after it is assigned.
    /// </summary>
    EquipData mCurData;
    /// <summary>
    /// The layout constants below are pixel sizes set by InitData and zeroed by ReleaseData, so
    /// they only hold real values between Open and OnClose.
    /// </summary>
    private int mSpriteSize;
    private int mSpace;
    private int mFontSize;
    private int mBigFontSiez;
    private int mLabelWhitLineHeight;
    private int mMaxAttrCount;
    private int mMaxSuitAttrCount;
    private int mBaseInfoWight;
    private int mcMaxViewY;
    /// <summary>
    /// Filled in order by SetListLabelInfos. SetLabels maps entry i to child i of the "grid"
    /// UIGrid.
    /// </summary>
    private List<labelInfos> mListLabelInfos = new List<labelInfos>();
    /// <summary>
    /// Decides whether the wear button is shown and how tall the scroll view may grow. ReleaseData
    /// resets it to true, so EnableEquipButton has to be called again before each Open.
    /// </summary>
    private bool mEnableEquipButton = true;
    /// <summary>
    /// Receives the same flag that _OnChild gets, after this window's UI root has been toggled.
    /// </summary>
    public Action<bool> mParent;

    /// <summary>
    /// Shows or hides this window's UI root according to isOpen, then forwards the flag to mParent.
    /// The gain-way callback built in SetSuitButtonActions invokes it.
    /// </summary>
    protected void _OnChild(bool isOpen)
    {
        if (mGameObjUI != null)
        {
			GameObjectExt.SetActiveBetter( mGameObjUI, isOpen);
        }

        if (mParent != null)
        {
            mParent(isOpen);
        }
    }

    /// <summary>
    /// Public wrapper over _OnChild. The gain-way callback calls it on the comparison window so
    /// both windows follow the same flag.
    /// </summary>
    public void OnCoChild(bool isOpen)
    {
        _OnChild(isOpen);
    }

    public override void Init()
    {
    }

	/// <summary>
	/// Takes effect only if called before Open, because SetListLabelInfos and SetLabels read the
	/// flag during Open and ShowComparEquipInfo passes it to the comparison window.
	/// </summary>
	public void EnableEquipButton( bool enable )
	{
		mEnableEquipButton = enable;
	}

    public override void Open(object param)
    {
        base.Open(param);
        UI.BringWindowToTop(this);
        // Must run before the layout methods, since they compute positions from these constants.
        InitData();
        PlayTweenScale();
        // A non-EquipData param throws on the cast. A null param passes the cast but fails at the
        // first mCurData access in SetBaseInfo.
        mCurData = (EquipData)param;
        SetBaseInfo();
        // Has to precede SetLabels, which consumes the list this fills.
        SetListLabelInfos();
        SetLabels();
        ShowComparEquipInfo();
    }

    public override void OnClose()
    {
        // Clears state before the window objects are destroyed.
        ReleaseData();
        Destroy();
        // The comparison window is destroyed outright rather than closed.
        tWindow comparWindow = UI.GetWindow("FashionTipsComparWindow");
        if (comparWindow != null)
        {
            comparWindow.Destroy();
        }
        
        GainWayWindow window = UI.GetWindow("GainWayWindow") as GainWayWindow;
        if(window != null && window.IsOpen())
        {
            UI.CloseWindow("GainWayWindow", true);   
        }
    }

    private void InitData()
    {
        mSpriteSize = 50;
        mSpace = 9;
        mFontSize = 17;
        mBigFontSiez = 19;
        mLabelWhitLineHeight = 34;
        mMaxAttrCount = 3;
        mMaxSuitAttrCount = 5;
        mBaseInfoWight = 210;
        mcMaxViewY = 300;
    }

    protected void ReleaseData()
    {
        mCurData = null;
        mListLabelInfos.Clear();

        mSpriteSize = 0;
        mSpace = 0;
        mFontSize = 0;
        mBigFontSiez = 0;
        mLabelWhitLineHeight = 0;
        mMaxAttrCount = 0;
        mMaxSuitAttrCount = 0;
        mBaseInfoWight = 0;
        mcMaxViewY = 0;
		mEnableEquipButton = true;
    }

    #region SetData
    /// <summary>
    /// One text line for the "grid". Positions are relative to the grid, and Y is negated so that
    /// lines go downward.
    /// </summary>
    class labelInfos
    {
        public int mSize = 0;
        public int mPositionY = 0;
        public int mPositinoX=0;
        public string mText = string.Empty;
    }

    /// <summary>
    /// Scales the background from zero to full size over 0.25 seconds. The key at 0.7 overshoots to
    /// 1.1, and the curve then settles at 1.
    /// </summary>
    private void PlayTweenScale()
    {
        TweenScale tweenScale = GetComponent<TweenScale>("center_background");
        if (tweenScale != null)
        {
            List<Keyframe> list = new List<Keyframe>();
            list.Add(new Keyframe(0, 0));
            list.Add(new Keyframe(0.7f, 1.1f));
            list.Add(new Keyframe(1, 1));
            UICommon.PlayTweenScale(tweenScale, 0.25f, Vector3.zero, Vector3.one, list);
        }
    }

    /// <summary>
    /// When mUseSlot is 0, looks up the item the role currently uses with the same mType. If one
    /// exists, the panel moves to x = 170 and the comparison window opens with that item.
    /// Otherwise, or when mUseSlot is nonzero, the panel stays at x = 0.
    /// </summary>
    public virtual void ShowComparEquipInfo()
    {
        GameObject ownerObj = GetSub("center_background");
        Vector3 originPos = ownerObj.transform.localPosition;
        if (mCurData.mUseSlot == 0)
        {
            ownerObj.transform.localPosition = new Vector3(170, originPos.y,originPos.z);
            int equipType = mCurData.mType;
            EquipData data = CharacterGameData.Self.mRoleEquipData.GetUsingDataByType(equipType);
            if (data != null)
            {
                FashionTipsComparWindow window = UI.GetWindow("FashionTipsComparWindow") as FashionTipsComparWindow;
                if (window != null)
                {
					window.EnableEquipButton( mEnableEquipButton );
                    window.Open(data);
                }
            }
            else
            {
                ownerObj.transform.localPosition = new Vector3(0, originPos.y, originPos.z);
            }
        }
        else
        {
            ownerObj.transform.localPosition = new Vector3(0, originPos.y, originPos.z);
        }

        // The panel is activated only after its horizontal position is decided.
        GameObjectExt.SetActiveBetter(ownerObj, true);
    }

    /// <summary>
    /// Fills the fixed header widgets. It returns early when the item has no config record.
    /// </summary>
    private void SetBaseInfo()
    {
        DataRecord fashionData = mCurData.mConfigRecord;
        if (fashionData == null)
        {
            return;
        }
        UICommon.SetEquipNameByData(mGameObjUI, "name", mCurData);
        string color = UICommon.GetFashionQualityStrColor(mCurData.mQuality);
        SetText("quality_text", color + UICommon.GetFashionQualityName(mCurData.mQuality));
        SetText("location_text", GameCommon.Translate("\x90e8\x4f4d:  ") + GetStrLocation());
        SetText("gender_text", GameCommon.Translate("\x6027\x522b:  ") + UICommon.GetGenderByType((int)fashionData["GENDER"]));
        SetText("score", string.Format(GameCommon.Translate("\x8bc4\x5206: ") + "{0}", mCurData.mScore));
        // Sets the icon sprite from mIndex. The quality frame is set on the next line.
        UICommon.SetResSprite(GetSub("icon"), 6, mCurData.mIndex);
        UICommon.SetResFrameSpriteWithQuality(mGameObjUI, "frame_icon", mCurData.mQuality, false); 
    }

    /// <summary>
    /// Tracks labelPosY as a running downward offset. Every section header, label and rune row adds
    /// its height plus mSpace, so sections stack without overlap.
    /// </summary>
    private void SetListLabelInfos()
    {
        DataRecord fashionData = mCurData.mConfigRecord;
        if (fashionData == null)
        {
            return;
        }

        mListLabelInfos.Clear();
        int labelPosY = 0;
        SetText("base_attr_text", GameCommon.Translate("【时装属性】"));
        // The header takes 19 + 9 = 28, so the first attribute line sits at y = -28.
        labelPosY += mBigFontSiez + mSpace;
        // Reads up to three FASHION_ATTR_i slots. A slot with type 0 is skipped and takes no
        // space. With two filled slots the lines land at -28 and -54, and labelPosY ends at 80.
        for (int i = 1; i <= mMaxAttrCount; ++i)
        {
            int attrType = (int)fashionData["FASHION_ATTR_" + i.ToString()];
            if (attrType != 0)
            {
                float attrNum = (float)fashionData["FASHION_ATTR_NUM_" + i.ToString()];
                string colorStr = GetStrColorByRGB(90, 200, 85);
                mListLabelInfos.Add(new labelInfos
                    {
                        mText = GetStrColorByRGB(200, 175, 220) + UICommon.GetAttrTextByTypeAndNum(attrType, attrNum, colorStr),
                        mSize = mFontSize,
                        mPositionY = -labelPosY
                    }
                );
                labelPosY += mFontSize + mSpace;
            }
        }

        GameObject suitNameBgObj = GetSub("suit_name_bg");
        Vector3 originPos = suitNameBgObj.transform.localPosition;
        int suitId = (int)mCurData.mConfigRecord["GROUPID"];
        
        // A GROUPID of 0 means no suit, so the suit header is hidden.
        if (suitId != 0)
        {
            // Number of pieces of this suit in use. Each bonus line compares it with its
            // ACTIVE_NUM.
            int curSuitEqpCount = CharacterGameData.Self.mRoleEquipData.GetUsingSuitCount(suitId);
            
            DataRecord suitData = DataCenter.mEquipGroup.GetRecord(suitId);
            GameObjectExt.SetActiveBetter(suitNameBgObj, suitData != null);
            if (suitData != null)
            {
                suitNameBgObj.transform.localPosition = new Vector3(originPos.x, -labelPosY, originPos.z);
                SetText("suit_name", string.Format("【{0}】", (string)suitData["NAME"]));
                // The suit header line is 34 + 9 = 43 px tall.
                labelPosY += mLabelWhitLineHeight + mSpace;
                for (int i = 1; i <= mMaxSuitAttrCount; ++i)
                {
                    int actieNum = (int)suitData["ACTIVE_NUM_" + i.ToString()];                    
                    if (actieNum != 0)
                    {
                        int attrType = (int)suitData["ATTR_TYPE_" + i.ToString()];
                        float attrNum = (float)suitData["ATTR_NUM_" + i.ToString()];
                        string attrText = UICommon.GetAttrTextByTypeAndNum(attrType, attrNum);
                        string countStr = string.Format("  ({0}/{1})", curSuitEqpCount, actieNum);
                        attrText += countStr;
                        // Example: with 2 pieces worn and ACTIVE_NUM 3, the line reads "(2/3)" in
                        // grey (145,145,145). With 3 or more pieces it uses the lighter colour.
                        string colorStr = curSuitEqpCount >= actieNum ? GameCommon.GetStrColorByRGB(200, 175, 220) : GameCommon.GetStrColorByRGB(145, 145, 145);
                        mListLabelInfos.Add(new labelInfos
                            {
                                mText = colorStr + attrText,
                                mSize = mFontSize,
                                mPositionY = -labelPosY
                            }
                        );
                        labelPosY += mFontSize + mSpace;
                    }
                }
            }
            else
            {
                // A missing suit record only hides the header and logs the error. The layout then
                // continues with the rune section.
                LOG.logError("EquipGroup DataRecord is null >>>" + suitId.ToString());
            }
        }
        else
        {
            GameObjectExt.SetActiveBetter(suitNameBgObj, false);
        }

        // The rune header is always shown; the variable is reused for its background.
        suitNameBgObj = GetSub("fuwen_text_bg");
        originPos = suitNameBgObj.transform.localPosition;
        suitNameBgObj.transform.localPosition = new Vector3(originPos.x, -labelPosY, originPos.z);
        SetText("fuwen_text", GameCommon.Translate("【符文属性】"));
        labelPosY += mLabelWhitLineHeight + mSpace;

        List<int> gemIDList = new List<int>();
        // FUWEN_NUM is the slot count. Only the first min(count, mGemIDlist.Count) ids are read,
        // and ids of 0 or less are dropped.
        int count = (int)mCurData.mConfigRecord["FUWEN_NUM"];
        for (int i = 0; i < Mathf.Min(count, mCurData.mGemIDlist.Count); ++i)
        {
            int gemId = mCurData.mGemIDlist[i];
            if (gemId > 0)
                gemIDList.Add(gemId);
        }

        // At most one empty placeholder is added, however many slots are empty. Example: count 3
        // with one gem gives [id, 0], so two rows are shown.
        bool hasEmpty = gemIDList.Count < count;
        if (hasEmpty)
        {
            gemIDList.Add(0);
        }

        // Caps the row count at the slot count.
        int gemCount = Mathf.Min(gemIDList.Count, count);

        UIGrid grid = this.GetComponent<UIGrid>("fuwen_grid");
        grid.transform.localPosition = new Vector3(grid.transform.localPosition.x, -labelPosY);
        grid.cellHeight = mSpriteSize + mSpace;
        // The loop below indexes childCmps up to gemCount, so it relies on the grid supplying that
        // many children after MaxCount is set.
        grid.MaxCount = gemCount;
        List<Transform> childCmps = grid.GetChildList();
        for (int i = 0; i < gemCount; ++i)
        {
            GameObject gemItemObj = childCmps[i].gameObject;
            int gemID = gemIDList[i];
            GameCommon.SetUIVisiable(gemItemObj, "fuwen_icon", gemID > 0);
            GameCommon.SetUIVisiable(gemItemObj, "empty", gemID <= 0);
            if (gemID > 0)
            {
				DataRecord gemData = DataCenter.mFuWen.GetRecord(gemID);
                UICommon.SetResSprite(gemItemObj, "fuwen_icon", RESOURCE_TYPE.RESOURCE_ITEM,gemID);
                UICommon.SetResFrameSprite(gemItemObj, "fuwen_frame", RESOURCE_TYPE.RESOURCE_ITEM, gemID);
                if (gemData != null)
                {
                    int quality = (int)gemData["QUALITY"];
                    // The name label sits right of the icon, at x = 50 + 9 = 59, and one mSpace
                    // below the row top. The attribute label sits one font line lower.
                    mListLabelInfos.Add(new labelInfos
                        {
                            mText = UICommon.GetStrColorByQuality((QUALITY_TYPE)quality) + (string)gemData["NAME"],
                            mSize = mFontSize,
                            mPositionY = -labelPosY - mSpace,
                            mPositinoX = mSpriteSize + mSpace
                        }
                    );
                    string colorStr = GetStrColorByRGB(90, 200, 85);
                    mListLabelInfos.Add(new labelInfos
                        {
                            mText = GetStrColorByRGB(200, 175, 220) + UICommon.GetAttrTextByTypeAndNum((int)gemData["ATTR_TYPE"], (float)gemData["ATTR_NUM"], colorStr),
                            mSize = mFontSize,
                            mPositionY = -labelPosY - mFontSize - mSpace*2,
                            mPositinoX = mSpriteSize + mSpace
                        }
                    );

                }
                else
                {
                    LOG.logError("FuWen DataRecord is null >>>" + gemID.ToString());
                }
            }
            else
            {
                GameCommon.SetUIText(gemItemObj, "empty_text", GameCommon.Translate("有符文孔未镶嵌"));
            }
            // Every rune row advances the offset by 59 px, even when its record is missing.
            labelPosY += mSpriteSize + mSpace;
        }

        GameObject button = GetSub("wear_equip_button");
        GameObjectExt.SetActiveBetter(button, mEnableEquipButton);
        GameCommon.SetUIVisiable(mGameObjUI, mEnableEquipButton, new string[]{"wear_equip_button"});
        // The label text, the outline colour and the icon sprite all depend on whether mUseSlot is
        // nonzero.
        if (mEnableEquipButton)
        {
            string label = mCurData.mUseSlot != 0 ? GameCommon.Translate("\x5378\x4e0b") : GameCommon.Translate("\x88c5\x5907");
            SetAllLabels(button, label);
            // The click handler reads the item and the source window name from the button data.
            GameCommon.GetButtonData(button).set("EQUIP_DATA", mCurData);
            GameCommon.GetButtonData(button).set("WINDOW_NAME", "FashionTipsWindow");
            UILabel[] childLabels = button.GetComponentsInChildren<UILabel>(true);
            foreach (UILabel childLabel in childLabels)
            {
                childLabel.text = label;
                if (childLabel.effectStyle == UILabel.Effect.Outline)
                {
                    eButtonLabelOutlineColor outlineColorType = eButtonLabelOutlineColor.eYellow;
                    if (mCurData.mUseSlot != 0)
                    {
                        outlineColorType = eButtonLabelOutlineColor.eBlue;
                    }
                    childLabel.effectColor = UICommon.GetButtonLabelOutlineColor(outlineColorType);
                }
            }
            GameCommon.SetUISprite(button, "button_icon", (mCurData.mUseSlot != 0 ? "P3_an_b" : "P3_an_yellow")); 
        }
        // Runs last, after the equip button is configured.
        SetGainWayButtonData(mCurData);
    }

    #endregion

    /// <summary>
    /// Sets the grid's MaxCount to the number of collected entries. The positioning and sizing is
    /// deferred to the end of the frame by a coroutine.
    /// </summary>
    private void SetLabels()
    {
        UIGrid grid = GetComponent<UIGrid>("grid");

        int maxCount = mListLabelInfos.Count;
        grid.MaxCount = maxCount;
        List<Transform> childTrans = grid.GetChildList();

        // The closure captures childTrans and maxCount now, but reads mListLabelInfos when it
        // runs.
        this.StartCoroutine(WaitForEndOfFrame(delegate()
		{
            for (int i = 0; i < maxCount; ++i)
            {
                GameObject itemObj = childTrans[i].gameObject;
                labelInfos data = mListLabelInfos[i];
                itemObj.transform.localPosition = new Vector3(data.mPositinoX, data.mPositionY, 0); ;
                UILabel label = itemObj.GetComponentInChildren<UILabel>();
                label.fontSize = data.mSize;
                label.text = data.mText;
            }
            GameObjectExt.SetActiveBetter(grid.gameObject, false);
            GameObjectExt.SetActiveBetter(grid.gameObject, true);
            
            //modify view
            UIPanel viewPanel = GetComponent<UIPanel>("scroll_view");
            Bounds collderBound = NGUIMath.CalculateRelativeWidgetBounds(viewPanel.transform);
			Vector4 baseClipRegion = viewPanel.baseClipRegion;
            // The view may be at most 300 px tall, or 370 px when the equip button is hidden.
            int maxViewY = this.mcMaxViewY;
			if( !mEnableEquipButton )
				maxViewY += 70;
			// Example: a clip height of 420 gives changeHeight 300 and diffHeight 120. Raising the
			// centre by 60 keeps the top edge where it was while the bottom moves up.
			float changeHeight = Mathf.Min(baseClipRegion.w, maxViewY);
            float diffHeight = baseClipRegion.w - changeHeight;
			viewPanel.SetRect(baseClipRegion.x, baseClipRegion.y + diffHeight / 2, baseClipRegion.z, changeHeight);

            // The content collider takes the same width and clipped height as the view, so input
            // covers just the visible area.
            BoxCollider2D content = GetComponent<BoxCollider2D>("content");
            content.size = new Vector2(baseClipRegion.z, changeHeight);
            content.offset = new Vector2(0, baseClipRegion.y + diffHeight / 2);

            //reset background height
            UISprite background = GetComponent<UISprite>("center_background");
            if(mEnableEquipButton)
            {
                // Example: 300 + 210 + 65 gives a height of 575. The button is then placed at y =
                // 45 - 575 = -530.
                background.height = (int)changeHeight + mBaseInfoWight + 65;
                GameObject buttonObj = GetSub("wear_equip_button");
                if(buttonObj != null)
                {
                    buttonObj.transform.localPosition = new Vector3(0, 45 - background.height, 0);
                }
            }
            else
            {
                // Without the button the extra 65 px are dropped. The view itself may be up to 70
                // px taller here.
                background.height = (int)changeHeight + mBaseInfoWight;
            }
        }));
    }

    private string GetStrLocation()
    {
        // Passes 0 as the second argument to the shared location lookup.
        return UICommon.GetStrLocation(mCurData.mType,0);
    }

    private string GetStrColorByRGB(int r,int g,int b)
    {
        return GameCommon.GetStrColorByRGB(r, g, b);
    }

    /// <summary>
    /// Waits for the end of the current frame, then invokes the callback if it is not null.
    /// </summary>
    private System.Collections.IEnumerator WaitForEndOfFrame(Action callBack)
    {
        yield return new WaitForEndOfFrame();
        if (callBack != null)
            callBack();
    }

    /// <summary>
    /// Reads ACCESS_ID from mCurData's config, not from data. A value of 0 hides the gain-way
    /// button and stops early.
    /// </summary>
    private void SetGainWayButtonData(EquipData data)
    {
        DataRecord fashionData = mCurData.mConfigRecord;
        if (fashionData == null)
        {
            return;
        }
        int accessID = (int)fashionData["ACCESS_ID"];
        GameObject button = GetSub("gain_way_button");
        if (button == null)
        {
            return;
        }
        GameObjectExt.SetActiveBetter(button, accessID != 0);
        if (accessID == 0)
        {
            return;
        }

        SetSuitButtonActions(button);
        NiceData iconButtonData = button.GetComponent<UIButtonEvent>().mData;
        // Stores the item under "DATA" for the gain-way button's handler.
        iconButtonData.set("DATA", data);
    }

    /// <summary>
    /// Builds two closures and stores them on the button data as ACTION and CLOSE_CALL_BACK. Both
    /// closures share the captured isOpen and the background position v3, which is read once here.
    /// </summary>
    public virtual void SetSuitButtonActions(GameObject gainWayButtonObj)
    {
        NiceData iconButtonData = gainWayButtonObj.GetComponent<UIButtonEvent>().mData;
        GameObject centerbackground = GetSub("center_background");
        Vector3 v3 =  centerbackground.transform.localPosition;

        bool isOpen = false;
        GameObject blackGround = GetSub("black_background");

        Action action = () =>
        {
            FashionTipsComparWindow compare = UI.GetWindow("FashionTipsComparWindow") as FashionTipsComparWindow;
            // isOpen records whether the comparison window was open when the action ran.
            // closeCallBack later reads this same value.
            isOpen = compare != null && compare.IsOpen();
            GainWayWindow gainWindow = UI.GetWindow("GainWayWindow") as GainWayWindow;
            {
                // The gain-way window's callback toggles this window, and also the comparison
                // window if that window was open.
                gainWindow.mCallBack = delegate(bool openFlag)
                {
                    _OnChild(openFlag);
                    if(isOpen)
                    {
                        compare.OnCoChild(openFlag);
                    }
                };
            };

            // With no comparison window, the panel moves left to x = -170. Otherwise it keeps the
            // side position that ShowComparEquipInfo gave it.
            if(!isOpen)
            {
                centerbackground.transform.localPosition = new Vector3(-170, v3.y, v3.z);
            }
            if(blackGround != null)
            {
                GameObjectExt.SetActiveBetter(blackGround, false);
            }
        };

        Action closeCallBack = () =>
        {
            // Restores x = 0 only in the case where the action moved the panel. The black
            // background is shown again either way.
            if(!isOpen)
            {
                centerbackground.transform.localPosition = new Vector3(0, v3.y, v3.z);
            }
            if (blackGround != null)
            {
                GameObjectExt.SetActiveBetter(blackGround, true);
            }
        };

        iconButtonData.set("ACTION", action);
        iconButtonData.set("CLOSE_CALL_BACK", closeCallBack);
    }
}
