/*
 * Builds the left-hand welfare category tabs. LeftSlot holds a welfare ID and a display name, and
 * WelfareTypeSlot binds one LeftSlot to a tab object. It writes the name into both the selected
 * and unselected children and stores the ID on the tab's button as WELFARE_ID. InitInfo must run
 * before Selected or UnSelected, which do nothing until the two children have been found. Each
 * toggle also refreshes the red point.
 */
using Logic;
using UnityEngine;

public class LeftSlot
{
	public int mWelfareID;
	public string mName = "";

	public LeftSlot()
	{
	}

	public CASH_TYPE GetCashType()
	{
		return CharacterGameData.Self.mWelfareData.GetCashTypeByWelfareIDFromConfig(mWelfareID);
	}

	/// <summary>
	/// Equality depends on mWelfareID alone; the name is ignored.
	/// </summary>
	override public bool Equals(object obj)
	{
		if( mWelfareID == (obj as LeftSlot).mWelfareID )
		{
			return true;
		}
		return false;
	}
}

public class WelfareTypeSlot
{
	GameObject mObj = null;
	GameObject mSelected = null;
	GameObject mUnSelected = null;
	public LeftSlot mLeftSlot;

	public WelfareTypeSlot(GameObject obj, LeftSlot slot)
	{
		mObj = obj;
		mLeftSlot = slot;
	}

	public void InitInfo()
	{
		if( mObj == null ) return;

		mSelected = GameCommon.FindObject(mObj, "selected");
		mUnSelected = GameCommon.FindObject(mObj, "unselected");

		GameCommon.SetAllLabelText(mSelected, mLeftSlot.mName);
		GameCommon.SetAllLabelText(mUnSelected, mLeftSlot.mName);

		GameCommon.GetButtonData(mObj, "welfare_left_slot_btn").set("WELFARE_ID", mLeftSlot.mWelfareID);

		UnSelected();
	}
	void SetRedPoint()
	{
		GameObject redPoint = GameCommon.FindObject(mObj, "sprite_left_red_point");
		// Limit-gift tabs show a plain red point, with no count, whenever
		// WelfareWindow.mFirstRefreshed is set. Other tabs show how many rewards can be claimed
		// and hide the point when that count is zero.
		if( mLeftSlot.GetCashType() == CASH_TYPE.CASH_LIMIT_GIFT )
		{
			redPoint.SetActiveBetter(WelfareWindow.mFirstRefreshed);

			GameCommon.SetUIVisiable(redPoint, "label_red_point_count", false);
			if( WelfareWindow.mFirstRefreshed )
			{
				UISprite sprite = redPoint.GetComponent<UISprite>();
				if( sprite != null )
				{
					sprite.spriteName = "hongdiantishi";
					sprite.MakePixelPerfect();
				}
			}
		}
		else
		{
			// 可领取奖励数量
			WelfareActivities welfareActivitys = CharacterGameData.Self.mWelfareData.GetActivitiesByWelfareID(mLeftSlot.mWelfareID, 0);
			// With no activity data the red point is left in whatever state it already had.
			if( welfareActivitys == null ) return;
			int count = welfareActivitys.HaveWelfareCanGet();
			redPoint.SetActiveBetter(count > 0);

			GameCommon.SetUIVisiable(redPoint, "label_red_point_count", count > 0);
			if( count > 0 )
			{
				GameCommon.SetUIText(redPoint, "label_red_point_count", count.ToString());
				UISprite sprite = redPoint.GetComponent<UISprite>();
				if( sprite != null )
				{
					sprite.spriteName = "hongdiantishi_2";
					sprite.MakePixelPerfect();
				}
			}

		}
	}

	public void Selected()
	{
		if( mSelected == null || mUnSelected == null ) return;
		SetRedPoint();
		mSelected.SetActiveBetter(true);
		mUnSelected.SetActiveBetter(false);
	}

	public void UnSelected()
	{
		if( mSelected == null || mUnSelected == null ) return;
		SetRedPoint();
		mSelected.SetActiveBetter(false);
		mUnSelected.SetActiveBetter(true);
	}
}
