/*
 * Runs the role fashion screen, which has four functions: wearing fashions, composing two fashions
 * with a combiner item, decomposing a fashion, and inlaying or fusing runes. Init binds named
 * button events to handler methods on this window and registers the request types it sends. Open
 * goes through Refresh, which picks the page and function, caches the panel roots and then calls
 * OpenWindow to show only the panel for meCurFunction. Button handlers change the selection fields
 * (mComposeList, mComposeToolIndex, mDescomposeData, mFuWenSelectList, mFuWenUsingFashionData),
 * redraw, and send requests through Net.StartEvent. The public result methods update local data,
 * play delayed effects through coroutines, and redraw only while the window is open.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DataTable;

/// <summary>
/// 角色时装系统界面
/// </summary>
public class RoleFashionWindow : tWindow
{
    /// <summary>
    /// Page values are compared directly with EquipData.mType and with the equip config "TYPE"
    /// column, so they must match those type numbers and not run from zero.
    /// </summary>
    public enum eFashionPage
    {
        eHead = 14,     //头部
        eClothes = 16,  //衣服
        eTrouses = 17,  //裤子
        eMax = 18,
    }

    /// <summary>
    /// These values are stored as each function button's "TYPE" data and are read back from the
    /// "FASHION_FUNCTION" value. Refresh accepts only 1 to 3 from that value.
    /// </summary>
    public enum eFashionFunction
    {
        eFashion = 0,   //时装
        eCompose = 1,   //合成
        eFuWen = 2,     //符文
        eDescompose = 3,//分解
        eMax = 4,
    }

    /// <summary>
    /// The rune panel resets this to eInsert every time it is shown, and FuWenInsertComposeButton
    /// flips it between the two modes.
    /// </summary>
    public enum eFashionFuWen
    {
        eInsert = 0,    //镶嵌
        eCompose = 1,   //合成
    }

    /// <summary>
    /// OpenWindow decides which panel, title and highlighted button to show from this field, and
    /// the bag click handler uses it to decide what a click means.
    /// </summary>
    private eFashionFunction meCurFunction = eFashionFunction.eFashion;
    /// <summary>
    /// Holds each bag item that was drawn while flagged new. OnClose clears their mbNew flags, so
    /// an item stops being new only after the window closes. The Contains check keeps each item in
    /// the list once.
    /// </summary>
    private List<EquipData> mHaveSeeList = new List<EquipData>();
    /// <summary>
    /// Filters the fashion bag by type. After data changes, the code also checks it to decide
    /// whether the visible bag needs a redraw.
    /// </summary>
    private eFashionPage meCurPage = eFashionPage.eHead;
    /// <summary>
    /// The preview model on the RoleFashion layer. It is reused from ObjectManager when one already
    /// exists, so it can outlive a single opening of the window.
    /// </summary>
    private RoleObject mUIRole = null;

    //合成页面变量
    private int mComposeToolIndex = 0;                      //时装合成器物品index
    /// <summary>
    /// Slot 0 is always filled first. Slot 1 accepts only an item with the same mType as slot 0. A
    /// combiner can be chosen only when both slots are filled.
    /// </summary>
    private EquipData[] mComposeList = new EquipData[2];    //合成数据列表[左，右]
    GameObject mComposeParentObj = null;                    //合成页面UI父对象

    //分解页面变量
    private EquipData mDescomposeData = null;               //分解时装数据
    GameObject mDescomposeParentObj = null;                 //分解页面UI父对象

    //符文页面变量
    private eFashionFuWen meCurFuWenType = eFashionFuWen.eInsert;
    /// <summary>
    /// Stores rune item indices, where 0 means the slot is empty. The same index may fill both
    /// slots when the player owns more than one of that rune.
    /// </summary>
    private int[] mFuWenSelectList = new int[2];            //符文合成，保存左右符文信息
    GameObject mFuWenParentObj = null;                      //符文页面UI父对象
    /// <summary>
    /// The selected worn-fashion tile is raised 20 units by SetFuWenUsingSelect and lowered again
    /// when another tile is chosen.
    /// </summary>
    GameObject mFuWenUsingSelectObj = null;                 //符文镶嵌穿戴的时装选择对象
    EquipData mFuWenUsingFashionData = null;                //符文镶嵌穿戴的时装数据

	#region OPERATE_METHOD

	/// <summary>
	/// Each StaticRegister maps a button event name to a handler method on this window by name, so
	/// renaming a handler breaks its binding without a compile error.
	/// </summary>
	public override void Init()
	{
		// The four function buttons share one handler, which tells them apart by the "TYPE" value
		// that InitButtonData writes into each button's data.
		Logic.EventCenter.StaticRegister("Button_fashion_show_button", new Logic.WindowEventFactory(this, "FashionFunctionButton"));
		Logic.EventCenter.StaticRegister("Button_fashion_compose_button", new Logic.WindowEventFactory(this, "FashionFunctionButton"));
		Logic.EventCenter.StaticRegister("Button_fashion_descompose_button", new Logic.WindowEventFactory(this, "FashionFunctionButton"));
		Logic.EventCenter.StaticRegister("Button_fashion_fuwen_button", new Logic.WindowEventFactory(this, "FashionFunctionButton"));

		Logic.EventCenter.StaticRegister("Button_fashion_exchange_button", new Logic.WindowEventFactory(this, "FashionExchangeButton"));
		// Bag icons and worn-fashion icons share FashionBagIconButton. Both carry the EquipData in
		// their "DATA" field, which is set each time the icons are drawn.
		Logic.EventCenter.StaticRegister("Button_fashion_bag_icon_button", new Logic.WindowEventFactory(this, "FashionBagIconButton"));
        Logic.EventCenter.StaticRegister("Button_fashion_using_icon_button", new Logic.WindowEventFactory(this, "FashionBagIconButton"));
        Logic.EventCenter.StaticRegister("Button_fashion_head_button", new Logic.WindowEventFactory(this, "FashionPageButton"));
		Logic.EventCenter.StaticRegister("Button_fashion_clothes_button", new Logic.WindowEventFactory(this, "FashionPageButton"));
		Logic.EventCenter.StaticRegister("Button_fashion_trouses_button", new Logic.WindowEventFactory(this, "FashionPageButton"));

		// The left and right compose icons share a handler and are told apart by the "POS" value
		// (0 or 1) that ShowComposeIconInfo writes.
		Logic.EventCenter.StaticRegister("Button_fashion_compose_right_button", new Logic.WindowEventFactory(this, "ComposeIconButton"));
		Logic.EventCenter.StaticRegister("Button_fashion_compose_left_button", new Logic.WindowEventFactory(this, "ComposeIconButton"));
		Logic.EventCenter.StaticRegister("Button_fashion_compose_ok_button", new Logic.WindowEventFactory(this, "ComposeOkButton"));
		Logic.EventCenter.StaticRegister("Button_fashion_compose_tool_icon_button", new Logic.WindowEventFactory(this, "ComposeToolIconButton"));

		Logic.EventCenter.StaticRegister("Button_fashion_descompose_ok_button", new Logic.WindowEventFactory(this, "DescomposeOkButton"));
		Logic.EventCenter.StaticRegister("Button_fashion_descompose_select_button", new Logic.WindowEventFactory(this, "DescomposeSelectButton"));

        Logic.EventCenter.StaticRegister("Button_fuwen_bag_icon_button", new Logic.WindowEventFactory(this, "FuwenBagIconButton"));
        Logic.EventCenter.StaticRegister("Button_fashion_fuwen_slot_button", new Logic.WindowEventFactory(this, "FashionFuWenSlotButton"));
        Logic.EventCenter.StaticRegister("Button_fuwen_using_fashion_icon_button", new Logic.WindowEventFactory(this, "FuWenUsingFashionIconButton"));
        Logic.EventCenter.StaticRegister("Button_fuwen_compose_icon_button", new Logic.WindowEventFactory(this, "FuWenComposeIconButton"));
        Logic.EventCenter.StaticRegister("Button_fuwen_compose_button", new Logic.WindowEventFactory(this, "FuWenComposeButtom"));
        Logic.EventCenter.StaticRegister("Button_fuwen_insert_compose_button", new Logic.WindowEventFactory(this, "FuWenInsertComposeButton"));

        Logic.EventCenter.StaticRegister("Button_handbook_btn", new Logic.WindowEventFactory(this, "OpenHandBookButton"));

        // Registers the request types this window starts with Net.StartEvent. The message names
        // must match the strings passed to StartEvent in the handlers.
        Net.Register("CS_FusionFashion", new Logic.DefineFactory<CS_FusionFashion>());
        Net.Register("CS_DecomposeFashion", new Logic.DefineFactory<CS_DecomposeFashion>());
        Net.Register("CS_FashionInsetFuWen", new Logic.DefineFactory<CS_FashionInsetFuWen>());
        Net.Register("CS_FashionUnloadFuWen", new Logic.DefineFactory<CS_FashionUnloadFuWen>());
        Net.Register("CS_FusionFuWen", new Logic.DefineFactory<CS_FusionFuWen>());
    }

    /// <summary>
    /// The close button handler is bound before Refresh so that it is in place by the time the
    /// window is drawn.
    /// </summary>
    public override void Open(object param)
    {
		base.Open(param);
        CloseWinButton();
        Refresh(param);
    }

    /// <summary>
    /// The close callback runs at most once per assignment because it is set to null right after
    /// being called. FashionExchangeButton sets it to null before closing so that no stored
    /// callback runs when switching to the shop.
    /// </summary>
    public override void OnClose()
    {
        if (mClickCloseCallBack != null)
        {
            mClickCloseCallBack();
            mClickCloseCallBack = null;
        }

        foreach (EquipData data in mHaveSeeList)
        {
            data.mbNew = false;
        }
        mHaveSeeList.Clear();

        // Clears every selection so the next Refresh starts with empty compose, decompose and rune
        // state. The cached panel roots are also cleared so the Init methods fetch them again.
        ComposeReset();
        mComposeParentObj = null;

        mDescomposeData = null;
        mDescomposeParentObj = null;

        ClearSelectFuWenData();
        mFuWenUsingSelectObj = null;
        mFuWenParentObj = null;
        mFuWenUsingFashionData = null;

		// Resetting the stored function to 0 makes the next Refresh open on the fashion function
		// unless the value is set again before then.
		@set("FASHION_FUNCTION", 0);
    }

    //界面关闭按钮处理逻辑
    private void CloseWinButton()
    {
        // When pressed, the close button closes this window and then opens MainWindow.
        UIButtonClose btnClose = GetComponent<UIButtonClose>("close_role_fashion_window_button");
        if (btnClose != null)
        {
            btnClose.mCloseHandle = () =>
            {
                Close();
                UI.OpenWindow("MainWindow");
            };
        }
    }

    /// <summary>
    /// Rebuilds the whole window from param. A positive int is an equip config index whose "TYPE"
    /// becomes the page. A negative int gives a tab index. Any other value keeps the head page.
    /// </summary>
    public override bool Refresh(object param)
    {
        GameCommon.SelfAdaptiveScale(GetSub("background_texture"));
        GameCommon.SelfAdaptiveScale(GetSub("other_background_texture"));

		// The page resets to head on every refresh, so switching tabs inside the window is not
		// kept across openings.
		meCurPage = eFashionPage.eHead;

		int tabIndex = 0;
		if (param.GetType() == typeof(int))
		{
			int tmp = (int)param;
			if (tmp > 0)
			{
				// For example, a param of 5001 opens the page whose value equals that equip's TYPE
				// column. The value is cast without a range check, so a TYPE outside the page enum
				// still becomes meCurPage.
				int type = (int)DataCenter.mEquipConfig.GetData(tmp, "TYPE");
				meCurPage = (eFashionPage)type;
			}
			else if (tmp < 0)
			{
				tabIndex = -tmp;
			}
		}

		int tempFun = tabIndex;
		get("FASHION_FUNCTION", out tempFun);
		// Only 1 to 3 (compose, rune, decompose) are taken from the stored value. Zero, negatives
		// and 4 or more fall back to the fashion function.
		if (tempFun > 0 && tempFun < 4)
		{
			meCurFunction = (eFashionFunction)tempFun;
		}
		else
		{
			meCurFunction = eFashionFunction.eFashion;
		}

        // The Init calls must run before OpenWindow because the Visible* methods use the panel
        // roots cached here.
        InitButtonData();
        InitComposeWindow();
        InitDescomposeWindow();
        InitFuWenWindow();

        ShowPageButton();
        ShowUsingFashionIcon();
        // The preview model is created or refreshed once per Refresh. Changes to it after that go
        // through ChangeRoleObject.
        CreatRoleObject();

        OpenWindow();

        return true;
    }

    /// <summary>
    /// Each Visible* call also clears its own panel's selection (compose slots, decompose item,
    /// rune mode). ShowFashionBagIcon runs last so the gray, selected bag states reflect those
    /// cleared selections. The rune function hides the fashion bag, so the bag is not filled for
    /// it.
    /// </summary>
    private void OpenWindow()
    {
        ShowTitleInfo();
        ShowFunctionButton();
        VisibleFashionInfo();
        VisibleComposeWindow();
        VisibleFuWenWindow();
        VisibleDescomposeWindow();
        VisibleFashionBagIcon();
        if (meCurFunction != eFashionFunction.eFuWen)
        {
            ShowFashionBagIcon();
        }
    }

    private void VisibleFashionInfo()
    {
        // The fashion function shows the main background and the fashion info block. Every other
        // function swaps to the other background.
        bool bFashionInfo = (meCurFunction == eFashionFunction.eFashion);
        SetVisible(bFashionInfo, "background_texture", "role_base_fashion");
        SetVisible(!bFashionInfo, "other_background_texture");
    }

    private void ShowTitleInfo()
    {
        // All four titles are hidden first so that exactly one is left visible after the switch.
        SetVisible(false, "title_fashion", "title_compose", "title_fuwen", "title_descompose");
        string titleName = "title_fashion";
        switch (meCurFunction)
        {
            case eFashionFunction.eCompose:
                titleName = "title_compose";
                break;

            case eFashionFunction.eFuWen:
                titleName = "title_fuwen";
                break;

            case eFashionFunction.eDescompose:
                titleName = "title_descompose";
                break;
        }
        SetVisible(true, titleName);
    }

    /// <summary>
    /// All four function buttons are set to the unselected look first, and then only the button for
    /// meCurFunction is set to selected.
    /// </summary>
    private void ShowFunctionButton()
    {
        GameObject functionParentObj = GetSub("button_parent");
        ShowButtonSelectInfo(functionParentObj, false, "fashion_show_button", "fashion_compose_button", "fashion_fuwen_button", "fashion_descompose_button");
        GameObject selectObj = GameCommon.FindObject(functionParentObj, "fashion_show_button");
        switch (meCurFunction)
        {
            case eFashionFunction.eCompose:
                selectObj = GameCommon.FindObject(functionParentObj, "fashion_compose_button");
                break;

            case eFashionFunction.eFuWen:
                selectObj = GameCommon.FindObject(functionParentObj, "fashion_fuwen_button");
                break;

            case eFashionFunction.eDescompose:
                selectObj = GameCommon.FindObject(functionParentObj, "fashion_descompose_button");
                break;

            default:
                break;
        }
        ShowButtonSelectInfo(selectObj, true);
    }

    /// <summary>
    /// Looks up each named child under parentObj and applies the same selected or unselected look
    /// to it.
    /// </summary>
    private void ShowButtonSelectInfo(GameObject parentObj, bool bSelect, params string[] buttonNames)
    {
        foreach (string buttonName in buttonNames)
        {
            //状态按钮
            GameObject obj = GameCommon.FindObject(parentObj, buttonName);
            ShowButtonSelectInfo(obj, bSelect);
        }
    }

    /// <summary>
    /// A button shows "select_sprite" when selected and "common_sprite" otherwise. The two sprites
    /// are always set to opposite states.
    /// </summary>
    private void ShowButtonSelectInfo(GameObject buttonObj, bool bSelect)
    {
        GameCommon.SetUIVisiable(buttonObj, bSelect, "select_sprite");
        GameCommon.SetUIVisiable(buttonObj, !bSelect, "common_sprite");
    }

    //所有时装背包图标调动
    private void VisibleFashionBagIcon()
    {
        // Hides the fashion bag for the rune function. Otherwise it replays the slide-in tween
        // from its start position each time a function is shown.
        bool bFashionBagIcon = (meCurFunction != eFashionFunction.eFuWen);
        GameObject fashionBagObj =  GetSub("bag");
        fashionBagObj.SetActiveBetter(bFashionBagIcon);

        if (!bFashionBagIcon)
            return;

        TweenPosition tp = fashionBagObj.GetComponent<TweenPosition>();
        if (tp != null)
        {
            if (!tp.enabled)
                tp.enabled = true;

            if (!tp.gameObject.activeInHierarchy)
                tp.gameObject.SetActiveBetter(true);

            // The tween is rewound only when the bag is not already at its start position, so
            // PlayForward always animates from "from".
            if (tp.transform.localPosition != tp.from)
                tp.ResetToBeginning();

            tp.PlayForward();
        }
    }

    //显示时装背包内塞胞
    private void ShowFashionBagIcon(bool needReset = false)
    {
        if (needReset)
        {
            GameObject fashionBagObj = GetSub("bag");
            UIScrollView scrollView = GameCommon.FindComponent<UIScrollView>(fashionBagObj, "scroll_view");
            if (scrollView != null)
            {
                scrollView.ResetPosition();
            }
        }

        // Lists only unused fashions of the current page type, sorted by the role equip data's
        // default order.
        List<EquipData> equipDatas = CharacterGameData.Self.mRoleEquipData.GetEquipDataNotUsed(eEquipType.eFashion, (int)meCurPage);
		equipDatas.Sort(CharacterGameData.Self.mRoleEquipData.SortByDefault);
        if (meCurFunction == eFashionFunction.eCompose)//合成功能将不合成的紫色时装过滤
        {
            // In compose mode the list is reduced to items with mQuality below 6, so
            // higher-quality fashions cannot be picked as compose material.
            equipDatas = equipDatas.Where(lhs => lhs.mQuality < 6).ToList();
        }


        int vis_count = equipDatas.Count;
        UIGrid grid = GetComponent<UIGrid>("grid");
        // Setting MaxCount before GetChildList makes the grid provide one child per item. The loop
        // then indexes the children and the data list in step.
        grid.MaxCount = vis_count;
        List<Transform> itemList = grid.GetChildList();
        for (int i = 0; i < vis_count; ++i)
        {
            GameObject obj = itemList[i].gameObject;
            EquipData data = equipDatas[i];
            // Every item drawn while new is collected so that OnClose can clear its flag.
            if (data.mbNew && !mHaveSeeList.Contains(data))
            {
                mHaveSeeList.Add(data);
            }
            GameCommon.SetUIVisiable(obj, "new_icon", data.mbNew);
            UICommon.SetEquipNameByData(obj, "name", data);

            UISprite iconSprite = GameCommon.FindComponent<UISprite>(obj, "icon");
            UICommon.SetResSprite(iconSprite.gameObject, RESOURCE_TYPE.RESOURCE_EQUIP, data.mIndex);
             
            GameObject buttonObj = GameCommon.FindObject(obj, "fashion_bag_icon_button");
            // Grid children are reused across redraws, so the "DATA" binding must be rewritten on
            // each draw, or a click would hand over a stale item.
            buttonObj.GetButtonData().set("DATA", data);//必须在外部更新
            
            // When true, the item is already placed in a compose slot or chosen for decompose. It
            // is then shown gray and its collider is turned off so it cannot be picked twice.
            // Items are matched by mID, not by reference.
            bool bButtonEnabled = false;
            if (meCurFunction == eFashionFunction.eCompose)
            {
                //选中的状态不能继续点击
                for (int j = 0; j < mComposeList.Length; ++j)
                {
                    if (mComposeList[j] != null && mComposeList[j].mID == data.mID)
                    {
                        bButtonEnabled = true;
                        break;
                    }
                }
            }
            else if (meCurFunction == eFashionFunction.eDescompose)
            {
                // In decompose mode only the single chosen item is grayed. With nothing chosen, no
                // item is grayed.
                bButtonEnabled = mDescomposeData != null && (mDescomposeData.mID == data.mID);
            }

            UISprite bgSprite = GameCommon.FindComponent<UISprite>(obj, "bg");
            UICommon.SetUISpriteGrayState(bgSprite, bButtonEnabled);
            UICommon.SetUISpriteGrayState(iconSprite, bButtonEnabled);
            buttonObj.GetComponent<Collider2D>().enabled = !bButtonEnabled;
        }
    }

    //显示穿戴的时装
    private void ShowUsingFashionIcon()
    {
        // Always draws three worn-fashion tiles, in the order of UICommon.GetFashionTypeList. An
        // empty type hides its "info" block and leaves that button's data as it was.
        int vis_count = 3;
        List<int> fashionTypeList = UICommon.GetFashionTypeList();
        UIGrid fashionGrid = GetComponent<UIGrid>("using_fashion_icon_grid");
        fashionGrid.MaxCount = vis_count;
        List<Transform> itemList = fashionGrid.GetChildList();
        for (int i = 0; i < vis_count; i++)
        {
            GameObject obj = itemList[i].gameObject;
            int fashionType = fashionTypeList[i];
            EquipData fashionData = CharacterGameData.Self.mRoleEquipData.GetUsingDataByType(fashionType);
            GameCommon.SetUIVisiable(obj, fashionData != null, "info");
            if (fashionData != null)
            {
                GameObject fashionButton = GameCommon.FindObject(obj, "fashion_using_icon_button");
                UICommon.SetResSprite(fashionButton, "fashion_icon", RESOURCE_TYPE.RESOURCE_EQUIP, fashionData.mIndex);
                fashionButton.GetButtonData().set("DATA", fashionData);//必须在外部更新
            }
        }
    }

    //创建主角模型
    private void CreatRoleObject()
    {
        // If the RoleFashion layer already holds a role object, it only restarts its part changes.
        // Otherwise it creates one from Character.Self, scaled to 120 and without a shadow.
        GameObject point = GetSub("role_point");
        mUIRole = ObjectManager.Self.GetObject((int)MainUILayer.RoleFashion) as RoleObject;
        if (mUIRole != null)
        {
            mUIRole.StartChangeModelAllPart();
        }
        else
        {
            mUIRole = UICommon.CreatUIRoleObject(Character.Self.mConfigIndex, (int)MainUILayer.RoleFashion, Character.Self, point);
			mUIRole.mMainObject.transform.localScale = Vector3.one * 120;
            mUIRole.ShowShadow(false);
        }
    }
    //动态改变主角模型
    private void ChangeRoleObject(EquipData data, bool bUse)
    {
        DataRecord configRecord = data.mConfigRecord;
        if (configRecord == null)
        {
            return;
        }
        int equipIndex = data.mIndex;
        int equipType = data.mType;

        if (bUse)
        {
            mUIRole.AddUseEquip(equipType, equipIndex);
            if (Character.Self != null)
            {
                Character.Self.AddUseEquip(equipType, equipIndex);
            }
        }
        else
        {
            mUIRole.RemoveUseEquip(equipType, equipIndex);
            if (Character.Self != null)
            {
                Character.Self.RemoveUseEquip(equipType, equipIndex);
            }
        }

        //换装
        int changeIndex = (int)configRecord["CHANGE_INDEX"];
        int changePart = (int)configRecord["CHANGE_PART"];
        if (changeIndex != 0 && changePart != 0)
        {
            eEquipShowPriority showOrder = UICommon.GetEquipShowPriority(equipType);
            if(!bUse)
            {
                // On removal the part index is forced to 0, so the part entry for this priority is
                // cleared rather than set to the fashion's model.
                changeIndex = 0;
            }
            mUIRole.AddOrRemoveChangeModelPartData(changePart, showOrder, changeIndex);
            // The preview restarts all part changes, while Character.Self restarts only the
            // changed part.
            mUIRole.StartChangeModelAllPart();

            if (Character.Self != null)
            {
                Character.Self.AddOrRemoveChangeModelPartData(changePart, showOrder, changeIndex);
                Character.Self.StartChangeModelPart(changePart);
            }
        }
    }

    //初始化按钮控件所带的数据
    private void InitButtonData()
    {
        GameObject fashionTypeParent = GetSub("fashion_toggles");
        InitButtonData(fashionTypeParent, "fashion_head_button", "TYPE", (int)eFashionPage.eHead);
        InitButtonData(fashionTypeParent, "fashion_clothes_button", "TYPE", (int)eFashionPage.eClothes);
        InitButtonData(fashionTypeParent, "fashion_trouses_button", "TYPE", (int)eFashionPage.eTrouses);

        fashionTypeParent = GetSub("button_parent");
        InitButtonData(fashionTypeParent, "fashion_show_button", "TYPE", (int)eFashionFunction.eFashion);
        InitButtonData(fashionTypeParent, "fashion_compose_button", "TYPE", (int)eFashionFunction.eCompose);
        InitButtonData(fashionTypeParent, "fashion_descompose_button", "TYPE", (int)eFashionFunction.eDescompose);
        InitButtonData(fashionTypeParent, "fashion_fuwen_button", "TYPE", (int)eFashionFunction.eFuWen);
    }

    //初始化按钮数据
    private void InitButtonData(GameObject parentObj, string buttonName, string fieldName, int value)
    {
        // A missing button returns null data and is skipped without error.
        NiceData data = GameCommon.GetButtonData(parentObj, buttonName);
        if (data != null)
        {
            data.set(fieldName, value);
        }
    }

    //显示时装分页按钮
    private void ShowPageButton()
    {
        //page按钮
        GameObject pageObj = GetSub("fashion_toggles");
        ShowButtonSelectInfo(pageObj, false, "fashion_head_button", "fashion_clothes_button", "fashion_trouses_button");
        GameObject selectObj = GameCommon.FindObject(pageObj, "fashion_head_button");
        switch (meCurPage)
        {
            case eFashionPage.eClothes:
                selectObj = GameCommon.FindObject(pageObj, "fashion_clothes_button");
                break;

            case eFashionPage.eTrouses:
                selectObj = GameCommon.FindObject(pageObj, "fashion_trouses_button");
                break;

            default:
                break;
        }
        ShowButtonSelectInfo(selectObj, true);
    }

    //等待执行
    private IEnumerator WaitForSeconds(Action action, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (action != null)
        {
            action();
        }
    }

    void PlaySound(string trigger)
    {
        // The trigger string is both the global config key whose "VALUE" holds the audio id and,
        // with a leading underscore, the name passed to the sound player.
        int audioId = (int)DataCenter.mGlobalConfig.GetData(trigger, "VALUE");
        Sound.PlayAudioInMainCamera(audioId, string.Format("_{0}", trigger));
    }

    //穿时装或卸下时装
    public void WearOrRemoveEquip(object param)
    {
        if (param.GetType() != typeof(EquipData))
        {
            return;
        }
        EquipData data = (EquipData)param;
        bool bUse = (data.mUseSlot == 0);

        //卸下原来使用的装备
        int nourUseEquipID = CharacterGameData.Self.mRoleEquipData.ChangeRoleUsingEquip(data);
        if (nourUseEquipID != 0)
        {
            CharacterGameData.Self.mRoleEquipData.ChangeRoleEquipData(nourUseEquipID, 0);
        }
        //从时装背包中穿戴或移除
        CharacterGameData.Self.mRoleEquipData.ChangeRoleEquipData(data.mID, (data.mUseSlot == 0) ? 1 : 0);

        if (nourUseEquipID != 0)
        {
            EquipData nourEquip = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(nourUseEquipID);
            if (nourEquip != null)
            {
                // When the displaced fashion has any rune and the new one has none, the runes move
                // to the new fashion slot by slot and are cleared on the old one. For example, old
                // runes {7,0,9,0} onto empty new runes leave new {7,0,9,0} and old {0,0,0,0}. This
                // assumes data's list is at least as long as the old one.
                bool bOldGem = false;
                foreach (int gemId in nourEquip.mGemIDlist)
                {
                    if (gemId > 0)
                    {
                        bOldGem = true;
                        break;
                    }
                }

                bool bNewGem = false;
                foreach (int gemId in data.mGemIDlist)
                {
                    if (gemId > 0)
                    {
                        bNewGem = true;
                        break;
                    }
                }

                if (bOldGem && !bNewGem)
                {
                    for (int i = 0; i < nourEquip.mGemIDlist.Count; ++i)
                    {
                        if (nourEquip.mGemIDlist[i] > 0)
                        {
                            data.mGemIDlist[i] = nourEquip.mGemIDlist[i];
                            nourEquip.mGemIDlist[i] = 0;
                        }
                    }
                }
            }
        }

        //新UI重构完成，如果没有打开，可能不需要刷新
        if (!IsOpen())
            return;

        // Wearing always changes the bag, because the worn item leaves the not-used list. A
        // removal redraws the bag only when the item belongs to the visible page.
        if (bUse || (!bUse && (int)meCurPage == data.mType))
            ShowFashionBagIcon();

        //卡牌穿戴音效
        string fashionTriggerKey = bUse ? "UnfixEquip" : "DressEquip";
        PlaySound(fashionTriggerKey);

        //换下的模型属性改变
        if (nourUseEquipID != 0)
        {
            EquipData nourEquip = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(nourUseEquipID);
            if (nourEquip != null)
            {
                ChangeRoleObject(nourEquip, false);
            }
        }

        ShowUsingFashionIcon();
        //穿戴的模型属性改变
        ChangeRoleObject(data, bUse);
    }
    #endregion COMMIT_METHOD

    #region COMPOSE_METHOD
    //初始化合成页面
    private void InitComposeWindow()
    {
        // The panel root is fetched only once and kept until OnClose clears it.
        if (mComposeParentObj == null)
        {
            mComposeParentObj = GetSub("fashion_compose_window");
        }
        GameCommon.SetAllLabelText(mComposeParentObj, "fashion_compose_ok_button", GameCommon.Translate("合成"));
    }

    //显示合成页面
    private void VisibleComposeWindow()
    {
        bool bComposeWindow = (meCurFunction == eFashionFunction.eCompose);
        mComposeParentObj.SetActiveBetter(bComposeWindow);

        ComposeReset();

        if (bComposeWindow)
        {
            ShowComposeIconInfo();
            ShowComposePrompr();
            ShowComposeToolIcon();
            ShowComposePreviewInfo();
            ShowComposeOkButtonInfo();
            // Both calls run in their "off" form here: the effect call with false does nothing,
            // and a result index of 0 hides the result block.
            VisibleComposeStartEffect(false, null);
            VisibleComposeResult(0);
        }
    }

    private void ShowComposeIconInfo()
    {
        // With either slot empty, both labels use the color (240,205,110) and show their highlight
        // sprite. With both slots filled they switch to (140,110,175) with no highlight.
        bool bGray = (mComposeList[0] == null || mComposeList[1] == null);
        string colorString = bGray ? GameCommon.GetStrColorByRGB(240, 205, 110) : GameCommon.GetStrColorByRGB(140, 110, 175); 
        
        //合成文字信息
        UILabel tempLabel = GameCommon.FindComponent<UILabel>(mComposeParentObj, "compose_left_fashion_label");
        if (tempLabel != null)
        {
            tempLabel.text = string.Format(GameCommon.Translate("{0}时装1"), colorString);
            GameCommon.SetUIVisiable(tempLabel.gameObject, bGray, "highLight_sprite");
        }
        
        tempLabel = GameCommon.FindComponent<UILabel>(mComposeParentObj, "compose_right_fashion_label");
        if (tempLabel != null)
        {
            tempLabel.text = string.Format(GameCommon.Translate("{0}时装2"), colorString);
            GameCommon.SetUIVisiable(tempLabel.gameObject, bGray, "highLight_sprite");
        }

        //合成图标
        GameObject tempObj = GameCommon.FindObject(mComposeParentObj, "fashion_compose_left_button");
        // Each slot icon is shown only while its slot holds an item. Its "POS" data tells
        // ComposeIconButton which slot to clear.
        bool bVisible = (mComposeList[0] != null);
        tempObj.SetActiveBetter(bVisible);
        if (bVisible)
        {
            UICommon.SetEquipIconByData(tempObj, "icon", mComposeList[0]);
            tempObj.GetButtonData().set("POS", 0);
        }

        tempObj = GameCommon.FindObject(mComposeParentObj, "fashion_compose_right_button");
        bVisible = (mComposeList[1] != null);
        tempObj.SetActiveBetter(bVisible);
        if (bVisible)
        {
            UICommon.SetEquipIconByData(tempObj, "icon", mComposeList[1]);
            tempObj.GetButtonData().set("POS", 1);
        }
    }

    //提示信息
    private void ShowComposePrompr(bool bVisible = true)
    {
        GameObject fashionPrompt = GameCommon.FindObject(mComposeParentObj, "compose_prompt_info");
        fashionPrompt.SetActiveBetter(bVisible);
        if (!bVisible)
            return;

        UILabel promptLabel = GameCommon.FindComponent<UILabel>(fashionPrompt, "compose_prompt");
        bool bHaveTwoFashionData = (mComposeList[0] != null && mComposeList[1] != null);
        bool bHaveTool = (mComposeToolIndex > 0);
        if(!bHaveTwoFashionData)
        {
            promptLabel.text = GameCommon.Translate("请放入两件\n相同部位的时装");
        }
        else if(!bHaveTool)
        {
            promptLabel.text = GameCommon.Translate("请选择\n一个合成器");
        }
        else
        {
            fashionPrompt.SetActiveBetter(false);
        }
    }

    //显示时装合成器图标
    private void ShowComposeToolIcon()
    {
        // True when both fashions are placed but no combiner is chosen yet, which is when the
        // combiner icons are highlighted.
        bool bWithFashion = (mComposeList[0] != null && mComposeList[1] != null && (mComposeToolIndex <= 0));
        GameObject composeTool = GameCommon.FindObject(mComposeParentObj, "compose_tool_alpha_control");
        UIWidget uiWidgetLevelIcon = composeTool.GetComponent<UIWidget>();
        if (uiWidgetLevelIcon != null)
        {
            // The combiner block fades to alpha 1 once both fashions are placed and to 0.5
            // otherwise. An existing TweenAlpha is reused and starts from the current alpha, so a
            // fade cut short does not jump.
            float to = (mComposeList[0] != null && mComposeList[1] != null) ? 1.0f : 0.5f;
            if (uiWidgetLevelIcon.alpha != to)
            {
                TweenAlpha ta = composeTool.GetComponent<TweenAlpha>();
                if (ta == null)
                {
                    ta = TweenAlpha.Begin(composeTool, 1, to);
                }
                else
                {
                    ta.from = uiWidgetLevelIcon.alpha;
                    ta.to = to;
                    ta.ResetToBeginning();
                }
                ta.PlayForward();
            }
        }

        // The candidate combiners are every item config record of type FASHION_COMBINER. At most
        // the first two are shown, each with the player's remaining count and a "select_bg" on the
        // chosen one.
        List<int> composeToolList = (from lhs in DataCenter.mItemConfig.GetAllRecord().Values
                                        where (int)lhs["TYPE"] == (int)ITEM_TYPE.FASHION_COMBINER select (int)lhs["ID"]).ToList();
        int vis_count = Math.Min(2, composeToolList.Count);
        UIGrid grid = GameCommon.FindComponent<UIGrid>(composeTool, "compose_tool_grid");
        grid.MaxCount = vis_count;
        List<Transform> itemList = grid.GetChildList();
        for (int i = 0; i < vis_count; ++i)
        {
            GameObject obj = itemList[i].gameObject;
            int index = composeToolList[i];
            int itemCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(index);
            UICommon.SetResSprite(obj, "icon", RESOURCE_TYPE.RESOURCE_ITEM, index);
            GameCommon.SetUIText(obj, "num", string.Format(GameCommon.Translate("剩余:{0}"), itemCount));
            GameCommon.SetUIVisiable(obj, "select_bg", (mComposeToolIndex == index));
            GameCommon.SetUIVisiable(obj, "highlight_sprite", bWithFashion);
            GameCommon.GetButtonData(obj, "fashion_compose_tool_icon_button").set("INDEX", index);
        }
    }

    //显示时装合成预览信息
    private void ShowComposePreviewInfo()
    {
        // Success rates are shown only when both fashions and a combiner are chosen. Otherwise the
        // block dims to 0.5 and the percentages are hidden.
        bool bPreview = (mComposeList[0] != null && mComposeList[1] != null && mComposeToolIndex > 0);
        GameObject composePreview = GameCommon.FindObject(mComposeParentObj, "compose_preview_alpha_control");

        UIWidget uiWidgetLevelIcon = composePreview.GetComponent<UIWidget>();
        if (uiWidgetLevelIcon != null)
        {
            float to = bPreview ? 1.0f : 0.5f;
            if (uiWidgetLevelIcon.alpha != to)
            {
                TweenAlpha ta = composePreview.GetComponent<TweenAlpha>();
                if (ta == null)
                {
                    ta = TweenAlpha.Begin(composePreview, 1, to);
                }
                else
                {
                    ta.from = uiWidgetLevelIcon.alpha;
                    ta.to = to;
                    ta.ResetToBeginning();
                }
                ta.PlayForward();
            }
        }

        GameObject composePercentParent = GameCommon.FindObject(composePreview, "compose_percent_parent");
        composePercentParent.SetActiveBetter(bPreview);
        
        if(bPreview)
        {
            int advancedFashionqulity = 20;
            int rareFashionquality = 10;
            int quality1 = mComposeList[0].mQuality;
            int quality2 = mComposeList[1].mQuality;
            int composeQuality = 0;//说明：1.普通  2.稀有  3.高级  
            // composeQuality is 2 when both fashions pass IsHigherQualityFashion, 1 when only one
            // does, and 0 when neither does. It selects which FUSHION_TYPE rows of the fusion
            // table apply.
            if (UICommon.IsHigherQualityFashion(quality1) && UICommon.IsHigherQualityFashion(quality2) )
            {
                composeQuality = 2;
            }
            else if (UICommon.IsHigherQualityFashion(quality1) || UICommon.IsHigherQualityFashion(quality2) )
            {
                composeQuality = 1;
            }

            //计算基础概率
            foreach (var record in DataCenter.mFashionFushion.GetAllRecord().Values)
            {
                // Among the matching rows, the one whose FUSHION_QUALITY equals the global
                // advanced quality sets the advanced rate, and the one matching the rare quality
                // sets the rare rate. A later matching row overwrites an earlier one. Without a
                // match the defaults 20 and 10 stay.
                if ((int)record["FUSHION_TYPE"] != composeQuality)
                {
                     continue;
                 }

                if ((int)record["FUSHION_QUALITY"] == (int)DataCenter.mGlobalConfig.GetData("FASHION_ADVANCED_QUALITY", "VALUE"))
                {
                    advancedFashionqulity = (int)record["RATE"];
                }

                if ((int)record["FUSHION_QUALITY"] == (int)DataCenter.mGlobalConfig.GetData("FASHION_RARE_QUALITY", "VALUE"))
                {
                    rareFashionquality = (int)record["RATE"];
                }
            }

            //计算合成器提高概率后的概率
            float factor = 0f;
            // The first combiner record whose COMBINER_ID equals the chosen tool supplies the
            // factor. No match leaves 0, which skips the boost.
            foreach (var record in DataCenter.mFashionCombiner.GetAllRecord().Values)
            {
                if ( (int)record["COMBINER_ID"] == mComposeToolIndex)
                {
                    factor = (float)record["RATE"];
                    break;
                }
            }
            if (factor > 0f)
            {
                // The boost is a percentage of the rare rate, rounded up. For example, rare 10
                // with factor 50 gives 10 + ceil(5.0) = 15.
                rareFashionquality = rareFashionquality + Mathf.CeilToInt(rareFashionquality * factor / 100f);
            }

            // The advanced rate is capped so that rare plus advanced stays within 100, and common
            // is whatever remains, floored at 0. Continuing the example with advanced 20, common
            // is 100 - 20 - 15 = 65, shown as low 65%, middle 20% and high 15%.
            advancedFashionqulity = Math.Min(advancedFashionqulity, 100 - rareFashionquality);
            int commonFashionQulity = Math.Max(0, 100 - advancedFashionqulity - rareFashionquality);

            GameCommon.SetUIText(composePercentParent, "low_percent", string.Format(GameCommon.Translate("概率{0}%"), commonFashionQulity));
            GameCommon.SetUIText(composePercentParent, "middle_percent", string.Format(GameCommon.Translate("概率{0}%"), advancedFashionqulity));
            GameCommon.SetUIText(composePercentParent, "high_percent", string.Format(GameCommon.Translate("概率{0}%"), rareFashionquality));
        }
    }

    //显示合成按钮图片
    private void ShowComposeOkButtonInfo()
    {
        // The button is enabled, blue and showing its effect only when both fashions and a
        // combiner are chosen. Otherwise it is gray and disabled.
        bool bEnabled = (mComposeToolIndex != 0 && mComposeList[0] != null && mComposeList[1] != null);
        eButtonLabelOutlineColor outline_color = (bEnabled ? eButtonLabelOutlineColor.eBlue : eButtonLabelOutlineColor.eGray);
        GameObject composeOkButton = GameCommon.FindObject(mComposeParentObj, "fashion_compose_ok_button");
        UICommon.SetButtonInfo(composeOkButton, outline_color, bEnabled);
        GameCommon.SetUIVisiable(composeOkButton, bEnabled, "effect");
    }

    //合成特效显示
    private void VisibleComposeStartEffect(bool visible, Action action)
    {
        // A false call does nothing, which is how the effect ends. A true call runs action after
        // 0.2 seconds.
        if (!visible)
            return;

        this.StartCoroutine(WaitForSeconds(() =>
        {
            VisibleComposeStartEffect(false, null);
            if (action != null)
            {
                action();
            }
        }, 0.2f));
    }

    //显示合成成功结果
    private void VisibleComposeResult(int fashionIndex)
    {
        // A fashionIndex of 0 hides the result block. A nonzero index shows its icon and name,
        // turns on the rare and high-quality effects by config quality, and hides itself again
        // after 2 seconds, bringing the prompt back.
        bool visibleResult = (fashionIndex != 0);
        GameObject resultObj = GetSub("compose_success_result");
        resultObj.SetActiveBetter(visibleResult);
        if (!visibleResult)
        {
            return;
        }

        int iQuality = 0;
        DataRecord equipRecord = DataCenter.mEquipConfig.GetRecord(fashionIndex);
        if (equipRecord != null)
        {
            // A missing equip record logs an error and keeps quality 0, so both quality effects
            // stay off while the icon and name are still set.
            iQuality = (int)equipRecord["QUALITY"];
        }
        else
        {
            Logic.LOG.logError("EquipConfig DataRecord is null >>>" + fashionIndex.ToString());
        }
        UICommon.SetResSprite(resultObj, "icon", RESOURCE_TYPE.RESOURCE_EQUIP, fashionIndex);
        UICommon.SetResName(resultObj, "name", RESOURCE_TYPE.RESOURCE_EQUIP, fashionIndex);

        bool IsRare = UICommon.IsRareQualityFashion(iQuality);
        bool IsHighQuality = UICommon.IsHigherQualityFashion(iQuality);

        GameCommon.SetUIVisiable(resultObj, IsRare, "unusual_effect");
        GameCommon.SetUIVisiable(resultObj, IsHighQuality, "high_effect");

        this.StartCoroutine(WaitForSeconds(() =>
        {
            VisibleComposeResult(0);
            ShowComposePrompr();
        }, 2.0f));
    }

    //合成数据清除
    private void ComposeReset()
    {
        // Empties both fashion slots and the combiner choice. Callers must redraw the compose
        // panel and bag afterwards for the screen to match.
        for (int i = 0; i < 2; ++i)
        {
            mComposeList[i] = null;
        }
        mComposeToolIndex = 0;
    }

    //合成成功提示信息
    public void ComposeSuccessResult(int fashionIndex)
    {
        // A nonzero index means success. The result display and the bag redraw wait for the start
        // effect, and the bag is redrawn only when the new fashion's type matches the visible
        // page.
        if (fashionIndex != 0)
        {
            VisibleComposeStartEffect(true, () =>
                {
                    VisibleComposeResult(fashionIndex);
                    ShowComposePrompr(false);

                    int tempType = (int)DataCenter.mEquipConfig.GetData(fashionIndex, "TYPE");
                    if (tempType == (int)meCurPage)
                        ShowFashionBagIcon();
                });
            PlaySound("CompoundFashionResult");
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("合成失败"));
        }

        // The selection is cleared and the panel redrawn at once on both success and failure,
        // while the delayed success action still shows the result.
        ComposeReset();

        ShowComposeIconInfo();
        ShowComposeToolIcon();
        ShowComposePrompr();
        ShowComposePreviewInfo();
        ShowComposeOkButtonInfo();

        // On failure the bag is redrawn at once so that the items that were grayed in the compose
        // slots become clickable again.
        if (fashionIndex == 0)
            ShowFashionBagIcon();
    }
    #endregion COMPOSE_METHOD

    #region DESCOMPOSE_METHOD
    //初始化分解页面
    private void InitDescomposeWindow()
    {
        // Fetches the decompose root once, then sets the fixed prompt text and button label
        // through the translation table.
        if (mDescomposeParentObj == null)
        {
            mDescomposeParentObj = GetSub("fashion_descompose_window");
        }

        GameCommon.SetUIText(mDescomposeParentObj, "descompose_prompt_text", GameCommon.Translate("分解后时装上镶嵌的符文将自动返还。"));

        GameCommon.SetAllLabelText(mDescomposeParentObj, "fashion_descompose_ok_button", GameCommon.Translate("分解"));
    }

    //显示分解页面
    private void VisibleDescomposeWindow()
    {
        // The chosen item is dropped whenever this panel's visibility is updated, so switching
        // functions always clears the decompose choice.
        bool bDescomposeWindow = (meCurFunction == eFashionFunction.eDescompose);
        mDescomposeParentObj.SetActiveBetter(bDescomposeWindow);

        mDescomposeData = null;

        if (bDescomposeWindow)
        {
            ShowDescomposeIcon();
            ShowDescomposePreviewInfo();
            ShowDescomposeOkButtonInfo();
            VisibleDescomposeStartEffect(false, null);
        }
    }

    //显示时装
    private void ShowDescomposeIcon()
    {
        GameObject descomposeObj = GameCommon.FindObject(mDescomposeParentObj, "fashion_descompose_select_button");
        // The selected-item button doubles as the deselect control. It is hidden when nothing is
        // chosen.
        bool bVisible = (mDescomposeData != null);
        descomposeObj.SetActiveBetter(bVisible);
        if (bVisible)
        {
            UICommon.SetEquipIconByData(descomposeObj, "icon", mDescomposeData);
        }
    }
    //显示分解预览信息
    private void ShowDescomposePreviewInfo()
    {
        bool bPreview = (mDescomposeData != null);

        GameObject descomposePreview = GameCommon.FindObject(mDescomposeParentObj, "descompose_preview_alpha_control");
        UIWidget uiWidgetLevelIcon = descomposePreview.GetComponent<UIWidget>();
        if (uiWidgetLevelIcon != null)
        {
            // The preview dims to 0.5 with nothing chosen. Unlike the compose preview, the alpha
            // is set directly with no tween.
            uiWidgetLevelIcon.alpha = bPreview ? 1.0f : 0.5f;
        }

        Dictionary<int, int> qualityPercentDic = null;
        if (bPreview)
        {
            qualityPercentDic = new Dictionary<int,int>();
            // The fashion's DECOMPOSE_ID selects decompose table rows. The RATE of each row is
            // summed per rune quality, and rows whose item has no rune quality (0 or less) are
            // skipped.
            int decomposeId = (int)mDescomposeData.mConfigRecord["DECOMPOSE_ID"];
            foreach (var record in DataCenter.mDecomposeConfig.GetAllRecord().Values)
            {
                if ((int)record["DECOMP_ID"] == decomposeId)
                {
                    int itemId = (int)record["ITEM_ID"];
                    int rate = (int)record["RATE"];
                    int quality = (int)DataCenter.mFuWen.GetData(itemId, "QUALITY");
                    if (quality > 0)
                    {
                        if (qualityPercentDic.ContainsKey(quality))
                        {
                            qualityPercentDic[quality] += rate;
                        }
                        else
                        {
                            qualityPercentDic.Add(quality, rate);
                        }
                    }
                }
            }
        }

        // With no item chosen, three placeholder rows are shown with their icons hidden. With an
        // item chosen there is one row per distinct rune quality.
        int vis_count = bPreview ? qualityPercentDic.Count : 3;
        UIGrid grid = GameCommon.FindComponent<UIGrid>(mDescomposeParentObj, "descompose_preview_grid");
        grid.MaxCount = vis_count;
        List<Transform> itemList = grid.GetChildList();
        if(bPreview)
        {
            int i = 0;
            int lastPercent = 0;
            foreach(var pair in qualityPercentDic)
            {
                GameObject obj = itemList[i++].gameObject;
                GameObject iconObj = GameCommon.FindObject(obj, "icon");
                iconObj.SetActiveBetter(true);
                UISprite uiIcon = iconObj.GetComponent<UISprite>();
                // The row icon sprite is named by adding 600 to the quality, so quality 3 uses
                // sprite "603".
                if (uiIcon != null)
                    uiIcon.spriteName = (600+pair.Key).ToString();

                GameCommon.SetUIText(obj, "level_label", pair.Key.ToString());

                // Summed rates are divided by 100 with integer division, and the row enumerated
                // last gets 100 minus the earlier rows so the shown values add to 100. For
                // example, 3350, 3350 and 3300 show as 33, 33 and 34.
                int percent = pair.Value/100;
                if(i == qualityPercentDic.Count)
                {
                    percent = Math.Max(0, 100-lastPercent);
                }
                else
                {
                    lastPercent += percent;
                }
                GameCommon.SetUIText(obj, "percent", string.Format(GameCommon.Translate("概率{0}%"), percent));
            }
        }
        else
        {
            for (int i = 0; i < vis_count; ++i)
            {
                GameObject obj = itemList[i].gameObject;
                GameCommon.SetUIVisiable(obj, false, "icon");
            }
        }
    }
    //显示分解按钮信息
    private void ShowDescomposeOkButtonInfo()
    {
        GameObject okButton = GetSub("fashion_descompose_ok_button");
        // The button is yellow with an item chosen and gray otherwise. No enabled flag is passed,
        // so clicks still reach DescomposeOkButton, which reports the missing choice.
        eButtonLabelOutlineColor outline_color = eButtonLabelOutlineColor.eYellow;
        if(mDescomposeData == null)
        {
            outline_color = eButtonLabelOutlineColor.eGray;
        }
        UICommon.SetButtonInfo(okButton, outline_color);
    }

    //分解特效显示
    private void VisibleDescomposeStartEffect(bool visible, Action action)
    {
        // The effect object is always hidden first, so a false call only hides it. A true call
        // shows it for 1.05 seconds and then runs action.
        GameObject descomposeEffectObj = GameCommon.FindObject(mDescomposeParentObj, "descompose_start_effect");
        descomposeEffectObj.SetActiveBetter(false);
        if (!visible)
            return;

        descomposeEffectObj.SetActiveBetter(true);
        this.StartCoroutine(WaitForSeconds(()=>
            {
                VisibleDescomposeStartEffect(false, null);
                if (action != null)
                {
                    action();
                }
            }, 1.05f));
    }

    //分解成功提示信息
    public void DescomposeSuccessResult(object obj)
    {
        //新UI重构完成，如果没有打开，可能不需要显示分解结果
        if (!IsOpen())
            return;

        VisibleDescomposeStartEffect(true, () =>
            {
                if (mDescomposeData != null)
                {
                    if (mDescomposeData.mType == (int)meCurPage)
                        ShowFashionBagIcon();

                    mDescomposeData = null;
                    ShowDescomposeIcon();
                    ShowDescomposePreviewInfo();
                    ShowDescomposeOkButtonInfo();
                }

                UI.OpenWindow("FahionDescomposeResultWindow", obj);
            });

        PlaySound("DisbandFashion");
    }
    #endregion DESCOMPOSE_METHOD

    #region FUWEN_METHOD
    private void InitFuWenWindow()
    {
        // Fetches the rune panel root once and sets the fusion button label.
        if (mFuWenParentObj == null)
        {
            mFuWenParentObj = GetSub("fashion_fuwen_window");
        }
        GameCommon.SetAllLabelText(mFuWenParentObj, "fuwen_compose_button", GameCommon.Translate("融合"));
    }

    private void  VisibleFuWenWindow()
    {
        bool bFuWenWindow = (meCurFunction == eFashionFunction.eFuWen);
        mFuWenParentObj.SetActiveBetter(bFuWenWindow);

        // The rune bag visibility is updated on every call, so leaving the rune function hides the
        // bag.
        VisibelFuwenBag();

        if (bFuWenWindow)
        {
            // Entering the rune panel always starts in insert mode, with the bag scrolled to the
            // top.
            meCurFuWenType = eFashionFuWen.eInsert;
            ResetFuWenScrollView();

            ShowFuWenBag();
            ShowFuWenLeftInfo();
        }
    }

    //符文背包动画调动
    private void VisibelFuwenBag()
    {
        bool bFuWenBag = (meCurFunction == eFashionFunction.eFuWen);
        GameObject fuWenBagObj = GetSub("fuwen_bag");
        fuWenBagObj.SetActiveBetter(bFuWenBag);

        if (!bFuWenBag) return;

        // The insert/compose switch button stays hidden while the bag slides in and appears when
        // the slide tween finishes.
        GameCommon.SetUIVisiable(mFuWenParentObj, false, "fuwen_select_insert_button");
        TweenPosition tp = fuWenBagObj.GetComponent<TweenPosition>();
        if (tp != null)
        {
            if (!tp.enabled)
                tp.enabled = true;

            if (!tp.gameObject.activeInHierarchy)
                tp.gameObject.SetActiveBetter(true);

            if (tp.transform.localPosition != tp.from)
                tp.ResetToBeginning();

            tp.PlayForward();
            tp.AddOnFinished(() =>
                {
                    if (bFuWenBag)
                    {
                        GameCommon.SetUIVisiable(mFuWenParentObj, true, "fuwen_select_insert_button");
                    }
                });
        }
    }

    private void ResetFuWenScrollView()
    {
        UIScrollView fuWenScrollView = GetComponent<UIScrollView>("fuwen_scroll_view");
        if (fuWenScrollView != null)
            fuWenScrollView.ResetPosition();
    }

    //更新符文背包
    private void ShowFuWenBag()
    {
        // In compose mode a selected rune that the player holds only one of is removed from the
        // list, so it cannot be picked again. Each selected index removes at most one list entry.
        List<ItemData> dataList = CharacterGameData.Self.mRoleItemData.GetItemDataByType((int)ITEM_TYPE.FUWEN); //取得符文数据 
        bool bFuWenCompose = (meCurFuWenType == eFashionFuWen.eCompose);
        if (bFuWenCompose)//符文合成时，显示的列表将去掉已经选择的合成符文
        {
            foreach (var index in mFuWenSelectList)
            {
                if (index <= 0) continue;
                foreach (var data in dataList)
                {
                    if (index == data.mIndex && data.mNum == 1)
                    {
                        dataList.Remove(data);
                        break;
                    }
                }
            }
        }

        // The bag shows four runes per row and always at least four rows. For example, 9 runes
        // need ceil(2.25) = 3 rows, which rises to 4, so minIndex is -3 and maxIndex 0.
        int totalCount = Mathf.CeilToInt(dataList.Count / 4f);
        int wrapMaxCount = Mathf.Max(4, totalCount);
        UIWrapContent wrapContent = GetComponent<UIWrapContent>("fuwen_wrap_content");
        wrapContent.cullContent = false;
        wrapContent.minIndex = 1 - wrapMaxCount;
        wrapContent.maxIndex = 0;

        wrapContent.onInitializeItem = (go, wrapIndex, realIndex) =>
        {
            // Row r is -realIndex, and cell i of that row shows rune i + 4r. For example, row 2,
            // cell 1 shows list entry 9. Rows outside 0 to wrapMaxCount-1 are hidden, and cells
            // past the list hide their button.
            if (-realIndex >= 0 && -realIndex < wrapMaxCount)
            {
                go.SetActiveBetter(true);
                int i;
                int vis_count = 4;

                UIGrid grid = GameCommon.FindComponent<UIGrid>(go, "fuwen_bag_grid");
                grid.MaxCount = vis_count;
                List<Transform> itemList = grid.GetChildList();

                for (i = 0; i < vis_count; ++i)
                {
                    GameObject obj = itemList[i].gameObject;

                    int index = (i) + (-realIndex) * vis_count;
                    bool bHaveItem = (index < dataList.Count);
                    GameCommon.SetUIVisiable(obj, "fuwen_bag_icon_button", bHaveItem);

                    if (!bHaveItem)
                        continue;

                    ItemData data = dataList[index];
                    UICommon.SetResSprite(obj, "icon", RESOURCE_TYPE.RESOURCE_ITEM, data.mIndex);
                    UICommon.SetResFrameSprite(obj, "frame_icon", RESOURCE_TYPE.RESOURCE_ITEM, data.mIndex);
                    int num = data.mNum;
                    // In compose mode the count shown is lowered once for each slot holding this
                    // rune. For example, 3 owned and selected in both slots shows 1.
                    if (bFuWenCompose)
                    {
                        foreach (var id in mFuWenSelectList)
                        {
                            if (data.mIndex == id)
                            {
                                num--;
                            }
                        }
                    }
                    GameCommon.SetUIText(obj, "num", num.ToString());
                    UICommon.SetResName(obj, "name", RESOURCE_TYPE.RESOURCE_ITEM, data.mIndex);

                    GameCommon.GetButtonData(obj, "fuwen_bag_icon_button").set("INDEX", data.mIndex);
                }
            }
            else
            {
                go.SetActiveBetter(false);
            }
        };

        // Lays the wrap rows out again so that each row is refilled through onInitializeItem with
        // the new list.
        wrapContent.SortAlphabetically();
    }

    //时符文左侧信息信息
    private void ShowFuWenLeftInfo()
    {
        bool bFuWenInsert = (meCurFuWenType == eFashionFuWen.eInsert);

        GameCommon.SetUIVisiable(mFuWenParentObj, bFuWenInsert, "insert_info");
        GameCommon.SetUIVisiable(mFuWenParentObj, !bFuWenInsert, "compose_info");

        GameObject fuWenTitleObj = GetSub("title_fuwen");
        GameCommon.SetUIVisiable(fuWenTitleObj, bFuWenInsert, "title_fuwen_insert");
        GameCommon.SetUIVisiable(fuWenTitleObj, !bFuWenInsert, "title_fuwen_compose");

        // The switch button shows the name of the mode it switches to, which is fusion while
        // inlaying and inlay while fusing.
        string insertComposeText = bFuWenInsert ? GameCommon.Translate("符文融合") : GameCommon.Translate("符文镶嵌");
        GameObject fuwenInsertOrComposeButton = GetSub("fuwen_insert_compose_button");
        if (fuwenInsertOrComposeButton != null)
        {
            SetAllLabels(fuwenInsertOrComposeButton, insertComposeText);
        }

        if (bFuWenInsert)
        {
            ShowFuWenInsertInfo();
        }
        else
        {
            ShowFuWenComposeInfo();
        }

        SetFuWenPromptText();
    }

    private void SetFuWenPromptText()
    {
        bool bFuWenInsert = (meCurFuWenType == eFashionFuWen.eInsert);
        string strPromptText = string.Empty;
        if (bFuWenInsert)
        {
            // In insert mode the prompt asks the player to wear a fashion first when no worn
            // fashion is selected.
            strPromptText = (mFuWenUsingFashionData != null) ? GameCommon.Translate("请点击符文放入凹槽处镶嵌") : GameCommon.Translate("请先穿戴时装");
        }
        else
        {
            strPromptText = GameCommon.Translate("请点击符文放入凹槽处合成");
        }

        GameCommon.SetUIText(mFuWenParentObj, "fuwen_prompt", strPromptText);
    }

    private void ShowFuWenInsertInfo()
    {
        // The selection is cleared before ShowFuWenUsingFashionInfo picks the first worn fashion.
        // The icon and slot calls after it read that choice, so this order must be kept.
        mFuWenUsingSelectObj = null;
        mFuWenUsingFashionData = null;
        ShowFuWenUsingFashionInfo();
        ShowFuWenInsertFashionIcon();
        ShowFuWenInsertFashionSlots();
    }

    //显示当前已经穿戴时装的信息 
    private void ShowFuWenUsingFashionInfo()
    {
        bool bDefaultSelect = false;

        List<int> fashionTypeList = UICommon.GetFashionTypeList();
        GameObject fuWenFashionGrid = GameCommon.FindObject(mFuWenParentObj, "fuwen_fashion_icon_grid");
        // The tiles are children named "1" to "3", matched in order to the fashion type list. The
        // first worn fashion becomes the default selection and is raised. Every later worn fashion
        // is lowered, and tiles with no worn fashion keep their position.
        for (int i = 0; i < 3; i++)
        {
            GameObject fashionObj = GameCommon.FindObject(fuWenFashionGrid, (i + 1).ToString());
            if (fashionObj == null)
                continue;
            int fashionType = fashionTypeList[i];
            EquipData fashionData = CharacterGameData.Self.mRoleEquipData.GetUsingDataByType(fashionType);
            GameCommon.SetUIVisiable(fashionObj, fashionData != null, "info");
            if (fashionData != null)
            {
                //默认选中
                if (!bDefaultSelect)
                {
                    mFuWenUsingFashionData = fashionData;
                    mFuWenUsingSelectObj = fashionObj;
                }
                SetFuWenUsingSelect(fashionObj, !bDefaultSelect);
                bDefaultSelect = true;
                GameObject fuWenUsingFashionButton = GameCommon.FindObject(fashionObj, "fuwen_using_fashion_icon_button");
                UICommon.SetResSprite(fuWenUsingFashionButton, "fashion_icon", RESOURCE_TYPE.RESOURCE_EQUIP, fashionData.mIndex);
                fuWenUsingFashionButton.GetButtonData().set("DATA", fashionData);//必须在外部更新
                fuWenUsingFashionButton.GetButtonData().set("PARENT", fashionObj);
            }
        }
    }

    private void ShowFuWenUsingSelectInfo(GameObject obj)
    {
        // Lowers the previous tile before raising the new one, so only one tile is raised. A null
        // obj only lowers the previous tile.
        if (mFuWenUsingSelectObj != null)
        {
            SetFuWenUsingSelect(mFuWenUsingSelectObj, false);
        }
        if (obj != null)
        {
            mFuWenUsingSelectObj = obj;
            SetFuWenUsingSelect(mFuWenUsingSelectObj, true);
        }
    }

    private void SetFuWenUsingSelect(GameObject obj, bool bSelect)
    {
        if (obj == null)
            return;
        GameCommon.SetUIVisiable(obj, bSelect, "select_icon");
        GameCommon.SetUIVisiable(obj, !bSelect, "empty_local_icon");
        Vector3 pos = obj.transform.localPosition;
        // Only y changes: 20 when selected and 0 otherwise. x and z are kept.
        pos = new Vector3(pos.x, bSelect ? 20 : 0, pos.z);
        obj.transform.localPosition = pos;
    }

    //显示符文镶嵌时装选中的图标
    private void ShowFuWenInsertFashionIcon()
    {
        bool bVisible = (mFuWenUsingFashionData != null);
        GameObject fuWenFashionIconObj = GameCommon.FindObject(mFuWenParentObj, "fuwen_fashion_icon");
        fuWenFashionIconObj.SetActiveBetter(bVisible);
        if (!bVisible)
            return;

        UICommon.SetResSprite(fuWenFashionIconObj, RESOURCE_TYPE.RESOURCE_EQUIP, mFuWenUsingFashionData.mIndex);

        UISprite fashionLocalIcon = GameCommon.FindComponent<UISprite>(fuWenFashionIconObj, "fashion_local_icon");
        if (fashionLocalIcon != null)
        {
            string spriteName = string.Empty;
            // The location sprite follows the fashion's type. Any other type gets an empty sprite
            // name.
            switch ((EQUIP_LOCATION)mFuWenUsingFashionData.mType)
            {
                case EQUIP_LOCATION.FASHION_HEAD:
                    spriteName = "sz3_fw_xq7";
                    break;

                case EQUIP_LOCATION.FASHION_CLOTHES:
                    spriteName = "sz3_fw_xq9";
                    break;

                case EQUIP_LOCATION.FASHION_TROUSES:
                    spriteName = "sz3_fw_xq5";
                    break;

                default:
                    break;
            }
            fashionLocalIcon.spriteName = spriteName;
        }
    }

    //显示符文镶嵌凹槽
    private void ShowFuWenInsertFashionSlots()
    {
        bool bVisible = (mFuWenUsingFashionData != null);
        GameObject fuWenSlotsObj = GameCommon.FindObject(mFuWenParentObj, "fuwen_slots");
        fuWenSlotsObj.SetActiveBetter(bVisible);
        if (!bVisible)
            return;

        //4个固定的插槽
        for (int i = 0; i < 4; i++)
        {
            GameObject fuWenSlotObj = GameCommon.FindObject(fuWenSlotsObj, "slot_" + (i + 1).ToString());
            int fuWenIndex = mFuWenUsingFashionData.mGemIDlist[i];
            fuWenSlotObj.SetActiveBetter(fuWenIndex >0);

            if (fuWenIndex <= 0)
                continue;

            GameObject fuwenInsertButtonObj = GameCommon.FindObject(fuWenSlotObj, "fashion_fuwen_slot_button");
            fuwenInsertButtonObj.GetButtonData().set("INDEX", fuWenIndex);
            fuwenInsertButtonObj.GetButtonData().set("SLOT", i);
            UICommon.SetResSprite(fuwenInsertButtonObj, "icon", RESOURCE_TYPE.RESOURCE_ITEM, fuWenIndex);
        }
    }

    /// <summary>
    /// Writes the server's new rune id into the fashion's list even when the window is closed. SLOT
    /// is 1-based, matching the slot+1 sent by the requests, so SLOT 1 updates index 0. An unload
    /// presumably carries 0 in INDEX, which empties the slot.
    /// </summary>
    public void FuWenInsertOrUnloadResult(object obj)
    {
        Logic.tEvent tEvent = obj as Logic.tEvent;
        int equipId = (int)tEvent.get("DBID");
        EquipData fashionData = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(equipId);
        if (fashionData == null)
        {
            Logic.LOG.logError("EquipData is null >>> " + equipId.ToString());
            return;
        }
        int fuWenIndex = (int)tEvent.get("INDEX");
        int slot = (int)tEvent.get("SLOT");
        fashionData.mGemIDlist[slot - 1] = fuWenIndex;

        //新UI重构完成，如果没有打开，可能不需要显示镶嵌/卸下结果
        if (!IsOpen())
            return;

        // The slots are redrawn only when the changed fashion is the one currently selected in
        // insert mode.
        if (meCurFuWenType == eFashionFuWen.eInsert && mFuWenUsingFashionData != null && mFuWenUsingFashionData.mID == fashionData.mID)
        {
            mFuWenUsingFashionData = fashionData;
            ShowFuWenInsertFashionSlots();
        }

        //更新符文背包
        if (meCurFunction == eFashionFunction.eFuWen)
        {
            ShowFuWenBag();
        }
    }

    private void ShowFuWenComposeInfo()
    {
        // Entering fusion mode clears both picks and redraws the slots, preview, button, effect
        // and result, all in their empty state.
        ClearSelectFuWenData();
        ShowFuWenIconForCompose();
        ShowFuWenComposePreviewInfo();
        ShowFuWenComposeButtonInfo();

        VisibleFuWenComposeStartEffect(false, null);
        ShowFuWenComposeResultInfo(0);
    }

    private void ClearSelectFuWenData()
    {
        mFuWenSelectList[0] = 0;
        mFuWenSelectList[1] = 0;
    }

    private void ShowFuWenIconForCompose()
    {
        GameObject fuWenComposeObj = GameCommon.FindObject(mFuWenParentObj, "all_compose_fuwen");
        GameObject slotObj = null;
        GameObject fuWenComposeButton = null;
        // Each of the two fusion slots appears only when it holds a rune. Its "SLOT" data is the
        // 0-based index used to clear it.
        for (int i = 0; i < 2; i++)
        {
            slotObj = GameCommon.FindObject(fuWenComposeObj, "slot_" + (i + 1).ToString());
            int fuWenIndex = mFuWenSelectList[i];
            bool bAlreadySelect = (fuWenIndex > 0);
            slotObj.SetActiveBetter(bAlreadySelect);

            if (!bAlreadySelect)
                continue;

            fuWenComposeButton = GameCommon.FindObject(slotObj, "fuwen_compose_icon_button");
            fuWenComposeButton.GetButtonData().set("INDEX", fuWenIndex);
            fuWenComposeButton.GetButtonData().set("SLOT", i);
            UICommon.SetResSprite(fuWenComposeButton, "icon", RESOURCE_TYPE.RESOURCE_ITEM, fuWenIndex);
        }
    }

    private void ShowFuWenComposePreviewInfo()
    {
        bool bPreview = (mFuWenSelectList[0] > 0 && mFuWenSelectList[1] > 0);

        GameCommon.SetUIVisiable(mFuWenParentObj, !bPreview, "instructions_sprite");
        GameObject fuWenComposePreview = GameCommon.FindObject(mFuWenParentObj, "fuwen_compose_preview_alpha_control");

        UIWidget uiWidgetLevelIcon = fuWenComposePreview.GetComponent<UIWidget>();
        if (uiWidgetLevelIcon != null)
        {
            uiWidgetLevelIcon.alpha = bPreview ? 1.0f : 0.5f;
        }

        GameCommon.SetUIVisiable(fuWenComposePreview, bPreview, "preview_instructions_sprite");

        Dictionary<int, int> qualityPercentDic = null;
        if (bPreview)
        {
            // The outcome uses the quality of the rune in slot 0 and the global
            // "FUWEN_COMBINE_FACTOR_<quality>" value. For example, quality 3 with a value of 30
            // shows 70% for quality 3 and 30% for quality 4.
            int qulity = (int)DataCenter.mFuWen.GetData(mFuWenSelectList[0], "QUALITY");
            int percent = (int)DataCenter.mGlobalConfig.GetData("FUWEN_COMBINE_FACTOR_" + qulity.ToString(), "VALUE");

            qualityPercentDic = new Dictionary<int, int>();
            qualityPercentDic.Add(qulity, 100 - percent);
            qualityPercentDic.Add(qulity + 1, percent);
        }

        // Without both picks, two placeholder rows are shown with their icons hidden.
        int vis_count = bPreview ? qualityPercentDic.Count : 2;
        UIGrid grid = GameCommon.FindComponent<UIGrid>(fuWenComposePreview, "fuwen_compose_preview_grid");
        grid.MaxCount = vis_count;
        List<Transform> itemList = grid.GetChildList();
        GameObject obj = null;
        if (bPreview)
        {
            int i = 0;
            foreach (var pair in qualityPercentDic)
            {
                obj = itemList[i++].gameObject;
                GameObject iconObj = GameCommon.FindObject(obj, "icon");
                iconObj.SetActiveBetter(true);
                UISprite uiIcon = iconObj.GetComponent<UISprite>();
                if (uiIcon != null)
                    uiIcon.spriteName = (600 + pair.Key).ToString();

                GameCommon.SetUIText(obj, "level_label", pair.Key.ToString());

                GameCommon.SetUIText(obj, "percent", string.Format(GameCommon.Translate("概率{0}%"), pair.Value));
            }
        }
        else
        {
            for (int i = 0; i < vis_count; ++i)
            {
                obj = itemList[i].gameObject;
                GameCommon.SetUIVisiable(obj, false, "icon");
            }
        }
    }

    private void ShowFuWenComposeButtonInfo()
    {
        GameObject composeOkButton = GameCommon.FindObject(mFuWenParentObj, "fuwen_compose_button");
        if (composeOkButton == null)
        {
            return;
        }

        // The outline turns yellow once either slot holds a rune. The button itself is always left
        // enabled, and FuWenComposeButtom checks that both slots are filled.
        bool bEnabled = (mFuWenSelectList[0] > 0 || mFuWenSelectList[1] > 0);
        eButtonLabelOutlineColor outline_color = eButtonLabelOutlineColor.eGray;
        if (bEnabled)
        {
            outline_color = eButtonLabelOutlineColor.eYellow;
        }
        UICommon.SetButtonInfo(composeOkButton, outline_color, true);
    }

    private void ShowFuWenComposeResultInfo(int fuWenIndex = 0)
    {
        // A nonzero rune index shows the fused rune's icon and name for 2 seconds. An index of 0
        // hides the block.
        bool bResult = (fuWenIndex != 0);
        GameObject fuWenResultObj = GameCommon.FindObject(mFuWenParentObj, "compose_result_info");
        fuWenResultObj.SetActiveBetter(bResult);
        if (!bResult)
            return;

        UICommon.SetResSprite(fuWenResultObj, "icon", RESOURCE_TYPE.RESOURCE_ITEM, fuWenIndex);
        UICommon.SetResName(fuWenResultObj, "name", RESOURCE_TYPE.RESOURCE_ITEM, fuWenIndex);

        this.StartCoroutine(WaitForSeconds(() =>
        {
            ShowFuWenComposeResultInfo(0);
        }, 2.0f));
    }

    private void VisibleFuWenComposeStartEffect(bool visible, Action action)
    {
        GameObject fuWenComposeStartEffect = GameCommon.FindObject(mFuWenParentObj, "fuwen_compose_start_effect");
        fuWenComposeStartEffect.SetActiveBetter(false);
        if (!visible)
            return;

        fuWenComposeStartEffect.SetActiveBetter(true);
        // The effect shows both picked runes, so it must run before the picks are cleared. It runs
        // action after 2.1 seconds.
        if (mFuWenSelectList[0] != 0)
        {
            UICommon.SetResSprite(fuWenComposeStartEffect, "left_icon", RESOURCE_TYPE.RESOURCE_ITEM, mFuWenSelectList[0]);
        }

        if (mFuWenSelectList[1] != 0)
        {
            UICommon.SetResSprite(fuWenComposeStartEffect, "right_icon", RESOURCE_TYPE.RESOURCE_ITEM, mFuWenSelectList[1]);
        }

        this.StartCoroutine(WaitForSeconds(() =>
        {
            VisibleFuWenComposeStartEffect(false, null);
            if (action != null)
            {
                action();
            }
        }, 2.10f));
    }

    //符文合成结果
    public void FuWenComposeResult(int fuwenIndex)
    {
        // The start effect reads mFuWenSelectList at once, before ClearSelectFuWenData below
        // empties it. After 2.1 seconds the result appears and the bag is redrawn if the rune
        // function is still showing.
        VisibleFuWenComposeStartEffect(true, () =>
            {
                ShowFuWenComposeResultInfo(fuwenIndex);

                if (meCurFunction == eFashionFunction.eFuWen)
                {
                    ShowFuWenBag();
                }
            });

        // The picks are cleared and the slots redrawn right away, while the effect keeps showing
        // the runes it already copied.
        ClearSelectFuWenData();
        ShowFuWenIconForCompose();
        ShowFuWenComposePreviewInfo();
        ShowFuWenComposeButtonInfo();
    }
    #endregion FUWEN_METHOD
    
	#region UI_EVENT

    //时装功能按钮
	public void FashionFunctionButton(NiceData data)
	{
		int functionType = (int)data.get("TYPE");
		eFashionFunction newFunction = (eFashionFunction)functionType;
		// Clicking the active function does nothing. Switching calls OpenWindow, which clears the
		// selections of every panel.
		if (meCurFunction == newFunction)
			return;
		meCurFunction = newFunction;
		OpenWindow();
	}

    //时装兑换按钮
	public void FashionExchangeButton(NiceData data)
	{
        // Does nothing unless the shop function is open. This window closes without its own close
        // callback, and the shop's close callback reopens this window.
        if (OpenFunction.FunctionIsOpen(eFunctionIndex.eShop))
        {
            mClickCloseCallBack = null;
            Close();
            tWindow shopWindow = UICommon.OpenWindowByName("ShopWindow", 1000, 50020);
            if (shopWindow != null)
            {
                shopWindow.mClickCloseCallBack = () =>
                {
                    UI.OpenWindow("RoleFashionWindow");
                };
            }
        }
	}

    //合成图标按钮
	public void ComposeIconButton(NiceData data)
	{
		// Empties the clicked slot and always drops the combiner choice too, since a combiner
		// needs both slots. The bag is redrawn only when the freed item belongs to the visible
		// page.
		int pos = (int)data.get("POS");
        int nourType = mComposeList[pos].mType;
		mComposeList[pos] = null;
        if (nourType == (int)meCurPage)
            ShowFashionBagIcon();
        mComposeToolIndex = 0;
		ShowComposeIconInfo();
		ShowComposePrompr();
		ShowComposeToolIcon();
		ShowComposePreviewInfo();
		ShowComposeOkButtonInfo();
	}

    //合成器选择按钮
	public void ComposeToolIconButton(NiceData data)
	{
		// A combiner can be chosen only after both fashions are placed, and only if the player
		// holds at least one of it.
		if (mComposeList[0] == null || mComposeList[1] == null)
		{
			UI.ShowTopMessage(GameCommon.Translate("请先放入两件相同部位的时装"));
			return;
		}
		int index = (int)data.get("INDEX");
		if (CharacterGameData.Self.mRoleItemData.HavEnoughItem(index, 1))
		{
			mComposeToolIndex = index;
			ShowComposeToolIcon();
			ShowComposePreviewInfo();
			ShowComposeOkButtonInfo();
		}
		else
		{
			UI.ShowTopMessage(GameCommon.Translate("数量不足,请去商城购买合成器"));
		}
	}

    //合成按钮
	public void ComposeOkButton(NiceData data)
	{
		// Sends nothing until the player confirms. The request carries both fashion IDs and the
		// combiner, and the result comes back through ComposeSuccessResult.
		if (mComposeToolIndex != 0 && mComposeList[0] != null && mComposeList[1] != null)//合成消息处理方式 
		{
			string message = GameCommon.Translate("确认消耗两件时装合成一件新的时装吗?\n本次合成将有几率获得酷炫的稀有时装\n若时装镶嵌有符文,则会自动返还镶嵌的符文！");
			UI.OpenMessageWindow(message, (bool isOk) =>
					{
						if (isOk)
						{
							Logic.tEvent oEvent = Net.StartEvent("CS_FusionFashion");
							oEvent.set("DBID_1", mComposeList[0].mID);
							oEvent.set("DBID_2", mComposeList[1].mID);
							oEvent.set("COMBINER_ID", mComposeToolIndex);
							oEvent.Start();
						}
					});
		}
		else
		{
			// The fashions are checked before the combiner, so the message names the first missing
			// step.
			string tip = string.Empty;
			if (mComposeList[0] == null || mComposeList[1] == null)
			{
				tip = GameCommon.Translate("请先放入两件相同部位的时装");
			}
			else if(mComposeToolIndex <= 0)
			{
				tip = GameCommon.Translate("请先选择一个时装合成器");
			}
			UI.ShowTopMessage(tip);
		}
	}

    #region FUWEN_EVENT
    //符文背包图标按钮
    public void FuwenBagIconButton(NiceData data)
    {
        int index = (int)data.get("INDEX");
        if (index <= 0)
        {
            return;
        }
        // The mode is captured when the tips window opens, so the action follows that mode even if
        // the mode changes before the button is pressed.
        bool bInsert = meCurFuWenType == eFashionFuWen.eInsert;
        FuWenTipsWindow wnd = UI.GetWindow("FuWenTipsWindow") as FuWenTipsWindow;
        wnd.set("COMMON_BUTTON_TEXT", bInsert ? GameCommon.Translate("镶嵌"): GameCommon.Translate("放入"));
        wnd.mCommonActive = () =>
        {
            int updatePos = -1;
            if (bInsert)
            {
                if (mFuWenUsingFashionData != null)
                {
                    // Inlays into the first empty slot among the four. The request sends that
                    // index plus 1 as SLOT.
                    for (int i = 0; i < 4; ++i)
                    {
                        if (mFuWenUsingFashionData.mGemIDlist[i] <= 0)
                        {
                            updatePos = i;
                            break;
                        }
                    }
                    if (updatePos != -1)
                    {
                        // A rune fits when USE_PARTS has the bit for the fashion type minus 13.
                        // For example, type 14 tests bit 1 (mask 2) and type 17 tests bit 4 (mask
                        // 16).
                        int slotIndex = mFuWenUsingFashionData.mType - 13;
                        int useParts = (int)DataCenter.mFuWen.GetData(index, "USE_PARTS");
                        bool canInsert = (useParts & (1 << slotIndex)) > 0;
                        if (canInsert)
                        {
                            Logic.tEvent oEvent = Net.StartEvent("CS_FashionInsetFuWen");
                            oEvent.set("DBID", mFuWenUsingFashionData.mID);
                            oEvent.set("SLOT", updatePos+1);
                            oEvent.set("FUWEN_ID", index);
                            oEvent.Start();
                        }
                        else
                        {
                            UI.ShowTopMessage(GameCommon.Translate("此符文不能镶嵌到该部位的时装"));
                        }
                    }
                    else
                    {
                        UI.ShowTopMessage(GameCommon.Translate("此时装符文已满"));
                    }
                }
                else
                {
                    UI.ShowTopMessage(GameCommon.Translate("请先穿戴时装"));
                }
            }
            else
            {
                // Fills slot 0 first, then slot 1. When both are filled, updatePos stays -1 and
                // the player is told the slots are full.
                if (mFuWenSelectList[0] <= 0)
                {
                    updatePos = 0;
                }
                else if (mFuWenSelectList[1] <= 0)
                {
                    updatePos = 1;
                }

                if (updatePos != -1)
                {
                    int quality = (int)DataCenter.mItemConfig.GetData(index, "QUALITY");
                    if (quality == (int)QUALITY_TYPE.ORANGE_PLUS)
                    {
                        UI.ShowTopMessage(GameCommon.Translate("此符文已是最高等级,不能作为融合材料"));
                        return;
                    }
                    // qualityFuwen holds the index of the rune already picked, and its config
                    // quality is compared with the new rune's. When neither slot is filled yet,
                    // any quality below the top one is accepted.
                    int qualityFuwen = 0;
                    if (mFuWenSelectList[0] > 0)
                    {
                        qualityFuwen = mFuWenSelectList[0];
                    }
                    else if (mFuWenSelectList[1] > 0)
                    {
                        qualityFuwen = mFuWenSelectList[1];
                    }

                    if (qualityFuwen > 0 && quality != (int)DataCenter.mItemConfig.GetData(qualityFuwen, "QUALITY"))
                    {
                        UI.ShowTopMessage(GameCommon.Translate("只有相同等级的符文才可用于合成"));
                        return;
                    }


                    // After a pick, the bag is redrawn along with the slots so that the lowered
                    // counts and removed single runes show.
                    mFuWenSelectList[updatePos] = index;
                    ShowFuWenIconForCompose();
                    ShowFuWenComposePreviewInfo();
                    ShowFuWenComposeButtonInfo();
                    ShowFuWenBag();
                }
                else
                {
                    UI.ShowTopMessage(GameCommon.Translate("放入的符文已满"));
                }
            }
        };
        wnd.Open(index);
    }

    //符文镶嵌合成切换按钮
    public void FuWenInsertComposeButton(NiceData data)
    {
        // Flips the rune mode, scrolls the bag back to the top, and rebuilds the left side. Fusion
        // mode clears both picks.
        if (meCurFuWenType == eFashionFuWen.eInsert)
        {
            meCurFuWenType = eFashionFuWen.eCompose;
        }
        else
        {
            meCurFuWenType = eFashionFuWen.eInsert;
        }
        ResetFuWenScrollView();
        ShowFuWenLeftInfo();
    }

    //打开图鉴按钮
    public void OpenHandBookButton(NiceData data)
    {
        HandBooksWindow wnd = UI.GetWindow("HandBooksWindow") as HandBooksWindow;
        if (wnd != null)
        {
            wnd.SetHandBook(eHandBooksType.eFashion);
            // When the handbook reports true this window reopens on the current page, and on false
            // it closes.
            wnd.mParent = (bool isOpen) =>
            {
                if (isOpen)
                {
                    Open(meCurPage);
                }
                else
                {
                    Close();
                }
            };
            wnd.Open(0);
        }
    }

    //符文凹槽按钮
    public void FashionFuWenSlotButton(NiceData data)
    {
        // The tips window's action unloads from the selected worn fashion. SLOT is stored 0-based
        // and sent 1-based.
        int index = (int)data.get("INDEX");
        int solt = (int)data.get("SLOT");
        FuWenTipsWindow wnd = UI.GetWindow("FuWenTipsWindow") as FuWenTipsWindow;
        wnd.set("COMMON_BUTTON_TEXT", GameCommon.Translate("卸下"));
        wnd.mCommonActive = () =>
        {
            Logic.tEvent oEvent = Net.StartEvent("CS_FashionUnloadFuWen");
            oEvent.set("DBID", mFuWenUsingFashionData.mID);
            oEvent.set("SLOT", solt + 1);
            oEvent.Start();
        };
        wnd.Open(index);
    }

    //符文时装选择按钮
    public void FuWenUsingFashionIconButton(NiceData data)
    {
        EquipData fashionData = data.getObject("DATA") as EquipData;
        // Clicking the fashion already selected does nothing. Otherwise the inlay icon, the slots
        // and the raised tile follow the clicked fashion.
        if (mFuWenUsingFashionData != null && mFuWenUsingFashionData.mID == fashionData.mID)
        {
            return;
        }
        mFuWenUsingFashionData = fashionData;
        ShowFuWenInsertFashionIcon();
        ShowFuWenInsertFashionSlots();
        GameObject obj = data.getObject("PARENT") as GameObject;
        ShowFuWenUsingSelectInfo(obj);
    }

    //符文合成选择符文确认按钮
    public void FuWenComposeIconButton(NiceData data)
    {
        int index = (int)data.get("INDEX");
        if (index <= 0)
        {
            return;
        }
        int slot = (int)data.get("SLOT");
        FuWenTipsWindow wnd = UI.GetWindow("FuWenTipsWindow") as FuWenTipsWindow;
        wnd.set("COMMON_BUTTON_TEXT", GameCommon.Translate("放下"));
        // Putting a rune back only empties that slot locally. The preview, button and bag counts
        // are redrawn to match.
        wnd.mCommonActive = () =>
        {
            mFuWenSelectList[slot] = 0;
            ShowFuWenIconForCompose();
            ShowFuWenComposePreviewInfo();
            ShowFuWenComposeButtonInfo();
            ShowFuWenBag();
        };
        wnd.Open(index);
    }

    //符文合成按钮
    public void FuWenComposeButtom(NiceData data)
    {
        // Both slots must hold a rune. The button's collider is then turned off so the request is
        // not sent twice from quick clicks.
        if (mFuWenSelectList[0] <= 0 || mFuWenSelectList[1] <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("请先选择用来融合的符文"));
            return;
        }

        GameObject obj = data.getObject("BUTTON") as GameObject;
        if (obj != null)
        {
            obj.GetComponent<Collider2D>().enabled = false;
        }

        Logic.tEvent oEvent = Net.StartEvent("CS_FusionFuWen");
        oEvent.set("FUWEN_ID1", mFuWenSelectList[0]);
        oEvent.set("FUWEN_ID2", mFuWenSelectList[1]);
        oEvent.Start();
    }
    #endregion FUWEN_EVENT
    #endregion UI_EVENT

    #region DESCOMPOSE_WINDOW
    //时装分解确认按钮
    public void DescomposeOkButton(NiceData data)
    {
        if (mDescomposeData != null)
        {
            // A fashion can be decomposed only when its DECOMPOSE_ID is above 0, and then only
            // after the player confirms. Otherwise an error code message is shown.
            int decomposeId = (int)mDescomposeData.mConfigRecord["DECOMPOSE_ID"];
            if (decomposeId > 0)
            {
                UI.OpenMessageWindow(GameCommon.Translate("确定要分解该时装吗?"), (bool isOk) =>
                {
                    if (isOk)
                    {
                        Logic.tEvent oEvent = Net.StartEvent("CS_DecomposeFashion");
                        oEvent.set("DBID", mDescomposeData.mID);
                        oEvent.Start();
                    }
                });
            }
            else
            {
                UI.ShowTopMessage(ERROR_CODE.ERROR_EQUIP_NOTDECOMPOSABLE);
            }
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("请先选择需要分解的时装"));
        }
    }

    //时装分解图标
    public void DescomposeSelectButton(NiceData data)
    {
        // Clicking the chosen item clears the choice. The bag is redrawn only when that item
        // belonged to the visible page, which ungrays it.
        int lastType = -1;
        if (mDescomposeData != null)
        {
            lastType = mDescomposeData.mType;
        }
        mDescomposeData = null;
        ShowDescomposeIcon();
        ShowDescomposePreviewInfo();
        ShowDescomposeOkButtonInfo();
        if (lastType == (int)meCurPage)
            ShowFashionBagIcon();
    }
    #endregion DESCOMPOSE_WINDOW

    #region PAGE_EVENT
    //时装类型分页按钮
    public void FashionPageButton(NiceData data)
    {
        int page = (int)data.get("TYPE");
        eFashionPage newPage = (eFashionPage)page;
        // Clicking the active page does nothing. A new page redraws the tabs and the bag, scrolled
        // back to the top.
        if (meCurPage != newPage)
        {
            meCurPage = newPage;
            ShowPageButton();
            ShowFashionBagIcon(true);
        }
    }

    //时装背包图标按钮
    public void FashionBagIconButton(NiceData data)
    {
        // What a bag click does depends on the function. In compose it places the fashion, in
        // decompose it chooses it, and in the other functions it clears the new flag and opens the
        // fashion tips window.
        EquipData tempData = data.getObject("DATA") as EquipData;
        if (meCurFunction == eFashionFunction.eCompose)//时装合成处理方式
        {
            bool bSuccess = true;
            string tipMessage = string.Empty;
            // A fashion whose FUSION_TO is 0 cannot be compose material. When slot 0 is empty the
            // item goes there with no type check. Slot 1 takes only an item whose mType matches
            // slot 0.
            if ((int)tempData.mConfigRecord["FUSION_TO"] == 0)
            {
                bSuccess = false;
                tipMessage = GameCommon.Translate("此时装不能用于合成");
            }
            else if(mComposeList[0] != null && mComposeList[1] != null)
            {
                bSuccess = false;
                tipMessage = GameCommon.Translate("放入的时装已满");
            }
            else if (mComposeList[0] == null)
            {
                mComposeList[0] = tempData;
            }
            else if (mComposeList[0].mType == tempData.mType)
            {
                mComposeList[1] = tempData;
            }
            else
            {
                bSuccess = false;
                tipMessage = GameCommon.Translate("只有相同部位的两件时装才能合成");
            }

            // After a successful placement the bag is redrawn so the placed item grays out. The
            // prompt and combiner icons are redrawn only once both slots are filled.
            if (bSuccess)
            {
                ShowComposeIconInfo();
                ShowFashionBagIcon();
                if(mComposeList[0] != null && mComposeList[1] != null)
                {
                    ShowComposePrompr();
                    ShowComposeToolIcon();
                }
            }
            else
            {
                UI.ShowTopMessage(tipMessage);
            }
        }
        else if (meCurFunction == eFashionFunction.eDescompose)//时装分解处理方式
        {
            // Choosing replaces any earlier choice. The bag redraw grays only the new item.
            mDescomposeData = tempData;
            ShowDescomposeIcon();
            ShowDescomposePreviewInfo();
            ShowDescomposeOkButtonInfo();
            ShowFashionBagIcon();
        }
        else
        {
            if (tempData.mbNew)
            {
                GameObject obj = data.getObject("BUTTON") as GameObject;

                GameCommon.SetUIVisiable(obj, false, "new_icon");
                CharacterGameData.Self.mRoleEquipData.RemoveNew(tempData.mID);
            }

            FashionTipsWindow wnd = UI.GetWindow("FashionTipsWindow") as FashionTipsWindow;
            if (wnd != null)
            {
                wnd.mParent = (bool isOpen) =>
                {
                    // The tips window's callback shows or hides this window's UI root, so the
                    // fashion screen is hidden while the tips are open.
                    mGameObjUI.SetActiveBetter(isOpen);
                };
                wnd.Open(tempData);
            }
        }
    }
    #endregion PAGE_EVENT
}
