/*
 * Confirmation dialog for monthly sign-in that shows a day's reward and one of two modes.
 * mSignPrevious shows a price with a currency icon; mSignLater shows mResourceText. Callers set
 * the public fields, mMonthlySignDayInfo above all, before opening. Refresh replaces the base
 * refresh, so no dialog text or countdown is applied, and redraws the title, reward name, icon,
 * category row and description from those fields. OnClose clears the mode flags and the price
 * fields.
 */
using UnityEngine;

public class MonthlySignConfirmWindow : MessageWindow
{
	public RESOURCE_TYPE mResourceType = RESOURCE_TYPE.RESOURCE_GOLD;
	public int mResourceIndex = 0;
	public int mResourceNum = 0;
	public string mResourceText = string.Empty;
	public MonthlySignDayInfo mMonthlySignDayInfo = null;

	public bool mSignPrevious = false;
	public bool mSignLater = false;

	public MonthlySignConfirmWindow()
	{
	}

	public override bool Refresh(object param)
	{	
		SetLabel();
		VisibleButton();
		SetTitle();
		SetName();
		SetSmallTip();
		SetPart();
		SetDescribe();
		SetPrevious();
		SetLater();

		return true;
	}

	private void SetTitle()
	{
		UISprite sprite = GetComponent<UISprite>("sprite_title");
		// If both flags are set, the later sprite wins because its assignment runs second.
		if (mSignPrevious)
		{
			sprite.spriteName = "qd3_bq_2";
		}

		if (mSignLater)
		{
			sprite.spriteName = "qd3_bq_1";
		}
	}

	private void SetName()
	{
		UICommon.SetResName(mGameObjUI, "label_name", mMonthlySignDayInfo.mType, mMonthlySignDayInfo.mIndex, mMonthlySignDayInfo.mNum);
	}

	private void SetSmallTip()
	{
		GameObject gameObj = GameCommon.FindObject(mGameObjUI, "small_tips_button");
		UICommon.SetResSprite(gameObj, "sprite_icon", mMonthlySignDayInfo.mType, mMonthlySignDayInfo.mIndex);
		UICommon.SetResFrameSprite(gameObj, "sprite_frame", mMonthlySignDayInfo.mType, mMonthlySignDayInfo.mIndex, mMonthlySignDayInfo.mNum);
		SetText("label_count", mMonthlySignDayInfo.mNum.ToString());

		// The reward type and index are stored in the tips button's event data for use when it is
		// clicked.
		NiceData data = gameObj.GetComponent<UIButtonEvent>().mData;
		data.set("TYPE", mMonthlySignDayInfo.mType);
		data.set("INDEX", mMonthlySignDayInfo.mIndex);
	}

	private void SetPart()
	{
		// Type 5 reads DES_TYPE from the item config and type 6 uses the equipment part name. Any
		// other type hides the part row and shows one translated label instead.
		if (mMonthlySignDayInfo.mType == 5)
		{
			SetVisible("label_part_special", false);
			SetVisible("part", true);
			string describe = (string)DataCenter.mItemConfig.GetData(mMonthlySignDayInfo.mIndex, "DES_TYPE");
			SetText("label_part_code", describe);
		}
		else if (mMonthlySignDayInfo.mType == 6)
		{
			SetVisible("label_part_special", false);
			SetVisible("part", true);
			string part = UICommon.GetEquipPartName(mMonthlySignDayInfo.mIndex, false);
			SetText("label_part_code", part);
		}
		else
		{
			SetVisible("label_part_special", true);
			SetVisible("part", false);
			SetText("label_part_special", GameCommon.Translate("资源"));
		}
	}

	private void SetDescribe()
	{
		string describe = UICommon.GetResDescribe(mMonthlySignDayInfo.mIndex, mMonthlySignDayInfo.mType);
		SetText("label_describe", describe);
	}

	private void SetPrevious()
	{
		// Each mode method does nothing when its flag is false. With neither flag set, both mode
		// panels keep their current visibility.
		if (!mSignPrevious)
		{
			return;
		}

		SetVisible("sign_later", false);
		SetVisible("sign_previous", true);
		SetText("label_price", mResourceNum.ToString());

		string atlasName = string.Empty;
		string spriteName = string.Empty;
		// The out parameters receive the atlas and sprite used for the currency icon.
		UICommon.GetResourceAtlasAndSprite(mResourceType, mResourceIndex, out atlasName, out spriteName);

		GameCommon.SetUISprite(mGameObjUI, "sprite_currency", atlasName, spriteName);
	}

	private void SetLater()
	{
		if (!mSignLater)
		{
			return;
		}

		SetVisible("sign_later", true);
		SetVisible("sign_previous", false);
		SetText("label_sign_describe", mResourceText);
	}

	protected override string OKButtonName()
	{
		return "monthly_message_ok_button";
	}

	protected override string CancelButtonName()
	{
		return "monthly_message_cancel_button";
	}

	public override void OnClose()
	{
		base.OnClose();

		mResourceIndex = 0;
		mResourceNum = 0;
		mResourceText = string.Empty;
		mSignPrevious = false;
		mSignLater = false;
	}
}
