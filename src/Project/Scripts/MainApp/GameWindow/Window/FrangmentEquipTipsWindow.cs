/*
 * Builds the equipment tooltip. Open loads fixed layout sizes and calls Refresh, which fills each
 * section from an EquipData and its config record. SetLabels fills the sections in a fixed
 * top-to-bottom order: base info, base and refine attributes, then extra, random, suit and gem
 * attributes. As it goes, it adds up in mAddSpace how far each later element must be shifted
 * through SetLocalPosition when a section is hidden or a label wraps. At the end it measures the
 * scroll view content and shrinks the clip region, collider and background by the height left
 * unused below mMaxViewY. OnClose zeroes the sizes and drops the suit provider.
 */
using System.Collections.Generic;
using UnityEngine;

public class FrangmentEquipTipsWindow : FrangmentTipsWindow
{
    /// <summary>
    /// Optional provider of equipped items grouped by suit id. When it is null, SetLabels builds
    /// the groups from the player's own equipped list instead.
    /// </summary>
    public System.Func<Dictionary<int, List<EquipData>>> mGetUsingEquipSuitDic;
    int mLabelSpace;
    int mTitleInfoHeight;
    int mLabelHeight;
    int mGemIconHeight;
    /// <summary>
    /// Tallest height the scroll view may show. Content shorter than this makes the view shrink at
    /// the end of SetLabels.
    /// </summary>
    int mMaxViewY;
    /// <summary>
    /// Running vertical offset in pixels applied to each following element: positive raises it and
    /// negative lowers it. The end of SetLabels reuses it to hold the unused view height.
    /// </summary>
    int mAddSpace;

    public override void Open(object param)
    {
        base.Open(param);

        InitData();

        SetPosition(new Vector3(-170, 0, 0));
        VisibleBlackBackground(false);
        PlayTweenScaleAnim(mWinPrefabName, true);

        // Reset before Refresh because SetLabels only adds to this value while laying out.
        mAddSpace = 0;
        Refresh(param);
    }

    public override void OnClose()
    {
        ReleaseData();
        Destroy();
    }

    public override void InitData()
    {
        base.InitData();
        // The collapse arithmetic in SetLabels uses these sizes in pixels as the label line
        // height, the gap between lines, the section title height and the gem row height.
        mLabelSpace = 9;
        mTitleInfoHeight = 34;

        mLabelHeight = 17;

        mGemIconHeight = 70;
        mMaxViewY = 335;
    }

    void ReleaseData()
    {
        mLabelSpace = 0;
        mTitleInfoHeight = 0;

        mLabelHeight = 0;

        mGemIconHeight = 0;
        mMaxViewY = 0;
        mAddSpace = 0;

        if (mGetUsingEquipSuitDic != null)
        {
            mGetUsingEquipSuitDic = null;
        }
    }

    public override bool Refresh(object param)
    {
        SetLabels(param);
        return true;
    }

    void SetLabels(object param)
    {
        EquipData equipData = param as EquipData;
        DataTable.DataRecord record = equipData.mConfigRecord;
        // Without a config record, nothing below is filled and no resizing takes place.
        if (record == null)
        {
            return;
        }

        string strPurple = GameCommon.GetStrColorByRGB(200, 175, 220);
        string strGreen = GameCommon.GetStrColorByRGB(90, 200, 85);

        GameObject downLabels = GetSub("base_info");

        UISprite sprite = GameCommon.FindComponent<UISprite>(downLabels, "equip_icon");
        UICommon.AddAwakeStar(sprite, equipData.mAwakeStar);

        UICommon.SetEquipIconByData(downLabels, "equip_icon", equipData);
        UICommon.SetResFrameSpriteWithQuality(downLabels, "frame_icon", equipData.mQuality, false);
        UILabel m_name = GetComponent<UILabel>("equip_name");
        UICommon.SetEquipNameByData(m_name, equipData);

        // The refine level is appended to the name, so level 3 shows as " +3".
        if (equipData.mRefineLevel > 0)
        {
            m_name.text += string.Format(" +{0}", equipData.mRefineLevel);
        }

        SetText("score_label", GameCommon.Translate("评分: ") + equipData.mScore.ToString());

        string strLocation = UICommon.GetStrLocation(equipData.mType, (int)record["WEAPON_TYPE"]);
        SetText("location_label", GameCommon.Translate("部位: ") + strLocation);
        string strOrange = GameCommon.GetStrColorByRGB(255, 160, 20);
        SetText("quality_level_label",strPurple + GameCommon.Translate("品质: ") + strOrange + equipData.mQualityLevel);

        SetText("strengthen_label", GameCommon.Translate("【基础属性】"));

        string strDardYellow = GameCommon.GetStrColorByRGB(240, 205, 60);

        UILabel attck_describeLabel = GetComponent<UILabel>("attck_describe");
        if (attck_describeLabel != null)
        {
            int attrNum = (int)record["ATTR_NUM"];
            // Green prefix with a plus sign, except when ATTR_NUM is negative, where the number
            // carries its own minus.
            string prefix = string.Format("[-]{0}{1}", strGreen, attrNum < 0 ? string.Empty : "+");
            string baseAttrText = UICommon.GetStrengthenAttrInfoByIndex(equipData.mIndex, attrNum, prefix);
            string attckDescribeString = strPurple + baseAttrText;
            // The strengthen bonus is the total at the current level minus the base. For example,
            // a total of 150 on a base of 100 shows +50. When it is zero, the bracketed strengthen
            // text is skipped.
            float addAttckDescrible = UICommon.TotalStrengthenAttrFloatInfoByLevel(equipData.mIndex, equipData.mStrengthenLevel) - attrNum;
            if (addAttckDescrible != 0)
            {
                // Values above the int range are formatted through long, so the int conversion is
                // only applied to values it can hold.
                string attrValue = addAttckDescrible > int.MaxValue ? ((long)addAttckDescrible).ToString() : ((int)addAttckDescrible).ToString();
                string strengthenName = UICommon.GetStrengthenlNameByLevel(equipData.mStrengthenLevel, false);
                strengthenName += GameCommon.Translate("{0}级");
                int showLevel = UICommon.GetShowStrengthenLevel(equipData.mStrengthenLevel);
                strengthenName = string.Format(strengthenName, showLevel);
                attckDescribeString += "[-] " + strDardYellow + string.Format(GameCommon.Translate("(强化{0}{1}+{2}[-]{3})"), strengthenName, strGreen, attrValue, strDardYellow);
            }

            attck_describeLabel.text = attckDescribeString;

            // GetUILabelAddHeight gives 0 for a one-line label and one negative font height per
            // extra wrapped line, so a wrapped description pushes everything after it down.
            mAddSpace += GetUILabelAddHeight(attck_describeLabel);
        }

        int RefineAttrValue = 0;

        // The refine bonus is computed only for the eEquip type. Other types keep 0, which hides
        // the refine line below.
        if (equipData.IsThisType(eEquipType.eEquip))
            RefineAttrValue=UICommon.TotalRefineAttrInfoByLevel(equipData.mIndex, equipData.mRefineLevel);

        UILabel Refine_describeLabel= GetComponent<UILabel>("refine_describe");
        if (Refine_describeLabel != null)
        {
            Refine_describeLabel.gameObject.SetActiveBetter(RefineAttrValue != 0);

            if (RefineAttrValue != 0)
            {
                SetLocalPosition(Refine_describeLabel.gameObject, mAddSpace);
                string refineString = UICommon.GetRefineAttrInfoByIndex(equipData.mIndex, RefineAttrValue
                    , "[-]" + strGreen + (RefineAttrValue >= 0 ? "+" : "-"));
                Refine_describeLabel.text = string.Format(GameCommon.Translate("{0}精炼{1}级: [-]{2}{3}"), strPurple, equipData.mRefineLevel, strDardYellow, refineString);

                mAddSpace += GetUILabelAddHeight(Refine_describeLabel);
            }
            else
            {
                // When the refine line is hidden, its line height plus gap (17 + 9 = 26) is added,
                // so the following elements move up into its place.
                mAddSpace += mLabelHeight + mLabelSpace;
            }
        }


        GameObject extraAttributeLine = GetSub("extra_attribute_label_line");
        SetLocalPosition(extraAttributeLine, mAddSpace);

        int extraAttributeCount = 4;
        List<int> extraAttributeIndexList = new List<int>();
        // Collects the indices 1 to 4 of non-zero EXTRA_ATTR_ columns. For example, only columns 2
        // and 4 set gives {2, 4}, shown on describe labels 1 and 2.
        for (int i = 1; i < extraAttributeCount + 1; i++)
        {
            if ((int)record["EXTRA_ATTR_" + i.ToString()] != 0)
            {
                extraAttributeIndexList.Add(i);
            }
        }
        string extraDesName_Base = "extra_attribute_describe_";
        extraAttributeLine.gameObject.SetActiveBetter(extraAttributeIndexList.Count != 0);
        UILabel extraAttributeLabel = GetComponent<UILabel>("extra_attribute_label");
        extraAttributeLabel.gameObject.SetActiveBetter(extraAttributeIndexList.Count != 0);
        for (int i = 1; i < extraAttributeCount + 1; i++)
        {
            SetVisible(extraAttributeIndexList.Count != 0, new string[] { extraDesName_Base + i.ToString() });
        }

        if (extraAttributeIndexList.Count != 0)
        {
            SetLocalPosition(extraAttributeLabel.gameObject, mAddSpace);

            extraAttributeLabel.text = GameCommon.Translate("【附加属性】");
            for (int i = 1; i < extraAttributeCount + 1; i++)
            {
                // Only as many describe labels as there are collected attributes stay visible.
                SetVisible(extraDesName_Base + i.ToString(), i <= extraAttributeIndexList.Count);
            }

            for (int i = 0; i < extraAttributeIndexList.Count; i++)
            {
                int index = extraAttributeIndexList[i];
                int attributeType = (int)record["EXTRA_ATTR_" + index.ToString()];
                float attributeNum = (float)record["EXTRA_ATTR_NUM_" + index.ToString()];
                string attrText = strDardYellow + UICommon.GetAttrTextByTypeAndNum(attributeType, attributeNum, strGreen);

                string name = extraDesName_Base + (i + 1).ToString();
                UILabel label = GetComponent<UILabel>(name);
                if (label != null)
                {
                    label.text = attrText;
                    SetLocalPosition(label.gameObject, mAddSpace);
                    mAddSpace += GetUILabelAddHeight(label);
                }
            }

            // Unused extra slots collapse by one line and gap each. For example, 2 of 4 used adds
            // 2 × 26 = 52.
            int deltaCountExtra = extraAttributeCount - extraAttributeIndexList.Count;
            mAddSpace += (mLabelHeight + mLabelSpace) * deltaCountExtra;
        }
        else
        {
            // With the whole section hidden, four lines, five gaps and the title collapse: 17×4 +
            // 9×5 + 34 = 147.
            mAddSpace += mLabelHeight * extraAttributeCount + mLabelSpace * (extraAttributeCount + 1) + mTitleInfoHeight;
        }

        GameObject randomAttributeLine = GetSub("random_attribute_label_line");
        SetLocalPosition(randomAttributeLine, mAddSpace);

        int randomAttributeCount = 3;
        List<int> randomAttrIdlist = equipData.mRandomAttrList;
        // Random attributes come from the equipment's own id list, looked up in the random
        // property config, not from the config record.
        bool showRandomAttribute = randomAttrIdlist.Count != 0;
        randomAttributeLine.gameObject.SetActiveBetter(showRandomAttribute);
        UILabel randomAttributeLabel = GetComponent<UILabel>("random_attribute_label");
        randomAttributeLabel.gameObject.SetActiveBetter(showRandomAttribute);
        string randomDesName_Base = "random_attribute_describe_";
        for (int i = 1; i < randomAttributeCount + 1; i++)
        {
            SetVisible(showRandomAttribute, new string[] { randomDesName_Base + i.ToString() });
        }

        if (showRandomAttribute)
        {
            SetLocalPosition(randomAttributeLabel.gameObject, mAddSpace);

            randomAttributeLabel.text = GameCommon.Translate("【随机属性】");
            for (int i = 1; i < randomAttributeCount + 1; i++)
            {
                SetVisible(randomDesName_Base + i.ToString(), i <= randomAttrIdlist.Count);
            }

            for (int i = 0; i < randomAttrIdlist.Count; i++)
            {
                int index = randomAttrIdlist[i];
                DataTable.DataRecord datarecord = DataCenter.mRandomPropertyConfig.GetRecord(index);
                if (datarecord == null)
                {
                    LOG.logError("RandomProperty DataRecors is null >>> " + index.ToString());
                    continue;
                }


                int attributeType = (int)datarecord["ATTR_TYPE"];
                float attributeNum = (float)datarecord["ATTR_NUM"];
                string attrText = strDardYellow + UICommon.GetAttrTextByTypeAndNum(attributeType, attributeNum, strGreen);

                string name = randomDesName_Base + (i + 1).ToString();
                UILabel label = GetComponent<UILabel>(name);
                if (label != null)
                {
                    UISprite quality_spr = GameCommon.FindComponent<UISprite>(label.gameObject, "quality_icon");
                    if(quality_spr != null)
                    {
                        int quality = (int)datarecord["QUALITY"];
                        // The sprite is picked by 14 minus quality, so quality 3 gives
                        // TIPS3_dk_11. Quality 5 is overridden to TIPS3_dk_14.
                        string spr_name = "TIPS3_dk_" + (14 - quality);
                        if (quality == 5)
                            spr_name = "TIPS3_dk_14";
                        quality_spr.spriteName = spr_name;
                    }

                    label.text = attrText;
                    SetLocalPosition(label.gameObject, mAddSpace);
                    mAddSpace += GetUILabelAddHeight(label);
                }
            }

            // Same collapse for the three random slots. For example, one random attribute adds 2 ×
            // 26 = 52.
            int deltaCountRandom = randomAttributeCount - randomAttrIdlist.Count;
            mAddSpace += (mLabelHeight + mLabelSpace) * deltaCountRandom;
        }
        else
        {
            // With the section hidden: 17×3 + 9×4 + 34 = 121.
            mAddSpace += mLabelHeight * randomAttributeCount + mLabelSpace * (randomAttributeCount + 1) + mTitleInfoHeight;
        }

        GameObject suitNameLine = GetSub("suit_name_line");
        SetLocalPosition(suitNameLine, mAddSpace);

        int suitAttributeCount = 5;
        // A non-zero mUseSlot means the item is worn, so its group and piece count are found by
        // searching the groups for its mID. Otherwise the group comes from the record's GROUPID,
        // and the count is how many equipped items fall in that group.
        bool isThisEquipSuit = equipData.mUseSlot != 0;
        Dictionary<int, List<EquipData>> dic = null;

        if (mGetUsingEquipSuitDic != null)
            dic = mGetUsingEquipSuitDic();
        else
            dic = RoleEquipData.GetEquipGroups(CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList);

        int GROUPID = 0;
        int CurEquipCount= 0;
        if (isThisEquipSuit)
        {
            // The search stops at the first group containing the item. If none does, GROUPID stays
            // 0 and the suit section is hidden.
            foreach (var pair in dic)
            {
                bool find = false;
                foreach (var equip in pair.Value)
                {
                    if (equip.mID == equipData.mID)
                    {
                        GROUPID = pair.Key;
                        CurEquipCount = pair.Value.Count;
                        find = true;
                        break;
                    }
                }
                if (find)
                    break;
            }
        }
        else
        {
            GROUPID = (int)record["GROUPID"];
            if (dic.ContainsKey(GROUPID))
                CurEquipCount= dic[GROUPID].Count;
        }

        bool showSuitItem = GROUPID != 0;
        suitNameLine.gameObject.SetActiveBetter(showSuitItem);
        UILabel suitNameLabel = GetComponent<UILabel>("suit_name");
        suitNameLabel.gameObject.SetActiveBetter(showSuitItem);

        for (int i = 1; i < suitAttributeCount + 1; i++)
        {
            SetVisible(GROUPID != 0, new string[] { "suit_attribute_describe_" + i.ToString() });
        }
        if (showSuitItem)
        {
            SetLocalPosition(suitNameLabel.gameObject, mAddSpace);
            DataTable.DataRecord dr = DataCenter.mEquipGroup.GetRecord(GROUPID);
            if (dr == null)
            {
                LOG.logError("EquipGroup DataRecord is null >>>" + GROUPID);
                // A missing group record ends SetLabels here, so the gem section and the final
                // resize do not run.
                return;
            }
            string suitName = (string)dr["NAME"];
            suitNameLabel.text = string.Format("【{0}】", suitName);

            // Ends as the highest slot index with a non-zero ACTIVE_NUM. Only the slots above it
            // are collapsed afterwards.
            int maxViewCount = 1;
            for (int i = 1; i < suitAttributeCount + 1; i++)
            {
                int activeNum = (int)dr["ACTIVE_NUM_" + i.ToString()];
                string desName = "suit_attribute_describe_" + i.ToString();
                SetVisible(desName, activeNum != 0);
                if (activeNum != 0)
                {
                    maxViewCount = i;
                    int attributeType = (int)dr["ATTR_TYPE_" + i.ToString()];
                    float attributeNum = (float)dr["ATTR_NUM_" + i.ToString()];
                    string attrText = UICommon.GetAttrTextByTypeAndNum(attributeType, attributeNum);
                    attrText += string.Format("  ({0}/{1})", CurEquipCount, activeNum);
                    // Green once enough pieces are equipped, grey otherwise. For example, (2/4) is
                    // grey and (4/4) is green.
                    string strColor = CurEquipCount >= activeNum ? strGreen : GameCommon.GetStrColorByRGB(145, 145, 145);

                    UILabel suitDescribe = GetComponent<UILabel>(desName);
                    if (suitDescribe != null)
                    {
                        suitDescribe.text = strColor + attrText;
                        SetLocalPosition(suitDescribe.gameObject, mAddSpace);
                        mAddSpace += GetUILabelAddHeight(suitDescribe);
                    }
                }
            }

            // For example, with slots 1 to 3 used, two slots collapse and 52 is added.
            int deltaCountSuit = suitAttributeCount - maxViewCount;
            mAddSpace += (mLabelHeight + mLabelSpace) * deltaCountSuit;
        }
        else
        {
            // With the suit section hidden: 17×5 + 9×6 + 34 = 173.
            mAddSpace += mLabelHeight * suitAttributeCount + mLabelSpace * (suitAttributeCount + 1) + mTitleInfoHeight;
        }

        GameObject gemLabelLine = GetSub("gem_label_line");
        SetLocalPosition(gemLabelLine, mAddSpace);

        // The gem section is shown only for the eEquip type.
        bool isShowGem = equipData.IsThisType(eEquipType.eEquip);
        gemLabelLine.gameObject.SetActiveBetter(isShowGem);
        UILabel gemLabel = GetComponent<UILabel>("gem_label");
        gemLabel.gameObject.SetActiveBetter(isShowGem);

        int gemLabelLineCount = 4;    
        if (isShowGem)
        {
            SetLocalPosition(gemLabel.gameObject, mAddSpace);

            gemLabel.text = GameCommon.Translate("【宝石属性】");
            // Holds the positive gem ids in order, plus a single 0 if any slot is empty. For
            // example, {101, 0, 0} becomes {101, 0}: one gem cell and one "empty" cell.
            List<int> datalist = new List<int>();
            foreach (int id in equipData.mGemIDlist)
            {
                if (id > 0)
                    datalist.Add(id);
            }
            bool delta = datalist.Count < equipData.mGemIDlist.Count;
            if (delta)
            {
                datalist.Add(0);
            }

            UIGrid grid_hole = GetComponent<UIGrid>("gem_grid");
            // MaxCount sets how many cells the grid has. The child list is then indexed up to
            // datalist.Count.
            grid_hole.MaxCount = datalist.Count;

            List<Transform> childList = grid_hole.GetChildList();

            for (int i = 0; i < datalist.Count; i++)
            {
                GameObject obj = childList[i].gameObject;

                int ID = datalist[i];
                GameCommon.SetUIVisiable(obj, "gem_icon", ID > 0);
                GameCommon.SetUIVisiable(obj, "empty", ID == 0);
                if (ID > 0)
                {
                    DataTable.DataRecord dr = DataCenter.mGemConfig.GetRecord(ID);
                    if (dr != null)
                    {
                        UICommon.SetResSprite(obj, "gem_icon", RESOURCE_TYPE.RESOURCE_ITEM, ID);
                        UICommon.SetResFrameSprite(obj, "gem_frame_icon", RESOURCE_TYPE.RESOURCE_ITEM, ID, -1);
                        UICommon.SetResName(obj, "gem_name", RESOURCE_TYPE.RESOURCE_ITEM, ID, -1);
                        GameCommon.SetUIText(obj, "gem_attr", strPurple + UICommon.GetAttrTextByTypeAndNum((int)dr["ATTR_TYPE"], (float)dr["ATTR_NUM"], strGreen));
                    }
                    else
                    {
                        LOG.logError("ItemConfig DataRecord is null >>>" + ID);
                    }
                }
                else
                {
                    GameCommon.SetUIText(obj, "empty_text", GameCommon.Translate("有宝石孔未镶嵌"));
                }

            }
        }
        else
        {
            // With the gem section hidden: 4 × 70 + 9 + 34 = 323.
            mAddSpace += gemLabelLineCount * mGemIconHeight + mLabelSpace + mTitleInfoHeight;
        }

        UIPanel scrollView = GetComponent<UIPanel>("scroll_view");

        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(scrollView.transform);

        Vector4 clip = scrollView.baseClipRegion;
        // mAddSpace now becomes the unused height below mMaxViewY. For example, content 250 tall
        // gives 85. Content taller than 335 gives a negative value, which is clamped to 0 so
        // nothing shrinks.
        mAddSpace = (int)(mMaxViewY - bounds.size.y);
        if (mAddSpace < 0)
        {
            mAddSpace = 0;
        }

        // Raising the centre by half the amount and cutting the height by the full amount keeps
        // the top edge fixed. For example, 85 gives height 250 with the centre 42.5 higher.
        scrollView.SetRect(clip.x, clip.y + mAddSpace / 2f, clip.z, mMaxViewY - mAddSpace);

        BoxCollider2D content = GetComponent<BoxCollider2D>("labels_parent");
        Vector2 oldOffset = content.offset;
        // The collider is moved and shrunk the same way, so its area matches the visible clip.
        content.offset = new Vector2(oldOffset.x, oldOffset.y + mAddSpace / 2f);
        Vector2 oldSize = content.size;
        content.size = new Vector2(oldSize.x, oldSize.y - mAddSpace);

        GameObject downLabelsBGObj = GetSub("center_background");
        Vector3 pos = downLabelsBGObj.transform.localPosition;
        UISprite downLabelsBGSpr = GetComponent<UISprite>("center_background");
        // The background shrinks by the same amount and is then re-centred at half its new height,
        // using integer division.
        downLabelsBGSpr.height -= mAddSpace;

        downLabelsBGObj.transform.localPosition = new Vector3(pos.x, downLabelsBGSpr.height / 2, pos.z);
    }

    /// <summary>
    /// The line count is height divided by font size, using integer division. For example, height
    /// 51 with font 17 gives 3 lines and returns (1 − 3) × 17 = −34.
    /// </summary>
    int GetUILabelAddHeight(UILabel label)
    {
        int lineCount = label.height / label.fontSize;
        return (1 - lineCount) * label.fontSize;
    }

    /// <summary>
    /// Moves the object vertically in local space by addSpace. A zero offset or a null object
    /// leaves everything unchanged.
    /// </summary>
    void SetLocalPosition(GameObject obj, int addSpace)
    {
        if (addSpace == 0 || obj == null)
        {
            return;
        }

        Vector3 localPos = obj.transform.localPosition;
        obj.transform.localPosition = new Vector3(localPos.x, localPos.y + addSpace, localPos.z);
    }
}
