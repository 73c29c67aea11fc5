/*
 * Builds the fashion item tooltip from an EquipData passed to Open. SetBaseInfo fills the header
 * texts and icons. SetListLabelInfos walks the attribute, suit and rune sections top to bottom,
 * placing section backgrounds and the rune grid directly while queuing each text line with its
 * position in mListLabelInfos. SetLabels applies that queue at the end of the frame. It then sizes
 * the scroll view, collider, background and wear button to the content, capped at mcMaxViewY.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrangmentFashionTipsWindow : FrangmentTipsWindow
{
    EquipData mCurData;
    /// <summary>
    /// Optional function returning how many pieces of a suit group are equipped. When it is null,
    /// the player's own RoleEquipData is asked instead.
    /// </summary>
    public System.Func<int, int> mGetUsingFashionSuitCount;
    int mSpriteSize;
    int mSpace;
    int mFontSize;
    int mBigFontSiez;
    int mLabelWhitLineHeight;
    int mMaxAttrCount;
    int mMaxSuitAttrCount;
    int mBaseInfoWight;
    int mcMaxViewY;

    /// <summary>
    /// Text lines queued by SetListLabelInfos and consumed by SetLabels. Entry i is written to grid
    /// child i.
    /// </summary>
    List<labelInfos> mListLabelInfos = new List<labelInfos>();
    public override void Open(object param)
    {
        base.Open(param);
        InitData();

        SetPosition(new Vector3(-170, 0, 0));
        VisibleBlackBackground(false);
        PlayTweenScaleAnim(mWinPrefabName, true);

        // A null param stops Open before any section is built.
        mCurData = (EquipData)param;
        if (mCurData == null)
        {
            LOG.logError("EquipData is null");
            return;
        }

        SetBaseInfo();
        SetListLabelInfos();
        SetLabels();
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

    private void ReleaseData()
    {
        mCurData = null;
        mListLabelInfos.Clear();

        if (mGetUsingFashionSuitCount != null)
        {
            mGetUsingFashionSuitCount = null;
        }

        mSpriteSize = 0;
        mSpace = 0;
        mFontSize = 0;
        mBigFontSiez = 0;
        mLabelWhitLineHeight = 0;
        mMaxAttrCount = 0;
        mMaxSuitAttrCount = 0;
        mBaseInfoWight = 0;
        mcMaxViewY = 0;
    }

    public override void OnClose()
    {
        ReleaseData();
        Destroy();
    }

    void SetBaseInfo()
    {
        DataTable.DataRecord record = mCurData.mConfigRecord;
        if (record == null)
        {
            return;
        }
        UICommon.SetEquipNameByData(mGameObjUI, "name", mCurData);
        string strColor = UICommon.GetFashionQualityStrColor(mCurData.mQuality);
        SetText("quality_text", strColor + UICommon.GetFashionQualityName(mCurData.mQuality));
        SetText("location_text", GameCommon.Translate("部位:  ") + GetStrLocation());
        SetText("gender_text", GameCommon.Translate("性别:  ") + UICommon.GetGenderByType((int)record["GENDER"]));

        // 新加个评分
        SetText("score", GameCommon.Translate("评分: ") + mCurData.mScore.ToString());
        UICommon.SetResSprite(GetSub("icon"), (int)RESOURCE_TYPE.RESOURCE_EQUIP, mCurData.mIndex);
        UICommon.SetResFrameSpriteWithQuality(mGameObjUI, "frame_icon", mCurData.mQuality, false);
    }

    void SetListLabelInfos()
    {
        DataTable.DataRecord record = mCurData.mConfigRecord;
        if (record == null)
        {
            return;
        }
        mListLabelInfos.Clear();

        int addHeight = 0;
        SetText("base_attr_text", GameCommon.Translate("【时装属性】"));
        // The title takes the big font height plus a gap (19 + 9 = 28), so the first attribute
        // sits at y = −28 and the next at −54.
        addHeight += mBigFontSiez + mSpace;
        for (int i = 1; i <= mMaxAttrCount; i++)
        {
            int attributeType = (int)record["FASHION_ATTR_" + i.ToString()];
            if (attributeType != 0)
            {
                float attributeNum = (float)record["FASHION_ATTR_NUM_" + i.ToString()];
                string colorStr = GetStrColorByRGB(90, 200, 85);
                mListLabelInfos.Add(new labelInfos() { mText = GetStrColorByRGB(200, 175, 220) + UICommon.GetAttrTextByTypeAndNum(attributeType, attributeNum, colorStr), mSize = mFontSize, mPositionY = -addHeight });
                addHeight += mFontSize + mSpace;
            }
        }

        GameObject suitNameBG = GetSub("suit_name_bg");
        Vector3 suitNameBGPos = suitNameBG.transform.localPosition;
        // GROUPID 0 means no suit, and the suit background is hidden.
        int GROUPID = (int)mCurData.mConfigRecord["GROUPID"];
        if (GROUPID != 0)
        {
            int count = 0;
            if (mGetUsingFashionSuitCount != null)
                count = mGetUsingFashionSuitCount(GROUPID);
            else
                count = CharacterGameData.Self.mRoleEquipData.GetUsingSuitCount(GROUPID);

            DataTable.DataRecord groupRecord = DataCenter.mEquipGroup.GetRecord(GROUPID);
            suitNameBG.gameObject.SetActiveBetter(groupRecord != null);
            if (groupRecord != null)
            {
                suitNameBG.transform.localPosition = new Vector3(suitNameBGPos.x, -addHeight, suitNameBGPos.z);
                SetText("suit_name", string.Format("【{0}】", (string)groupRecord["NAME"]));
                // The suit title row takes 34 + 9 = 43 before the suit attribute lines.
                addHeight += mLabelWhitLineHeight + mSpace;
                for (int i = 1; i <= mMaxSuitAttrCount; i++)
                {
                    int activeNum = (int)groupRecord["ACTIVE_NUM_" + i.ToString()];
                    if (activeNum != 0)
                    {
                        int attributeType = (int)groupRecord["ATTR_TYPE_" + i.ToString()];
                        float attributeNum = (float)groupRecord["ATTR_NUM_" + i.ToString()];
                        string attrText = UICommon.GetAttrTextByTypeAndNum(attributeType, attributeNum);
                        attrText += string.Format("  ({0}/{1})", count, activeNum);
                        // Purple once the equipped count reaches ACTIVE_NUM, grey otherwise. For
                        // example, (1/2) is grey.
                        string colorStr = count >= activeNum ? GameCommon.GetStrColorByRGB(200, 175, 220) : GameCommon.GetStrColorByRGB(145, 145, 145);
                        mListLabelInfos.Add(new labelInfos() { mText = colorStr + attrText, mSize = mFontSize, mPositionY = -addHeight });
                        addHeight += mFontSize + mSpace;
                    }
                }
            }
            else
            {
                LOG.logError("EquipGroup DataRecord is null >>>" + GROUPID);
            }
        }
        else
        {
            suitNameBG.gameObject.SetActiveBetter(false);
        }

        GameObject fuwen_text_bg = GetSub("fuwen_text_bg");
        Vector3 fuwen_text_bg_Pos = fuwen_text_bg.transform.localPosition;
        fuwen_text_bg.transform.localPosition = new Vector3(fuwen_text_bg_Pos.x, -addHeight, fuwen_text_bg_Pos.z);
        SetText("fuwen_text", GameCommon.Translate("【符文属性】"));
        addHeight += mLabelWhitLineHeight + mSpace;

        // Holds the positive ids among the first min(FUWEN_NUM, gem list count) entries, plus one
        // 0 if fewer than FUWEN_NUM. For example, FUWEN_NUM 3 with {7, 0, 0} gives {7, 0}: one
        // rune cell and one empty cell.
        List<int> datalist = new List<int>();
        int FuWenNum = (int)mCurData.mConfigRecord["FUWEN_NUM"];
        for (int i = 0; i < Mathf.Min(FuWenNum, mCurData.mGemIDlist.Count); i++)
        {
            int ID = mCurData.mGemIDlist[i];
            if (ID > 0)
            {
                datalist.Add(ID);
            }
        }
        bool delta = datalist.Count < FuWenNum;
        if (delta)
        {
            datalist.Add(0);
        }
        // Caps the cell count at FUWEN_NUM. A FUWEN_NUM of 0 gives no cells.
        int curCount = Mathf.Min(datalist.Count, FuWenNum);

        UIGrid grid_fuwen = GetComponent<UIGrid>("fuwen_grid");
        grid_fuwen.transform.localPosition = new Vector3(grid_fuwen.transform.localPosition.x, -addHeight, 0);
        // The cell height equals the 59 (50 + 9) added per rune row below, so the queued labels
        // line up with their grid cells.
        grid_fuwen.cellHeight = mSpriteSize + mSpace;
        grid_fuwen.MaxCount = curCount;

        List<Transform> childList = grid_fuwen.GetChildList();

        for (int i = 0; i < curCount; i++)
        {
            GameObject obj = childList[i].gameObject;

            int ID = datalist[i];
            GameCommon.SetUIVisiable(obj, "fuwen_icon", ID > 0);
            GameCommon.SetUIVisiable(obj, "empty", ID <= 0);
            if (ID > 0)
            {
                DataTable.DataRecord dr = DataCenter.mFuWen.GetRecord(ID);
                UICommon.SetResSprite(obj, "fuwen_icon", RESOURCE_TYPE.RESOURCE_ITEM, ID);
                UICommon.SetResFrameSprite(obj, "fuwen_frame", RESOURCE_TYPE.RESOURCE_ITEM, ID, -1);
                if (dr != null)
                {
                    int quality = (int)dr["QUALITY"];
                    // Each rune gets two labels to the right of its icon at x = 59: the name 9
                    // below the row top, and the attribute 17 + 18 below it.
                    mListLabelInfos.Add(new labelInfos() { mText = UICommon.GetStrColorByQuality((QUALITY_TYPE)quality) + (string)dr["NAME"], mSize = mFontSize, mPositionY = -addHeight - mSpace, mPositinoX = mSpriteSize + mSpace });
                    string strGreen = GetStrColorByRGB(90, 200, 85);
                    mListLabelInfos.Add(new labelInfos() { mText = GetStrColorByRGB(200, 175, 220) + UICommon.GetAttrTextByTypeAndNum((int)dr["ATTR_TYPE"], (float)dr["ATTR_NUM"], strGreen), mSize = mFontSize, mPositionY = -addHeight - mFontSize - mSpace * 2, mPositinoX = mSpriteSize + mSpace });
                }
                else
                {
                    LOG.logError("FuWen DataRecord is null >>>" + ID);
                }
            }
            else
            {
                GameCommon.SetUIText(obj, "empty_text", GameCommon.Translate("有符文孔未镶嵌"));
            }

            // The row advance happens even when the rune record is missing, so later rows stay
            // aligned.
            addHeight += mSpriteSize + mSpace;
        }
    }

    void SetLabels()
    {
        UIGrid grid = GetComponent<UIGrid>("grid");
        int maxCount = mListLabelInfos.Count;
        // MaxCount sets how many grid children exist. Their list is captured now and filled in the
        // deferred callback.
        grid.MaxCount = maxCount;

        List<Transform> childTrans = grid.GetChildList();
        // The work runs at the end of the current frame through the coroutine. The closure
        // captures maxCount and childTrans.
        tWindowExtend.StartCoroutine(this, WaitForEndOfFrame(()=> {
            for (int i = 0; i < maxCount; i++)
            {
                GameObject listItem = childTrans[i].gameObject;
                labelInfos data = mListLabelInfos[i];
                listItem.transform.localPosition = new Vector3(data.mPositinoX, data.mPositionY, 0);
                UILabel label = listItem.GetComponentInChildren<UILabel>();
                label.fontSize = data.mSize;
                label.text = data.mText;
            }
            GameObjectExt.SetActiveBetter(grid.gameObject, false);
            GameObjectExt.SetActiveBetter(grid.gameObject, true);

            UIPanel mScrollView = GetComponent<UIPanel>("scroll_view");

            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(mScrollView.transform);

            Vector4 clip = mScrollView.baseClipRegion;
            // The view height is capped at 300. For example, content 200 tall gives height 200
            // with the clip centre raised by 50, keeping the top edge fixed.
            float viewHeight = Mathf.Min(b.size.y, mcMaxViewY);
            mScrollView.SetRect(clip.x, clip.y + (mcMaxViewY - viewHeight) / 2, clip.z, viewHeight);

            // 调整 labelcollider 的属性
            BoxCollider2D content = GetComponent<BoxCollider2D>("content");
            // The collider takes the clip width and visible height and is centred on the same
            // vertical point.
            content.size = new Vector2(clip.z, viewHeight);
            content.offset = new Vector2(0, clip.y + (mcMaxViewY - viewHeight) / 2);

            // 调整背景
            UISprite centerBackGroundBG = GetComponent<UISprite>("center_background");
            // The background fits the view plus 210 for the base info plus 5. For example, a 200
            // view gives 415.
            centerBackGroundBG.height = (int)(viewHeight + mBaseInfoWight + 5);

            GameObject equipBtn = GetSub("wear_equip_button");
            if (equipBtn != null)
            {
                // The wear button sits 45 above the background bottom. For example, height 415
                // puts it at y = −370.
                equipBtn.transform.localPosition = new Vector3(0, -centerBackGroundBG.height + 45, 0);
            }
        }));
        
    }

    string GetStrLocation()
    {
        // Passes 0 as the second argument, where the equipment tooltip passes the record's
        // WEAPON_TYPE.
        return UICommon.GetStrLocation(mCurData.mType, 0);
    }

    string GetStrColorByRGB(int r, int g, int b)
    {
        return GameCommon.GetStrColorByRGB(r, g, b);
    }

    /// <summary>
    /// Waits until the end of the current frame, then runs callBack when it is not null.
    /// </summary>
    System.Collections.IEnumerator WaitForEndOfFrame(System.Action callBack)
    {
        yield return new WaitForEndOfFrame();

        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// A queued label: text with its colour tags, font size and local position. mPositinoX stays 0
    /// for every line except the rune lines.
    /// </summary>
    struct labelInfos
    {
        public string mText;
        public int mSize;
        public int mPositionY;
        public int mPositinoX;
    }
}
