/*
 * Keeps the role's inventory as a flat list of ItemData, one entry per item id (mIndex). Entries
 * are found by linear search. SetItemData loads server rows into the list. AddItemCount and
 * ReduceItemCount adjust counts, create or drop entries, and fire CHAR_ADD_ITEM or
 * CHAR_REMOVE_ITEM events. The query helpers filter by type or count, and a sort orders the list
 * by composability.
 */
using System;
using System.Collections.Generic;
using DataTable;
using ClientLocalMessages;
public class RoleItemData
{
	public List<ItemData> mItemDataList
		= new List<ItemData>();

	public void SetItemData(NiceTable dataTable)
	{
		if (dataTable == null)
		{
			LOG.logError("NiceTable is null");
			return;
		}
		Dictionary<int, DataRecord> mapTable = dataTable.GetAllRecord();
		foreach (KeyValuePair<int, DataRecord> record in mapTable)
		{
			DataRecord itemRecord = record.Value;
			ItemData data = new ItemData();
			data.mIndex = (int)itemRecord["ITEM_INDEX"];
			data.mNum = (int)itemRecord["ITEM_NUM"];
			data.mExpireTime = (int)itemRecord["EXPIRE_TIME"];
			data.SetRecordInfo();
			// Rows with zero count or id 0 or below are skipped. Records are appended to the
			// current list.
			if (data.mNum > 0 && data.mIndex > 0)
			{
				AddItemData(data);
			}
		}
	}

	public void AddItemData(ItemData data)
	{
		mItemDataList.Add(data);
	}

	private void RemoveData(ItemData data)
	{
		mItemDataList.Remove(data);
	}

	public ItemData AddItemCount(int itemID, int count)
	{
		ItemData data = GetItemDataByID(itemID);
		if (data != null)
		{
			data.mNum += count;
		}
		else
		{
			// An unknown id gets a fresh entry with expiry -1. It is marked new so the UI can flag
			// it, and it uses the given count as its starting amount.
			data = InitItemData(itemID);
			data.mNum = count;
			data.mbNew = true;
			AddItemData(data);
		}
		GameLogicEventMessage.NotifyEvent(LocalEventType.CHAR_ADD_ITEM, itemID);


		return data;
	}

	public void ReduceItemCount(int itemID, int count)
	{
		bool needRemove = false;
		// Nothing changes unless the stack holds at least count. For example, with 3 held,
		// reducing by 3 empties and removes the entry, while reducing by 4 only logs an error.
		if (HavEnoughItem(itemID, count))
		{
			ItemData data = GetItemDataByID(itemID);
			if (data != null)
			{
				data.mNum -= count;
				needRemove = data.mNum == 0;
				if (needRemove)
				{
					RemoveData(data);
				}
			}

			GameLogicEventMessage.NotifyEvent(LocalEventType.CHAR_REMOVE_ITEM, itemID);
		}
		else
		{
			LOG.logError("not have enough item>>>>>>" + itemID.ToString());
		}
	}

	public bool HavEnoughItem(int itemID, int count)
	{
		ItemData data = GetItemDataByID(itemID);
		if (data != null)
		{			
			return data.mNum >= count;
		}
		return false;
	}

	public int GetItemCountByID(int itemID)
	{
		ItemData data = GetItemDataByID(itemID);
		if (data != null)
		{
			return data.mNum;
		}
		return 0;
	}

	public ItemData GetItemDataByID(int itemID)
	{
		// Returns the first entry with this id, or null if none has it.
		foreach(ItemData data in mItemDataList)
		{
			if (data.mIndex == itemID)
			{
				return data;
			}
		}
		return null;
		
	}

	public ItemData InitItemData(int itemID)
	{
		ItemData itemData = new ItemData();
		itemData.mExpireTime = -1;
		itemData.mIndex = itemID;
		itemData.mNum = 0;
		
		itemData.SetRecordInfo();
		return itemData;
	}

	public List<ItemData> GetGemData()
	{
		List<ItemData> retList =  GetItemDataByType((int)ITEM_TYPE.ITEM_GEM);

		return retList;
	}

	public List<ItemData> GetItemDataByType(int type)
	{
		List<ItemData> retList = new List<ItemData>();
		foreach(ItemData itemdata in mItemDataList)
		{
			// Entries with a count of 0 or less are left out.
			if (itemdata.mType == type && itemdata.mNum > 0)
			{
				retList.Add(itemdata);
			}
		}
		return retList;
	}

	public int GetItemIDByType(int type)
	{
		// Returns the first matching id regardless of count, or 0 if no entry has this type.
		int nID = 0;
		foreach (ItemData itemdata in mItemDataList)
		{
			if (itemdata.mType == type)
			{
				nID = itemdata.mIndex;
				break;
			}
		}
		return nID;
	}

	public void RemoveNew(int index)
	{
		ItemData itemdata = GetItemDataByID(index);
		if (itemdata != null)
		{
			itemdata.mbNew = false;
		}
	}

	public void SortItemDataByCanCompose()
	{
		mItemDataList.Sort(SortByCanCompose);
	}

	private int SortByCanCompose(ItemData a, ItemData b)
	{
		bool canComposeA = a.CanCompose();
		bool canComposeB = b.CanCompose();

		// Keys are passed in priority order: composability, quality, type, then item id. The first
		// two are built with false as the third argument, unlike the last two.
		SortListParam composeParam = new SortListParam(canComposeA, canComposeB, false);
		SortListParam qualityParam = new SortListParam(a.GetQuality(), b.GetQuality(), false);
		SortListParam typeParam = new SortListParam(a.mType, b.mType);
		SortListParam indexParam = new SortListParam(a.mIndex, b.mIndex);
		return UICommon.SortList(new SortListParam[] { composeParam, qualityParam, typeParam, indexParam});
	}

	public bool HaveEquipFrangmentCanCompose()
	{
		for (int i = 0; i < mItemDataList.Count; i++)
		{
			if (mItemDataList[i].mType == (int)ITEM_TYPE.ITEM_EQUIP_FRANGMENT 
				&& mItemDataList[i].CanCompose())
			{
				return true;
			}
		}
		return false;
	}
}
