/*
 * Fills the right-hand welfare entries from a WelfareActivity. WelfareCommonSlot and
 * WelfareGrowthFundSlot each run SetBefore, SetMiddle and SetAfter in that order: a header chosen
 * by cash type, a grid of reward icons, then the claim button and its caption.
 * WelfareWeekMontForeverSlot instead shows the immediate and daily diamond amounts from the
 * recharge config, the remaining days, and a claim or recharge button. Every slot writes its
 * activity into the button data as WELFARE_ACTIVITY, and mObj and mWelfareActivity must be set
 * before SetInfo is called.
 */
using Logic;
using UnityEngine;
using System.Collections.Generic;

public class WelfareCommonSlot
{
	public GameObject mObj;
	public WelfareActivity mWelfareActivity;
	/// <summary>
	/// The day chosen in the seven-day view; only the CASH_SEVEN_DAY branch of SetAfter reads it.
	/// </summary>
	public int mSevenDaySelectDay;

	public WelfareCommonSlot()
	{
	}

	public void SetInfo()
	{
		SetBefore();
		SetMiddle();
		SetAfter();
	}

	void SetBefore()
	{
		// Logs and stops when the slot has no activity or no object; SetAfter performs the same
		// check on its own.
		if( mWelfareActivity == null || mObj == null )
		{
			LOG.logError("data init error");
			return;
		}

		GameObject beforeInfo = GameCommon.FindObject(mObj, "before_info");

		CASH_TYPE cashType = mWelfareActivity.mWelfareType;
		bool isLogin = cashType == CASH_TYPE.CASH_LOGIN;
		bool isLimitGift = cashType == CASH_TYPE.CASH_LIMIT_GIFT;
		bool isCost = cashType == CASH_TYPE.CASH_COST;
		bool isOnce = cashType == CASH_TYPE.CASH_ONCE || cashType == CASH_TYPE.CASH_TOTAL; // 充值占时属于 total
		bool isSevenDay = cashType == CASH_TYPE.CASH_SEVEN_DAY;
        bool isLevelWelfare = cashType == CASH_TYPE.CASH_LEVEL_WELFARE;

		// Each header element's visibility is set for every type before its text is written, so an
		// element belonging to a different cash type ends up hidden.
		GameCommon.SetUIVisiable(beforeInfo, "label_day", isLogin);
		if( isLogin )	// 天数
		{
			// The login day is built from mParam1 split into tens and units: 7 gives "7", 20 gives
			// "20", and 13 gives "10" plus "3", that is "103". Every tens digit of 3 or more falls
			// into the last branch, so 45 gives "305". The result is wrapped as "#...$".
			int firTemp = mWelfareActivity.mParam1 / 10;
			int secTemp = mWelfareActivity.mParam1 % 10;
			string finStrTemp = string.Empty;
			if( firTemp == 0 )
			{
				finStrTemp = secTemp.ToString();
			}
			else if( firTemp == 1 )
			{
				finStrTemp = secTemp == 0 ? "10" : "10" + secTemp.ToString();
			}
			else if( firTemp == 2 )
			{
				finStrTemp = secTemp == 0 ? "20" : "20" + secTemp.ToString();
			}
			else
			{
				finStrTemp = secTemp == 0 ? "30" : "30" + secTemp.ToString();
			}
			GameCommon.SetUIText(mObj, "label_day", string.Format("#{0}$", finStrTemp));
		}

		GameCommon.SetUIVisiable(beforeInfo, "limit_time_gift", isLimitGift);
		if( isLimitGift )	// 限时礼包
		{
			GameCommon.SetUIText(mObj, "label_price_original", mWelfareActivity.mParam2.ToString());
			GameCommon.SetUIText(mObj, "label_price_now", mWelfareActivity.mParam3.ToString());
		}

		GameCommon.SetUIVisiable(beforeInfo, "label_total_cost", isCost);
		if( isCost )	// 累积消费
		{
			GameCommon.SetUIText(mObj, "label_total_cost", mWelfareActivity.mParam1.ToString());
		}

		// label_cash is shared between types: single and total recharge write mParam1, and
		// seven-day writes mParam2.
		GameCommon.SetUIVisiable(beforeInfo, "label_cash", isOnce || isSevenDay);
		if( isOnce ) 	// 单笔充值
		{
			GameCommon.SetUIText(mObj, "label_cash", string.Format("{0}$", mWelfareActivity.mParam1));
		}
		else if( isSevenDay )	// 累计充值
		{
			GameCommon.SetUIText(mObj, "label_cash", string.Format("{0}$", mWelfareActivity.mParam2));
		}

        // Unlike the other header fields, the level label and price are looked up under mObj
        // rather than beforeInfo. The level comes from mParam4 and the price from mParam3.
        GameCommon.SetUIVisiable(mObj, "label_level", isLevelWelfare);         // 等级开启
        if (isLevelWelfare)
        {
            GameCommon.SetUIText(mObj, "label_level", string.Format(GameCommon.Translate("{0}级"), mWelfareActivity.mParam4));
            GameCommon.SetUIText(mObj, "label_price", mWelfareActivity.mParam3.ToString());
        }
	}

	void SetMiddle()
	{
		// Without a middle_info grid the reward row is skipped, but SetAfter still runs.
		UIGrid grid = GameCommon.FindComponent<UIGrid>(mObj, "middle_info");
		if( grid == null ) return;

		// The grid is sized to the reward count. index walks mResRewardList and
		// mResRewardShowEffectList in step with the grid's children, so both lists must hold at
		// least as many entries as there are children.
		grid.MaxCount = mWelfareActivity.mResRewardList.Count;

		List<Transform> childList = grid.GetChildList();

		int index = 0;
		UISprite sprite = null;
		UILabel label = null;
		foreach( Transform child in childList )
		{
			GameObject obj = child.gameObject;
			ResourceReward resReward = mWelfareActivity.mResRewardList[index];

			UICommon.SetResFrameSprite(obj, "sprite_frame", resReward.mRewardType, resReward.mRewardID, resReward.mRewardCount);
			sprite = GameCommon.FindComponent<UISprite>(obj, "sprite_icon");
			UICommon.SetResSprite(sprite.gameObject, resReward.mRewardType, resReward.mRewardID);

			label = GameCommon.FindComponent<UILabel>(obj, "label_count");
			if( label != null && sprite != null )
			{
				label.text = resReward.mRewardCount.ToString();
				// 根据文本框宽度, 设置多个文字时, 文字的显示位置.
				Vector3 tempVec1 = label.transform.localPosition;
				// A count wider than the icon width minus 10 is centred at x=0; otherwise it is
				// right-aligned at x=-15. With an 80-wide icon, a 75-wide count is over 70 and so
				// is centred.
				if( label.printedSize.x > ( sprite.width - 10 ) )
				{
					label.alignment = NGUIText.Alignment.Center;
					label.transform.localPosition = new Vector3(0, tempVec1.y, tempVec1.z);
				}
				else
				{
					label.alignment = NGUIText.Alignment.Right;
					label.transform.localPosition = new Vector3(-15, tempVec1.y, tempVec1.z);
				}
			}

			GameCommon.SetUIVisiable(obj, "effect", mWelfareActivity.mResRewardShowEffectList[index]);

			// The tips button's data receives TYPE and INDEX, where INDEX holds the reward ID
			// rather than the loop index.
			NiceData tempData = GameCommon.FindComponent<UIButtonEvent>(obj, "small_tips_button").mData;
			if( tempData != null )
			{
				tempData.set("TYPE", resReward.mRewardType);
				tempData.set("INDEX", resReward.mRewardID);
			}

			index += 1;
		}
		grid.Reposition();
	}

	void SetAfter()
	{
		if( mWelfareActivity == null || mObj == null )
		{
			LOG.logError("data init error");
			return;
		}

		// These are the defaults: claim text, no description and a button that is not greyed. Each
		// cash-type branch below changes only what it needs, and a type that matches no branch
		// keeps these values.
		string btnText = GameCommon.Translate("领取");
		string label = "";
		bool grayed = false;

		CASH_TYPE cashType = mWelfareActivity.mWelfareType;
		if( cashType == CASH_TYPE.CASH_LIMIT_GIFT )
		{
			btnText = GameCommon.Translate("购买");
			UILabel labelDes = GameCommon.FindComponent<UILabel>(mObj, "label_btn_describe");
			// The remaining purchase count picks the description colour, and a count of zero or
			// less also greys the button. The text reads remaining over mParam4, for example
			// "2/5".
			if( mWelfareActivity.SurplusBuyCount > 0 )
			{
				labelDes.color = Color.white;
				labelDes.effectColor = new Color(80.0f / 255.0f, 40.0f / 255.0f, 110.0f / 255.0f);
			}
			else
			{
				labelDes.color = new Color(240.0f / 255.0f, 30.0f / 255.0f, 50.0f / 255.0f);
				labelDes.effectColor = new Color(60.0f / 255.0f, 10.0f / 255.0f, 10.0f / 255.0f);
			}
			label = string.Format("{0}/{1}", mWelfareActivity.SurplusBuyCount, mWelfareActivity.mParam4);
			if( mWelfareActivity.SurplusBuyCount <= 0 )
			{
				grayed = true;
			}
		}
		else if( cashType == CASH_TYPE.CASH_TOTAL )
		{
			// When a total recharge cannot yet be claimed, the button becomes a recharge prompt
			// showing TotalCount over mParam1, for example "300/500".
			if( ! mWelfareActivity.CanGet )
			{
				btnText = GameCommon.Translate("去充值");
				UILabel labelDes = GameCommon.FindComponent<UILabel>(mObj, "label_btn_describe");
				labelDes.color = Color.white;
				labelDes.effectColor = new Color(65.0f / 255.0f, 25.0f / 255.0f, 5.0f / 255.0f);
				label = string.Format("{0}/{1}", mWelfareActivity.TotalCount, mWelfareActivity.mParam1);
			}
		}
		else if( cashType == CASH_TYPE.CASH_COST )
		{
			if( ! mWelfareActivity.CanGet )
			{
				grayed = true;
			}
		}
		else if( cashType == CASH_TYPE.CASH_ONCE )
		{
			// A single recharge only swaps the text; the button stays yellow and no description is
			// shown.
			if( ! mWelfareActivity.CanGet )
			{
				btnText = GameCommon.Translate("去充值");
			}
		}
		else if( cashType == CASH_TYPE.CASH_LOGIN )
		{
			if( ! mWelfareActivity.CanGet )
			{
				grayed = true;
			}
		}
		else if( cashType == CASH_TYPE.CASH_SEVEN_DAY )
		{
			if( ! mWelfareActivity.CanGet )
			{
				btnText = GameCommon.Translate("去充值");
				UILabel labelDes = GameCommon.FindComponent<UILabel>(mObj, "label_btn_describe");
				labelDes.color = Color.white;
				labelDes.effectColor = Color.black;
				// Seven-day progress shows the server's cumulative amount for the selected day
				// over mParam2, or zero when no activity data is found. The button is greyed when
				// the selected day is not the server's current seven-day index.
				int serCumNum = 0;
				WelfareActivities tempWelActivities = CharacterGameData.Self.mWelfareData.GetActivitiesByWelfareID(mWelfareActivity.mWelfareID, 0);
				if( tempWelActivities != null )
				{
					serCumNum = tempWelActivities.GetServerCumulativeNum(mSevenDaySelectDay);
				}
				label = string.Format("{0}/{1}", serCumNum, mWelfareActivity.mParam2);
				if( mWelfareActivity.GetServerSevenDayIndex() != mSevenDaySelectDay )
				{
					grayed = true;
				}
			}
		}
        else if (cashType == CASH_TYPE.CASH_LEVEL_WELFARE)
        {
            btnText = GameCommon.Translate("购买");
            // For level welfare, an entry that cannot be claimed greys the button. A claimable
            // entry with fewer diamonds than the mParam3 price keeps the button yellow and
            // switches its text to the recharge prompt.
            if (!mWelfareActivity.CanGet)
            {
                grayed = true;
            }
            else
            {
                grayed = false;
                if (mWelfareActivity.mParam3 > CharacterGameData.Self.mRoleBaseData.mDiamond)
                {
                    btnText = GameCommon.Translate("去充值");
                }
            }
        }

		// 是否显示文字描述
		GameCommon.SetUIVisiable(mObj, "label_btn_describe", ! string.IsNullOrEmpty(label));
		if( ! string.IsNullOrEmpty(label) )
		{
			// 奖励领取条件
			GameCommon.SetUIText(mObj, "label_btn_describe", label);
		}

		GameCommon.SetUIVisiable(mObj, "sprite_have_get", mWelfareActivity.HadGet);
		GameCommon.SetUIVisiable(mObj, "welfare_right_slot_btn", ! mWelfareActivity.HadGet);
		// The glow shows only for entries that are claimable and unclaimed, and never for limit
		// gifts.
		GameCommon.SetUIVisiable(mObj, "btn_effect", mWelfareActivity.CanGet && ! mWelfareActivity.HadGet && cashType != CASH_TYPE.CASH_LIMIT_GIFT);
		// Once an entry is claimed its button is hidden and sprite_have_get is shown, so the
		// button's position, colour and text are left unchanged.
		if( ! mWelfareActivity.HadGet )
		{
			GameObject obj = GameCommon.FindObject(mObj, "welfare_right_slot_btn");
			// The button drops to y=-10 when a description line is shown; otherwise it sits at the
			// origin.
			obj.transform.localPosition = string.IsNullOrEmpty(label) ? Vector3.zero : new Vector3(0, -10, 0);
			UICommon.SetButtonInfo(obj, grayed ? eButtonLabelOutlineColor.eGray : eButtonLabelOutlineColor.eYellow, true);
			GameCommon.SetAllLabelText(obj, btnText);
			obj.GetButtonData().set("WELFARE_ACTIVITY", mWelfareActivity);
		}
	}

	public void Selected()
	{
	}
	public void UnSelected()
	{
	}
}

public class WelfareGrowthFundSlot
{
	public GameObject mObj;
	public WelfareActivity mWelfareActivity;

	public WelfareGrowthFundSlot()
	{
	}

	public void SetInfo()
	{
		SetBefore();
		SetMiddle();
		SetAfter();
	}
	
	void SetBefore()
	{
		// The growth-fund header shows mParam1 followed by "#".
		GameCommon.SetUIText(mObj, "label_level", string.Format("{0}#", mWelfareActivity.mParam1));
	}

	/// <summary>
	/// Repeats WelfareCommonSlot's reward grid logic, with the same requirement on list lengths and
	/// the same count label placement.
	/// </summary>
	void SetMiddle()
	{
		UIGrid grid = GameCommon.FindComponent<UIGrid>(mObj, "middle_info");
		if( grid == null ) return;
		
		grid.MaxCount = mWelfareActivity.mResRewardList.Count;
		
		List<Transform> childList = grid.GetChildList();
		
		int index = 0;
		UISprite sprite = null;
		UILabel label = null;
		foreach( Transform child in childList )
		{
			GameObject obj = child.gameObject;
			ResourceReward resReward = mWelfareActivity.mResRewardList[index];
			
			UICommon.SetResFrameSprite(obj, "sprite_frame", resReward.mRewardType, resReward.mRewardID, resReward.mRewardCount);
			sprite = GameCommon.FindComponent<UISprite>(obj, "sprite_icon");
			UICommon.SetResSprite(sprite.gameObject, resReward.mRewardType, resReward.mRewardID);
			
			label = GameCommon.FindComponent<UILabel>(obj, "label_count");
			if( label != null && sprite != null )
			{
				label.text = resReward.mRewardCount.ToString();
				// 根据文本框宽度, 设置多个文字时, 文字的显示位置.
				Vector3 tempVec1 = label.transform.localPosition;
				if( label.printedSize.x > ( sprite.width - 10 ) )
				{
					label.alignment = NGUIText.Alignment.Center;
					label.transform.localPosition = new Vector3(0, tempVec1.y, tempVec1.z);
				}
				else
				{
					label.alignment = NGUIText.Alignment.Right;
					label.transform.localPosition = new Vector3(-15, tempVec1.y, tempVec1.z);
				}
			}
			
			GameCommon.SetUIVisiable(obj, "effect", mWelfareActivity.mResRewardShowEffectList[index]);
			
			NiceData tempData = GameCommon.FindComponent<UIButtonEvent>(obj, "small_tips_button").mData;
			if( tempData != null )
			{
				tempData.set("TYPE", resReward.mRewardType);
				tempData.set("INDEX", resReward.mRewardID);
			}
			
			index += 1;
		}
		grid.Reposition();
	}

	void SetAfter()
	{
		GameCommon.SetUIVisiable(mObj, "sprite_have_get", mWelfareActivity.HadGet);
		GameCommon.SetUIVisiable(mObj, "welfare_right_slot_btn", ! mWelfareActivity.HadGet);
		// The growth-fund button is grey when the entry cannot be claimed and yellow otherwise,
		// and it is always labelled claim. The glow needs the entry to be both claimable and
		// unclaimed.
		GameCommon.SetUIVisiable(mObj, "btn_effect", ! mWelfareActivity.HadGet && mWelfareActivity.CanGet);
		if( ! mWelfareActivity.HadGet )
		{
			GameObject obj = GameCommon.FindObject(mObj, "welfare_right_slot_btn");
			eButtonLabelOutlineColor outColor = ! mWelfareActivity.CanGet ? eButtonLabelOutlineColor.eGray : eButtonLabelOutlineColor.eYellow;
			UICommon.SetButtonInfo(obj, outColor, true);
			GameCommon.SetAllLabelText(obj, GameCommon.Translate("领取"));
			obj.GetButtonData().set("WELFARE_ACTIVITY", mWelfareActivity);
		}
	}

	public void Selected()
	{
	}
	public void UnSelected()
	{
	}
}

public class WelfareWeekMontForeverSlot
{
	public GameObject mObj;
	public WelfareActivity mWelfareActivity;
	
	public WelfareWeekMontForeverSlot()
	{
	}
	
	public void SetInfo()
	{
		SetGainDetail();
		SetLastTime();
		SetBtn();
	}

	void SetGainDetail()
	{
		int tempType1 = (int)mWelfareActivity.mWelfareType;
		DataTable.DataRecord rechargeRecord = null;
		int tempType2 = 0;
		// Scans every recharge record and keeps the last match: welfare type value 2 pairs with
		// TYPE 1, and 3 pairs with TYPE 2. Any other type finds nothing, logs an error and leaves
		// the labels unchanged.
		foreach( DataTable.DataRecord record in DataCenter.mRechargeConfig.GetAllRecord().Values )
		{
			tempType2 = (int)record["TYPE"];
			if( ( tempType1 == 2 && tempType2 == 1 ) || ( tempType1 == 3 && tempType2 == 2 ) )
			{
				rechargeRecord = record;
			}
		}
		if( rechargeRecord == null )
		{
			LOG.logError("rechargeRecord is null");
			return;
		}
		
		int giveNums = (int)rechargeRecord["DAILY_GIVE_NUM"];
		int diaNums = (int)rechargeRecord["DIAMOND_NUM"];
		
		GameObject gainDetail = GameCommon.FindObject(mObj, "immediately_get");
		// DIAMOND_NUM goes to the immediate-gain label and DAILY_GIVE_NUM to the daily one.
		GameCommon.SetUIText(gainDetail, "label_code", diaNums.ToString());
		gainDetail = GameCommon.FindObject(mObj, "every_day_get");
		GameCommon.SetUIText(gainDetail, "label_code", giveNums.ToString());
	}

	void SetLastTime()
	{
		GameObject lastTime = GameCommon.FindObject(mObj, "last_time");
		GameCommon.SetUIVisiable(lastTime, "not_own", !mWelfareActivity.CanGet);
		GameCommon.SetUIVisiable(lastTime, "own", mWelfareActivity.CanGet);
		// Owned cards show SurplusDay, except CASH_INFINITE_CARD, which gets no day count. Three
		// days or fewer turns both labels red, so 3 shows red and 4 shows the normal colour.
		if( mWelfareActivity.CanGet && mWelfareActivity.mWelfareType != CASH_TYPE.CASH_INFINITE_CARD )
		{
			GameObject subObj = GameCommon.FindObject(lastTime, "own");
			GameCommon.SetUIText(subObj, "label_code", mWelfareActivity.SurplusDay.ToString());
			UILabel tempLabel1 = GameCommon.FindComponent<UILabel>(subObj, "label_local");
			UILabel tempLabel2 = GameCommon.FindComponent<UILabel>(subObj, "label_code");
			bool bRed = mWelfareActivity.SurplusDay <= 3;
			if( bRed )
			{
				tempLabel1.color = new Color(1f, 5.0f / 255.0f, 5.0f / 255.0f);
				tempLabel1.effectColor = new Color(20.0f / 255.0f, 20.0f / 255.0f, 135.0f / 255.0f);
				tempLabel2.color = new Color(1f, 5.0f / 255.0f, 5.0f / 255.0f);
				tempLabel2.effectColor = new Color(20.0f / 255.0f, 20.0f / 255.0f, 135.0f / 255.0f);
			}
			else
			{
				tempLabel1.color = new Color(1, 220.0f / 255.0f, 65.0f / 255.0f);
				tempLabel1.effectColor = new Color(130.0f / 255.0f, 60.0f / 255.0f, 10.0f / 255.0f);
				tempLabel2.color = new Color(1, 220.0f / 255.0f, 65.0f / 255.0f);
				tempLabel2.effectColor = new Color(130.0f / 255.0f, 60.0f / 255.0f, 10.0f / 255.0f);
			}
		}
	}

	void SetBtn()
	{
		bool canGet = mWelfareActivity.CanGet;
		bool hadGet = mWelfareActivity.HadGet;
        // For level welfare, claimability here also requires at least mParam3 diamonds, so a
        // player short of diamonds sees the recharge state.
        if (canGet && mWelfareActivity.mWelfareType == CASH_TYPE.CASH_LEVEL_WELFARE)
        {
            canGet = CharacterGameData.Self.mRoleBaseData.mDiamond >= mWelfareActivity.mParam3;
        }

		// Three states follow. If the entry cannot be claimed, label_un_attain shows the recharge
		// text. If it is claimable and already claimed, the today-claimed label shows with a grey
		// button. If it is claimable and unclaimed, un_get and the glow are shown.
		GameCommon.SetUIVisiable(mObj, "label_un_attain", ! canGet);
		if( ! canGet )
		{
			GameCommon.SetUIText(mObj, "label_un_attain", GameCommon.Translate("去充值"));
		}
		
		GameCommon.SetUIVisiable(mObj, "label_had_get", canGet && hadGet);
		if( canGet && hadGet )
		{
			GameCommon.SetUIText(mObj, "label_had_get", GameCommon.Translate("今日已领取"));
		}
		
		GameCommon.SetUIVisiable(mObj, "un_get", canGet && ! hadGet);
		
		GameObject rightBtn = GameCommon.FindObject(mObj, "welfare_right_slot_btn");
		eButtonLabelOutlineColor tempColor = ( canGet && hadGet ) ? eButtonLabelOutlineColor.eGray : eButtonLabelOutlineColor.eYellow;
		string btnText = ! canGet ? GameCommon.Translate("去充值") : GameCommon.Translate("领取");
		UICommon.SetButtonInfo(rightBtn, tempColor, true);
		UILabel[] tempLabels = rightBtn.GetComponentsInChildren<UILabel>();
		foreach( UILabel tempLabel in tempLabels )
		{
			tempLabel.text = btnText;
			// Two-character captions get spacingX 10; all others get 0.
			tempLabel.spacingX = btnText.Length == 2 ? 10 : 0; 
		}
		// The button data is set in every state, including the recharge prompt.
		rightBtn.GetButtonData().set("WELFARE_ACTIVITY", mWelfareActivity);

		GameCommon.SetUIVisiable(mObj, "btn_effect", canGet && ! hadGet);
	}
	
	public void Selected()
	{
	}
	public void UnSelected()
	{
	}
}
