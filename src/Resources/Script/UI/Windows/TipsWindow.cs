/*
 * Shows a tooltip window for an EquipData passed to Open. It fills the name, score, quality,
 * strengthen, refine, enchantment, extra, random, suit and gem sections from the item and its
 * config record, then collapses unused space and shrinks the scroll view, collider and background
 * to fit. Open resets the layout sizes and the running offset mAddSpace before Refresh. Each
 * section in SetLabels shifts its widgets by the offset the earlier sections left, so the order of
 * the sections matters. Buttons get their payloads through NiceData, and the sell and weapon-type
 * handlers read those payloads back when their events fire.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DataRecord = DataTable.DataRecord;

public class TipsWindow : tWindow {
    /// <summary>
    /// Layout sizes from which every widget shift is computed; InitData sets them on each Open and
    /// ReleaseData zeroes them on close.
    /// </summary>
    int mLabelSpace;
    int mTitleInfoHeight;
    int mLabelHeight;
    int mGemIconHeight;
    int mMaxViewY;
    /// <summary>
    /// Running vertical offset. Negative amounts push later widgets down under wrapped labels, and
    /// positive amounts pull them up over hidden sections. SetLabels replaces it near the end with
    /// the free height of the scroll view.
    /// </summary>
    int mAddSpace;
    int mStarHeight;
    // 不要显示装备按钮
    public bool mbNotShowButton = false;

    public override void Init() {
        // The second argument of each registration names a handler method of this window,
        // SoldEquipButton or WeaponTypeButton, defined further down.
        Logic.EventCenter.StaticRegister("Button_sold_equip_button", new WindowEventFactory(this, "SoldEquipButton"));
        Logic.EventCenter.StaticRegister("Button_weapon_type_button", new WindowEventFactory(this, "WeaponTypeButton"));
    }

    public override void Open(object param) {
        base.Open(param);
        // The sizes must be set before Refresh, because every offset in SetLabels is built from
        // them. mAddSpace is reset so that offsets left from a previous item do not carry over.
        InitData();
        PlayTweenScale();
        mAddSpace = 0;
        Refresh(param);
    }


    /// InitData >>> 预置数据，给局部坐标数据赋值，做偏倚处理
    /// </summary>
    private void InitData() {
        mLabelSpace = 9;
        mTitleInfoHeight = 34;
        mLabelHeight = 17;
        mGemIconHeight = 70;
        mMaxViewY = 330;
        mStarHeight = 26;
    }

    /// <summary>
    /// 归置预置数值
    /// </summary>
    protected void ReleaseData() {
        mLabelSpace = 0;
        mTitleInfoHeight = 0;
        mLabelHeight = 0;
        mGemIconHeight = 0;
        mMaxViewY = 0;
        mAddSpace = 0;
        // Clearing mbNotShowButton means a caller that hides the buttons has to set it again
        // before the next opening.
        mbNotShowButton = false;
    }

    public override bool Refresh(object param) {
        //数据比较且字符串拼接显示
        ShowComparEquipInfo(param);
        SetEquipInfos(param);
        return true;
    }

    /// <summary>
    /// Closes an open GainWayWindow, zeroes the layout values and the flag, then destroys this
    /// window and any comparison window opened for an unworn item.
    /// </summary>
    public override void OnClose() {
        GainWayWindow gainWindow = UI.GetWindow("GainWayWindow") as GainWayWindow;
        if(gainWindow != null && gainWindow.IsOpen()) {
            gainWindow.Close();
        }
        ReleaseData();
        Destroy();
        TipsComparWindow window = UI.GetWindow("TipsComparWindow") as TipsComparWindow;
        if(window != null) {
            window.Destroy();
        }
    }

    /// <summary>
    /// Pops the panel in over 0.25 s: the scale rises from 0 to 1.1 at 70% of the time, then
    /// settles at 1.
    /// </summary>
    void PlayTweenScale() {
        TweenScale tween = GetComponent<TweenScale>("center_background");
        if(tween != null) {
            List<Keyframe> keyframes = new List<Keyframe>();
            keyframes.Add(new Keyframe(0.0f, 0.0f));
            keyframes.Add(new Keyframe(0.7f, 1.1f));
            keyframes.Add(new Keyframe(1.0f, 1.0f));
            UICommon.PlayTweenScale(tween, 0.25f, Vector3.zero, Vector3.one, keyframes);
        }
    }

    public virtual void ShowComparEquipInfo(object param) {
        EquipData data = param as EquipData;
        GameObject centerbackground = GetSub("center_background");
        Vector3 v3 = centerbackground.transform.localPosition;
        // mUseSlot 0 means the item is not worn. The tip moves to x 170 and the worn item of the
        // same type is shown in TipsComparWindow. If nothing of that type is worn, or the item
        // itself is worn, the tip stays centred at x 0.
        if(data.mUseSlot == 0) {
            centerbackground.transform.localPosition = new Vector3(170, v3.y, v3.z);
            int nType = data.mType;
            EquipData equipDataTemp = CharacterGameData.Self.mRoleEquipData.GetUsingDataByType(nType);
            if(equipDataTemp != null) {
                UI.OpenWindow("TipsComparWindow", equipDataTemp);
            } else {
                centerbackground.transform.localPosition = new Vector3(0, v3.y, v3.z);
            }
        } else {
            centerbackground.transform.localPosition = new Vector3(0, v3.y, v3.z);
        }
    }

    void SetEquipInfos(object param) {
        SetButtonsData(param);
        SetLabels(param);
    }

    void SetButtonsData(object param) {
        EquipData data = param as EquipData;
        // The wear button gets both the item and this window's name. The sell button gets the item
        // under DATA, which SoldEquipButton reads back.
        SetButtonData("wear_equip_button", "EQUIP_DATA", data);
        SetButtonData("wear_equip_button", "WINDOW_NAME", "TipsWindow");
        SetButtonData("sold_equip_button", "DATA", data);
    }

    void SetLabels(object param) {
        EquipData data = param as EquipData;
        DataRecord record = data.mConfigRecord;
        // Without a config record the method returns before any layout, so the scroll view,
        // buttons, background and gain-way button keep their previous state.
        if(record == null) {return;}
        string strNameColor = GameCommon.GetStrColorByRGB(200, 175, 220);
        string strAttrColor = GameCommon.GetStrColorByRGB(90, 200, 85);
        GameObject baseInfo = GetSub("base_info");
        UISprite equip_icon = GameCommon.FindComponent<UISprite>(baseInfo, "equip_icon");
        UICommon.AddAwakeStar(equip_icon, data.mAwakeStar);
        UICommon.SetEquipIconByData(baseInfo, "equip_icon" , data);
        UICommon.SetResFrameSpriteWithQuality(baseInfo, "frame_icon", data.mQuality);
        UILabel eqiupNameLabel = GetComponent<UILabel>("equip_name");
        UICommon.SetEquipNameByData(eqiupNameLabel, data);
        if(data.mRefineLevel > 0) {
            eqiupNameLabel.text += string.Format(" +{0}", data.mRefineLevel);
        }
        //labels
        SetText("score_label", GameCommon.Translate("评分: ") + data.mScore);
        // The location text is also used as the prefix of the weapon panel title.
        string strLocation = UICommon.GetStrLocation(data.mType, (int)record["WEAPON_TYPE"]);
        SetText("location_label", GameCommon.Translate("部位: ") + strLocation);
        string strQualityColor = GameCommon.GetStrColorByRGB(255, 160, 20);
        SetText("quality_level_label", strNameColor + GameCommon.Translate("品质: ") + strQualityColor + data.mQualityLevel);
        //武器前置属性【兵刃绝技】
        var weaponTypeButton = GetSub("weapon_type_button");
        // Only type 1 counts as a weapon. For it the weapon-type button is shown, the weapon
        // attribute panel is filled but stays hidden, and the button's action that reveals the
        // panel is wired.
        bool bIsWeapon = (data.mType == 1);
        weaponTypeButton.SetActiveBetter(bIsWeapon);
        if(bIsWeapon) {
            SetWeaponExtraAttr(record, strLocation);
            SetWeaponTypeButtonData(weaponTypeButton);
        }
        //强化 基础属性
        SetText("strengthen_label", GameCommon.Translate("【基础属性】"));
        string strStrengthenColor = GameCommon.GetStrColorByRGB(240, 205, 60);
        //>>> 根据attr type 获取强化属性
        UILabel label_attack = GetComponent<UILabel>("attck_describe");
        if(label_attack != null) {
            // ATTR_NUM is the base value. The prefix gets "+" unless the value is negative,
            // because a negative number already carries its own minus sign.
            int attrNum = (int)record["ATTR_NUM"];
            string strFix = string.Format("[-]{0}{1}", strAttrColor, attrNum < 0 ? string.Empty : "+");
            string strAttr = UICommon.GetStrengthenAttrInfoByIndex(data.mIndex, attrNum, strFix);
            string strAttr2 = strNameColor + strAttr;
            // The strengthening bonus is the total at the current strengthen level minus the base.
            // For example, a total of 150 on a base of 100 gives 50, shown as "+50" in the
            // bracket. A bonus of 0 leaves only the base line.
            float strengthenAttr = UICommon.TotalStrengthenAttrFloatInfoByLevel(data.mIndex, data.mStrengthenLevel) - attrNum;
            if(strengthenAttr != 0) {
                // Values above int.MaxValue are formatted through long; in both branches the
                // fraction is truncated.
                string strAttrValue = strengthenAttr > int.MaxValue ? ((long)strengthenAttr).ToString() : ((int)strengthenAttr).ToString();
                string strNameStrengthenLevel = UICommon.GetStrengthenlNameByLevel(data.mStrengthenLevel, false);
                // The level name gets a "{0}级" placeholder, which is then filled with the display
                // level from GetShowStrengthenLevel rather than the raw level.
                strNameStrengthenLevel += GameCommon.Translate("{0}级");
                int nShowStrengthenLevel = UICommon.GetShowStrengthenLevel(data.mStrengthenLevel);
                strNameStrengthenLevel = string.Format(strNameStrengthenLevel, nShowStrengthenLevel);
                strAttr2 = strAttr2 + "[-] " + strStrengthenColor + string.Format(GameCommon.Translate("(强化{0}{1}+{2}[-]{3})"), strNameStrengthenLevel, strAttrColor, strAttrValue, strStrengthenColor);
            }
            label_attack.text = strAttr2;
            // GetUILabelAddHeight reports extra lines as a negative amount, so wrapped text pushes
            // everything below it down.
            mAddSpace += GetUILabelAddHeight(label_attack);
        }

        //UILabel 精炼属性
        int nRefine = 0;
        // Refinement only applies to eEquip items; other types keep nRefine at 0 and hide the
        // refine line.
        if(data.IsThisType(eEquipType.eEquip)) {
            nRefine = UICommon.TotalRefineAttrInfoByLevel(data.mIndex, data.mRefineLevel);
        }
        UILabel label_refine = GetComponent<UILabel>("refine_describe");
        if(label_refine != null) {
            label_refine.gameObject.SetActiveBetter(nRefine != 0);
            if(nRefine != 0) {
                SetLocalPosition(label_refine.gameObject, mAddSpace);
                string strAttr = UICommon.GetRefineAttrInfoByIndex(data.mIndex, nRefine, "[-]" + strAttrColor + (nRefine >= 0 ? "+" : "-"));
                label_refine.text = string.Format(GameCommon.Translate("{0}精炼{1}级: [-]{2}{3}"), strNameColor, data.mRefineLevel, strStrengthenColor, strAttr);
                mAddSpace += GetUILabelAddHeight(label_refine);
            } else {
                // A hidden refine line gives back its row, 17 + 9 = 26 units with the defaults.
                mAddSpace += mLabelHeight + mLabelSpace;
            }
        }

        //附魔属性
        bool bEnchantment = data.mEnchantmentID > 0;
        DataRecord enchantmentRecord = null;
        if(bEnchantment) {
            // Scans every enchantment record linearly for one matching both the id and the star
            // count. If none matches, an error is logged and the section is hidden as though the
            // item were not enchanted.
            foreach(DataRecord tempRecord in DataCenter.mAttachMagics.GetAllRecord().Values) {
                if((int)tempRecord["ATTM_ID"] == data.mEnchantmentID && (int)tempRecord["ATTM_STAR"] == data.mEnchantmentStar) {
                    enchantmentRecord = tempRecord;
                    break;
                }
            }
            if(enchantmentRecord == null) {
                LOG.logError("AttachMagics DataRecord is null");
                bEnchantment = false;
            }
        }
        SetVisible(bEnchantment, new string[] { "enchantment_label_line", "enchantment_label", "enchantment_name", "enchantment_des", "enchantment_grid" });
        if(bEnchantment) {
            //附魔属性label
            GameObject enchantment_label_line = GetSub("enchantment_label_line");
            SetLocalPosition(enchantment_label_line, mAddSpace);
            //附魔属性label
            UILabel enchantmentlabelall = GetComponent<UILabel>("enchantment_label");
            SetLocalPosition(enchantmentlabelall.gameObject, mAddSpace);
            enchantmentlabelall.text = GameCommon.Translate("【附魔属性】");
            //附魔等级, 附魔名
            bool bLight = data.mQuality >= 6;
            UILabel enchantment_name = GetComponent<UILabel>("enchantment_name");
            SetLocalPosition(enchantment_name.gameObject, mAddSpace);
            string strIconName = (string)(bLight ? enchantmentRecord["LIGHT_ICON"] : enchantmentRecord["DARK_ICON"]);
            string strIconColor = bLight ? (string)enchantmentRecord["NAME_COLOR"] : GameCommon.GetStrColorByRGB(150, 150, 160);
            GameCommon.SetUISprite(enchantment_name.gameObject, "enchantment_icon", (string)enchantmentRecord["ATLAS"], strIconName);
            enchantment_name.text = string.Format("{0}{1}{2}", strIconColor, enchantmentRecord["ATTM_NAME"], bLight ? string.Empty : GameCommon.Translate("(未激活)"));
            mAddSpace += GetUILabelAddHeight(enchantment_name);
            //附魔属性
            UILabel enchantment_des = GetComponent<UILabel>("enchantment_des");
            SetLocalPosition(enchantment_des.gameObject, mAddSpace);
            int nAttrType = (int)enchantmentRecord["ATTR"];
            int nAttrNum = (int)enchantmentRecord["ATTR_NUM"];
            string strFix = bLight ? string.Format("[-]{0}", GameCommon.GetStrColorByRGB(90, 205, 80)) : string.Empty;
            string strAttr = UICommon.GetAttrTextByTypeAndNum(nAttrType, nAttrNum, strFix);
            strAttr = (bLight ? (string)enchantmentRecord["NAME_COLOR"] : GameCommon.GetStrColorByRGB(150, 150, 160)) + strAttr;
            enchantment_des.text = strAttr;
            mAddSpace += GetUILabelAddHeight(enchantment_des);
            //附魔升星
            UIGrid grid = GetComponent<UIGrid>("enchantment_grid");
            SetLocalPosition(grid.gameObject, mAddSpace);
            // Expects the grid to yield at least ten children. Stars are shown on the first
            // mEnchantmentStar of them; for example, 3 stars lights children 0 to 2.
            grid.MaxCount = 10;
            List<Transform> childList = grid.GetChildList();
            for(int i = 0; i < 10; ++i) {
                GameCommon.SetUIVisiable(childList[i].gameObject, "star", i < data.mEnchantmentStar);
            }
        } else {
            // A hidden enchantment block returns its height: 17*2 + 26 + 9*4 + 34 = 130 with the
            // defaults.
            mAddSpace += mLabelHeight * 2 + mStarHeight + mLabelSpace * 4 + mTitleInfoHeight;
        }
        //附加属性
        GameObject extra_attribute_label_line = GetSub("extra_attribute_label_line");
        SetLocalPosition(extra_attribute_label_line, mAddSpace);
        int nExtraCount = 4;    //策划默认最大数量
        List<int> nObtain = new List<int>();   //附加属性装备才有的数据条目
        // Collects the 1-based slots whose EXTRA_ATTR_n is non-zero, so gaps in the config are
        // compacted. Attributes in slots 2 and 4, for example, fill describe_1 and describe_2.
        for(int i = 1; i < nExtraCount + 1; ++i) {
            if((int)record["EXTRA_ATTR_" + i.ToString()] != 0) {
                nObtain.Add(i);
            }
        }
        string str = "extra_attribute_describe_";
        extra_attribute_label_line.SetActiveBetter(nObtain.Count != 0);
        UILabel extra_attributelabelall = GetComponent<UILabel>("extra_attribute_label");
        extra_attributelabelall.gameObject.SetActiveBetter(nObtain.Count != 0);
        for(int i = 1; i < nExtraCount + 1; ++i) {
            SetVisible(nObtain.Count != 0, new string[] { str + i.ToString() });
        }
        if(nObtain.Count != 0) {
            SetLocalPosition(extra_attributelabelall.gameObject, mAddSpace);
            extra_attributelabelall.text = GameCommon.Translate("【附加属性】");
            for(int i = 1; i < nExtraCount + 1; ++i) {
                SetVisible(str + i.ToString(), i <= nObtain.Count);
            }
            for(int i = 0; i < nObtain.Count; ++i) {
                int nIndex = (int)nObtain[i];
                int nTemp = (int)record["EXTRA_ATTR_" + nIndex.ToString()];
                float fTemp = (float)record["EXTRA_ATTR_NUM_" + nIndex.ToString()];
                string strTemp = GameCommon.GetStrColorByRGB(240, 205, 60) + UICommon.GetAttrTextByTypeAndNum(nTemp, fTemp, strAttrColor);
                string strTemp2 = str + (i + 1).ToString();
                UILabel ctrlNameLabel = GetComponent<UILabel>(strTemp2);
                if(ctrlNameLabel != null) {
                    ctrlNameLabel.text = strTemp;
                    SetLocalPosition(ctrlNameLabel.gameObject, mAddSpace);
                    mAddSpace += GetUILabelAddHeight(ctrlNameLabel);
                }
            }
            int nLeft = nExtraCount - nObtain.Count;
            // Each of the four rows left unused gives back 17 + 9 = 26; with two attributes that
            // is 52.
            mAddSpace += (mLabelHeight + mLabelSpace) * nLeft;  //剩余水平长度值
        } else {
            // With no extra attributes the whole block is reclaimed: 17*4 + 9*5 + 34 = 147.
            mAddSpace += mLabelHeight * nExtraCount + mLabelSpace * (nExtraCount + 1) + mTitleInfoHeight;
        }
        //附加随机属性
        var ItemRandomAttribute = GetSub("random_attribute_label_line");
        SetLocalPosition(ItemRandomAttribute, mAddSpace);
        int nExtaRandomCount = 3;    //策划默认最大数量
        List<int> nRandomAttrList = data.mRandomAttrList;
        // Random attributes come from the item instance rather than the config, and only three
        // labels exist for them.
        bool bActive = nRandomAttrList.Count != 0;
        ItemRandomAttribute.SetActiveBetter(bActive);
        UILabel itemRandomAttribute_label = GetComponent<UILabel>("random_attribute_label");
        itemRandomAttribute_label.gameObject.SetActiveBetter(bActive);
        string strRandomAttr = "random_attribute_describe_";
        for(int i = 1; i < nExtaRandomCount + 1; ++i) {
            SetVisible(bActive, new string[] { strRandomAttr + i.ToString() });
        }
        if(bActive) {
            SetLocalPosition(itemRandomAttribute_label.gameObject, mAddSpace);
            itemRandomAttribute_label.text = GameCommon.Translate("【随机属性】");
            for(int i = 1; i < nExtaRandomCount + 1; ++i) {
                SetVisible(strRandomAttr + i.ToString(), i <= nRandomAttrList.Count);
            }
            for(int i = 0; i < nRandomAttrList.Count; ++i) {
                int propertyID = nRandomAttrList[i];
                DataRecord propertyRecord = DataCenter.mRandomPropertyConfig.GetRecord(propertyID);
                if(propertyRecord == null) {
                    LOG.logError("RandomProperty DataRecors is null >>> " + propertyID.ToString());
                    // A missing property record is logged and skipped. Its label keeps whatever
                    // text it had and adds no height.
                    continue;
                }
                int ntype = (int)propertyRecord["ATTR_TYPE"];
                float fTemp = (float)propertyRecord["ATTR_NUM"];
                string strTemp = GameCommon.GetStrColorByRGB(240, 205, 60) + UICommon.GetAttrTextByTypeAndNum(ntype, fTemp, strAttrColor);
                string strTemp2 = strRandomAttr + (i + 1).ToString();
                UILabel aidLabel = GetComponent<UILabel>(strTemp2);
                if(aidLabel != null) {
                    UISprite icon = GameCommon.FindComponent<UISprite>(aidLabel.gameObject, "quality_icon");
                    if(icon != null) {
                        int nQuality = (int)propertyRecord["QUALITY"];
                        // The sprite number counts down from 14 as quality rises; for example,
                        // quality 3 gives TIPS3_dk_11. Quality 5 is mapped to TIPS3_dk_14 instead
                        // of 9.
                        string strIconName = "TIPS3_dk_" + (14-nQuality);
                        if(nQuality == 5) {
                            strIconName = "TIPS3_dk_14";
                        }
                        icon.spriteName = strIconName;
                    }
                    aidLabel.text = strTemp;
                    SetLocalPosition(aidLabel.gameObject, mAddSpace);
                    mAddSpace += GetUILabelAddHeight(aidLabel);
                }
            }
            int nLeft = nExtaRandomCount - nRandomAttrList.Count;
            mAddSpace += (mLabelHeight + mLabelSpace) * nLeft;  //剩余水平长度值
        } else {
            // An empty random block reclaims 17*3 + 9*4 + 34 = 121.
            mAddSpace += mLabelHeight * nExtaRandomCount + mLabelSpace * (nExtaRandomCount + 1) + mTitleInfoHeight;
        }
        //显示套装信息
        var SuitNameLine = GetSub("suit_name_line");
        SetLocalPosition(SuitNameLine, mAddSpace);
        int nSuitCount = 5;    //策划默认最大数量
        bool bUseSlot = data.mUseSlot != 0;
        // Groups are built from the equipment the role is currently wearing, so nSuitCnt counts
        // the worn pieces of a set.
        var dicGroup = RoleEquipData.GetEquipGroups(CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList);
        int nSuitGroup = 0;
        int nSuitCnt = 0;   //已经装备+未装备的数量
        // A worn item finds its set by locating its mID inside a worn group; cond_break carries
        // the break out of both loops. An unworn item takes GROUPID from its config and counts the
        // worn pieces of that set, which is 0 if none are worn.
        if(bUseSlot) {  //已经装备的
            foreach(var pair in dicGroup) {
                bool cond_break = false;
                foreach(var dataTemp in pair.Value) { 
                    if(dataTemp.mID == data.mID) {
                        nSuitGroup = pair.Key;
                        nSuitCnt = pair.Value.Count;
                        cond_break = true;
                        break;
                    }
                }
                if(cond_break) {
                    break;
                }
            }
        } else {    //未装备的
            nSuitGroup = (int)record["GROUPID"];
            if(dicGroup.ContainsKey(nSuitGroup)) {
                nSuitCnt = dicGroup[nSuitGroup].Count;
            }
        }
        // Group 0 means the item belongs to no set, which hides the set name and all five tier
        // lines.
        bool bActive2 = nSuitGroup != 0;
        SuitNameLine.SetActiveBetter(bActive2);
        UILabel suit_name_label = GetComponent<UILabel>("suit_name");
        suit_name_label.gameObject.SetActiveBetter(bActive2);
        for(int i = 1; i < nSuitCount + 1; ++i) {
            SetVisible(nSuitGroup != 0, new string[] { "suit_attribute_describe_" + i.ToString() });
        }
        if(bActive2) {
            SetLocalPosition(suit_name_label.gameObject, mAddSpace);
            var groupDataTemp = DataCenter.mEquipGroup.GetRecord(nSuitGroup);
            if(groupDataTemp == null) {
                LOG.logError("EquipGroup DataRecord is null >>>" + nSuitGroup.ToString());
                // A missing set record is logged, and the method returns here, skipping the gem
                // section and all of the final sizing below.
                return;
            }
            string strTemp = (string)groupDataTemp["NAME"];
            suit_name_label.text = string.Format("【{0}】", strTemp);
            int nLastIndex = 1;
            // Each tier with a non-zero ACTIVE_NUM shows its bonus with a "(worn/needed)" count,
            // green once worn reaches needed and grey otherwise. For example, 2 worn against tiers
            // of 2 and 4 shows (2/2) in green and (2/4) in grey.
            for(int i = 1; i < nSuitCount + 1; ++i) {
                int k = (int)groupDataTemp["ACTIVE_NUM_" + i.ToString()];
                string str1 = "suit_attribute_describe_" + i.ToString();
                SetVisible(str1, k != 0);
                if(k != 0) {
                    nLastIndex = i;
                    int nType = (int)groupDataTemp["ATTR_TYPE_" + i.ToString()];
                    float fTemp = (float)groupDataTemp["ATTR_NUM_" + i.ToString()];
                    string strTemp2 = UICommon.GetAttrTextByTypeAndNum(nType, fTemp);
                    strTemp2 += string.Format("  ({0}/{1})", nSuitCnt, k);
                    string strTemp3 = nSuitCnt >= k ? strAttrColor : GameCommon.GetStrColorByRGB(145, 145, 145);
                    UILabel aidLabel = GetComponent<UILabel>(str1);
                    if(aidLabel != null) {
                        aidLabel.text = strTemp3 + strTemp2;
                        SetLocalPosition(aidLabel.gameObject, mAddSpace);
                        mAddSpace += GetUILabelAddHeight(aidLabel);
                    }
                }
            }
            // Rows after the last active tier are reclaimed; a last tier of 3 out of 5 gives 2 *
            // 26 = 52. Inactive rows before the last tier are not reclaimed.
            int nLeft = nSuitCount - nLastIndex;
            mAddSpace += (mLabelHeight + mLabelSpace) * nLeft; //剩余水平长度值
        } else {
            // No set reclaims 17*5 + 9*6 + 34 = 173.
            mAddSpace += mLabelHeight * nSuitCount + mLabelSpace * (nSuitCount + 1) + mTitleInfoHeight;
        }
        //宝石
        string str2 = "gem_label_line";
        GameObject gemlabelli = GetSub(str2);
        SetLocalPosition(gemlabelli, mAddSpace);
        bool bEquip = data.IsThisType(eEquipType.eEquip);
        gemlabelli.SetActiveBetter(bEquip);
        UILabel gemlabelall = GetComponent<UILabel>("gem_label");
        gemlabelall.gameObject.SetActiveBetter(bEquip);
        int nMaxGemCount = 4;    //策划默认最大数量
        if(bEquip) {
            SetLocalPosition(gemlabelall.gameObject, mAddSpace);
            gemlabelall.text = GameCommon.Translate("【宝石属性】");
            List<int> gemIDList = new List<int>();
            // Only socketed gems, those with an ID above 0, are listed. If any slot is empty, one
            // 0 entry is appended, so a single empty-socket cell is shown however many slots are
            // free; for example, [101, 0, 0] becomes [101, 0].
            foreach(var gem in data.mGemIDlist) {
                if(gem > 0) {
                    gemIDList.Add(gem);
                }
            }
            bool bSurplusGemSlot = gemIDList.Count < data.mGemIDlist.Count;
            if(bSurplusGemSlot) {   //剩余宝石孔
                gemIDList.Add(0);
            }
            UIGrid gridGroup = GetComponent<UIGrid>("gem_grid");
            // MaxCount sizes the grid to the list, and childList is then indexed up to that count.
            gridGroup.MaxCount = gemIDList.Count;
            List<Transform> childList = gridGroup.GetChildList();
            for(int i = 0; i < gemIDList.Count; ++i) {
                GameObject gemItem = childList[i].gameObject;
                int nGemID = gemIDList[i];
                GameCommon.SetUIVisiable(gemItem, "gem_icon", nGemID > 0);
                GameCommon.SetUIVisiable(gemItem, "empty", nGemID == 0);
                if(nGemID > 0) {
                    var tmpRecord = DataCenter.mGemConfig.GetRecord(nGemID);
                    if(tmpRecord != null) {
                        UICommon.SetResSprite(gemItem, "gem_icon", RESOURCE_TYPE.RESOURCE_ITEM, nGemID);
                        UICommon.SetResFrameSprite(gemItem, "gem_frame_icon", RESOURCE_TYPE.RESOURCE_ITEM, nGemID);
                        UICommon.SetResName(gemItem, "gem_name", RESOURCE_TYPE.RESOURCE_ITEM, nGemID);
                        GameCommon.SetUIText(gemItem, "gem_attr", strNameColor + UICommon.GetAttrTextByTypeAndNum((int)tmpRecord["ATTR_TYPE"], (float)tmpRecord["ATTR_NUM"], strAttrColor));
                    } else {
                        LOG.logError("ItemConfig DataRecord is null >>>" + nGemID.ToString());
                    }
                } else {    //剩余宝石孔
                    GameCommon.SetUIText(gemItem, "empty_text", GameCommon.Translate("有宝石孔未镶嵌"));
                }
            }
        } else {
            // A hidden gem block: 4*70 + 9 + 34 = 323.
            mAddSpace += nMaxGemCount * mGemIconHeight + mLabelSpace + mTitleInfoHeight;
        }
        //对View及ui组件初始化
        var scrollView = GetComponent<UIPanel>("scroll_view");
        // Measures the height the scroll view's content spans after all the moves above.
        var bd = NGUIMath.CalculateRelativeWidgetBounds(scrollView.transform);
        Vector4 v4 = scrollView.baseClipRegion;
        // From here mAddSpace holds the unused part of the 330-unit view and is never negative.
        // Content 250 units tall gives 80: the clip region becomes 250 tall with its centre raised
        // by 40, and the collider gets the same offset and shrink.
        mAddSpace = (int)(mMaxViewY - bd.size.y);
        if(mAddSpace < 0) {mAddSpace = 0;}
        scrollView.SetRect(v4.x, v4.y + mAddSpace * 0.5f, v4.z, mMaxViewY - mAddSpace);
        //BoxCollider2D碰撞器修正
        BoxCollider2D labelsParent = GetComponent<BoxCollider2D>("labels_parent");
        Vector2 offset = labelsParent.offset;
        labelsParent.offset = new Vector2(offset.x, offset.y + mAddSpace/2f);
        Vector2 size = labelsParent.size;
        labelsParent.size = new Vector2(size.x, size.y - mAddSpace);
        //button修正
        SetLocalPosition(GetSub("button_parent"), mAddSpace);
        GameObject wear_equip_button = GetSub("wear_equip_button");
        // The wear button shows only for an unworn item when mbNotShowButton is not set. The sell
        // button also needs mbCanSold, so it never shows without the wear button.
        bool bVisibleWarearButton = !mbNotShowButton && (data.mUseSlot == 0);
        wear_equip_button.SetActiveBetter(bVisibleWarearButton);
        GameObject sold_equip_button = GetSub("sold_equip_button");
        bool bVisibleSoldButton = bVisibleWarearButton && data.mbCanSold;
        sold_equip_button.SetActiveBetter(bVisibleSoldButton);
        if(bVisibleSoldButton) {
            SetAllLabels(sold_equip_button, GameCommon.Translate("出售"));
        }
        if(bVisibleWarearButton) {
            SetAllLabels(wear_equip_button, GameCommon.Translate("装备"));
            Vector3 v6 = sold_equip_button.transform.localPosition;
            // With both buttons shown, the wear button sits at the mirror of the sell button's x;
            // shown alone, it is centred.
            wear_equip_button.transform.localPosition = new Vector3(bVisibleSoldButton ? -v6.x : 0, v6.y, 0);
        } else {
            // With no buttons shown, the height of the wear button's sprite is also freed, which
            // shrinks the background further.
            UISprite bottomSp = GameCommon.GetComponentTryChild<UISprite>(wear_equip_button, true);
            if(bottomSp != null) {
                mAddSpace += bottomSp.height;
            }
        }
        GameObject bg = GetSub("center_background");
        Vector3 v31 = bg.transform.localPosition;
        UISprite tempSp1 = GetComponent<UISprite>("center_background");
        // The background shrinks by the freed height and is re-centred at half its new height,
        // computed with integer division.
        tempSp1.height -= mAddSpace;
        bg.transform.localPosition = new Vector3(v31.x, tempSp1.height / 2, v31.z);

        SetGainWayButtonData(data, record);
    }

    /// <summary>
    /// Returns a wrapped label's extra height as a negative number. The line count is height /
    /// fontSize in integer division, and the result is (1 − lines) * fontSize. A 60-high label at
    /// size 20 has 3 lines and returns -40; a single line returns 0.
    /// </summary>
    int GetUILabelAddHeight(UILabel label) {
        int lineSpace = 1;  //默认单行
        lineSpace = label.height/label.fontSize;
        return (1 - lineSpace) * label.fontSize;
    }

    /// <summary>
    /// Moves obj vertically by addSpace; a zero offset or a null object is skipped.
    /// </summary>
    void SetLocalPosition(GameObject obj, int addSpace) {
        if(addSpace == 0 || obj == null) { return;}
        Vector3 v3 = obj.transform.localPosition;
        obj.transform.localPosition = new Vector3(v3.x, v3.y + addSpace, v3.z);
    }

    /// <summary>
    /// Shows the gain-way button only when the config has a non-zero ACCESS_ID. In that case it
    /// wires the button's open and close actions and stores the item under DATA.
    /// </summary>
    void SetGainWayButtonData(EquipData data, DataRecord record) {
        int nAccessId = (int)record["ACCESS_ID"];
        bool bActive = nAccessId != 0;
        GameObject gain_way_button = GetSub("gain_way_button");
        if(gain_way_button == null) {return;}
        gain_way_button.SetActiveBetter( bActive );
        if(!bActive) {return;}
        SetGainWayButtonAcions(gain_way_button);
        NiceData nd = gain_way_button.GetComponent<UIButtonEvent>().mData;
        nd.set("DATA", data);
    }

    /// <summary>
    /// Captures the background position, and whether TipsComparWindow is open, when the button is
    /// set up rather than when it is pressed. Both actions below use these captured values.
    /// </summary>
    protected virtual void SetGainWayButtonAcions(GameObject buttonObj) {
        NiceData nd = buttonObj.GetComponent<UIButtonEvent>().mData;
        GameObject centerbackground = GetSub("center_background");
        Vector3 v3 = centerbackground.transform.localPosition;
        TipsWindow window = UI.GetWindow("TipsComparWindow") as TipsWindow;
        bool bOpen = window!=null && window.IsOpen();
        Action aciton = () => {
            GainWayWindow debugWindow = UI.GetWindow("GainWayWindow") as GainWayWindow;
            // GainWayWindow's result: true opens RoleEquipWindow with EQUIP_TYPE 1, and false
            // closes both this tip and RoleEquipWindow.
            debugWindow.mCallBack = (bool lhs) => {
                tWindow window1 = UI.GetWindow("RoleEquipWindow");
                if(lhs) {
                    window1.set("EQUIP_TYPE", (int)1);
                    window1.Open(true);
                } else {
                    this.Close();
                    window1.Close();
                }
            };

            // Moves the tip left to -170, and hides the dim background, the weapon panel and the
            // comparison window.
            centerbackground.transform.localPosition = new Vector3(-170, v3.y, v3.z);
            SetVisible("black_background", false);
            VisibleWeaponExtra(false);
            if(bOpen) {
                window.mGameObjUI.SetActiveBetter(false);
            }
        };
        Action CloseCallBack = () => {
            // Restores x 170 if the comparison window was open at setup, otherwise 0, and brings
            // back the dim background and the comparison window.
            centerbackground.transform.localPosition = new Vector3(bOpen ? 170 : 0, v3.y, v3.z);
            SetVisible("black_background", true);
            if(bOpen) {
                window.mGameObjUI.SetActiveBetter(true);
            }
        };
        nd.set("ACTION", aciton);
        nd.set("CLOSE_CALL_BACK", CloseCallBack);
    }
    
    /// <summary>
    /// Fills the weapon attribute panel from WEAPON_ATTR_1 to WEAPON_ATTR_5 and sizes its
    /// background. The panel is shown while its labels are filled and measured, and hidden again at
    /// the end until the weapon-type action reveals it.
    /// </summary>
    void SetWeaponExtraAttr(DataRecord record, string strLoaction) {
        VisibleWeaponExtra(true);
        int nExtraCount = 5;    //策划默认最大数量
        // A local offset starting at 0, used for this panel only; the field of the same name is
        // left untouched.
        int mAddSpace = 0;
        List<int> nObtain = new List<int>();   //附加属性装备才有的数据条目
        for(int i = 1; i < nExtraCount + 1; ++i) {
            if((int)record["WEAPON_ATTR_" + i.ToString()] != 0) {
                nObtain.Add(i);
            }
        }
        SetVisible(nObtain.Count != 0, new string[] { "weapon_extra_attribute_label", "weapon_extra_attribute_label_bg" });
        for(int i = 1; i < nExtraCount + 1; ++i) {
            SetVisible(nObtain.Count != 0, new string[] { "weapon_extra_attribute_describe_" + i.ToString() });
        }
        // Background height when there are no weapon attributes: 20 + 34 + 9 = 63.
        int infoHeight = 20 + mTitleInfoHeight + mLabelSpace;
        if(nObtain.Count != 0) {
            SetText("weapon_extra_attribute_label", strLoaction + GameCommon.Translate("通用属性"));
            for(int i = 1; i < nExtraCount + 1; ++i) {
                SetVisible("weapon_extra_attribute_describe_" + i.ToString(), i <= nObtain.Count);
            }
            for(int i = 0; i < nObtain.Count; ++i) {
                int nIndex = (int)nObtain[i];
                int nTemp = (int)record["WEAPON_ATTR_" + nIndex.ToString()];
                float fTemp = (float)record["WEAPON_ATTR_NUM_" + nIndex.ToString()];
                string strTemp = UICommon.GetAttrTextByTypeAndNum(nTemp, fTemp);
                string strTemp2 = "weapon_extra_attribute_describe_" + (i + 1).ToString();
                UILabel ctrlNameLabel = GetComponent<UILabel>(strTemp2);
                if(ctrlNameLabel != null) {
                    ctrlNameLabel.text = strTemp;
                    SetLocalPosition(ctrlNameLabel.gameObject, mAddSpace);
                    mAddSpace += GetUILabelAddHeight(ctrlNameLabel);
                }

                if(i == nObtain.Count - 1) {
                    // The background is sized from the last label: its distance from the panel
                    // origin, plus 17 per line, plus 29. A two-line label at y -120, for example,
                    // gives 120 + 34 + 9 + 20 = 183.
                    infoHeight = (int)Math.Abs(ctrlNameLabel.transform.localPosition.y);
                    int lineNum = ctrlNameLabel.height / ctrlNameLabel.fontSize;
                    infoHeight += mLabelHeight * lineNum + mLabelSpace + 20;
                }
            }
        }
        UISprite weapon_extra_attr_bg = GetComponent<UISprite>("weapon_extra_attr_bg");
        if(weapon_extra_attr_bg != null) {
            weapon_extra_attr_bg.height = infoHeight;
        }
        VisibleWeaponExtra(false);
    }

    protected void VisibleWeaponExtra(bool bVisible) {
        SetVisible(bVisible, new string[] { "weapon_extra_attr" });
    }

    protected virtual void SetWeaponTypeButtonData(GameObject buttonObj) {
        NiceData nd = buttonObj.GetComponent<UIButtonEvent>().mData;
        // Shows the weapon panel with the dim background, moves the tip to -170, hides the
        // comparison window and closes an open GainWayWindow. WeaponTypeButton runs this action.
        Action aciton = () => {
            VisibleWeaponExtra(true);
            SetVisible(true, new string[] { "black_background" });
            GameObject centerbackground = GetSub("center_background");
            if(centerbackground != null) {
                Vector3 v3 = centerbackground.transform.localPosition;
                centerbackground.transform.localPosition = new Vector3(-170, v3.y, v3.z);
            }
            TipsComparWindow window = UI.GetWindow("TipsComparWindow") as TipsComparWindow;
            if(window != null && window.IsOpen()) {
                window.mGameObjUI.SetActiveBetter(false);
            }

            GainWayWindow gainWindow = UI.GetWindow("GainWayWindow") as GainWayWindow;
            if(gainWindow != null && gainWindow.IsOpen()) {
                gainWindow.Close();
            }
        };
        nd.set("ACTION", aciton);
    }


    /// <summary>
    /// Reads the item from DATA and ignores the event if there is no item or its mID is 0. Items of
    /// quality 4 and above ask for confirmation before CS_SellEquip is sent; lower qualities send
    /// the same fields at once.
    /// </summary>
    public void SoldEquipButton(NiceData data) {
        EquipData equipData = data.getObject("DATA") as EquipData;
        if(equipData == null) { return;}
        int DBID = equipData.mID;
        if(DBID == 0) {return;}
        if(equipData.mQuality >= 4) {
            // 此装备为高品质装备，确定出售吗？
            UI.OpenMessageWindow(GameCommon.Translate("此装备为高品质装备，确定出售吗？"), (bool isOk) => {
                if(isOk) {
                    Logic.tEvent tempEvent = Net.StartEvent("CS_SellEquip");
                    tempEvent.set("INDEX", equipData.mIndex);
                    tempEvent.set("DBID", DBID);
                    tempEvent.set("SINGLE", true);
                    tempEvent.Start();
                }
            });
            return;
        }
        Logic.tEvent t = Net.StartEvent("CS_SellEquip");
        t.set("DBID", DBID );
        t.set("INDEX", equipData.mIndex);
        t.set("SINGLE", true);
        t.Start();
    }

    /// <summary>
    /// Runs the ACTION stored by SetWeaponTypeButtonData; if there is no action, nothing happens.
    /// </summary>
    public void WeaponTypeButton(NiceData data) {
        Action a = data.getObject("ACTION") as Action;
        if(a != null) {
            a();
        }
    }


}
