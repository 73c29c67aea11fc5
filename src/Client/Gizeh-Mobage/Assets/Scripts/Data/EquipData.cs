/*
 * Holds one piece of equipment's runtime state and answers UI questions about it. Config is looked
 * up by mIndex in DataCenter tables, and player data comes from CharacterGameData.Self. The record
 * and several derived values are loaded on first use and cached in private fields, so mIndex must
 * be set first, which the constructor does before anything else. The score is rebuilt by InitSorce
 * on every read of mScore or mfScore. The Can… checks scan whole tables or the inventory and
 * return on the first match.
 */
using System;
using System.Collections.Generic;
using DataTable;

public class EquipData
{
	public int mID;
	public int mIndex;
	public int mStrengthenLevel;
	public int mStrengthenExp;
	public int mRefineLevel;
	public int mExpireTime;
	public int mUseSlot;
	public int mActivatedGroup;
	public int mType;
	public int mQuality;
	public int mQualityLevel;
	public bool mIsWeapon;
	public bool mbNew;
	public bool mbCanSold;
	DataRecord configRecord;
	int maxStrengthenLevel;
	int score;
	float fScore;

	public int mEnchantmentID;  //附魔ID
	public int mEnchantmentExp;
	public int mAwakeMaxStar = 9;
	int enchantmentMaxStar;
	int enchantmentStar;
	public int mAwakeStar;
	bool bCanAwake;
	public List<int> mGemIDlist = new List<int>(); 
	public List<int> mRandomAttrList = new List<int>();

	/// <summary>
	/// Copies type, quality, salable flag and awake star from the config record. If the record is
	/// missing these stay 0 and only an error is logged. Four zero gem slots are added, and later
	/// code reads 0 as an empty slot. bCanAwake is set only when AWAKE_STAR is 0 or less and some
	/// awake record has EQUIP_IDA equal to mIndex.
	/// </summary>
	public EquipData(int index)
	{
		mIndex = index;

		DataTable.DataRecord record = mConfigRecord;
		if (record != null)
		{
			mType = (int)record["TYPE"];
			mQualityLevel = (int)record["QUALITY_LEVEL"];
			mQuality = (int)record["QUALITY"];
			mbCanSold = (int)record["SALABLE"] == 1;
			mIsWeapon = (int)record["WEAPON_TYPE"] > 0;
			mAwakeStar = (int)record["AWAKE_STAR"];
		}
		else
		{
			LOG.logError("EquipConfig DataRecord is null >>> " + mIndex.ToString());
		}
		for (int i = 0; i < 4; i++)
		{
			 mGemIDlist.Add(0);
		}

		if (mAwakeStar <= 0)
		{
			foreach (DataTable.DataRecord checkRecord in DataCenter.mEquipmentAwake.GetAllRecord().Values)
			{
				if((int)checkRecord["EQUIP_IDA"] == mIndex)
				{
					bCanAwake = true;
					break;
				}
			}
		}
	}


#region Varibale define

	public DataTable.DataRecord mConfigRecord
	{
		get
		{
			// A null result is not cached, so each later read queries the table again and logs
			// again.
			if (configRecord == null)
			{
				configRecord = DataCenter.mEquipConfig.GetRecord(mIndex);
				if (configRecord == null)
				{
					LOG.logError("EquipConfig DataRecord is null >>> " + mIndex.ToString());
				}
			}
			return configRecord;
		}
	}

	public int mMaxStrengthenLevel
	{
		get
		{
			// Zero means "not loaded yet", so a configured value of 0 is read again on every call.
			if(maxStrengthenLevel == 0)
			{
				maxStrengthenLevel = (int)mConfigRecord["INTENSIFY_LEVEL"];
			}
			return maxStrengthenLevel;
		}
	}

	public int mScore
	{
		get
		{
			// Nothing is cached here; the full score is recomputed on each read.
			InitSorce();
			return score;
		}
	}

	public float mfScore
	{
		get
		{
			InitSorce();
			return fScore;
		}
	}

	public int mMaxEnchantmentStar
	{
		get
		{
			// An equipment with no enchantment is capped at 100.
			if (mEnchantmentID == 0)
			{
				return 100;
			}
			if (enchantmentMaxStar == 0)
			{
				// Keeps the highest ATTM_STAR among rows whose ATTM_ID matches; for example, stars
				// 1, 3 and 5 give 5. If no row matches, the field stays 0 and the scan repeats on
				// the next read.
				foreach (DataTable.DataRecord record in DataCenter.mAttachMagics.GetAllRecord().Values)
				{
					if ((int)record["ATTM_ID"] == mEnchantmentID)
					{
						enchantmentMaxStar = Math.Max(enchantmentMaxStar, (int)record["ATTM_STAR"]);
					}
				}
			}
			return enchantmentMaxStar;
		}
	}

	public int mEnchantmentStar
	{
		get
		{
			return enchantmentStar;
		}
		set
		{
			// Only the upper bound is enforced: with a cap of 5, setting 7 stores 5, and negative
			// values pass through unchanged.
			enchantmentStar = Math.Min(value, mMaxEnchantmentStar);
		}
	}

	public bool mbCanAwake
	{
		get
		{
			// A positive star other than mAwakeMaxStar (9 unless changed) can always awake.
			// Otherwise the result is the flag the constructor found in the awake table.
			if(mAwakeStar > 0 && mAwakeStar != mAwakeMaxStar)
			{
				return true;
			}
			return bCanAwake;
		}
	}
#endregion

	public bool IsMaxEnchantmentStar()
	{
		return mEnchantmentStar >= mMaxEnchantmentStar;
	}

	public bool IsThisType(eEquipType type)
	{
		// Categories cover blocks of six type values. Enum value t matches mType in (6(t−1), 6t];
		// for example, t = 2 gives step 6 and matches mType 7 to 12.
		int step = 6 * ((int)type-1);
		return step < mType 
			&& !(mType > step + 6);
	}

	public bool CanAutoAddEquipForStrengthen(eEquipType eType)
	{
		if (!IsMaxStrengthenLevel())
		{
			foreach (EquipData data in CharacterGameData.Self.mRoleEquipData.mEquipDataList)
			{
				// Accepts any unequipped item of the same category with quality 3 or lower as
				// strengthening material.
				if (data.IsThisType(eType) && data.mUseSlot == 0 && data.mQuality <= 3)
				{
					return true;
				}
			}

			if (eType == eEquipType.eEquip)
			{
				// Only the eEquip category can also be strengthened with stones; one stone of any
				// listed kind is enough.
				List<int> idlist = UICommon.GetStrengthenStoneIndexList();

				foreach (int id in idlist)
				{
					if (UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_ITEM, id, 1))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public bool CanRefineEquip()
	{
		if (mRefineLevel < CharacterGameData.Self.mRoleEquipData.GetMaxRefineLevel())
		{
			// Costs come from the next level's row, for example row 4 when mRefineLevel is 3.
			DataTable.DataRecord record = DataCenter.mEquipRefineLevel.GetRecord(mRefineLevel + 1);
			if (record == null)
			{
				LOG.logError("EquipRefineLevel DataRecord is null >>>" + (mRefineLevel + 1).ToString());
				return false;
			}
			// Reads cost slots 1 to 9, skips slots whose type is 0, and fails on the first
			// resource the player is short of.
			for (int i = 1; i < 10; i++)
			{
				int type = (int)record["RES_TYPE_" + i.ToString()];
				if (type != 0)
				{
					int num = (int)record["RES_NUM_" + i.ToString()];
					int id = (int)record["RES_ID_" + i.ToString()];
					if (!UICommon.EnoughResource((RESOURCE_TYPE)type, id, num))
					{
						return false;
					}
				}
			}

			return true;
		}
		return false;
	}

	public bool CanWearGem()
	{
		bool bhaveGem = CharacterGameData.Self.mRoleItemData.GetGemData().Count > 0;
		if (!bhaveGem)
			return false;
		foreach (int gemid in mGemIDlist)
		{
			// A slot holding 0 or less counts as free.
			if (gemid <= 0)
			{
				return true;
			}
		}
		return false;
	}

	public bool CanEnchantment()
	{
		int needQuality = (int)QUALITY_TYPE.BLUE;
		if (mQuality >= needQuality)
		{
			// Material must be an unequipped eEquip-category item of at least blue quality.
			foreach (EquipData equipdata in CharacterGameData.Self.mRoleEquipData.mEquipDataList)
			{
				if (equipdata.IsThisType(eEquipType.eEquip) 
					&& equipdata.mUseSlot <= 0 
					&& equipdata.mQuality >= needQuality
					)
				{
					return true;
				}
			}
			List<ItemData> fragments = CharacterGameData.Self.mRoleItemData.GetItemDataByType((int)ITEM_TYPE.ITEM_EQUIP_FRANGMENT);
			foreach (ItemData itemdata in fragments)
			{
				// Falls back to fragments. Each owned equipment fragment is looked up in the
				// composition table, and the check passes if the equipment it builds is at least
				// blue.
				foreach (DataRecord record in DataCenter.mEquipComposition.GetAllRecord().Values)
				{
					if((int)record["ITEM_INDEX"] == itemdata.mIndex)
					{
						int equipIndex = (int)record["EQUIP_INDEX"];
						int quality = (int)DataCenter.mEquipConfig.GetData(equipIndex, "QUALITY");
						if (quality >= needQuality)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	#region InitSorce
	/// <summary>
	/// Computes (SCORE + strengthen power + refine power) × SCORE_RATE, then adds extra-attribute
	/// and gem power without scaling. Example: SCORE 100, strengthen 20, refine 0 and rate 1.5 give
	/// 180; an extra attribute worth 10.7 makes 190.7, so fScore is 190.7 and score truncates to
	/// 190.
	/// </summary>
	public void InitSorce()
	{
		if (mConfigRecord == null)
		{
			score = 0;
			fScore = 0;
			return;
		}
		float tempScore = (float)mConfigRecord["SCORE"];
		int attrType = (int)mConfigRecord["ATTR_TYPE"];
		float attrnum = UICommon.TotalStrengthenAttrFloatInfoByLevel(mIndex, mStrengthenLevel);
		tempScore += GetScoreByTypeAndNum(attrType, attrnum);

		int attrRefineID = (int)mConfigRecord["FORGE_ID"];

		DataTable.DataRecord recordRefine = DataCenter.mEquipRefine.GetRecord(attrRefineID);
		if (recordRefine != null)
		{
			int attRefineType = (int)recordRefine["ATTR_TYPE"];
			
			float attrRefineNum = UICommon.TotalRefineAttrFloatInfoByLevel(mIndex, mRefineLevel);

			tempScore += GetScoreByTypeAndNum(attRefineType, attrRefineNum);
		}
		float ratio = (float)(mConfigRecord["SCORE_RATE"]);
		tempScore *= ratio;

		List<int> extraIndex = new List<int>();
		// Gathers the nonzero EXTRA_ATTR_1 to EXTRA_ATTR_4 slots first, then reads each one's type
		// and amount.
		for (int i = 1; i < 5; ++i)
		{
			if ((int)mConfigRecord["EXTRA_ATTR_" + i.ToString()] != 0)
			{
				extraIndex.Add(i);
			}
		}

		for (int i = 0; i < extraIndex.Count; i++)
		{
			int extraAttrType = (int)mConfigRecord["EXTRA_ATTR_" + extraIndex[i].ToString()];
			float extraAttrNum = (float)mConfigRecord["EXTRA_ATTR_NUM_" + extraIndex[i].ToString()];

			tempScore += GetScoreByTypeAndNum(extraAttrType, extraAttrNum);
		}

		bool bIsEquip = IsThisType(eEquipType.eEquip);
		// Gems count only for the eEquip category.
		if (bIsEquip)
		{
			foreach (int gemID in mGemIDlist)
			{
				if (gemID > 0)
				{
					DataTable.DataRecord gemRecord = DataCenter.mGemConfig.GetRecord(gemID);
					if (gemRecord != null)
					{
						int gemAttrType = (int)gemRecord["ATTR_TYPE"];
						float attNum = (float)gemRecord["ATTR_NUM"];

						tempScore += GetScoreByTypeAndNum(gemAttrType, attNum);
					}
				}

			}
		}
		score = (int)tempScore;
		fScore = tempScore;
	}


	float GetScoreByTypeAndNum(int attrType, float attrNum)
	{
		// For buff attributes, attrNum holds a buff ID, and the score is that buff's VALUE.
		if (attrType == (int)CHAR_ATTR_INDEX.ATTR_BUFF_ATTR)
		{
			int buffID = (int)attrNum;
			DataRecord record = DataCenter.mBufferConfig.GetRecord(buffID);
			if (record == null)
			{
				LOG.logError("BufferConfig DataRecord is null >>> " + buffID.ToString());
				return 0;
			}
			return (float)record["VALUE"];
		}
		else
        {
            DataRecord record = DataCenter.mEquipFightPower.GetRecord(attrType);

            if (record == null)
			{
				return 0;
			}

			float fightvalue = (float)record["POWER"];

			// Other attributes score as amount × POWER per type, for example 50 × 0.2 = 10. A
			// missing POWER row scores 0 and logs nothing.
			return attrNum * fightvalue;
		}
	}

	#endregion

	public bool IsMaxStrengthenLevel()
	{
		return mStrengthenLevel >= mMaxStrengthenLevel;
	}

	public bool HaveAttachEquip()
	{
		// True when the player holds more than one equipment with this mIndex.
		int equipCountWithIndex = CharacterGameData.Self.mRoleEquipData.GetEquipCountByIndex(mIndex);
		return equipCountWithIndex > 1;
	}
}
