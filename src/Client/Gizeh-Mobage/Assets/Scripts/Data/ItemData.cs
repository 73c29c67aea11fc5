/*
 * Holds one item stack's index, count and type, and answers use, level, quality and compose
 * questions from the ItemData config. The constructor sets nothing, so mType stays 0 until
 * SetRecordInfo copies it from config, and CanCompose and IsFrangment depend on it. GetRecord
 * loads the record on first use and caches it.
 */
using DataTable;
using ClientLocalMessages;
public class ItemData
{
	#region Variable define
	public int mIndex;
	public int mType;
	public int mNum;
	public int mExpireTime;

	public bool mbNew;
	private DataRecord mRecord;
	public ItemData()
	{
		
	}

	public void SetRecordInfo()
	{
		DataRecord record = GetRecord();
		if (record == null)
		{
			return;
		}
		mType = (int)record["TYPE"];
		
		return;
	}

	public int GetNeedFragmentCount()
	{
		DataTable.DataRecord recordComposition = null;
		// Takes the first composition row whose ITEM_INDEX equals mIndex. If none matches, it logs
		// an error and returns 0.
		foreach (DataTable.DataRecord record in DataCenter.mEquipComposition.GetAllRecord().Values)
		{
			if ((int)record["ITEM_INDEX"] == mIndex)
			{
				recordComposition = record;
				break;
			}
		}
		if (recordComposition == null)
		{
			LOG.logError(string.Format("EquipComposition have not index = {0}", mIndex));
			return 0;
		}
		int ret =(int) recordComposition["ITEM_NUM"];

		return ret;
	}

	public bool CanCompose()
	{
		// Only equipment fragments can compose; for example, holding 8 against a need of 10 gives
		// false.
		if (mType == (int)ITEM_TYPE.ITEM_EQUIP_FRANGMENT)
		{
			return mNum >= GetNeedFragmentCount();
		}
		return false;
	}

	#endregion

	#region Function

	public bool CanUse()
	{
		DataRecord record = GetRecord();
		if (record != null)
		{
			return (bool)record["USE"];
		}
		return false;
	}

	public bool HaveEnoughLevelUse()
	{
		// With no config record, the required level defaults to 1.
		int needlevel = 1;
		DataRecord record = GetRecord();
		if (record != null)
		{
			needlevel =  (int)record["LEVEL"];
		}
		return CharacterGameData.Self.mRoleBaseData.mLevel >= needlevel;
	}
	
	public DataRecord GetRecord()
	{
		if (mRecord == null)
		{
			// A missing record is not cached, so each call queries the table again and logs again.
			mRecord = DataCenter.mItemConfig.GetRecord(mIndex);
			if (mRecord == null)
			{
				LOG.logError("ItemConfig DataRecord is null >>> " + mIndex.ToString());
			}
		}
		return mRecord;
	}

	public int GetQuality()
	{
		DataRecord record = GetRecord();
		if (record != null)
		{
			return (int)record["QUALITY"];
		}
		// Missing config reports quality 1.
		return 1;
	}

	public bool IsFrangment()
	{
		ITEM_TYPE type = (ITEM_TYPE)mType;
		return type == ITEM_TYPE.ITEM_PET_FRANGMENT || type == ITEM_TYPE.ITEM_FRANGMENT;
	}
	#endregion
}
