/*
 * Keeps the role's pet collection by combining server pet records with the DataCenter
 * configuration tables. The PetData constructor fills each pet's defaults from the pet config and
 * pet evolve tables. Its Can* methods check item counts in CharacterGameData.Self to decide
 * whether composing, rising star, equipping, evolving, upgrading a skill or feeding is available.
 * RolePetData.SetPetData rebuilds the list from owned server records, then adds one unowned entry
 * for each open config pet not yet present, then sorts the list. Evolve records use the key pet
 * index times 100 plus evolve level. Each role-level Can* method returns true as soon as any
 * listed pet passes the matching PetData check.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/*
 * PetData
 * 宠物数据包括服务器数据和客户端配置数据
 */
public class PetData
{
	public int mID = 0; //宠物唯一id, 创建宠物时为服务器分配的
	public int mIndex = 0; //宠物索引号
	public int mLevel = 1; //宠物等级
	public int mExp = 0; //宠物经验
	public int mStar = 1; //宠物星级
	public bool mbUsing = false; //宠物是否激活
	public string mName; //宠物名字
	public string mGreeting; //宠物问候语
	public int mExpireTime = 0; //宠物到期时间

	public int mType = 0; //宠物类型：农场宠物，备战宠物等等
	public int mQualityLevel = 0; //宠物品质

	public bool mbHave = false; //是否拥有此宠物
	public int mEvolveLevel = 1; //进化等级
	public int mEvolveMaxLevel = 1;//最大进化等级
	/// <summary>
	/// The constructor sizes this list to four entries, and InitPetDataByServerRecord uses that
	/// count to read EQUIP_1 to EQUIP_4.
	/// </summary>
	public List<int> mEquipList = new List<int>(); //装备等级列表
	/// <summary>
	/// Also four entries, read from SKILL_1 to SKILL_4; CanUpgradeSkill pairs it by position with
	/// mSkillList.
	/// </summary>
	public List<int> mSkillLevelLsit = new List<int>(); //技能等级列表
	/// <summary>
	/// Its length is the number of this pet's evolve records with a nonzero SKILL, not a fixed
	/// four.
	/// </summary>
	public List<int> mSkillList = new List<int>(); //技能列表, 进化后技能才有

	/// <summary>
	/// These three are item indexes passed to GetItemCountByID in CanUpgradeSkill and HaveFood.
	/// </summary>
	public int mSkillBookIndex = 1000; //技能书
	public int mMilkIndex = 1100; //牛奶
	public int mAppleIndex = 1099; //苹果

	/// <summary>
	/// When the config record is missing, star stays 1, name stays null, and type and quality stay
	/// 0.
	/// </summary>
	public PetData(int configIndex)
	{
		mIndex = configIndex;
		mLevel = 1;

		//PET_CONFIG表的数据
		DataTable.DataRecord petConfigRecord = DataCenter.mPetConfig.GetRecord(mIndex);
		if (petConfigRecord != null)
		{
			mStar = (int)petConfigRecord["STAR"];
			mName = (string)petConfigRecord["NAME"];
			mType = (int)petConfigRecord["TYPE"];
			mQualityLevel = (int)petConfigRecord["QUALITY_LEVEL"];
		}

		//装备初始化
		mEquipList.Clear();
		mSkillLevelLsit.Clear();
		// Runs for i = 1 to 4, so each list ends with four zeros.
		for (int i = 1; i < 5; ++i)
		{
			mEquipList.Add(0);
			mSkillLevelLsit.Add(0);
		}

		//技能初始化
		List<DataTable.DataRecord> petEvolveRecords = DataCenter.mPetEvolve.GetAllRecord().Values.ToList().Where
		(
			(evolveConfig) =>
			{
				// Integer division removes the evolve level, so an evolve INDEX of 10203 matches
				// pet index 102.
				return (int)evolveConfig["INDEX"] / 100 == mIndex;
			}
		).ToList();
		// Skills are appended in the order the table's records enumerate; records with SKILL 0 add
		// nothing.
		foreach (var evolveRecord in petEvolveRecords)
		{
			int skillIndex = (int)evolveRecord["SKILL"];
			if (skillIndex != 0)
			{
				mSkillList.Add(skillIndex);
			}
		}
	}

	/// <summary>
	/// 最大星级
	/// </summary>
	public int mMaxStar
	{
		get
		{
			// Falls back to 5 while the role pet data has not been created.
			if (CharacterGameData.Self.mRolePetData != null)
			{
				return CharacterGameData.Self.mRolePetData.mPetMaxStar;
			}
			return 5;
		}
	}

	/// <summary>
	/// 进化索引
	/// </summary>
	public int mEvolveIndex
	{
		get
		{
			// For example, index 102 at evolve level 3 gives 10203.
			return mIndex * 100 + mEvolveLevel;
		}
	}

	/// <summary>
	/// 初始化最大进化等级
	/// </summary>
	public void InitEvolveMaxLevel()
	{
		// Scans upward from the current level and stops at the first missing or closed record. If
		// 10201 to 10204 are open and 10205 is closed, the result is 4. If the current level's own
		// record is missing, the maximum stays at the current level.
		mEvolveMaxLevel = mEvolveLevel;
		for (int i = mEvolveLevel; i < 100; ++i)
		{
			DataTable.DataRecord evolveConfigRecord = DataCenter.mPetEvolve.GetRecord(mIndex * 100 + i);
			if (evolveConfigRecord != null && (bool)evolveConfigRecord["OPEN"])
			{
				mEvolveMaxLevel = i;
			}
			else
			{
				return;
			}
		}
	}

	/// <summary>
	/// 获取当前进化等级的宠物进化表数据
	/// </summary>
	/// <returns></returns>
	public DataTable.DataRecord GetPetEvolveRecord()
	{
		return GetPetEvolveRecord(mEvolveLevel);
	}

	/// <summary>
	/// 获取宠物进化表数据
	/// </summary>
	/// <param name="evolveLevel"></param>
	/// <returns></returns>
	public DataTable.DataRecord GetPetEvolveRecord(int evolveLevel)
	{
		DataTable.DataRecord record = DataCenter.mPetEvolve.GetRecord(mIndex * 100 + evolveLevel);
		if (record == null)
		{
			// Only logs the missing key; the null is still returned, and callers check for it.
			LOG.logError("PetEvolve DataRecord is null >>> " + (mIndex * 100 + evolveLevel).ToString());
		}
		return record;
	}

	/// <summary>
	/// 获得需要的碎片数量
	/// </summary>
	/// <returns></returns>
	public int GetNeedFragmentCount()
	{
		// An owned pet at star 2 needs the count stored under PetRisingStarCount3.
		int count = (int)DataCenter.mGlobalConfig.GetData("PetRisingStarCount" + (mStar + 1).ToString(), "VALUE");
		if (!mbHave)
		{
			// An unowned pet needs the sum of all counts up to its star. At star 1 that is only
			// PetRisingStarCount1.
			count = 0;
			for (int i = 1; i <= mStar; ++i)
			{
				count += (int)DataCenter.mGlobalConfig.GetData("PetRisingStarCount" + i.ToString(), "VALUE");
			}
		}
		return count;
	}

	/// <summary>
	/// 获得技能需要的宠物进化等级
	/// </summary>
	/// <param name="skillIndex"></param>
	/// <returns></returns>
	public int GetNeedEvolveLevel(int skillIndex)
	{
		List<DataTable.DataRecord> petEvolveRecords = DataCenter.mPetEvolve.GetAllRecord().Values.ToList().Where
		(
			(evolveConfig) =>
			{
				return (int)evolveConfig["INDEX"] / 100 == mIndex;
			}
		).ToList();
		foreach (var record in petEvolveRecords)
		{
			int index = (int)record["SKILL"];
			if (index == skillIndex)
			{
				// Returns the first matching record's level; 1 is returned when no record of this
				// pet has that skill.
				return (int)record["EVOLVE_LEVEL"];
			}
		}
		return 1;
	}

	/// <summary>
	/// 需要的技能书数量
	/// </summary>
	/// <returns></returns>
	public int GetNeedSkillBookCount(int tanlentID, int level)
	{
		return (int)GetNumByFormula("CONSUME", tanlentID, level);
	}

	/// <summary>
	///技能描述
	/// </summary>
	/// <param name="skillIndex"></param>
	/// <param name="level"></param>
	/// <returns></returns>
	public string GetSkillDesByLevel(int skillIndex, int level)
	{
		DataTable.DataRecord record = GetGeniusConfigRecord(skillIndex);
		if (record == null)
		{
			return string.Empty;
		}

		// DESCRIBE is a format string, and the colored number is inserted at {0}.
		string des = (string)record["DESCRIBE"];
		int attrType = (int)record["ATTR_TYPE_1"];

		bool bPercent = false;
		// A buff attribute takes its percent flag from the buffer config. Any other attribute
		// takes it from the item attribute table, keyed by attrType.
		if (attrType == (int)CHAR_ATTR_INDEX.ATTR_BUFF_ATTR)
		{
			int bufferID = (int)record["BUFFER_ID"];
			DataTable.DataRecord bufferRecord = DataCenter.mBufferConfig.GetRecord(bufferID);
			if (bufferRecord != null)
			{
				bPercent = (bool)bufferRecord["IS_PERCENT"];
			}
			else
			{
				LOG.logError("BufferConfig DataRecord is null >>> " + bufferID.ToString());
			}
		}
		else
		{
			//itemAttribute 表
			bPercent = (bool)DataCenter.mItemAttribute.GetData(attrType, "IS_PERCENT");
		}

		float num = GetAttrNumByLevel(skillIndex, level);

		// The value is wrapped in a color tag closed by [-], with a plus sign only when it is
		// above zero. For example, 12.5 as a percent shows as +12.5%, and 12 as a flat value shows
		// as +12.
		string showNum = num > 0 ? "[00ff00]+" : "[00ff00]";
		showNum += (bPercent ? num.ToString("f1") + "%" : num.ToString("f0")) + "[-]";
		return string.Format(des, showNum);
	}

	/// <summary>
	/// 属性数值
	/// </summary>
	/// <param name="skillIndex"></param>
	/// <param name="level"></param>
	/// <returns></returns>
	public float GetAttrNumByLevel(int skillIndex, int level)
	{
		return GetNumByFormula("ATTR_NUM_1", skillIndex, level);
	}

	/// <summary>
	/// 通过计算公式获得数值
	/// </summary>
	/// <returns></returns>
	float GetNumByFormula(string field, int skillIndex, int level)
	{
		DataTable.DataRecord record = GetGeniusConfigRecord(skillIndex);
		if (record == null)
		{
			return 0.0f;
		}

		// An empty formula gives 0 and is never passed to the evaluator.
		string formula = (string)record[field];
		if (formula == string.Empty)
		{
			return 0.0f;
		}

		return UICommon.GetFloatNumByFormula(formula, level);
	}

	DataTable.DataRecord GetGeniusConfigRecord(int skillIndex)
	{
		// Logs and returns null on a miss; GetNumByFormula then gives 0 and GetSkillDesByLevel
		// gives an empty string.
		DataTable.DataRecord record = DataCenter.mGeniusConfig.GetRecord(skillIndex);
		if (record == null)
		{
			LOG.logError("GeniusConfig DataRecord is null >>> " + skillIndex.ToString());
			return null;
		}
		return record;
	}

	/// <summary>
	/// 宠物能否合成
	/// </summary>
	/// <returns></returns>
	public bool CanCompose()
	{
		// PATCH is the item index of this pet's fragments.
		int petItemIndex = (int)DataCenter.mPetConfig.GetData(mIndex, "PATCH");
		int petItemCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(petItemIndex); //拥有碎片数量
		// Composing is only for unowned pets, so it compares against the summed fragment total.
		if (!mbHave && petItemCount >= GetNeedFragmentCount())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 宠物能否升星
	/// </summary>
	/// <returns></returns>
	public bool CanRisingStar()
	{
		int petItemIndex = (int)DataCenter.mPetConfig.GetData(mIndex, "PATCH");
		int petItemCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(petItemIndex); //拥有碎片数量
		// Rising star needs ownership, a star below the role-wide maximum, and enough fragments
		// for the next star.
		if (mbHave && mStar < mMaxStar && petItemCount >= GetNeedFragmentCount())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 是否能装备
	/// </summary>
	/// <returns></returns>
	public bool CanWearEquip()
	{
		if (!mbHave)
		{
			return false;
		}

		// The same evolve record serves every slot; slot i needs the item named in EQUIP_{i+1}.
		for (int i = 0; i < mEquipList.Count; ++i)
		{
			DataTable.DataRecord evolveRecord = GetPetEvolveRecord();
			if (evolveRecord == null)
			{
				continue;
			}

			int equipIndex = (int)evolveRecord["EQUIP_" + (i + 1).ToString()];
			// A slot counts when its stored value differs from the required item, at least one
			// such item is in the bag, and the pet's level reaches that equipment's LEVEL.
			if (mEquipList[i] != equipIndex)
			{
				int bagCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(equipIndex);
				if (bagCount != 0)
				{
					int equipLevel = (int)DataCenter.mPetEquip.GetData(equipIndex, "LEVEL");
					if (mLevel >= equipLevel)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	public bool CanEvolve()
	{
		if (!mbHave)
		{
			return false;
		}

		// Evolving is offered only below the maximum evolve level and only when every equipment
		// slot holds a positive value.
		if (mbHave && mEvolveLevel < mEvolveMaxLevel)
		{
			foreach (var equipIndex in mEquipList)
			{
				if (equipIndex <= 0)
				{
					return false;
				}
			}
			return true;
		}

		return false;
	}

	public bool CanUpgradeSkill()
	{
		if (!mbHave)
		{
			return false;
		}

		// mSkillLevelLsit is indexed with the same i, so this relies on mSkillList having at most
		// four entries.
		for (int i = 0; i < mSkillList.Count; ++i)
		{
			// Skills at level 0 are skipped.
			if (mSkillLevelLsit[i] > 0)
			{
				int skillIndex = mSkillList[i];
				DataTable.DataRecord skillRecord = GetGeniusConfigRecord(skillIndex);
				if (skillRecord == null)
				{
					// One missing skill record makes the whole check return false, not just skip
					// that skill.
					return false;
				}

				// With LEARN_LEVEL 10, LEARN_LEVEL_UP 5 and skill level 2, the pet must be level
				// 20 or higher.
				int needPetLevel = (int)skillRecord["LEARN_LEVEL"] + mSkillLevelLsit[i] * ((int)skillRecord["LEARN_LEVEL_UP"]);
				int skillBookCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(mSkillBookIndex);
				if (mLevel >= needPetLevel && skillBookCount >= GetNeedSkillBookCount(skillIndex, mSkillLevelLsit[i]))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// 能否喂食
	/// </summary>
	/// <returns></returns>
	public bool CanFeed()
	{
		if (!mbHave)
		{
			return false;
		}

		if (!WithinLimitLevel())
		{
			return false;
		}

		if (!HaveFood())
		{
			return false;
		}

		return true;
	}

	//是否拥有食物
	public bool HaveFood()
	{
		int milkCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(mMilkIndex);
		int appleCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(mAppleIndex);

		// Either milk or apples is enough.
		if (milkCount != 0 || appleCount != 0)
		{
			return true;
		}
		return false;
	}

	//没超过等级限制
	public bool WithinLimitLevel()
	{
		DataTable.DataRecord petEvolveRecord = GetPetEvolveRecord();
		if (petEvolveRecord == null)
			return false;
		int limitLevel = (int)petEvolveRecord["LEVEL_MAX"];

		// The pet must be below both the evolve level cap and the role level plus 10. With a role
		// level of 30, a level 40 pet fails.
		if (mLevel >= limitLevel || mLevel >= CharacterGameData.Self.mRoleBaseData.mLevel + 10)
		{
			return false;
		}

		return true;
	}
}

/*
 * 角色宠物数据
 * 角色拥有的宠物数据
 */
public class RolePetData
{
	/// <summary>
	/// Set by InitPetDataByServerRecord when bSelf is true, and toggled by PetFightSuccess.
	/// </summary>
	public PetData mUsingPetData = null; //使用中的宠物

	public List<PetData> mRolePetList = new List<PetData>(); //角色的宠物列表

	public RolePetData()
	{
		//宠物最大星级数
		if (DataCenter.mGlobalConfig != null)
		{
			// Read once at construction; mMaxStar on each PetData reads this value back.
			petMaxStar = (int)DataCenter.mGlobalConfig.GetData("PetRisingStarMaxCount", "VALUE");
		}
		else
		{
			petMaxStar = 5;
		}
	}

	private int petMaxStar;
	public int mPetMaxStar
	{
		get
		{
			return petMaxStar;
		}
	}

	public void SetPetData(DataTable.NiceTable table)
	{
		if (table == null)
		{
			LOG.logError("pet data from server is null");
			return;
		}
		// The list is rebuilt from scratch. mUsingPetData is replaced only when a server record
		// marks a pet as in use.
		ClearPetData();

		//初始化拥有的宠物
		foreach (DataTable.DataRecord serverRecord in table.GetAllRecord().Values)
		{
			PetData data = InitPetDataByServerRecord(serverRecord, true);
			mRolePetList.Add(data);
		}

		//初始化没有拥有的宠物
		foreach (DataTable.DataRecord configRecord in DataCenter.mPetConfig.GetAllRecord().Values)
		{
			bool bOpen = (bool)configRecord["OPEN"];
			if (!bOpen)
			{
				continue;
			}

			int index = (int)configRecord["INDEX"];
			// Owned pets were added first, so this skips config entries the role already has.
			if (HaveByIndex(index))
			{
				continue;
			}

			PetData data = new PetData(index);
			data.mbHave = false;

			//初始化默认宠物问候语
			InitPetDataGreetingFromConfig(configRecord, data);
			// Evolve level is still 1 here, so the scan starts from the first evolve record.
			data.InitEvolveMaxLevel();

			mRolePetList.Add(data);
		}

		//对宠物列表排序
		SortRolePetList();
	}

	//通过服务器数据初始化宠物数据
	public PetData InitPetDataByServerRecord(DataTable.DataRecord serverRecord, bool bSelf)
	{
		int petIndex = (int)serverRecord["PET_INDEX"];
		PetData data = new PetData(petIndex);
		data.mID = (int)serverRecord["ID"];
		data.mLevel = (int)serverRecord["LEVEL"];
		data.mExp = (int)serverRecord["EXP"];
		data.mStar = (int)serverRecord["STAR"];
		data.mEvolveLevel = (int)serverRecord["EVOLVE"];
		byte bUsing = (byte)serverRecord["USE_SLOT"];
		data.mbUsing = (bool)serverRecord["USE_SLOT"];
		data.mName = (string)serverRecord["NAME"];
		data.mGreeting = (string)serverRecord["TIP"];

		//装备初始化
		for (int i = 1; i <= data.mEquipList.Count; ++i)
		{
			int equipLevel = (int)serverRecord["EQUIP_" + i];
			data.mEquipList[i - 1] = equipLevel;
		}

		for (int i = 1; i <= data.mSkillLevelLsit.Count; ++i)
		{
			int skillLevel = (int)serverRecord["SKILL_" + i];
			data.mSkillLevelLsit[i - 1] = skillLevel;
		}

		data.mExpireTime = (int)serverRecord["EXPIRE_TIME"];

		DataTable.DataRecord petConfigRecord = DataCenter.mPetConfig.GetRecord(data.mIndex);
		if (petConfigRecord != null)
		{
			data.mQualityLevel = (int)petConfigRecord["QUALITY_LEVEL"];
			data.mType = (int)petConfigRecord["TYPE"];
			// A pet is marked as owned only when its config record exists.
			data.mbHave = true;
		}
		else
		{
			LOG.logError("PetConfig DataRecord is null >>>" + data.mIndex.ToString());
		}

		// Must follow the EVOLVE assignment, because the scan starts from mEvolveLevel.
		data.InitEvolveMaxLevel(); //从配置表初始化最大进化等级

		if (petConfigRecord != null)
		{
			// Empty server names and tips fall back to the config name and default greeting.
			if (data.mName == string.Empty)
			{
				data.mName = (string)petConfigRecord["NAME"];
			}
			if (data.mGreeting == string.Empty)
			{
				InitPetDataGreetingFromConfig(petConfigRecord, data);
			}
		}

		// Passing bSelf as false builds the data without changing the role's in-use pet.
		if (bSelf && data.mbUsing)
		{
			mUsingPetData = data;
		}

		return data;
	}

	//默认宠物问候语
	private void InitPetDataGreetingFromConfig(DataTable.DataRecord v, PetData data)
	{
		int groupID = (int)v["TALK"];
		string des = string.Empty;

		foreach (DataTable.DataRecord chatRecord in DataCenter.mMonsterChat.GetAllRecord().Values)
		{
			// Takes the first chat record of the group in enumeration order; with no match the
			// greeting becomes an empty string.
			if ((int)chatRecord["GROUP_ID"] == groupID)
			{
				des = (string)chatRecord["CHAT_TEXT"];
				break; //只取第一个
			}
		}

		data.mGreeting = des;
	}

	//清除宠物数据
	private void ClearPetData()
	{
		mRolePetList.Clear();
	}

	//判断是否拥有此宠物
	private bool HaveByIndex(int index)
	{
		foreach (PetData petData in mRolePetList)
		{
			if (petData.mIndex == index)
			{
				return true;
			}
		}
		return false;
	}

	//宠物列表根据宠物索引查找列表数据
	public PetData GetPetDataByIndex(int index)
	{
		foreach (PetData petData in mRolePetList)
		{
			if (petData.mIndex == index)
			{
				return petData;
			}
		}
		return null;
	}

	//通过宠物Id查找宠物数据
	public PetData GetPetDataByID(int ID)
	{
		foreach (PetData petData in mRolePetList)
		{
			if (petData.mID == ID)
			{
				return petData;
			}
		}
		return null;
	}

	public void SortRolePetList()
	{
		mRolePetList.Sort(SortPet);
	}

	/// <summary>
	/// Five keys are passed to UICommon.SortList in this order: composable, owned, level, star,
	/// index.
	/// </summary>
	int SortPet(PetData a, PetData b)
	{
		// CanCompose reads item counts and config on every comparison.
		SortListParam param_0 = new SortListParam(a.CanCompose(), b.CanCompose(), false);
		SortListParam param_1 = new SortListParam(a.mbHave, b.mbHave, false);
		SortListParam param_2 = new SortListParam(a.mLevel, b.mLevel, false);
		SortListParam param_3 = new SortListParam(a.mStar, b.mStar, true);
		SortListParam param_4 = new SortListParam(a.mIndex, b.mIndex, true);

		return UICommon.SortList(param_0, param_1, param_2, param_3, param_4);
	}

	//设置激活状态
	public void PetFightSuccess(int ID)
	{
		PetData petData = GetPetDataByID(ID);

		// Selecting the in-use pet clears it. Selecting another pet makes it the in-use pet and
		// clears the flag on the previous one.
		if (petData.mbUsing)
		{
			petData.mbUsing = false;
			mUsingPetData = null;
		}
		else
		{
			petData.mbUsing = true;
			if (mUsingPetData != null)
			{
				mUsingPetData.mbUsing = false;
			}
			mUsingPetData = petData;
		}
	}

	/// <summary>
	/// 宠物能否合成
	/// </summary>
	/// <returns></returns>
	public bool CanCompose()
	{
		foreach (var petData in mRolePetList)
		{
			if (petData.CanCompose())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 能否升星
	/// </summary>
	/// <returns></returns>
	public bool CanRisingStar()
	{
		foreach (var petData in mRolePetList)
		{
			if (petData.CanRisingStar())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 能否出战和没有出战的宠物
	/// </summary>
	/// <returns></returns>
	public bool CanFightAndNoUsing()
	{
		// A pet with index 0 is treated the same as having no pet in use.
		if ((mUsingPetData == null) ||
			(mUsingPetData != null && mUsingPetData.mIndex == 0))
		{
			foreach (var petData in mRolePetList)
			{
				if (petData.mbHave)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 是否有宠物可以穿装备
	/// </summary>
	/// <returns></returns>
	public bool CanWearEquip()
	{
		foreach (var petData in mRolePetList)
		{
			if (petData.mbHave)
			{
				if (petData.CanWearEquip())
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 是否可以进化
	/// </summary>
	/// <returns></returns>
	public bool CanEvolve()
	{
		foreach (var petData in mRolePetList)
		{
			if (petData.mbHave && petData.CanEvolve())
			{
				return true;
			}
		}

		return false;
	}

	public bool CanUpgradeSkill()
	{
		foreach (var petData in mRolePetList)
		{
			if (petData.mbHave && petData.CanUpgradeSkill())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 是否可以喂食
	/// </summary>
	/// <returns></returns>
	public bool CanFeed()
	{
		foreach (var petData in mRolePetList)
		{
			if (petData.mbHave && petData.CanFeed())
			{
				return true;
			}
		}
		return false;
	}

	//添加宠物更新数据请求
	public void RefreshPetDataFromServer()
	{
		var req = Net.StartEvent("CS_RequestPetList") as CS_RequestPetList;
		req.Start((resp)=>
			{
				// SetPetData logs a null table and leaves the list unchanged.
				DataTable.NiceTable serverTable = resp.getTable("PET_DATA");
				SetPetData(serverTable);
			}, null, null);
	}
}
