/*
 * Static helpers that NGUI windows call to turn configuration-table records and the local player's
 * data into what appears on screen. They gray sprites and textures by swapping atlases or shaders,
 * colour labels by quality or strengthen tier, and build attribute and name strings. They also
 * pick frame sprites for resources, spawn role, monster and pet models on the UI layer, and route
 * window navigation. Lookups go through DataCenter tables keyed by config index; where a record
 * can be missing, the code usually logs through LOG.logError and returns an empty string, zero or
 * -1. Player state is read from CharacterGameData.Self, and server bag changes flow through
 * AddCharacterItemAndEquipBag and ReduceCharacterItemAndEquipBag, which also refresh MainWindow's
 * markers. The class holds no instance state, and its one static field is the friend-list
 * comparison.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Logic;
using DataTable;

/// <summary>
/// Outline colour choices for button labels; SetButtonInfo also reads eGray as the signal to gray
/// every sprite of the button.
/// </summary>
public enum eButtonLabelOutlineColor
{
    eRed,
    eBlue,
    eGray,
    eYellow,
    ePurple,
    ePurpleRed,
    eGreen,
};

/// <summary>
/// Pure static utility class: every helper is static, and the empty public constructor is never
/// needed to call them.
/// </summary>
public class UICommon
{
    public UICommon()
    {

    }

	//*************************button *****************
	public static Color GetSpriteGrayColor()
	{
        // Returns the same fixed tint on each call (r 0.2, g 0.2, b 0.4, with the constructor's
        // default alpha of 1) and reads no state.
        Color color = new Color(0.2f, 0.2f, 0.4f);
        
		return color;
	}

	/// <summary>
	/// Maps each outline choice to an RGB written as 0–255 byte values divided by 255. For example,
	/// eBlue gives (40, 85, 165)/255 ≈ (0.157, 0.333, 0.647). Any value without a case, including
	/// eGreen, keeps the initial Color.white.
	/// </summary>
	public static Color GetButtonLabelOutlineColor(eButtonLabelOutlineColor type)
	{
        Color color = Color.white;
        switch (type)
        {
            case eButtonLabelOutlineColor.eRed:
                {
                    color = new Color(150/255.0f, 35 / 255.0f, 70/255.0f);
                    break;
                }
            case eButtonLabelOutlineColor.eBlue:
                {
                    color = new Color(40 / 255.0f, 85 / 255.0f, 165 / 255.0f);
                    break;
                }
            case eButtonLabelOutlineColor.eGray:
                {
                    color = new Color(125 / 255.0f, 125 / 255.0f, 125 / 255.0f);
                    break;
                }
            case eButtonLabelOutlineColor.eYellow:
                {
                    color = new Color(165 / 255.0f, 90 / 255.0f, 20 / 255.0f);
                    break;
                }
            case eButtonLabelOutlineColor.ePurple:
                {
                    color = new Color(80 / 255.0f, 50 / 255.0f, 170 / 255.0f);
                    break;
                }
			case eButtonLabelOutlineColor.ePurpleRed:
				{
					color = new Color(140 / 255.0f, 5 / 255.0f, 165 / 255.0f);
					break;
				}
        }
        return color;
	}
	
	/// <summary>
	/// Overload that turns the root Collider2D on or off before restyling, so a grayed button can
	/// also stop taking clicks. The root object must carry a Collider2D, because GetComponent's
	/// result is used without a check.
	/// </summary>
	public static void SetButtonInfo(GameObject buttonObj, eButtonLabelOutlineColor type, bool bCollider)
	{
		buttonObj.GetComponent<Collider2D>().enabled = bCollider;
		SetButtonInfo(buttonObj, type);
	}
	
	//设置按钮的可用与不可用状态
	public static void SetButtonInfo(GameObject buttonObj, eButtonLabelOutlineColor type)
	{
		// Passing true includes inactive sprites, so hidden parts of the button are switched as
		// well and match once shown. Each sprite is grayed when type is eGray and returned to its
		// normal atlas for every other type.
		UISprite[] sprites = buttonObj.GetComponentsInChildren<UISprite>(true);
		for (int i = 0; i < sprites.Length; ++i)
		{
            SetUISpriteGrayState(sprites[i], type == eButtonLabelOutlineColor.eGray);
		}
		
		// Labels are gathered without the includeInactive flag, so only active labels are
		// recoloured. Only those already using Outline or Outline8 get the new outline colour;
		// other effect styles are left alone.
		UILabel[] labels = buttonObj.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if (label != null)
			{
                if (label.effectStyle == UILabel.Effect.Outline || label.effectStyle == UILabel.Effect.Outline8)
                {
                    label.effectColor = GetButtonLabelOutlineColor(type);
                }
			}
		}
	}
	
	//************************** UISprite ***************************
    public static void SetUISpriteGrayState(GameObject parentObj, string spriteName, bool bGray)
    {
        // Looks the sprite up by name under parentObj and does nothing when it is absent.
        UISprite sprite = GameCommon.FindComponent<UISprite>(parentObj, spriteName);
        if (sprite != null)
        {
            SetUISpriteGrayState(sprite, bGray);
        }
    }

    /// <summary>
    /// Graying swaps the sprite to a sibling atlas whose name is the current one plus "Gray",
    /// loaded through GameCommon.LoadUIAtlas. The sprite name is kept, so both atlases must hold
    /// identically named sprites.
    /// </summary>
    public static void SetUISpriteGrayState(UISprite sprite, bool bGray)
    {
        string atlasName = sprite.atlas.name;
        // Already in the requested state, e.g. an atlas named "XGray" with bGray true or "X" with
        // bGray false: the method returns before any atlas is loaded, so repeated calls cost only
        // a string check.
        if (atlasName.EndsWith("Gray") == bGray)
            return;

        // Adds or strips the four characters of "Gray": "ItemAtlas" becomes "ItemAtlasGray", and
        // "ItemAtlasGray" loses its last 4 characters to become "ItemAtlas" again.
        if (bGray)
            atlasName += "Gray";
        else
            atlasName = atlasName.Remove(atlasName.Length - 4);

        // When the target atlas can't be loaded the sprite keeps its current atlas, so the call
        // ends with no visible change and no log.
        UIAtlas atlas = GameCommon.LoadUIAtlas(atlasName);
        if (atlas != null)
        {
            sprite.atlas = atlas;
        }
    }
	//************************** UITexture ***********************
	public static void SetUITextureGrayStage(GameObject parentObj, string textureName, bool bGray)
	{
		// Name-based wrapper; a missing UITexture under parentObj is ignored.
		UITexture texture = GameCommon.FindComponent<UITexture>(parentObj, textureName);
		if (texture != null)
		{
			SetUITextureGrayStage(texture, bGray);
		}
	}
	/// <summary>
	/// Textures are grayed by shader rather than by atlas. A current shader name ending in "Gray"
	/// marks the gray state, and when the state changes one of two fixed shader names is looked up
	/// with Shader.Find.
	/// </summary>
	public static void SetUITextureGrayStage(UITexture texture, bool bGray)
	{
		string shaderName = texture.shader.name;
		if (shaderName.EndsWith("Gray") == bGray)
			return;
		
        // Un-graying always sets "Unlit/Transparent Colored", whatever shader the texture used
        // before it was grayed.
        shaderName = bGray ? "Unlit/Transparent Colored Gray" : "Unlit/Transparent Colored";
		Shader shader = Shader.Find(shaderName);
		texture.shader = shader;
    }

    //******************* ITEM BAG ***********************
    //装备相关显示
    public static void SetEquipIconByData(GameObject parentObj, string icon, EquipData data)
    {
        // Both the icon and its atlas come from the equip's config record (ICON and ATLAS
        // columns); without a record nothing changes.
        DataRecord equipRecord = data.mConfigRecord;
        if (equipRecord == null)
        {
            return;
        }
        string iconName = (string)equipRecord["ICON"];
        string atlas = (string)equipRecord["ATLAS"];
        GameCommon.SetUISprite(parentObj, icon, atlas, iconName);
    }

    /// <summary>
    /// The text comes from the config record's NAME, while the colour comes from this instance's
    /// mQuality, so two copies of the same equip can show different colours.
    /// </summary>
    public static void SetEquipNameByData(GameObject parentObj, string nameLabel, EquipData data)
    {
        if (data.mConfigRecord == null)
        {
            return;
        }
        string equipName = (string)data.mConfigRecord["NAME"];
        SetLabelWithQuality(parentObj, nameLabel, equipName, data.mQuality);
    }

    /// <summary>
    /// Same as the name-based overload, but writes straight to a label the caller already holds.
    /// </summary>
    public static void SetEquipNameByData(UILabel nameLabel, EquipData data)
    {
        if (data.mConfigRecord == null)
        {
            return;
        }
        string equipName = (string)data.mConfigRecord["NAME"];
        SetLabelWithQuality(nameLabel, equipName, data.mQuality);
    }

	/// <summary>
	/// Builds the tier label, e.g. "三阶", from a strengthen level. The numeral list holds translated
	/// numbers 0 through 20 (21 entries) and is rebuilt and re-translated on every call.
	/// </summary>
	public static string GetStrengthenlNameByLevel(int strengthenLevel, bool bColor)
	{
		List<string> chineseNumber = new List<string> { 
														GameCommon.Translate("零"), GameCommon.Translate("一"), GameCommon.Translate("二"), GameCommon.Translate("三"), GameCommon.Translate("四"),
														GameCommon.Translate("五"), GameCommon.Translate("六"), GameCommon.Translate("七"), GameCommon.Translate("八"), GameCommon.Translate("九"),
														GameCommon.Translate("十"), GameCommon.Translate("十一"), GameCommon.Translate("十二"), GameCommon.Translate("十三"), GameCommon.Translate("十四"),
														GameCommon.Translate("十五"), GameCommon.Translate("十六"), GameCommon.Translate("十七"), GameCommon.Translate("十八"), GameCommon.Translate("十九"),
														GameCommon.Translate("二十")
													  };

		// Default text that is kept when the stage falls past the list, i.e. stage 21 or more
		// (levels above 400).
		string strengthenlName = GameCommon.Translate("一阶");
		// Example: level 45 gives stage 3, so chineseNumber[3] fills the translated "{0}阶"
		// template.
		int stage = GetStrengthenStage(strengthenLevel);
        if (stage < chineseNumber.Count)
        {
			strengthenlName = string.Format(GameCommon.Translate("{0}阶"), chineseNumber[stage]);
		}
		
		// With bColor, the colour string from GetStrengthenColorByLevel is prefixed, giving a
		// coloured fragment ready for a UILabel.
		if (bColor)
			return GetStrengthenColorByLevel(strengthenLevel) + strengthenlName;
		
		return strengthenlName;
	}
	
	/// <summary>
	/// Picks a colour string per strengthen stage. The stage number is cast straight to
	/// STRENGTHEN_LEVEL, so matching follows that enum's numeric values. A stage that matches no
	/// case keeps the initial (115,245,215), the same as DIAMONDS.
	/// </summary>
	public static string GetStrengthenColorByLevel(int strengthenLevel)
	{
		string color = GameCommon.GetStrColorByRGB(115,245,215);
		int stage = GetStrengthenStage(strengthenLevel);
		switch((STRENGTHEN_LEVEL)stage)
		{
		case STRENGTHEN_LEVEL.IRON:
			{
                color = GameCommon.GetStrColorByRGB(170, 170, 170);
				break;
			}
		case STRENGTHEN_LEVEL.BRONZE:
			{
				color = GameCommon.GetStrColorByRGB(115, 190, 170);
				break;
			}
		case STRENGTHEN_LEVEL.SILVER:
			{
				color = GameCommon.GetStrColorByRGB(225, 225, 225);
				break;
			}
		case STRENGTHEN_LEVEL.GOLD:
			{
				color = GameCommon.GetStrColorByRGB(255, 200, 0);
				break;
			}
		case STRENGTHEN_LEVEL.WHITE_GOLD:
			{
				color = GameCommon.GetStrColorByRGB(255, 250, 90);
				break;
			}
		case STRENGTHEN_LEVEL.DIAMONDS:
			{
				color = GameCommon.GetStrColorByRGB(115, 245, 215);
				break;
			}
		}
		return color;
	}
	
	/// <summary>
	/// Outline partner of GetStrengthenColorByLevel, with the same stage cast; an unmatched stage
	/// keeps black, which is also the DIAMONDS value.
	/// </summary>
	public static Color GetStrengthenOutlineColorByLevel(int strengthenLevel)
	{
		Color color = new Color(0,0,0);
		int stage = GetStrengthenStage(strengthenLevel);
		switch((STRENGTHEN_LEVEL)stage)
		{
		case STRENGTHEN_LEVEL.IRON:
			{
                color = new Color(25 / 255.0f, 15 / 255.0f, 15 / 255.0f);
				break;
			}
		case STRENGTHEN_LEVEL.BRONZE:
			{
				color = new Color(50 / 255.0f, 80 / 255.0f, 45 / 255.0f);
				break;
			}
		case STRENGTHEN_LEVEL.SILVER:
			{
				color = new Color(45 / 255.0f, 40 / 255.0f, 40 / 255.0f);
				break;
			}
		case STRENGTHEN_LEVEL.GOLD:
			{
				color = new Color(60 / 255.0f, 30 / 255.0f, 5 / 255.0f);
				break;
			}
		case STRENGTHEN_LEVEL.WHITE_GOLD:
			{
				color = new Color(80 / 255.0f, 55 / 255.0f, 3 / 255.0f);
				break;
			}
		case STRENGTHEN_LEVEL.DIAMONDS:
			{
				color = new Color(0, 0, 0);
				break;
			}
		}
		return color;
	}
	
	/// <summary>
	/// Converts a raw strengthen level into a 20-level stage, rounding up: 1–20 give 1, 21–40 give
	/// 2, 41 gives 3. Level 0 also reports stage 1.
	/// </summary>
	public static int GetStrengthenStage(int strengthenLevel)
	{
		if (strengthenLevel == 0)
			return 1; // 零阶对应玩家需求为一阶
		
		// Integer division plus one for any remainder is a ceiling divide. For 45, 45/20 = 2 with
		// remainder 5, so stage 3; 40/20 = 2 with no remainder stays 2.
		int stage = strengthenLevel / 20;
		if (strengthenLevel % 20 != 0)
			stage += 1;
		return stage;
	}
	
	/// <summary>
	/// Level within the current stage, from 1 to 20: 45 gives 5, 21 gives 1, and 40 gives 20 rather
	/// than 0 because it is the last level of stage 2. Level 0 shows as 0.
	/// </summary>
	public static int GetShowStrengthenLevel(int strengthenLevel)
	{
		if (strengthenLevel == 0)
			return 0;
		
		int showLevel = strengthenLevel % 20;
		if (showLevel == 0)
			showLevel = 20;
		return showLevel;
	}
	
	/// <summary>
	/// Combines tier and in-stage level. For level 45 the coloured "三阶" is followed by the
	/// translated " {0} 级" template, and string.Format then fills the placeholder with 5.
	/// </summary>
	public static string GetStrengthenNameAndLevelWithColor(int strengthenLevel)
	{
		string str = GetStrengthenlNameByLevel(strengthenLevel, true);
		str += GameCommon.Translate(" {0} 级");
		int showLevel = GetShowStrengthenLevel(strengthenLevel);
		str = string.Format(str, showLevel);
		return str;
	}

    /// <summary>
    /// Builds "attribute text + addInfo + number", plus "%" when the attribute is a percentage, for
    /// an equip's strengthen attribute. The attribute type comes from the equip's ATTR_TYPE, and
    /// the text and percent flag from ItemAttribute. Example: text "Attack", addInfo "+", num 30,
    /// IS_PERCENT 1 gives "Attack+30%".
    /// </summary>
    public static string GetStrengthenAttrInfoByIndex(int configIndex, int num, string addInfo)
    {
        string str = string.Empty;
        DataRecord equipRecord = DataCenter.mEquipConfig.GetRecord(configIndex);
        if (equipRecord != null)
        {
            int attrType = (int)equipRecord["ATTR_TYPE"];
            str = (string)DataCenter.mItemAttribute.GetData(attrType, "ITEM_ATTRIBUTE_TEXT");
            // An empty addInfo joins text and number directly, e.g. "Attack30".
            if (addInfo != string.Empty)
            {
                str += addInfo;
            }
            str += num;
            int isPercent = (int)DataCenter.mItemAttribute.GetData(attrType, "IS_PERCENT");
            // IS_PERCENT of -1 marks an unusable attribute row: the error is logged and an empty
            // string replaces the partly built text. Any other non-zero flag appends "%".
            if (isPercent == -1)
            {
                LOG.logError("invalid attribute equipIndex = >>>" + configIndex);
                return string.Empty;
            }
            if (isPercent != 0)
            {
                str += "%";
            }
        }
        else
        {
            // A missing equip record is logged and yields string.Empty, since str was never
            // filled.
            LOG.logError("EquipConfig DataRecord is null >>>" + configIndex);
        }
        return str;
    }

    /// <summary>
    /// Convenience overload that always places "+" between attribute text and number.
    /// </summary>
    public static string GetStrengthenAttrInfoByIndex(int configIndex, int num)
    {
        return GetStrengthenAttrInfoByIndex(configIndex, num, "+");
    }

    /// <summary>
    /// Refine counterpart of GetStrengthenAttrInfoByIndex. The equip's FORGE_ID leads to an
    /// EquipRefine row, and that row's ATTR_TYPE, not the equip's own, selects the attribute text
    /// and percent flag.
    /// </summary>
    public static string GetRefineAttrInfoByIndex(int configIndex, int num, string addInfo)
    {
        string str = string.Empty;
        DataRecord equipRecord = DataCenter.mEquipConfig.GetRecord(configIndex);
        if (equipRecord != null)
        {
            int forgeId = (int)equipRecord["FORGE_ID"];
            DataRecord refineRecord = DataCenter.mEquipRefine.GetRecord(forgeId);
            // A FORGE_ID with no EquipRefine row is logged and gives an empty string, the same
            // result a missing equip record gives.
            if (refineRecord == null)
            {
                LOG.logError("EquipRefine DataRecord is null >>> " + forgeId);
                return string.Empty;
            }
            int attrType = (int)refineRecord["ATTR_TYPE"];
            str = (string)DataCenter.mItemAttribute.GetData(attrType, "ITEM_ATTRIBUTE_TEXT");
            if (addInfo != string.Empty)
            {
                str += addInfo;
            }
            str += num;
            int isPercent = (int)DataCenter.mItemAttribute.GetData(attrType, "IS_PERCENT");
            if (isPercent == -1)
            {
                LOG.logError("invalid attribute equipIndex = >>>" + configIndex);
                return string.Empty;
            }
            if (isPercent != 0)
            {
                str += "%";
            }
        }
        else
        {
            LOG.logError("EquipConfig DataRecord is null >>>" + configIndex);
        }
        return str;
    }

    /// <summary>
    /// Inserts addInfo just before the sign that GetAttrTextByTypeAndNum put in front of the
    /// number: "Attack+30" with addInfo "Bonus" becomes "AttackBonus+30". Type 75 returns an effect
    /// description from the buffer table, so nothing is inserted there.
    /// </summary>
    public static string GetAttrTextByTypeAndNum(int attrType, float attrNum, string addInfo)
    {
        string retStr = GetAttrTextByTypeAndNum(attrType, attrNum);
        if (attrType != 75)
        {
            if (retStr.Contains("+") || retStr.Contains("-"))
            {
                // IndexOf finds the first matching sign, so the insert lands before the number
                // only when the attribute text itself holds no earlier "+" or "-".
                retStr = retStr.Insert(retStr.IndexOf(attrNum >= 0 ? "+" : "-"), addInfo);
            }
        }
        return retStr;
    }

    /// <summary>
    /// Formats one attribute as its text plus a signed value. Positive numbers get an explicit "+",
    /// negatives keep the "-" from float formatting, and zero shows only the attribute text.
    /// Example: text "Crit", value 2.5, percent flag 1 gives "Crit+2.5%".
    /// </summary>
    public static string GetAttrTextByTypeAndNum(int attrType, float attrNum)
    {
        string str = string.Empty;
        // For attribute type 75, attrNum is treated as a buffer config id: it is rounded up with
        // CeilToInt (3.2 becomes 4) and that row's DESC text is returned as is.
        if (attrType == 75) // 效果ID
        {
            str = (string)DataCenter.mBufferConfig.GetData(Mathf.CeilToInt(attrNum), "DESC");
            return str;
        }
        DataRecord attrRecord = DataCenter.mItemAttribute.GetRecord(attrType);
        if (attrRecord != null)
        {
            str = (string)attrRecord["ITEM_ATTRIBUTE_TEXT"];
            if (attrNum != 0)
            {
                // The sign is written only for positive values because float formatting already
                // supplies "-" for negatives, e.g. -5 gives "Crit-5".
                str += (attrNum >= 0 ? "+" : string.Empty);
                str += attrNum;
                int isPercent = (int)attrRecord["IS_PERCENT"];
                if (isPercent == -1)
                {
                    LOG.logError("invalid attribute attrType = >>>" + attrType);
                    return string.Empty;
                }
                if (isPercent != 0)
                {
                    str += "%";
                }
            }
        }
        else
        {
            LOG.logError("ItemAttribute DataRecord is null >>>" + attrType);
        }
        return str;
    }

	/// <summary>
	/// Integer view of the float total; the cast truncates toward zero, so 175.9 becomes 175.
	/// </summary>
	public static int TotalStrengthenAttrInfoByLevel(int equipIndex, int strengthenLevel)
	{
		return (int)TotalStrengthenAttrFloatInfoByLevel(equipIndex, strengthenLevel);
	}
	
	/// <summary>
	/// Total attribute after strengthening is base × (1 + percentage) + flat bonus. Percentage and
	/// flat bonus come from the equip's INTENSIFY_PERCENT and INTENSIFY_NUM formulas evaluated at
	/// strengthenLevel, and milestone bonuses from EquipIntensify are added to the flat part.
	/// </summary>
	public static float TotalStrengthenAttrFloatInfoByLevel(int equipIndex, int strengthenLevel)
	{
		float allProperty = 0;
		//基础属性
		DataRecord equipRecord = DataCenter.mEquipConfig.GetRecord(equipIndex);
		if (equipRecord == null) {
			LOG.logError("EquipConfig DataRecord is null >>>" + equipIndex);
			return allProperty;
		}
		float baseAttrNum = (float)equipRecord["ATTR_NUM"];
		string strengthenPercentageFormula = (string)equipRecord["INTENSIFY_PERCENT"];
		string strengthenAttrFormula = (string)equipRecord["INTENSIFY_NUM"];
		// If either formula is empty the method returns 0 rather than the base value, so such an
		// equip reports no attribute here at all.
		if (strengthenPercentageFormula == string.Empty || strengthenAttrFormula == string.Empty)
		{
			return allProperty;
		}
		float percentage = GetFloatNumByFormula(strengthenPercentageFormula, strengthenLevel);
		float addAttr = GetFloatNumByFormula(strengthenAttrFormula, strengthenLevel);
		
		//额外属性(三阶一红等强化后额外增加属性.由强化石强化直接增加)
		int strengthenExAttrId = (int)equipRecord["INTENSIFY_ID"];
		// A missing INTENSIFY_ID row just skips the milestone bonuses.
		DataRecord exAttrRecord = DataCenter.mEquipIntensify.GetRecord(strengthenExAttrId);
		if (exAttrRecord != null)
		{
			// Milestone columns LEVEL_1, LEVEL_2, … are read in order, and each reached threshold
			// adds its ATTR_NUM_i. The first unreached threshold ends the scan, so thresholds must
			// ascend, and at most 99 columns are read. Example: LEVEL_1 = 20 (+5) and LEVEL_2 = 40
			// (+8) at level 30 add only 5.
			for (int i = 1; i < 100; ++i)
			{
				int reachLevel = (int)exAttrRecord["LEVEL_" + i];
				if (strengthenLevel >= reachLevel)
				{
					addAttr += (float)exAttrRecord["ATTR_NUM_" + i];
				}
				else {
					break;
				}
			}
		}
		// Worked example: base 100, percentage 0.5, flat 20 plus milestone 5 gives 100×0.5 + 25 =
		// 75; adding the base again gives 175.
		allProperty = baseAttrNum * percentage + addAttr;
		//基础属性也需要叠加
		allProperty += baseAttrNum;
		return allProperty;
	}

    /// <summary>
    /// Truncating integer view of TotalRefineAttrFloatInfoByLevel.
    /// </summary>
    public static int TotalRefineAttrInfoByLevel(int configIndex, int refineLevel)
	{
        return (int)TotalRefineAttrFloatInfoByLevel(configIndex, refineLevel);
	}

    /// <summary>
    /// Refine totals come only from the EquipRefine ATTR_NUM formula evaluated at refineLevel;
    /// unlike strengthening, no base value is added. A missing equip or refine record is logged and
    /// gives 0.
    /// </summary>
    public static float TotalRefineAttrFloatInfoByLevel(int configIndex, int refineLevel)
    {
        DataRecord equipRecord = DataCenter.mEquipConfig.GetRecord(configIndex);
		if (equipRecord == null) 
		{
			LOG.logError("EquipConfig DataRecord is null >>>" + configIndex);
			return 0;
		}
        int forgeId = (int)equipRecord["FORGE_ID"];
        DataRecord refineRecord = DataCenter.mEquipRefine.GetRecord(forgeId);
        if (refineRecord == null)
        {
            LOG.logError("EquipRefine DataRecord is null >>>" + forgeId);
            return 0;
        }
        string formula = (string)refineRecord["ATTR_NUM"];
        return GetFloatNumByFormula(formula, refineLevel);
    }
	
    /// <summary>
    /// Parses with Convert.ToSingle, which follows the current culture's number format. A parse
    /// failure is logged and returns 0 instead of throwing; a null string also gives 0, without a
    /// log.
    /// </summary>
    public static float StringToFloat(string str)
    {
        try
        {
            return Convert.ToSingle(str);
        }
        catch
        {
            LOG.logError("is not float >>>" + str);
            return 0;
        }
    }

	/// <summary>
	/// Gender codes 1, 2 and 3 map to translated male, female and shared text; any other code gives
	/// an empty string.
	/// </summary>
	public static string GetGenderByType(int type)
	{
		string sex = string.Empty;
		switch(type)
		{
		case 1:
			{
				sex = GameCommon.Translate("男"); 
				break;
			}
		case 2:
			{
				sex = GameCommon.Translate("女"); 
				break;	
			}
		case 3:
			{
				sex = GameCommon.Translate("通用"); 
				break;
			}
		}
		return sex;
	}
	
	/// <summary>
	/// Integer division of the profession value by 100 picks the gender: 1 gives male, 2 gives
	/// female (205 / 100 = 2), and every other result also gives male.
	/// </summary>
	public static CHAR_GENDER GetGenderTypeByPrfession(CHAR_PROFESSION profession)
	{
		CHAR_GENDER gender = CHAR_GENDER.GENDER_MALE;
		int typeNum = (int)profession / 100;
		if (typeNum == 1) 
		{
			gender = CHAR_GENDER.GENDER_MALE;
		}
		else if(typeNum == 2)
		{
			gender = CHAR_GENDER.GENDER_FEMAIL;	
		}
		else
		{
			gender = CHAR_GENDER.GENDER_MALE;	
		}
		return gender;
	}

	/// <summary>
	/// Returns the translated equipment-slot name. Unknown location types keep the initial weapon
	/// text, and so does a weapon whose weaponType is 0 or an unlisted weapon class.
	/// </summary>
	public static string GetStrLocation(int locationType, int weaponType = 0)
	{
		string locationStr = GameCommon.Translate("武器");
		switch((EQUIP_LOCATION)locationType)
		{
		case EQUIP_LOCATION.EQUIP_WEAPON:
			{
				// Only a positive weaponType narrows the weapon text to a specific weapon class;
				// GetEquipPartName passes 0 unless considerWeaponType is set.
				if (weaponType > 0)
				{
					WEAPON_LOCATION weaponLoc = (WEAPON_LOCATION)weaponType;
					if (weaponLoc == WEAPON_LOCATION.eJuJian)
					{
						locationStr = GameCommon.Translate("巨剑");
					}
					else if(weaponLoc == WEAPON_LOCATION.eTaiDao)
					{
						locationStr = GameCommon.Translate("太刀");
					}
					else if(weaponLoc == WEAPON_LOCATION.eZhanFu)
					{
						locationStr = GameCommon.Translate("战斧");
					}
					else if(weaponLoc == WEAPON_LOCATION.eFaZhang)
					{
						locationStr = GameCommon.Translate("法杖");
					}
					else if(weaponLoc == WEAPON_LOCATION.eMoZhang)
					{
						locationStr = GameCommon.Translate("魔杖");
					}
					else if(weaponLoc == WEAPON_LOCATION.eLianDao)
					{
						locationStr = GameCommon.Translate("镰刀");
					}
				}
				break;
			}
		case EQUIP_LOCATION.EQUIP_CAP:
			{
				locationStr = GameCommon.Translate("头盔");
				break;
			}
		case EQUIP_LOCATION.EQUIP_HANDS:
			{
				locationStr = GameCommon.Translate("护手");
				break;
			}
		case EQUIP_LOCATION.EQUIP_ARMOR:
			{
				locationStr = GameCommon.Translate("衣服");
				break;
			}
		case EQUIP_LOCATION.EQUIP_PANTS:
			{
				locationStr = GameCommon.Translate("护腿");
				break;
			}
		case EQUIP_LOCATION.EQUIP_FOOT:
			{
				locationStr = GameCommon.Translate("鞋子");
				break;
			}
		case EQUIP_LOCATION.EQUIP_NECKLACE:
			{
				locationStr = GameCommon.Translate("项链");
				break;
			}
		case EQUIP_LOCATION.EQUIP_RING:
			{
				locationStr = GameCommon.Translate("戒指");
				break;
			}
		case EQUIP_LOCATION.EQUIP_BRACELET:
			{
				locationStr = GameCommon.Translate("手镯");
				break;
			}
		case EQUIP_LOCATION.EQUIP_DANGLER:
			{
				locationStr = GameCommon.Translate("耳环");
				break;
			}
		case EQUIP_LOCATION.EQUIP_HEADDRESS:
			{
				locationStr = GameCommon.Translate("头饰");
				break;
			}
		case EQUIP_LOCATION.EQUIP_TATTOO:
			{
				locationStr = GameCommon.Translate("纹身");
				break;
			}
        case EQUIP_LOCATION.FASHION_WEAPON:
            {
                locationStr = GameCommon.Translate("武器");
                break;
            }
        case EQUIP_LOCATION.FASHION_HEAD:
            {
                locationStr = GameCommon.Translate("头部");
                break;
            }
        case EQUIP_LOCATION.FASHION_FACE:
            {
                locationStr = GameCommon.Translate("脸部");
                break;
            }
        case EQUIP_LOCATION.FASHION_CLOTHES:
            {
                locationStr = GameCommon.Translate("上衣");
                break;
            }
        case EQUIP_LOCATION.FASHION_TROUSES:
            {
                locationStr = GameCommon.Translate("下衣");
                break;
            }
        case EQUIP_LOCATION.FASHION_EFFECT:
            {
                locationStr = GameCommon.Translate("特效");
                break;
            }
        }
		return locationStr;
	}

    /// <summary>
    /// Only head, clothes and trousers are listed, not the fashion weapon, face or effect slots. A
    /// new list is built per call, so callers may change it.
    /// </summary>
    public static List<int> GetFashionTypeList()
    {
        List<int> typeList = new List<int>{
            (int)EQUIP_LOCATION.FASHION_HEAD, (int)EQUIP_LOCATION.FASHION_CLOTHES, (int)EQUIP_LOCATION.FASHION_TROUSES
        };
        return typeList;
    }

    /// <summary>
    /// Every location whose number lies from FASHION_WEAPON through FASHION_EFFECT counts as
    /// fashion, which relies on those enum values being contiguous; all other locations get jewelry
    /// priority.
    /// </summary>
    public static eEquipShowPriority GetEquipShowPriority(int equipLocationType)
    {
        eEquipShowPriority priority = eEquipShowPriority.eEquipJewelry;

        if (equipLocationType >= (int)EQUIP_LOCATION.FASHION_WEAPON && equipLocationType <= (int)EQUIP_LOCATION.FASHION_EFFECT)
        {
            priority = eEquipShowPriority.eFashion;
        }
        return priority;
    }

    /// <summary>
    /// Resolves a config index to a slot name through the record's TYPE column, plus WEAPON_TYPE
    /// when asked; a missing record is logged and gives an empty string.
    /// </summary>
    public static string GetEquipPartName(int equipCfgIndex, bool considerWeaponType = false)
    {
        DataRecord equipRecord = DataCenter.mEquipConfig.GetRecord(equipCfgIndex);
        if (equipRecord == null)
        {
            LOG.logError("equip cfg record is null");
            return string.Empty;
        }
        int eLocationInt = equipRecord["TYPE"].Int();
        int weaponType = 0;
        if (considerWeaponType)
        {
            weaponType = equipRecord["WEAPON_TYPE"].Int();
        }
        return GetStrLocation(eLocationInt, weaponType);
    }

    /// <summary>
    /// Reads the small, medium and large strengthen-stone item indices from global config in that
    /// order. A stone configured as 0 is left out, so the list may hold fewer than three entries.
    /// </summary>
    public static List<int> GetStrengthenStoneIndexList()
    {
        List<int> stoneIndexList = new List<int>();
        List<string> stoneNameList = new List<string> { "LIT_INTENSIFY_STONE", "MID_INTENSIFY_STONE", "BIG_INTENSIFY_STONE" };
        for (int i = 0; i < stoneNameList.Count; ++i)
        {
            int stoneIndex = (int)DataCenter.mGlobalConfig.GetData(stoneNameList[i], "VALUE");
            if (stoneIndex != 0)
            {
                stoneIndexList.Add(stoneIndex);
            }
        }
        return stoneIndexList;
    }

    public static bool ActiveNewSuitAttribute(int suitID, List<EquipData> lists)
    {
        return false;
    }

    /// <summary>
    /// Replaces whatever is under effectParentObj with an equip group's activation effect.
    /// GameObject.Destroy is deferred to the end of the frame, so the old children still exist
    /// briefly beside the new one.
    /// </summary>
    public static void ShowSuitEffect(GameObject effectParentObj, int groupID, int order = 0)
    {
        if (effectParentObj.transform.childCount > 0)
        {
            foreach(Transform trans in effectParentObj.transform)
            {
                GameObject.Destroy(trans.gameObject);
            }
        }
        // Lookup chain: EquipGroup ACTIVITY_EFFECT, then EffectConfig MODEL path, then
        // Resources.Load. A non-positive id, an empty path or a missing asset stops here and
        // leaves the parent empty.
        int effectID = DataCenter.mEquipGroup.GetData(groupID, "ACTIVITY_EFFECT").Int();
        if (effectID <= 0)
        {
            return;
        }
        string effectPath = (string)DataCenter.mEffectConfig.GetData(effectID, "MODEL");
        if (string.IsNullOrEmpty(effectPath))
        {
            return;
        }

        UnityEngine.Object obj = Resources.Load(effectPath);
        if (obj == null)
        {
            return;
        }
        Vector3 localPos = Vector3.zero;
        // Effects with ids 20031 to 20040 inclusive sit 4 units higher on local y; all others sit
        // at the parent's origin.
        if (effectID >= 20031 && effectID <= 20040)
        {
            localPos = new Vector3(0.0f, 4.0f, 0.0f);
        }
        GameObject mainObject = (GameObject)UnityEngine.Object.Instantiate(obj);
        // Parented after instantiation, then local position and scale are reset, so the prefab's
        // own placement does not carry over.
        mainObject.transform.parent = effectParentObj.transform;
        mainObject.transform.localPosition = localPos;
        mainObject.transform.localScale = Vector3.one;

        // Every particle renderer and mesh renderer in the effect gets the same sortingOrder, so
        // the whole effect draws at one order among the UI. Only the order changes; the sorting
        // layer stays as in the prefab.
        ParticleSystem[] pss = mainObject.GetComponentsInChildren<ParticleSystem>();
        if (pss != null)
        {
            foreach (ParticleSystem ps in pss)
            {
                var renderer = ps.GetComponent<Renderer>();
                renderer.sortingOrder = order;
            }
        }
        MeshRenderer[] meshRenders = mainObject.GetComponentsInChildren<MeshRenderer>();
        if (meshRenders != null)
        {
            foreach (MeshRenderer meshRender in meshRenders)
            {
                meshRender.sortingOrder = order;
            }
        }
    }

    /// <summary>
    /// Translated item-category names for a fixed set of ITEM_TYPE values; any other type,
    /// EQUIP_FRAGMENT included, returns an empty string.
    /// </summary>
    public static string GetItemTypeNameByType(int type)
    {
        string typeStr = string.Empty;
        switch ((ITEM_TYPE)type)
        {
            case ITEM_TYPE.ITEM_GIFT_BAG:
                {
                    typeStr = GameCommon.Translate("礼包");
                    break;
                }
            case ITEM_TYPE.ITEM_GEM:
                {
                    typeStr = GameCommon.Translate("宝石");
                    break;
                }
            case ITEM_TYPE.ITEM_COMMON:
                {
                    typeStr = GameCommon.Translate("一般道具");
                    break;
                }
			case ITEM_TYPE.ITEM_FUWEN:
				{
					typeStr = GameCommon.Translate("符文");
					break;
				}
            case ITEM_TYPE.ITEM_FASHION_EXC1:
                {
                    typeStr = GameCommon.Translate("低级时装碎片");
                    break;
                }
            case ITEM_TYPE.ITEM_FASHION_EXC2:
                {
                    typeStr = GameCommon.Translate("高级时装碎片");
                    break;
                }
            case ITEM_TYPE.ITEM_FASHION_CONBINER:
                {
                    typeStr = GameCommon.Translate("时装合成器");
                    break;
                }
            case ITEM_TYPE.ITME_BIG_TRUMPET:
                {
                    typeStr = GameCommon.Translate("大喇叭");
                    break;
                }
            case ITEM_TYPE.ITEM_FRANGMENT:
                {
                    typeStr = GameCommon.Translate("碎片");
                    break;
                }
        }
        return typeStr;
    }

    /// <summary>
    /// Shows the local player's head by passing the worn fashion head index and the player's
    /// profession to SetRoleHeadIcon, which handles the fallback.
    /// </summary>
    public static void SetRoleSelfHeadIcon(GameObject parentObj, string spriteName, bool isGray = false)
    {
        int fashionHeadIndex = CharacterGameData.Self.mRoleEquipData.GetUsingFashionHeadIndex();
        int profession = CharacterGameData.Self.mRoleBaseData.mProfession;
        SetRoleHeadIcon(parentObj, spriteName, (CHAR_PROFESSION)profession, fashionHeadIndex, isGray);
    }

    /// <summary>
    /// Returns only an icon name, without its atlas. With a fashion head index above 0 the icon
    /// comes from that fashion's ICON_HEAD. If that record is not a FASHION_HEAD piece, the result
    /// stays empty and does not fall back to the profession head.
    /// </summary>
    public static string GetSelfHeadIcon()
    {
        string iconStr = string.Empty;
        int fashionHeadIndex = CharacterGameData.Self.mRoleEquipData.GetUsingFashionHeadIndex();
        if (fashionHeadIndex > 0)
        {
            DataRecord fashionRecord = DataCenter.mEquipConfig.GetRecord(fashionHeadIndex);
            if (fashionRecord == null)
            {
                LOG.logError("EquipConfig DataRecord is null >>> " + fashionHeadIndex);
            }
            else
            {
                int fashionType = (int)fashionRecord["TYPE"];
                if (fashionType == (int)EQUIP_LOCATION.FASHION_HEAD)
                {
                    iconStr = (string)fashionRecord["ICON_HEAD"];
                }
            }
        }
        else
        {
            // With no fashion head, the CharBase row keyed by profession supplies HEAD_ID.
            int profession = CharacterGameData.Self.mRoleBaseData.mProfession;
            DataRecord charRecord = DataCenter.mCharBase.GetRecord(profession);
            if (charRecord == null)
            {
                LOG.logError("CharBase DataRecord is null >>> " + profession);
            }
            else
            {
                iconStr = (string)charRecord["HEAD_ID"];
            }
        }
        return iconStr;
    }

    /// <summary>
    /// Chooses atlas and icon for any character's head. A fashion index above 0 is tried first, and
    /// only a FASHION_HEAD record is used; in every other case the profession's CharBase HEAD_ATLAS
    /// and HEAD_ID apply.
    /// </summary>
    public static void SetRoleHeadIcon(GameObject parentObj, string spriteName, CHAR_PROFESSION profession, int fashionHeadIndex, bool isGray = false)
    {
        string atlasName = string.Empty;
        string iconName = string.Empty;
        if (fashionHeadIndex > 0)
        {
            DataRecord fashionRecord = DataCenter.mEquipConfig.GetRecord(fashionHeadIndex);
            if (fashionRecord != null)
            {
                int fashionType = (int)fashionRecord["TYPE"];
                if (fashionType == (int)EQUIP_LOCATION.FASHION_HEAD)
                {
                    atlasName = (string)fashionRecord["ATLAS_HEAD"];
                    iconName = (string)fashionRecord["ICON_HEAD"];
                }
                else
                {
                    LOG.logError("非头部的时装不能影响角色的头像 >>> " + fashionHeadIndex);
                }                
            }
            else
            {
                LOG.logError("EquipConfig DataRecord is null >>> " + fashionHeadIndex);
            }
        }
        // Either name being empty triggers the fallback, so a fashion record with an icon but no
        // atlas still shows the profession head.
        if (string.IsNullOrEmpty(atlasName) || string.IsNullOrEmpty(iconName))
        {
            int profIndex = (int)profession;
            DataRecord charRecord = DataCenter.mCharBase.GetRecord(profIndex);
            if (charRecord == null)
            {
                LOG.logError("CharBase DataRecord is null >>> " + profIndex);
                return;
            }
            atlasName = (string)charRecord["HEAD_ATLAS"];
            iconName = (string)charRecord["HEAD_ID"];
        }

        // Uses the same "Gray"-suffixed atlas naming as SetUISpriteGrayState, so a gray atlas must
        // exist under that name.
        if (isGray)
        {
            atlasName += "Gray";
        }
        GameCommon.SetUISprite(parentObj, spriteName, atlasName, iconName);
    }

    /// <summary>
    /// Applies a server-confirmed gain to the local role data and refreshes MainWindow markers;
    /// calls with isFromServer false return at once. The static MainWindow flags are set whether or
    /// not the window is open, while per-button markers are changed only while it is open.
    /// </summary>
    public static void AddCharacterItemAndEquipBag(RESOURCE_TYPE type, int id, int index, int count, bool isFromServer, List<int> equipRandomAttrList = null)
    {
        if (!isFromServer)
        {
            return;
        }
        MainWindow mainWindow = UI.GetWindow("MainWindow") as MainWindow;
        switch (type)
        {
            case RESOURCE_TYPE.RESOURCE_EQUIP:
                {
                    bool bAddEquip = false;
                    // The bag call reports through ref bAddEquip; together with the eEquip type
                    // test, that result decides the new-better-equip flag and tip.
                    EquipData equipData = CharacterGameData.Self.mRoleEquipData.AddEuiqpDataByIDAndIndex(id, index, ref bAddEquip, equipRandomAttrList);
                    bool bShowNewIcon = bAddEquip && equipData.IsThisType(eEquipType.eEquip);
                    if (bShowNewIcon)
                    {
                        MainWindow.msbShowNewBetterEquip = true;
                    }
                    // The fashion tip is refreshed on every equip gain, while the equip tip is
                    // refreshed only for a newly added eEquip item.
                    if (mainWindow != null && mainWindow.IsOpen())
                    {
                        //时装需求不一样.
                        mainWindow.ShowFashionFriendshipTip();
                        if (bShowNewIcon)
                        {
                            mainWindow.ShowEquipFriendshipTip();
                        }
                        if (CharacterGameData.Self.mRoleEquipData.HaveHighestQualityLevelNoWear())
                        {
                            mainWindow.VisibleTrueNewIcon("role_equip_button");
                        }
                        if (CharacterGameData.Self.mRoleEquipData.CanAutoAddDataForStrengthen())
                        {
                            mainWindow.VisibleTrueNewIcon("role_cultivate_button");
                        }
                    }
                    break;
                }
            case RESOURCE_TYPE.RESOURCE_ITEM:
                {
                    // The count is added before the checks below, so those checks run against the
                    // bag as it stands after the gain.
                    ItemData itemData = CharacterGameData.Self.mRoleItemData.AddItemCount(index, count);
                    bool bShowNewComposeIcon = itemData.mType == (int)ITEM_TYPE.ITEM_FRANGMENT && itemData.CanCompose();
                    if (bShowNewComposeIcon)
                    {
                        MainWindow.msbShowNewComposeEquip = true;
                    }
                    if (mainWindow != null && mainWindow.IsOpen())
                    {
                        // The flag stops the chain at the first reason found, in this order: gem
                        // wear, then refine, then a strengthen stone matching this item. Each
                        // reason lights the same cultivate button, so one hit is enough.
                        bool b = false;
                        if (!b && itemData.mType == (int)ITEM_TYPE.ITEM_GEM && CharacterGameData.Self.mRoleEquipData.CanWearGem())
						{//宝石
							b = true;
							mainWindow.VisibleTrueNewIcon("role_cultivate_button");
						}
						if (!b && CharacterGameData.Self.mRoleEquipData.CanRefineEquip()) 
						{	//觉醒
							b = true;
							mainWindow.VisibleTrueNewIcon("role_cultivate_button");
						}
						if (!b) { //强化
							// A stone counts only when the gained item's index is one of the
							// configured stones and CanAutoAddDataForStrengthen(eEquipType.eEquip)
							// is true.
							List<int> stoneIndexList = GetStrengthenStoneIndexList();
							foreach (int stoneIndex in stoneIndexList) {
								if (stoneIndex == itemData.mIndex && CharacterGameData.Self.mRoleEquipData.CanAutoAddDataForStrengthen(eEquipType.eEquip))
								{
									b = true;
									mainWindow.VisibleTrueNewIcon("role_cultivate_button");
									break;
								}
							}
						}
                        if (bShowNewComposeIcon)
                        {
                            mainWindow.ShowEquipFriendshipTip();
                        }
						
						// Pet markers are rechecked on every item gain while MainWindow is open,
						// whatever the item was.
						if (CharacterGameData.Self.mRolePetData.CanRisingStar() || CharacterGameData.Self.mRolePetData.CanWearEquip() || CharacterGameData.Self.mRolePetData.CanUpgradeSkill() || CharacterGameData.Self.mRolePetData.CanFeed()) 
						{
							mainWindow.VisibleTrueNewIcon("pet_button");
						}
						
						if (CharacterGameData.Self.mRolePetData.CanCompose()) {
							mainWindow.ShowPetFriendShipTip();
						}
						
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Server-confirmed removal: equipment is removed by instance id, items by config index and
    /// count. Instead of working out which markers the removal affects, all new-icons and
    /// friendship tips of an open MainWindow are recomputed.
    /// </summary>
    public static void ReduceCharacterItemAndEquipBag(RESOURCE_TYPE type, int id, int index, int count, bool isFromServer)
    {
        if (!isFromServer)
        {
            return;
        }
        switch (type)
        {
            case RESOURCE_TYPE.RESOURCE_EQUIP:
                {
                    CharacterGameData.Self.mRoleEquipData.RemoveEquipDataByID(id);
                    break;
                }
            case RESOURCE_TYPE.RESOURCE_ITEM:
                {
                    CharacterGameData.Self.mRoleItemData.ReduceItemCount(index, count);
                    break;
                }
        }
        MainWindow mainWindow = UI.GetWindow("MainWindow") as MainWindow;
        if (mainWindow != null && mainWindow.IsOpen())
        {
            mainWindow.ShowAllNewIcon();
            mainWindow.ShowAllFriendshipTip();
        }
    }

    /// <summary>
    /// Profession display name from OccupationTransfer, keyed by the profession's numeric value; a
    /// missing row is logged and gives an empty string.
    /// </summary>
    public static string GetProfessionNameByEnum(CHAR_PROFESSION profession)
    {
        string professionName = string.Empty;
        int professInt = (int)profession;
        DataRecord professionText = DataCenter.mOccupationTransfer.GetRecord(professInt);
        if (professionText != null)
        {
            professionName = (string)professionText["PROFESSION_NAME"];
        }
        else
        {
            LOG.logError("OccupationTransfer DataRecord is null >>> " + professInt);
        }
        return professionName;
    }

    //创建角色并应用装备
    public static RoleObject CreatUIRoleObject(int configIndex, int id, CHAR_GENDER gender, Dictionary<int, Dictionary<eEquipShowPriority, int>> changeEquipDic, GameObject parentObj, int sortingOrder = 0)
    {
        // Builds a role model for display inside a UI panel. It is created through ObjectManager
        // with the given id and gets its gender assigned before Init runs, then is put on the UI
        // layer and started on its idle animations.
        RoleObject roleObj = ObjectManager.Self.CreateObject(OBJECT_TYPE.eROLE, id) as RoleObject;
        roleObj.mCharGender = gender;
        roleObj.Init(configIndex, 1);
        roleObj.SetLayer(CommonParam.UILayer);
        roleObj.SetVisible(true);
        roleObj.PlayAnim("idle_1", true);
        roleObj.PlayAnim(CommonParam.IdleAnimName, true);
        roleObj.PlayExpression(100, 0);
        // Assigning transform.parent keeps the world position, so localPosition is reset right
        // after to put the model at parentObj's origin.
        roleObj.mMainObject.transform.parent = parentObj.transform;
        roleObj.mMainObject.transform.localPosition = Vector3.zero;
        roleObj.InitScale(1.0f);
        // Equipment is changed only when a dictionary is given; with null the model keeps what
        // Init set up.
        if (changeEquipDic != null)
        {
            roleObj.SetChangeEquipDic(changeEquipDic);
            roleObj.StartChangeModelAllPart();
        }

        // The true flag reaches inactive meshes too, so parts shown later still draw at
        // sortingOrder; the shadow gets the same order.
        MeshRenderer[] roleMesh = roleObj.mMainObject.GetComponentsInChildren<MeshRenderer>(true);
        if (roleMesh != null)
        {
            foreach (MeshRenderer obj in roleMesh)
            {
                obj.sortingOrder = sortingOrder;
            }
        }
        roleObj.ShadowSortingOrder(sortingOrder);
        // A trigger BoxCollider2D of 2 × 2.75 units, raised 1 unit, plus a UIButtonEvent component
        // make the model react to clicks. An existing collider is reused, but UIButtonEvent is
        // added on every call.
        BoxCollider2D rolCol = roleObj.mMainObject.GetComponent<BoxCollider2D>();
        if (rolCol == null)
        {
            rolCol = roleObj.mMainObject.AddComponent<BoxCollider2D>();
        }
        rolCol.size = new Vector2(2.0f, 2.75f);
        rolCol.offset = new Vector2(0, 1.0f);
        rolCol.isTrigger = true;
        roleObj.mMainObject.AddComponent<UIButtonEvent>();

        return roleObj;
    }
    //创建角色并应用装备
    public static RoleObject CreatUIRoleObject(int configIndex, int id, RoleObject copyRoleObject, GameObject parentObj, int sortingOrder = 0)
    {
        // Copies gender and the current change-equip dictionary from an existing role, so the UI
        // copy wears the same outfit.
        return CreatUIRoleObject(configIndex, id, copyRoleObject.mCharGender, copyRoleObject.GetChangeEquipDic(), parentObj, sortingOrder);
    }
    //创建怪物并
    public static GameMonster CreatUIMonsterObject(int configIndex, int id, GameObject parentObj, int sortingOrder)
    {
        // Monster version of the UI model, with no equipment or collider. Scale is forced to one,
        // and all meshes plus the shadow share sortingOrder.
        GameMonster gameMonster = (GameMonster)ObjectManager.Self.CreateObject(OBJECT_TYPE.eMONSTER, id);
        gameMonster.Init(configIndex, 1);
        gameMonster.SetVisible(true);
        gameMonster.PlayAnim("idle_1", true);
        gameMonster.PlayAnim(CommonParam.IdleAnimName, true);
        gameMonster.SetLayer(CommonParam.UILayer);
        gameMonster.mMainObject.transform.parent = parentObj.transform;
        gameMonster.mMainObject.transform.localPosition = Vector3.zero;
        gameMonster.mMainObject.transform.localScale = Vector3.one;
        MeshRenderer[] gameMonsterMesh = gameMonster.mMainObject.GetComponentsInChildren<MeshRenderer>(true);
        if (gameMonsterMesh != null)
        {
            foreach (MeshRenderer obj in gameMonsterMesh)
            {
                obj.sortingOrder = sortingOrder;
            }
        }
        gameMonster.ShadowSortingOrder(sortingOrder);
        return gameMonster;
    }

    public static MonsterBoss CreatUIMonsterBossObject(int configIndex, int id, GameObject parentObj, int sortingOrder)
    {
        // Same steps as CreatUIMonsterObject, but created as OBJECT_TYPE.eMONSTER_BOSS and cast to
        // MonsterBoss.
        MonsterBoss monsterBoss = (MonsterBoss)ObjectManager.Self.CreateObject(OBJECT_TYPE.eMONSTER_BOSS, id);
        monsterBoss.Init(configIndex, 1);
        monsterBoss.SetVisible(true);
        monsterBoss.PlayAnim("idle_1", true);
        monsterBoss.PlayAnim(CommonParam.IdleAnimName, true);
        monsterBoss.SetLayer(CommonParam.UILayer);
        monsterBoss.mMainObject.transform.parent = parentObj.transform;
        monsterBoss.mMainObject.transform.localPosition = Vector3.zero;
        monsterBoss.mMainObject.transform.localScale = Vector3.one;
        MeshRenderer[] meshes = monsterBoss.mMainObject.GetComponentsInChildren<MeshRenderer>(true);
        if (meshes != null)
        {
            foreach (MeshRenderer obj in meshes)
            {
                obj.sortingOrder = sortingOrder;
            }
        }
        monsterBoss.ShadowSortingOrder(sortingOrder);
        return monsterBoss;
    }

    public static PetObject CreatUIPetObject(int configIndex, int evolveLevel, int id, GameObject parentObj, int sortingOrder)
    {
        // Pet model for UI: created with its evolve level and flagged mbIsUI before the idle
        // animation starts. It is scaled uniformly by the config's UI_SCALE, e.g. 0.8 draws it at
        // 80% size.
        PetObject petObj = (PetObject)ObjectManager.Self.CreateObject(OBJECT_TYPE.ePET, id);
        petObj.Init(configIndex, evolveLevel);
        petObj.SetVisible(true);
        petObj.mbIsUI = true;
        petObj.PlayIdleAnim(false);
        petObj.SetLayer(CommonParam.UILayer);
        petObj.mMainObject.transform.parent = parentObj.transform;
        petObj.mMainObject.transform.localPosition = Vector3.zero;
        petObj.mMainObject.transform.localScale = Vector3.one * (float)(petObj.mConfigRecord["UI_SCALE"]);
        MeshRenderer[] petMesh = petObj.mMainObject.GetComponentsInChildren<MeshRenderer>(true);
        if (petMesh != null)
        {
            foreach (MeshRenderer obj in petMesh)
            {
                obj.sortingOrder = sortingOrder;
            }
        }
        petObj.ShadowSortingOrder(sortingOrder);
        return petObj;
    }

	//检查敏感字符
	public static bool CheckSensitiveCharacter(ref string strText)
	{
		bool bchecked = false;
		// Each configured sensitive string is replaced everywhere in the ref text by "***", and
		// later entries search the already-masked text. Returns true if any replacement happened.
		// Example: entries "ab" and "cd" turn "xabcd" into "x***cd" and then "x******".
		foreach (DataRecord record in DataCenter.mSensitiveCharacter.GetAllRecord().Values)
		{
			string character = (string)record["CHARACTER"];
			if (strText.Contains(character))
			{
				strText = strText.Replace(character, "***");
				bchecked = true;
			}
		}
		return bchecked;
	}

    /// <summary>
    /// 1.将字符串解析为 a*x*x*x+b*x*x+c*x+d; 2.计算value值
    /// </summary>
    /// <param name="str">formula:  a*level^3+b*level^2+c*level+d </param>
    /// <param name="level">玩家等级 level^2 主角等级的平方 </param>
    /// <returns>单个属性的计算结果</returns>
    public static float CaculateValue(string str,int level)
    {
        // Evaluates a polynomial of level written as config text, as used by the strengthen and
        // refine totals.
        float value = 0;

        // Splitting on '*', '^' and '+' gives 9 tokens for "a*level^3+b*level^2+c*level+d" (a,
        // level, 3, b, level, 2, c, level, d), read at indices 0, 3, 6 and 8. Any other count is
        // taken as the 12-token form "a*level^h+b*level^3+c*level^2+d*level+e", read at 0, 2, 3,
        // 6, 9 and 11.
        string[] slipStr = str.Split(new char[] { '*', '^', '+' });
        if (slipStr.Length != 9)
        {
            // The first formula that is not 9 tokens switches the global
            // CommonParam.UseNewEquation on and logs once through EditorLOG; later calls find the
            // flag set and stay quiet.
            if (!CommonParam.UseNewEquation)
            {
                CommonParam.UseNewEquation = true;
                EditorLOG.logError("using new dmamage equation, CommonParam.UseNewEquation shuold set to true");
            }
            // a*level^h+b*level^3+c*level^2+d*level+e
            value = GameCommon.StringToFloat(slipStr[0]) * Mathf.Pow(level, GameCommon.StringToFloat(slipStr[2]))
                + GameCommon.StringToFloat(slipStr[3]) * Mathf.Pow(level, 3)
                + GameCommon.StringToFloat(slipStr[6]) * Mathf.Pow(level, 2)
                + GameCommon.StringToFloat(slipStr[9]) * level
                + GameCommon.StringToFloat(slipStr[11]);
        }
        else
        {
            // a*x*x*x+b*x*x+c*x+d
            value = GameCommon.StringToFloat(slipStr[0]) * Mathf.Pow(level, 3)
                + GameCommon.StringToFloat(slipStr[3]) * Mathf.Pow(level, 2)
                + GameCommon.StringToFloat(slipStr[6]) * level
                + GameCommon.StringToFloat(slipStr[8]);
        }
        // Worked example in the 9-token form: "2*level^3+0*level^2+5*level+10" at level 2 gives
        // 2×8 + 0×4 + 5×2 + 10 = 36. The "level" tokens are never parsed, only their positions
        // matter, and '-' is not a separator, so a negative coefficient stays inside its own
        // token.
        return value;
    }

    //获取属性的浮点数表示
    public static float GetFloatNumByFormula(string str, int level)
    {
        // Thin alias for CaculateValue used by the strengthen and refine totals.
        return CaculateValue(str, level);
    }

	//跳转
	public static tWindow GotoWindow(int gotoWindowIndex)
	{
		// Jumps to a window described by a GotoWindowConfig row, which holds WINDOW_NAME and two
		// integer params; a missing row is logged and gives null.
		DataRecord gotoWindowRecord = DataCenter.mGotoWindowConfig.GetRecord(gotoWindowIndex);
		if (gotoWindowRecord == null)
		{
			LOG.logError("GotoWindowConfig DataRecord is null >>> " + gotoWindowIndex);
			return null;
		}
		string winName = (string)gotoWindowRecord["WINDOW_NAME"];
		int param1 = (int)gotoWindowRecord["WINDOW_PARAM_1"];
		int param2 = (int)gotoWindowRecord["WINDOW_PARAM_2"];
        tWindow win = null;
        // The arena is not opened as a window: a CS_RequestEnterArenaTownScene event is started
        // instead, and null is returned.
        if (winName == "ArenaMainWindow") //跳转竞技场主界面
        {
            Logic.tEvent even = Logic.EventCenter.Self.StartDefaultEvent("CS_RequestEnterArenaTownScene");
            even.Start();
        }
        else if (winName == "ActivityCommonWindow") //跳转活动窗口
        {
            // Activity jumps pass param1 as the activity id, false for IS_TIPS and true for
            // GAIN_WAY. Every other window receives both config params.
            win = OpenWindowByName(winName, param1, false, true);
        }
        else
            win = OpenWindowByName(winName, param1, param2);
		return win;
	}

    /// <summary>
    /// Opens a window by name after checking that its game function is unlocked. The first
    /// parameter defaults to true when none is given. Window values are set with win.set, and Open
    /// runs later through UI.DefferCall, so the returned window is not open yet when this returns.
    /// When UI.GetWindow returns null, nothing opens and null is returned.
    /// </summary>
    public static tWindow OpenWindowByName(string winName, params object[] windowParams)
    {
        if (string.IsNullOrEmpty(winName))
        {
            LOG.logError("window name is NullOrEmpty");
            return null;
        }
        object param1 = true;
        if (windowParams != null && windowParams.Length > 0)
        {
            param1 = windowParams[0];
        }
        tWindow win = UI.GetWindow(winName);
        if (win != null)
        {
            if (winName == "RoleCultivateWindow")
            {
                // Each branch returns null without opening when OpenFunction.FunctionMessage gives
                // false for the window's function. This window also gates pages 2 through 6 on
                // their own functions.
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eCultivate)) 
                {
                    return null;
                }
                int type = 0;
                // The type test is exact, so only a boxed int counts; a boxed enum, a long or the
                // default true leaves the page at 0.
                if (param1.GetType() == typeof(int))
                {
                    type = (int)param1;
                }
                if (type == 2 && !OpenFunction.FunctionMessage(eFunctionIndex.eCultivateRefine))
                {
                    return null;
                }
                if (type == 3)
                {
                    if (!OpenFunction.FunctionMessage(eFunctionIndex.eCultivateGem))
                    {
                        return null;
                    }
                }
                if (type == 4 && !OpenFunction.FunctionMessage(eFunctionIndex.eCultivateJewelry))
                {
                    return null;
                }
                if (type == 5 && !OpenFunction.FunctionMessage(eFunctionIndex.eCultivateEnchantment))
                {
                    return null;
                }
                if (type == 6 && !OpenFunction.FunctionMessage(eFunctionIndex.eCultivateAwake))
                {
                    return null;
                }
                int selectID = 0;
                if (windowParams.Length > 1 && windowParams[1].GetType() == typeof(int))
                {
                    selectID = (int)windowParams[1];
                }
                // Page and selection are stored on the window before the deferred Open is queued.
                win.set("CULTIVATE_TYPE", type);
                win.set("SELECT_ID", selectID);
                UI.DefferCall(() => { win.Open(true); return; });
            }
            else if (winName == "RoleEquipWindow")
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eEquip)) 
                {
                    return null;
                }
                int equipType = 0;
                if (param1.GetType() == typeof(int))
                {
                    equipType = (int)param1;
                }
                win.set("EQUIP_TYPE", equipType);
                UI.DefferCall(() => { win.Open(true); return; });
            }
            else if (winName == "RoleSkillWindow") //角色技能界面
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eSkill)) 
                {
                    return null;
                }
                int skillpage = 0;
                if (param1.GetType() == typeof(int))
                {
                    skillpage = (int)param1;
                }
                if (skillpage == 2 && !OpenFunction.FunctionMessage(eFunctionIndex.eSkillEvolve))
                {
                    return null;
                }
                // The skill window closes every open window first. The raw param1, not the checked
                // int, is stored as SKILL_PAGE, and the slot defaults to -1.
                UI.CloseAllWindow();
                int selectedSlot = -1;
                if (windowParams.Length > 1 && windowParams[1].GetType() == typeof(int))
                {
                    selectedSlot = (int)windowParams[1];
                }
                win.set("SKILL_PAGE", param1);
                win.set("SLOT", selectedSlot);
                UI.DefferCall(() => { win.Open(true); return; });
            }
            else if (winName == "ActivityCommonWindow")
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eActivety))
                {
                    return null;
                }
                // Here param1 must be a boxed int activity id. Its ActivetyConfig TYPE decides
                // whether YABIAO activities also need eNpcYaBiao unlocked.
                if (param1.GetType() != typeof(int))
                {
                    LOG.logError("param type error");
                    return null;
                }
                int type = (int)param1;//activityID
                ACTIVITY_TYPE actType = (ACTIVITY_TYPE)(int)DataCenter.mActivetyConfig.GetData(type, "TYPE");
                if (actType == ACTIVITY_TYPE.YABIAO && !OpenFunction.FunctionMessage(eFunctionIndex.eNpcYaBiao) )
                {
                    return null;
                }
                // Optional bools at positions 1 and 2 become IS_TIPS and GAIN_WAY; missing or
                // non-bool entries leave them false.
                bool mbCompleted = false;//是否已经完成
                if (windowParams.Length > 1 && windowParams[1].GetType() == typeof(bool))
                {
                    mbCompleted = (bool)windowParams[1];
                }
                bool mbGotoGain = false;
                if (windowParams.Length > 2 && windowParams[2].GetType() == typeof(bool))
                {
                    mbGotoGain = (bool)windowParams[2];
                }
                win.set("ACTIVITY_ID",type);
                win.set("IS_TIPS",mbCompleted);
                win.set("GAIN_WAY", mbGotoGain);
                UI.DefferCall(() => { win.Open(true); return; });
                // When the activity is not flagged completed, MainWindow is also opened if it is
                // currently closed.
                if (!mbCompleted)
                {
                    MainWindow mainWin = UI.GetWindow("MainWindow") as MainWindow;
                    if (mainWin != null && !mainWin.IsOpen())
                    {
                        mainWin.Open(true);
                    }
                }
            }
            else if (winName == "ActivetyWindow") //常规活动窗口
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eActivety))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "PetWindow") //宠物
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.ePet))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "TalentWindow") //天赋
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eTalent))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "PlayerTitleWindow") //称号
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eTitle))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "RoleFashionWindow") //时装
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eFashion))
                {
                    return null;
                }
                // param1 must be a boxed int here, as it is unboxed without a test. The index is
                // stored as FASHION_FUNCTION, and the window opens with its negation, e.g. 2 opens
                // with -2.
                int subFuncIndex = (int)param1;
                win.set("FASHION_FUNCTION", subFuncIndex);
                UI.DefferCall(() => { win.Open(-subFuncIndex); return; });
            }
            else if (winName == "RankingWindow") //排行榜
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eRank))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "SignWindow") //签到
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eSign))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "StageInfoWindow") //副本
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eStage))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });

            }
            else if (winName == "LuckDrawWindow") //幸运女神
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eFuncLuckDraw))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "PVPWindow") //竞技场
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.ePvp))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "ShopWindow")  //商城、商店
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eShop))
                {
                    return null;
                }
                // The store type comes from the second parameter (default 0), while param1 still
                // goes to Open.
                int storeType = 0;
                if (windowParams.Length > 1 && windowParams[1].GetType() == typeof(int))
                {
                    storeType = (int)windowParams[1];
                }
                win.set("STORE_TYPE", storeType);
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "WelfareWindow") //福利
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eFuLi))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "GuildListWindow") //公会列表
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eGuild))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "MyGuildWindow")
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eGuild))
                {
                    return null;
                }
                // Besides the function gate, the player must be in a guild; otherwise a top
                // message asks to join one and null is returned.
                if(!CharacterGameData.Self.mRoleGuildData.HaveGuild()){
                    UI.ShowTopMessage(GameCommon.Translate("请先加入公会"));
                    return null;
                }
                int pageType = 0;
                if (windowParams.Length > 1 && windowParams[1].GetType() == typeof(int))
                {
                    pageType = (int)windowParams[1];
                }
                win.set("SECOND_TYPE", pageType);
                UI.DefferCall(() => { win.Open(param1); return; });
            }

            else if (winName == "VIPRechargeWindow")//充值
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eRecharge))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "RechargeRebateWindow")//额外充值返利
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eRechargeRebate))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "FirstCashWindow") //首冲奖励
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eFirstRechargedAward))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "StrongWindow")  //战力提升
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eStrong))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "DailyMissionsWindow")           //每日任务
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eDailyMission))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else if (winName == "ActivityFightBossWindow")      //一起打boss
            {
                if (!OpenFunction.FunctionMessage(eFunctionIndex.eTeamBoss))
                {
                    return null;
                }
                // Page 2 of the team-boss window also needs eFightBossHero unlocked.
                if (param1.GetType() == typeof(int) && (int)param1 == 2 && !OpenFunction.FunctionMessage(eFunctionIndex.eFightBossHero))
                {
                    return null;
                }
                UI.DefferCall(() => { win.Open(param1); return; });
            }
            else
            {
                // Any other named window opens with param1 and no function check.
                UI.DefferCall(() => { win.Open(param1); return; });
            }
        }
        return win;
    }

    /// <summary>
    /// 取得[min, max)内的一个随机数
    /// </summary>
    public static int GenerateRandomNum(int min, int max)
    {
        // UnityEngine.Random.Range with int arguments excludes max, so (1, 4) returns 1, 2 or 3;
        // when min equals max it returns min.
        int result = UnityEngine.Random.Range(min, max);
        return result;
    }
    //点击头像后弹出列表界面
    public static tWindow OpenClickHeadPopupListWindow(PlayerBasicInfo clickPlayerData, Vector3 clickWorldPos)
    {
        // The popup gets the clicked player's info as its open parameter and is then placed at the
        // click's world position; if opening fails, null is returned.
        ClickHeadPopupListWindow mCHPLW = UI.OpenWindow("ClickHeadPopupListWindow", clickPlayerData) as ClickHeadPopupListWindow;
        if (mCHPLW != null)
        {
            mCHPLW.SetPosition(clickWorldPos);
        }
        return mCHPLW;
    }

    /// <summary>
    /// Restarts a TweenScale on a fresh linear 0-to-1 curve with the given keys added; a null tween
    /// is ignored.
    /// </summary>
    public static void PlayTweenScale(TweenScale ts, float duration, Vector3 from, Vector3 to, List<Keyframe> keys)
    {
        if (ts != null)
        {
            // A new curve is assigned on each call, so keys from earlier calls do not pile up
            // across replays.
            ts.animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            if (ts.duration != duration)
            {
                ts.duration = duration;
            }
            for (int i = 1; i <= keys.Count; i++)
            {
                ts.animationCurve.AddKey(keys[i - 1]);
                ts.animationCurve.keys[i - 1].inTangent = 1;
                ts.animationCurve.keys[i - 1].outTangent = 1;
            }
            if (ts.enabled == false)
            {
                ts.enabled = true;
            }
            // ResetToBeginning before PlayForward makes the tween replay from its start even if it
            // had already finished.
            ts.ResetToBeginning();
            ts.PlayForward();
        }
    }
    /// <summary>
    /// 分割字符串,将格式如“xxx,xxx,xxx”的字符还原成列表形式 返回一个列表形式的内容
    /// <param name="scrString">原始字符串</param>
    /// <param name="splitFlag">分割符：如：，</param>
    public static List<string> SplitToList(string scrString, string splitFlag)
    {
        // Every character of splitFlag is its own separator, so ",;" splits on either. Empty
        // entries are kept: "1,,2" gives "1", "", "2". An empty source returns null, not an empty
        // list.
        char[] splits = splitFlag.ToCharArray();
        List<string> slitList;
        if (scrString == string.Empty)
        {
            return null;
        }
        string[] spiltString = scrString.Split(splits);
        if (spiltString.Length <= 0)
        {
            return null;
        }
        slitList = new List<string>();
        foreach (string str in spiltString)
        {
            slitList.Add(str);
        }
        return slitList;
    }

    /// <summary>
    /// True when the item config's TYPE is either fragment kind; a null record is logged and gives
    /// false.
    /// </summary>
    public static bool IsFrangment(DataRecord itemRecord)
    {
        bool retValue = false;
        if (itemRecord == null)
        {
            LOG.logError("item config record is null");
            return retValue;
        }
        int eType = itemRecord.getData("TYPE").Int();
        retValue = eType == (int)ITEM_TYPE.ITEM_FRANGMENT || eType == (int)ITEM_TYPE.EQUIP_FRAGMENT;
        return retValue;
    }

    //队伍相关
    public static bool HaveThisTeamType(out DataRecord record, eTroopType type, int index)
    {
        // Finds the first TeamConfig row that matches a troop type and index and returns it
        // through record. Only stage, elite stage, eWaiZhuan, activity and guild types can match.
        record = null;
        DataRecord sceneRecord = null;
        // Stage types need the SceneConfig row for index; without it the method logs and returns
        // false before scanning.
        if (type == eTroopType.eStage || type == eTroopType.eEliteStage) {
            sceneRecord = DataCenter.mSceneConfig.GetRecord(index);
            if (sceneRecord == null)
            {
                LOG.logError("SceneConfig DataRecord is null >>> " + index);
                return false;
            }
        }
		foreach (DataRecord teamRecord in DataCenter.mTeamConfig.GetAllRecord().Values)
		{
			int teamType1 = (int)teamRecord["TYPE_1"];
			if (teamType1 == (int)type)
			{
				//关卡
				if (type == eTroopType.eStage || type == eTroopType.eEliteStage)
				{
					// Stage rows match when TYPE_2 equals the scene's ACT and the scene has
					// STAGE_ORDER 6; no other stage of an act matches. For elite stages ACT is
					// first lowered by (int)eStageType.eElite - 1, so an ACT equal to eElite's
					// value becomes 1.
					int act = (int)sceneRecord["ACT"];
                    if (type == eTroopType.eEliteStage)
                    {
                        act = act - (int)eStageType.eElite + 1;
                    }
					int stageorder = (int)sceneRecord["STAGE_ORDER"];
					int teamType2 = (int)teamRecord["TYPE_2"];
					if (teamType2 == act && stageorder == 6)
					{
						record = teamRecord;
						return true;
					}
				}
				//外传
				else if (type == eTroopType.eWaiZhuan)
				{
					int teamType2 = (int)teamRecord["TYPE_2"]; //外传类型
					if (teamType2 == index)
					{
						record = teamRecord;
						return true;
					}
				}
                else if (type == eTroopType.eActivety)
                {
                    int actIndex = (int)teamRecord["ACTIVITY_INDEX"];//活动类型 对应ID
                    if (index == actIndex)
                    {
                        record = teamRecord;
                        return true;
                    }
                }
                else if (type == eTroopType.eGuild)
                {
                    // Guild troops take the first guild-typed row with no further check.
                    record = teamRecord;
                    return true;
                }
			}
		}
		return false;
	}
    
	/// <summary>
	/// Only a troop leader changes the team. The matching TeamConfig row supplies ACTIVITY_ID and
	/// the MIN/MAX level range, and CS_ModifyTeam is sent only when that id differs from the
	/// troop's current mTroopIndex. The current auto-accept setting is sent unchanged as 1 or 0.
	/// </summary>
	public static void ModifyTeam(int index, eTroopType eType = eTroopType.eActivety)
	{
		//队长修改组队参数
		if (CharacterGameData.Self.mRoleTroopData.HaveTroop() && CharacterGameData.Self.mRoleTroopData.mbIsLeader)
		{
			DataRecord cfgRecord;
		    if (HaveThisTeamType(out cfgRecord, eType, index))
			{
				int activityID = (int)cfgRecord["ACTIVITY_ID"];
				int curType = CharacterGameData.Self.mRoleTroopData.mTroopData.mTroopIndex;
				if (activityID != curType)
				{
					bool autoAccept = CharacterGameData.Self.mRoleTroopData.mTroopData.mbAutoAccept;
					int min = (int)cfgRecord["MIN"];
					int max = (int)cfgRecord["MAX"];
					tEvent even = Net.StartEvent("CS_ModifyTeam");
					even.set("TEAM_TYPE", activityID);
					even.set("AUTO_APPLY", autoAccept ? 1 : 0);
					even.set("LEVEL_MIN", min);
					even.set("LEVEL_MAX", max);
					even.Start();
				}
			}
		}
    }

	//工具
	public static void SetSpriteColor(GameObject parent, string spriteName, Color color)
	{
		// Name-based sprite colour setter; a missing sprite is logged and left alone.
		UISprite sprite = GameCommon.FindComponent<UISprite>(parent, spriteName);
		if (sprite == null)
		{
			Logic.LOG.logError(string.Format("not exist sprite of named {0}", spriteName));
			return ;
		}
		sprite.color = color;
	}
    /// <summary>
    /// Sets a label's colour and, as a side effect, its effect style. The exact gray
    /// (125,125,125)/255 with alpha 1 clears the effect; any other colour picks an effect from the
    /// label's own name.
    /// </summary>
    public static void SetLabelColor(GameObject parent, string labelName, Color color)
    {
        UILabel label = GameCommon.FindComponent<UILabel>(parent, labelName);
        if (label == null)
        {
            Logic.LOG.logError(string.Format("not exist label of named {0}", labelName));
            return;
        }
        label.color = color;
        if (color == new Color(125 / 255.0f, 125 / 255.0f, 125 / 255.0f, 1))
            label.effectStyle = UILabel.Effect.None;
        else
        {
            // The checks run in sequence, so a name containing "outline8" first matches "outline"
            // and then ends on Outline8. A name with none of the substrings keeps its current
            // effect.
            if (labelName.Contains("shadow"))
                label.effectStyle = UILabel.Effect.Shadow;
            if (labelName.Contains("outline"))
                label.effectStyle = UILabel.Effect.Outline;
            if (labelName.Contains("outline8"))
                label.effectStyle = UILabel.Effect.Outline8;
        }
    }
	/// <summary>
	/// Linear scan of the Shop table that returns the first SHOP_NAME whose SHOP_ID equals shopid.
	/// Non-positive ids or no match give an empty string.
	/// </summary>
	public static string GetShopNameByID(int shopid)
	{
		if (shopid <= 0)
		{
			return string.Empty;
		}
		foreach (DataRecord record in DataCenter.mShop.GetAllRecord().Values)
		{
			if (record == null)
				continue;
			int id = record["SHOP_ID"].Int();
			if (id == shopid)
			{
				Data ele = record["SHOP_NAME"];
				return ele.String();
			}
		}
		return string.Empty;
	}

    /// <summary>
    /// Finds a Collider2D by object name under parent and toggles it; a missing collider is logged.
    /// </summary>
    public static void SetColliderEnable(GameObject parent, string colliderName, bool enable)
    {
        Collider2D collider = GameCommon.FindComponent<Collider2D>(parent, colliderName);
        if (collider == null)
        {
            LOG.logError(string.Format("can not find component collider at >>> {0}", colliderName));
            return;
        }
        collider.enabled = enable;
    }

    //找到物体obj下的所有T类型的组件(含子孙).
    public static IEnumerable<T> FindComponentsInChildren<T>(GameObject obj) where T : Component
    {
        // Lazy depth-first walk below obj, which is itself excluded. Each child yields its first T
        // and then that child's descendants before the next sibling. Iterating a transform
        // includes inactive children, and because this is an iterator, the null check and its log
        // run only once enumeration starts.
        if (obj == null)
        {
            LOG.logError("parent obj is null but you want find his child");
            yield break;
        }
        foreach (Transform trans in obj.transform)
        {
            T t = trans.gameObject.GetComponent<T>();
            if (t != null)
            {
                yield return t;
            }
            foreach (T variable in FindComponentsInChildren<T>(trans.gameObject))
            {
                yield return variable;
            }
        }
    }

    //设置ButtonHelper
    public static void EnableButtonByHelper(GameObject parent, bool enable, bool setGrayOnly)
    {
        // The helper is looked for on parent first, then among its children. Enabling always fully
        // enables; disabling either fully disables or, with setGrayOnly, only grays through
        // SetGray(true).
        ButtonHelper helper = parent.GetComponent<ButtonHelper>();
        if (helper == null)
        {
            helper = parent.GetComponentInChildren<ButtonHelper>();
        }
        if (helper != null)
        {
            if (enable)
            {
                helper.Enable(enable);
            }
            else
            {
                if (!setGrayOnly)
                {
                    helper.Enable(enable);
                }
                else 
                {
                    helper.SetGray(!enable);
                }
            }
        }
    }

    /// <summary>
    /// 验证资源是否充足
    /// </summary>
    /// <param name="itemIndex">资源index</param>
    /// <param name="needCount">需要数量</param>
    /// <param name="showError">弹窗消息</param>
    public static bool EnoughResource(RESOURCE_TYPE resourceType, int itemIndex, int needCount, bool showError = false)
    {
        // Compares the live count from GetResourceLastCount with needCount; types that report -1
        // are never enough for a positive need. With showError and a shortfall, the resource name
        // fills the translated "{0}不足" message shown at the top; an unnamed resource shows
        // nothing.
        int count = GetResourceLastCount(resourceType, itemIndex);
        bool enough = count >= needCount;
        if (showError && !enough)
        {
            string message = string.Empty;
            string name = GetResourceName((int)resourceType, itemIndex);
            if (!string.IsNullOrEmpty(name))
            {
                message = string.Format(GameCommon.Translate("{0}不足"), name);
            }
            if (!string.IsNullOrEmpty(message))
            {
                UI.ShowTopMessage(message);
            }
        }
        return enough;
    }

    /// <summary>
    /// 返回资源的剩余数量, 数量可能改变 尽量不要缓存 .枚举RESOURCE_TYPE其实是int
    /// </summary>
    public static int GetResourceLastCount(int resType, int itemIndex)
    {
        // Int overload that casts to RESOURCE_TYPE.
        return GetResourceLastCount((RESOURCE_TYPE)resType, itemIndex);
    }

    /// <summary>
    /// Reads a live count from CharacterGameData.Self, and -1 means the type has no count here:
    /// NONE, EXP, FLOWER, PET and any unlisted type. Items and equipment are counted by config
    /// index.
    /// </summary>
    public static int GetResourceLastCount(RESOURCE_TYPE resType, int itemIndex)
    {
        int result = -1;
        switch (resType)
        {
            case RESOURCE_TYPE.RESOURCE_NONE:
                break;
            case RESOURCE_TYPE.RESOURCE_DIAMOND:
                result = CharacterGameData.Self.mRoleBaseData.mDiamond;
                break;
            case RESOURCE_TYPE.RESOURCE_GOLD:
                result = CharacterGameData.Self.mRoleBaseData.mGold;
                break;
            case RESOURCE_TYPE.RESOURCE_POWER:
                result = CharacterGameData.Self.mPhysicalPower.GetNowPower();
                break;
            case RESOURCE_TYPE.RESOURCE_FRIEND_POINT:
                result = CharacterGameData.Self.mRoleBaseData.mFriendlyPoint;
                break;
            case RESOURCE_TYPE.RESOURCE_ITEM:
                result = CharacterGameData.Self.mRoleItemData.GetItemCountByID(itemIndex);
                break;
            case RESOURCE_TYPE.RESOURCE_EQUIP:
                result = CharacterGameData.Self.mRoleEquipData.GetEquipCountByIndex(itemIndex);
                break;
            case RESOURCE_TYPE.RESOURCE_GEM_FORGE_POINT:
                result = CharacterGameData.Self.mRoleBaseData.mForgePoint;
                break;
            case RESOURCE_TYPE.RESOURCE_SKILL_POINT:
                result = CharacterGameData.Self.mRoleBaseData.mSkillPoint;
                break;
            case RESOURCE_TYPE.RESOURCE_PRESTIGE_POINT:
                result = CharacterGameData.Self.mRoleBaseData.mTalentPoint;
                break;
            case RESOURCE_TYPE.RESOURCE_EXP:
                break;
            case RESOURCE_TYPE.RESOURCE_FLOWER:
                break;
            case RESOURCE_TYPE.RESOURCE_PET:
                break;
            case RESOURCE_TYPE.RESOURCE_HORNOR:
                result = CharacterGameData.Self.mRoleBaseData.mHornorPoint;
                break;
            case RESOURCE_TYPE.RESOURCE_GUILD_DONATE_PONT:
                result = CharacterGameData.Self.mRoleBaseData.mGuildTotalContribution;
                break;
            case RESOURCE_TYPE.RESOURCE_GUILD_FUNDS:
                // Guild funds read mCapitalCount, cast to int, only when guild data exists;
                // otherwise -1 remains.
                if (CharacterGameData.Self.mRoleGuildData != null)
                    result = (int)CharacterGameData.Self.mRoleGuildData.mCapitalCount;
                break;
            default: break;
        }
        return result;
    }

    /// <summary>
    /// Description text by resource kind. Items and equipment use their own config's INTRO keyed by
    /// resIndex; every other type uses ResourceConfig keyed by the type number and ignores
    /// resIndex. Missing rows give an empty string.
    /// </summary>
    public static string GetResDescribe(int resIndex, int resType)
    {
        string describe = string.Empty;
        RESOURCE_TYPE eResType = (RESOURCE_TYPE)resType;
        //EquipConfig,ItemConfig,ResourceConfig
        if (eResType == RESOURCE_TYPE.RESOURCE_ITEM)
        {
            DataRecord record = DataCenter.mItemConfig.GetRecord(resIndex);
            if (record != null)
            {
                describe = (string)record["INTRO"];
            }
        } 
        else if (eResType == RESOURCE_TYPE.RESOURCE_EQUIP)
        {
            DataRecord record = DataCenter.mEquipConfig.GetRecord(resIndex);
            if (record != null)
            {
                describe = (string)record["INTRO"];
            }
        } 
        else 
        {
            DataRecord record = DataCenter.mResourceConfig.GetRecord(resType);
            if (record != null)
            {
                describe = (string)record["INTRO"];
            }
        }
        return describe;
    }

    /// <summary>
    /// Int overload. The default count of -1 makes every count-based type come out as
    /// QualityConst.WHITE.
    /// </summary>
    public static int GetResourceQuality(int resourceType, int index, int count = -1)
    {
        return GetResourceQuality((RESOURCE_TYPE)resourceType, index, count);
    }

    /// <summary>
    /// Quality of a resource, used for frames and colours. Items, equipment and pets read QUALITY
    /// from config, while currencies and points derive it from count, so larger stacks map to
    /// higher quality. Unlisted types keep 1.
    /// </summary>
    public static int GetResourceQuality(RESOURCE_TYPE resourceType, int index, int count = -1)
    {
        int quality = 1;//钻石、金币、体力、友情点 在表里没有均默认1
        switch (resourceType)
        {
            case RESOURCE_TYPE.RESOURCE_NONE: 
                break;
            case RESOURCE_TYPE.RESOURCE_DIAMOND:
				// Diamonds: 0 or less is white, 1–99 purple, 100 or more orange; e.g. 50 gives
				// purple.
				if (count <= 0)
				{
					quality = QualityConst.WHITE;
				}
				else if (count < 100)
				{
					quality = QualityConst.PURPLE;
				}
				else
				{
					quality = QualityConst.ORANGE;
				}
                break;
            case RESOURCE_TYPE.RESOURCE_GOLD:
                if (count <= 0)
                {
                    quality = QualityConst.WHITE;
                }
                else if (count <= 4999)
                {
                    quality = QualityConst.GREEN;
                }
                else if (count <= 4999)
                {
                    quality = QualityConst.BLUE;
                }
                else if (count <= 49999)
                {
                    quality = QualityConst.PURPLE;
                }
                else 
                {
                    quality = QualityConst.ORANGE;
                }
                break;
            case RESOURCE_TYPE.RESOURCE_POWER:
                if (count <= 0)
                {
                    quality = QualityConst.WHITE;
                }
                else if (count <= 4999)
                {
                    quality = QualityConst.GREEN;
                }
                else if (count <= 4999)
                {
                    quality = QualityConst.BLUE;
                }
                else if (count <= 49999)
                {
                    quality = QualityConst.PURPLE;
                }
                else 
                {
                    quality = QualityConst.ORANGE;
                }
                break;
            case RESOURCE_TYPE.RESOURCE_FRIEND_POINT:
                // Friend points: 1–19 blue, 20–49 purple, 50 or more orange.
                if (count <= 0)
                {
                    quality = QualityConst.WHITE;
                }
                else if (count <= 19)
                {
                    quality = QualityConst.BLUE;
                }
                else if (count <= 49)
                {
                    quality = QualityConst.PURPLE;
                }
                else 
                {
                    quality = QualityConst.ORANGE;
                }
                break;
            case RESOURCE_TYPE.RESOURCE_ITEM: 
                quality = (int)DataCenter.mItemConfig.GetData(index, "QUALITY");
                break;
            case RESOURCE_TYPE.RESOURCE_EQUIP:
                quality = (int)DataCenter.mEquipConfig.GetData(index, "QUALITY");
                break;
            case RESOURCE_TYPE.RESOURCE_GEM_FORGE_POINT:
                {
                    // Forge points are white up to 99, the default -1 included; 100–199 green,
                    // 200–499 blue, 500–999 purple, 1000 or more orange.
                    if (count <= 99)
                    {
                        quality = QualityConst.WHITE;
                    }
                    else if (count <= 199)
                    {
                        quality = QualityConst.GREEN;
                    }
                    else if (count <= 499)
                    {
                        quality = QualityConst.BLUE;
                    }
                    else if (count <= 999)
                    {
                        quality = QualityConst.PURPLE;
                    }
                    else
                    {
                        quality = QualityConst.ORANGE;
                    }
                    break;
                }
            case RESOURCE_TYPE.RESOURCE_SKILL_POINT: 
                {
                    // Skill points: 1–4 purple, 5 or more orange.
                    if (count <= 0)
                    {
                        quality = QualityConst.WHITE;
                    }
                    else if (count <= 4)
                    {
                        quality = QualityConst.PURPLE;
                    }
                    else 
                    {
                        quality = QualityConst.ORANGE;
                    }
                    break;
                }
            case RESOURCE_TYPE.RESOURCE_PRESTIGE_POINT:
                {
                    // Prestige points: 1–99 purple, 100 or more orange.
                    if (count <= 0)
                    {
                        quality = QualityConst.WHITE;
                    }
                    else if (count <= 99)
                    {
                        quality = QualityConst.PURPLE;
                    }
                    else 
                    {
                        quality = QualityConst.ORANGE;
                    }
                    break;
                }
            case RESOURCE_TYPE.RESOURCE_EXP:
                {
                    // Experience: 1–199 blue, 200–999 purple, 1000 or more orange.
                    if (count <= 0)
                    {
                        quality = QualityConst.WHITE;
                    }
                    else if (count <= 199)
                    {
                        quality = QualityConst.BLUE;
                    }
                    else if (count <= 999)
                    {
                        quality = QualityConst.PURPLE;
                    }
                    else 
                    {
                        quality = QualityConst.ORANGE;
                    }
                    break;
                }
            case RESOURCE_TYPE.RESOURCE_FLOWER: break;
            case RESOURCE_TYPE.RESOURCE_PET: 
                {
                    // Pets take QUALITY from PetEvolve keyed by index, the same table that
                    // supplies pet face icons.
                    quality = (int)DataCenter.mPetEvolve.GetData(index, "QUALITY");
                    break;
                }
            case RESOURCE_TYPE.RESOURCE_HORNOR:
                {
                    // Honour: up to 20 white, 21–50 green, 51–100 blue, 101–200 purple, above 200
                    // orange.
                    if (count <= 20)
                    {
                        quality = QualityConst.WHITE;
                    }
                    else if (count <= 50)
                    {
                        quality = QualityConst.GREEN;
                    }
                    else if (count <= 100)
                    {
                        quality = QualityConst.BLUE;
                    }
                    else if (count <= 200)
                    {
                        quality = QualityConst.PURPLE;
                    }
                    else
                    {
                        quality = QualityConst.ORANGE;
                    }
                    break;
                }
        }
        // Raises any result of 0 or below, such as a configured QUALITY of 0, to
        // QualityConst.WHITE.
        if (quality <= 0)
        {
            quality = QualityConst.WHITE;
        }
        return quality;
    }

    public static bool IsFrangment(int resType, int index)
    {
        return IsFrangment((RESOURCE_TYPE)resType, index);
    }
    /// <summary>
    /// Only items can count as fragments here; equipment and every other type return false.
    /// </summary>
    public static bool IsFrangment(RESOURCE_TYPE resType, int index)
    {
        bool retValue = false;
        if (resType == RESOURCE_TYPE.RESOURCE_ITEM)
        {
			int eType = DataCenter.mItemConfig.GetData(index, "TYPE").Int();
			retValue = eType == (int)ITEM_TYPE.ITEM_FRANGMENT || eType == (int)ITEM_TYPE.EQUIP_FRAGMENT;
        }
        return retValue;
    }

    /// <summary>
    /// Display name by resource kind: items and equipment read NAME from their configs, and other
    /// types read ResourceConfig keyed by the type number.
    /// </summary>
    public static string GetResourceName(int ResType, int ResIndex)
    {
        string resName = string.Empty;
        switch ((RESOURCE_TYPE)ResType)
        {
            case RESOURCE_TYPE.RESOURCE_ITEM:
                {
                    DataRecord itemRecord = DataCenter.mItemConfig.GetRecord(ResIndex);
                    if (itemRecord == null)
                    {
                        LOG.logError("ItemConfig DataRecord is null >>>" + ResIndex);
                    }
                    else
                    {
                        Data cellName = itemRecord.getData("NAME");
                        resName = cellName.String();
                    }
                    break;
                }
            case RESOURCE_TYPE.RESOURCE_EQUIP:
                {
                    DataRecord equipConfig = DataCenter.mEquipConfig.GetRecord(ResIndex);
                    if (equipConfig == null)
                    {
                        LOG.logError("EquipConfig DataRecord is null >>>" + ResIndex);
                    }
                    else
                    {
                        Data cellName = equipConfig.getData("NAME");
                        resName = cellName.String();
                    }
                    break;
                }
            case RESOURCE_TYPE.RESOURCE_PET:
                {
                    DataRecord petRecord = DataCenter.mPetConfig.GetRecord(ResIndex);
                    if (petRecord == null)
                    {
                        // A pet index with no PetConfig row is retried divided by 100, so 10203
                        // falls back to row 102.
                        petRecord = DataCenter.mPetConfig.GetRecord(ResIndex / 100);
                    }
                    if (petRecord == null)
                    {
                        LOG.logError("PetConfig DataRecord is null >>>" + ResIndex);
                    }
                    else
                    {
                        Data cellName = petRecord.getData("NAME");
                        resName = cellName.String();
                    }
                    break;
                }
            default:
                {
                    DataRecord resRecord = DataCenter.mResourceConfig.GetRecord(ResType);
                    if (resRecord == null)
                    {
                        LOG.logError("ResourceConfig DataRecord is null >>>" + ResType);
                    }
                    else
                    {
                        resName = resRecord.getData("NAME").String();
                    }
                    break;
                }
        }
        return resName;
    }

    public static void GetResourceAtlasAndSprite(int resType, int resIndex, out string atlasName, out string spriteName)
    {
        GetResourceAtlasAndSprite((RESOURCE_TYPE)resType, resIndex, out atlasName, out spriteName);
    }
    /// <summary>
    /// Outputs are set to empty first, so a failed lookup still leaves both defined. Pets take
    /// FACE_ATLAS and FACE_ID from PetEvolve, items and equipment the ATLAS and ICON columns of
    /// their configs, and unlisted types use ResourceConfig keyed by the type number.
    /// </summary>
    public static void GetResourceAtlasAndSprite(RESOURCE_TYPE resType, int resIndex, out string atlasName, out string spriteName)
    {
        //resource config 在表里没有与之对应的item和equi, 需要另外取值
        atlasName = string.Empty;
        spriteName = string.Empty;
        switch (resType)
        {
            case RESOURCE_TYPE.RESOURCE_ITEM:
                {
                    DataRecord itemRecord = DataCenter.mItemConfig.GetRecord(resIndex);
                    if (itemRecord == null)
                    {
                        LOG.logError("ItemConfig DataRecord is null >>>" + resIndex);
                    }
                    else
                    {
                        atlasName = (string)itemRecord["ATLAS"];
                        spriteName = (string)itemRecord["ICON"];
                    }
                    break;
                }
            case RESOURCE_TYPE.RESOURCE_EQUIP:
                {
                    DataRecord equipRecord = DataCenter.mEquipConfig.GetRecord(resIndex);
                    if (equipRecord == null)
                    {
                        LOG.logError("EquipConfig DataRecord is null >>>" + resIndex);
                    }
                    else
                    {
                        atlasName = (string)equipRecord["ATLAS"];
                        spriteName = (string)equipRecord["ICON"];
                    }
                    break;
                }
            case RESOURCE_TYPE.RESOURCE_PET:
                {
                    DataRecord petRecord = DataCenter.mPetEvolve.GetRecord(resIndex);
                    if (petRecord == null)
                    {
                        LOG.logError("PetEvolve DataRecord is null >>>" + resIndex);
                    }
                    else
                    { 
                        atlasName = (string)petRecord["FACE_ATLAS"];
                        spriteName = (string)petRecord["FACE_ID"];
                    }
                    break;
                }
            default:
                {
                    DataRecord resRecord = DataCenter.mResourceConfig.GetRecord((int)resType);
                    if (resRecord == null)
                    {
                        LOG.logError("ResourceConfig DataRecord is null >>>" + resType);
                    }
                    else
                    {                      
                        atlasName = (string)resRecord["ATLAS"];
                        spriteName = (string)resRecord["ICON"];
                    }
                    break;
                }
        }        
    }

    public static void GetFrameAtlasAndSprite(int quality, out string atlasName, out string spriteName, bool isFrangment = false)
    {
        GetFrameAtlasAndSprite((QUALITY_TYPE)quality, out atlasName, out spriteName, isFrangment);
    }

    /// <summary>
    /// All frames live in "ReuseCommonAtlas", and each of the seven qualities maps to one normal
    /// frame sprite and one fragment frame sprite. A quality outside these leaves spriteName empty.
    /// </summary>
    public static void GetFrameAtlasAndSprite(QUALITY_TYPE quality, out string atlasName, out string spriteName, bool isFrangment = false)
    {
        spriteName = string.Empty;
        atlasName = "ReuseCommonAtlas";
        switch (quality)
        {
            case QUALITY_TYPE.WHITE:
                spriteName = isFrangment ? "P3_wpk_6" : "P3_wpk_1"; break;
            case QUALITY_TYPE.GREEN:
                spriteName = isFrangment ? "P3_wpk_7" : "P3_wpk_2"; break;
            case QUALITY_TYPE.BLUE:
                spriteName = isFrangment ? "P3_wpk_8" : "P3_wpk_3"; break;
            case QUALITY_TYPE.PURPLE:
                spriteName = isFrangment ? "P3_wpk_9" : "P3_wpk_4"; break;
            case QUALITY_TYPE.PURPLE_PLUS:
                spriteName = isFrangment ? "P3_wpk_15" : "P3_wpk_13"; break;
            case QUALITY_TYPE.ORANGE:
                spriteName = isFrangment ? "P3_wpk_10" : "P3_wpk_5"; break;
            case QUALITY_TYPE.ORANGE_PLUS:
                spriteName = isFrangment ? "P3_wpk_16" : "P3_wpk_14"; break;
        }
    }

    public static void GetFrameBgAtlasAndSprite(int quality, out string atlasName, out string spriteName)
    {
        GetFrameBgAtlasAndSprite((QUALITY_TYPE)quality, out atlasName, out spriteName);
    }
    /// <summary>
    /// Background sprites for quality frames; each plus grade shares its base grade's background.
    /// Unlisted qualities leave spriteName empty.
    /// </summary>
    public static void GetFrameBgAtlasAndSprite(QUALITY_TYPE quality, out string atlasName, out string spriteName)
    {
        spriteName = string.Empty;
        atlasName = "ReuseCommonAtlas";
        switch (quality)
        {
            case QUALITY_TYPE.WHITE:        spriteName = "kuang_001"; break;
            case QUALITY_TYPE.GREEN:        spriteName = "kuang_008"; break;
            case QUALITY_TYPE.BLUE:         spriteName = "kuang_010"; break;
            case QUALITY_TYPE.PURPLE:
            case QUALITY_TYPE.PURPLE_PLUS:  spriteName = "kuang_012"; break;
            case QUALITY_TYPE.ORANGE:
            case QUALITY_TYPE.ORANGE_PLUS:  spriteName = "kuang_014"; break;
        }
    }
    
    //默认没有品质的显示白色
    public static string GetResourceQualityNameAndColor(int quality)
    {
        return GetResourceQualityNameAndColor((QUALITY_TYPE)quality);
    }

    /// <summary>
    /// Builds a colour-tagged grade label. "{0:X6}" writes the colour as six upper-case hex digits
    /// in brackets, so GREEN starts with "[73FF0A]" and WHITE's 0xe6d7eb prints as "E6D7EB". The
    /// initial colorHex is used only inside the cases, so an unknown quality returns an empty
    /// string.
    /// </summary>
    public static string GetResourceQualityNameAndColor(QUALITY_TYPE quality)
    {
        string qualityName = string.Empty;
        int colorHex = 0xffffff;
        switch (quality)
        {
            case QUALITY_TYPE.WHITE:
                {
                    colorHex = 0xe6d7eb;
                    qualityName = string.Format(GameCommon.Translate("[{0:X6}]7品"), colorHex);
                    break;
                }
            case QUALITY_TYPE.GREEN:
                {
                    colorHex = 0x73FF0A;
                    qualityName = string.Format(GameCommon.Translate("[{0:X6}]10品"), colorHex);
                    break;
                }
            case QUALITY_TYPE.BLUE:
                {
                    colorHex = 0x23AAFF;
                    qualityName = string.Format(GameCommon.Translate("[{0:X6}]13品"), colorHex);
                    break;
                }
            case QUALITY_TYPE.PURPLE:
                {
                    colorHex = 0xEB3CFA;
                    qualityName = string.Format(GameCommon.Translate("[{0:X6}]15品"), colorHex);
                    break;
                }
            case QUALITY_TYPE.PURPLE_PLUS:
                {
                    colorHex = 0xEB3CFA;
                    qualityName = string.Format(GameCommon.Translate("[{0:X6}]17品"), colorHex);
                    break;
                }
            case QUALITY_TYPE.ORANGE:
                {
                    colorHex = 0xFF503C;
                    qualityName = string.Format(GameCommon.Translate("[{0:X6}]20品"), colorHex);
                    break;
                }
            case QUALITY_TYPE.ORANGE_PLUS:
                {
                    colorHex = 0xFF503C;
                    qualityName = string.Format(GameCommon.Translate("[{0:X6}]22品"), colorHex);
                    break;
                }
        }
        return qualityName;
    }

    public static void SetResSprite(GameObject parentObj, string resSpriteName, RESOURCE_TYPE eResType, int resIndex = 0)
    {
        SetResSprite(parentObj, resSpriteName, (int)eResType, resIndex);
    }

    public static void SetResSprite(GameObject parentObj, string resSpriteName, int resType, int resIndex = 0)
    {
        // Looks the sprite object up by name under parentObj; when it is missing, the miss is
        // logged and nothing is set.
        GameObject resSprite = GameCommon.FindObject(parentObj, resSpriteName);
        if (resSprite == null)
        {
            Logic.LOG.logError(string.Format("not find sprite >>>{0} .in parent {1}", resSpriteName, parentObj.name));
            return;
        }
        SetResSprite(resSprite, resType, resIndex);
    }
		
    public static void SetResSprite(GameObject resSprite, RESOURCE_TYPE eResType, int resIndex)
    {
        SetResSprite(resSprite, (int)eResType, resIndex);
    }

    /// <summary>
    /// Final overload: resolves atlas and sprite names through GetResourceAtlasAndSprite and hands
    /// them to GameCommon.SetSprite, so a failed lookup passes empty names.
    /// </summary>
    public static void SetResSprite(GameObject resSprite, int resType, int resIndex)
    {
        string atlasName = string.Empty;
        string spriteName = string.Empty;
        GetResourceAtlasAndSprite(resType, resIndex, out atlasName, out spriteName);
        GameCommon.SetSprite(resSprite, atlasName, spriteName);
    }
		
    public static void SetResFrameSprite(GameObject parentObj, string resFrameName, RESOURCE_TYPE eResType, int resIndex, int resCount = -1)
    {
        SetResFrameSprite(parentObj, resFrameName, (int)eResType, resIndex, resCount);
    }
    /// <summary>
    /// The frame depends on quality (from config or count) and on whether the resource is a
    /// fragment item; both are derived here, so callers give only type, index and count.
    /// </summary>
    public static void SetResFrameSprite(GameObject parentObj, string resFrameName, int resType, int resIndex, int resCount = -1)
    {
        GameObject resFrame = GameCommon.FindObject(parentObj, resFrameName);
        if (resFrame != null)
        {
            int quality = GetResourceQuality(resType, resIndex, resCount);
            bool isFrangment = IsFrangment(resType, resIndex);
            SetResFrameSpriteWithQuality(resFrame, quality, isFrangment);
        }
        else
        {
            LOG.logError(string.Format("not find sprite >>>{0} .in parent {1}", resFrameName, parentObj.name));
        }
    }

    public static void SetResFrameSpriteWithQuality(GameObject parentObj, string resFrameName, int quality, bool isFrangment = false)
    {
        GameObject resFrame = GameCommon.FindObject(parentObj, resFrameName);
        if (resFrame != null)
        {
            SetResFrameSpriteWithQuality(resFrame, quality, isFrangment);
        }
        else
        {
            LOG.logError(string.Format("not find sprite >>>{0} .in parent {1}", resFrameName, parentObj.name));
        }
    }
    public static void SetResFrameSpriteWithQuality(GameObject resFrame, int quality, bool isFrangment = false)
    {
        // Non-positive qualities become 1 before the frame is picked.
        if(quality <= 0)
        {
            quality = 1;
        }
        string atlasName = string.Empty;
        string spriteName = string.Empty;
        GetFrameAtlasAndSprite(quality, out atlasName, out spriteName, isFrangment);
        UISprite frameSprite = resFrame.GetComponent<UISprite>();
        //道具和材料的大小比较统一
        if ( frameSprite != null && frameSprite.width >= 80 && frameSprite.height >= 80)
        {
            frameSprite.width = 90;
            frameSprite.height = 90;
        }
        GameCommon.SetSprite(resFrame, atlasName, spriteName);
    }
		
    public static void SetResFrameBgSprite(GameObject parentObj, string resFrameBgName, int resType, int resIndex, int resCount = -1)
    {
        GameObject resFrameBg = GameCommon.FindObject(parentObj, resFrameBgName);
        if (resFrameBg == null)
        {
            Logic.LOG.logError(string.Format("not find sprite >>>{0} .in parent {1}", resFrameBgName, parentObj.name));
            return;
        }
        SetResFrameBgSprite(resFrameBg, resType, resIndex, resCount);
    }
    /// <summary>
    /// Background version of the frame setter: quality from type, index and count, then the
    /// matching background sprite.
    /// </summary>
    public static void SetResFrameBgSprite(GameObject resFrameBg, int resType, int resIndex, int resCount = -1)
    {
        int quality = GetResourceQuality(resType, resIndex, resCount);
        SetResFrameBgSpriteWithQuality(resFrameBg, quality);
    }
    public static void SetResFrameBgSpriteWithQuality(GameObject resFrameBg, int quality)
    {
        if (quality <= 0)
        {
            quality = 1;
        }
        string atlasName = string.Empty;
        string spriteName = string.Empty;
        GetFrameBgAtlasAndSprite(quality, out atlasName, out spriteName);
        GameCommon.SetSprite(resFrameBg, atlasName, spriteName);
    }
		
    public static void SetResName(GameObject parentObj, string resLabelName, RESOURCE_TYPE eResType, int resIndex, int resCount = -1)
    {
        SetResName(parentObj, resLabelName, (int)eResType, resIndex, resCount);
    }
    public static void SetResName(GameObject parentObj, string resLabelName, int resType, int resIndex, int resCount = -1)
    {
        UILabel resLabel = GameCommon.FindComponent<UILabel>(parentObj, resLabelName);
        if (resLabel != null)
        {
            SetResName(resLabel, resType, resIndex, resCount);
        }
        else
        {
            LOG.logError(string.Format("can not find label :{0}", resLabelName));
        }
    }

    public static void SetResName(UILabel resLabel, RESOURCE_TYPE eResType, int resIndex, int resCount = -1)
    {
        SetResName(resLabel, (int)eResType, resIndex, resCount);
    }

    /// <summary>
    /// The text comes from GetResourceName and the colour from GetResourceQuality, so a count-based
    /// resource changes colour with its count.
    /// </summary>
    public static void SetResName(UILabel resLabel, int resType, int resIndex, int resCount = -1)
    {
        string resName = GetResourceName(resType, resIndex);
        int quality = GetResourceQuality(resType, resIndex, resCount);
        SetLabelWithQuality(resLabel, resName, quality);
    }

    public static void SetLabelWithQuality(GameObject parentObj, string labelName, string name, int quality)
    {
        // Name-based wrapper; a missing label is logged with the parent and label names.
        UILabel nameLabel = GameCommon.FindComponent<UILabel>(parentObj, labelName);
        if (nameLabel != null)
        {
            SetLabelWithQuality(nameLabel, name, quality);
        }
        else
        {
            Logic.LOG.logError( string.Format("nameLabel is null >>> {0}/{1}", parentObj, labelName));
        }
    }

    /// <summary>
    /// Prefixes the text with the quality colour string and applies a black outline. The outline
    /// distance is the inverse of the label's x scale, so a label scaled by 0.5 gets distance 2 and
    /// keeps the same outline thickness on screen.
    /// </summary>
    public static void SetLabelWithQuality(UILabel label, string text, int qualityType)
    {
        if (label != null)
        {
            label.text = GetStrColorByQuality((QUALITY_TYPE)qualityType) + text;
            label.effectStyle = UILabel.Effect.Outline;
            label.effectColor = Color.black;

            float scaleNum = label.transform.localScale.x;
            float scaleNumReciprocal = 1.0f/scaleNum;

            label.effectDistance = Vector2.one * scaleNumReciprocal;
        }
        else
        {
            Logic.LOG.logError("label is null");
        }
    }
    public static string GetStrColorByQuality(int type)
    {
        return GetStrColorByQuality((QUALITY_TYPE)type);
    }

    public static string GetStrColorByQuality(QUALITY_TYPE qualityType)
    {
        // White and any unlisted quality use (230,215,235), and each plus grade shares its base
        // grade's colour.
        string colorStr = GameCommon.GetStrColorByRGB(230, 215, 235);//QUALITY_TYPE.WHITE
        switch (qualityType)
        {
            case QUALITY_TYPE.GREEN: colorStr = GameCommon.GetStrColorByRGB(115, 255, 10); break;
            case QUALITY_TYPE.BLUE: colorStr = GameCommon.GetStrColorByRGB(35, 170, 255); break;
            case QUALITY_TYPE.PURPLE:
            case QUALITY_TYPE.PURPLE_PLUS: colorStr = GameCommon.GetStrColorByRGB(235, 60, 250); break;
            case QUALITY_TYPE.ORANGE:
            case QUALITY_TYPE.ORANGE_PLUS: colorStr = GameCommon.GetStrColorByRGB(255, 80, 60); break;
        }
        return colorStr;
    }

    public static string GetQualityName(int qualityType)
    {
        return GetQualityName((QUALITY_TYPE)qualityType);
    }

    public static string GetQualityName(QUALITY_TYPE qualityType)
    {
        //白、绿、蓝、紫、紫+、橙、橙+
        string qualityName = GameCommon.Translate("白"); //QUALITY_TYPE.WHITE;
        switch (qualityType)
        {
            case QUALITY_TYPE.BLUE: qualityName = GameCommon.Translate("蓝"); break;
            case QUALITY_TYPE.GREEN: qualityName = GameCommon.Translate("绿"); break;
            case QUALITY_TYPE.PURPLE: qualityName = GameCommon.Translate("紫"); break;
            case QUALITY_TYPE.PURPLE_PLUS: qualityName = GameCommon.Translate("紫加"); break;
            case QUALITY_TYPE.ORANGE: qualityName = GameCommon.Translate("橙"); break;
            case QUALITY_TYPE.ORANGE_PLUS: qualityName = GameCommon.Translate("橙加"); break;
        }
        return qualityName;
    }

    public static bool IsLowerQualityFashion(int quality)
    {
        // Fashion grades are compared with FASHION_ADVANCED_QUALITY from global config: below it
        // counts as low and exactly equal as high, while rare needs exact equality with
        // FASHION_RARE_QUALITY. The config is read on every call.
        int advanceQulaity = (int)DataCenter.mGlobalConfig.GetData("FASHION_ADVANCED_QUALITY", "VALUE");
        return quality < advanceQulaity;
    }

    public static bool IsHigherQualityFashion(int quality)
    {
        int advanceQulaity = (int)DataCenter.mGlobalConfig.GetData("FASHION_ADVANCED_QUALITY", "VALUE");
        return quality == advanceQulaity;
    }

    public static bool IsRareQualityFashion(int quality)
    {
        int rareQuality = (int)DataCenter.mGlobalConfig.GetData("FASHION_RARE_QUALITY", "VALUE");
        return quality == rareQuality;
    }

    /// <summary>
    /// Checked in the order low, high, rare; a quality above the advanced value that is not exactly
    /// the rare value gets an empty name.
    /// </summary>
    public static string GetFashionQualityName(int quality)
    {
        string qualityName = string.Empty;
        if (IsLowerQualityFashion(quality))
        {
            qualityName = GameCommon.Translate("低级时装");
        }
        else if (IsHigherQualityFashion(quality))
        {
            qualityName = GameCommon.Translate("高级时装");
        }
        else if (IsRareQualityFashion(quality))
        {
            qualityName = GameCommon.Translate("稀有时装");
        }
        return qualityName;
    }

    /// <summary>
    /// Same grade order as GetFashionQualityName, but returns a bracketed colour tag; an unmatched
    /// quality keeps "[ffffff]".
    /// </summary>
    public static string GetFashionQualityStrColor(int quality)
    {
        string strColor = "[ffffff]";
        if (IsLowerQualityFashion(quality))
        {
            strColor = "[beff69]";
        }
        else if (IsHigherQualityFashion(quality))
        {
            strColor = "[ff91ff]";
        }
        else if (IsRareQualityFashion(quality))
        {
            strColor = "[ffdc50]";
        }
        return strColor;
    }	

    //获取属性表中eProperty对应资源路径
    public static string GetPropertySpriteName(eProperty eType)
    {
        // Element sprite names; eNone and any unlisted element share the default.
        string path = "P3_sx_pt";
        switch (eType)
        {
            case eProperty.eNone:  path = "P3_sx_pt";break;
            case eProperty.eIce: path = "P3_sx_bing";break;
            case eProperty.eFire: path = "P3_sx_huo";break;
            case eProperty.eLight: path = "P3_sx_guang";break;
            case eProperty.eDark: path = "P3_sx_an";break;
            default: break;
        }
        return path;
    }

    //leaveTime 获取结束时间
    public static bool IsWorldBossAwary(ref long leaveTime)
    {       
        // Each WorldBoss row yields a window that starts today at its HOUR, MINUTE and SECOND and
        // lasts SETTLE_TIME seconds. If the current server time falls inside a window, the method
        // returns false and sets leaveTime to that window's end; otherwise it returns true and
        // leaves leaveTime untouched.
        DateTime currentTime = GameCommon.NowServerDateTime();
        Dictionary<long, long> startEndTimeDic = new Dictionary<long, long>();
        //<BOSS开始时间，BOSS结算结束时间>
        foreach (DataRecord record in DataCenter.mWorldBoss.GetAllRecord().Values)
        {
            if (record == null)
                continue;
            int hour = (int)record["HOUR"];
            int min = (int)record["MINUTE"];
            int sec = (int)record["SECOND"];
            // Out-of-range config values are clamped rather than rejected, e.g. HOUR 25 becomes 23
            // and MINUTE 70 becomes 59.
            hour = Mathf.Clamp(hour, 0, 23);
            min = Mathf.Clamp(min, 0, 59);
            sec = Mathf.Clamp(sec, 0, 59);
            DateTime startTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, hour, min, sec);
            long startLong = GameCommon.DateTime2TotalSeconds(startTime);
            // Each row must have a distinct start time, since Dictionary.Add throws on a repeated
            // key. Example: a 20:00:00 start with SETTLE_TIME 1800 spans 1800 seconds after that
            // start.
            startEndTimeDic.Add(startLong, startLong + (long)record["SETTLE_TIME"]);
        }

        long now = CommonParam.NowServerTime();

        bool result = true;
        foreach (KeyValuePair<long, long> kvPair in startEndTimeDic)
        {
            // Both ends are inclusive, and the first window found containing now ends the scan.
            if (now >= kvPair.Key && now <= kvPair.Value)
            {
                result = false;
                leaveTime = kvPair.Value;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Multi-key comparison for List.Sort. Keys are checked in order, and the first pair that
    /// differs decides with its own ascending flag; the last key is compared whatever its values,
    /// and no keys gives 0. Example: (level 5 vs 5) then (id 3 vs 7, ascending) returns -1.
    /// </summary>
    public static int SortList(params SortListParam[] paramLsit)
    {
        int paramNum = paramLsit.Length;
        for(int i = 0 ; i < paramNum; ++i)
        {
            if(i < paramNum - 1 )
            {
                if( paramLsit[i].mParamA == paramLsit[i].mParamB)
                {
                    continue;
                }
                else
                {
                    return SortList( paramLsit[i].mParamA , paramLsit[i].mParamB , paramLsit[i].mbAscending );
                }
            }
            else
            {
                return SortList(paramLsit[i].mParamA , paramLsit[i].mParamB , paramLsit[i].mbAscending);
            }
        }
        return 0;
    }

    /// <summary>
    /// Ascending uses a.CompareTo(b); descending swaps the operands so larger values sort first.
    /// </summary>
    public static int SortList(int a, int b, bool bAscending)
    {
        if (bAscending)
            return a.CompareTo(b);
        return b.CompareTo(a);
    }

    public static int SortList(long a, long b, bool bAscending)
    {
        if (bAscending)
            return a.CompareTo(b);
        return b.CompareTo(a);
    }

    /// <summary>
    /// Damage comparer that puts larger mHP first.
    /// </summary>
    public static int SordWorldBossDamageList(DamageInfo a, DamageInfo b)
    {
        return b.mHP.CompareTo(a.mHP);
    }

    /// <summary>
    /// Friend order: higher mOnLine value first, then higher level, then higher mID. As a static
    /// field, the delegate is created once.
    /// </summary>
    private static System.Comparison<PlayerBasicInfo> kFriendSortLst = delegate(PlayerBasicInfo x, PlayerBasicInfo y)
    {
        if (x.mOnLine == y.mOnLine)
        {
            if (x.mLevel == y.mLevel)
            {
                return y.mID.CompareTo(x.mID);
            }
            else
            {
                return y.mLevel.CompareTo(x.mLevel);
            }
        }
        else
        {
            return y.mOnLine.CompareTo(x.mOnLine);
        }
    };

        /// <summary>
        /// Sorts the list in place with kFriendSortLst; a null list is ignored.
        /// </summary>
        public static void SortPlayerList(List<PlayerBasicInfo> list)
    {
        if (list == null)
        {
            return;
        }
        list.Sort(kFriendSortLst);
    }

    /// <summary>
    /// Coroutine that rebuilds a UIWrapContent list and brings its rows back one per frame. The
    /// wrap covers real indices from 0 down to 1 - maxCount, and each index is negated for action,
    /// so maxCount 5 gives data indices 0 to 4.
    /// </summary>
    public static IEnumerator TweenWrapContent(UIWrapContent wrap, int maxCount, Action<GameObject, int> action)
    {
        // One WaitForEndOfFrame instance is reused for every wait in this coroutine.
        WaitForEndOfFrame waitToFrameEnd = new WaitForEndOfFrame();
        yield return waitToFrameEnd;

        // The wrap may be destroyed during any wait, so it is rechecked after each delay; a
        // destroyed Unity object compares equal to null.
        if (wrap == null)
        {
            yield break;
        }
        // Culling is turned off so every row stays alive while the list holds only maxCount
        // entries.
        wrap.cullContent = false;
        wrap.minIndex = 1 - maxCount;
        wrap.maxIndex = 0;
        wrap.onInitializeItem = (go, wrapIndex, realIndex) =>
        {
            // Example: realIndex -3 with maxCount 5 becomes data index 3, while realIndex 1 or -5
            // deactivates the row.
            if (-realIndex >= 0 && -realIndex < maxCount)
            {
                go.SetActiveBetter(true);
                if (action != null)
                {
                    action(go, -realIndex);
                }
            }
            else
            {
                go.SetActiveBetter(false);
            }
        };

        wrap.SortAlphabetically();

        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(wrap.gameObject);
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }

        // The x position serves as a temporary marker. Each active child moves to x = (i + 1) ×
        // 0.01 and is hidden, while inactive ones go to the origin, so after the delay a positive
        // x tells which rows to show again.
        Transform tran = wrap.transform;
        for (int i = 0; i < tran.childCount; ++i)
        {
            if (tran.GetChild(i).gameObject.activeSelf)
            {
                tran.GetChild(i).localPosition = new Vector3((1 + i) * 0.01f, 0);
                tran.GetChild(i).gameObject.SetActiveBetter(false);
            }
            else
            {
                tran.GetChild(i).localPosition = Vector3.zero;
            }
        }

        // A 0.1 second pause before any row comes back.
        yield return new WaitForSeconds(0.1f);

        if (wrap == null)
        {
            yield break;
        }
        List<Transform> childTrans = new List<Transform>();
        for (int i = 0; i < wrap.transform.childCount; ++i)
        {
            childTrans.Add(wrap.transform.GetChild(i));
        }

        // Children are re-sorted by name, and each is stacked at y = -i × itemSize; with 100-unit
        // items, row 2 sits at -200.
        childTrans.Sort(UIGrid.SortByName);

        for (int i = 0, imax = childTrans.Count; i < imax; ++i)
        {
            // Waiting for the end of a frame before each row reveals one row per frame. A row
            // whose marked x is not above 0.001 stays hidden.
            yield return waitToFrameEnd;
            Transform t = childTrans[i];
            Vector3 oldPos = t.localPosition;
            t.localPosition = new Vector3(0, -i * wrap.itemSize, 0);
            childTrans[i].gameObject.SetActiveBetter(oldPos.x > 0.001f);
        }
    }

    /// <summary>
    /// Translated names for common, elite and hero stages; other types return an empty string.
    /// </summary>
    public static string GetStageTypeName(eStageType eType)
    {
        string strType = string.Empty;
        if (eType == eStageType.eCommon)
        {
            strType = GameCommon.Translate("普通");
        }
        else if (eType == eStageType.eElite)
        {
            strType = GameCommon.Translate("精英");
        }
        else if (eType == eStageType.eHero)
        {
            strType = GameCommon.Translate("英雄");
        }
        return strType;
    }

    /// <summary>
    /// Shows awaken stars on an equip icon through a child prefab named "equip_awake_info". The
    /// prefab is loaded only when stars are needed and none is attached, and zero stars hide an
    /// existing one.
    /// </summary>
    public static void AddAwakeStar(UISprite equipIcon, int awakeStar)
    {
        if (equipIcon == null)
        {
            return;
        }
        bool active = awakeStar > 0;

        string awakeObjName = "equip_awake_info";
        GameObject awakeInfoObj = GameCommon.FindObject(equipIcon.gameObject, awakeObjName);
        if (active && awakeInfoObj == null)
        {
            awakeInfoObj = GameCommon.LoadUIPrefabs(awakeObjName, equipIcon.gameObject);
            if (awakeInfoObj != null)
            {
                awakeInfoObj.name = awakeObjName;
            }
        }
        if (awakeInfoObj == null)
        {
            return;
        }
        awakeInfoObj.SetActiveBetter(active);
        if (!active)
        {
            return;
        }

        UIGrid awakeGrid = GameCommon.FindComponent<UIGrid>(awakeInfoObj, "awake_grid");
        if (awakeGrid != null)
        {
            // Every three stars become one crown and the rest stay stars: 7 gives 2 crowns and 1
            // star, so 3 slots. MaxCount is set before the children are read, so the child list
            // must hold at least that many entries.
            int crownCount = awakeStar / 3;
            int starCount = awakeStar % 3;
            int length = crownCount + starCount;
            awakeGrid.MaxCount = length;
            List<Transform> childList = awakeGrid.GetChildList();
            for (int i = 0; i < length; ++i)
            {
                GameObject crownStarObj = childList[i].gameObject;
                // The first crownCount slots show the crown sprite and the rest the star sprite,
                // each drawn one depth above the icon.
                bool showCrown = i < crownCount;
                UISprite awakeSprite = GameCommon.FindComponent<UISprite>(crownStarObj, "crown");
                if (awakeSprite != null)
                {
                    awakeSprite.depth = equipIcon.depth + 1;
                    awakeSprite.gameObject.SetActiveBetter(showCrown);
                }
                awakeSprite = GameCommon.FindComponent<UISprite>(crownStarObj, "star");
                if (awakeSprite != null)
                {
                    awakeSprite.depth = equipIcon.depth + 1;
                    awakeSprite.gameObject.SetActiveBetter(!showCrown);
                }
            }
        }
    }

    /// <summary>
    /// 获取Comonent组件，里面包含了报错处理
    /// </summary>
    /// <typeparam name="T">组件对象</typeparam>
    /// <param name="parentObj">控件所在GameObject对象</param>
    /// <param name="targetObjName">获得名的控件对象名字</param>
    /// <param name="compont">获取的组件对象</param>
    /// <returns>组件获取成功，返回True;获取失败，返回False</returns>
    public static bool FindComponentWithLog<T>(GameObject parentObj, string targetObjName, out T compont) where T : Component
    {
        // Wraps GameCommon.FindComponent and, when nothing is found, logs the component type,
        // parent name and target name; compont is null in that case.
        compont = GameCommon.FindComponent<T>(parentObj, targetObjName);
        if (compont == null)
        {
            LOG.logError(string.Format("can not find {0} >>> {1}/{2}", typeof(T).Name, parentObj.name, targetObjName));
            return false;
        }
        return true;
    }

    //获取配置表 StringList.csv 中对象 DESCRIBE的ELE内容
    public static string GetBtnNameFromConfig(eButtonName eType)
    {
        // Button captions come from StringList's DESCRIBE keyed by the enum value; an empty entry
        // is logged but still returned.
        string resStr = (string)DataCenter.mStringList.GetData((int)eType, "DESCRIBE");
        if (string.IsNullOrEmpty(resStr))
        {
            LOG.logError("IsNullOrEmpty >>> config:StringList.csv; Index:" + (int)eType);
        }
        return resStr;
    }

    //获取配置表 StringList.csv 中对象 DESCRIBE的ELE内容
    public static string GetMessageFromConfig(eUIMessageCode eType)
    {
        // Same StringList lookup as GetBtnNameFromConfig, so an eButtonName and an eUIMessageCode
        // with the same number read the same row.
        string resStr = (string)DataCenter.mStringList.GetData((int)eType, "DESCRIBE");
        if (string.IsNullOrEmpty(resStr))
        {
            LOG.logError("IsNullOrEmpty >>> config:StringList.csv; Index:" + (int)eType);
        }
        return resStr;
    }
}
