/*
 * Shows one big store as a left list of child stores and, on the right, the goods of the selected
 * child store. Open reads the big store ID from its parameter and asks the server which child
 * stores are open. GenerateBigStore then builds the stores and goods from every shop config row
 * with that SHOP_ID. Selecting a store either asks the server for its goods or just redraws it.
 * Server goods replies and manual refresh replies both go through RequestSuccess. A static
 * deadline and a one-second tick drive the countdown, and at zero the current store is reloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Logic;
using DataTable;

// 商店窗口
public class ShopWindow : tWindow
{
	/// <summary>
	/// Taken from Open's parameter; it filters config rows by SHOP_ID and is sent as SHOP_ID in
	/// every request.
	/// </summary>
	int                                     mBigStoreID = 0;
	/// <summary>
	/// Stays null until the first shop list reply is processed; the grid and texture setters return
	/// early while it is null.
	/// </summary>
	BigStore                                mBigStore = null;
	/// <summary>
	/// Selected child store, where 0 means none. A nonzero STORE_TYPE value at Open presets it;
	/// otherwise GenerateBigStore sets it to the first opened store it meets.
	/// </summary>
	int                                     mCurSmallStoreID = 0;
	/// <summary>
	/// Kept after GenerateBigStore so RequestSuccess can map server goods indexes back to their
	/// config rows.
	/// </summary>
	Dictionary<int, DataRecord>             mShopCfgMap = null;
	SmallStore                              mCurrentChildShop = null;
	StoreSlot                               mCurrentShopSlot = null;
	/// <summary>
	/// Rebuilt by SetLeftGrid and keyed by store object, so lookups by ID scan every entry.
	/// </summary>
	Dictionary<SmallStore, StoreSlot>		mSmallStoreItemSlotMap = new Dictionary<SmallStore, StoreSlot>();
	/// <summary>
	/// Keyed by child store ID and filled from the Open reply before GenerateBigStore reads it.
	/// </summary>
	Dictionary<int, ChildShopInfo>          mOpenedShops = new Dictionary<int, ChildShopInfo>();
	/// <summary>
	/// Static, so every instance shares one countdown deadline; CaculateTime sets it and GetRemain
	/// measures against it.
	/// </summary>
	static DateTime     					timeEnd = DateTime.Now;
    int                                     mManualRefreshCount = 0;    // 手动刷新次数
    bool                                    mRefreshed = false;         // 是否刷新过
    /// <summary>
    /// SetRightGrid reads these four flags to decide whether goods slots play the discount effect,
    /// then clears all four.
    /// </summary>
    public static bool                      mFirstRefreshed = false;    // 是否第一次刷新过
    bool                                    mAutoRefresh = false;       // 是否是自动刷新
    bool                                    mManualRrefresh = false;    // 是否手动刷新
	public ShopWindow ()
	{}
	
	/// <summary>
	/// Registers factories for the three shop messages and binds three button event names to the
	/// handler methods below.
	/// </summary>
	public override void Init ()
	{
		Net.Register("CS_RefreshShopList", new DefineFactory<CS_RefreshShopList>(0, true));
		Net.Register("CS_RequestShopList", new DefineFactory<CS_RequestShopList>(0, true));
		Net.Register("CS_BuyItem", new DefineFactory<CS_BuyItem>(0, true));

		EventCenter.StaticRegister("Button_left_slot_btn", new WindowEventFactory(this, "LeftSlotBtn"));
		EventCenter.StaticRegister("Button_right_slot_btn", new WindowEventFactory(this, "RightSlotBtn"));
		EventCenter.StaticRegister("Button_manual_refresh_btn", new WindowEventFactory(this, "ManualRefreshBtn"));
	}

	// 打开窗口			
	public override void Open (object param)
	{
		base.Open(param);
		try
		{
			// Convert.ToInt32 throws on a parameter it cannot convert, and the catch then logs the
			// error and closes the window.
			mBigStoreID = System.Convert.ToInt32(param);
			int tempId = 0;
			if (get("STORE_TYPE", out tempId) && tempId != 0)
			{
				// The preset is consumed by writing 0 back, so it applies to only one opening.
				mCurSmallStoreID = tempId;
				set("STORE_TYPE", 0);
			}
		}
		catch (Exception ex)
		{
			LOG.logError(ex.Message);
			CloseShopWin();
			return;
		}
		
		InitCloseWinButton();
		
		GameCommon.SelfAdaptiveScale(GetSub("background"));
		
		// Leftover state is cleared first, so the grids draw empty until the reply arrives.
		mOpenedShops.Clear();
		if (mBigStore != null)
		{
			mBigStore.mSmallStoreList.Clear();
		}
		
        SetLeftGrid();
        UpdateUI();
        
		NetRequest request = Net.Start("CS_RequestShopList") as NetRequest;
		request.set("SHOP_ID", mBigStoreID);
		request.Start(delegate(tEvent rsp)
		{
			// On an error code the window stays open and shows only the message.
			int result = (int)rsp["RESULT"];
			if (result != (int)ERROR_CODE.ERROR_NONE)
			{
				UI.ShowTopMessage((ERROR_CODE)result);
				return;
			}
			
			int storeCount = (int)rsp.get("COUNT");
			// Reply keys are 1-based; for example, COUNT 2 reads INDEX_1, SHOP_1, LEVEL_1 and then
			// INDEX_2, SHOP_2, LEVEL_2. Add throws if the same SHOP ID appears twice.
			for (int index = 1; index <= storeCount; ++index)
			{
				int storeIndex = (int)rsp.get("INDEX_" + index.ToString());
				int storeID = (int)rsp.get("SHOP_" + index.ToString());
				int level = (int)rsp.get("LEVEL_" + index.ToString());
				
				DataRecord shopRecord = DataCenter.mShop.GetRecord(storeIndex);
				
				mOpenedShops.Add(storeID, new ChildShopInfo{
					mShopCfgIndex = storeIndex,
					mShopId = storeID, 
					mShopLevel = level, 
					mShopCfgRec = shopRecord});
			}
			
			// This must run after mOpenedShops is filled, because that set decides each store's
			// open flag, level and goods.
			GenerateBigStore();
			
			// No config row carries this big store ID.
			if (mBigStore == null)
			{
				CloseShopWin();
				return;
			}
			
			SetLeftGrid();

			// ChangeStore ignores 0, so nothing is selected when no store is open and none was
			// preset.
			ChangeStore(mCurSmallStoreID);

		}, null);		
	}
	
	public override void OnClose ()
	{
		// Also closes the property window that OpenPropertyWin opens as a partner of this one.
		Reset();
        UI.ClosePartnerWindow("RolePropertyWindow", this);
	}
	
	private void CloseShopWin()
	{
		// A close callback runs once and is then dropped; without one, MainWindow is reopened if
		// it is closed.
		if (mClickCloseCallBack != null)
		{
			mClickCloseCallBack();
			mClickCloseCallBack = null;
		}
		else
		{
			tWindow  mainWindow = UI.GetWindow("MainWindow");
			if (mainWindow != null && !mainWindow.IsOpen())
			{
				mainWindow.Open(null);
			}
		}

		Close();
	}
	
	private void InitCloseWinButton()
	{
		UIButtonClose btnClose = GetComponent<UIButtonClose>("close_shop_win_btn");
		if (btnClose != null)
		{
			// Routes the close button through the same path as the error closes.
			btnClose.mCloseHandle = CloseShopWin;
		}
	}
	
	//-----------更新UI-----------
	public void UpdateUI(float refreshTime = 0.0f)
	{
		// refreshTime is the number of seconds until the next automatic refresh, and 0 hides the
		// countdown.
		if (!IsOpen())
		{
			return;
		}
		
		mCurrentChildShop = null;
		mCurrentShopSlot = null;
		foreach(KeyValuePair<SmallStore, StoreSlot> itemSlot in mSmallStoreItemSlotMap)
		{
			if (itemSlot.Key.mID == mCurSmallStoreID)
			{
				mCurrentChildShop = itemSlot.Key;
				mCurrentShopSlot = itemSlot.Value;
				break;
			}
		}
		
		// The lookup above must come first, because UpdateTime reads mCurrentChildShop.
		UpdateTime(refreshTime);
		SetRightGrid();
		SetRightTexture();
		if (mCurrentShopSlot != null && mCurrentChildShop != null)
		{
			ButtonHelper buttonHelper = GameCommon.GetComponentTryChild<ButtonHelper>(mCurrentShopSlot.mObj);
			if (buttonHelper != null)
			{
				// Re-applies the selected slot's enabled state and purple outline, because
				// selection toggling can change them.
				buttonHelper.Enable(mCurrentChildShop.mIsOpen);
				GameObject spriteNoClick = GameCommon.FindObject(buttonHelper.gameObject , "sprite_noclick");
				if (spriteNoClick != null)
				{
					UILabel labelOutline    = GameCommon.FindComponent<UILabel>(spriteNoClick, "label_outline");
					if (labelOutline != null)
					{
						labelOutline.effectColor = UICommon.GetButtonLabelOutlineColor(eButtonLabelOutlineColor.ePurple);
					}
				}
			}
		}
	}
	
	public void UpdateTime(float time)
	{
		SetManualRefreshTime(time);
		SetVisible("label_last_time", time > 0.0f);
		CaculateTime(time);
		if (mCurrentChildShop != null)
		{
			GameObject obj = GetSub("manual_refresh_btn");
			if (obj != null)
			{
				ButtonHelper buttonHelper = GameCommon.GetComponentTryChild<ButtonHelper>(obj);
				if (buttonHelper != null)
				{
					// The refresh button and its cost follow the store's manual-refresh config
					// flag.
					buttonHelper.Enable(mCurrentChildShop.mIsCanManualRefresh);
				}
			}
			
			GameObject costObj = GetSub("cost");
			if (costObj != null)
			{
				costObj.SetActiveBetter(mCurrentChildShop.mIsCanManualRefresh);
			}
		}
	}
	
	// 倒计时刷新
	public bool SetRefreshTime(string formatTime)
	{
		// Called every second by the WaitUpdate that CaculateTime sets up. It returns false once
		// the deadline passes, after flagging an automatic refresh and reloading the current
		// store.
		TimeSpan remain = this.GetRemain();
		if (IsOpen())
		{
			SetText("label_last_time", string.Format("{0:00}:{1:00}:{2:00}", remain.Hours, remain.Minutes, remain.Seconds));
		}
		
		if ( remain.TotalSeconds <= 0 )
		{
			mAutoRefresh = true;
			UpdateCurSmallStore();
			return false;
		}
		return true;
	}
	
	public void CaculateTime(float limit)
	{
		// A limit of 0 or less leaves the deadline and any running tick untouched. For example,
		// 3600 sets the deadline one hour ahead and shows 01:00:00.
		if ( limit > 0 )
		{
			timeEnd = DateTime.Now.AddSeconds(limit);
			TimeSpan remain = this.GetRemain();
			if (IsOpen())
			{
				SetText("label_last_time", string.Format("{0:00}:{1:00}:{2:00}", remain.Hours, remain.Minutes, remain.Seconds));
			}
			EventCenter.WaitUpdate(this, "SetRefreshTime", null, 1.0f);
		}
	}
	
	private TimeSpan GetRemain()
	{
		return timeEnd - DateTime.Now;
	}

	// 重置
	private void Reset()
	{
		// mOpenedShops is not cleared here; Open clears it.
		mBigStoreID = 0;
		if (mBigStore != null)
		{
			mBigStore.mSmallStoreList.Clear();
		}
		mBigStore = null;
		mCurSmallStoreID = 0;
		mShopCfgMap = null;
		mSmallStoreItemSlotMap.Clear();
        mManualRefreshCount = 0;
	}

	//-----------响应UI（向服务器发请求）-----------
	public void LeftSlotBtn( NiceData n )
	{
		string msg = string.Empty;
		// StoreSlot.SetInfo sets a non-empty MESSAGE only on store 50030's button while that store
		// is closed, and the message is shown instead of switching stores.
		if (n.get("MESSAGE", out msg) && !string.IsNullOrEmpty(msg))
		{
			UI.ShowTopMessage(msg);
			return;
		}
		
		int clickStoreID = n.getInt("SMALL_STORE_ID");

		ChangeStore(clickStoreID);
	}
	
	public void RightSlotBtn( NiceData n )
	{
		GoodsData gd = n.getObject("CLICK_GOODS") as GoodsData;
		
		// 打开购买窗口
		ShopBuyWindow shopBuyWindow = UI.GetWindow("ShopBuyWindow") as ShopBuyWindow;
		if (shopBuyWindow != null)
		{
			// The buy window is closed first so that reopening it takes the newly assigned goods
			// and store IDs.
			if (shopBuyWindow.IsOpen())
			{
				shopBuyWindow.Close();
			}
			shopBuyWindow.mGoodsData = gd;
			shopBuyWindow.mBigStoreID = mBigStoreID;
			shopBuyWindow.mSmallStoreID = mCurSmallStoreID;
			shopBuyWindow.Open(true);
		}
	}

    // 点击手动刷新
    public void ManualRefreshBtn( NiceData n )
    {
        // The first refresh (count 0) sends no COST. Later refreshes cost count × coefficient1 +
        // coefficient2 and are checked against diamonds locally first.
        int cost = CalculateRefreshCost();
        if (mManualRefreshCount <= 0)
        {
			mManualRrefresh = true;
            // 刷新不消耗钱
            tNetEvent request = Net.Start("CS_RefreshShopList") as tNetEvent;
            request.set("SHOP_ID", mBigStoreID);
            request.set("CHILD_SHOP_ID", mCurSmallStoreID);
            request.mOnResponseCallBack = new tNetEvent.OnResponse(RequestSuccess);
            request.Start();
        }
        else
        {
			// After the first refresh a cost of 0 or less is treated as a config error and nothing
			// is sent.
			if (cost <= 0)
			{
				LOG.logError("logic error");
				return;
			}

			if (cost > CharacterGameData.Self.mRoleBaseData.mDiamond)
			{
				UI.ShowTopMessage(GameCommon.Translate("钻石不足"));
				return;
			}

			mManualRrefresh = true;
            tNetEvent request = Net.Start("CS_RefreshShopList") as tNetEvent;
            request.set("SHOP_ID", mBigStoreID);
            request.set("CHILD_SHOP_ID", mCurSmallStoreID);
            request.set("COST", cost);
            request.mOnResponseCallBack = new tNetEvent.OnResponse(RequestSuccess);
            request.Start();
        }
    }
    
    public void RequestSuccess(tEvent respEvent, tEvent requestEvent)
    {
        if (IsOpen() == false)
        {
            return;
        }
        int cost = 0;
        requestEvent.get("COST", out cost);
        if (cost > 0)
        {
			UI.ShowTopMessage(string.Format(GameCommon.Translate("本次刷新消耗{0}钻石"), cost));
        }
        
        float refreshTime = (float)respEvent.get("TIME");
        
        NiceTable result = respEvent.getTable("RESULT_TABLE");
        
        int smallStoreID = (int)requestEvent.get("CHILD_SHOP_ID");

        // The server's refresh count replaces the local one and so sets the next cost.
        mManualRefreshCount = (int)respEvent.get("REFRESH_COUNT");
        mRefreshed = true;

        SmallStore ss = mBigStore.mSmallStoreList.Find(x => x.mID == smallStoreID);
        ss.mGoodsList.Clear();
        NiceData newGoodsData = respEvent.getObject("RESULT_TABLE") as NiceData;
        // No goods table means the store is closed; its goods stay empty and the countdown still
        // updates.
        if (newGoodsData == null)
        {
            ss.mIsOpen = false;
            UpdateUI(refreshTime);
            return;
        }
        ss.mIsOpen = true;
        
        int count = (int)newGoodsData.get("COUNT"); 
        // Keys are 1-based ID_i and COUNT_i. Each server index is matched against the INDEX of
        // every config row, COUNT_i becomes the remaining buy count, and gender-restricted
        // equipment is dropped.
        for (int i = 1; i <= count; ++i)
        {
            int goodsIndex = newGoodsData.getInt("ID_" + i);
            int serverCount = newGoodsData.getInt("COUNT_" + i);
            foreach (KeyValuePair<int , DataRecord> cfg in mShopCfgMap)
            {
                DataRecord d = cfg.Value;
                if (d == null)
                {
                    continue;
                }
                
                int cfgIndex = (int)d["INDEX"];
                if (goodsIndex != cfgIndex)
                {
                    continue;
                }
                
                GoodsData gd = GenerateGoodsData(d, serverCount);
				if (HaveGenderLimit(gd, smallStoreID))
				{
					continue;
				}
                ss.mGoodsList.Add(gd);
            }
        }
        
        UpdateUI(refreshTime);
    }

	//-----------UI设置-----------
	private void SetLeftGrid()
	{
		UIScrollView scrollView = GetComponent<UIScrollView>("left_scroll_view");
		if (scrollView == null)
		{
			return;
		}
		
		scrollView.ResetPosition();
		
		UIGrid grid = GetComponent<UIGrid>("left_grid");
		if (grid == null)
		{
			return;
		}
		
		mSmallStoreItemSlotMap.Clear();
		// MaxCount is set to the store count, and slot i is bound to store i from the grid's child
		// list.
		grid.MaxCount = 0;
		if (mBigStore != null)
		{
			grid.MaxCount = mBigStore.mSmallStoreList.Count;
			List<Transform> childs = grid.GetChildList();
			for (int i = 0; i < grid.MaxCount; ++i)
			{
				GameObject childObj = childs[i].gameObject;
				
				SmallStore smallshopData = mBigStore.mSmallStoreList[i];
			
				StoreSlot itemSlot = new StoreSlot();
				itemSlot.mObj = childObj;
				itemSlot.mSmallShopData = smallshopData;
				itemSlot.SetInfo();
				
				// Slots exist only after this runs, and ChangeStore and UpdateUI find stores
				// through this map.
				mSmallStoreItemSlotMap[smallshopData] = itemSlot;
			}
			grid.Reposition();
		}
	}
	
	private void SetRightGrid()
	{
		UIGrid grid = GetComponent<UIGrid>("right_grid");
		if (grid == null)
		{
			return;
		}
		
		grid.MaxCount = 0;
		
		if (mBigStore == null)
		{
			return;
		}
		
		// Besides the goods, this also refreshes the description and reopens the property window
		// for the selected store.
		SmallStore ss = mBigStore.mSmallStoreList.Find(x => x.mID == mCurSmallStoreID);
		if (ss != null)
		{
			UpdateSmallDescribe(ss);
			OpenPropertyWin(ss);
			grid.MaxCount = ss.mGoodsList.Count;
			List<Transform> childs = grid.GetChildList();
			for (int i = 0; i < grid.MaxCount; ++i)
			{
				GameObject childObj = childs[i].gameObject;
				
				GoodsData goodsData = ss.mGoodsList[i];
				
				GoodsSlot itemSlot = new GoodsSlot();
				itemSlot.mObj       = childObj;
				itemSlot.mGoodsData = goodsData;
				// The effect plays only after a refresh happened (the first one or one in this
				// window) and that refresh was manual or automatic.
				itemSlot.mRefreshed = (mFirstRefreshed || mRefreshed) && (mManualRrefresh || mAutoRefresh);
				itemSlot.SetInfo();
			}
			
			UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(grid.gameObject);
			if (scrollView != null)
			{
				scrollView.ResetPosition();
			}
		}
        // Cleared even when no store matches, so the flags affect only one redraw.
        mFirstRefreshed = false;
        mRefreshed = false;
        mManualRrefresh = false;
        mAutoRefresh = false;
	}
	
	private void SetRightTexture()
	{
		if (mBigStore == null)
		{
			return;
		}
		
		SmallStore ss = mBigStore.mSmallStoreList.Find(x => x.mID == mCurSmallStoreID);
		if (ss != null)
		{
			// The texture name comes from the child store config and is loaded from resources
			// under the shop texture folder.
			string path = string.Format("Resources/UI/Texture/Shop/{0}", ss.mTexture);
			Texture tex = GameCommon.LoadTexture(path, LOAD_MODE.RESOURCE);
			GetComponent<UITexture>("texture_char").mainTexture = tex;
		}
	}
	
	private void SetManualRefreshTime(float time)
	{
		bool showCanFreshBtn = time > 0.0f;
        // With `<=`, the button still shows when the count equals the daily limit. It also needs a
        // running countdown.
        bool enoughCount = mManualRefreshCount <= DataCenter.mGlobalConfig.GetData("DAILY_MANUAL_REFRESH_SHOP_COUNT", "VALUE").Int();
        bool visiable = showCanFreshBtn && enoughCount;
		SetVisible("manual_refresh", visiable);
        if (visiable)
        {
            int cost = CalculateRefreshCost();
			// A cost of 0 or less is shown as the translated word for free.
			GameCommon.SetUIText(GetSub("manual_refresh"), "label_num", cost <= 0 ? GameCommon.Translate("免费") : cost.ToString());
        }
	}

    private int CalculateRefreshCost()
    {
        // Linear cost; for example, coefficient1 10, coefficient2 20 and count 2 give 2×10+20 =
        // 40.
        int coefficient1 = DataCenter.mGlobalConfig.GetData("DAILY_MANUAL_REFRESH_SHOP_COEFFICIENT1", "VALUE").Int();
        int coefficient2 = DataCenter.mGlobalConfig.GetData("DAILY_MANUAL_REFRESH_SHOP_COEFFICIENT2", "VALUE").Int();
        
        int result = mManualRefreshCount * coefficient1 + coefficient2;
        
        return result;
    }
	
	//--------店铺相关的设置
	private void ChangeStore(int smallStoreID)
	{
		// This guard also covers the time before the first reply, when mBigStore is still null.
		if (smallStoreID <= 0 || mBigStore == null)
		{
			return;
		}
		
		foreach(KeyValuePair<SmallStore, StoreSlot> itemSlot in mSmallStoreItemSlotMap)
		{
			if (itemSlot.Key.mID == smallStoreID)
			{
				// Exactly the slot whose store matches is shown as selected, and all the others as
				// unselected.
				itemSlot.Value.Selected();
			}
			else
			{
				itemSlot.Value.UnSelected();
			}
		}

		mCurSmallStoreID = smallStoreID;
		SmallStore ss = mBigStore.mSmallStoreList.Find(x => x.mID == smallStoreID);
		UpdateOneSmallStore(ss);
	}

	private void GenerateBigStore()
	{
		mShopCfgMap = DataCenter.mShop.GetAllRecord();
		
		foreach(KeyValuePair<int , DataRecord> cfg in mShopCfgMap)
		{
			DataRecord d = cfg.Value;
			if (d == null)
			{
				continue;
			}
			int mainShopId = (int)d["SHOP_ID"];
			if (mainShopId != mBigStoreID)
			{
				continue;
			}

			if (mBigStore == null)
			{
				string mainShopName = (string)d["SHOP_NAME"];
				mBigStore = new BigStore(mBigStoreID, mainShopName);
			}
			
			int smallStoreID = (int)d["CHILD_SHOP_ID"];
			SmallStore smallStore = mBigStore.mSmallStoreList.Find(x => x.mID == smallStoreID);
			if (smallStore == null)
			{
				string smallStoreName = (string)d["CHILD_SHOP_NAME"];
				string texture = (string)d["CHILD_SHOP_TEXTURE"];
				string describe = (string)d["CHILD_SHOP_DESCRIBE"];
				float refreshTime = (float)d["TIME_FRESH"];
				smallStore = new SmallStore(smallStoreID, smallStoreName, texture, describe, refreshTime);
				smallStore.mIsCanManualRefresh = (bool)d["MANUAL_REFRESH"];
				mBigStore.mSmallStoreList.Add(smallStore);
			}
			smallStore.mIsOpen = mOpenedShops.ContainsKey(smallStoreID);
			if (smallStore.mIsOpen)
			{
				// For an open store, the config row reported by the server overrides name,
				// texture, description, refresh time and level.
				if (mOpenedShops[smallStoreID].mShopCfgRec != null)
				{
					smallStore.mName = (string)mOpenedShops[smallStoreID].mShopCfgRec["CHILD_SHOP_NAME"];
					smallStore.mTexture = (string)mOpenedShops[smallStoreID].mShopCfgRec["CHILD_SHOP_TEXTURE"];
					smallStore.mDescribe = (string)mOpenedShops[smallStoreID].mShopCfgRec["CHILD_SHOP_DESCRIBE"];
					smallStore.mRefreshTime = (float)mOpenedShops[smallStoreID].mShopCfgRec["TIME_FRESH"];
					smallStore.mLevel = mOpenedShops[smallStoreID].mShopLevel;
				}
			}

			int currencyType = (int)d["CURRENCY"];
			int currencyIndex = (int)d["COST_ITEM_INDEX"];
			
			Currency cy = smallStore.mCurrencyList.Find(x => (int)x.mCurrencyType == currencyType && x.mCurrencyIndex == currencyIndex);
			if (cy == null)
			{
				cy = new Currency((RESOURCE_TYPE)currencyType, currencyIndex);
				smallStore.mCurrencyList.Add(cy);
			}
			
			if (smallStore.mIsOpen)
			{
				int shopLevel = (int)d["SHOP_LEVEL"];
				if (smallStore.mLevel == shopLevel)
				{
					int goodsIndex = (int)d["INDEX"];
					GoodsData goodsData = smallStore.mGoodsList.Find(x => x.mID == goodsIndex);
					if (goodsData == null)
					{
						goodsData = GenerateGoodsData(d);
						if (HaveGenderLimit(goodsData, smallStoreID))
						{
							// This continue also skips the default selection below for this row.
							continue;
						}
						smallStore.mGoodsList.Add(goodsData);					
					}
				}
				
				if (mCurSmallStoreID == 0)
				{
					//先设置为能打开的第一个子商店
					mCurSmallStoreID = smallStoreID;
				}
			}
		}
	}
	
	private void UpdateSmallStoreCurrency(SmallStore ss)
	{
		//更新一个子商店的所有资源
		if (ss == null || ss.mGoodsList == null)
		{
			return;
		}
		
		// Rebuilds the currency list from the actual goods and replaces the list built from all
		// config rows.
		ss.mCurrencyList.Clear();
		foreach(GoodsData good in ss.mGoodsList)
		{
			Currency cy = ss.mCurrencyList.Find(x => x.mCurrencyType == good.mCurrencyType && x.mCurrencyIndex == good.mCurrencyItemIndex);
			if (cy == null)
			{
				cy = new Currency(good.mCurrencyType, good.mCurrencyItemIndex);
				ss.mCurrencyList.Add(cy);
			}
		}
	}
	
	//刷新自动刷新的那个
	public void UpdateCurSmallStore()
	{
		// Reached from SetRefreshTime when the countdown ends.
		ChangeStore(mCurSmallStoreID);
	}
	
	//自动刷新
	private void UpdateOneSmallStore(SmallStore ss)
	{
		//重新刷新一个商店的货物
		if (ss == null)
		{
			return;
		}
		
		// Stores with a refresh time ask the server for their current goods; the others only
		// redraw with 0, which hides the countdown.
		if (ss.mRefreshTime > 0.0f)
		{
			NetRequest request = Net.Start("CS_RequestShopList") as NetRequest;
			request.set("SHOP_ID", mBigStoreID);
			request.set("CHILD_SHOP_ID", ss.mID);
			request.Start(delegate(tEvent rsp)
			{
				int result = (int)rsp["RESULT"];
			
				if (result != (int)ERROR_CODE.ERROR_NONE)
				{
					UI.ShowTopMessage((ERROR_CODE)result);
					return;
				}
	
				// The request object doubles as requestEvent, so RequestSuccess reads
				// CHILD_SHOP_ID from it.
				RequestSuccess(rsp, request);
			}, null);
		}
		else
		{
			UpdateUI(0.0f);
		}
	}
	
	private void UpdateSmallDescribe(SmallStore ss)
	{
		// Shows one of two description labels, depending on whether the store refreshes
		// automatically.
		bool isAutoRefresh = ss.mRefreshTime > 0;
		SetVisible("refresh", isAutoRefresh);
		SetVisible("label_describe_no_refresh", !isAutoRefresh);
		if (isAutoRefresh)
		{
			SetText("label_describe_refresh", ss.mDescribe);
		}
		else
		{
			SetText("label_describe_no_refresh", ss.mDescribe);
		}
	}
	
	private GoodsData GenerateGoodsData(DataRecord d, int serverCount = -1)
	{
		//转化为打开界面能处理的货物数据
		if (d == null)
		{
			return null;
		}
		GoodsData goodsData = new GoodsData();
		goodsData.mID = (int)d["INDEX"];
		goodsData.mShopName = (string)d["SHOP_NAME"];
		goodsData.mShopID = (int)d["SHOP_ID"];
		goodsData.mChildShopName = (string)d["CHILD_SHOP_NAME"];
		goodsData.mChildShopID = (int)d["CHILD_SHOP_ID"];
		goodsData.mSmallStoreTexture = (string)d["CHILD_SHOP_TEXTURE"];
		goodsData.mItemType = (int)d["RESOURCE_TYPE"];
		goodsData.mItemID = (int)d["ID_ITEM"];
		goodsData.mGroup = (int)d["NUM"];
		goodsData.mProbability = (int)d["PROBABILITY"];
		goodsData.mCurrencyType = (RESOURCE_TYPE)(int)d["CURRENCY"];
		goodsData.mCurrencyItemIndex = (int)d["COST_ITEM_INDEX"];
		goodsData.mPrice = (int)d["PRICE"];
		goodsData.mNumItem = (int)d["NUM_ITEM"];
		goodsData.mShareType = (int)d["TYPE_SHARE"];
		goodsData.mRefreshTime = (int)d["TIME_FRESH"];
		goodsData.mMaxBuySingle = (int)d["MAX_NUM_BUY_SINGLE"];
		goodsData.mVipLimit = (int)d["VIP"];
		goodsData.mDiscount = (int)d["DISCOUNT"];
		goodsData.mDuration = (string)d["DURATION"];
		goodsData.mHaveBuyCountLimit = goodsData.mMaxBuySingle > 0;
		goodsData.mLastCount = serverCount >= 0 ? serverCount : goodsData.mMaxBuySingle;
		return goodsData;
	}
	
	private bool HaveGenderLimit(GoodsData gd, int smallStoreID)
	{
		if (smallStoreID == 50020)
		{
			if (gd.mItemType == (int)RESOURCE_TYPE.RESOURCE_EQUIP)
			{
                CHAR_GENDER equipGender = (CHAR_GENDER)DataCenter.mEquipConfig.GetData(gd.mItemID, "GENDER").Int();
				if (equipGender != CHAR_GENDER.GENDER_OTHER && Character.Self.mCharGender != equipGender)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	private void OpenPropertyWin(SmallStore ss)
	{
		UpdateSmallStoreCurrency(ss);
        if (ss != null && ss.mCurrencyList != null)
        {
            RolePropertyWindow rpw = UI.GetWindow("RolePropertyWindow") as RolePropertyWindow;
            if (rpw != null)
            {
                if ( rpw.IsOpen() )
                {
                    rpw.Close();
                }
                foreach (Currency c in ss.mCurrencyList)
                {
                    if (c.mCurrencyType == RESOURCE_TYPE.RESOURCE_ITEM || c.mCurrencyType == RESOURCE_TYPE.RESOURCE_EQUIP)
                    {
                        PropertyData pd = new PropertyData();
                        pd.mIndex = c.mCurrencyIndex;
                        pd.mResoureType = (int)c.mCurrencyType;
                        rpw.SetPropertyDataList(new PropertyData[] { pd });                        
                    }
                    else
                    {
                        rpw.SetPropertyDataList(new int[] { (int)c.mCurrencyType });
                    }
                }

                if (ss.mIsCanManualRefresh)
                {
                    rpw.SetPropertyDataList(new int[]{(int)RESOURCE_TYPE.RESOURCE_DIAMOND});
                }
                rpw.Open(true, this);
            }        
        }
	}
}

//一个小店
public class StoreSlot
{
	public SmallStore		mSmallShopData = null;
	public GameObject		mObj = null;
	GameObject				mClickObj = null;
	GameObject				mNoClickObj = null;
	
	public StoreSlot()
	{
	}
	
	public void SetInfo()
	{
		if (mSmallShopData == null)
		{
			return;
		}
		
		mClickObj = GameCommon.FindObject(mObj, "sprite_click");
		GameCommon.SetUIText(mClickObj, "label_shadow", mSmallShopData.mName);
		GameCommon.SetUIText(mClickObj, "label_outline", mSmallShopData.mName);
		mNoClickObj = GameCommon.FindObject(mObj, "sprite_noclick");
		GameCommon.SetUIText(mNoClickObj, "label_shadow", mSmallShopData.mName);
		GameCommon.SetUIText(mNoClickObj, "label_outline", mSmallShopData.mName);
		
		GameObject leftSlotBtn = GameCommon.FindObject(mObj, "left_slot_btn");
		// LeftSlotBtn reads this SMALL_STORE_ID from the button data.
		GameCommon.GetButtonData(leftSlotBtn).set("SMALL_STORE_ID", mSmallShopData.mID);
		
		ButtonHelper buttonHelper = GameCommon.GetComponentTryChild<ButtonHelper>(mObj);
		
		if (buttonHelper != null)
		{
			buttonHelper.Enable(mSmallShopData.mIsOpen);
		}
		if(mSmallShopData.mID == 50030)
		{
			UIButtonEvent uIButtonEvent = leftSlotBtn.GetComponent<UIButtonEvent>();
			if( uIButtonEvent != null )
			{
				uIButtonEvent.enabled = true;
				// Empty while open, so LeftSlotBtn switches; otherwise the translated prompt is
				// shown instead.
				uIButtonEvent.mData.set("MESSAGE", mSmallShopData.mIsOpen ? string.Empty : GameCommon.Translate("请先加入公会"));
			}
		}
		if (mSmallShopData.mIsOpen)
		{
			UILabel labelOutline = GameCommon.FindComponent<UILabel>( mNoClickObj , "label_outline");
			labelOutline.effectColor = UICommon.GetButtonLabelOutlineColor(eButtonLabelOutlineColor.ePurple);
		}
	}
	
	public void Selected()
	{
		mClickObj.SetActiveBetter(true);
		mNoClickObj.SetActiveBetter(false);
	}
	
	public void UnSelected()
	{
		mClickObj.SetActiveBetter(false);
		mNoClickObj.SetActiveBetter(true);
	}
}

//一个货物
public class GoodsSlot
{
	public GameObject	mObj = null;
	public GoodsData	mGoodsData = null;
    public bool         mRefreshed = false;

	public GoodsSlot()
	{
	}
	
	public void SetInfo()
	{
		SetVip();
		SetDiscount();
        SetDiscountEffect();
		SetPrice();
		SetCurrency();
		SetIcon();
		SetLastCount();
		SetName();
		SetBg();
		SetSoldOut();
	}
	
	private void SetVip()
	{
		bool visiable = mGoodsData.mVipLimit > 0;
		GameCommon.SetUIVisiable(mObj, "vip", visiable);
		if (visiable)
		{
			GameCommon.SetUIText(mObj, "vip_label_num", string.Format("V{0}", mGoodsData.mVipLimit));
		}
	}
	
	private void SetDiscount()
	{
		bool visiable = mGoodsData.mDiscount > 0;
		GameCommon.SetUIVisiable(mObj, "discount", visiable);
		if (visiable)
		{
			GameCommon.SetUIText(mObj, "discount_label_num", mGoodsData.mDiscount.ToString());
		}
	}
	
	private void SetDiscountEffect()
	{
        // Plays only for goods with a refresh time and a discount, and only when SetRightGrid
        // passed the refreshed flag.
        if (mGoodsData.mRefreshTime > 0 && mRefreshed && mGoodsData.mDiscount > 0)
        {
            mObj.StartCoroutine(VisibleDiscountEffect());
            return;
        }
        GameCommon.SetUIVisiable(mObj, "discount_effect", false);
    }
    
    IEnumerator VisibleDiscountEffect()
    {
        // Shows the effect for one second, hides and reshows it at once, then hides it after
        // another second.
        GameCommon.SetUIVisiable(mObj, "discount_effect", true);
        yield return new WaitForSeconds(1.0f);
        GameCommon.SetUIVisiable(mObj, "discount_effect", false);
        GameCommon.SetUIVisiable(mObj, "discount_effect", true);
        yield return new WaitForSeconds(1.0f);
        GameCommon.SetUIVisiable(mObj, "discount_effect", false);
    }
	
	private void SetPrice()
	{
		// Discount is in tenths; for example, price 100 with discount 8 gives floor(100 × 0.8) =
		// 80, and discount 0 gives full price.
		int discountPrice = Mathf.FloorToInt(mGoodsData.mPrice * (mGoodsData.mDiscount > 0 ? mGoodsData.mDiscount / 10.0f : 1.0f));
		GameCommon.SetUIText(mObj, "label_price", discountPrice.ToString());
	}
	
	private void SetCurrency()
	{
		string atlas = string.Empty;
		string sprite = string.Empty;
		UICommon.GetResourceAtlasAndSprite(mGoodsData.mCurrencyType, mGoodsData.mCurrencyItemIndex, out atlas, out sprite);
		GameCommon.SetUISprite(mObj, "sprite_currency", atlas, sprite);
	}
	
	private void SetIcon()
	{
		UICommon.SetResSprite(mObj, "sprite_icon", mGoodsData.mItemType, mGoodsData.mItemID);
		UICommon.SetResFrameSprite(mObj, "sprite_frame", mGoodsData.mItemType, mGoodsData.mItemID);
		NiceData nd = GameCommon.FindComponent<UIButtonEvent>(mObj, "small_tips_button").mData;
        if (nd != null)
        {
            nd.set("TYPE", mGoodsData.mItemType);
            nd.set("INDEX", mGoodsData.mItemID);
        }
	}
	
	private void SetLastCount()
	{
		GameCommon.SetUIVisiable(mObj, "label_count", mGoodsData.mHaveBuyCountLimit);
		if (mGoodsData.mHaveBuyCountLimit)
		{
			GameCommon.SetUIText(mObj, "label_count", mGoodsData.mLastCount.ToString());
		}
	}
	
	private void SetName()
	{
		UICommon.SetResName(mObj, "label_name", mGoodsData.mItemType, mGoodsData.mItemID);
	}
	
	private void SetBg()
	{
		// RightSlotBtn reads this as CLICK_GOODS to open the buy window.
		GameCommon.GetButtonData(mObj, "right_slot_btn").set("CLICK_GOODS", mGoodsData);
	}
	
	private void SetSoldOut()
	{
		// Sold out is shown only for limited goods with no purchases left.
		bool visiable = mGoodsData.mHaveBuyCountLimit && mGoodsData.mLastCount <= 0;
		GameCommon.SetUIVisiable(mObj, "sold_out", visiable);
	}
	
	public void Selected()
	{
	}
	
	public void UnSelected()
	{
	}
}
