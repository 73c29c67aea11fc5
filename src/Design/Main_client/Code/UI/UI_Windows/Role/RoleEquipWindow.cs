/*
 * Runs the character equipment screen. It shows unworn equipment, jewelry, items or fragments in a
 * scrolling four-column bag, a column of worn-slot icons, a 3D preview of the role, and dialogs
 * for selling one item or many. Init registers button handlers and net messages, and OnOpen calls
 * Refresh. Refresh resets meCurPage to eMin so that OpenWindow rebuilds the page; OpenWindow stops
 * the previous rebuild coroutines and starts new ones. WearOrRemoveEquip updates
 * CharacterGameData, the world character and the preview together. Bulk selling sends one
 * CS_SellEquip per piece, and SoldAllSuccess counts the replies against mSoldCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logic;

/// <summary>
/// eEquip is 1 and eJewelry is 2. For those two pages the value is cast to eEquipType and used in
/// the worn-slot offset 6 * (page - 1). eMin means no page is shown, which IsEquip treats as
/// non-equipment.
/// </summary>
public enum eEquipPage
{
	eMin = 0,
	eEquip,
	eJewelry,
	eFrangment = 4,
	eItem = 3,
}
/// <summary>
/// Window that owns the equipment bag, the worn-slot column, the sell dialogs and the preview role.
/// Its state lasts from OnOpen until OnClose clears it.
/// </summary>
public class RoleEquipWindow : tWindow
{
	/// <summary>
	/// Preview role. CreatRoleObject fetches or creates it, ChangeRoleObject restyles it, and
	/// OnClose deletes it.
	/// </summary>
	private RoleObject mUIRole = null;

	/// <summary>
	/// The page currently shown. Refresh sets it back to eMin, and OpenWindow changes it only when
	/// the requested page differs.
	/// </summary>
	eEquipPage										meCurPage											= eEquipPage.eMin;            
	/// <summary>
	/// Set by OpenWindow and after a bulk sale completes. The next bag rebuild reads it and clears
	/// it: when it is true the rebuild scrolls back to the start, and otherwise it only re-wraps
	/// the rows in place.
	/// </summary>
	bool											mbNeedResetScrollView								= false;

	List<int>										mNewEquipDBIDHadSeeList								= new List<int>();                 // 装备新获得已经看见过的DBID
	/// <summary>
	/// Item indexes whose "new" mark has been seen. OnClose clears these marks in the item data
	/// through RemoveNew.
	/// </summary>
	List<int>										mNewItemIndexHadSeeList								= new List<int>();


	/// <summary>
	/// Number of pieces in the current sale. SoldAllOkButton sets it to the number of requests
	/// sent, SoldSuccess sets it to 1, and the item tips callback sets it to the sold amount. The
	/// success text prints it.
	/// </summary>
	int												mSoldCount											= 0;
	/// <summary>
	/// Number of bulk-sale replies counted so far. The summary shows once this equals mSoldCount.
	/// </summary>
	int												mSoldReceiveCount									= 0;
	/// <summary>
	/// Gold shown in the success window. Bulk replies add to it, and single sales overwrite it.
	/// </summary>
	int												mSoldTotalGoldCount									= 0;
	/// <summary>
	/// Quality levels ticked in the sell dialog. Each time the dialog opens it is reset to 1, 2 and
	/// 3, and toggling 4 also adds or removes 5.
	/// </summary>
	List<int> mSelectQualityList = new List<int>();

	/// <summary>
	/// Parent of the worn-slot grid. OnOpen sets it before Refresh reads its UIWidget, and OnClose
	/// nulls it after the wear effects are hidden.
	/// </summary>
	GameObject mUsingIconParentObj = null;

	/// <summary>
	/// Filled only when an equipment page is rebuilt, and cleared at the start of each such
	/// rebuild. SoldAllSuccess reads it to play the sell animation on matching cells.
	/// </summary>
	Dictionary<EquipData, EquipSlot>				mEquipPageSlotMap									= new Dictionary<EquipData, EquipSlot>();        // 当前装备界面的装备格子


	/// <summary>
	/// The enumerators are kept so that OpenWindow can stop a rebuild still in progress before it
	/// starts the next one.
	/// </summary>
	IEnumerator										mSetBagsIconIEnumerator = null;
	IEnumerator										mShowUsingEquipIconIEnumerator = null;
    public RoleEquipWindow()
    {

    }
	/// <summary>
	/// Two page buttons share PageButton, and they are told apart by the TYPE value that
	/// SetPageButtonInfo stores. Bag cells and worn-slot icons share BagIconButton, which reads
	/// CURRENT_PAGE from the button.
	/// </summary>
	public override void Init()
    {
        EventCenter.StaticRegister("Button_equip_button", new WindowEventFactory(this, "PageButton"));
        EventCenter.StaticRegister("Button_jewelry_button", new WindowEventFactory(this, "PageButton"));
        EventCenter.StaticRegister("Button_equip_frangment_button", new WindowEventFactory(this, "PageButton"));
        EventCenter.StaticRegister("Button_item_button", new WindowEventFactory(this, "PageButton"));
        EventCenter.StaticRegister("Button_sold_all_button", new WindowEventFactory(this, "SoldAllButton"));
        EventCenter.StaticRegister("Button_details_button", new WindowEventFactory(this, "DetailsButton"));
		EventCenter.StaticRegister("Button_equip_handbook_button", new WindowEventFactory(this, "HandbookButton"));
		EventCenter.StaticRegister("Button_bag_icon_button", new WindowEventFactory(this, "BagIconButton"));
		EventCenter.StaticRegister("Button_using_icon_button", new WindowEventFactory(this, "BagIconButton"));
		EventCenter.StaticRegister("Button_sold_all_ok_button", new WindowEventFactory(this, "SoldAllOkButton"));
		EventCenter.StaticRegister("Button_close_sold_all_window_button", new WindowEventFactory(this, "CloseSoldAllWindowButton"));
		EventCenter.StaticRegister("Button_sold_all_select_button", new WindowEventFactory(this, "SoldAllSelectButton"));
		EventCenter.StaticRegister("Button_equip_role_button", new WindowEventFactory(this, "EquipRoleButton"));


        // Registers the client requests this window sends. Only CS_SellEquip is started in this
        // class.
        Net.Register("CS_RequestBagData", new DefineFactory<CS_RequestBagData>(0, true));
		Net.Register("CS_UseEquip", new DefineFactory<CS_UseEquip>(0, true));
		Net.Register("CS_SellEquip", new DefineFactory<CS_SellEquip>(0, true));
		Net.Register("CS_EquipForge", new DefineFactory<CS_EquipForge>(0, true));
		Net.Register("CS_EquipIntensify", new DefineFactory<CS_EquipIntensify>(0, true));
    }

    public override void OnOpen()
    {
		// Clears the two main-window flags each time this window opens.
		MainWindow.msbShowNewComposeEquip = false;
		MainWindow.msbShowNewBetterEquip = false;

        // Opens the property panel as a partner window. OnClose closes it with
        // UI.ClosePartnerWindow.
        RolePropertyWindow window = UI.GetWindow("RolePropertyWindow") as RolePropertyWindow;
        if (window != null)
        {
            window.SetPropertyDataList(new int[]{ 2, 1 });            
            window.Open(true, this);
        }
		// Must be assigned before Refresh, because Refresh sets the alpha on this object's
		// UIWidget.
		mUsingIconParentObj = this.GetSub("equip_icons_parent");

		GameCommon.SelfAdaptiveScale(this.GetSub("background_texture"));
		CloseWinButton();

        Refresh();
    }

	private void CloseWinButton()
	{
		// The close button closes this window and then opens MainWindow.
		UIButtonClose comp = this.GetComponent<UIButtonClose>("close_role_equip_window_button");
		if (comp != null)
		{
			comp.mCloseHandle = () =>
			{
				this.Close();
				UI.OpenWindow("MainWindow");
			};
		}
	}

    public override bool Refresh(object param = null)
    {
        // Labels and page buttons are set first. ShowNewIcon runs after SetPageButtonInfo, so the
        // equipment and jewelry new marks it turns on are not hidden again.
        SetLabels();
        SetPageButtonInfo();

		// Both sell dialogs start hidden.
		ShowSoldAllWindow(false);
		ShowSoldAllSuccessWindow(false);
		ShowNewIcon();

		// Alpha 0 makes the next ShowUsingEquipIcon(true) do a plain fade-in rather than a
		// fade-out followed by a fade-in.
		mUsingIconParentObj.GetComponent<UIWidget>().alpha = 0.0f;
		// Resetting to eMin lets OpenWindow rebuild even when the requested page matches the one
		// shown before closing.
		meCurPage = eEquipPage.eMin;
		int page;
		// EQUIP_TYPE is stored back as 0 after it is read, so a requested page applies to one open
		// only. When the value read is 0, the cast gives eMin, which equals meCurPage, so
		// OpenWindow returns without building a page.
		if (get("EQUIP_TYPE", out page))
		{
			if (page != 0)
				set("EQUIP_TYPE", 0);
		}
		OpenWindow((eEquipPage)page);

		// The bag slide waits until the end of the frame, after the rebuild has started.
		this.StartCoroutine(this.WaitForEndOfFrame(() =>
		{
			TweenBag();
		}));

		CreatRoleObject();

        return true;
    }

    public override void OnClose()
    {
		// 前主窗口战力显示
		SetText("hp_label", Character.Self.mAttributeData.mMaxHp.ToString());
		SetText("attack_label", Character.Self.mAttributeData.mBaseAttr[(int)CHAR_ATTR_INDEX.ATTR_ATT].ToString());

		// Each id recorded while its cell was visible has its "new" flag cleared here, and the
		// list is emptied for the next open.
		foreach(int dbid in mNewEquipDBIDHadSeeList)
		{
			CharacterGameData.Self.mRoleEquipData.RemoveNew(dbid);
		}
		mNewEquipDBIDHadSeeList.Clear();

		foreach (int index in mNewItemIndexHadSeeList)
		{
			CharacterGameData.Self.mRoleItemData.RemoveNew(index);
		}
		mNewItemIndexHadSeeList.Clear();

        if (mUIRole != null)
        {
            ObjectManager.Self.DeleteObject(mUIRole);
            mUIRole = null;
        }

        mbNeedResetScrollView = false;
		mSoldCount = 0;
		mSoldReceiveCount = 0;
		mSoldTotalGoldCount = 0;
		ShowAllWearEffectUnvisible();
		mUsingIconParentObj = null;    
        // Running rebuilds are stopped before their enumerator references are dropped, so a later
        // OpenWindow has nothing stale to stop.
        this.StopAllCoroutine();
        mShowUsingEquipIconIEnumerator = null;
		mSetBagsIconIEnumerator = null;
        mSelectQualityList.Clear();
		
		UI.ClosePartnerWindow("RolePropertyWindow", this);

		UI.CloseWindow("EquipHandbookWindow", true);
    }

	/// <summary>
	/// Centres level, profession and name on one row, with a 5-unit gap and a 15-unit gap. For
	/// widths 40, 60 and 100, begin = (200 + 20) / 2 = 110. Level goes at -110, profession at -65,
	/// and the name at 10, so the name ends at 110.
	/// </summary>
	public void ShowPlayerNameInfo()
	{
		// 名字有位置变化
		UILabel level = this.GetComponent<UILabel>("level");
		level.text = string.Format("Lv.{0}", CharacterGameData.Self.mRoleBaseData.mLevel);
		UILabel occupation = GameCommon.FindComponent<UILabel>(level.parent.gameObject, "occupation_label");
		occupation.text = UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)CharacterGameData.Self.mRoleBaseData.mProfession);
		UILabel name = GameCommon.FindComponent<UILabel>(level.parent.gameObject, "name");
		name.text = CharacterGameData.Self.mRoleBaseData.mName;

		// Widths are multiplied by local scale, so scaled labels are spaced by their drawn size.
		float width1 = level.width * level.transform.localScale.x;
		float width2 = occupation.width * occupation.transform.localScale.x;
		float width3 = name.width * name.transform.localScale.x;
		float begin = (width1 + width2 + width3 + 20) / 2;

		level.transform.localPosition = new Vector3(-begin, 0, 0);
		occupation.transform.localPosition = new Vector3(-begin + width1 + 5, 0, 0);
		name.transform.localPosition = new Vector3(-begin + width1 + 5 + width2 + 15, 0, 0);
	}

	private	void SetLabels()
	{
		this.SetDynamicLabels();
        SetAllLabels(GetSub("sold_all_button"), GameCommon.Translate("一键出售"));

		SetText("DBID", string.Format("ID: {0}", CharacterGameData.Self.mRoleBaseData.mDBID));

		UILabel level = this.GetComponent<UILabel>("level");
		level.text = string.Format("Lv.{0}", CharacterGameData.Self.mRoleBaseData.mLevel);
		UILabel occupation = GameCommon.FindComponent<UILabel>(level.parent.gameObject, "occupation_label");
		occupation.text = UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)CharacterGameData.Self.mRoleBaseData.mProfession);
		UILabel name = GameCommon.FindComponent<UILabel>(level.parent.gameObject, "name");
		name.text = CharacterGameData.Self.mRoleBaseData.mName;

		float width1 = level.width * level.transform.localScale.x;
		float width2 = occupation.width * occupation.transform.localScale.x;
		float width3 = name.width * name.transform.localScale.x;
		float begin = (width1 + width2 + width3 + 20) / 2;

		level.transform.localPosition = new Vector3(-begin, 0, 0);
		occupation.transform.localPosition = new Vector3(-begin + width1 + 5, 0, 0);
		name.transform.localPosition = new Vector3(-begin + width1 + 5 + width2 + 15, 0, 0);
	}

    public void SetDynamicLabels()
    {

        // Fight power is set directly. HP and attack count up from whatever number their labels
        // show.
        SetText("fighting_num", Character.Self.mAttributeData.mFightPower.ToString());

        UILabel hpLabel = this.GetComponent<UILabel>("hp_label");
        if (hpLabel != null)
        {
            try
            {
                int currentHpNum;
                // When the label text is not an integer, TryParse fails and the label keeps its
                // text with no animation.
                if (int.TryParse(hpLabel.text.Trim(), out currentHpNum))
                {
                    this.StartCoroutine(NumberAnim(2.0f, currentHpNum, Character.Self.mAttributeData.mMaxHp, (text) =>
                    {
                        hpLabel.text = text;
                    }));
                }
            }
            catch (Exception e)
            {
                LOG.logError(string.Format("string to int wrong {0}", e.ToString()));
            }
        }

        UILabel attackLabel = this.GetComponent<UILabel>("attack_label");
        if (attackLabel != null)
        {
            try
            {
                int currentAttackNum;
                if (int.TryParse(attackLabel.text.Trim(), out currentAttackNum))
                {
                    // Attack comes from mBaseAttr at ATTR_ATT, cast to int for the animation.
                    this.StartCoroutine(NumberAnim(2.0f, currentAttackNum, (int)Character.Self.mAttributeData.mBaseAttr[(int)CHAR_ATTR_INDEX.ATTR_ATT], (text) =>
                    {
                        attackLabel.text = text;
                    }));
                }
            }
            catch (Exception e)
            {
                LOG.logError(string.Format("string to int wrong {0}", e.ToString()));
            }
        }
    }

    /// <summary>
    /// Stores each button's page in TYPE for PageButton and hides every new_icon. Refresh then lets
    /// ShowNewIcon turn on the equipment and jewelry marks.
    /// </summary>
    private void SetPageButtonInfo()
    {
        GameObject obj;

        obj = GetSub("equip_button");
        if (obj != null)
        {
            NiceData data = GameCommon.GetButtonData(obj);
            data.set("TYPE", (int)eEquipPage.eEquip);

            GameCommon.SetAllLabelText(obj, GameCommon.Translate("装备"));
            GameCommon.SetUIVisiable(obj, false, "new_icon");
        }
        obj = GetSub("jewelry_button");
        if (obj != null)
        {
            NiceData data = GameCommon.GetButtonData(obj);
            data.set("TYPE", (int)eEquipPage.eJewelry);

            GameCommon.SetAllLabelText(obj, GameCommon.Translate("首饰"));
            GameCommon.SetUIVisiable(obj, false, "new_icon");
        }
        obj = GetSub("item_button");
        if (obj != null)
        {
            NiceData data = GameCommon.GetButtonData(obj);
            data.set("TYPE", (int)eEquipPage.eItem);

            GameCommon.SetAllLabelText(obj, GameCommon.Translate("道具"));
            GameCommon.SetUIVisiable(obj, false, "new_icon");
        }
        obj = GetSub("equip_frangment_button");
        if (obj != null)
        {
            NiceData data = GameCommon.GetButtonData(obj);
            data.set("TYPE", (int)eEquipPage.eFrangment);

            GameCommon.SetAllLabelText(obj, GameCommon.Translate("碎片"));
            GameCommon.SetUIVisiable(obj, false, "new_icon");
        }

    }
    public void OpenWindow(eEquipPage pageType)
    {
		// Asking for the page already shown does nothing, so the bag is not rebuilt twice.
		if (meCurPage == pageType)
			return;

        meCurPage = pageType;

		// Stops the previous page's coroutines so their delayed writes cannot overwrite the new
		// page's cells.
		if (mShowUsingEquipIconIEnumerator != null)
			this.StopCoroutine(mShowUsingEquipIconIEnumerator);
		if (mSetBagsIconIEnumerator != null)
			this.StopCoroutine(mSetBagsIconIEnumerator);

        SetVisible(true, "no_item", "role_infos");
        // The sell-all button appears only on equipment and jewelry pages.
        SetVisible(IsEquip(), "sold_all_button");
        mbNeedResetScrollView = true;    
		// The page change always uses the cell-by-cell fade-in, and mbNeedResetScrollView makes it
		// scroll back to the start.
		SetBagsIcon(true);
        SetToggleTrue();
		TweenUsingEquipIcon();
    }

    private void SetToggleTrue()
    {
        GameCommon.ToggleFalse(GetSub("equip_button"));
        GameCommon.ToggleFalse(GetSub("jewelry_button"));
        GameCommon.ToggleFalse(GetSub("equip_frangment_button"));
        GameCommon.ToggleFalse(GetSub("item_button"));

        // Starts from equip_button, so eEquip and eMin both highlight that tab.
        GameObject obj = GetSub("equip_button");
        switch (meCurPage)
        {
            case eEquipPage.eJewelry:
                obj = GetSub("jewelry_button");
                break;
            case eEquipPage.eItem:
                obj = GetSub("item_button");
                break;
            case eEquipPage.eFrangment:
                obj = GetSub("equip_frangment_button");
                break;
            default:
                break;
        }
        GameCommon.ToggleTrue(obj);
    }

	/// <summary>
	/// Calls callBack about every 0.1 s with an integer between from and to. Lerp is given elapsed
	/// seconds as t, and Unity clamps t to 1. From 100 to 200, the label shows 150 at 0.5 s and
	/// stays at 200 from 1 s until time runs out.
	/// </summary>
	private IEnumerator NumberAnim(float time, int from, int to, Action<string> callBack)
	{
		float passTime = 0;
		float bTime = Time.time - passTime;
		float result = 0.0f;

		WaitForSeconds wait = new WaitForSeconds(0.1f);
		while (passTime < time)
		{
			passTime = Time.time - bTime;
			result = Mathf.Lerp(from, to, passTime);
			callBack(((int)result).ToString());
			yield return wait;
		}
		yield break;
	}

	private void TweenBag()
	{
		// The sell-all button is hidden while the bag slides in, and the finish handler shows it
		// again only on equipment pages.
		SetVisible(false, "sold_all_button");

		GameObject bag = this.GetSub("bag");
		TweenPosition tp = bag.GetComponent<TweenPosition>();
		if (tp == null)
			return;
		if (!tp.enabled)
			tp.enabled = true;
		if (!tp.gameObject.activeInHierarchy)
			tp.gameObject.SetActiveBetter(true);
		// Rewinds the tween only when the bag is not already at its start position, then plays it
		// forward.
		if (tp.transform.localPosition != tp.from)
			tp.ResetToBeginning();
		tp.PlayForward();
		tp.AddOnFinished(() =>
		{
			if (IsEquip())
				SetVisible(true, "sold_all_button");
		});
	}
	/// <summary>
	/// One bag cell's source. Equipment pages set only mEquipData, and item and fragment pages set
	/// only mItemData.
	/// </summary>
	private class EquipBagData
	{
		public EquipData mEquipData = null;
		public ItemData mItemData = null;
	}
	private void SetBagsIcon(bool needTween = false)
	{
		// The enumerator is stored before it is started, so OpenWindow can stop this rebuild.
		mSetBagsIconIEnumerator = SetBagsIconWithTween(needTween);
		this.StartCoroutine(mSetBagsIconIEnumerator);
	}
	private List<EquipBagData> GetBagsData()
	{
		bool bEquip = IsEquip();

		List<EquipBagData> dataList = new List<EquipBagData>();
		if (bEquip)
		{
			// Equipment pages list the unworn pieces of the type that matches the page, sorted by
			// SortByDefault, with null entries dropped.
			CharacterGameData.Self.mRoleEquipData.InitHighestQualityLevelDic();
			List<EquipData> equipList = CharacterGameData.Self.mRoleEquipData.GetEquipDataNotUsed((eEquipType)meCurPage);
			equipList.Sort(CharacterGameData.Self.mRoleEquipData.SortByDefault);
			for (int i = 0; i < equipList.Count; i++)
			{
                var equip = equipList[i];
				if(equip != null)
					dataList.Add(new EquipBagData { mEquipData = equip });
			}
		}
		else
		{
			bool bFrangment = meCurPage == eEquipPage.eFrangment;
			if (bFrangment)
			{
				// Only the fragment page reorders mItemDataList, which it does in place by
				// composability before it is read.
				CharacterGameData.Self.mRoleItemData.SortItemDataByCanCompose();
			}

			for (int i = 0; i < CharacterGameData.Self.mRoleItemData.mItemDataList.Count; i++)
			{
				ItemData data = CharacterGameData.Self.mRoleItemData.mItemDataList[i];
				// Entries with index 0 or lower, or count 0 or lower, are skipped.
				if (data.mIndex <= 0 || data.mNum <= 0)  // 没有道具
					continue;
                // Keeps an entry only when its fragment state matches the page. On the item page,
                // a fragment gives false XOR true = true, the negation is false, and the entry is
                // skipped.
                if(!(bFrangment ^ data.IsFrangment()))
				    dataList.Add(new EquipBagData { mItemData = data });
			}
		}

		return dataList;
	}
	private IEnumerator SetBagsIconWithTween(bool needTweem)
	{                
		// Waits one frame before reading data and laying out cells.
		yield return new WaitForEndOfFrame();

		// Maps each wrap row to the cell positions hidden for the fade-in, so the loop at the end
		// can reveal exactly those cells.
		Dictionary<int, List<int>> posDic = new Dictionary<int, List<int>>();

		bool bEquip = IsEquip();

		List<EquipBagData> dataList = GetBagsData();

		if (bEquip)
			mEquipPageSlotMap.Clear();

		List<GameObject> newObjList = new List<GameObject>();

		// There are four cells per row, and there are always at least 5 rows. For 9 entries,
		// rowCount = ceil(9 / 4) = 3 and wrapMaxCount = 5, so the rows run from realIndex -4 to 0.
		int rowCount = Mathf.CeilToInt(dataList.Count / 4.0f);
		int wrapMaxCount = Mathf.Max(5, rowCount);

		UIWrapContent wrap	= GetComponent<UIWrapContent>("wrap_content");
		UIScrollView view	= NGUITools.FindInParents<UIScrollView>(wrap.transform);  
		
        // Replaced on every rebuild. While the view scrolls, each new-marked button that the panel
        // can see is recorded as seen.
        view.onMoving = () =>
		{
			foreach(GameObject obj in newObjList)
			{
				if(!view.panel.IsVisible(obj.transform.position))
					continue;
				NiceData data = GameCommon.GetButtonData(obj);
				if(data != null)
				{
					int id = (int)data.get("ID");
					AddNewButHadSee(id);
				}
			}
		};

		wrap.cullContent	= false;
		// Rows grow in the negative direction, so row r has realIndex -r. Rows outside 0 to
		// wrapMaxCount - 1 are deactivated in the else branch.
		wrap.minIndex		= 1 - wrapMaxCount;
		wrap.maxIndex		= 0;
		wrap.onInitializeItem = (go, wrapIndex, realIndex) =>
		{
			if (-realIndex >= 0 && -realIndex < wrapMaxCount)
			{              
				go.SetActiveBetter(true);

				List<int> posList = new List<int>();

                const int bagCount = 4;
                {
					UIGrid grid = GameCommon.FindComponent<UIGrid>(go, "bag_grid");
                    grid.MaxCount = bagCount;

					List<Transform> children = grid.GetChildList();

					for (int i = 0; i < bagCount; i++)
					{
						GameObject obj		= children[i].gameObject;
						// Entry for cell i in row r is i + 4 * r. With 9 entries, row 2 cell 1
						// gives 9, which is past the end, so its button is hidden.
						int dataIndex		= i + (-realIndex) * bagCount;
						bool needShow		= dataIndex < dataList.Count;

						GameObject button	= GameCommon.FindObject(obj, "bag_icon_button");
						button.SetActiveBetter(needShow);
						if (needShow)
						{
							var equipItemData = dataList[dataIndex];
							var resType = (int)(bEquip ? RESOURCE_TYPE.RESOURCE_EQUIP : RESOURCE_TYPE.RESOURCE_ITEM);
							int nQuality = bEquip ? equipItemData.mEquipData.mQuality : equipItemData.mItemData.GetQuality();
							int nResID = bEquip ? equipItemData.mEquipData.mIndex : equipItemData.mItemData.mIndex;

							UICommon.SetResSprite(button, resType, nResID);
							UICommon.SetResFrameSpriteWithQuality(obj, "frame_icon", nQuality, meCurPage == eEquipPage.eFrangment);
							// BagIconButton uses CURRENT_PAGE to choose between equipment tips and
							// item tips.
							GameCommon.GetButtonData(button).set("CURRENT_PAGE", (int)meCurPage);

							GameCommon.SetUIVisiable(obj, !bEquip, "num");
							if (!bEquip)
							{
								GameCommon.SetUIText(obj, "num", equipItemData.mItemData.mNum.ToString());
								GameCommon.GetButtonData(button).set("DATA", equipItemData.mItemData);
							}
							else
							{
								GameCommon.GetButtonData(button).set("DATA", equipItemData.mEquipData);
                            }

                            GameCommon.SetUIVisiable(obj,"onekey_effect",false);

							// 装备格
							if (IsEquip())
							{
								EquipSlot s = new EquipSlot();
								s.mData = equipItemData.mEquipData;
								s.mObj = obj;
								s.SetInfo();
								mEquipPageSlotMap[equipItemData.mEquipData] = s;     // 不保证是不是一样的...随便弄下吧
							}

							// Items pass -1 as the awaken star.
							int awakenStar = (IsEquip() ? equipItemData.mEquipData.mAwakeStar : -1);
							UICommon.AddAwakeStar(button.GetComponent<UISprite>(), awakenStar);
                            
							// Equipment is identified by mID and items by mIndex. These match the
							// two lists AddNewButHadSee fills and the RemoveNew calls in OnClose.
							int buttonID = bEquip ? equipItemData.mEquipData.mID : equipItemData.mItemData.mIndex;
							GameCommon.GetButtonData(button).set("ID", buttonID);
							bool bNew = (bEquip && equipItemData.mEquipData.mbNew || !bEquip && equipItemData.mItemData.mbNew);
							if (bNew)
							{
								// New cells go into newObjList for the scroll handler, and reused
								// cells that are no longer new are removed from it.
								if (!newObjList.Contains(button))
									newObjList.Add(button);

								// A new cell already visible when it is built counts as seen
								// without any scrolling.
								if (view.panel.IsVisible(obj.transform.position))
								{
									AddNewButHadSee(buttonID);
								}
							}
							else
							{
								if (newObjList.Contains(button))
									newObjList.Remove(button);
							}
							GameCommon.SetUIVisiable(obj, "new_icon", bNew);

							// 神器标记
							bool isVisibleFlag = bEquip ? CharacterGameData.Self.mRoleEquipData.VisibleHighestQualityLevelIcon(equipItemData.mEquipData) : false;
							GameCommon.SetUIVisiable(obj, isVisibleFlag, "flag");

							// The compose mark appears only on the fragment page. The outstanding
							// effect shows for composable fragments and for usable items on the
							// item page.
							bool canComposeFlag = bEquip ? false : meCurPage == eEquipPage.eFrangment && equipItemData.mItemData.CanCompose();
							GameCommon.SetUIVisiable(obj, canComposeFlag, "compose_icon");
								
							bool canUseItemFlag = canComposeFlag || (meCurPage == eEquipPage.eItem && equipItemData.mItemData.CanUse());
							GameCommon.SetUIVisiable(obj, canUseItemFlag, "outstanding_effect");

							// When fading in, the shown cell is hidden and its position recorded.
							// The loop below reveals it later.
							if (needTweem)
							{
								posList.Add(i);
								button.SetActiveBetter(false);
							}               
						}
					}
				}

				// Only the first position list recorded for a wrapIndex is kept.
				if (!posDic.ContainsKey(wrapIndex))
					posDic.Add(wrapIndex, posList);
			}
			else
			{ 
				go.SetActiveBetter(false);
			}
		};

		// After a page change or a bulk sale, the rows are re-sorted and the view scrolls back.
		// Otherwise a forced WrapContent refreshes the cells in place without moving the scroll.
		if (mbNeedResetScrollView)
		{
			mbNeedResetScrollView = false;
			wrap.SortAlphabetically();
			if (view != null)
				view.ResetPosition();
		}
		else
		{
			wrap.mFirstTime = true;
			wrap.WrapContent();
			wrap.mFirstTime = false;
		}

        // 格子逐一显示
        if (needTweem)
		{
			needTweem = false;
            FadeInOut fio = null;
			WaitForSeconds waitItem = new WaitForSeconds(0.01f);

			for (int c = 0; c < wrap.transform.childCount; c++)
			{
				if (!posDic.ContainsKey(c))
					continue;

				Transform tran = wrap.transform.GetChild(c);
				UIGrid grid = GameCommon.FindComponent<UIGrid>(tran.gameObject, "bag_grid");
				List<Transform> childTrans = grid.GetChildList();
				List<int> posList = posDic[c];
				for (int i = 0; i < childTrans.Count; i++)
				{					
					if (!posList.Contains(i))
						continue;

					GameObject obj = childTrans[i].gameObject;
                    GameObject buttonObj = GameCommon.FindObject(obj, "bag_icon_button");
                    fio = buttonObj.GetComponent<FadeInOut>();
                    if (fio == null)
                        fio = buttonObj.AddComponent<FadeInOut>();
                    fio.Start();
                    fio.StartFadeInOut(-1, -1, true, 0.3f, null);
	
					yield return waitItem;
				}
			}
		}
		yield break;
	}

	private bool IsEquip()
	{
		// Only eEquip and eJewelry count. eMin, eItem and eFrangment do not.
		return meCurPage == eEquipPage.eEquip || meCurPage == eEquipPage.eJewelry;
	}
	/// <summary>
	/// The id goes to the equipment list or the item list according to the current page. An id
	/// already in the list is not added again.
	/// </summary>
	private void AddNewButHadSee(int id)
	{
		bool bEquip = IsEquip();
		if (bEquip)
		{
			if (!mNewEquipDBIDHadSeeList.Contains(id))
				mNewEquipDBIDHadSeeList.Add(id);
		}
		else
		{
			if (!mNewItemIndexHadSeeList.Contains(id))
				mNewItemIndexHadSeeList.Add(id);
		}
	}

	private void ShowNewIcon()
	{
		// 检查新装备
		bool seeNew = CharacterGameData.Self.mRoleEquipData.HaveHighestQualityLevelNoWear(eEquipType.eEquip);
		GameCommon.SetUIVisiable(this.GetSub("equip_button"), seeNew, "new_icon");
		seeNew = CharacterGameData.Self.mRoleEquipData.HaveHighestQualityLevelNoWear(eEquipType.eJewelry);
		GameCommon.SetUIVisiable(this.GetSub("jewelry_button"), seeNew, "new_icon");
	}

	private void TweenUsingEquipIcon()
	{
		// On item and fragment pages the worn column fades out over 0.5 s and is then deactivated.
		// On equipment pages it is reactivated and refilled.
		bool bEquip = IsEquip();
		if(!bEquip)
		{
			UIGrid grid = GameCommon.FindComponent<UIGrid>(mUsingIconParentObj, "using_icon_grid");
			List<Transform> childTran = grid.GetChildList();
			for (int i = 0; i < childTran.Count; i++)
			{
				GameObject obj = childTran[i].gameObject;
				GameCommon.SetUIVisiable(obj, false, "wear_effect");
			}
		
			// Destroy原有Component            
			UITweener[] components = mUsingIconParentObj.gameObject.GetComponents<UITweener>();
			foreach (UITweener c in components)
			{
				UnityEngine.Object.Destroy(c);
			}

			// 非装备界面淡出
			TweenAlpha alpha		= mUsingIconParentObj.gameObject.AddComponent<TweenAlpha>();
			alpha.duration			= 0.5f;
			alpha.from				= 1;
			alpha.to				= 0;
			alpha.AddOnFinished(() =>
			{
				mUsingIconParentObj.SetActiveBetter(false);
			});
		}
		else
		{
			mUsingIconParentObj.SetActiveBetter(true);
			ShowUsingEquipIcon(true);
		}
	}
	private void ShowUsingEquipIcon(bool needTween)
	{
        // 装备佩戴淡入
        float duration = 0.0f;
        // When the column is invisible, it fades in over 0.25 s. Otherwise it fades out over 0.25
        // s and a second tween, delayed 0.25 s, fades it back in. The icons refresh after the
        // first 0.25 s, so the swap happens while the column is invisible.
        if (needTween)
		{
			duration = 0.25f;
			UIWidget widget = mUsingIconParentObj.GetComponent<UIWidget>();
			bool show = widget.alpha == 0;

			// Destroy原有Component            
			UITweener[] components = widget.gameObject.GetComponents<UITweener>();
			foreach (UITweener c in components)
			{
				UnityEngine.Object.Destroy(c);
			}

			TweenAlpha alpha		= widget.gameObject.AddComponent<TweenAlpha>();
			alpha.duration			= duration;
			alpha.from				= show ? 0 : 1;
			alpha.to				= show ? 1 : 0;

			if (!show)
			{
				TweenAlpha alpha2	= widget.gameObject.AddComponent<TweenAlpha>();
				alpha2.delay		= duration;
				alpha2.duration		= duration;
				alpha2.from			= 0;
				alpha2.to			= 1;
			}
		}
		// The jewelry page has 4 worn slots, and the equipment page has 6.
		int maxCount = (meCurPage == eEquipPage.eJewelry ? 4 : 6);
		mShowUsingEquipIconIEnumerator = ShowUsingEquipIcon(maxCount, duration);
		this.StartCoroutine(mShowUsingEquipIconIEnumerator);
	}
	private IEnumerator ShowUsingEquipIcon(int maxCount, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		UIGrid grid				= GameCommon.FindComponent<UIGrid>(mUsingIconParentObj, "using_icon_grid");
        // 4 slots are laid out 198 apart and 6 slots 99 apart, so the four jewelry slots fill the
        // same height as six.
        grid.cellHeight         = maxCount == 4 ? 198 : 99;
		grid.MaxCount			= maxCount;
		List<Transform> childTran = grid.GetChildList();
		for (int i = 0; i < maxCount; i++)
		{
			GameObject obj		= childTran[i].gameObject;                      
			 
			// Every slot first shows an empty placeholder sprite. On eEquip, i from 0 to 5 gives
			// suffixes 3 to 8. Jewelry replaces these with a fixed name per slot.
			string icon			= "zj3_" + (((int)meCurPage - 1) * 6 + i + 3);
			if(meCurPage == eEquipPage.eJewelry)
			{
				if(i == 0)
					icon = "zj3_9";
				else if (i == 1)
					icon = "zj3_11";
				else if(i == 2)
					icon = "zj3_12";
				else if(i == 3)
					icon = "zj3_10";
			}
			GameCommon.SetUISprite(obj, "empty", icon);
			GameCommon.SetUIVisiable(obj, false, "using_icon_button");
			GameCommon.SetUIVisiable(obj, true, "empty");
		}

		// An item's mType minus this offset gives its 1-based slot on the page. On jewelry (page
		// 2) the offset is 6, so mType 8 fills slot 2, which is child index 1.
		int pageSlotOffset = 6 * ((int)meCurPage - 1);

        // Worn equipment is grouped by group id. A slot shows its suit effect only when more than
        // one worn piece shares its mActivatedGroup.
        Dictionary<int, List<EquipData>> suits = RoleEquipData.GetEquipGroups(CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList);

		foreach (EquipData data in CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList)
		{
			// Skips entries that are null, of another page's type, or without a config record.
			if (data == null || !data.IsThisType((eEquipType)meCurPage))
				continue;
			DataTable.DataRecord record = data.mConfigRecord;
			if (record == null)
				continue;
			int slot			= data.mType;
			slot				-= pageSlotOffset;

			GameObject obj		= childTran[slot - 1].gameObject;
            obj.name = string.Format("use_parent_{0}", slot - 1);
			GameObject button	= GameCommon.FindObject(obj, "using_icon_button");   
			button.SetActiveBetter(true);
			GameCommon.SetUIVisiable(obj, false, "empty", "wear_effect");


            int groupID = data.mActivatedGroup;
            bool isSuitShow = false;
            if (suits.ContainsKey(groupID))
            {
                isSuitShow = suits[groupID].Count > 1;
            }
            GameObject suitObj = GameCommon.FindObject(obj, "suit_effect");
            suitObj.SetActiveBetter(isSuitShow);
            
            if (isSuitShow)
            {
                UICommon.ShowSuitEffect(suitObj, groupID);
            }
			
			// The button's DATA is looked up again by ID from the role's equipment data.
			EquipData equipData = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(data.mID);


            UICommon.SetResSprite(button, (int)RESOURCE_TYPE.RESOURCE_EQUIP, equipData.mIndex);
			UICommon.SetResFrameSpriteWithQuality(obj, "frame_icon", equipData.mQuality);
			UICommon.AddAwakeStar(button.GetComponent<UISprite>(), equipData.mAwakeStar);

			GameCommon.GetButtonData(button).set("DATA", equipData);
			GameCommon.GetButtonData(button).set("CURRENT_PAGE", (int)meCurPage);
		}

		// Re-laid out after the cell height and MaxCount changes above.
		grid.Reposition();
	}

	private void ShowWearEffect(EquipData data)
	{
		int maxCount = (meCurPage == eEquipPage.eJewelry ? 4 : 6);
		UIGrid grid	= GameCommon.FindComponent<UIGrid>(mUsingIconParentObj, "using_icon_grid");
		grid.MaxCount = maxCount;
		List<Transform> children = grid.GetChildList();
		// Uses the same slot arithmetic as ShowUsingEquipIcon. The effect is turned on only when
		// the slot lies within this page's slot count.
		int slot = data.mType - 6 * ((int)meCurPage - 1);
		if (slot <= maxCount)
		{
			GameObject obj = GameCommon.FindObject(children[slot - 1].gameObject, "wear_effect");
			if (obj != null)
				obj.SetActiveBetter(true);
		}
	}

	private void ShowAllWearEffectUnvisible()
	{
		// Hides wear_effect on every worn-slot child. OnClose calls this before it nulls
		// mUsingIconParentObj.
		UIGrid grid = GameCommon.FindComponent<UIGrid>(mUsingIconParentObj, "using_icon_grid");
		List<Transform> children = grid.GetChildList();
		
		foreach (Transform t in children)
		{
			GameObject obj = GameCommon.FindObject(t.gameObject, "wear_effect");
			if (obj != null)
				obj.SetActiveBetter(false);
		}
	}

	private void ShowNewSuitAttribute(EquipData data)
	{
		// GROUPID 0 means the piece belongs to no suit, and nothing is shown.
		int groupID = (int)data.mConfigRecord["GROUPID"];
		if (groupID != 0)
		{
			DataTable.DataRecord record = DataCenter.mEquipGroup.GetRecord(groupID);
			if (record == null)
			{
				LOG.logError("EquipGroup DataRecord is null >>>" + groupID.ToString());
				return;
			}
			int count = CharacterGameData.Self.mRoleEquipData.GetUsingSuitCount(groupID);
			// Checks thresholds 1 to 5 and announces only the first one equal to the current worn
			// count of the suit. With 2 pieces worn and ACTIVE_NUM_1 = 2, ATTR_TYPE_1 and
			// ATTR_NUM_1 are shown.
			for (int i = 1; i < 6; i++)
			{
				int num = (int)record["ACTIVE_NUM_" + i.ToString()];
				if (num != 0 && num == count)
				{
					int type = (int)record["ATTR_TYPE_" + i.ToString()];
					float attr = (float)record["ATTR_NUM_" + i.ToString()];

					string attrColorStr = GameCommon.GetStrColorByRGB(110, 210, 100);
					string text = UICommon.GetAttrTextByTypeAndNum(type, attr);
					UI.ShowTopMessage(GameCommon.Translate("激活套装属性") + string.Format("{0}[{1}]", attrColorStr, text));
					return;
				}
			}
		}
	}

	public void WearOrRemoveEquip(object param)
	{
		// Only an exact EquipData type is accepted. Any other argument does nothing.
		if (param.GetType() != typeof(EquipData))
			return;

		// 佩戴或者脱下装备        
		EquipData equipData		= (EquipData)param;
		// An mUseSlot of 0 means the piece is not worn, so the call wears it. Otherwise the call
		// takes it off.
		bool bUse				= equipData.mUseSlot == 0;
        // Returns the ID of a piece pushed out of the slot, or 0. That piece is marked unworn
        // before the target's own state is written.
        int nRemoveEquipID      = CharacterGameData.Self.mRoleEquipData.ChangeRoleUsingEquip(equipData);
        if(  nRemoveEquipID != 0)
            CharacterGameData.Self.mRoleEquipData.ChangeRoleEquipData(nRemoveEquipID, 0);
        CharacterGameData.Self.mRoleEquipData.ChangeRoleEquipData(equipData.mID, bUse ? 1 : 0);

		bool needLog			= false;

		// 脱下的装备
        if (nRemoveEquipID != 0)
        {
            EquipData removeEquip = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(nRemoveEquipID);
			if(removeEquip != null)
            {
                // The displaced piece's model change is undone before the new piece is applied
                // below.
                ChangeRoleObject(removeEquip, false);

                // 传承
                bool refineFlag = removeEquip.mRefineLevel != 0;
                bool strengFlag = removeEquip.mStrengthenLevel != 0 || removeEquip.mStrengthenExp != 0;
                bool enchantCopyFlag = removeEquip.mEnchantmentID > 0;
                bool gemFlag = false;
                foreach(int gem_id in removeEquip.mGemIDlist)
                {
                    if(gem_id > 0)
                    {
                        gemFlag = true;
                        break;
                    }
                }
                // Upgrades move to the new piece when the displaced one has any refine level,
                // strengthen level or experience, enchantment, or gem.
                if(refineFlag || strengFlag || gemFlag || enchantCopyFlag)
                    InheritSuccess(equipData, removeEquip);

                // 切换武器攻击类型
                if (equipData.mType == (int)EQUIP_LOCATION.EQUIP_WEAPON)
				{
                    int type = (int)equipData.mConfigRecord["WEAPON_TYPE"];
                    int removeType = (int)removeEquip.mConfigRecord["WEAPON_TYPE"];
					if(type != removeType)
					{
						needLog = true;
					}
				}
            }
        }
		else
        {
			if (equipData.mType == (int)EQUIP_LOCATION.EQUIP_WEAPON)
			{
				// 更换到空的武器
				needLog = true;
				
			}
		}
		// 更改玩家的模型
		ChangeRoleObject(equipData, bUse);

		// The character and preview are already updated. The bag, the tab marks and the worn
		// column refresh only while the window is open on an equipment page.
		if (!IsOpen())
            return;
		if (!IsEquip())
            return;
		
		SetBagsIcon(false);
		ShowNewIcon();
		ShowUsingEquipIcon(false);

		
		// 佩戴装备特效
		if (bUse)
		{
			// The wear effect and the suit message run after 0.02 s. By then the worn-column
			// refresh just above has started.
			this.StartCoroutine(this.WaitForSeconds(() =>
			{
				ShowWearEffect(equipData);
				ShowNewSuitAttribute(equipData);
			}, 0.02f));

			if (needLog)
			{
				int type = (int)equipData.mConfigRecord["WEAPON_TYPE"];
				string color = GameCommon.GetStrColorByRGB(110, 210, 100);
				string location = UICommon.GetStrLocation(equipData.mType, type);
				UI.ShowTopMessage(string.Format(GameCommon.Translate("普攻模式切换为{0}[{1}]"), color, location));
			}

			// The dress sound is chosen by piece type. Each sound ID is read from the global
			// config.
			if (equipData.IsThisType(eEquipType.eEquip))
			{
				int soundID = (int)DataCenter.mGlobalConfig.GetData("DressEquip", "VALUE");
				Sound.PlayAudioInMainCamera(soundID, "_DressEquip");
			}
			else if (equipData.IsThisType(eEquipType.eJewelry))
			{
				int soundID = (int)DataCenter.mGlobalConfig.GetData("DressJewelry", "VALUE");
				Sound.PlayAudioInMainCamera(soundID, "_DressJewelry");
			}
        }
	}
	private void ChangeRoleObject(EquipData data, bool bUse)
	{
		// Without a config record, nothing changes on either model.
		DataTable.DataRecord record = data.mConfigRecord;
		if (record == null)
			return;
		int index			= data.mIndex;
		int type			= data.mType;
		int changeIndex		= (int)record ["CHANGE_INDEX"];
		int changePart		= (int)record ["CHANGE_PART"];
		eEquipShowPriority p = UICommon.GetEquipShowPriority(type);

		// Taking a piece off forces changeIndex to 0. The model-part blocks below then run only
		// when a piece is put on and both CHANGE_INDEX and CHANGE_PART are non-zero.
		if (!bUse)
			changeIndex = 0;

		if (Character.Self != null)
		{
			if (bUse)
				Character.Self.AddUseEquip(type, index);
			else
				Character.Self.RemoveUseEquip(type, index);

			if (changeIndex != 0 && changePart != 0)
			{
				Character.Self.AddOrRemoveChangeModelPartData(changePart, p, changeIndex);
				Character.Self.StartChangeModelPart(changePart);
			}
		}

		// The world character is updated even when the window is closed. The preview is touched
		// only while the window is open.
		if (!IsOpen())
			return;

		if (bUse)
			mUIRole.AddUseEquip(type, index);
		else
			mUIRole.RemoveUseEquip(type, index);

		if (changeIndex != 0 && changePart != 0)
		{
			mUIRole.AddOrRemoveChangeModelPartData(changePart, p, changeIndex);
			mUIRole.StartChangeModelPart(changePart);
			mUIRole.PlayAnim(CommonParam.IdleAnimName, true);
        }
    }
	private void CreatRoleObject()
	{
		// A fixed object id lets a preview left in ObjectManager be reused. The reused preview
		// gets all its parts re-applied and plays the idle animation.
		int nObjID = -521;        
		// The name matches the equip_role_button registration in Init.
		const string newName = "equip_role_button";    
		mUIRole = ObjectManager.Self.GetObject(nObjID) as RoleObject;
		if (mUIRole != null)
		{
			mUIRole.mMainObject.name = newName;
			mUIRole.StartChangeModelAllPart();
			mUIRole.PlayAnim(CommonParam.IdleAnimName, true);
			return;
		}
		// A new preview is built from the player's config under role_point. It is scaled by 120
		// and drawn without a shadow.
		mUIRole = UICommon.CreatUIRoleObject(Character.Self.mConfigIndex, nObjID, Character.Self as RoleObject, GetSub("role_point"));
		mUIRole.mMainObject.transform.localScale = Vector3.one * 120f;
		mUIRole.ShowShadow(false);
		mUIRole.mMainObject.name = newName;
	}
	/// <summary>
	/// Runs callBack at the end of the current frame. A null callBack is ignored.
	/// </summary>
	private IEnumerator WaitForEndOfFrame(Action callBack)
	{
		yield return new WaitForEndOfFrame();
		if (callBack != null)
			callBack();
	}
	/// <summary>
	/// Runs callBack after waitTime seconds. StopAllCoroutine in OnClose cancels pending calls.
	/// </summary>
	private IEnumerator WaitForSeconds(Action callBack, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		if (callBack != null)
			callBack();
	}
	private void ShowSoldAllWindow(bool bVisible)
	{
		GameObject obj = this.GetSub("sold_all_window");

		// 动画
		TweenScale scale = GameCommon.FindComponent<TweenScale>(obj, "sold_all_window_content");
		// Opening scales from 0 to 1 with a 1.1 overshoot at 70% of the time. Closing overshoots
		// at 30% and then shrinks to 0. Both take 0.25 s.
		if (scale != null)
		{
			Vector3 from = Vector3.one;
			Vector3 to = Vector3.one;
			List<Keyframe> list = new List<Keyframe>();
			if (bVisible)
			{
				list.Add(new Keyframe(0, 0));
				list.Add(new Keyframe(0.7f, 1.1f));
				list.Add(new Keyframe(1, 1));
				from = Vector3.zero;
				to = Vector3.one;
			}
			else
			{
				list.Add(new Keyframe(0, 1));
				list.Add(new Keyframe(0.3f, 1.1f));
				list.Add(new Keyframe(1, 0));
				from = Vector3.one;
				to = Vector3.zero;
			}
			UICommon.PlayTweenScale(scale, 0.25f, from, to, list);
		}

		// Hiding deactivates the dialog right after starting the shrink tween and returns before
		// the list is reset.
		obj.SetActiveBetter(bVisible);
		if (!bVisible)
			return;
		// Each opening ticks qualities 1, 2 and 3. Quality 4 starts unticked.
		mSelectQualityList.Clear();
		for (int i = 1; i < 4; i++)
		{
			mSelectQualityList.Add(i);
		}

		UIGrid grid = GameCommon.FindComponent<UIGrid>(obj, "sold_grid");

		const int maxCount = 4;
		grid.MaxCount = maxCount;
		List<Transform> childTran = grid.GetChildList();
		// The four rows hold qualities 1 to 4. Each row's button stores SELECT and QUALITY for
		// SoldAllSelectButton.
		for (int i = 0; i < maxCount; i++)
		{
			GameObject child = childTran[i].gameObject;
			bool show = mSelectQualityList.Contains(i + 1);
			GameCommon.SetUIVisiable(child, "select_icon", show);
			string colorName = UICommon.GetStrColorByQuality(i + 1);
			string qualityName = UICommon.GetQualityName(i + 1);
			// A one-character quality name gets one suffix, and any other name gets the other.
			if (qualityName.Length == 1)
				qualityName += GameCommon.Translate("色装备");
			else
				qualityName += GameCommon.Translate("装备");
			GameCommon.SetAllLabels(child, "quality_name", colorName + qualityName);

			GameCommon.GetButtonData(child, "sold_all_select_button").set("SELECT", show);
			GameCommon.GetButtonData(child, "sold_all_select_button").set("QUALITY", i + 1);
		}
		// 设置本来的内容
		GameCommon.SetAllLabels(obj, "sold_all_ok_button", GameCommon.Translate("确定"));
		// Re-enables the OK button that SoldAllOkButton disables after it sends requests.
		GameCommon.FindComponent<UIButtonEvent>(obj, "sold_all_ok_button").enabled = true;
	}
	private void ShowSoldAllSuccessWindow(bool visible)
	{
		// Counts equipment, using mSoldCount.
		string soldText = string.Format(GameCommon.Translate("[cdbef0]成功出售[-][f5d73c]{0}[-][cdbef0]件装备!"), mSoldCount);
		ShowSoldAllSuccessWindow(visible, soldText);
	}
	private void ShowSoldAllSuccessWindow(bool bVisible, string strText)
	{
		GameObject obj = this.GetSub("sold_all_success_window");
		// 动画
		obj.SetActiveBetter(bVisible);
		// Hiding returns right after deactivating. Showing replays the tween, fills in the texts
		// and hides again after 3 s.
		if (!bVisible)
			return;
		UITweener tween = obj.GetComponent<UITweener>();
		tween.ResetToBeginning();
		tween.PlayForward();

		GameCommon.SetUIText(obj, "text_top", strText);
		GameCommon.SetUIText(obj, "text_down", GameCommon.Translate("获得金币"));
		// The gold shown is mSoldTotalGoldCount.
		GameCommon.SetUIText(obj, "text_num", mSoldTotalGoldCount.ToString());
		UICommon.SetResSprite(obj, "gold_icon", RESOURCE_TYPE.RESOURCE_GOLD, 0);

		this.StartCoroutine(this.WaitForSeconds(() =>
		{
			ShowSoldAllSuccessWindow(false);
		}, 3));
	}
	
    /// <summary>
    /// A single equipment sale. The total becomes that one piece's PRICE from config, and the count
    /// becomes 1.
    /// </summary>
    public void SoldSuccess(object obj)
    {
        if (!IsOpen())
            return;

		Logic.tEvent e = obj as Logic.tEvent;
		if (e == null)
			return;

		int index = (int)e.get("INDEX");
		int price = (int)DataCenter.mEquipConfig.GetData(index, "PRICE");


		mSoldTotalGoldCount = price;
		mSoldCount = 1;

		SetBagsIcon ();
		UI.CloseWindow ("TipsWindow", true);

		ShowSoldAllSuccessWindow(true);

		ShowNewIcon();
    }
    /// <summary>
    /// One reply per CS_SellEquip sent by SoldAllOkButton. Every bag cell whose equipment has the
    /// sold INDEX plays the sell animation, and the price is added to the total.
    /// </summary>
    public void SoldAllSuccess(object obj)
    {
        if (!IsOpen())
            return;

		Logic.tEvent e = obj as Logic.tEvent;
		if (e == null)
			return;
		mSoldReceiveCount++;

		int index = (int)e.get("INDEX");
		foreach (KeyValuePair<EquipData, EquipSlot> pair in mEquipPageSlotMap)
		{
			if (pair.Key == null)
				continue;
			if (pair.Key.mIndex == index)
			{
				// 特效
				pair.Value.OneKeySellAnim();
			}
		}
		int price = (int)DataCenter.mEquipConfig.GetData(index, "PRICE");

		mSoldTotalGoldCount += price;

		// The summary shows once all requests are answered. With 3 requests, mSoldCount is 3, so
		// the third reply hides the dialog, shows the total, and rebuilds the bag after 1 s with
		// the scroll reset.
		if (mSoldReceiveCount == mSoldCount)
		{
			mbNeedResetScrollView = true;
            
			ShowSoldAllWindow(false);
			ShowSoldAllSuccessWindow(true);
			ShowNewIcon();
            
			this.StartCoroutine(this.WaitForSeconds(() =>
			{
				SetBagsIcon();

			}, 1));
		}
	}

	private void InheritSuccess(EquipData newData, EquipData oldData)
	{
		// 复制
		newData.mRefineLevel		= oldData.mRefineLevel;
		newData.mStrengthenLevel	= oldData.mStrengthenLevel;	
		newData.mStrengthenExp		= oldData.mStrengthenExp;
		newData.mEnchantmentID		= oldData.mEnchantmentID;
		newData.mEnchantmentExp     =(oldData.mEnchantmentExp);
		newData.mEnchantmentStar    =(oldData.mEnchantmentStar);

		// 清零
		oldData.mRefineLevel = 0;
		oldData.mStrengthenLevel = 0;
		oldData.mStrengthenExp = 0;
		oldData.mEnchantmentID = 0;
		oldData.mEnchantmentExp = 0;
		oldData.mEnchantmentStar = 0;

        // Each gem the old piece holds moves to the same position on the new piece. The new
        // piece's gem list must be at least as long as the old one's.
        for(int i=0; i<oldData.mGemIDlist.Count; i++)
        {
            if(oldData.mGemIDlist[i] > 0)
            {
                newData.mGemIDlist[i] = oldData.mGemIDlist[i];
                oldData.mGemIDlist[i] = 0;
            }
        }

		if (!this.IsOpen())
			return;

		UI.ShowTopMessage(GameCommon.Translate("已自动传承装备的强化,精炼和宝石"));

		// The bag and worn column refresh only when the old piece's type matches the open page.
		if (oldData.IsThisType(eEquipType.eJewelry) && meCurPage == eEquipPage.eJewelry ||
			oldData.IsThisType(eEquipType.eEquip) && meCurPage == eEquipPage.eEquip)
		{
			SetBagsIcon();
			ShowUsingEquipIcon(false);
		}
	}

	public	void			PageButton(NiceData data)
    {           
		// TYPE was stored by SetPageButtonInfo.
		eEquipPage type		= (eEquipPage)((int)data.get("TYPE"));        
		OpenWindow(type);
    }

	public void SoldAllButton(NiceData data)
	{
		// The dialog opens with the default quality selection.
		ShowSoldAllWindow(true);
	}
	// 一键出售
	public void SoldAllOkButton(NiceData data)
	{
		// With nothing ticked, the dialog just closes.
		if (mSelectQualityList.Count == 0)
		{
			ShowSoldAllWindow(false);
            return;
		}

        mSoldCount = 0;
        mSoldReceiveCount = 0;
        mSoldTotalGoldCount = 0;

		// Candidates are unworn pieces of the current page's type whose quality is ticked and
		// whose mbCanSold is set.
		List<EquipData> tempList = CharacterGameData.Self.mRoleEquipData.GetEquipDataNotUsed((eEquipType)meCurPage);
		tempList = tempList.Where((equipData) => { return mSelectQualityList.Contains(equipData.mQuality) && equipData.mbCanSold; }).ToList();
		bool bHaveHighQuality = false;
		foreach (int q in mSelectQualityList)
		{
			// 是否选中了高层次物品
			if (q >= 4)
			{
				bHaveHighQuality = true;
				break;
			}
		}
		if(bHaveHighQuality)
		{
			// 要出售的装备中是否包含高层次物品
			bool hasHighQualityEquip = false;
			foreach(EquipData equip in tempList)
			{
				if (equip.mQuality >= 4)
				{
					hasHighQualityEquip = true;
					break;
				}
			}

			if (hasHighQualityEquip)
			{
				UI.OpenMessageWindow(GameCommon.Translate("您出售的道具中包含了高品质道具，确认出售吗？"), GameCommon.Translate("确定"), GameCommon.Translate("取消"), (bool isSure) =>
				{
					if (isSure)
					{
						foreach (EquipData d in tempList)
						{
							// mSoldCount ends at the number of requests sent, which SoldAllSuccess
							// compares against.
							mSoldCount++;

							tEvent e = Net.StartEvent("CS_SellEquip");
							e.set("DBID", d.mID);
							e.set("INDEX", d.mIndex);
							e.Start();
						}

						// Disables OK so the same selection cannot be sent again.
						// ShowSoldAllWindow(true) re-enables it.
						GameObject obj = data.getObject("BUTTON") as GameObject;
						obj.GetComponent<UIButtonEvent>().enabled = false;
					}
					else
					{
						// Cancelling closes the dialog without sending anything.
						ShowSoldAllWindow(false);
					}
				});
			}
			else
			{
				foreach (EquipData d in tempList)
				{
					mSoldCount++;

					tEvent e = Net.StartEvent("CS_SellEquip");
					e.set("DBID", d.mID);
					e.set("INDEX", d.mIndex);
					e.Start();					
				}
				// When nothing matched, the dialog closes with a message and no request is sent.
				if (mSoldCount == 0)
				{
					ShowSoldAllWindow(false);
					UI.ShowTopMessage(GameCommon.Translate("没有可以出售的装备"));
				}
				else
				{
					GameObject obj = data.getObject("BUTTON") as GameObject;
					obj.GetComponent<UIButtonEvent>().enabled = false;
				}
			}
		}
		else
		{
			foreach (EquipData d in tempList)
			{
				mSoldCount++;

				tEvent e = Net.StartEvent("CS_SellEquip");
				e.set("DBID", d.mID);
				e.set("INDEX", d.mIndex);
				e.Start();
			}
			if (mSoldCount == 0)
			{
				ShowSoldAllWindow(false);
				UI.ShowTopMessage(GameCommon.Translate("没有可以出售的装备"));
			}
			else
			{
				GameObject obj = data.getObject("BUTTON") as GameObject;
				obj.GetComponent<UIButtonEvent>().enabled = false;
			}
		}
	}

	public void		CloseSoldAllWindowButton(NiceData data)
	{
		ShowSoldAllWindow(false);
	}
	public void		SoldAllSelectButton(NiceData data)
	{
		// Flips the stored SELECT flag and the check icon, then adds or removes the quality.
		int quality		= (int)data.get("QUALITY");
		bool bSelect	= (bool)data.get("SELECT");

		bSelect			= !bSelect;
        
		GameObject obj	= data.getObject("BUTTON") as GameObject;
		data.set("SELECT", bSelect);
		GameCommon.SetUIVisiable(obj.transform.parent.gameObject, "select_icon", bSelect);

		if (bSelect)
		{
			mSelectQualityList.Add(quality);
			// 如果选择了紫色装备，那也选择紫色碎片
			if (quality == 4)
				mSelectQualityList.Add(5);
		}
		else
		{
			mSelectQualityList.Remove(quality);
			// 如果选择了紫色装备，那也选择紫色碎片
			if (quality == 4)
				mSelectQualityList.Remove(5);
		}
	}
	// 属性详细
	public void DetailsButton(NiceData data)
	{
		// Opens the details window with the player's attribute data.
		tWindow window = UI.GetWindow("RoleDetailsWindow");
		if (window != null)
		{
			window.Open(Character.Self.mAttributeData);
		}
	}
	// 装备图鉴
	public void HandbookButton(NiceData data)
	{
		// OnClose closes this window again.
		UI.OpenWindow("EquipHandbookWindow");
	}
	// 三个格子的按钮事件
	public void BagIconButton(NiceData data)
	{
		// Bag cells and worn-slot icons both store CURRENT_PAGE, so one handler serves both.
		eEquipPage page = (eEquipPage)(int)data.get("CURRENT_PAGE");

		if (page == eEquipPage.eEquip || page == eEquipPage.eJewelry)
		{
			EquipData equipData = data.getObject("DATA") as EquipData;
			if (equipData == null)
			{
				LOG.logError("EquipData is null");
				return;
			}

			// 点击出来新装备标记
			if (equipData.mbNew)
			{
				GameObject button = data.getObject("BUTTON") as GameObject;
				GameCommon.SetUIVisiable(button, false, "new_icon");
				CharacterGameData.Self.mRoleEquipData.RemoveNew(equipData.mID);
			}
			// 打开装备Tips
			UI.OpenWindow("TipsWindow", equipData);

		}
		else if (page == eEquipPage.eItem || page == eEquipPage.eFrangment)
		{
			ItemData itemData = data.getObject("DATA") as ItemData;
			if (itemData == null)
			{
				LOG.logError("ItemData is null");
				return;
			}

			// 通知红点消失
			if (itemData.mbNew)
			{
				GameObject button = data.getObject("BUTTON") as GameObject;
				GameCommon.SetUIVisiable(button, false, "new_icon");
				CharacterGameData.Self.mRoleItemData.RemoveNew(itemData.mIndex);
			}

			// Item type 4 opens GemTipsWindow with EQUIP_ID and POS set to 0. After an upgrade,
			// the bag is rebuilt while the window is still open.
			if (itemData.mType == 4)
			{
				GemTipsWindow w = UI.GetWindow("GemTipsWindow") as GemTipsWindow;
				w.set("EQUIP_ID", 0);
				w.set("POS", 0);
				w.mUpgratedCallBack = () =>
				{
					if (IsOpen())
						SetBagsIcon();
				};
				w.Open(itemData.mIndex);
			}
			else
			{
				ItemTipsWindow w = UI.GetWindow("ItemTipsWindow") as ItemTipsWindow;
				// Types 10 and 3 get a callback that rebuilds the bag after success.
				if (itemData.mType == 10 || itemData.mType == 3)
				{
					w.mCommonSuccessCallBack = () =>
					{
						SetBagsIcon();
					};
				}

				// An item sale reports a count and a price, shows the item success text and
				// rebuilds the bag.
				w.mSoldSuccessCallBack = (int num, int price) =>
				{
					mSoldCount = num;
					mSoldTotalGoldCount = price;

					string soldText = string.Format(GameCommon.Translate("[cdbef0]成功出售[-][f5d73c]{0}[-][cdbef0]件道具!"), mSoldCount);
					ShowSoldAllSuccessWindow(true, soldText);
					SetBagsIcon();
				};
				w.Open(itemData.mIndex);
			}
		}
	}

	// 装备界面人物换装动作
	public void EquipRoleButton(NiceData data)
	{
		// Range(0, 100) gives 0 to 99. Values 51 to 99 (49 of 100) play attack_1, and 0 to 50 play
		// attack_2. Idle follows either one.
		int rand = UnityEngine.Random.Range(0,100);
		string anim = rand > 50 ? "attack_1" : "attack_2";
		mUIRole.ImmPlayAnim(anim, false);
		mUIRole.PlayNextAnim("idle_1", true);
	}
}
