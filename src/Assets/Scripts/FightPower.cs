/*
 * Works out a fight-power score for the local character, one category (eStrongType) at a time. The
 * public GetFightPower sums config factors over learned skills for the two skill categories. Every
 * other category goes to GetAttrValues, which builds a fresh 84-slot array and runs one Flush
 * method over the equipped items, the pets or the talents. Each Flush reads config records and
 * passes each (attribute type, value) pair to CaculateEffect, which adds it to a slot. The private
 * GetFightPower then weights each slot's value above its base by the slot's POWER.
 */
using System.Collections.Generic;
using UnityEngine;

public static class FightPower
{
	//战斗属性值 数组  key为ITEM_ATTRIBUTE表的ID值 value为累计的值
	static float[] mAttrAffectValues = new float[90];

	//计算人物基础装备属性之和
	static void EquipBaseFlush(float[] attrValues, eEquipType eType)
	{
		// Only items of the requested type count. Equip and jewelry share the main attribute and
		// EXTRA_ATTR_1..4 (j runs 1 to 4). Equip also adds WEAPON_ATTR_1..5. Fashion adds
		// FASHION_ATTR_1..3 plus its random properties. Columns with type 0 are dropped inside
		// CaculateEffect.
		var playerItems = CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList;

		for (int i = 0; i < playerItems.Count; i++)
		{
			EquipData equipData = playerItems[i];
			if (!equipData.IsThisType(eType))
				continue;

			if ((eType == eEquipType.eEquip) || (eType == eEquipType.eJewelry))
			{
				int attrType = (int)equipData.mConfigRecord["ATTR_TYPE"];
				float attrNum = (float)equipData.mConfigRecord["ATTR_NUM"];
				CaculateEffect(attrType, attrNum, attrValues);

				for (int j = 1; j < 5; j++)
				{
					attrType = (int)equipData.mConfigRecord["EXTRA_ATTR_" + j];
					attrNum = (float)equipData.mConfigRecord["EXTRA_ATTR_NUM_" + j];
					CaculateEffect(attrType, attrNum, attrValues);
				}
			}

			if (eType == eEquipType.eEquip)
			{
				for (int j = 1; j < 6; j++)
				{
					int attrType = (int)equipData.mConfigRecord["WEAPON_ATTR_" + j];
					float attrNum = (float)equipData.mConfigRecord["WEAPON_ATTR_NUM_" + j];
					CaculateEffect(attrType, attrNum, attrValues);
				}
			}

			if (eType == eEquipType.eFashion)
			{
				for (int j = 1; j < 4; j++)
				{
					int attrType = (int)equipData.mConfigRecord["FASHION_ATTR_" + j];
					float attrNum = (float)equipData.mConfigRecord["FASHION_ATTR_NUM_" + j];
					CaculateEffect(attrType, attrNum, attrValues);
				}

				List<int> intenList = equipData.mRandomAttrList;
				for (int j = 0; j < intenList.Count; j++)
				{
					int id = intenList[j];
					// Ids of zero or below mark empty random-property entries and are skipped
					// without looking anything up.
					if (id <= 0) continue;
					var record = DataCenter.mRandomPropertyConfig.GetRecord(id);
					if (record != null)
					{
						int attrType = (int)record["ATTR_TYPE"];
						float attrNum = (float)record["ATTR_NUM"];
						CaculateEffect(attrType, attrNum, attrValues);
					}
					else
					{
						LOG.logError("RandomPropertyConfig DataRecord is null >>> " + id);
					}
				}
			}
		}

		// 计算装备组
		List<EquipData> tmpEquipDataList = new List<EquipData>();
		// A second pass gathers the same-type items for set bonuses. The groups are keyed by group
		// id, and the size of each list is the number of pieces worn.
		foreach (EquipData equipData in playerItems)
		{
			if (equipData.IsThisType(eType))
				tmpEquipDataList.Add(equipData);
		}
		var groups = RoleEquipData.GetEquipGroups(tmpEquipDataList);
		if (groups != null && groups.Count > 0)
		{
			foreach (KeyValuePair<int, List<EquipData>> pair in groups)
			{
				int groupId = pair.Key;
				if (groupId <= 0)
					continue;

				int Count = pair.Value.Count;

				var record = DataCenter.mEquipGroup.GetRecord(groupId);
				if (record == null)
				{
					LOG.logError("EquipGroup DataRecord is null >>> " + groupId);
					continue;
				}

				// Tiers add up: every tier whose ACTIVE_NUM is reached applies, not just the
				// highest. For example, with 3 pieces, ACTIVE_NUM_1 = 2 and ACTIVE_NUM_2 = 4, only
				// tier 1 is added. A tier with ACTIVE_NUM of zero or below is skipped.
				for (int i = 1; i < 6; i++)
				{
					int activeNum = (int)record["ACTIVE_NUM_" + i];
					if (activeNum <= 0 || Count < activeNum)
						continue;

					int attrType = (int)record["ATTR_TYPE_" + i];
					float attrNum = (float)record["ATTR_NUM_" + i];
					CaculateEffect(attrType, attrNum, attrValues);
				}
			}
		}
	}

	//计算人物基础装备强化属性之和
	static void StrengthenFlush(float[] attrValues, eEquipType eType)
	{
		// Strengthening only counts at level 1 or above. All three bonuses go to the item's main
		// attribute type: a percentage of the base ATTR_NUM, a fixed amount, and the master
		// thresholds.
		var playerItems = CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList;
		int count = playerItems.Count;

		for (int i = 0; i < count; i++)
		{
			EquipData equipData = playerItems[i];
			if (!equipData.IsThisType(eType))
				continue;

			var cfgData = equipData.mConfigRecord;

			int attrType = (int)cfgData["ATTR_TYPE"];
			float attrNum = (float)cfgData["ATTR_NUM"];

			// 计算强化属性
			int strenLevel = equipData.mStrengthenLevel;
			if (strenLevel > 0)
			{
				string percentExpr = (string)cfgData["INTENSIFY_PERCENT"];
				string fixedExpr = (string)cfgData["INTENSIFY_NUM"];

				float intenValue = UICommon.CaculateValue(percentExpr, strenLevel);
				// The percent expression yields a whole-number percentage. For example, ATTR_NUM
				// 200 with an expression result of 15 gives 15 * 200 / 100 = 30.
				CaculateEffect(attrType, intenValue * attrNum / 100, attrValues); // 百分比加成
				intenValue = UICommon.CaculateValue(fixedExpr, strenLevel);
				CaculateEffect(attrType, intenValue, attrValues); // 固定值加成

				// 强化大师属性
				int id = (int)cfgData["INTENSIFY_ID"];
				var record = DataCenter.mEquipIntensify.GetRecord(id);
				// The master thresholds are walked from LEVEL_1 upward, adding ATTR_NUM_j for each
				// one the level reaches. The break assumes the thresholds rise. For example, with
				// thresholds 10, 20 and 30 at level 25, ATTR_NUM_1 and ATTR_NUM_2 are added.
				for (int j = 1; j <= 100; j++)
				{
					int levelValue = (int)record["LEVEL_" + j];
					if(strenLevel < levelValue)
						break;
					float attrValue = (float)record["ATTR_NUM_" + j];
					CaculateEffect(attrType, attrValue, attrValues);
				}
			}
		}
	}

	//计算装备精炼属性之和
	static void EquipRefineFlush(float[] attrValues)
	{
		// Refining ignores item type, so every equipped item counts. Its value comes from an
		// expression evaluated at the refine level.
		var playerItems = CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList;
		int count = playerItems.Count;

		for (int i = 0; i < count; i++)
		{
			EquipData equipData = playerItems[i];
			int refineLevel = equipData.mRefineLevel;
			int forgeId = (int)equipData.mConfigRecord["FORGE_ID"];
			if (refineLevel > 0 && forgeId > 0)
			{
				var record = DataCenter.mEquipRefine.GetRecord(forgeId);
				if (record != null)
				{
					int attrType = (int)record["ATTR_TYPE"];
					string attrExpr = (string)record["ATTR_NUM"];
					CaculateEffect(attrType, UICommon.CaculateValue(attrExpr, refineLevel), attrValues);
				}
				else
				{
					LOG.logError("EquipRefine DataRecord is null >>> " + forgeId);
				}
			}
		}
	}

	//装备的宝石和时装的附文战斗力
	static void GemOrFashionFuwenFlush(float[] attrValues, eEquipType eType)
	{
		var playerItems = CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList;
		int count = playerItems.Count;

		for (int i = 0; i < count; i++)
		{
			EquipData equipData = playerItems[i];
			if (!equipData.IsThisType(eType))
				continue;

			// Each socket id above zero is looked up in the FuWen table for fashion items and in
			// the gem table otherwise. A missing record leaves the type at 0, so CaculateEffect
			// ignores it.
			List<int> gemIDList = equipData.mGemIDlist;

			for (int j = 0; j < gemIDList.Count; j++)
			{
				int gemID = gemIDList[j];
				if (gemID <= 0)
					continue;

				int attrType = 0;
				int attrNum = 0;

				if (equipData.IsThisType(eEquipType.eFashion))
				{
					var record = DataCenter.mFuWen.GetRecord(gemID);
					if (record != null)
					{
						attrType = (int)record["ATTR_TYPE"];
						attrNum = (int)record["ATTR_NUM"];
					}
					else
					{
						LOG.logError("FuWen DataRecord is null >>> " + gemID);
					}
				}
				else
				{
					var record = DataCenter.mGemConfig.GetRecord(gemID);
					if (record != null)
					{
						attrType = (int)record["ATTR_TYPE"];
						attrNum = (int)record["ATTR_NUM"];
					}
					else
					{
						LOG.logError("GemConfig DataRecord is null >>> " + gemID);
					}
				}

				CaculateEffect(attrType, attrNum, attrValues);
			}
		}
	}

	//计算装备附魔属性之和
	static void EquipEnchantmentFlush(float[] attrValues)
	{
		var playerItems = CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList;
		int count = playerItems.Count;

		for (int i = 0; i < count; i++)
		{
			EquipData equipData = playerItems[i];
			int id = equipData.mEnchantmentID;
			// Enchantment counts only on items of quality 6 or above with a positive enchant id.
			if (equipData.mQuality >= 6 && id > 0)
			{
				int star = equipData.mEnchantmentStar;
				DataTable.DataRecord record = null;
				// The AttachMagics records are scanned one by one for a matching id and star, and
				// the first match wins.
				foreach (var attachMagicRecord in DataCenter.mAttachMagics.GetAllRecord().Values)
				{
					if ((int)attachMagicRecord["ATTM_ID"] == id && (int)attachMagicRecord["ATTM_STAR"] == star)
					{
						record = attachMagicRecord;
						break;
					}
				}

				if (record != null)
				{
					int attrType = (int)record["ATTR"];
					float attrNum = (float)record["ATTR_NUM"];
					CaculateEffect(attrType, attrNum, attrValues);
				}
				else
				{
					LOG.logError(string.Format("AttachMagics DataRecord is null >>> ATTM_ID == {0}  ATTM_STAR == {1}", id, star));
				}
			}
		}
	}

	//宠物自身,装备,进化,技能加成战斗力
	static void PetEffectFlush(float[] attrValues)
	{
		// Only owned pets (mbHave) count. Each one contributes its base growth, its equipment and
		// its evolve bonus. Talents count only for the pet in use.
		var pets = CharacterGameData.Self.mRolePetData.mRolePetList;
		for (int i = 0; i < pets.Count; i++)
		{
			PetData pet = pets[i];
			if (pet == null) continue;
			if (!pet.mbHave) continue;

			int index = pet.mIndex;
			int level = pet.mLevel;
			int star = pet.mStar;
			int evolveLevel = pet.mEvolveLevel;

			var record = DataCenter.mPetConfig.GetRecord(index);
			if (record == null)
			{
				LOG.logError("PetConfig DataRecord is null >>> " + index);
				continue;
			}

			//计算属性
			for (int j = 1; j < 5; j++)
			{
				int attrType = (int)record["ATTR_TYPE_" + j];
				float initNum = (float)record["ATTR_INITIAL_" + j];
				float grow = (float)record["ATTR_LEVEL_" + j];
				// Growth formula: initNum + (level - 1) * grow * (star + 1) * 0.5. For example,
				// init 100, grow 10, level 11 and star 1 give 100 + 10 * 10 * 2 * 0.5 = 200.
				CaculateEffect(attrType, initNum + (level - 1) * grow * (star + 1) * 0.50f, attrValues);
			}

			//装备
			for (int j = 0; j < pet.mEquipList.Count; j++)
			{
				int equipId = pet.mEquipList[j];
				if (equipId > 0)
				{
					var pet_Equip_record = DataCenter.mPetEquip.GetRecord(equipId);
					if (pet_Equip_record != null)
					{
						for (int k = 1; k < 6; k++)
						{
							int attrType = (int)pet_Equip_record["ATTR_TYPE_" + k];
							float attrNum = (float)pet_Equip_record["ATTR_NUM_" + k];
							CaculateEffect(attrType, attrNum, attrValues);
						}
					}
					else
					{
						LOG.logError("PetEquip DataRecord is null >>> " + equipId);
					}
				}
			}

			//进阶
			if (evolveLevel > 0)
			{
				var petEvolveRecord = pet.GetPetEvolveRecord();
				if (petEvolveRecord != null)
				{
					// The ATK, DEFENSE and HP values are added directly to slots 1, 3 and 5.
					int attrTypeAtk = (int)petEvolveRecord["ATK"];
					int attrTypeDef = (int)petEvolveRecord["DEFENSE"];
					int attrTypeHp = (int)petEvolveRecord["HP"];
					CaculateEffect(1, attrTypeAtk, attrValues);
					CaculateEffect(3, attrTypeDef, attrValues);
					CaculateEffect(5, attrTypeHp, attrValues);
				}
			}

			//天赋
			if (pet.mbUsing)
			{
				for (int j = 0; j < pet.mSkillList.Count; j++)
				{
					int skillId = pet.mSkillList[j];
					// The skill list and the level list are read at the same index j, so both
					// lists are assumed to be the same length.
					int skillLevel = pet.mSkillLevelLsit[j];
					if (skillId <= 0 || skillLevel <= 0)
					{
						continue;
					}

					CaculateSingleTalentEffect(skillId, skillLevel, attrValues);
				}
			}
		}
	}

	static void TalentEffectFlush(float[] attrValues)
	{
		// Only learned talents count, each at its current level.
		var talents = CharacterGameData.Self.mRoleTalentData.mCharTalentDataList;
		for (int i = 0; i < talents.Count; i++)
		{
			TalentData talentData = talents[i];
			if (talentData == null)
				continue;
			if (talentData.IsLearned())
			{
				CaculateSingleTalentEffect(talentData.mID, talentData.mLevel, attrValues);
			}
		}
	}

	/// <summary>
	/// Adds up to three attributes for one talent at the given level. A level or id of zero or
	/// below adds nothing.
	/// </summary>
	static void CaculateSingleTalentEffect(int talentID, int level, float[] attrValues)
	{
		if (level <= 0 || talentID <= 0)
		{
			return;
		}

		var skillTalent = DataCenter.mGeniusConfig.GetRecord(talentID);

		if (skillTalent == null)
		{
			LOG.logError("GeniusConfig DataRecord is null >>> " + talentID);
			return;
		}

		int attrType = (int)skillTalent["ATTR_TYPE_1"];
		if (attrType > 0)
		{
			float value = 0;
			int bufferID = (int)skillTalent["BUFFER_ID"];
			// For type 75 with a positive BUFFER_ID, the buffer id itself becomes the value.
			// Otherwise ATTR_NUM_1 is evaluated at the talent level, or the value stays 0 if the
			// expression is empty.
			if (bufferID > 0 && attrType == 75)
			{
				value = bufferID;
			}
			else
			{
				string percent = (string)skillTalent["ATTR_NUM_1"];
				if (!string.IsNullOrEmpty(percent))
				{
					value = UICommon.CaculateValue(percent, level);
				}
			}
			CaculateEffect(attrType, value, attrValues, level);
		}

		// ATTR_TYPE_2 and ATTR_TYPE_3 are handled here. The level is not forwarded, so
		// CaculateEffect uses its default of 1 for any buffer expressions.
		for (int i = 2; i < 4; i++)
		{
			attrType = (int)skillTalent["ATTR_TYPE_" + i];
			if (attrType > 0)
			{
				string value = (string)skillTalent["ATTR_NUM_" + i];
				float attrValue = 0;
				if (!string.IsNullOrEmpty(value))
				{
					attrValue = UICommon.CaculateValue(value, level);
				}
				CaculateEffect(attrType, attrValue, attrValues);
			}
		}
	}

	//技能成长值之和
	static float GetSkillFightPower(eStrongType eType)
	{
		// Only learned skills count. For an upgrade, FIGHT_POWER_FACTOR is multiplied by the skill
		// level: factor 5 at level 3 adds 15. For an evolve, FIGHT_POWER_SKILL is added once per
		// skill.
		float fightPower = 0.0f;
		var mPerOpenWinData = CharacterGameData.mPerOpenWinData;
		foreach (SingleSkillDatas singleSkillDatas in mPerOpenWinData.Values)
		{
			if (!singleSkillDatas.mLearned)
				continue;

			if (eType == eStrongType.eSKillUpgrate)
			{
				float factor = (float)DataCenter.mSkillConfigTable.GetData(singleSkillDatas.mId, "FIGHT_POWER_FACTOR");
				fightPower += factor * singleSkillDatas.mLevel;
			}
			else if (eType == eStrongType.eSkillEvolve)
			{
				float factor = (float)DataCenter.mSkillConfigTable.GetData(singleSkillDatas.mId, "FIGHT_POWER_SKILL");
				fightPower += factor;
			}
		}
		
		return fightPower;
	}

	//属性计算
	static void CaculateEffect(int attrSlot, float attrValue, float[] attrAffectValues, int atLevel = 1)
	{
		// The (int) cast truncates toward zero, so fractions are lost: 30.9 becomes 30 and -2.7
		// becomes -2.
		CaculateEffect(attrSlot, (int)attrValue, attrAffectValues, atLevel);
	}

	static void CaculateEffect(int attrSlot, int attrValue, float[] attrAffectValues, int level = 1)
	{
		// Slot 0 means no attribute and is skipped silently. Valid slots run from 1 to 83,
		// matching the 84-element array from GetAttrValues.
		if (attrSlot == 0)
			return;

		if (attrSlot < 0 || attrSlot >= 84)
		{
			LOG.logError(string.Format("ITEM_ATTRIBUTE error: {0}", attrSlot));
			return;
		}

		// Slot 38 holds a buffer id instead of an amount. The buffer's VALUE_TYPE is mapped to an
		// odd fixed slot and the even percent slot after it. For example, both 7 and 8 map to
		// fixed 7 and percent 8. The flat value and the level expression are both added. Slots
		// past the end of the array are skipped.
		if (attrSlot == 38)
		{
			int bufferId = attrValue;
			if (bufferId > 0)
			{
				var record = DataCenter.mBufferConfig.GetRecord(bufferId);
				if (record != null)
				{
					int valueType = (int)record["VALUE_TYPE"];
					int fixedSlot = GetFixedSlot(valueType);
					int perSlot = GetPercentSlot(valueType);
					if (fixedSlot < attrAffectValues.Length)
					{
						float fixedValue = (float)record["FIXED_VALUE"];
						attrAffectValues[fixedSlot] += fixedValue;
						string expr = (string)record["FIXED_VALUE_EXPR"];
						if (!string.IsNullOrEmpty(expr))
						{
							fixedValue = UICommon.CaculateValue(expr, level);
							attrAffectValues[fixedSlot] += fixedValue;
						}
					}

					if (perSlot < attrAffectValues.Length)
					{
						float perValue = (float)record["PEECENTAGE"];
						attrAffectValues[perSlot] += perValue;
						string expr = (string)record["PEECENTAGE_EXPR"];
						if (!string.IsNullOrEmpty(expr))
						{
							perValue = UICommon.CaculateValue(expr, level);
							attrAffectValues[perSlot] += perValue;
						}
					}
				}
				else
				{
					LOG.logError("BufferConfig DataRecord is null >>> " + bufferId);
				}
			}
		}
		else
		{
			attrAffectValues[attrSlot] += attrValue;
		}
	}

	//是否是百分比属性
	static bool IsPercentSlot(int attrSlot)
	{
		// Even slots are percentages, and each odd slot is the fixed counterpart just before its
		// percent slot.
		return attrSlot % 2 == 0;
	}

	//获取固定值属性
	static int GetFixedSlot(int attrSlot)
	{
		bool isPercentSlot = IsPercentSlot(attrSlot);
		return isPercentSlot ? attrSlot - 1 : attrSlot;
	}

	//获取百分比属性
	static int GetPercentSlot(int attrSlot)
	{
		bool isPercentSlot = IsPercentSlot(attrSlot);
		return isPercentSlot ? attrSlot : attrSlot + 1;
	}

	//计算战斗力
	public static float GetFightPower(eStrongType eType)
	{
		// Skill categories use skill factors and never build attributes.
		if (eType == eStrongType.eSKillUpgrate || eType == eStrongType.eSkillEvolve)
		{
			return GetSkillFightPower(eType);
		}

		float[] values = GetAttrValues(eType);
		return GetFightPower(values);
	}

	//计算战斗力
	static float GetFightPower(float[] attrValues)
	{
		float fightPower = 0.0f;

		// Each ITEM_ATTRIBUTE record is keyed by slot. Only the part above BASE_VALUE counts,
		// clamped at zero with an error log. For example, value 150, base 50 and power 2 give 200.
		// Slots that are zero are skipped, so their base never produces a negative.
		foreach (var pair in DataCenter.mItemAttribute.GetAllRecord())
		{
			int slotIndex = pair.Key;
			if (slotIndex >= attrValues.Length)
				continue;
			if (attrValues[slotIndex] == 0.0f)
				continue;
			float baseValue = (float)pair.Value["BASE_VALUE"];
			float additionValue = attrValues[slotIndex] - baseValue;
			if (additionValue < 0)
			{
				LOG.logError("附加的属性小于初始值,配置错误!!! >>> " + slotIndex);
				additionValue = 0;
			}
			float power = (float)pair.Value["POWER"];
			fightPower += additionValue * power;
		}

		return fightPower;
	}

	// 属性总和
	static float[] GetAttrValues(eStrongType eType)
	{
		// The array is fresh on every call, so categories never add up across calls. A category
		// with no case here returns all zeros, giving a fight power of 0.
		float[] attrValues = new float[84];

		switch (eType)
		{
			case eStrongType.eEquip:
				EquipBaseFlush(attrValues, eEquipType.eEquip);
				break;

			case eStrongType.eEquipStrengthen:
				StrengthenFlush(attrValues, eEquipType.eEquip);
				break;

			case eStrongType.eEquipRefine:
				EquipRefineFlush(attrValues);
				break;

			case eStrongType.eEquipGem:
				GemOrFashionFuwenFlush(attrValues, eEquipType.eEquip);
				break;

			case eStrongType.eEquipEnchantment:
				EquipEnchantmentFlush(attrValues);
				break;

			case eStrongType.eJewelry:
				EquipBaseFlush(attrValues, eEquipType.eJewelry);
				break;

			case eStrongType.eJewelryStrengthen:
				StrengthenFlush(attrValues, eEquipType.eJewelry);
				break;

			case eStrongType.eFashion:
				EquipBaseFlush(attrValues, eEquipType.eFashion);
				break;

			case eStrongType.eFuWen:
				GemOrFashionFuwenFlush(attrValues, eEquipType.eFashion);
				break;
			//技能没有计算属性
			case eStrongType.ePet:
				PetEffectFlush(attrValues);
				break;

			case eStrongType.eTalent:
				TalentEffectFlush(attrValues);
				break;
		}

		return attrValues;
	}
}
