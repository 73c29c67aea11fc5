/*
 * Drives a tabbed equipment-cultivation window: strengthening equipment or jewelry, refining,
 * inlaying gems, enchanting and awakening. Init binds UI button names to the public handler
 * methods by name and registers the network messages the window sends. OnOpen builds the tab list,
 * and Refresh applies the one-shot "CULTIVATE_TYPE" and "SELECT_ID" parameters before it draws the
 * equipment list and the panel of the current tab. Shared state links the steps: meCurPage indexes
 * mTypeButtonDic, mCurData is the selected equipment, mSelectDataDic and mBagTempSelectedList hold
 * strengthen material picks, and two lists hold enchantment materials. Handlers send requests, and
 * result callbacks update the local EquipData first, then redraw only if the window is still open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// <comment>
/// 装备强化界面展示
/// </comment>
/// </summary>
public class RoleCultivateWindow : tWindow
{
    /// <summary>
    /// One entry per tab button. mType holds an eCultivatePage value cast to int and mFunctionIndex
    /// an eFunctionIndex value cast to int. Because this is a struct, reading mTypeButtonDic[i]
    /// yields a copy, so changing it would not alter the list.
    /// </summary>
    struct CultivateButtonInfo
    {
        public GameObject mButtonObj;
        public string mName;
        public int mType;
        public int mFunctionIndex;
        /// <summary>
        /// Predicate for the red "new" badge on the tab. ShowNewIcon treats a null predicate as
        /// "badge hidden", which is the case for the last tab.
        /// </summary>
        public System.Func<bool> mNewFunc;
    }

    //装备类型按钮信息
    private List<CultivateButtonInfo> mTypeButtonDic = new List<CultivateButtonInfo>();
    //选择中的装备资源信息
    private Dictionary<int, ResourceData> mSelectDataDic = new Dictionary<int, ResourceData>();
    //当前选中的装备信息
    private EquipData mCurData = null;
    //当前页
    private int meCurPage = 0;
    //类型按钮选择框
    private GameObject mTypeButtonSelectObj = null;
    //装备强化父类
    private GameObject mStrengthenParentObj = null;
    //装备精炼父类
    private GameObject mRefineParentObj = null;    
    //宝石镶嵌父类
    private GameObject mGemParentObj = null;    
    //背包列表父类
    private GameObject mBagParentObj = null;
    //附魔父类
    private GameObject mEnchantmentObj = null;
    //装备觉醒父类
    private GameObject mAwakeParentObj = null;
    //背包列表暂时选中装备列表
    private List<ResourceData> mBagTempSelectedList = new List<ResourceData>();

    //进入界面橙色装备最低品质
    private int mEnchantmentMinQaulity = 6;
    //附魔消耗
    struct EnchantmentConsume
    {
        /// <summary>
        /// Database id of an equipment entry. Fragment entries leave it at its default, and
        /// EnchantmentRisingStarButton writes it only for equipment entries.
        /// </summary>
        public int mID;
        /// <summary>
        /// 1-based position given out in InitEnchantmentTotalConsume before sorting. It is the key
        /// that pairs a selected entry with its total entry, so it is not the index in the sorted
        /// list.
        /// </summary>
        public int mPos;
        public RESOURCE_TYPE meType;
        /// <summary>
        /// In the total list this is the owned count. In the selected list it is how many of that
        /// entry are chosen.
        /// </summary>
        public int mNum;
        /// <summary>
        /// Config index. GetEnchantmentConsume returns a default struct when nothing matches, so an
        /// mIndex of 0 is treated as "not found" throughout.
        /// </summary>
        public int mIndex;
        public int mQuality;
        public int mQualityLevel;
    }
    //消耗列表
    private List<EnchantmentConsume> mEnchtmentTotalConsume = null;
    //已选择消耗列表
    private List<EnchantmentConsume> mEnchantmentSelectConsume = null;
    //GlobalConfig内的附魔数值 
    private int mOrangeFrangmentCost = 0;
    /// <summary>
    /// The eight cost and exp values are loaded lazily by InitEnchantmentGloblValue, where 0 means
    /// "not loaded yet". The plain Orange values apply to materials whose quality equals
    /// mEnchantmentMinQaulity, and the Plus values apply to any other quality.
    /// </summary>
    private int mOrangeEquipCost = 0;
    private int mOrangePlusFrangmentCost = 0;
    private int mOrangePlusEquipCost = 0;
    private int mOrangeFrangmentExp = 0;
    private int mOrangeEquipExp = 0;
    private int mOrangePlusFrangmentExp = 0;
    private int mOrangePlusEquipExp = 0;
    //消耗信息父类
    private UIGrid mConsumeGrid = null;
    //装备强化和精力页面临时存储当前加到第几个宝石或装备
    private int mCurAddGemPos = 0;

    /// <summary>
    /// Kept so ShowStrengthenInfo and OnClose can stop the exp-bar animation before redrawing or
    /// tearing down.
    /// </summary>
    private IEnumerator mPreviewAnimCoroutine = null;
    /// <summary>
    /// Holds only the latest NumberAnim started by PreviewAnim. Each earlier segment has had its
    /// full duration waited out before the field is overwritten.
    /// </summary>
    private IEnumerator mNumAnimCorountine = null;
 
    /// <summary>
    /// Each StaticRegister maps a UI button event name to a WindowEventFactory whose string
    /// argument names a public handler on this window, so renaming a handler means changing the
    /// string too. All tab buttons share OpenCultivateTypeWindow, which tells them apart by the
    /// "PAGE" value set in ShowTypeButtonInfo.
    /// </summary>
    public override void Init()
    {
        //打开强化状态
        Logic.EventCenter.StaticRegister("Button_strengthen_button", new WindowEventFactory(this, "OpenCultivateTypeWindow"));
        //打开精炼状态
        Logic.EventCenter.StaticRegister("Button_refine_button", new WindowEventFactory(this, "OpenCultivateTypeWindow"));
        //打开首饰强化
        Logic.EventCenter.StaticRegister("Button_gem_button", new WindowEventFactory(this, "OpenCultivateTypeWindow"));
        //打开首饰强化
        Logic.EventCenter.StaticRegister("Button_jewelry_strengthen_button", new WindowEventFactory(this, "OpenCultivateTypeWindow"));
        //打开附魔
        Logic.EventCenter.StaticRegister("Button_enchantment_button", new WindowEventFactory(this, "OpenCultivateTypeWindow"));
        //打开觉醒
        Logic.EventCenter.StaticRegister("Button_equip_awake_button", new WindowEventFactory(this, "OpenCultivateTypeWindow"));
        //未开放占位按钮
        Logic.EventCenter.StaticRegister("Button_equip_close_button", new WindowEventFactory(this, "OpenCultivateTypeWindow"));
        //强化精炼左边装备图标
        Logic.EventCenter.StaticRegister("Button_cultivate_icon_button", new WindowEventFactory(this, "CultivateIconButton"));        
        //强化素材信息图标 
        Logic.EventCenter.StaticRegister("Button_consume_item_icon_button", new WindowEventFactory(this, "ConsumeItemIconButton"));
        //强化素材信息添加素材按钮
        Logic.EventCenter.StaticRegister("Button_add_consume_flag_button", new WindowEventFactory(this, "AddConsumeFlagButton"));
        //强化状态自动添加素材按钮
        Logic.EventCenter.StaticRegister("Button_strengthen_auto_button", new WindowEventFactory(this, "StrengthenAutoButton"));
        //强化状态强化按钮
        Logic.EventCenter.StaticRegister("Button_strengthen_ok_button", new WindowEventFactory(this, "StrengthenOKButton"));
        //精炼状态精炼按钮
        Logic.EventCenter.StaticRegister("Button_refine_ok_button", new WindowEventFactory(this, "RefineOKButton"));        
        //背包素材点击按钮
        Logic.EventCenter.StaticRegister("Button_cultivate_bag_icon_button", new WindowEventFactory(this, "CultivateBagIconButton"));
        //背包界面中确定按钮
        Logic.EventCenter.StaticRegister("Button_cultivate_bag_select_ok_button", new WindowEventFactory(this, "SelectOKButton"));
        //背包界面中取消按钮
        Logic.EventCenter.StaticRegister("Button_cultivate_bag_cancel_button", new WindowEventFactory(this, "SelectCancelButton"));
        //镶嵌宝石页面的装备宝石图标
        Logic.EventCenter.StaticRegister("Button_gem_icon_button", new WindowEventFactory(this, "GemIconButton"));
        //镶嵌宝石页面宝石合成按钮
        Logic.EventCenter.StaticRegister("Button_gem_can_upgrade_button", new WindowEventFactory(this, "GemCanUpgradeButton"));        
        //镶嵌宝石页面镶嵌宝石按钮
        Logic.EventCenter.StaticRegister("Button_add_gem_flag_button", new WindowEventFactory(this, "AddGemFlagButton"));
        //镶嵌宝石页面分解宝石增加锻造按钮
        Logic.EventCenter.StaticRegister("Button_add_forge_num_button", new WindowEventFactory(this, "AddForgeNumButton"));
        //附魔页面更换属性按钮
        Logic.EventCenter.StaticRegister("Button_select_enchantment_attr_button", new WindowEventFactory(this, "ChangeEnchantmentButton"));
        // Both the select-attribute button and the change-attribute button open the same
        // ChangeEnchantmentWindow through ChangeEnchantmentButton.
        Logic.EventCenter.StaticRegister("Button_change_enchantment_button", new WindowEventFactory(this, "ChangeEnchantmentButton"));
        //附魔页面升星按钮
        Logic.EventCenter.StaticRegister("Button_enchantment_rising_star_button", new WindowEventFactory(this, "EnchantmentRisingStarButton"));
        //附魔页面消耗项减好按钮
        Logic.EventCenter.StaticRegister("Button_enchantment_reduce_flag_button", new WindowEventFactory(this, "EnchantmentReduceFlagButton"));
        //附魔界面消耗项加号按钮
        Logic.EventCenter.StaticRegister("Button_enchantment_item_icon_button", new WindowEventFactory(this, "EnchantmentItemIconButton"));
        //装备觉醒按钮
        Logic.EventCenter.StaticRegister("Button_awake_icon_button", new WindowEventFactory(this, "AwakeIconButton"));
        // The three awake registrations that follow cover confirming a fusion, closing the awake
        // bag and choosing an item inside it.
        Logic.EventCenter.StaticRegister("Button_awake_ok_button", new WindowEventFactory(this, "AwakeOkButton"));
        Logic.EventCenter.StaticRegister("Button_awake_bag_close_button", new WindowEventFactory(this, "AwakeBagCloseButton"));
        Logic.EventCenter.StaticRegister("Button_cultivate_awake_bag_icon_button", new WindowEventFactory(this, "AwakeBagIconButton"));

        // CS_EquipAttachMagic and CS_EquipFusion are later cast with "as NetRequest" and started
        // with a response callback, so their factories must produce NetRequest for those casts to
        // be non-null.
        Net.Register("CS_EquipmentInsetGem", new Logic.DefineFactory<CS_EquipmentInsetGem>());
        Net.Register("CS_EquipmentUnloadGem", new Logic.DefineFactory<CS_EquipmentUnloadGem>());
        Net.Register("CS_EquipAttachMagic", new Logic.DefineFactory<NetRequest>());
        Net.Register("CS_EquipAttachMagicAlter", new Logic.DefineFactory<NetRequest>());
        Net.Register("CS_EquipFusion", new Logic.DefineFactory<NetRequest>());
    }


    /// <summary>
    /// Order matters. The minimum quality is reset first because OnClose zeroes it, and InitParams
    /// must fill mTypeButtonDic before ShowTypeButtonInfo and Refresh index into it.
    /// </summary>
    public override void OnOpen()
    {
        // Restores the enchantment quality threshold that OnClose set to 0. The equipment list and
        // every enchantment method compare quality against it.
        mEnchantmentMinQaulity = 6;

        // Opens RolePropertyWindow alongside this window with this window as its partner. OnClose
        // closes it again through UI.ClosePartnerWindow.
        RolePropertyWindow window = UI.GetWindow("RolePropertyWindow") as RolePropertyWindow;
        if(null != window)
        {
            window.SetPropertyDataList(new int[] { 2, 1 });
            window.Open(true,this);
        }
        //初始化窗口参数
        InitParams();
        //显示装备类型按钮
        ShowTypeButtonInfo();
        //初始化界面信息
        GameCommon.SelfAdaptiveScale(GetSub("background_texture"));
        //关闭按钮
        CloseWinButton();
        //初始化滚动试图
        ResetScrollView();
        //显示界面信息
        Refresh(null);
    }

    /// <summary>
    /// Wires the close button so that closing this window also opens MainWindow.
    /// </summary>
    void CloseWinButton()
    {
        UIButtonClose button = GetComponent<UIButtonClose>("close_role_cultivate_window_button");
        if (button != null)
        {
            button.mCloseHandle = () =>
            {
                Close();
                UI.OpenWindow("MainWindow");
            };
        }
    }

    /// <summary>
    /// Resets all per-session state so the next OnOpen starts clean. mTypeButtonDic must be cleared
    /// because InitTypeButtonList only appends, so without this the tabs would be listed twice on
    /// reopen.
    /// </summary>
    public override void OnClose()
    {
        mCurData = null;
        mSelectDataDic.Clear();
        mTypeButtonDic.Clear();
        mStrengthenParentObj = null;
        mRefineParentObj = null;
        mGemParentObj = null;
        mEnchantmentObj = null;
        mAwakeParentObj = null;
        mBagParentObj = null;
        mConsumeGrid = null;
        mBagTempSelectedList.Clear();
        mCurAddGemPos = 0;
        // AnimRelease and the two StopCoroutine calls keep list and exp-bar animations from
        // writing to UI objects after the window closes.
        AnimRelease();
        if (null != mPreviewAnimCoroutine) 
        {
            this.StopCoroutine(mPreviewAnimCoroutine);
            mPreviewAnimCoroutine = null;
        }
        if (null != mNumAnimCorountine)
        {
            this.StopCoroutine(mNumAnimCorountine);
            mNumAnimCorountine = null;
        }

        // Zeroing the eight config values makes InitEnchantmentGloblValue read them from
        // GlobalConfig again on the next visit to the enchantment page.
        mEnchantmentMinQaulity = 0;
        mEnchtmentTotalConsume = null;
        mEnchantmentSelectConsume = null;

        mOrangeFrangmentCost = 0;
        mOrangeEquipCost = 0;
        mOrangePlusFrangmentCost = 0;
        mOrangePlusEquipCost = 0;
        mOrangeFrangmentExp = 0;
        mOrangeEquipExp = 0;
        mOrangePlusFrangmentExp = 0;
        mOrangePlusEquipExp = 0;

        UI.ClosePartnerWindow("RolePropertyWindow", this);
        CloseEquipOrFashionTips();
    }

    /// <summary>
    /// <comment>
    /// 界面刷新
    /// </comment>
    /// </summary>
    public override bool Refresh(object param)
    {
        //跳转类型装备强化 精炼 镶嵌宝石
        int curPage;
        // "CULTIVATE_TYPE" carries a page type, not a tab index. FindIndex maps it to the first
        // tab with that mType, and 0 or an unmatched type keeps the current tab. The key is then
        // reset to 0 so later refreshes do not jump again.
        if(get("CULTIVATE_TYPE",out curPage))
        {
            if (curPage != 0)
            {
                int index = mTypeButtonDic.FindIndex(ti =>
                {
                    return ti.mType == curPage;
                });

                if (index >= 0)
                {
                    meCurPage = index;
                }
            }
            set("CULTIVATE_TYPE", 0);
        }

        int dbid;
        // "SELECT_ID" is read once and reset to -1 so a later Refresh does not reselect the same
        // equipment.
        if (get("SELECT_ID", out dbid))
        {
            dbid = (int)get("SELECT_ID");
            set("SELECT_ID", -1);
        }

        // A positive id selects that equipment directly. Otherwise bFirst is passed as true below,
        // so ShowEquipList selects the first entry of the sorted list.
        if (dbid > 0)
        {
            SetSelectEquipData(dbid);
        }
        
        //显示装备类型按钮选择信息
        ShowTypeButtonSelectInfo();

        // Assumes meCurPage is a valid index, which holds only if InitTypeButtonList added at
        // least one button.
        CultivateButtonInfo buttonInfo = mTypeButtonDic[meCurPage];

        // A tab whose type value is 6 hides the left equipment list and skips filling it. Every
        // other tab refills it with the slide-in tween.
        bool bVisible = buttonInfo.mType != 6;
        VisibleEquipList(bVisible);
        if(bVisible)
        {
            ShowEquipList(true, dbid <= 0);
        }
        // Must run after ShowEquipList has chosen mCurData, because ShowPageInfo below reads
        // mCurData for the panel it activates.
        VisibleParentObj();

        //显示当前界面信息
        ShowPageInfo();

        //新功能开启图标
        ShowNewIcon();

        //隐藏背包
        ShowBag(false);

        // Always reports success. The bag is hidden on every refresh so a bag left open on a
        // previous tab does not stay visible.
        return true;
    }

    /// <summary>
    /// <comment>
    /// 初始化界面参数
    /// </comment>
    /// </summary>
    void InitParams()
    {
        // Resets the tab to the first entry and caches the panel roots that VisibleParentObj
        // toggles and the Show* methods draw into.
        meCurPage = 0;
        mSelectDataDic.Clear();
        mStrengthenParentObj = GetSub("strengthen");
        mRefineParentObj = GetSub("refine");
        mGemParentObj = GetSub("gem");
        mEnchantmentObj = GetSub("enchantment");
        mAwakeParentObj = GetSub("awake");
        mBagParentObj = GetSub("bag");
        InitTypeButtonList();
    }

    /// <summary>
    /// <comment>
    /// 初始化类型按钮列表
    /// </comment>
    /// </summary>
    void InitTypeButtonList()
    {
        // Five parallel lists in which position i describes tab i: button object name, label, page
        // type, unlock function and badge predicate. Entries 5 and 6 have type eClose, so
        // OpenCultivateTypeWindow answers them with a "not open yet" message.
        List<string> buttonNameList = new List<string> { 
            "strengthen_button", "refine_button", "gem_button" ,
            "jewelry_strengthen_button","enchantment_button",
            "equip_awake_button","equip_close_button"};

        List<string> typeNameList = new List<string>{
            GameCommon.Translate("强化"), GameCommon.Translate("精炼"), GameCommon.Translate("宝石"), GameCommon.Translate("首饰"), 
            GameCommon.Translate("附魔"), GameCommon.Translate("未开放"), GameCommon.Translate("未开放")};

        List<eCultivatePage> typeList = new List<eCultivatePage> {
            eCultivatePage.eStrengthen, eCultivatePage.eRefine, eCultivatePage.eGem,eCultivatePage.eJewelryStengthen ,
            eCultivatePage.eEnchantment,eCultivatePage.eClose,eCultivatePage.eClose};

        List<eFunctionIndex> functionList = new List<eFunctionIndex>{
            eFunctionIndex.eNone, eFunctionIndex.eCultivateRefine, eFunctionIndex.eCultivateGem,eFunctionIndex.eCultivateJewelry,eFunctionIndex.eCultivateEnchantment 
            ,eFunctionIndex.eNone,eFunctionIndex.eNone };

        // Each predicate queries the role's equipment data when it is called, so ShowNewIcon
        // reflects the current inventory every time it runs.
        List<System.Func<bool>> newFuncList = new List<System.Func<bool>>{
            () => { return CharacterGameData.Self.mRoleEquipData.CanAutoAddDataForStrengthen(eEquipType.eEquip); },
            () => { return CharacterGameData.Self.mRoleEquipData.CanRefineEquip(); },
            () => { return CharacterGameData.Self.mRoleEquipData.CanWearGem(); },
            () => { return CharacterGameData.Self.mRoleEquipData.CanAutoAddDataForStrengthen(eEquipType.eJewelry); },
            () => { return CharacterGameData.Self.mRoleEquipData.CanEnchantment(); },
            () => { return CharacterGameData.Self.mRoleEquipData.CanAwake(); },
            null
        };

        // If any list length differs, an error is logged and mTypeButtonDic stays empty. All later
        // lookups of mTypeButtonDic[meCurPage] depend on at least one entry existing.
        if (buttonNameList.Count != typeNameList.Count
           || typeNameList.Count != typeList.Count
           || typeList.Count != newFuncList.Count
           || newFuncList.Count != functionList.Count)
        {
            LOG.logError("data init error");
            return;
        }

        GameObject buttonObj = null;
        GameObject parent = GetSub("button_parent");
        mTypeButtonSelectObj = GameCommon.FindObject(parent, "select_info");
        // Buttons that cannot be found are skipped, so indices in mTypeButtonDic can be lower than
        // positions in buttonNameList. ShowTypeButtonInfo stores the mTypeButtonDic index as
        // "PAGE", which keeps the click handler consistent with the list.
        for (int index = 0; index < buttonNameList.Count; index++)
        {
            buttonObj = GameCommon.FindObject(parent, buttonNameList[index]);
            if (buttonObj == null)
            {
                LOG.logError("can not find gameObject >>> " + buttonNameList[index]);
                continue;
            }
            else
            {
                int type = (int)typeList[index];
                mTypeButtonDic.Add(new CultivateButtonInfo
                {
                    mButtonObj = buttonObj,
                    mType = type,
                    mName = typeNameList[index],
                    mNewFunc = newFuncList[index],
                    mFunctionIndex = (int)functionList[index]
                });
            }
        }
    }


    /// <summary>
    /// Returns the first sprite name when isOpen is true and the second otherwise.
    /// </summary>
    string _TypeButtonBGSprite(bool isOpen)
    {
        if (isOpen)
        {
            return "p3_an_q";
        }
        return "p3_an_p";
    }

    /// <summary>
    /// <comment>
    /// 显示类型按钮信息
    /// </comment>
    /// </summary>
    private void ShowTypeButtonInfo()
    {
        // Labels each tab button and stores its index in mTypeButtonDic as "PAGE" in the button
        // data, which OpenCultivateTypeWindow reads back on click.
        for (int index = 0; index < mTypeButtonDic.Count; index++)
        {
            CultivateButtonInfo info = mTypeButtonDic[index];

            if (info.mButtonObj == null)
            {
                continue;
            }

            SetAllLabels(info.mButtonObj, info.mName);
            //按钮数据
            NiceData buttonData = GameCommon.GetButtonData(info.mButtonObj);
            //按钮类型
            buttonData.set("PAGE", index);
        }
    }

    /// <summary>
    /// <comment>
    /// 显示类型按钮选择信息
    /// </comment>
    /// </summary>
    private void ShowTypeButtonSelectInfo()
    {      
        // Logs and leaves the selection frame unchanged when meCurPage is out of range.
        if(meCurPage >= mTypeButtonDic.Count)
        {
            LOG.logError("can not find CultivateButtonInfo >>> " + meCurPage);
            return;
        }

        CultivateButtonInfo info = mTypeButtonDic[meCurPage];
        //选择框UI
        mTypeButtonSelectObj.transform.localPosition = info.mButtonObj.transform.localPosition;
        GameCommon.SetAllLabelText(mTypeButtonSelectObj, info.mName);
    }

    /// <summary>
    /// Recomputes every tab badge from its predicate. Result handlers call it after each change to
    /// equipment, gems or forge points so the badges stay current.
    /// </summary>
    public void ShowNewIcon()
    {
        foreach (CultivateButtonInfo info in mTypeButtonDic)
        {
            if (info.mButtonObj == null)
            {
                continue;
            }

            bool bVisible = false;
            if (info.mNewFunc != null)
            {
                bVisible = info.mNewFunc();
            }
            GameCommon.SetUIVisiable(info.mButtonObj, "new_icon", bVisible);
        }
    }

    /// <summary>
    /// <comment>
    /// 初始化滚动窗口信息
    /// </comment>
    /// </summary>
    private void ResetScrollView()
    {
        // 滚动视图
        UIScrollView view = GetComponent<UIScrollView>("scroll_view");
        // ResetPosition returns the scroll view to its start. It runs on open and when a first
        // selection is made without a tween.
        if (view != null)
        {
            view.ResetPosition();
        }
    }

    /// <summary>
    /// Shows or hides the left equipment scroll view together with its divider line.
    /// </summary>
    void VisibleEquipList(bool bVisible)
    {
        UIScrollView view = GetComponent<UIScrollView>("scroll_view");
        if(view != null)
        {
            view.gameObject.SetActiveBetter(bVisible);
        }
        SetVisible("left_equip_list_line", bVisible);
    }

    /// <summary>
    /// <comment>
    /// 显示装备列表
    /// </comment>
    /// </summary>
    void ShowEquipList(bool isNeedTween = true, bool bFirst = false)
    {
        // Builds the left equipment list for the current tab. It sorts by equipment type,
        // optionally selects the first entry, fills one grid child per item with icon, level or
        // refine text, enchantment state, selection frame and gem icons, then starts the slide-in
        // tween or resets the scroll position.
        UIGrid grid = GetComponent<UIGrid>("grid");
        List<EquipData> list = null;
        CultivateButtonInfo buttonInfo = mTypeButtonDic[meCurPage];
        //首饰
        if (buttonInfo.mType == 4)
        {
            // A tab whose type value is 4 lists jewelry, and every other tab lists ordinary
            // equipment.
            list = CharacterGameData.Self.mRoleEquipData.GetEquipDataListByPageType(true, eEquipType.eJewelry);
        }
        else
        {
            list = CharacterGameData.Self.mRoleEquipData.GetEquipDataListByPageType(true, eEquipType.eEquip);
        }

        // Sorts ascending by mType. List.Sort is not stable, so items with the same type may
        // appear in any order between calls.
        list.Sort(SortByType);
        // When bFirst is set, the first sorted item becomes the selection, and an empty list
        // clears mCurData so the panels show their empty state.
        if (bFirst)
        {
            if(list.Count > 0)
            {
                SetSelectEquipData(list[0].mID);
            }
            else
            {
                mCurData = null;
            }
        }

        // On a tab whose type value is 3, the level label is hidden and the small gem icon grid is
        // shown. Type value 5 enables the enchantment decoration.
        bool bSlot = buttonInfo.mType == 3;

        bool bEnchantment = buttonInfo.mType == 5;

        int count = list.Count;
        // The loop indexes trans by list position, so it relies on the grid having count children
        // once MaxCount is set.
        grid.MaxCount = count;
        List<Transform> trans = grid.GetChildList();
        for (int index = 0; index < count; index++)
        {
            GameObject equipObj = trans[index].gameObject;
            EquipData data = list[index];
            //选择框显示
            SetEquipIcon(equipObj, data);

            //强化等级
            UILabel strengthenLabel = GameCommon.FindComponent<UILabel>(equipObj, "level");
            strengthenLabel.effectStyle = UILabel.Effect.Outline;
            strengthenLabel.effectDistance = Vector2.one;
            strengthenLabel.gameObject.SetActiveBetter(!bSlot);
            // The strengthen tabs show a colored strengthen name and level, and the tab with type
            // value 2 shows the refine level with a dark outline.
            if (this.IsStrengthen())
            {
                ShowEquipStrengthenName(strengthenLabel, data);
            }
            else if (buttonInfo.mType == 2)
            {
                strengthenLabel.text = string.Format(GameCommon.Translate("精炼 {0} 级"), data.mRefineLevel);
                strengthenLabel.effectColor = new Color(50 / 255f, 10 / 255f, 70 / 255f);
            }

            UILabel enchantmentAttrName = GameCommon.FindComponent<UILabel>(equipObj, "enchantment_attr_name");
            enchantmentAttrName.gameObject.SetActiveBetter(false);
            //附魔
            if (bEnchantment)
            {
                // Equipment below mEnchantmentMinQaulity (6 while open) is drawn greyed on this
                // tab: dark icon and grey text if enchanted, or an "orange equipment can be
                // enchanted" hint if not.
                bool bHighlight = data.mQuality >= mEnchantmentMinQaulity;
                bool bShowEnchantment = data.mEnchantmentID > 0;
                strengthenLabel.gameObject.SetActiveBetter(!bShowEnchantment);

                // For enchanted equipment the level label is hidden, and an attribute label such
                // as "name: 3" shows the attribute name and current star.
                if (bShowEnchantment)
                {
                    DataTable.DataRecord record = GetAttachMagicRecord(data.mEnchantmentID, data.mEnchantmentStar);
                    if(null != record)
                    {
                        string icon = (string)(bHighlight ? record["LIGHT_ICON"] : record["DARK_ICON"]);
                        string colorStr = bHighlight ? (string)record["NAME_COLOR"] : GetStrColorByRGB(150, 150, 160);
                        GameCommon.SetUISprite(equipObj, "enchantment_icon", (string)record["ATLAS"], icon);
                        enchantmentAttrName.gameObject.SetActiveBetter(true);
                        enchantmentAttrName.text = string.Format("{0}{1}: {2}", colorStr, record["ATTM_NAME"], data.mEnchantmentStar);
                    }
                }
                else
                {
                    // Unenchanted equipment below the threshold gets a hint whose color depends on
                    // whether it is the current selection. Eligible equipment shows the "未附魔" text
                    // instead.
                    if (!bHighlight)
                    {
                        strengthenLabel.effectStyle = UILabel.Effect.None;
                        // Compares against mCurData.mID, so this branch needs a current selection
                        // whenever the list is not empty.
                        string hintColor = data.mID == mCurData.mID ? GetStrColorByRGB(140, 95, 0) : GetStrColorByRGB(80, 40, 110);
                        strengthenLabel.text = string.Format(GameCommon.Translate("{0}橙色装备可附魔"), hintColor);
                    }
                    else
                    {
                        strengthenLabel.text = GameCommon.Translate("未附魔");
                        strengthenLabel.effectColor = new Color(50 / 255f, 10 / 255f, 70 / 255f);
                    }
                }
            }

            //装备名称
            string nameString = (string)data.mConfigRecord["NAME"];
            UICommon.SetLabelWithQuality(equipObj, "name", nameString, data.mQuality);

            //背景框
            GameCommon.SetUIVisiable(equipObj, "background", data.mID != mCurData.mID);
            //选择背景框
            GameCommon.SetUIVisiable(equipObj, "select_background", data.mID == mCurData.mID);            
            //按钮数据
            NiceData buttonData = GameCommon.GetButtonData(equipObj, "cultivate_icon_button");
            //装备ID            
            buttonData.set("ID", data.mID);


            //宝石信息
            GameObject gemGrid = GameCommon.FindObject(equipObj, "small_gem_grid");
            if (gemGrid != null)
            {
                gemGrid.SetActiveBetter(bSlot);

                if (bSlot)
                {
                    UIGrid gemIDGrid = gemGrid.GetComponent<UIGrid>();
                    List<int> gemIdList = new List<int>();
                    // Zero entries in mGemIDlist are empty sockets. Only non-zero gem ids are
                    // drawn, packed to the front of the small grid.
                    foreach (int id in data.mGemIDlist)
                    {
                        if (id > 0)
                        {
                            gemIdList.Add(id);
                        }
                    }

                    int gemCount = gemIdList.Count;
                    gemIDGrid.MaxCount = gemCount;
                    List<Transform> gemTrans = gemIDGrid.GetChildList();
                    for (int gemIndex = 0; gemIndex < gemCount; gemIndex++)
                    {
                        GameObject gemIconObj = gemTrans[gemIndex].gameObject;
                        UICommon.SetResSprite(gemIconObj, "gem_icon", RESOURCE_TYPE.RESOURCE_ITEM, gemIdList[gemIndex]);
                        UICommon.SetResFrameSprite(gemIconObj, "gem_frame_icon", RESOURCE_TYPE.RESOURCE_ITEM, gemIdList[gemIndex]);
                    }
                }
            }
        }

        // With a tween, AnimStart slides the rows in. Without one, the scroll view is reset only
        // when a first selection was just made, so plain redraws keep the user's scroll position.
        if (isNeedTween)
        {
            this.StartCoroutine(AnimStart(grid));
        }
        else if (null != mCurData && bFirst)
        {
            ResetScrollView();
        }
    }

    int SortByType(EquipData a, EquipData b)
    {
        // Orders equipment by ascending mType for the left list.
        return a.mType.CompareTo(b.mType);
    }


    /// <summary>
    /// <comment>
    /// 显示装备强化相关信息
    /// </comment>
    /// </summary>
    void ShowPageInfo()
    {
        // Draws the panel for the current tab. Both strengthen types share ShowStrengthenInfo, and
        // types with no case here (such as eClose) draw nothing.
        CultivateButtonInfo buttonInfo = mTypeButtonDic[meCurPage];
        eCultivatePage type = (eCultivatePage)buttonInfo.mType;
        switch(type)
        {
            case eCultivatePage.eStrengthen:
            case eCultivatePage.eJewelryStengthen:
                {
                    //强化
                    ShowStrengthenInfo();
                }
                break;
            case eCultivatePage.eRefine:
                {
                    //精炼
                    ShowEquipRefineInfo();
                }
                break;
            case eCultivatePage.eGem:
                {
                    //宝石
                    ShowSelectEquipGemInfo();
                }
                break;
            case eCultivatePage.eEnchantment:
                {
                    ShowEnchantmentInfo();
                }
                break;
            case eCultivatePage.eAwake:
                {
                    ShowAwakeInfo();
                }
                break;
        }
    }


    void VisibleParentObj()
    {
        // Activates at most one panel root. The strengthen root serves both the equipment and the
        // jewelry strengthen tabs.
        CultivateButtonInfo buttonInfo = mTypeButtonDic[meCurPage];
        eCultivatePage type = (eCultivatePage)buttonInfo.mType;
        mStrengthenParentObj.SetActiveBetter(IsStrengthen());
        mRefineParentObj.SetActiveBetter(type == eCultivatePage.eRefine);
        mGemParentObj.SetActiveBetter(type == eCultivatePage.eGem);
        mEnchantmentObj.SetActiveBetter(type == eCultivatePage.eEnchantment);
        mAwakeParentObj.SetActiveBetter(type == eCultivatePage.eAwake);      
    }

    #region 公共接口

    /// <summary>
    /// <comment>
    /// 设置选中装备的信息
    /// </comment>
    /// </summary>
    void SetSelectEquipData(int ID)
    {
        // Only looks the equipment up by database id. Callers then redraw the list and the panel
        // themselves.
        mCurData = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(ID);
    }


    /// <summary>
    /// <comment>
    /// 显示装备名称等级信息ICON等、
    /// </comment>
    /// </summary>
    /// <param name="parentObj"></param>
    /// <param name="data"></param>
    void SetEquipIcon(GameObject parentObj, EquipData data)
    {
        // The "icon" child is fetched before SetEquipIconByData updates it, then receives
        // awake-star decorations matching mAwakeStar.
        UISprite awakeStarObj = GameCommon.FindComponent<UISprite>(parentObj, "icon");
        UICommon.SetEquipIconByData(parentObj, "icon", data);
        //装备背景框
        UICommon.SetResFrameSpriteWithQuality(parentObj, "frame_icon", data.mQuality);
        if(null != awakeStarObj)
        {
            UICommon.AddAwakeStar(awakeStarObj, data.mAwakeStar);
        }
    }

    void ShowEquipStrengthenName(UILabel label, EquipData data)
    {
        if (label == null)
        {
            return;
        }

        // Outline color and text both come from the strengthen level, so list labels and the panel
        // label look the same.
        label.effectColor = UICommon.GetStrengthenOutlineColorByLevel(data.mStrengthenLevel);
        label.text = UICommon.GetStrengthenNameAndLevelWithColor(data.mStrengthenLevel);
    }

    /// <summary>
    /// <comment>
    /// 获取RGB16进制数                                
    /// </comment>
    /// </summary>   
    string GetStrColorByRGB(int a,int g,int b)
    {
        // Returns a color-tag string that callers prefix to label text. In the strings built
        // below, "[-]" closes the previous NGUI color tag before a new one opens.
        return GameCommon.GetStrColorByRGB(a,g,b);
    }

    #endregion

    #region 界面强化接口

    /// <summary>
    /// <comment>
    /// 当前界面是否为强化类型
    /// </comment>
    /// </summary>
    bool IsStrengthen()
    {
        CultivateButtonInfo buttonInfo = mTypeButtonDic[meCurPage];
        eCultivatePage type = (eCultivatePage)buttonInfo.mType;
        // True for both the equipment strengthen tab and the jewelry strengthen tab. Bag, material
        // and button logic branch on this.
        return type == eCultivatePage.eStrengthen||type == eCultivatePage.eJewelryStengthen;
    }

    void MessageNoWear()
    {
        // Shows the "no equipment worn" message, or the jewelry variant on the jewelry strengthen
        // tab. Handlers use it when mCurData is null.
        string messageStr = GameCommon.Translate("你还未穿戴装备");
        CultivateButtonInfo buttonInfo = mTypeButtonDic[meCurPage];
        eCultivatePage type = (eCultivatePage)buttonInfo.mType;
        if (type == eCultivatePage.eJewelryStengthen)
        {
            messageStr = GameCommon.Translate("你还未穿戴饰品");
        }
        UI.ShowTopMessage(messageStr);
    }

    IEnumerator WaitForSeconds(System.Action callBack, float waitTime)
    {
        // Waits waitTime seconds, then runs callBack if one was given. The effect methods use it
        // to hide one-second effects again.
        yield return new WaitForSeconds(waitTime);
        if (callBack != null)
        {
            callBack();
        }
    }


    #region 装备滚动相关接口

       /// <summary>
       /// State for the staggered slide-in of the equipment list. AnimInit computes the start and
       /// end heights, and AnimRelease clears them on close.
       /// </summary>
       WaitForSeconds mAnimWaitForSeconds = null;
       List<Transform> mAnimTransList = new List<Transform>();
        float mAnimFrom =0.0f;
        float mAnimTo = 0.0f;
        float mAnimSmooth = 0f;
       /// <summary>
       /// 释放资源
       /// </summary>
       void AnimRelease()
       {
           // Clears the cached rows and timing so no list animation state carries over into the
           // next opening.
           mAnimTransList.Clear();
           mAnimWaitForSeconds = null;
           mAnimFrom = 0.0f;
           mAnimTo = 0.0f;
           mAnimSmooth = 0f;
       }

       /// <summary>
       /// Sets a 0.02 s stagger between rows and 0.15 s per slide, moves every row to the start
       /// height at once, then waits 0.1 s before AnimControll starts moving them.
       /// </summary>
       IEnumerator AnimStart(UIGrid grid)
       {
           mAnimWaitForSeconds = new WaitForSeconds(.02f);
           mAnimSmooth = .15f;
           AnimInit(grid);
           yield return new WaitForSeconds(.1f);
           this.StartCoroutine(AnimControll(mAnimTransList,grid));         
       }

       /// <summary>
       /// Derives the heights from the panel clip region, whose w component is the visible height.
       /// Example: clip height 400 centered at y 0, grid at y 150, cell height 100 gives halfPanel
       /// 200, topDifferent 200 + 0 - 150 - 50 = 0, and bottomDifferent -200 - 150 - 50 - 0 = -400,
       /// so rows start at -400.
       /// </summary>
       void AnimInit(UIGrid grid)
       {
           UIPanel panel = NGUITools.FindInParents<UIPanel>(grid.gameObject);

           mAnimTransList = grid.GetChildList();
           float halfHeight = grid.cellHeight/2;
           float localOffSetY = grid.transform.localPosition.y;
           float halfPanelHeight = panel.finalClipRegion.w/2;
           float halfPanelOffSetY = panel.finalClipRegion.y;
     
           float topDifferent = halfPanelHeight+halfPanelOffSetY - localOffSetY - halfHeight;
           float bottomDifferent = -halfPanelHeight + halfPanelOffSetY - localOffSetY - halfHeight - topDifferent;
           float localX = grid.transform.localPosition.x;
           float localZ = grid.transform.localPosition.z;

           mAnimFrom = bottomDifferent;
           // The expression repeats topDifferent and then subtracts it, so mAnimTo is 0. Row i
           // therefore ends at -i * cellHeight, its normal grid position.
           mAnimTo = halfPanelHeight + halfPanelOffSetY - localOffSetY - halfHeight - topDifferent;

           Vector3 locald = new Vector3(localX, bottomDifferent,localZ);

           for (int index = 0; index < mAnimTransList.Count; index++)
           {
               Transform trans = mAnimTransList[index];
               trans.localPosition = locald;
           }
       }

       IEnumerator AnimControll(List<Transform> transList, UIGrid grid)
       {
           // Starts one slide per row, each mAnimWaitForSeconds after the previous, so rows arrive
           // top to bottom.
           int index = 0;
           while (index<transList.Count)
           {               
               yield return mAnimWaitForSeconds;
               this.StartCoroutine(AnimInterpolation(transList[index], mAnimFrom, mAnimTo - (index * grid.cellHeight), mAnimSmooth));
               index++;
           }
       }


       IEnumerator AnimInterpolation(Transform trans, float from, float to, float time)
       {
           // bTime records the start time. passTime / time reaches 1 after time seconds, and
           // Mathf.Lerp clamps its factor, so the last frame lands exactly on the target.
           float passTime = 0;
           float bTime = Time.time - passTime;
           float result = 0;
           float smooth = 0;
           while (passTime < time)
           {
               passTime = Time.time - bTime;
               smooth = passTime / time;
               result = Mathf.Lerp(from, to, smooth);
               // Writes x and z as 0 and moves only y.
               trans.localPosition = new Vector3(0, result, 0);
               // Yielding a plain number resumes the coroutine on the next frame.
               yield return smooth;
           }
       }     

    #endregion


    #region 强化界面相关接口

    /// <summary>
    /// <comment>
    /// 展示强化相关界面
    /// </comment>
    /// </summary>
    void ShowStrengthenInfo()
    {
        // Stops exp-bar animations left from an earlier strengthen before redrawing. Otherwise
        // their later frames would overwrite the values set below.
        if (null != mPreviewAnimCoroutine)
        {
            this.StopCoroutine(mPreviewAnimCoroutine);
            mPreviewAnimCoroutine = null;
        }
        if (null != mNumAnimCorountine)
        {
            this.StopCoroutine(mNumAnimCorountine);
            mNumAnimCorountine = null;
        }

        GameCommon.SetAllLabelText(mStrengthenParentObj, "strengthen_ok_button", GameCommon.Translate("强化"));
        GameCommon.SetAllLabelText(mStrengthenParentObj, "strengthen_auto_button", GameCommon.Translate("自动放入"));

        // mConsumeGrid is cached here, and ShowConsumeDisappearEffect returns early while it is
        // still null.
        mConsumeGrid = GameCommon.FindComponent<UIGrid>(mStrengthenParentObj,"consume_grid");
        mConsumeGrid.gameObject.SetActiveBetter(mCurData != null);

        // The material selection belongs to the previous equipment or tab, so it is discarded
        // whenever the panel is drawn.
        mSelectDataDic.Clear();

        GameObject equipObj = GameCommon.FindObject(mStrengthenParentObj, "item_infos");
        equipObj.SetActiveBetter(mCurData != null);
        if (mCurData != null)
        {
            SetEquipIcon(equipObj, mCurData);

            string nameString = (string)mCurData.mConfigRecord["NAME"];
            UICommon.SetLabelWithQuality(equipObj, "name", nameString, mCurData.mQuality);
            GameCommon.SetUIText(equipObj, "strengthen_exp_text", GameCommon.Translate("经验"));
            // Runs only with a selection, because every step inside dereferences mCurData.
            ShowStrengthenDynamicInfo();
        }
    }

    void ShowStrengthenDynamicInfo()
    {
        // Order: hide leftover effects, then current values, then preview, then bonus rows, then
        // material slots, then button states. The button and guide logic use mSelectDataDic as the
        // earlier steps leave it.
        ShowStrengthenSuccessEffect(false);
        ShowConsumeDisappearEffect(false, null);    
        ShowStrengthenNoPreviewInfo();
        ShowStrengthenPreviewInfo();
        ShowAddAttrInfo();
        //显示强化素材
        ShowAllConsumeItems();
        //强化资源按钮是否选中
        SetStrengthenButtonInfo();
    }

    /// <summary>
    /// <comment>
    /// 显示当前强化等级和经验信息
    /// </comment>
    /// </summary>
    void ShowStrengthenNoPreviewInfo()
    {
        int strengthenIndex = mCurData.mIndex;
        // Shows the cumulative strengthen attribute at the current level and fills the exp bar
        // with the fraction of this level's requirement already earned.
        int curStrengthenLevel = mCurData.mStrengthenLevel;

        string strColor1 = GetStrColorByRGB(200, 175, 220);
        string strColor2 = GetStrColorByRGB(90, 205, 85);
        string strColor3 = string.Format("{0}{1}{2}","[-]",strColor2,"+");
        //强化属性
        int totalLevel = UICommon.TotalStrengthenAttrInfoByLevel(strengthenIndex,curStrengthenLevel);
        string attrInfo = UICommon.GetStrengthenAttrInfoByIndex(strengthenIndex, totalLevel, strColor3);

        GameCommon.SetUIText(mStrengthenParentObj, "attribute_label", strColor1+attrInfo);

        // GetNeedMaxExpByLevel reads the row for the next level, so this is the exp still needed
        // to leave the current level.
        int maxExpByLevel = GetNeedMaxExpByLevel(curStrengthenLevel,mCurData.mQuality);

        UISlider expSlider = GameCommon.FindComponent<UISlider>(mStrengthenParentObj,"strengthen_exp_bar");
        // The float cast avoids integer division. For example, 30 exp of a 120 requirement fills a
        // quarter of the bar.
        expSlider.value = (float)mCurData.mStrengthenExp/maxExpByLevel;
        UILabel strengthenLabel = GameCommon.FindComponent<UILabel>(mStrengthenParentObj, "strengthen_level");
        ShowEquipStrengthenName(strengthenLabel, mCurData);
    }

    /// <summary>
    /// Overlays the preview bar. It is full when the chosen materials would raise the level, and
    /// otherwise filled to the preview exp fraction. Added-level and added-attribute labels appear
    /// only when the level would rise.
    /// </summary>
    void ShowStrengthenPreviewInfo()
    {
        int previewLevel;
        int previewExp;
        GetPreviewStrengthenLevel(mCurData.mStrengthenLevel, mCurData.mStrengthenExp, out previewLevel, out previewExp);
        int addLevel = previewLevel - mCurData.mStrengthenLevel;

        UISlider expSlider = GameCommon.FindComponent<UISlider>(mStrengthenParentObj, "preview_strengthen_exp_bar");
        //预览经验条是否可见
        bool bVisiblePreveiwExpBar = mSelectDataDic != null && mSelectDataDic.Count>0;
        GameCommon.SetUIVisiable(mStrengthenParentObj, "preview_strengthen_exp_bar", bVisiblePreveiwExpBar);
        
  
        //增加属性与等级是否可见
        bool bVisiableAddAcribute = addLevel > 0;
        GameCommon.SetUIVisiable(mStrengthenParentObj, bVisiableAddAcribute, new string[] {"strengthen_increase", "attribute_increase" });

        if (bVisiableAddAcribute)
        {
            GameCommon.SetUIText(mStrengthenParentObj, "strengthen_increase", string.Format(" (+{0})", addLevel));
            int strengthenIndex = mCurData.mIndex;
            int curStrengthenLevel = mCurData.mStrengthenLevel;
            
            // The attribute gain is the difference between cumulative totals at the preview level
            // and at the current level.
            int addAttr = UICommon.TotalStrengthenAttrInfoByLevel(strengthenIndex, previewLevel) - UICommon.TotalStrengthenAttrInfoByLevel(strengthenIndex, curStrengthenLevel);

            GameCommon.SetUIText(mStrengthenParentObj, "attribute_increase", string.Format(" ({0}{1})", addAttr > 0 ? "+" : "-", addAttr));
            expSlider.value = 1;
        }
        else
        {
            int needExp = GetNeedMaxExpByLevel(previewLevel,mCurData.mQuality);
            expSlider.value = (float)previewExp / needExp;
        }
    }

    /// <summary>
    /// Draws the four bonus rows of the current strengthen stage. Column (stage - 1) * 4 + i
    /// selects LEVEL_ and ATTR_NUM_ in the intensify record, so stage 2, row 3 reads LEVEL_7 and
    /// ATTR_NUM_7.
    /// </summary>
    void ShowAddAttrInfo()
    {
        DataTable.DataRecord record = mCurData.mConfigRecord;
        if (record == null)
        {
            return;
        }

        int id = (int)record["INTENSIFY_ID"];
        DataTable.DataRecord attrRecord = DataCenter.mEquipIntensify.GetRecord(id);
        if (attrRecord == null)
        {
            LOG.logError("AddAttribute DataRecord is null >>>" + id);
            return;
        }

        int index = mCurData.mIndex;
        int curStrengthenLevel = mCurData.mStrengthenLevel;
        string strengthName = UICommon.GetStrengthenlNameByLevel(curStrengthenLevel, false);

        int curStage = UICommon.GetStrengthenStage(curStrengthenLevel);

        int previewLevel;
        int previewExp;

        GetPreviewStrengthenLevel(mCurData.mStrengthenLevel, mCurData.mStrengthenExp, out previewLevel, out previewExp);

        for (int i = 1; i < 5; i++)
        {
            int col = (curStage - 1) * 4 + i;
            int activeLevel = (int)attrRecord["LEVEL_" + col];
            int attrValue = (int)attrRecord["ATTR_NUM_" + col];
            // A LEVEL_ value of 0 or less means the stage has no bonus in that row, and the row is
            // hidden.
            bool isNeedTransparentShow = activeLevel <= 0;
            GameCommon.SetUIVisiable(mStrengthenParentObj, "add_attribute_"+i, !isNeedTransparentShow);
            if(isNeedTransparentShow)
            {
                continue;
            }

            string strColor1 = string.Empty;
            string strColor2 = attrValue >= 0 ? "+" : "-";
            // Three states: already active (light text with a green value), reached by the current
            // preview (blue), or still locked (grey).
            if (activeLevel <= curStrengthenLevel)
            {
                strColor1 = GetStrColorByRGB(200, 170, 220);
                strColor2 = string.Format("[-]{0}", GetStrColorByRGB(90, 205, 85) + strColor2);
             }
            else if (activeLevel <= previewLevel)
            {
                strColor1 = GetStrColorByRGB(80, 205, 255);
            }
            else
            {
               strColor1 = GetStrColorByRGB(145, 145, 145);
            }
            // The activation text shows the stage name with i * 5 for row i, independent of the
            // LEVEL_ value.
            string strengthenText = strColor1 + string.Format(GameCommon.Translate("({0}{1}级激活)"), strengthName, i * 5);
            GameCommon.SetUIText(mStrengthenParentObj, "add_attribute_num_" + i, strengthenText);

            //选中的某个属性是否可见
            string attrText = strColor1 + UICommon.GetStrengthenAttrInfoByIndex(index,attrValue,strColor2);
            GameCommon.SetUIText(mStrengthenParentObj, "add_attribute_" +i, attrText);
        }
    }

    /// <summary>
    /// <comment>
    /// 强化素材设置
    /// </comment>
    /// </summary>
    void ShowAllConsumeItems()
    {
        // Fills the five material slots. Plus buttons appear only if something can be added: an
        // unworn piece of the right equipment type not already chosen, or, on the equipment
        // strengthen tab only, any owned strengthen stone.
        CultivateButtonInfo buttonInfo = mTypeButtonDic[meCurPage];
        eCultivatePage type = (eCultivatePage)buttonInfo.mType;
        eEquipType equipType = type == eCultivatePage.eJewelryStengthen ? eEquipType.eJewelry : eEquipType.eEquip;

        bool bCanAddFlag = false;
        foreach (EquipData data in CharacterGameData.Self.mRoleEquipData.mEquipDataList)
        {
            //模型装备未装备上且不在选择消耗列表的无资源ID加号激活
            if (data.mUseSlot == 0
                && data.IsThisType(equipType)
                && !IsConsumeDataContainEquipData(data.mID))
            {
                bCanAddFlag = true;
                break;
            }
        }
        if (type == eCultivatePage.eStrengthen && !bCanAddFlag)
        {
            List<int> strengthenList = UICommon.GetStrengthenStoneIndexList();
            for (int index = 0; index < strengthenList.Count; index++)
            {
                if (UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_ITEM, strengthenList[index], 1, false))
                {
                    bCanAddFlag = true;
                    break;
                }
            }
        }

        // Slots are numbered 1 to 5 in their "POS" data, matching the mSelectDataDic keys from
        // GetStrengthenConsumeEmptyPos.
        int maxCount = 5;
        mConsumeGrid.MaxCount = maxCount;

        List<Transform> objGrids = mConsumeGrid.GetChildList();
        for (int index = 0; index < maxCount; index++)
        {
            GameObject resObj = objGrids[index].gameObject;          

            GameCommon.SetUIVisiable(resObj, "consume_item_icon_button", false);
            GameCommon.SetUIVisiable(resObj, "add_consume_flag_button", bCanAddFlag);
            int pos = index + 1;
            GameCommon.GetButtonData(resObj, "consume_item_icon_button").set("POS", pos);

        }

        // Filled slots show the material and hide the plus button. kv.Key - 1 converts the 1-based
        // slot key to a child index.
        foreach (KeyValuePair<int, ResourceData> kv in mSelectDataDic)
        {
            GameObject resObj = objGrids[kv.Key - 1].gameObject;

            GameCommon.SetUIVisiable(resObj, "consume_item_icon_button", true);
            GameCommon.SetUIVisiable(resObj, "add_consume_flag_button", false);

            int quality = UICommon.GetResourceQuality(kv.Value.meType, kv.Value.mIndex);
            UICommon.SetResSprite(resObj, "consume_item_icon", kv.Value.meType, kv.Value.mIndex);

            UICommon.SetResFrameSprite(resObj, "frame_icon", kv.Value.meType, kv.Value.mIndex);
            GameCommon.SetAllLabelText(resObj, "quality", UICommon.GetResourceQualityNameAndColor(quality));
        }
        // bNeedTrans is true only when nothing could be auto-added and nothing is selected. The
        // acquisition guide on the first slot then uses it, and the guide callback reopens this
        // window on the same tab and equipment, or closes it.
        bool bNeedTrans = !AutoAddConsumeDataForStrengthen(false) && (mSelectDataDic == null || mSelectDataDic.Count == 0);
        var tempObj = objGrids[0].gameObject;
        // Copied into locals so the callback uses the tab and equipment current at draw time
        // rather than whatever the fields hold when it fires.
        int page = meCurPage;
        int selectEquipID = mCurData.mID;
        GainWayGuide.ShowGainWayGuide(eGainWayGiudeIndex.eCultivateStrengthen, 6, 0, bNeedTrans, tempObj, tempObj, (bBack) =>
        {
            if (bBack)
            {
                UICommon.OpenWindowByName("RoleCultivateWindow", new object[] { page, selectEquipID });
            }
            else
            {
                Close();
            }
        });
    }

    /// <summary>
    /// <comment>
    /// 设置强化资源按钮信息
    /// </comment>
    /// </summary>
    void SetStrengthenButtonInfo()
    {
        GameObject buttonObj = GameCommon.FindObject(mStrengthenParentObj, "strengthen_ok_button");
        if (buttonObj != null)
        {
            // The strengthen button is enabled only when at least one material is selected. The
            // auto button asks AutoAddConsumeDataForStrengthen(false) as a dry run, so no slots
            // change.
            bool enabled = mSelectDataDic != null && mSelectDataDic.Count != 0;
            eButtonLabelOutlineColor colorType = enabled ? eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eGray;
            UICommon.SetButtonInfo(buttonObj, colorType, enabled);
            GameCommon.SetUIVisiable(buttonObj, "effect", enabled);
        }

        buttonObj = GameCommon.FindObject(mStrengthenParentObj, "strengthen_auto_button");
        if (buttonObj != null)
        {
            bool enabled = AutoAddConsumeDataForStrengthen(false);
            eButtonLabelOutlineColor colorType = enabled && mCurData != null ? eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eGray;
            UICommon.SetButtonInfo(buttonObj, colorType, enabled);
        }
    }



    int GetNeedMaxExpByLevel(int curLevel, int quality)
    {
        // Reads the row for curLevel + 1 in the column "EXP_" plus the quality enum's name, which
        // is the exp needed to go from curLevel to curLevel + 1.
        int maxExp = 0;
        string field1 = "EXP_"+((QUALITY_TYPE)quality).ToString();
        maxExp = (int)DataCenter.mEquipExpConfig.GetData(curLevel+1, field1);
        return maxExp;
    }

    void GetPreviewStrengthenLevel(int curLevel, int curExp,out int previewLelvel,out int previewExp )
    {
        // Sums the exp the selected materials give. Equipment gives its base EXP plus its stored
        // exp plus every requirement it already passed: rows 1 to its level cover levels 0 to
        // level - 1. Stones give their item VALUE.
        int totalExp= 0;
        foreach (ResourceData data in mSelectDataDic.Values)
        {
            RESOURCE_TYPE type = data.meType;
            if (type == RESOURCE_TYPE.RESOURCE_EQUIP)
            {
                EquipData equipData = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(data.mDBID);
                if (equipData != null)
                {
                    totalExp +=(int)equipData.mConfigRecord["EXP"];
                    totalExp +=equipData.mStrengthenExp;
                    string field1 = "EXP_" + ((QUALITY_TYPE)equipData.mQuality).ToString();
                    
                    for (int i = 1; i <= equipData.mStrengthenLevel; i++)
                    {
                        totalExp += (int)DataCenter.mEquipExpConfig.GetData(i, field1) ;
                    }      
                }
                else
                {
                    LOG.logError("EquipData is null DBID >>> " + data.mDBID);
                }
            }
            else if (type == RESOURCE_TYPE.RESOURCE_ITEM)
            {
                DataTable.DataRecord record = DataCenter.mItemConfig.GetRecord(data.mIndex);
                if (record != null)
                {
                    totalExp += (int)record["VALUE"];
                }
                else
                {
                    LOG.logError("ItemConfig  DataRecord is null >>> " + data.mIndex);
                }
            }
        }

        // Levels up while the pooled exp covers the next requirement. Example: level 2, current
        // 30, materials 200, need 100 gives level 3 with 130 left; if the next need is 150 the
        // loop stops, so the preview is level 3 with 130 exp.
        int needExp = 0;
        while (curLevel < mCurData.mMaxStrengthenLevel &&
            HaveEnoughExp(curExp + totalExp, curLevel, out needExp))
        {
            totalExp = curExp + totalExp - needExp;
            ++curLevel;
            curExp = 0;
            // On reaching the maximum level all leftover exp is dropped, so the preview bar is
            // empty at the cap.
            if (curLevel >= mCurData.mMaxStrengthenLevel)
            {
                curLevel = mCurData.mMaxStrengthenLevel;
                curExp = 0;
                totalExp = 0;
            }
        }
        previewLelvel = curLevel;
        previewExp = curExp + totalExp;
    }

    bool HaveEnoughExp(int totalExp, int curLevel, out int needExp)
    {
        // A requirement of 0 or less, as for a missing config row, counts as not enough, which
        // stops the level-up loop.
        needExp = GetNeedMaxExpByLevel(curLevel, mCurData.mQuality);
        return needExp > 0 && totalExp >= needExp;
    }

    /// <summary>
    /// <comment>
    /// 经验条前进预览动图
    /// </comment>
    /// </summary>
    /// <param name="addLevel">增加几个满级</param>
    IEnumerator PreviewAnim(int addLevel, UISlider expBar, float percent)
    {     
        // Animates the bar over 0.3 s per full bar. Example: starting at 0.5 with addLevel 2 and a
        // final 0.4, it fills to 1 in 0.15 s, runs one full pass of 0.3 s, then rises to 0.4 in
        // 0.12 s. Without a level-up it moves straight from the current value in (percent - value)
        // * 0.3 s, and a non-positive time leaves the bar unchanged.
        float singleFullTime = .3f;      
        float time1 = (percent - expBar.value) * singleFullTime;
        float time2 = singleFullTime;
        float time3 =  percent * singleFullTime;
        float time4 =  (1 - expBar.value) * singleFullTime;
        WaitForSeconds wfs1 = new WaitForSeconds(time1);
        WaitForSeconds wfs2 = new WaitForSeconds(time2);
        WaitForSeconds wfs3 = new WaitForSeconds(time3);
        WaitForSeconds wfs4 = new WaitForSeconds(time4);
        if (addLevel < 1)
        {
            mNumAnimCorountine = NumberAnim(time1, expBar.value, percent,
                (x) => { expBar.value = x; });
            this.StartCoroutine(mNumAnimCorountine);
            yield return wfs1;
        }
        else
        {
            mNumAnimCorountine = NumberAnim(time4, expBar.value, 1,
                (x) => { expBar.value = x; });
            this.StartCoroutine(mNumAnimCorountine);
            yield return wfs4;

            // Lerp ends exactly on 1, so the equality check is reliable. The bar is reset to 0
            // before the next pass.
            if (expBar.value == 1)
            {
                expBar.value = 0;
            }
            for (int i = 1; i <= addLevel - 1; i++)
            {
                mNumAnimCorountine = NumberAnim(time2, 0, 1,
                    (x) => { expBar.value = x; });
                this.StartCoroutine(mNumAnimCorountine);
                yield return wfs2;
                if (expBar.value == 1)
                {
                    expBar.value = 0;
                }
            }
            mNumAnimCorountine = NumberAnim(time3, 0, percent,
                (x) => { expBar.value = x; });
            this.StartCoroutine(mNumAnimCorountine);
            yield return wfs3;
        }
    }

    /// <summary>
    /// <comment>
    /// 数字动画
    /// </comment>
    /// </summary>        
    IEnumerator NumberAnim(float time, float from, float to, System.Action<float> callBack)
    {
        // Same timing scheme as AnimInterpolation, but every interpolated value is handed to
        // callBack instead of a transform.
        float passTime = 0;
        float bTime = Time.time - passTime;
        float result = 0;
        float smooth = 0;
        while (passTime < time)
        {
            passTime = Time.time - bTime;
            smooth = passTime / time;
            result = Mathf.Lerp(from, to, smooth);
            callBack(result);
            yield return smooth;
        }
    }

    void AddConsumeDataForStrengthen()
    {
        // Moves bag selections into the lowest free slots in list order. Picks beyond the fifth
        // slot find no position and are dropped.
        foreach (ResourceData data in mBagTempSelectedList)
        {
            int pos = GetStrengthenConsumeEmptyPos();
            if (pos > 0)
            {
                mSelectDataDic.Add(pos, data); 
            }
          
        }
    }

    /// <summary>
    /// <comment>
    /// 强化界面获取空的消耗列表位置
    /// </comment>
    /// 返回0说明位置都被填充
    /// </summary>
    int GetStrengthenConsumeEmptyPos()
    {
        // Returns the lowest free slot key from 1 to 5, or 0 when all are used. With keys {1, 2,
        // 4} taken it returns 3.
        for (int index = 1; index < 6; index++)
        {
            if (!mSelectDataDic.ContainsKey(index))
            {
                return index;
            }
        }
        return 0;
    }

    /// <summary>
    /// <comment>
    /// 装备强化界面添加消耗材料
    /// </comment>
    /// </summary>
    /// <param name="data">选中数据</param>
    void AddConsumeDataForStrengthen(ResourceData data)
    {
        // Adds one material to the lowest free slot and does nothing when all five are full.
        int pos = GetStrengthenConsumeEmptyPos();
        if (pos > 0)
        {
            mSelectDataDic.Add(pos, data);
        }
    }

    /// <summary>
    /// <comment>
    /// 装备强化材料按钮
    /// </comment>
    /// </summary>
    bool AutoAddConsumeDataForStrengthen(bool bNeedAdd)
    {
        // With bNeedAdd false it only reports whether anything could be added. Free slots are 5
        // minus the current count, and autoNum counts candidates from 1. Example: 3 slots used
        // means 2 free, so after two candidates autoNum is 3 and the loop stops.
        int autoCount = mSelectDataDic.Count;
        bool bHaveAdd = false;
        int autoNum = 1;

        CultivateButtonInfo buttonInfo = mTypeButtonDic[meCurPage];
        eCultivatePage type = (eCultivatePage)buttonInfo.mType;

        foreach (EquipData data in CharacterGameData.Self.mRoleEquipData.mEquipDataList)
        {
            if (autoNum > 5 - autoCount)
            {
                break;
            }
            //自身跳过。 
            if (data == mCurData)
            {
                // Skips the equipment being strengthened, anything above quality 3, worn items,
                // items of the other equipment kind and items already in a slot.
                continue;
            }

            //不绿色品质以下不自动添加素材
            if (data.mQuality > 3)
            {
                continue;
            }

            if (data.mUseSlot != 0)
            {
                continue;
            }

            if (type == eCultivatePage.eJewelryStengthen && !data.IsThisType(eEquipType.eJewelry))
            {
                continue;
            }

            if (type == eCultivatePage.eStrengthen && !data.IsThisType(eEquipType.eEquip))
            {
                continue;
            }

            if (IsConsumeDataContainEquipData(data.mID))
            {
                continue;
            }

            if (bNeedAdd)
            {
                AddConsumeDataForStrengthen(new ResourceData { mDBID = data.mID, mIndex = data.mIndex, meType = RESOURCE_TYPE.RESOURCE_EQUIP, mNum = 1 });
            }
            bHaveAdd = true;
            autoNum++;
        }

        // Stones are only auto-added on the equipment strengthen tab. The free-slot count is read
        // again because in add mode the equipment pass has already filled slots.
        if (type == eCultivatePage.eStrengthen)
        {
            autoCount = mSelectDataDic.Count;
            autoNum = 1;
            List<int> strengthenList = UICommon.GetStrengthenStoneIndexList();
            for (int index = 0; index < strengthenList.Count; index++)
            {
                if (autoNum > 5 - autoCount)
                {
                    break;
                }
                int id = strengthenList[index];

                ItemData itemData = CharacterGameData.Self.mRoleItemData.GetItemDataByID(id);
                if (itemData == null)
                {
                    continue;
                }

                int hasItemNum = itemData.mNum;
                foreach (ResourceData data in mSelectDataDic.Values)
                {
                    if (data.meType == RESOURCE_TYPE.RESOURCE_ITEM && data.mIndex == itemData.mIndex)
                    {
                        // Subtracts stones of this index already in slots, so the same stones are
                        // not offered twice. Each added stone fills a slot with mNum 1.
                        hasItemNum -= data.mNum;
                    }
                }

                for (int itemIndex = 0; itemIndex < hasItemNum; itemIndex++)
                {
                    if (autoNum > 5 - autoCount)
                    {
                        break;
                    }
                    if (bNeedAdd)
                    {
                        AddConsumeDataForStrengthen(new ResourceData { mIndex = itemData.mIndex, meType = RESOURCE_TYPE.RESOURCE_ITEM, mNum = 1 });
                    }
                    bHaveAdd = true;
                    autoNum++;
                }
            }
        }
        return bHaveAdd;
    }

    void ShowStrengthenSuccessEffect(bool visible)
    {
        // Toggles the strengthen success effect under the strengthen panel.
        GameCommon.SetUIVisiable(mStrengthenParentObj, visible, new string[] { "strengthen_success_effect" });
    }

    void ShowConsumeDisappearEffect(bool visible, Dictionary<int, ResourceData> temp)
    {
        // When showing, only the slots listed in temp get the effect, and keys beyond the grid's
        // children are skipped. When hiding, every slot's effect is cleared.
        if (mConsumeGrid == null)
        {
            return;
        }

        List<Transform> objGrids = mConsumeGrid.GetChildList();
        if (visible)
        {
            foreach (KeyValuePair<int, ResourceData> kv in temp)
            {
                if (kv.Key > objGrids.Count)
                {
                    continue;
                }
                GameObject resObj = objGrids[kv.Key - 1].gameObject;
                GameCommon.SetUIVisiable(resObj, "disappear_effect", visible);
            }
        }
        else
        {
            foreach (Transform trans in objGrids)
            {
                GameCommon.SetUIVisiable(trans.gameObject, "disappear_effect", visible);
            }
        }
    }

    bool IsConsumeDataContainEquipData(int ID)
    {
        // Matches selections by mDBID, which only equipment entries set from an equipment id.
        foreach (ResourceData data in mSelectDataDic.Values)
        {
            if (data.mDBID == ID)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    /// <summary>
    /// <comment>
    /// 装备强化成功回调
    /// </comment>
    /// </summary>
    /// <param name="param"></param>
    public void StrengthenOKResult(object param)
    {
        // The stored level and exp are updated before the open check, so the cached equipment
        // stays current even when the result arrives after the window closed. addLevel is computed
        // before the overwrite.
        Logic.tEvent evt = param as Logic.tEvent;

        int dbid = (int)evt.get("DBID");
        int curLevel = (int)evt.get("LEVEL");
        int curExp = (int)evt.get("EXP");

        EquipData data = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(dbid);
        int addLevel = curLevel - data.mStrengthenLevel;
        data.mStrengthenLevel = curLevel;
        data.mStrengthenExp = curExp;


        //不是打开状态
        if (!IsOpen())
        {
            return;
        }

        mCurData = data;
        int maxExp = GetNeedMaxExpByLevel(curLevel, mCurData.mQuality);

        UISlider expBar = GameCommon.FindComponent<UISlider>(mStrengthenParentObj, "strengthen_exp_bar");
        // Target fill is the new exp against the requirement of the new level.
        float percent = (float)mCurData.mStrengthenExp / maxExp;
 
        mPreviewAnimCoroutine = PreviewAnim(addLevel, expBar, percent);
        // StartCoroutine runs PreviewAnim up to its first yield immediately, so it captures the
        // old bar value before ShowStrengthenDynamicInfo below sets the new one. Its later frames
        // then overwrite the bar until the animation ends.
        this.StartCoroutine(mPreviewAnimCoroutine);

        //深拷贝一份
        Dictionary<int, ResourceData> selectDataCopy = new Dictionary<int, ResourceData>();
        foreach (KeyValuePair<int, ResourceData> kv in mSelectDataDic)
        {
            selectDataCopy.Add(kv.Key, kv.Value);
        }
        mSelectDataDic.Clear();

        if (addLevel > 0)
        {
            // The list shows the strengthen level, so it is redrawn only when the level changed.
            ShowEquipList(false);
        }
        ShowNewIcon();
        ShowStrengthenDynamicInfo();
        ShowStrengthenSuccessEffect(true);
        // Must come after ShowStrengthenDynamicInfo, which hides every disappear effect first.
        ShowConsumeDisappearEffect(true, selectDataCopy);

        // The sound id is read from GlobalConfig under "EquipIntensify".
        int effectID = (int)DataCenter.mGlobalConfig.GetData("EquipIntensify", "VALUE");
        Sound.PlayAudioInMainCamera(effectID, "_EquipIntensify", 0, true);
    }

    #endregion

    #region 界面精炼接口

    /// <summary>
    /// <comment>
    /// 显示装备精炼界面
    /// </comment>
    /// </summary>
    void ShowEquipRefineInfo()
    {
        // Shows the refine panel. Effects are hidden first, and details are drawn only when
        // equipment is selected.
        GameCommon.SetAllLabelText(mRefineParentObj, "refine_ok_button", GameCommon.Translate("精炼"));
        GameCommon.SetUIVisiable(mRefineParentObj, mCurData != null,
            new string[] { "item_infos", "refine_cost_grid", "refine_success_rate_text" });

        ShowRefineSuccessEffect(false);
        ShowRefineFailEffect(false);
        ShowRefineCostEffect(false);
        if (mCurData != null)
        {
            ShowBaseInfoWithRefine();
            ShowChangeInfoWhenRefineLevelUp();
        }
    }


    void ShowBaseInfoWithRefine()
    {
        // Sets the equipment icon and the success-rate caption, which do not change when the
        // refine level rises.
        GameObject equipObj = GameCommon.FindObject(mRefineParentObj, "item_infos");
        SetEquipIcon(equipObj, mCurData);
        GameCommon.SetUIText(mRefineParentObj, "refine_success_rate_text", GameCommon.Translate("成功率:"));
    }
   
    /// <summary>
    /// <comment>
    /// 装备精炼等级上升需要改变的信息
    /// </comment>
    /// </summary>
    void ShowChangeInfoWhenRefineLevelUp()
    {
        // Redraws everything that depends on the refine level. The preview level is the current
        // level plus one, capped at the maximum: with maximum 10 and current 10, the preview stays
        // 10.
        GameObject equipObj = GameCommon.FindObject(mRefineParentObj, "item_infos");

        //当前精炼等级
        int curRefineLevel = mCurData.mRefineLevel;
        //预览精炼等级与装备精炼最大等级比较
        int previewRefineLevel = System.Math.Min(GetMaxRefineLevel(), curRefineLevel + 1);
        string curName = (string)mCurData.mConfigRecord["NAME"];
        string curStrColor = curName + string.Format(" +{0}", curRefineLevel);
        UICommon.SetLabelWithQuality(equipObj, "name", curStrColor, mCurData.mQuality);
        string previewStrColor = curName + string.Format(" +{0}", previewRefineLevel);
        UICommon.SetLabelWithQuality(equipObj, "preview_name", previewStrColor, mCurData.mQuality);

        //基本属性
        int equipIndex = mCurData.mIndex;
        int totalAttr = UICommon.TotalRefineAttrInfoByLevel(equipIndex, curRefineLevel);
        string strColor3 = string.Format("[-]{0}", GetStrColorByRGB(90, 205, 85) + (totalAttr >= 0 ? "+" : "-"));
        string attrInfo = GetStrColorByRGB(200,175,220) + UICommon.GetRefineAttrInfoByIndex(equipIndex, totalAttr, strColor3);
        GameCommon.SetUIText(mRefineParentObj, "attribute_text", attrInfo);

        int previewAttrNum = UICommon.TotalRefineAttrInfoByLevel(equipIndex, previewRefineLevel);
        // A percentage suffix is copied from the current attribute text, so the preview number
        // uses the same unit.
        bool bEndsWith = attrInfo.EndsWith("%");
        GameCommon.SetUIText(mRefineParentObj, "preview_attr_num", string.Format("+{0}{1}", previewAttrNum, bEndsWith ? "%" : string.Empty));

        //成功率
        DataTable.DataRecord record = DataCenter.mEquipRefineLevel.GetRecord(previewRefineLevel);
        if (record == null)
        {
            LOG.logError("EquipRefineLevel DataRecord is null >>> " + previewRefineLevel);
            return;
        }
        int successRate = (int)record["RATE"];
        GameCommon.SetUIText(mRefineParentObj, "refine_success_rate", successRate + "%");
        ShowCostItemInfo(record);
    }

    /// <summary>
    /// Redraws refine costs and the confirm button state, and does nothing outside the refine tab.
    /// With a null record it looks up the record for the preview level itself.
    /// </summary>
    public void ShowCostItemInfo(DataTable.DataRecord record)
    {
        //精炼
        if (mTypeButtonDic[meCurPage].mType != (int)eCultivatePage.eRefine)
        {
            return;
        }

        int curRefineLevel = mCurData.mRefineLevel;
        int previewRefineLevel = System.Math.Min(GetMaxRefineLevel(), curRefineLevel + 1);
        //显示消耗物资
        if (record == null)
        {
            record = DataCenter.mEquipRefineLevel.GetRecord(previewRefineLevel);
        }
        if(record == null)
        {
            LOG.logError("EquipRefineLevel DataRecord is null >>> " + previewRefineLevel);
            return;
        }
        
        //消耗物资是否足够
        bool bEnoughResource = true;
        string rightColor = GetStrColorByRGB(255, 210, 60); ;
        string wrongColor = GetStrColorByRGB(240, 30, 50);

        List<int> resTypeIndexList = new List<int>();
        // Collects the RES_TYPE_1 to RES_TYPE_9 columns that hold a resource, and only the first
        // four are shown. Example: columns 2, 5 and 6 set gives three cost cells reading RES_*_2,
        // RES_*_5 and RES_*_6.
        for (int index = 1; index < 10; index++)
        {
            if ((int)record["RES_TYPE_" + index] != (int)RESOURCE_TYPE.RESOURCE_NONE)
            {
                resTypeIndexList.Add(index);
            }
        }
        int count = System.Math.Min(4, resTypeIndexList.Count);
        UIGrid grid = GameCommon.FindComponent<UIGrid>(mRefineParentObj, "refine_cost_grid");
        grid.MaxCount = count;
        List<Transform> trans = grid.GetChildList();
        for (int index = 0; index < count; index++)
        {
            GameObject costItem = trans[index].gameObject;
            string tableIndex = resTypeIndexList[index].ToString();
            int resType = (int)record["RES_TYPE_" + tableIndex];
            int needNum = (int)record["RES_NUM_" + tableIndex];
            int resIndex = (int)record["RES_ID_" + tableIndex];
            int curNum = UICommon.GetResourceLastCount((RESOURCE_TYPE)resType, resIndex);
            bool bIsEnough = curNum >= needNum;
            //添加物资引导
            var guideType = (eGainWayGiudeIndex)(index + (int)eGainWayGiudeIndex.eCultivateRefineStart);
            var tempObj = costItem;
            int page = meCurPage;
            int selectEquipID = mCurData.mID;
            GainWayGuide.ShowGainWayGuide(guideType, resType, resIndex, !bIsEnough, tempObj, tempObj, (bBack) =>
            {
                if (bBack)
                {
                    UICommon.OpenWindowByName("RoleCultivateWindow", new object[] { page, selectEquipID });
                }
                else
                {
                    Close();
                }
            });


            UICommon.SetResSprite(costItem, "icon", resType, resIndex);

            NiceData smallTipsData = GameCommon.GetButtonData(costItem, "small_tips_button");
            smallTipsData.set("INDEX", resIndex);
            smallTipsData.set("TYPE", resType);

            UICommon.SetResFrameSprite(costItem, "frame_icon", resType, resIndex, needNum);
            GameCommon.SetUIVisiable(costItem, "num", needNum > 0);
            if (needNum > 0)
            {
                if (!bIsEnough)
                {
                    bEnoughResource = false;
                }
                string numStr = needNum.ToString();
                // Gold shows only the needed amount. Other resources show "owned/needed", colored
                // by whether enough is owned.
                if (resType != (int)RESOURCE_TYPE.RESOURCE_GOLD)
                {
                    numStr = string.Format("{0}/{1}", curNum, needNum);
                }
                GameCommon.SetUIText(costItem, "num", (bIsEnough ? rightColor : wrongColor) + numStr);
            }
        }

        //精炼等级达到装备最大精炼等级
        bool bReachMaxLevel = curRefineLevel < GetMaxRefineLevel();

        GameObject okObj = GameCommon.FindObject(mRefineParentObj, "refine_ok_button");
        GameCommon.GetButtonData(okObj).set("ENOUGH", bEnoughResource);
        GameCommon.GetButtonData(okObj).set("NO_AMX", bReachMaxLevel);

        // The button is yellow only when resources suffice and the cap is not reached. Otherwise
        // it is grey, but it still receives clicks so the handler can explain.
        bool bIsYellow = bEnoughResource && bReachMaxLevel;
        eButtonLabelOutlineColor colour = bIsYellow ? eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eGray;
        UICommon.SetButtonInfo(GetSub("refine_ok_button"), colour);
    }

    /// <summary>
    /// <comment>
    /// 获取装备精炼最大等级
    /// </comment>
    /// </summary>   
    int GetMaxRefineLevel()
    {
        return CharacterGameData.Self.mRoleEquipData.GetMaxRefineLevel();
    }

    void ShowRefineSuccessEffect(bool visible)
    {
        // Shows the success effect and hides it again one second later. The refine cost and fail
        // effects below follow the same pattern.
        GameObject effecObj = GameCommon.FindObject(mRefineParentObj, "refine_success_effect");
        if (effecObj != null)
        {
            effecObj.SetActiveBetter(visible);
        }
        if (visible)
        {
            this.StartCoroutine(WaitForSeconds(() =>
            {
                if (effecObj != null)
                {
                    effecObj.SetActiveBetter(false);
                }

            }, 1.0f));
        }
    }

    void ShowRefineCostEffect(bool visible)
    {
        GameObject effecObj = GameCommon.FindObject(mRefineParentObj, "refine_cost_effect");
        if (effecObj != null)
        {
            effecObj.SetActiveBetter(visible);
        }
        if (visible)
        {
            this.StartCoroutine(WaitForSeconds(() =>
            {
                if (effecObj != null)
                {
                    effecObj.SetActiveBetter(false);
                }

            }, 1.0f));
        }
    }

    void ShowRefineFailEffect(bool visible)
    {
        GameObject effecObj = GameCommon.FindObject(mRefineParentObj, "refine_fail_effect");
        if (effecObj != null)
        {
            effecObj.SetActiveBetter(visible);
        }
        if (visible)
        {
            this.StartCoroutine(WaitForSeconds(() =>
            {
                if (effecObj != null)
                {
                    effecObj.SetActiveBetter(false);
                }

            }, 1.0f));
        }
    }

    /// <summary>
    /// <comment>
    /// 装备精炼结果
    /// </comment>
    /// </summary>
    /// <param name="param"></param>
    public void RefineOKResult(object param)
    {
        // A success raises the cached refine level by one before the open check, so the data stays
        // current if the window has closed. A failure only redraws cost counts and plays the fail
        // effect.
        Logic.tEvent evt = param as Logic.tEvent;

        bool bSuccess = (bool)evt.get("SUCCESS");
        if (bSuccess)
        {
            int dbid = (int)evt.get("DBID");
            EquipData data = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(dbid);
            data.mRefineLevel++;
            //不是打开状态
            if (!IsOpen())
            {
                return;
            }

            mCurData = data;

            ShowEquipList(false);
            //刷新信息
            ShowNewIcon();
            ShowChangeInfoWhenRefineLevelUp();

            ShowRefineSuccessEffect(true);
            ShowRefineCostEffect(true);
        }
        else
        {
            if (!IsOpen())
            {
                return;
            }

            ShowCostItemInfo(null);
            ShowRefineFailEffect(true);
        }


        // Plays the success or failure sound, with the id read from GlobalConfig under the
        // matching key.
        string keyStr = bSuccess ? "EquipForgeSuccess" : "EquipForgeFail";
        int effectID = (int)DataCenter.mGlobalConfig.GetData(keyStr, "VALUE");
        Sound.PlayAudioInMainCamera(effectID, string.Format("_{0}",keyStr), 0, true);
    }
    #endregion

    #region 宝石镶嵌接口

    /// <summary>
    /// <comment>
    /// 显示装备宝石相关界面
    /// </comment>
    /// </summary>
    void ShowSelectEquipGemInfo()
    {
        // Shows sockets only when equipment is selected. The forge-point display is always
        // refreshed.
        GameCommon.SetUIVisiable(mGemParentObj, mCurData != null, new string[] { "item_infos" });
        if (mCurData != null)
        {
            UICommon.SetEquipIconByData(mGemParentObj, "equip_icon", mCurData);
            SetGemInfo();
            ShowFillEffect(false);
        }

        //分解宝石
        GameCommon.SetUIText(mGemParentObj, "gem_descompose_text", GameCommon.Translate("宝石锻造值"));
        UICommon.SetResSprite(mGemParentObj, "forge_point_icon", RESOURCE_TYPE.RESOURCE_GEM_FORGE_POINT, 0);
        SetForgePoint();
    }

    /// <summary>
    /// Draws one cell per socket of mCurData. Non-zero entries are inset gem ids, with info,
    /// upgrade and tip data. Zero entries are empty sockets whose plus button appears only if the
    /// player owns any gem.
    /// </summary>
    void SetGemInfo()
    {
        string lightColor = GetStrColorByRGB(200, 175, 220);
        string lightColor2 = GetStrColorByRGB(90, 205, 85);
        string darkColor = GetStrColorByRGB(110, 90, 120);

        bool bTrans = false;
        int guideIndex = 0;
        // The first gem-type item in config iteration order serves as the resource shown by the
        // acquisition guide on empty sockets.
        foreach (DataTable.DataRecord rocord in DataCenter.mItemConfig.GetAllRecord().Values)
        {
            if((int)rocord["TYPE"] == (int)ITEM_TYPE.ITEM_TYPE_GEM)
            {
                guideIndex = (int)rocord["ID"];
                break;
            }
        }
        
        bool bHaveGemData = CharacterGameData.Self.mRoleItemData.GetGemData().Count > 0;

        int count = mCurData.mGemIDlist.Count;
        UIGrid gridObj = GameCommon.FindComponent<UIGrid>(mGemParentObj, "gem_icon_grid");
        gridObj.MaxCount = count;
        List<Transform> trans = gridObj.GetChildList();
        for (int index = 0; index < count; index++)
        {
            GameObject gemObj = trans[index].gameObject;
            int gemIndex = mCurData.mGemIDlist[index];
            
            bool bOpen = gemIndex > 0;
            
            //增加宝石按钮
            GameObject addObj = GameCommon.FindObject(gemObj, "add_gem_flag_button");
            //宝石图标按钮
            GameObject iconObj = GameCommon.FindObject(gemObj, "gem_icon_button");     
            addObj.SetActiveBetter(!bOpen && bHaveGemData);
            iconObj.SetActiveBetter(bOpen);

            //宝石升级按钮
            GameObject buttonObj = GameCommon.FindObject(gemObj, "gem_can_upgrade_button");
            buttonObj.SetActiveBetter(false);

            var guideType = (eGainWayGiudeIndex)(index + (int)eGainWayGiudeIndex.eCultivateGemStart);
            if (bOpen)
            {   
                //宝石信息              
                UICommon.SetResSprite(gemObj, "gem_icon", RESOURCE_TYPE.RESOURCE_ITEM, gemIndex);
                UICommon.SetResName(gemObj, "name", RESOURCE_TYPE.RESOURCE_ITEM, gemIndex);

                //宝石等级                    
                DataTable.DataRecord record = DataCenter.mGemConfig.GetRecord(gemIndex);
                if (record == null)
                {
                    LOG.logError("GemConfig DataRecord is null >>> " + gemIndex);
                    continue;
                }

                //宝石等级
                int gemLevel = (int)record["LEVEL"];
                //宝石类型
                int gemType = (int)record["COLOR"];

                //可升级按钮
                bool bIsMaxGemLevel = gemLevel == GetMaxGemLevel(gemType);


                int needFarmPoint = (int)record["UPGRATE"];
                int curForgePoint = CharacterGameData.Self.mRoleBaseData.mForgePoint;
                // The upgrade shortcut appears only below the maximum level and when current forge
                // points cover the record's UPGRATE cost.
                bool bCanUpgrate = curForgePoint >= needFarmPoint;

                buttonObj.SetActiveBetter(!bIsMaxGemLevel && bCanUpgrate);
                if (!bIsMaxGemLevel && bCanUpgrate)
                {
                    GameCommon.GetButtonData(buttonObj).set("ID", gemIndex);
                    // Sockets are passed on 1-based, matching the "SLOT" values in the inset and
                    // unload requests.
                    GameCommon.GetButtonData(buttonObj).set("POS", index + 1);
                }

                int attrType = (int)record["ATTR_TYPE"];
                int attrNum = (int)record["ATTR_NUM"];
                //显示属性
                string strColor3 = string.Format("[-]{0}", lightColor2);
                GameCommon.SetUIText(gemObj, "attr_text", lightColor + UICommon.GetAttrTextByTypeAndNum(attrType, attrNum, strColor3));
                GameCommon.GetButtonData(iconObj).set("ID", gemIndex);
                GameCommon.GetButtonData(iconObj).set("POS", index + 1);

                GainWayGuide.ShowGainWayGuide(guideType);
            }
            else
            {
                if (bHaveGemData)
                {
                    GameCommon.GetButtonData(addObj).set("POS", index + 1);
                }

                //增加宝石信息
                GameCommon.SetUIText(gemObj, "attr_text", darkColor + GameCommon.Translate("点击镶嵌"));
                UILabel nameLabel = GameCommon.FindComponent<UILabel>(gemObj, "name");
                if (nameLabel != null)
                {
                    nameLabel.effectStyle = UILabel.Effect.None;
                    nameLabel.text = darkColor + GameCommon.Translate("空");
                }
                // Passes true for empty sockets until one guide call reports it showed
                // information, and false for every empty socket after that.
                bool bNeedTransparent = !bTrans;
                int page = meCurPage;
                int selectEquipID = mCurData.mID;
                bool bHaveInfo = GainWayGuide.ShowGainWayGuide(guideType, (int)RESOURCE_TYPE.RESOURCE_ITEM, guideIndex, bNeedTransparent, gemObj, gemObj,
                 (bBack) =>
                 {
                     if (bBack)
                     {
                         UICommon.OpenWindowByName("RoleCultivateWindow", new object[] { page, selectEquipID });
                     }
                     else
                     {
                         Close();
                     }
                 });

                if (bHaveInfo)
                {
                    bTrans = true;
                }
            }
        }
    }
    
    int GetMaxGemLevel(int gemType)
    {
        // Counts gem config records sharing the given color.
        int level = 0;
        foreach (KeyValuePair<int, DataTable.DataRecord> kv in DataCenter.mGemConfig.GetAllRecord())
        {
            DataTable.DataRecord record = kv.Value;
            if (gemType == (int)record["COLOR"])
            {
                level++;
            }
        }
        return level;
    }

    /// <summary>
    /// <comment>
    /// 获取GlobalConfig表中对应的数据
    /// </comment>
    /// </summary>
    void SetForgePoint()
    {
        // Shows the player's current forge points in the gem panel.
        GameCommon.SetUIText(mGemParentObj, "forge_point_num", CharacterGameData.Self.mRoleBaseData.mForgePoint.ToString());
    }

    void ShowFillEffect(bool visible)
    {
        // Showing needs mCurAddGemPos, the 1-based socket chosen by AddGemFlagButton, and hides
        // every fill effect again after 0.9 s. Hiding touches only active cells.
        UIGrid gridObj = GameCommon.FindComponent<UIGrid>(mGemParentObj, "gem_icon_grid");
        List<Transform> trans = gridObj.GetChildList();

        if (visible)
        {
            if (mCurAddGemPos > trans.Count)
            {
                return;
            }
            GameObject gemObj = trans[mCurAddGemPos - 1].gameObject;
            if (gemObj != null)
            {
                GameCommon.SetUIVisiable(gemObj, true, new string[] { "fill_effect" });
                this.StartCoroutine(WaitForSeconds(() =>
                {
                    ShowFillEffect(false);
                }, .9f));
            }
        }
        else
        {
            foreach (Transform tran in trans)
            {
                if (tran.gameObject.activeSelf)
                {
                    GameCommon.SetUIVisiable(tran.gameObject, false, new string[] { "fill_effect" });
                }
            }
        }
    }

    /// <summary>
    /// <comment>
    /// 宝石卸载回调
    /// </comment>
    /// </summary>
    void CallBackUnloadGem(int pos)
    {
        // Sends the unload request for the socket given by GemIconButton. GemUnloadResult handles
        // the reply.
        Logic.tEvent evt = Net.Start("CS_EquipmentUnloadGem");
        evt.set("EQUIP_DBID", mCurData.mID);
        evt.set("SLOT", pos);
        evt.Start();
    }

    /// <summary>
    /// <comment>
    /// 宝石卸载结果
    /// </comment>
    /// </summary>
    public void GemUnloadResult(object param)
    {
        //不是打开状态
        if (!IsOpen())
        {
            return;
        }

        // Closes the gem tips window that started the unload, then redraws sockets, badges and the
        // list.
        UI.CloseWindow("GemTipsWindow",true);
        SetGemInfo();
        ShowNewIcon();
        ShowEquipList(false);
    }

    /// <summary>
    /// <comment>
    /// 宝石升级回调
    /// </comment>
    /// </summary>
    void CallBackUpgratedGemResult()
    {
        // Passed to the gem tips and upgrade windows. It redraws only while this window is open,
        // because forge points and gem levels have changed.
        if (IsOpen())
        {
            ShowNewIcon();
            SetGemInfo();
            SetForgePoint();
            ShowEquipList(false);
        }
    }

    /// <summary>
    /// <comment>
    /// 装备宝石重置成功
    /// </comment>
    /// </summary>
    public void GemInsetResult(object param)
    {
        //不是打开状态
        if (!IsOpen())
        {
            return;
        }

        //隐藏背包页面
        ShowBag(false);
        //设置宝石信息
        SetGemInfo();
        // The bag is hidden first because the gem bag click started this inset. The fill effect
        // then marks the socket stored in mCurAddGemPos.
        ShowNewIcon();
        ShowEquipList(false);
        ShowFillEffect(true);
        // The sound id is read from GlobalConfig under "DressGem".
        int effectID = (int)DataCenter.mGlobalConfig.GetData("DressGem", "VALUE");
        Sound.PlayAudioInMainCamera(effectID, "_DressGem", 0, true);
    }

    #endregion

    #region 附魔接口

    /// <summary>
    /// 附魔相关界面
    /// </summary>
    void ShowEnchantmentInfo()
    {
        // Starts each visit with an empty selection. Config values are loaded before anything that
        // uses them, and the total material list is built before ShowEnchantmentConsume and the
        // cost button read it.
        if (null == mEnchantmentSelectConsume)
        {
            mEnchantmentSelectConsume = new List<EnchantmentConsume>();
        }
        else
        {
            mEnchantmentSelectConsume.Clear();
        }
        GameCommon.SetUIVisiable(mEnchantmentObj, mCurData != null, new string[] { "item_infos" });
        if (mCurData != null)
        {
            InitEnchantmentGloblValue();
            GameObject equipObj = GameCommon.FindObject(mEnchantmentObj, "equip_icon_parent");
            SetEquipIcon(equipObj, mCurData);
            ShowEnchantmentEquipContainSlot(equipObj);
                      
            // The low-quality note appears only for unenchanted equipment below the threshold. The
            // empty info appears for eligible unenchanted equipment, and the detail info appears
            // for enchanted equipment.
            bool bEnchanment = mCurData.mEnchantmentID != 0;
            bool bEquipNotEnough = mCurData.mQuality < mEnchantmentMinQaulity;
            GameCommon.SetUIVisiable(mEnchantmentObj, "low_quality_des", !bEnchanment && bEquipNotEnough);
            ShowEnchantmentEmptyInfo(!bEnchanment && !bEquipNotEnough);
            ShowEnchantmentDtailInfo(bEnchanment);
            // Passing the current star and exp makes the preview equal the present state, which
            // hides the preview panel.
            ShowEnchantmentPreviewInfo(mCurData.mEnchantmentStar, mCurData.mEnchantmentExp);
            InitEnchantmentTotalConsume();
            ShowEnchantmentConsume();
            ShowEnchantmentRisingStarButttonAndCostInfo();
        }
    }

    void InitEnchantmentGloblValue()
    {
        // Each value is read only while it is 0, so a value configured as 0 is read again on every
        // visit.
        if (mOrangeFrangmentCost == 0)
        {
            mOrangeFrangmentCost = (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_COST_1", "VALUE");
        }
        if (mOrangeEquipCost == 0)
        {
            mOrangeEquipCost = (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_COST_2", "VALUE");
        }
        if (mOrangePlusFrangmentCost == 0)
        {
            mOrangePlusFrangmentCost = (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_COST_3", "VALUE");
        }
        if (mOrangePlusEquipCost == 0)
        {
            mOrangePlusEquipCost = (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_COST_4", "VALUE");
        }
        if (mOrangeFrangmentExp == 0)
        {
            mOrangeFrangmentExp = (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_EXP_1", "VALUE");
        }
        if (mOrangeEquipExp == 0)
        {
            mOrangeEquipExp = (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_EXP_2", "VALUE");
        }
        if (mOrangePlusFrangmentExp == 0)
        {
            mOrangePlusFrangmentExp = (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_EXP_3", "VALUE");
        }
        if (mOrangePlusEquipExp == 0)
        {
            mOrangePlusEquipExp = (int)DataCenter.mGlobalConfig.GetData("ENCHANTMENT_EXP_4", "VALUE");
        }
    }

    /// <summary>
    /// <comment>
    /// 显示装备附魔槽信息
    /// </comment>
    /// </summary>
    /// <param name="parentObj"></param>
    void ShowEnchantmentEquipContainSlot(GameObject parentObj = null)
    {
        // Draws the six-slot wheel from the record for the equipment type. ATTM_1 to ATTM_6 give
        // the attribute per slot, and 0 hides that slot.
        if(parentObj == null) 
        {
            parentObj = GameCommon.FindObject(mEnchantmentObj, "equip_icon_parent");
        }
      
        DataTable.DataRecord record = DataCenter.mAttachMagicSlots.GetRecord(mCurData.mType);
        if(record != null)
        {
            int lightIndex = 0;
            List<int> showIndexList = new List<int>();
            GameObject attrIconGrid = GameCommon.FindObject(parentObj, "equip_attr_icon_grid");
            for(int index = 1;index < 7;index++)
            {
                GameObject itemObj = GameCommon.FindObject(attrIconGrid, index.ToString());
                int attm = (int)record["ATTM_" + index];
                itemObj.SetActiveBetter(attm != 0);
                if(attm == 0)
                {
                    continue;
                }

                DataTable.DataRecord attrRecord = GetAttachMagicRecord(attm);
                if (attrRecord == null)
                {
                    LOG.logError("AttachMagics DataRecord is null");
                    continue;
                }
               
                GameCommon.SetUISprite(itemObj, "attr_icon", (string)attrRecord["ATLAS"],(string)attrRecord["DARK_ICON"]);
                // Only the slot matching the current enchantment lights up, and only if the
                // equipment meets the quality threshold.
                bool bHightLight = mCurData.mEnchantmentID == attm && mCurData.mQuality >= mEnchantmentMinQaulity;
                GameCommon.SetUIVisiable(itemObj, "light_icon", bHightLight);
                if (bHightLight)
                {
                    GameCommon.SetUISprite(itemObj, "light_icon", (string)attrRecord["ATLAS"], (string)attrRecord["LIGHT_ICON"]);
                    lightIndex = index;
                }
            }

            GameObject pointerObj = GameCommon.FindObject(parentObj, "pointer");
            pointerObj.SetActiveBetter(lightIndex != 0);
            if (lightIndex != 0)
            {
                // The pointer turns 60 degrees per slot, so six slots cover a full circle. Slot 3
                // is rotated by -120 degrees.
                pointerObj.transform.localEulerAngles = new Vector3(0, 0, -60 * (lightIndex - 1));
            }
        }
        else
        {
            Debug.LogError("AttachMagicSlots DataRecord is null >>> " + mCurData.mType);
        }
    }
   
    /// <summary>
    /// <comment>
    /// 显示附魔空属性信息
    /// </comment>
    /// </summary>
    void ShowEnchantmentEmptyInfo(bool bVisible)
    {
        // For eligible unenchanted equipment, lists every attribute its slots offer, with light
        // icon and colored name.
        GameObject emptyParentObj = GameCommon.FindObject(mEnchantmentObj, "empty_info");
        emptyParentObj.SetActiveBetter(bVisible);

        if (bVisible)
        {
            List<DataTable.DataRecord> records = new List<DataTable.DataRecord>();
            DataTable.DataRecord attrRecord = null;
            DataTable.DataRecord record = DataCenter.mAttachMagicSlots.GetRecord(mCurData.mType);
            if (record != null)
            {
                for (int index = 1; index < 7; index++)
                {
                    int attm = (int)record["ATTM_" + index];
                    if (attm == 0)
                    {
                        continue;
                    }
                    attrRecord = GetAttachMagicRecord(attm);
                    if (attrRecord == null)
                    {
                        LOG.logError("AttachMagics DataRecord is null");
                        continue;
                    }
                    records.Add(attrRecord);
                }
            }

            UIGrid grid = GameCommon.FindComponent<UIGrid>(emptyParentObj, "attr_icon_grid");
            grid.MaxCount = records.Count;
            List<Transform> trans = grid.GetChildList();
            for (int index = 0; index < records.Count; index++)
            {
                GameObject itemObj = trans[index].gameObject;
                DataTable.DataRecord tempRecord = records[index];
                GameCommon.SetUISprite(itemObj, "icon", (string)tempRecord["ATLAS"], (string)tempRecord["LIGHT_ICON"]);
                GameCommon.SetUIText(itemObj, "name", tempRecord["NAME_COLOR"].ToString() + (string)tempRecord["ATTM_NAME"]);
            }
        }
    }

    void ShowEnchantmentDtailInfo(bool bVisible)
    {
        // Shows name, attribute, stars and exp bar only when the equipment is enchanted.
        GameObject detalParentObj = GameCommon.FindObject(mEnchantmentObj, "detail_info");
        detalParentObj.SetActiveBetter(bVisible);
        if (!bVisible)
        {
            return;
        }

        UICommon.SetEquipNameByData(detalParentObj, "name", mCurData);
        ShowEnchantmentAttr();
        ShowEnchantmentStarGrid();
        ShowEnchantmentExpBar();        
    }

    void ShowEnchantmentAttr()
    {
        GameObject detalParentObj = GameCommon.FindObject(mEnchantmentObj, "detail_info");

        // Below the threshold, the change button is hidden, the icon is dark and the text is grey,
        // with a note that only orange equipment activates it.
        bool bHighLight = mCurData.mQuality >= mEnchantmentMinQaulity;
        GameCommon.SetUIVisiable(detalParentObj, bHighLight, new string[] { "change_enchantment_button" });
        
        DataTable.DataRecord record = GetAttachMagicRecord(mCurData.mEnchantmentID, mCurData.mEnchantmentStar);

        if(record == null)
        {
            LOG.logError(string.Format("error: AttachMagic config of ID {0} at star {1} NOT found!!",mCurData.mEnchantmentID, mCurData.mEnchantmentStar));
            return;
        }

        GameCommon.SetUISprite(detalParentObj, "equip_attr_icon", (string)record["ATLAS"], (string)(bHighLight ? record["LIGHT_ICON"] : record["DARK_ICON"]));

        string strColor1 = record["NAME_COLOR"].ToString();
        string translucentStrColor = GetStrColorByRGB(150, 150, 160);
        string attmName = strColor1 + (string)record["ATTM_NAME"];
        if (!bHighLight)
        {
            attmName = translucentStrColor + (string)record["ATTM_NAME"];
            attmName += string.Format(GameCommon.Translate("[-]({0}橙色[-]装备才可激活)"),UICommon.GetStrColorByQuality(QUALITY_TYPE.ORANGE));
        }
        GameCommon.SetUIText(detalParentObj, "attr_name",attmName);

        int attrType = (int)record["ATTR"];
        int attrNum = (int)record["ATTR_NUM"];
        string strColor2 = bHighLight ? string.Format("[-]{0}", GetStrColorByRGB(90, 205, 80)) : string.Empty;

        string attrInfo = UICommon.GetAttrTextByTypeAndNum(attrType, attrNum, strColor2);
        attrInfo = (bHighLight?strColor1:translucentStrColor) + attrInfo;
        GameCommon.SetUIText(detalParentObj, "attr_des",attrInfo);
    }

    void ShowEnchantmentStarGrid(int previewStarLevel = 0)
    {
        // Always ten cells. Cells below the current star show a real star, and cells from the
        // current star up to the preview star show a preview star. Current 3 with preview 5 gives
        // stars in cells 0 to 2 and preview stars in cells 3 and 4.
        UIGrid grid = GameCommon.FindComponent<UIGrid>(mEnchantmentObj, "star_grid");
        grid.MaxCount = 10;
        List<Transform> trans = grid.GetChildList();
        for (int index = 0; index < 10; index++)
        {
            GameObject itemObj = trans[index].gameObject;
            GameCommon.SetUIVisiable(itemObj, mCurData.mEnchantmentStar > index, new string[] { "star" });
            GameCommon.SetUIVisiable(itemObj, mCurData.mEnchantmentStar <= index && previewStarLevel > index, new string[]{"preview_star"});
        }
    }

    void ShowEnchantmentExpBar()
    {
        GameObject detalParentObj = GameCommon.FindObject(mEnchantmentObj, "detail_info");
        UISlider starExpBar = GameCommon.FindComponent<UISlider>(detalParentObj, "enchantment_exp_bar");
        if (starExpBar != null)
        {
            // At maximum star the bar is shown full. Otherwise it shows exp against the current
            // star's requirement.
            if (mCurData.IsMaxEnchantmentStar())
            {
                starExpBar.value = 1;
            }
            else
            {
                starExpBar.value = (float)mCurData.mEnchantmentExp / GetNeedEnchantmentExp(mCurData.mEnchantmentStar);
            }
        }
    }

    int GetNeedEnchantmentExp(int starLevel)
    {
        //证实附魔星级
        starLevel = Mathf.Clamp(starLevel,0,mCurData.mMaxEnchantmentStar);
        // Clamps the star to the equipment's range, then returns ATTM_EXP of the first record with
        // that star regardless of attribute id. int.MaxValue is returned when none exists, which
        // keeps bars near empty and stops the preview loop.
        foreach (DataTable.DataRecord record in DataCenter.mAttachMagics.GetAllRecord().Values)
        {
            int star = (int)record["ATTM_STAR"];
            if (star == starLevel)
            {
                return (int)record["ATTM_EXP"];
            }
        }
        return int.MaxValue;
    }

    DataTable.DataRecord GetAttachMagicRecord(int id,int starLevel = 0)
    {
        //显示属性
        foreach (DataTable.DataRecord record in DataCenter.mAttachMagics.GetAllRecord().Values)
        {
            // Linear scan for the record with both the attribute id and the star. Missing
            // combinations log an error and yield null.
            int attmID = (int)record["ATTM_ID"];
            int attmStar = (int)record["ATTM_STAR"];
            if(attmID == id && attmStar == starLevel)
            {
                return record;
            }
        }
        LOG.logError("AttachMagics DataReord is null");
        return null;
    } 

    void InitEnchantmentTotalConsume()
    {
        // Rebuilds the list of enchantment materials. First come fragments whose composition row
        // points at equipment at or above the threshold, taking only the first qualifying row per
        // fragment. Then come unworn equipment pieces at or above it. mPos counts across both
        // groups, so every entry gets a distinct key before sorting.
        if(null == mEnchtmentTotalConsume)
        {
            mEnchtmentTotalConsume = new List<EnchantmentConsume>();
        }
        else
        {
            mEnchtmentTotalConsume.Clear();        
        }
        int pos = 0;
        foreach (ItemData itemData in CharacterGameData.Self.mRoleItemData.GetItemDataByType((int)ITEM_TYPE.ITEM_TYPE_EQUIP_FRANGMENT))
        {
            foreach (DataTable.DataRecord record in DataCenter.mEquipComposition.GetAllRecord().Values)
            {
                if ((int)record["ITEM_INDEX"] == itemData.mIndex)
                {
                    int equipIndex = (int)record["EQUIP_INDEX"];
                    int equipQuality = (int)DataCenter.mEquipConfig.GetData(equipIndex, "QUALITY");
                    if (equipQuality >= mEnchantmentMinQaulity)
                    {
                        EnchantmentConsume mdata = new EnchantmentConsume();
                        mdata.mIndex = itemData.mIndex;
                        mdata.mNum = itemData.mNum;
                        mdata.mQuality = equipQuality;
                        mdata.mQualityLevel = (int)DataCenter.mEquipConfig.GetData(equipIndex, "QUALITY_LEVEL");
                        mdata.meType = RESOURCE_TYPE.RESOURCE_ITEM;
                        mdata.mPos = ++pos;
                        mEnchtmentTotalConsume.Add(mdata);
                        break;
                    }
                }
            }
        }

        foreach(EquipData data in CharacterGameData.Self.mRoleEquipData.mEquipDataList)
        {
            if(!data.IsThisType(eEquipType.eEquip)
                || data.mUseSlot > 0 
                || data.mQuality < mEnchantmentMinQaulity)
            {
                continue;
            }

            EnchantmentConsume mdata = new EnchantmentConsume();
            mdata.meType = RESOURCE_TYPE.RESOURCE_EQUIP;
            mdata.mNum = 1;
            mdata.mQuality = data.mQuality;
            mdata.mQualityLevel = data.mQualityLevel;
            mdata.mIndex = data.mIndex;
            mdata.mID = data.mID;
            mdata.mPos = ++ pos;
            mEnchtmentTotalConsume.Add(mdata);
        }

        mEnchtmentTotalConsume.Sort(SortEnchantmentConsume);
    }

    /// <summary>
    /// <comment>
    /// 排序
    /// </comment>
    /// </summary>
    int SortEnchantmentConsume(EnchantmentConsume a,EnchantmentConsume b)
    {     
        //直接物
        SortListParam sortParam1 = new SortListParam((int)a.meType, (int)b.meType,true);
        //品质
        SortListParam sortParam2 = new SortListParam(a.mQuality, b.mQuality, true);

        // Sorts by resource type first and quality second, with the direction given by the flags
        // passed to UICommon.SortList.
        return UICommon.SortList(new SortListParam[] { sortParam1, sortParam2 });
    }

    /// <summary>
    /// <comment>
    /// 显示消耗项
    /// </comment>
    /// </summary>
    void ShowEnchantmentConsume() 
    {
        // Lays out materials in rows of five inside a wrap content with at least two rows. 7
        // entries give ceil(1.4) = 2 rows and 12 entries give 3. Row number is -realIndex, so the
        // entry for a cell is its column plus row times 5.
        bool bEnchantment = mCurData.mEnchantmentID > 0;
        bool bHighLight = mCurData.mQuality >= mEnchantmentMinQaulity;
        // Every cell is masked unless the equipment is both enchanted and at or above the
        // threshold.
        bool bShowMask = !(bEnchantment&&bHighLight);
        GameObject guideParentObj = null;

        int listCount = Mathf.CeilToInt(mEnchtmentTotalConsume.Count / 5.0f);
        int wrapMaxCount = Mathf.Max(2, listCount);
        UIWrapContent wrap = GameCommon.FindComponent<UIWrapContent>(mEnchantmentObj, "wrap_content");
        wrap.cullContent = false;
        wrap.minIndex = -(wrapMaxCount - 1);
        wrap.maxIndex = 0;
        wrap.onInitializeItem = (go, wrapIndex, realIndex) =>
        {
            if (-realIndex >= 0 && -realIndex < wrapMaxCount)
            {
                go.SetActiveBetter(true);
                int gridMaxCount = 5;
                UIGrid grid = GameCommon.FindComponent<UIGrid>(go, "item_grid");
                grid.MaxCount = gridMaxCount;

                List<Transform> trans = grid.GetChildList();
                for (int index = 0; index < gridMaxCount; index++)
                {
                    GameObject itemObj = trans[index].gameObject;
                    if(realIndex == 0 && index == 0)
                    {
                        // The first cell of row 0 becomes the anchor for the acquisition guide. It
                        // is filled when wrap.SortAlphabetically below repositions the items and
                        // invokes onInitializeItem.
                        guideParentObj = itemObj;
                    }
                    int pos = index + (-realIndex) * gridMaxCount;
                    bool bShow = pos < mEnchtmentTotalConsume.Count;
                    GameCommon.SetUIVisiable(itemObj, "mask_bg", bShowMask);
                    GameCommon.SetUIVisiable(itemObj, "info", bShow);
                    if (bShow)
                    {
                        EnchantmentConsume dataFromTotal = mEnchtmentTotalConsume[pos];
                        ShowEnchantmentSingleChangeInfo(itemObj, dataFromTotal);
                    }
                }
            }
            else
            {
                go.SetActiveBetter(false);
            }
        };
        wrap.SortAlphabetically();

        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(wrap.transform);
        if(scrollView != null)
        {
            scrollView.ResetPosition();
        }

        // The guide is flagged only when materials would be usable but none are owned.
        bool bNeedTrans = !bShowMask  &&( mEnchtmentTotalConsume == null || mEnchtmentTotalConsume.Count == 0);
        //添加物资引导       
        int page = meCurPage;
        int selectEquipID = mCurData.mID;
        GainWayGuide.ShowGainWayGuide(eGainWayGiudeIndex.eCultivateEnchantment, 6, 0, bNeedTrans, guideParentObj, guideParentObj, (bBack) =>
        {
            if (bBack)
            {
                UICommon.OpenWindowByName("RoleCultivateWindow", new object[] { page, selectEquipID });
            }
            else
            {
                Close();
            }
        });
    }

    void ShowEnchantmentSingleChangeInfo(GameObject obj, EnchantmentConsume dataFromTotal)
    {
        // Remaining count is owned minus selected. Icon, frame and quality text turn half
        // transparent at 0, and the minus button appears once at least one is selected.
        EnchantmentConsume dataFromSelect = GetEnchantmentConsume(dataFromTotal.mPos, mEnchantmentSelectConsume);
        int surplusNum = dataFromTotal.mNum - dataFromSelect.mNum;
        bool bHave = surplusNum > 0;

        UISprite spriteObj = GameCommon.FindComponent<UISprite>(obj, "icon");
        if (spriteObj != null)
        {
            UICommon.SetResSprite(spriteObj.gameObject, (int)dataFromTotal.meType, dataFromTotal.mIndex);
            spriteObj.alpha = bHave ? 1f : 0.5f;
        }

        spriteObj = GameCommon.FindComponent<UISprite>(obj, "frame_icon");
        if (spriteObj != null)
        {
            UICommon.SetResFrameSpriteWithQuality(spriteObj.gameObject, dataFromTotal.mQuality, dataFromTotal.meType == RESOURCE_TYPE.RESOURCE_ITEM);
            spriteObj.alpha = bHave ? 1f : 0.5f;
        }

        UILabel lableObj = GameCommon.FindComponent<UILabel>(obj, "quality_level");
        if(lableObj != null)
        {
            string orangeColor = UICommon.GetStrColorByQuality(QUALITY_TYPE.ORANGE);
            lableObj.text = string.Format(GameCommon.Translate("{0}{1}品"),orangeColor,dataFromTotal.mQualityLevel);
            lableObj.alpha = bHave ? 1f : 0.5f;
        }

        lableObj = GameCommon.FindComponent<UILabel>(obj, "num");
        if (lableObj != null)
        {
            lableObj.text = surplusNum.ToString();
            lableObj.gameObject.SetActiveBetter(bHave);
        }

        //显示减号
        GameObject reduceObj = GameCommon.FindObject(obj, "enchantment_reduce_flag_button");
        if (reduceObj != null)
        {
            NiceData data = GameCommon.GetButtonData(reduceObj);
            if (data != null)
            {
                // "POS" and "PARENT" let the minus and plus handlers find the entry and redraw
                // only this cell. "SURPLUSE" lets the plus handler refuse when none are left.
                data.set("POS", dataFromTotal.mPos);
                data.set("PARENT", obj);
            }
            reduceObj.SetActiveBetter(dataFromSelect.mNum > 0);
        }

        //显示增额点击按钮
        GameObject addObj = GameCommon.FindObject(obj, "enchantment_item_icon_button");
        if (addObj != null)
        {
            NiceData data = GameCommon.GetButtonData(addObj);
            if (data != null)
            {
                data.set("POS", dataFromTotal.mPos);
                data.set("SURPLUSE",surplusNum);
                data.set("PARENT",obj);
            }
        }
    }
 
    EnchantmentConsume GetEnchantmentConsume(int pos,List<EnchantmentConsume> list)
    {     
        // Finds the entry with the given position key. A null list or no match yields a default
        // struct, which callers detect by mIndex being 0.
        if(null != list)
        {
            foreach (EnchantmentConsume _data in list)
            {
                if (_data.mPos == pos)
                    return _data;
            }
        }
    
        return new EnchantmentConsume();
    }  
   
    void AddOrRemoveEnchantmentSelectConsume(int pos, bool bAdd)
    {
        // Copies the total entry, sets its count to the selected count plus or minus one, and
        // swaps it in. Example: 3 owned and 1 selected, adding gives a selected entry with mNum 2.
        // Removing down to 0 drops the entry.
        EnchantmentConsume mdata = GetEnchantmentConsume(pos, mEnchtmentTotalConsume);

        if (mdata.mIndex == 0)
        {
            LOG.logError("EnchantmentConsume is Error >>> " + pos);
            return;
        }       
        //现存的数量
        EnchantmentConsume consume = GetEnchantmentConsume(pos, mEnchantmentSelectConsume);
        if (consume.mIndex > 0)
        {
            if (consume.mIndex != mdata.mIndex || consume.meType != mdata.meType)
            {
                LOG.logError("EnchantmentConsume.mPos is Error");
                return;
            }
        }

        if (bAdd)
        {
            mdata.mNum = consume.mNum + 1;
        }
        else
        {
            mdata.mNum = consume.mNum - 1;
        }

        if (consume.mIndex > 0)
        {
            // List.Remove finds the old entry through the struct's value equality, which compares
            // all fields, so the exact entry read above is removed.
            mEnchantmentSelectConsume.Remove(consume);
        }
        if(mdata.mNum > 0)
        {
            mEnchantmentSelectConsume.Add(mdata);
        }
    }

    /// <summary>
    /// <comment>
    /// 显示附魔升星按钮信息
    /// </comment>
    /// </summary>
    void ShowEnchantmentRisingStarButttonAndCostInfo()
    {
        // Gold cost sums selected count times the matching config cost. Two fragments at threshold
        // quality plus one higher-quality equipment cost 2 * mOrangeFrangmentCost +
        // mOrangePlusEquipCost.
        bool bIsMax = mCurData.IsMaxEnchantmentStar();
        bool bEnchantment = mCurData.mEnchantmentID > 0;
        bool bHighLight = mCurData.mQuality >= mEnchantmentMinQaulity;

        int costCount = 0;
        foreach (EnchantmentConsume data in mEnchantmentSelectConsume)
        {
            if (data.mIndex > 0 && data.mNum > 0)
            {
                if (data.mQuality == mEnchantmentMinQaulity)
                {
                    if (data.meType == RESOURCE_TYPE.RESOURCE_ITEM)
                    {
                        costCount += data.mNum * mOrangeFrangmentCost;
                    }
                    else if(data.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
                    {
                        costCount += data.mNum * mOrangeEquipCost;
                    }
                }
                else
                {
                    if(data.meType == RESOURCE_TYPE.RESOURCE_ITEM)
                    {
                        costCount += data.mNum * mOrangePlusFrangmentCost;                    
                    }
                    else if(data.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
                    {
                        costCount += data.mNum * mOrangePlusEquipCost;                    
                    }
                }
            }
        }     

        // Checks in priority order: quality, enchanted at all, maximum star, nothing chosen, not
        // enough gold. The first failing check sets the message.
        string message = string.Empty;
        if (!bHighLight)
        {
            message = GameCommon.Translate("橙色装备才能附魔");
        }
        else if (!bEnchantment)
        {
            message = GameCommon.Translate("请先选择附魔的属性");
        }
        else if (bIsMax)
        {
            message = GameCommon.Translate("已达到最大附魔星级");
        }
        else if (costCount == 0)
        {
            message = GameCommon.Translate("请先选择用来附魔的碎片或者装备");
        }
        else if (!UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_GOLD, 0, costCount,false))
        {
            message = GameCommon.Translate("金币不足");
        }

        GameObject star = GameCommon.FindObject(mEnchantmentObj, "enchantment_rising_star_button");
        eButtonLabelOutlineColor type = eButtonLabelOutlineColor.eYellow;
        if(!string.IsNullOrEmpty(message))
        {
            type = eButtonLabelOutlineColor.eGray;
        }
        UICommon.SetButtonInfo(star, type);

        // The rising-star handler shows this message instead of sending, so a grey button still
        // explains itself.
        GameCommon.GetButtonData(star).set("MESSAGE", message);

        UILabel costLabel = GameCommon.FindComponent<UILabel>(mEnchantmentObj, "cost_num");
        if (costLabel != null)
        {
            costLabel.text = costCount.ToString();
            // The cost label is hidden while the cost is 0.
            costLabel.gameObject.SetActiveBetter(costCount > 0);
        }
    }

    void ShowEnchantmentPreviewInfo(int previewStar,int previewStarExp )
    { 
        // The preview panel appears only when the preview star or exp differs from the current
        // values.
        bool bVisible = previewStarExp != mCurData.mEnchantmentExp || previewStar != mCurData.mEnchantmentStar;
        GameObject previewParentObj = GameCommon.FindObject(mEnchantmentObj, "preview_info");
        previewParentObj.SetActiveBetter(bVisible);

        if(bVisible)
        {
            // When the star would rise, the bar is full and the next star's ATTR_NUM is shown.
            // Otherwise the bar shows preview exp against the current star's requirement.
            bool bIncreasePreview = previewStar > mCurData.mEnchantmentStar;
            GameCommon.SetUIVisiable(previewParentObj, bIncreasePreview, new string[] { "preview_attr_num" });
            if(bIncreasePreview)
            {
                DataTable.DataRecord record = GetAttachMagicRecord(mCurData.mEnchantmentID,previewStar);
                GameCommon.SetUIText(previewParentObj, "preview_attr_num", string.Format("+{0}", record["ATTR_NUM"]));                
            }
            UISlider previwStarExpBar = GameCommon.FindComponent<UISlider>(previewParentObj,"preview_enchantment_exp_bar");
            if(previwStarExpBar != null)
            {
                float percent = 1.0f;
                if(!bIncreasePreview)
                {
                    int needExp = GetNeedEnchantmentExp(mCurData.mEnchantmentStar);
                    percent = (float)previewStarExp / needExp;
                }
                previwStarExpBar.value = percent;
            }
        }
    }

    /// <summary>
    /// <comment>
    /// 计算影响是否升阶2
    /// </comment>
    /// </summary>
    void CalculationPreviewInfo(ref int previewStarLevel, ref int previewStarExp)
    {
        // Adds up the exp of the selected materials, then rises star by star. Example: star 2 with
        // 40 exp, need 100, gain 150: 190 reaches star 3 with 90 carried; if star 3 needs 200, the
        // preview ends at star 3 with 90 exp.
        previewStarLevel = mCurData.mEnchantmentStar;
        previewStarExp = mCurData.mEnchantmentExp;
        int acquireExp = 0;
        foreach (EnchantmentConsume data in mEnchantmentSelectConsume)
        {
            if (data.mIndex > 0 && data.mNum > 0)
            {
                if (data.mQuality == mEnchantmentMinQaulity)
                {
                    if (data.meType == RESOURCE_TYPE.RESOURCE_ITEM)
                    {
                        acquireExp += data.mNum * mOrangeFrangmentExp;
                    }
                    else if (data.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
                    {
                        acquireExp += data.mNum * mOrangeEquipExp;
                    }
                }
                else
                {
                    if (data.meType == RESOURCE_TYPE.RESOURCE_ITEM)
                    {
                        acquireExp += data.mNum * mOrangePlusFrangmentExp;
                    }
                    else if (data.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
                    {
                        acquireExp += data.mNum * mOrangePlusEquipExp;
                    }
                }
            }
        }

        // With nothing selected, the preview keeps the current star and exp.
        if(acquireExp == 0)
        {
            return;
        }

        while(true)
        {
            int needExp = GetNeedEnchantmentExp(previewStarLevel);
            // A requirement of 0 stops the rise. int.MaxValue from a missing record instead falls
            // into the branch that keeps the remaining exp.
            if(needExp == 0)
            {
                break;
            }
            if (acquireExp + previewStarExp >= needExp)
            {
                ++previewStarLevel;
                acquireExp =  acquireExp + previewStarExp - needExp;
                previewStarExp = 0;
            }
            else
            {
                previewStarExp = previewStarExp + acquireExp;
                break;
            }
        }
    }

    public void EnchantmentChangeSuccess(int equipID)
    {
        //类型是否为附魔
        if (mTypeButtonDic[meCurPage].mType != (int)eCultivatePage.eEnchantment)
        {
            return;
        }
        //是否是选择装备
        if (mCurData.mID != equipID)
        {
            return;
        }
        // Redraws only when the enchantment tab is open and the changed equipment is the current
        // selection, because other tabs and items do not show this data.
        ShowEnchantmentInfo();
        ShowEquipList(false);
    }

    #endregion


    #region 界面觉醒接口

    /// <summary>
    /// <comment>
    /// 显示装备觉醒信息
    /// </comment>
    /// </summary>
    void ShowAwakeInfo(EquipData data = null)
    {
        // Without an explicit item it uses the first awake candidate in SortAwakeEquip order. With
        // no candidate it shows the rule text and a grey confirm button.
        if (mAwakeParentObj == null)
        {
            return;
        }
        if (data == null)
        {
            data = FindEquipDataCanAwake();
        }

        bool empty = data == null;
        GameCommon.SetUIVisiable(mAwakeParentObj, empty, new string[] { "awake_rule" });
        GameCommon.SetUIVisiable(mAwakeParentObj, !empty, new string[] { "not_empty", "attr_info", "cost_num" });
        DataTable.DataRecord awakeRecord = null;
        if (!empty)
        {
            awakeRecord = GetAwakeRecord(data);
            ShowAwakeEquipInfo(data, awakeRecord);
            ShowAwakeEquipAttrInfo(data, awakeRecord);
            ShowAwakeCostInfo(data, awakeRecord);
        }
        else
        {
            ShowAwakeRule();
        }

        ShowAwakeOkButton(data, awakeRecord);
        ShowAwakeBag(false);
        ShowAwakeSuccessEffect(false);
    }

    EquipData FindEquipDataCanAwake()
    { 
        // Sorts the candidate list with SortAwakeEquip and returns its first entry, or null when
        // the list is missing or empty.
        List<EquipData> equipList = CharacterGameData.Self.mRoleEquipData.GetEquipDataCanAwake(eEquipType.eEquip);
        if (equipList != null && equipList.Count > 0)
        {
            equipList.Sort(SortAwakeEquip);
            return equipList[0];
        }
        return null;
    }

    void ShowAwakeRule()
    {
        // Builds the rule text from up to ten GlobalConfig entries EQUIP_AWAKE_RULE_1 to _10. The
        // first goes into the prefab label and later ones into labels named des_N, cloned from the
        // prefab when missing. Empty entries hide their label.
        GameObject parentObj = GameCommon.FindObject(mAwakeParentObj, "awake_rule");

        bool bCreated = GameCommon.FindObject(parentObj, "des_1") != null;
        if (!bCreated)
        {
            string fieldStr = "EQUIP_AWAKE_RULE_{0}";
            if (string.IsNullOrEmpty(fieldStr))
            {
                LOG.logError("字段为空>>> " + mWinName);
                return;
            }
            GameObject prefab = GameCommon.FindObject(parentObj, "des");
            string needStr = string.Empty;

            UILabel label = null;            
            float curY = 0f;
            int addY = 15;
            for (int i = 0; i < 10; i++)
            {
                needStr = (string)DataCenter.mGlobalConfig.GetData(string.Format(fieldStr,i+1), "VALUE");
                if (i == 0)
                {
                    label = prefab.GetComponent<UILabel>();
                }
                else
                {
                    label = GameCommon.FindComponent<UILabel>(parentObj, string.Format("des_{0}",i+1));
                }

                if (!string.IsNullOrEmpty(needStr))
                {
                    if (label == null)
                    {
                        label = GameObject.Instantiate(prefab).GetComponent<UILabel>();
                        label.transform.parent = prefab.transform.parent;
                        label.transform.localScale = Vector3.one;
                        label.transform.name = string.Format("des_{0}", i + 1 );
                    }
                      label.text = needStr;
                      // Labels stack downward by their height plus 15. Heights 40 and 60 place the
                      // first at 0, the second at -55 and a third at -130.
                      label.transform.localPosition = new Vector3(0, -curY, 0);
                      curY += label.height + addY; 
                }
                else if (label != null)
                {
                    label.gameObject.SetActiveBetter(false);
                }
            }
        }

        UIScrollView awakeRuleScrollView = GetComponent<UIScrollView>("awake_rule_scroll_view");
        if (awakeRuleScrollView != null)
        {
            awakeRuleScrollView.ResetPosition();
        }
    }

    DataTable.DataRecord GetAwakeRecord(EquipData data)
    {
        // Star 0 looks up column EQUIP_IDA and star n looks up EQUIP_IDn. The first record whose
        // column holds this equipment index is returned, and null means no awake path.
        string fieldStr = "EQUIP_IDA";
        if (data.mAwakeStar > 0)
        {
            fieldStr = string.Format("EQUIP_ID{0}", data.mAwakeStar);
        }

        foreach (DataTable.DataRecord record in DataCenter.mEquipmentAwake.GetAllRecord().Values)
        {
            if ((int)record[fieldStr] == data.mIndex)
            {
                return record;
            }
        }
        return null;
    }

    void ShowAwakeEquipInfo(EquipData data, DataTable.DataRecord awakeRecord)
    {
        // Shows three icons: the equipment, a second copy of the same index used as the
        // attachment, and the result read from the next star's column. The last two are masked
        // when only one copy is owned.
        if (data == null || awakeRecord == null)
        {
            return;
        }

        if (data.mAwakeStar >= data.mAwakeMaxStar)
        {
            return;
        }

        int count = CharacterGameData.Self.mRoleEquipData.GetEquipCountByIndex(data.mIndex);

        bool bShowMask = count <= 1;

        int attachIndex = (int)awakeRecord[string.Format("EQUIP_ID{0}", data.mAwakeStar + 1)];

        GameObject iconObj = GameCommon.FindObject(mAwakeParentObj, "old_equip_icon");
        ShowAwakeSingleEquipInfo(iconObj, data.mIndex, data.mAwakeStar,false);

        iconObj = GameCommon.FindObject(mAwakeParentObj, "attach_equip_icon");
        ShowAwakeSingleEquipInfo(iconObj, data.mIndex, data.mAwakeStar,bShowMask);

        iconObj = GameCommon.FindObject(mAwakeParentObj, "new_equip_icon");
        ShowAwakeSingleEquipInfo(iconObj, attachIndex, data.mAwakeStar + 1,bShowMask);

        GameObject buttonObj = GameCommon.FindObject(mAwakeParentObj, "awake_icon_button");
        if (buttonObj != null)
        {
            // The awake button keeps the equipment so AwakeIconButton can open the bag with it
            // preselected.
            GameCommon.GetButtonData(buttonObj).set("DATA", data);
            UICommon.SetUISpriteGrayState(buttonObj, "awake_add_flag", true);
        }
    }

    void ShowAwakeSingleEquipInfo(GameObject iconObj, int equipIndex, int awakeStar,bool bMask)
    {
        // Three stars make one crown, so star 7 draws 2 crowns and 1 star in three cells.
        if (iconObj == null)
        {
            return;
        }
        UICommon.SetResSprite(iconObj, (int)RESOURCE_TYPE.RESOURCE_EQUIP, equipIndex);
        UICommon.SetResFrameSprite(iconObj, "frame_icon", RESOURCE_TYPE.RESOURCE_EQUIP, equipIndex);

        GameCommon.SetUIVisiable(iconObj, bMask, new string[] { "mask_bg" });

        UIGrid grid = GameCommon.FindComponent<UIGrid>(iconObj, "awake_grid");
        if (grid != null)
        {                        
            int crownCount = awakeStar / 3;//一个皇冠3个星
            int starCount = awakeStar % 3;//皇冠个数整除余数
            int count = crownCount + starCount;
            grid.MaxCount = count;
            List<Transform> trans = grid.GetChildList();
            for (int index = 0; index < count; index++)
            {
                GameObject itemObj = trans[index].gameObject;

                bool bShowCrown = index < crownCount;
                GameCommon.SetUIVisiable(itemObj, bShowCrown, new string[] { "crown" });
                GameCommon.SetUIVisiable(itemObj, !bShowCrown, new string[] { "star" });
            }
        }
    }

    void ShowAwakeEquipAttrInfo(EquipData data,DataTable.DataRecord awakeRecord)
    {
        // The current equipment's suit count comes from the worn sets if it is worn. The next-star
        // record is looked up by its GROUPID, and if that group has no worn members the count from
        // the first lookup is kept.
        if (data == null || awakeRecord == null)
        {
            return;
        }

        if (data.mAwakeStar >= data.mAwakeMaxStar)
        {
            return;
        }
          
        GameObject parentObj = GameCommon.FindObject(mAwakeParentObj, "attr_info");
        
        GameObject awakeObj = GameCommon.FindObject(parentObj, "awake_equip_attr");
     
        int curUsingSuitCounts = 0;
        int curSuitID = GetSuitGroupID(data.mUseSlot != 0, data.mConfigRecord, ref curUsingSuitCounts, data.mID);

        ShowAwakeSingleEquipAttrInfo(awakeObj, data.mConfigRecord, curSuitID, curUsingSuitCounts);

        awakeObj = GameCommon.FindObject(parentObj, "new_equip_attr");
        int newIndex = (int) awakeRecord[string.Format("EQUIP_ID{0}", data.mAwakeStar + 1)];

        DataTable.DataRecord newRecord = DataCenter.mEquipConfig.GetRecord(newIndex);
        if (newRecord != null)
        {
            int newSuitID = GetSuitGroupID(false, newRecord, ref curUsingSuitCounts);
            ShowAwakeSingleEquipAttrInfo(awakeObj, newRecord, newSuitID, curUsingSuitCounts, data.mConfigRecord, curSuitID);
        }
    }

    void ShowAwakeSingleEquipAttrInfo(GameObject parentObj, DataTable.DataRecord record, int suitID, int usingSuitCounts, DataTable.DataRecord compareRecord = null, int compareSuitID = 0)
    {
        // Lays out base, extra and suit attribute labels top-down with a running y. Each label
        // advances by 17 plus any extra wrapped-line height plus 9, and section headers advance by
        // 34 plus 9. When compareRecord is given, increase arrows mark values above it.
        if (parentObj == null || record == null)
        {
            return;
        }

        UIPanel awakeScrollView = GameCommon.FindComponent<UIPanel>(parentObj, "awake_scroll_view");
        if (awakeScrollView != null)
        {
            // The inner scroll view is reset to fixed offsets so each redraw starts at the top.
            awakeScrollView.transform.localPosition = new Vector3(0, -213, 0);
            awakeScrollView.clipOffset = Vector2.zero;
        }

        float cury = 0;
        int gap = 9;
        int gap2 = 34;
        int gap3 = 17;
        int attrIndex = (int)record["ID"];
        string strColor1 = GameCommon.GetStrColorByRGB(200, 175, 220);
        string strColor2 = GameCommon.GetStrColorByRGB(90, 200,85);

        //基础属性
        GameCommon.SetUIText(parentObj, "strengthen_label", GameCommon.Translate("【基础属性】"));
        string strColor3 = GameCommon.GetStrColorByRGB(240, 205, 60);
        UILabel describe = GameCommon.FindComponent<UILabel>(parentObj, "attck_describe");
        if(describe != null)
        {
            int baseAttrNum = (int)record["ATTR_NUM"];
            string strColor4 = string.Format("[-]{0}{1}", strColor2,(baseAttrNum < 0 ? string.Empty : "+"));
            string attrText = strColor1 + UICommon.GetStrengthenAttrInfoByIndex(attrIndex, baseAttrNum, strColor4);

            describe.text = attrText;
            if (compareRecord != null)
            {
                int compareNum = (int)compareRecord["ATTR_NUM"];

                ShowIncreaseFlag(describe, compareNum < baseAttrNum);
            }
            else
            {
                ShowIncreaseFlag(describe, false);
            }

            cury = describe.transform.localPosition.y - gap3;
            //文字行数              
            cury -= GetUILabelAddHeight(describe);
            cury -= gap;
        }

     
        //附加属性
        int attrCount = 4;
        //可见的附加属性索引
        List<int> usefulIndexList = new List<int>();
        // Only EXTRA_ATTR_1 to EXTRA_ATTR_4 columns with a non-zero type are shown, packed into
        // the first label slots.
        for (int index = 1; index < attrCount + 1; index++)
        {
            if ((int)record["EXTRA_ATTR_" + index] != 0)
            {
                usefulIndexList.Add(index);
            }
        }

        bool bHaveExtraAttr = usefulIndexList.Count != 0;
        GameObject extraLabelLine = GameCommon.FindObject(parentObj, "extra_attribute_label_line");
        extraLabelLine.SetActiveBetter(bHaveExtraAttr);

        UILabel extraLabel = GameCommon.FindComponent<UILabel>(parentObj, "extra_attribute_label");
        extraLabel.gameObject.SetActiveBetter(bHaveExtraAttr);
        string itemStr = "extra_attribute_describe_";
        for (int index = 1; index < attrCount + 1; index++)
        {
            GameCommon.SetUIVisiable(parentObj, bHaveExtraAttr, new string[] { itemStr + index});
        }

        if (bHaveExtraAttr)
        {
            extraLabel.text = GameCommon.Translate("【附加属性】");
            SetLocalPosition(extraLabelLine, cury);
            cury -= gap2;
            cury -= gap;
           
            for (int index = 1; index < attrCount + 1; index++)
            {
                GameCommon.SetUIVisiable(parentObj, itemStr + index, index <= usefulIndexList.Count);
            }
     
            for (int index = 0; index < usefulIndexList.Count; index++)
            {
                int needIndex = usefulIndexList[index];
                int attrType = (int)record["EXTRA_ATTR_" + needIndex];
                float attrNum = (float)record["EXTRA_ATTR_NUM_" + needIndex];
                string attrText = GameCommon.GetStrColorByRGB(240, 205, 60) + UICommon.GetAttrTextByTypeAndNum(attrType, attrNum, strColor2);

                string curKey = itemStr + (index + 1);
                UILabel tempLabel = GameCommon.FindComponent<UILabel>(parentObj, curKey);
                if (tempLabel != null)
                {
                    tempLabel.text = attrText ;
                    SetLocalPosition(tempLabel.gameObject, cury);
                    if (compareRecord != null)
                    {
                        float compareNum = (float)compareRecord["EXTRA_ATTR_NUM_" + needIndex];

                        ShowIncreaseFlag(tempLabel, compareNum < attrNum);
                    }
                    else
                    {
                        ShowIncreaseFlag(tempLabel, false);
                    }
                    cury -= gap3;
                    cury -= GetUILabelAddHeight(tempLabel);
                    cury -= gap;
                }
            }
        }

        //套装属性
        GameObject suitLabelLine = GameCommon.FindObject(parentObj, "suit_name_line");
        SetLocalPosition(suitLabelLine, cury);

        // Up to five suit tiers. ACTIVE_NUM_ of 0 hides a tier, and each visible tier shows worn
        // count against demand.
        int suitCount = 5;
        bool bHaveSuit = suitID != 0;

        suitLabelLine.SetActiveBetter(bHaveSuit);

        UILabel suitLabel = GameCommon.FindComponent<UILabel>(parentObj, "suit_name");
        suitLabel.gameObject.SetActiveBetter(bHaveSuit);

        for (int index = 1; index < suitCount + 1; index++)
        {
            GameCommon.SetUIVisiable(parentObj, bHaveSuit, new string[] { "suit_attribute_describe_" + index });
        }

        if (bHaveSuit)
        {
            //套装属性信息
            DataTable.DataRecord suitRecord = DataCenter.mEquipGroup.GetRecord(suitID);
            if (suitRecord == null)
            {
                LOG.logError("EquipGroup DataRecord is null >>>" + suitID);
                return;
            }
            //计算所属套装是否激活     
            DataTable.DataRecord compareSuitRecord = null;
            if (compareSuitID != 0)
            {
                compareSuitRecord = DataCenter.mEquipGroup.GetRecord(compareSuitID);
            }
            string suitName = (string)suitRecord["NAME"];
            suitLabel.text = string.Format("【{0}】", suitName);
            SetLocalPosition(suitLabelLine, cury);

            cury -= gap2;
            cury -= gap;
            int curIndex = 1;
            for (int index = 1; index < suitCount + 1; index++)
            {
                int demandNum = (int)suitRecord["ACTIVE_NUM_" + index];
                string strKey = "suit_attribute_describe_" + index;

                GameCommon.SetUIVisiable(parentObj, strKey, demandNum != 0);
                if (demandNum != 0)
                {
                    curIndex = index;
                    int attrType = (int)suitRecord["ATTR_TYPE_" + index];
                    float attrValue = (float)suitRecord["ATTR_NUM_" + index];

                    string attrDes = UICommon.GetAttrTextByTypeAndNum(attrType, attrValue);
                    attrDes += string.Format("  ({0}/{1})", usingSuitCounts, demandNum);

                    // Tiers the worn count already meets are green, and the others are grey.
                    string strColor4 = usingSuitCounts >= demandNum ? strColor2 : GameCommon.GetStrColorByRGB(145, 145, 145);
                    UILabel tempLabel = GameCommon.FindComponent<UILabel>(parentObj, strKey);
                    if (tempLabel != null)
                    {
                        tempLabel.text = strColor4 + attrDes;

                        SetLocalPosition(tempLabel.gameObject, cury);

                        if (compareSuitRecord != null)
                        {
                            float compareNum = (float)compareSuitRecord["ATTR_NUM_" + index];


                            ShowIncreaseFlag(tempLabel, compareNum < attrValue);
                        }
                        else
                        {
                            ShowIncreaseFlag(tempLabel, false);
                        }

                        cury -= gap3;

                        cury -= GetUILabelAddHeight(tempLabel);

                        cury -= gap;
                    }
                }
            }
        }
    }

    /// <summary>
    /// <comment>
    /// 显示和父类缓存的记录对比后的属性增加标志
    /// </comment>
    /// </summary>
    void ShowIncreaseFlag(UILabel parentLabel, bool bVisible)
    {
        // Shows the arrow when asked and moves it to the label's printed width, so it sits just
        // after the text.
        if (parentLabel == null)
        {
            return;
        }

        GameObject flagObj = GameCommon.FindObject(parentLabel.gameObject, "increase_flag");
        if (flagObj == null)
        {
            return;
        }

        flagObj.SetActiveBetter(bVisible);
        if (bVisible)
        {
            float x = parentLabel.printedSize.x;
            Vector3 piror = flagObj.transform.localPosition;
            flagObj.transform.localPosition = new Vector3(x, piror.y,piror.z);
        }
    }
    int GetUILabelAddHeight(UILabel label)
    {
        // Integer division gives the line count. A label 60 high with font size 20 has 3 lines, so
        // 40 extra units are returned.
        int line = 1;
        line = label.height/label.fontSize;
        return (line - 1) * label.fontSize;
    }

    void SetLocalPosition(GameObject obj, float loaclPos)
    {
        // Changes only the vertical position and keeps x and z.
        if (obj == null)
        {
            return;
        }

        Vector3 pos = obj.transform.localPosition;
        obj.transform.localPosition = new Vector3(pos.x, loaclPos, pos.z);
    }

    int GetSuitGroupID(bool bUsing, DataTable.DataRecord record, ref int usingSuitCounts, int equipID = 0)
    {
        // Groups the worn equipment into sets. For a worn item it finds the set containing equipID
        // and reports that set's size. Otherwise it takes the record's GROUPID and its worn size.
        // usingSuitCounts stays as passed in when nothing matches.
        Dictionary<int, List<EquipData>> groupList = RoleEquipData.GetEquipGroups(CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList);
        int suitID = 0;
        if (bUsing)
        {

            foreach (KeyValuePair<int, List<EquipData>> kv in groupList)
            {
                bool bEnough = false;
                foreach (EquipData data in kv.Value)
                {
                    if (data.mID == equipID)
                    {
                        suitID = kv.Key;
                        usingSuitCounts = kv.Value.Count;
                        bEnough = true;
                        break;
                    }
                }
                if (bEnough)
                {
                    break;
                }
            }

        }
        else
        {
            suitID = (int)record["GROUPID"];
            if (groupList.ContainsKey(suitID))
            {
                usingSuitCounts = groupList[suitID].Count;
            }
        }
        return suitID;
    }


    void ShowAwakeCostInfo(EquipData data, DataTable.DataRecord awakeRecord)
    {
        // The cost of the next star is read from column COST_<star + 1>.
        if (data == null || awakeRecord == null)
        {
            return;
        }

        if (data.mAwakeStar >= data.mAwakeMaxStar)
        {
            return;
        }

        int cost = (int)awakeRecord[string.Format("COST_{0}", data.mAwakeStar + 1)];

        GameCommon.SetUIText(mAwakeParentObj, "cost_num", cost.ToString());
    }

    void ShowAwakeOkButton(EquipData data, DataTable.DataRecord awakeRecord)
    {
        // The button turns grey with no candidate, at maximum star, with only one copy owned or
        // without enough diamonds. The equipment and record are stored for AwakeOkButton either
        // way.
        GameObject okObj = GameCommon.FindObject(mAwakeParentObj, "awake_ok_button");
        if (okObj == null)
        {
            return;
        }

        bool bInvalid = data == null;
        eButtonLabelOutlineColor colorType = eButtonLabelOutlineColor.eYellow;
        if (bInvalid)
        {
            colorType = eButtonLabelOutlineColor.eGray;
        }
        //是否达到最大星级
        if (data != null && awakeRecord != null)
        {
            if (data.mAwakeStar < data.mAwakeMaxStar)
            {
                int count = CharacterGameData.Self.mRoleEquipData.GetEquipCountByIndex(data.mIndex);
                if (count <= 1)
                {
                    colorType = eButtonLabelOutlineColor.eGray;
                }

                int cost = (int)awakeRecord[string.Format("COST_{0}", data.mAwakeStar + 1)];
                if (!UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND, 0, cost, false))
                {
                    colorType = eButtonLabelOutlineColor.eGray;
                }
            }
            else
            {
                colorType = eButtonLabelOutlineColor.eGray;
            }
        }
        UICommon.SetButtonInfo(okObj, colorType);
        GameCommon.GetButtonData(okObj).set("EQUIP", data);
        GameCommon.GetButtonData(okObj).set("RECORD", awakeRecord);
    }

    void ShowAwakeSuccessEffect(bool visible)
    {
        // Same show-then-hide-after-one-second pattern as the refine effects.
        GameObject effecObj = GameCommon.FindObject(mAwakeParentObj, "awake_success_effect");
        if (effecObj != null)
        {
            effecObj.SetActiveBetter(visible);
        }
        if (visible)
        {
            this.StartCoroutine(WaitForSeconds(() =>
            {
                if (effecObj != null)
                {
                    effecObj.SetActiveBetter(false);
                }

            }, 1.0f));
        }
    }

    void ShowAwakeBag(bool bVisible, EquipData selectData = null)
    {
        // Showing plays the open tweens and fills the bag. Hiding deactivates the bag only after
        // its scale tween ends.
        GameObject bagObj = GameCommon.FindObject(mAwakeParentObj, "awake_bag");
        if (bagObj == null)
        {
            LOG.logError("can not find GameObject >>> awake_bag");
            return;
        }
        if (bVisible)
        {
            bagObj.SetActiveBetter(true);
            //动效
            PlayTweenAlphaAnim("cultivate_awake_bag_cancel_button", true, null, null);
            PlayTweenScaleAnim("awake_bag", true, null, null);
            ShowAwakeBagInfo(selectData);
        }
        else
        {
            PlayTweenScaleAnim("awake_bag", false, null, delegate
            {
                bagObj.SetActiveBetter(false);
            });
        }
    }

    /// <summary>
    /// <comment>
    /// 显示装备觉醒背包信息
    /// </comment>
    /// </summary>
    void ShowAwakeBagInfo(EquipData selectData)
    {
        // The list is resorted and the preselected equipment is moved to the front. Rows hold four
        // items, and there are at least five rows, so the wrap always has rows to fill.
        List<EquipData> equipList = CharacterGameData.Self.mRoleEquipData.GetEquipDataCanAwake(eEquipType.eEquip);
        equipList.Sort(SortAwakeEquip);
        
        //把当前选择的装备放到最前方
        if (selectData != null)
        {
            int index = -1;
            EquipData selectedEquip = null;
            for (int i = 0; i < equipList.Count; i++)
            {
                if (equipList[i].mID == selectData.mID)
                {
                    selectedEquip = equipList[i];
                    index = i;
                    break;
                }
            }
            if (selectedEquip != null)
            {
                equipList.RemoveAt(index);
                equipList.Insert(0, selectedEquip);
            }
        }

        int listCount = Mathf.CeilToInt(equipList.Count / 4.0f);
        int wrapMaxCount = Mathf.Max(5, listCount);
        UIWrapContent wrap = GameCommon.FindComponent<UIWrapContent>(mAwakeParentObj, "awake_wrap_content");
        wrap.cullContent = false;
        wrap.minIndex = -(wrapMaxCount - 1);
        wrap.maxIndex = 0;
        wrap.onInitializeItem = (go, wrapIndex, realIndex) =>
        {
            if (-realIndex >= 0 && -realIndex < wrapMaxCount)
            {
                go.SetActiveBetter(true);
                int gridMaxCount = 4;
                UIGrid grid = GameCommon.FindComponent<UIGrid>(go, "awake_bag_grid");
                grid.MaxCount = gridMaxCount;

                List<Transform> trans = grid.GetChildList();
                for (int index = 0; index < gridMaxCount; index++)
                {
                    GameObject itemObj = trans[index].gameObject;
                    int pos = index + (-realIndex) * gridMaxCount;
                    bool bShow = pos < equipList.Count;
                    GameObject buttonObj = GameCommon.FindObject(itemObj, "cultivate_awake_bag_icon_button");
                    buttonObj.SetActiveBetter(bShow);
                    if (bShow)
                    {
                        EquipData data = equipList[pos];
                        // The preselected item is masked, and its "IS_SELECTED" flag makes
                        // AwakeBagIconButton ignore clicks on it.
                        bool bSelected = selectData != null && selectData.mID == data.mID;

                        GameCommon.SetUIVisiable(itemObj, bSelected, new string[] { "mask_bg" });
                        //是否穿戴
                        GameCommon.SetUIVisiable(itemObj, data.mUseSlot != 0, new string[] { "using_flag" });
                        //装备外框
                        UICommon.SetResFrameSprite(itemObj, "frame_icon", RESOURCE_TYPE.RESOURCE_EQUIP, data.mIndex);
                        //显示素材图片
                        UICommon.SetResSprite(itemObj, "icon", RESOURCE_TYPE.RESOURCE_EQUIP, data.mIndex);

                        NiceData buttonData = GameCommon.GetButtonData(buttonObj);
                        buttonData.set("DATA", data);
                        buttonData.set("IS_SELECTED", bSelected);

                        UIGrid stars = GameCommon.FindComponent<UIGrid>(itemObj, "awake_grid");
                        if(stars != null)
                        {
                            int starCount = data.mAwakeStar;
                            int crownCount = starCount / 3;//一个皇冠3个星
                            int starRest = starCount % 3;//皇冠个数整除余数
                            int count = crownCount + starRest;
                            stars.MaxCount = count;
                            List<Transform> starTrans = stars.GetChildList();
                            for (int starIndex = 0; starIndex < count; starIndex++)
                            {
                                GameObject starObj = starTrans[starIndex].gameObject;

                                bool bShowCrown = starIndex < crownCount;
                                GameCommon.SetUIVisiable(starObj, bShowCrown, new string[] { "crown" });
                                GameCommon.SetUIVisiable(starObj, !bShowCrown, new string[] { "star" });
                            }
                        }

                    }

                }
            }
            else
            {
                go.SetActiveBetter(false);
            }
        };

        wrap.SortAlphabetically();

        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(wrap.transform);
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }

    int SortAwakeEquip(EquipData a, EquipData b)
    {
        // Sort keys in priority: has an attachment copy, index, worn or not, quality, awake star,
        // with directions given by the flags.
        SortListParam sortParam1 = new SortListParam(a.HaveAttachEquip(), b.HaveAttachEquip(), false);
        SortListParam sortParam2 = new SortListParam(a.mIndex, b.mIndex, true);
        SortListParam sortParam3 = new SortListParam(a.mUseSlot != 0, b.mUseSlot != 0, false);
        SortListParam sortParam4 = new SortListParam(a.mQuality, b.mQuality, false);
        SortListParam sortParam5 = new SortListParam(a.mAwakeStar, b.mAwakeStar, false);

        return UICommon.SortList(new SortListParam[] {sortParam1,sortParam2,sortParam3,sortParam4,sortParam5});
    }
    /// <summary>
    /// Redraws the awake panel with the newly created equipment and plays the success effect.
    /// </summary>
    public void AwakeSuccess(int newEquipID)
    {
        EquipData data = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(newEquipID);
        if (data == null)
        {
            LOG.logError("can not find equipData ID >>> " + newEquipID);
            return;
        }

        //刷新信息
        ShowAwakeInfo(data);
        ShowAwakeSuccessEffect(true);
    }
#endregion




    #region 界面背包

    /// <summary>
    /// <comment>
    /// 显示隐藏背包
    /// </comment>
    /// </summary>
    void ShowBag(bool bVisible)
    {
        //设置背包界面位置
        AdjustBagPosition(0);

        // AdjustBagPosition(0) runs first on every show or hide, undoing the 180 shift that a tips
        // popup in CultivateBagIconButton applies.
        CultivateButtonInfo buttonInfo = mTypeButtonDic[meCurPage];
        if (bVisible)
        {            
            mBagParentObj.SetActiveBetter(true);
            //背包界面动效
            PlayTweenAlphaAnim("cultivate_bag_cancel_button", true, null, null);
            PlayTweenScaleAnim("bag", true, null, null);

            // The equipment title and the confirm button appear only on strengthen tabs. On the
            // gem tab a single click insets directly.
            GameCommon.SetUIVisiable(mBagParentObj, IsStrengthen(), new string[] { "equip_title" });
            GameCommon.SetUIVisiable(mBagParentObj, buttonInfo.mType == (int)eCultivatePage.eGem,new string[]{"gem_title"});
            //显示
            SetBagInfos();

            GameCommon.SetUIVisiable(mBagParentObj, "cultivate_bag_select_ok_button", IsStrengthen());

            if(IsStrengthen())
            {
                SetAllLabels(GameCommon.FindObject(mBagParentObj,"cultivate_bag_select_ok_button"),GameCommon.Translate("确定"));
            }
        }
        else
        {
            PlayTweenScaleAnim("bag", false, null, delegate
            {
                mBagParentObj.SetActiveBetter(false);
            });
        }
    }

    /// <summary>
    /// <comment>
    /// 调整背包左右位置
    /// </comment>
    /// </summary>
    void AdjustBagPosition(int posX = 0)
    {
        // Sets the bag's horizontal position, then deactivates and reactivates it.
        GameObject bagObj = GetSub("bag");
        if(null != bagObj)
        { 
            bagObj.transform.localPosition = new Vector3(posX,0,0);
            bagObj.SetActiveBetter(false);
            bagObj.SetActiveBetter(true);
        }
    }

    /// <summary>
    /// <comment>
    /// 设置背包界面显示项
    /// </comment>
    /// </summary>
    void SetBagInfos()
    {
        //是否为强化界面
        bool bStrengthen = IsStrengthen();
        // On strengthen tabs the bag offers unworn equipment of the tab's kind that is not already
        // slotted and is not the current equipment, plus, on the equipment tab, stones still
        // unselected. On other tabs it lists owned gems.
        CultivateButtonInfo buttonInfo = mTypeButtonDic[meCurPage];
        eCultivatePage cultivateType = (eCultivatePage)buttonInfo.mType; 

        List<ResourceData> tempLists = new List<ResourceData>();
        if (bStrengthen)
        {
            //排序
            CharacterGameData.Self.mRoleEquipData.SortRoleEuiqpDataForConsume();
            eEquipType equipType = cultivateType == eCultivatePage.eJewelryStengthen ? eEquipType.eJewelry : eEquipType.eEquip;
            List<EquipData> equips = CharacterGameData.Self.mRoleEquipData.GetEquipDataNotUsed(equipType);
            // Filters out equipment already placed in a material slot.
            equips = equips.Where(equip => !IsConsumeDataContainEquipData(equip.mID)).ToList();
            if (equips.Contains(mCurData))
            {
                equips.Remove(mCurData);
            }

            foreach (EquipData data in equips)
            {
                ResourceData resData = new ResourceData { mDBID = data.mID, mIndex = data.mIndex, meType = RESOURCE_TYPE.RESOURCE_EQUIP, mNum = 1 };
                tempLists.Add(resData);
            }

            if (cultivateType == eCultivatePage.eStrengthen)
            {
                List<int> resList = UICommon.GetStrengthenStoneIndexList();
                for (int index = 0; index < resList.Count; index++)
                {
                    int id = resList[index];
                    ItemData data = CharacterGameData.Self.mRoleItemData.GetItemDataByID(id);
                    if (data == null)
                    {
                        continue;
                    }
                    int num = data.mNum;
                    int hadNum = 0;
                    foreach (ResourceData selectedData in mSelectDataDic.Values)
                    {
                        if (selectedData.mIndex == data.mIndex)
                        {
                            hadNum += selectedData.mNum;
                        }
                    }

                    // Only stones left after subtracting slotted ones appear, as one entry
                    // carrying the remaining count.
                    num -= hadNum;
                    if (num > 0)
                    {
                        tempLists.Add(new ResourceData { mIndex = data.mIndex, meType = RESOURCE_TYPE.RESOURCE_ITEM, mNum = num });
                    }
                }
            }
        }
        else
        {
            //镶嵌宝石
            List<ItemData> gems = CharacterGameData.Self.mRoleItemData.GetGemData();
            foreach (ItemData data in gems)
            {
                ResourceData resData = new ResourceData { mIndex = data.mIndex, meType = RESOURCE_TYPE.RESOURCE_ITEM, mNum = data.mNum };
                tempLists.Add(resData);
            }
        }

        
        int listCount = Mathf.CeilToInt(tempLists.Count/4.0f);
        // Rows hold four items. There are at least five rows for materials or four for gems, with
        // row heights of 95 and 118.
        int wrapMaxCount = Mathf.Max(bStrengthen?5:4,listCount);
        UIWrapContent wrap = GameCommon.FindComponent<UIWrapContent>(mBagParentObj,"wrap_content");
        wrap.itemSize = bStrengthen?95: 118;
        wrap.cullContent = false;
        wrap.minIndex = -(wrapMaxCount - 1);
        wrap.maxIndex = 0;
        wrap.onInitializeItem = (go, wrapIndex, realIndex) =>
        {
            if (-realIndex >= 0 && -realIndex < wrapMaxCount)
            {
                go.SetActiveBetter(true);
                int gridMaxCount = 4;
                UIGrid grid = GameCommon.FindComponent<UIGrid>(go,"bag_grid");
                grid.MaxCount = gridMaxCount;

                List<Transform> trans = grid.GetChildList();
                for (int index = 0; index < gridMaxCount; index++)
                {
                    GameObject itemObj = trans[index].gameObject;
                    int pos = index +(- realIndex) * gridMaxCount;
                    bool bShow = pos < tempLists.Count;
                    GameObject buttonObj = GameCommon.FindObject(itemObj, "cultivate_bag_icon_button");
                    buttonObj.SetActiveBetter(bShow);
                    if (bShow)
                    {
                        ResourceData data = tempLists[pos];

                        UILabel numLabel = GameCommon.FindComponent<UILabel>(itemObj, "num");
                        if (numLabel != null)
                        {
                            numLabel.text = data.mNum.ToString();
                            // The count is shown only above 1, and names only for gems.
                            numLabel.gameObject.SetActiveBetter(data.mNum > 1);
                        }

                        UILabel nameLabel = GameCommon.FindComponent<UILabel>(itemObj, "name");
                        if (nameLabel != null)
                        {
                            nameLabel.gameObject.SetActiveBetter(!bStrengthen);
                            if (!bStrengthen)
                            {
                                UICommon.SetResName(nameLabel, data.meType, data.mIndex, data.mNum);
                            }
                        }
                                     
                        bool bSelected = IsSelect(data);
                        GameCommon.SetUIVisiable(itemObj, bSelected, new string[] { "select_bg" });
                        //装备外框
                        UICommon.SetResFrameSprite(itemObj, "frame_icon", data.meType, data.mIndex);

                        //显示素材图片
                        UISprite resIcon = GameCommon.FindComponent<UISprite>(itemObj, "cultivate_bag_icon");
                        UICommon.SetResSprite(resIcon.gameObject, (int)data.meType, data.mIndex);

                        //显示装备属性等级信息
                        GameCommon.SetUIVisiable(itemObj, false, new string[] { "quality" });
                        if (data.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
                        {
                            GameCommon.SetUIVisiable(itemObj, true, new string[] { "quality" });
                            int quality = UICommon.GetResourceQuality(data.meType, data.mIndex);
                            GameCommon.SetAllLabelText(itemObj, "quality", UICommon.GetResourceQualityNameAndColor(quality));
                        }

                        BoxCollider2D colider2D = buttonObj.GetComponent<BoxCollider2D>();
                        if (colider2D != null)
                        {
                            // The collider covers the whole cell, so taps anywhere in it register.
                            colider2D.size = new Vector2(grid.cellWidth,wrap.itemSize);
                        }

                        NiceData buttonData = GameCommon.GetButtonData(buttonObj);
                        buttonData.set("DATA", data);
                        buttonData.set("IS_SELECTED", bSelected);
                    }
                }
            }
            else
            {
                go.SetActiveBetter(false);
            }
        };

        wrap.SortAlphabetically();

        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(wrap.transform);
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// <comment>
    /// 添加或删除背包暂时选择信息
    /// </comment>
    /// </summary>
    void AddOrRemoveBagTempSelectedList(ResourceData data, bool bAdd)
    {
        if (bAdd)
        {
            // Picks wait here until SelectOKButton moves them into slots or SelectCancelButton
            // discards them.
            mBagTempSelectedList.Add(data);
        }
        else
        {
            mBagTempSelectedList.Remove(data);
        }
    }

    /// <summary>
    /// <comment>
    /// 是否已经被选中
    /// </comment>
    /// </summary>
    bool IsSelect(ResourceData data)
    {
        // Matches on database id, type and index. Because stones share an index, choosing one
        // stone marks the whole stone entry as selected.
        if (mBagTempSelectedList == null)
        {
            return false;
        }
        foreach (ResourceData tempData in mBagTempSelectedList)
        {
            if (tempData.mDBID == data.mDBID && tempData.meType == data.meType && tempData.mIndex == data.mIndex)
            {
                return true;
            }
        }
        return false;
    }

    void CloseEquipOrFashionTips()
    {
        // 关闭提示窗口
        UI.CloseWindow("FrangmentEquipTipsWindow",true);
        UI.CloseWindow("FrangmentFashionTipsWindow",true);
    }

    /// <summary>
    /// <comment>
    /// 打开不同类型的强化加入界面
    /// </comment>
    /// </summary>
    public void OpenCultivateTypeWindow(NiceData data)
    {
        // Ignores clicks on the current tab, invalid indices, tabs not yet open and functions the
        // player has not unlocked. Otherwise it switches tab, reselects the first equipment and
        // redraws.
        int page = (int)data.get("PAGE");
        if (meCurPage == page)
        {
            return;
        }

        if(page >= mTypeButtonDic.Count)
        {
            return;
        }

        CultivateButtonInfo buttonInfo = mTypeButtonDic[page];
        eCultivatePage type = (eCultivatePage)buttonInfo.mType;
        if(type == eCultivatePage.eClose)
        {
            UI.ShowTopMessage(GameCommon.Translate("暂未开放,敬请期待"));
            return;
        }

        if(buttonInfo.mFunctionIndex != -1 && !OpenFunction.FunctionMessage(buttonInfo.mFunctionIndex))
        {
            return;
        }
        meCurPage = page;

        //设置选择的地方
        ShowTypeButtonSelectInfo();
        
        // On this path only the awake tab hides the left list, and other tabs reselect their first
        // item without a tween.
        bool bVisible = type != eCultivatePage.eAwake;
        VisibleEquipList(bVisible);
        if(bVisible)
        {
            ShowEquipList(false, true);
        }
        VisibleParentObj();

        //显示界面信息
        ShowPageInfo();
    }

    /// <summary>
    /// <comment>
    /// 装备强化界面左边单个装备按钮
    /// </comment>
    /// </summary>
    public void CultivateIconButton(NiceData data)
    {
        // The strengthen selection belonged to the previous equipment, so it is cleared before the
        // selection changes.
        int dbid = (int)data.get("ID");
        //清空选择信息
        mSelectDataDic.Clear();
        //设置当前选择的装备信息
        SetSelectEquipData(dbid);
        //刷新装备列表
        ShowEquipList(false);
        //刷新当前选中的物体信息
        ShowPageInfo();
    }

    /// <summary>
    /// <comment>
    /// 消耗材料
    /// </comment>
    /// </summary>
    public void ConsumeItemIconButton(NiceData data)
    {
        //移除父类信息
        int pos = (int)data.get("POS");
        // Removing a slot leaves a gap. GetStrengthenConsumeEmptyPos fills the lowest gap first on
        // the next add.
        if (mSelectDataDic.ContainsKey(pos))
        {
            mSelectDataDic.Remove(pos);
        }
        ShowStrengthenPreviewInfo();
        ShowAddAttrInfo();
        ShowAllConsumeItems();
        SetStrengthenButtonInfo();
    }

    /// <summary>
    /// <comment>
    /// 消耗材料界面增加材料
    /// </comment>
    /// </summary>
    public void AddConsumeFlagButton(NiceData data)
    {
        // The bag can only be opened when equipment is selected.
        if (mCurData == null)
        {
            MessageNoWear();
            return;
        }

        ShowBag(true);
    }


    /// <summary>
    /// 强化界面自动添加
    /// </summary> 
    public void StrengthenAutoButton(NiceData data)
    {
        // Requires a selection, a level below the maximum and a free slot. On success everything
        // that depends on the selection is redrawn. Otherwise a message names the missing kind of
        // material.
        if (mCurData == null)
        {
            MessageNoWear();
            return;
        }
        if (mCurData.IsMaxStrengthenLevel())
        {
            UI.ShowTopMessage(GameCommon.Translate("已达到最大强化等级"));
            return;
        }
        if (mSelectDataDic.Count == 5)
        {
            return;
        }
        if (AutoAddConsumeDataForStrengthen(true))
        {
            ShowStrengthenPreviewInfo();
            ShowAddAttrInfo();
            ShowAllConsumeItems();
            SetStrengthenButtonInfo();
        }
        else
        {
            CultivateButtonInfo buttonInfo = mTypeButtonDic[meCurPage];
            bool bJewelryStrenghten = buttonInfo.mType == (int)eCultivatePage.eJewelryStengthen;
            string tempStr = string.Format(GameCommon.Translate("没有符合献祭条件的{0}"),
                bJewelryStrenghten ? GameCommon.Translate("饰品") : GameCommon.Translate("装备"));

            UI.ShowTopMessage(tempStr);
        }
    }

    /// <summary>
    /// <comment>
    /// 强化界面强化按钮
    /// </comment>
    /// </summary>
    public void StrengthenOKButton(NiceData data)
    {
        // The buffer holds the equipment count, each equipment database id, the stone count and
        // each stone index. Slots {1: equipment 501, 2: stone 20, 3: stone 20} write 1, 501, 2,
        // 20, 20.
        if (mCurData == null)
        {
            MessageNoWear();
            return;
        }

        if (mCurData.IsMaxStrengthenLevel())
        {
            UI.ShowTopMessage(GameCommon.Translate("已达到最大强化等级"));
            return;
        }
        if (mSelectDataDic.Count != 0)
        {
            int equipCount = 0;
            int itemCount = 0;
            foreach (ResourceData selectedData in mSelectDataDic.Values)
            {
                if (selectedData.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
                {
                    equipCount++;
                }
                else if (selectedData.meType == RESOURCE_TYPE.RESOURCE_ITEM)
                {
                    itemCount++;
                }
            }

            DataBuffer buffer = new DataBuffer(64);
            buffer.write(equipCount);
            foreach (ResourceData selectedData in mSelectDataDic.Values)
            {
                if (selectedData.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
                {
                    buffer.write(selectedData.mDBID);
                }
            }

            buffer.write(itemCount);
            foreach (ResourceData selectedData in mSelectDataDic.Values)
            {
                if (selectedData.meType == RESOURCE_TYPE.RESOURCE_ITEM)
                {
                    buffer.write(selectedData.mIndex);
                }
            }

            Logic.tEvent evt = Net.StartEvent("CS_EquipIntensify");
            evt.set("DBID", mCurData.mID);
            evt.set("DATABUFFER", buffer);
            evt.Start();
        }
        else
        {
            // Sending with no materials is refused with an error code message.
            UI.ShowTopMessage(ERROR_CODE.ERROR_EQUIP_NEED_SELECT_EQUIP);
        }
    }


    /// <summary>
    /// <comment>
    /// 精炼界面强化按钮
    /// </comment>
    /// </summary>
    public void RefineOKButton(NiceData data)
    {
        // Relies on the "NO_AMX" and "ENOUGH" flags stored by ShowCostItemInfo on the button, so
        // refine costs must have been drawn before a click.
        if (mCurData == null)
        {
            MessageNoWear();
            return;
        }

        bool bMaxLevel = (bool)data.get("NO_AMX");
        if (!bMaxLevel)
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_MAX_FORGE_LEVEL);
            return;
        }

        bool bEnoughMatierl = (bool)data.get("ENOUGH");
        if (!bEnoughMatierl)
        {
            UI.ShowTopMessage(GameCommon.Translate("资源不足"));
            return;
        }
        //发包等待返回
        Logic.tEvent evt = Net.StartEvent("CS_EquipForge");
        evt.set("DBID", mCurData.mID);
        evt.Start();
    }

    /// <summary>
    /// <comment>
    /// 背包界面单个材料点击按钮
    /// </comment>
    /// </summary>
    public void CultivateBagIconButton(NiceData data)
    {
        // On strengthen tabs a pick is accepted only while pending picks stay below the free
        // slots, or when deselecting. With 3 slots filled and 2 pending, 2 < 2 fails and the limit
        // message appears.
        CultivateButtonInfo buttonInfo = mTypeButtonDic[meCurPage];
        ResourceData resData = (ResourceData)data.getObject("DATA");
        if (IsStrengthen())
        {
            bool bSelected = (bool)data.get("IS_SELECTED");
            //不超过选择上限
            if (mBagTempSelectedList.Count < 5 - mSelectDataDic.Count || bSelected)
            {
                //强化素材数量为1,加入选中项
                resData.mNum = 1;

                GameObject parent = data.getObject("BUTTON") as GameObject;
                //选择框
                GameCommon.SetUIVisiable(parent, "select_bg", !bSelected);
                //放入暂时查询列表中
                AddOrRemoveBagTempSelectedList(resData, !bSelected);

                // Flipping the stored flag makes the next click on the same cell a deselect.
                parent.GetComponent<UIButtonEvent>().mData.set("IS_SELECTED", !bSelected);

                //打开弹窗
                if (!bSelected)
                {
                    string tipsWinStr = string.Empty;
                    EquipData equipData = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(resData.mDBID);
                    if (equipData != null)
                    {
                        tipsWinStr = "FrangmentEquipTipsWindow";
                    }

                    // Only equipment gets a tips popup. It opens at -220, and the bag moves to 180
                    // so they sit side by side.
                    if (!string.IsNullOrEmpty(tipsWinStr))
                    {
                        // 先关闭之前打开的
                        UI.CloseWindow(tipsWinStr,true);                       
                        FrangmentTipsWindow tipsWin = UI.OpenWindow(tipsWinStr, equipData) as FrangmentTipsWindow;
                        if (tipsWin != null)
                        {
                            tipsWin.SetPosition(new Vector3(-220, 0, 0));
                        }
                        AdjustBagPosition(180);
                    }
                }
            }
            else
            {
                UI.ShowTopMessage(ERROR_CODE.ERROR_EQUIP_MAX_COUNT);
            }
        }
        else if (buttonInfo.mType == (int)eCultivatePage.eGem)
        {
            //发包
            Logic.tEvent evt = Net.StartEvent("CS_EquipmentInsetGem");
            evt.set("EQUIP_DBID", mCurData.mID);
            evt.set("GEM_ID", resData.mIndex);
            evt.set("SLOT", mCurAddGemPos);
            evt.Start();
        }
    }

    /// <summary>
    /// <comment>
    /// 背包界面中确定按钮
    /// </comment>
    /// </summary>
    public void SelectOKButton(NiceData data)
    {
        //强化材料已经选中
        if (mBagTempSelectedList.Count != 0)
        {
            // Moves pending picks into slots, clears them, and redraws preview, bonuses, slots and
            // buttons before closing the bag and any tips.
            AddConsumeDataForStrengthen();

            mBagTempSelectedList.Clear();
            ShowStrengthenPreviewInfo();
            ShowAddAttrInfo();
            ShowAllConsumeItems();
            SetStrengthenButtonInfo();
            //关闭背包界面
            ShowBag(false);
            //关闭装备tips
            CloseEquipOrFashionTips();
        }
        else
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_EQUIP_NEED_SELECT_EQUIP);
        }
    }

    /// <summary>
    /// <comment>
    /// 背包界面中取消按钮
    /// </comment>
    /// </summary>
    public void SelectCancelButton(NiceData data)
    {
        // Discards pending picks without touching the slots.
        mBagTempSelectedList.Clear();
        ShowBag(false);
        CloseEquipOrFashionTips();
    }

    /// <summary>
    /// <comment>
    /// 装备宝石镶嵌加加号按钮
    /// </comment>
    /// </summary>
    public void AddGemFlagButton(NiceData data)
    {
        int pos = (int)data.get("POS");
        // Must be stored before the bag opens, because the inset request and the fill effect read
        // it.
        mCurAddGemPos = pos;
        ShowBag(true);
    }

    /// <summary>
    /// <comment>
    /// 宝石图标按钮
    /// </comment>
    /// </summary>
    public void GemIconButton(NiceData data)
    {
        int pos = (int)data.get("POS");
        int gemID = (int)data.get("ID");
        // The tips window is configured before Open. The unload callback captures this click's
        // socket, so each callback unloads the socket it was opened for.
        GemTipsWindow window = (UI.GetWindow("GemTipsWindow")) as GemTipsWindow;
        window.set("EQUIP_ID", mCurData.mID);
        window.set("POS", pos);
        window.mbNotNeedShowCount = true;
        window.mUnloadCallBack = () =>
        {
            CallBackUnloadGem(pos);
        };
        window.mUpgratedCallBack = CallBackUpgratedGemResult;
        window.Open(gemID);
    }

    /// <summary>
    /// <comment>
    /// 宝石升级按钮
    /// </comment>
    /// </summary>
    public void GemCanUpgradeButton(NiceData data)
    {
        int pos = (int)data.get("POS");
        int gemID = (int)data.get("ID");
        // Opens the upgrade window for the gem in this socket and redraws through
        // CallBackUpgratedGemResult when it finishes.
        GemUpgratedWindow window = (UI.GetWindow("GemUpgratedWindow")) as GemUpgratedWindow;
        window.set("EQUIP_ID", mCurData.mID);
        window.set("POS", pos);

        window.mUpgratedCallBack = CallBackUpgratedGemResult;
        window.Open(gemID);
    }

    /// <summary>
    /// <comment>
    /// 增加宝石锻造值
    /// </comment>
    /// </summary>
    public void AddForgeNumButton(NiceData data)
    {
        GemDescomposeWindow window = (UI.GetWindow("GemDescomposeWindow")) as GemDescomposeWindow;
        if (window != null)
        {
            window.Open(true);
            // The callback is set after Open and refreshes forge points, sockets and badges only
            // if this window is still open.
            window.mDescomposeCallBack = () =>
            {
                if (IsOpen())
                {
                    SetForgePoint();
                    SetGemInfo();
                    ShowNewIcon();
                }
            };
        }
    }

    /// <summary>
    /// <comment>
    /// 附魔界面重置属性加号换属性按钮
    /// </comment>
    /// </summary>
    public void ChangeEnchantmentButton(NiceData data)
    {
        if (mCurData == null)
        {
            return;
        }

        // Passes the selected equipment to ChangeEnchantmentWindow.
        UI.OpenWindow("ChangeEnchantmentWindow", mCurData);
    }

    /// <summary>
    /// <comment>
    /// 附魔升星按钮
    /// </comment>
    /// </summary>
    public void EnchantmentRisingStarButton(NiceData data)
    {
        // A stored message means a precondition failed, so it is shown and nothing is sent.
        string message = (string)data.get("MESSAGE");
        if (!string.IsNullOrEmpty(message))
        {
            UI.ShowTopMessage(message);
            return;
        }

        int itemCount = 0;
        int equipCount = 0;
        foreach (EnchantmentConsume consume in mEnchantmentSelectConsume)
        {
            if (consume.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
            {
                equipCount++;
            }
            else if (consume.meType == RESOURCE_TYPE.RESOURCE_ITEM)
            {
                itemCount++;
            }
        }

        // Buffer: equipment count, each equipment database id, fragment count, then one (index,
        // count) pair per fragment entry.
        DataBuffer buffer = new DataBuffer(64);
        buffer.write(equipCount);
        foreach (EnchantmentConsume consume in mEnchantmentSelectConsume)
        {
            if (consume.meType == RESOURCE_TYPE.RESOURCE_EQUIP)
            {
                buffer.write(consume.mID);
            }
            
        }

        buffer.write(itemCount);
        foreach (EnchantmentConsume consume in mEnchantmentSelectConsume)
        {
            if (consume.meType == RESOURCE_TYPE.RESOURCE_ITEM)
            {
                buffer.write(consume.mIndex);
                buffer.write(consume.mNum);
            }
        }
        int equipID = mCurData.mID;
        NetRequest request = Net.StartEvent("CS_EquipAttachMagic") as NetRequest;
        request.set("EQUIP_ID",equipID);
        request.set("DATABUFFER", buffer);
        // On success the cached star and exp are replaced by the server's values, with a message
        // when the star rose. The screen is redrawn only if the window is still open.
        request.Start((resp) =>
        {
            int result = (int)resp["RESULT"];
            if (result == (int)ERROR_CODE.ERROR_SUCCESS)
            {
                EquipData equipData = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(equipID);
                if(null != equipData)
                {
                    int prerStar = equipData.mEnchantmentStar;
                    equipData.mEnchantmentStar = (int)resp.get("ATTM_STAR");
                    equipData.mEnchantmentExp = (int)resp.get("ATTM_EXP");  
                    if(prerStar < equipData.mEnchantmentStar)
                    {
                        UI.ShowTopMessage(GameCommon.Translate("附魔属性升星成功"));
                    }
                }
                if (IsOpen())
                {
                    EnchantmentChangeSuccess(equipID);
                }
            }
            else
            {
                UI.ShowTopMessage((ERROR_CODE)result);
            }
        });
    }

    /// <summary>
    /// <comment>
    /// 附魔页面装备消耗存在的数量减号按钮
    /// </comment>
    /// </summary>
    public void EnchantmentReduceFlagButton(NiceData data)
    {
        // Lowers the selection, redraws only the clicked cell, then recomputes cost, button state,
        // star grid and preview.
        int pos = (int)data.get("POS");
        //已经存在列表减少一个
        AddOrRemoveEnchantmentSelectConsume(pos, false);

        GameObject parent = data.getObject("PARENT") as GameObject;
             
        //更新当前选择的信息
        EnchantmentConsume consume = GetEnchantmentConsume(pos, mEnchtmentTotalConsume);
        if (consume.mIndex == 0)
        {
            LOG.logError("EnchantmentConsume is Error >>> " + pos);
            return;
        }
        ShowEnchantmentSingleChangeInfo(parent, consume);

        ShowEnchantmentRisingStarButttonAndCostInfo();

        int previewStarLevel = mCurData.mEnchantmentStar;
        int previewStarExp = mCurData.mEnchantmentExp;
        CalculationPreviewInfo(ref previewStarLevel, ref previewStarExp);
        ShowEnchantmentStarGrid(previewStarLevel);
        ShowEnchantmentPreviewInfo(previewStarLevel, previewStarExp);
    }

    /// <summary>
    /// <comment>
    /// 附魔按钮选择信息
    /// </comment>
    /// </summary>
    public void EnchantmentItemIconButton(NiceData data)
    { 
        // Ignores clicks when nothing of this entry remains, then follows the same redraw order as
        // the minus button.
        int surplus = (int)data.get("SURPLUSE");
        if(surplus <= 0)
        {
            return;
        }
        int pos = (int)data.get("POS");       
        AddOrRemoveEnchantmentSelectConsume(pos, true);
       
        GameObject parent = data.getObject("PARENT") as GameObject;
        
        //更新当前选择的信息
        EnchantmentConsume consume = GetEnchantmentConsume(pos, mEnchtmentTotalConsume);
        if (consume.mIndex == 0)
        {
            LOG.logError("EnchantmentConsume is Error >>> " + pos);
            return;
        }
        ShowEnchantmentSingleChangeInfo(parent,consume);
        
        ShowEnchantmentRisingStarButttonAndCostInfo();

        int previewStarLevel = mCurData.mEnchantmentStar;
        int previewStarExp = mCurData.mEnchantmentExp;
        CalculationPreviewInfo(ref previewStarLevel, ref previewStarExp);
        ShowEnchantmentStarGrid(previewStarLevel);
        ShowEnchantmentPreviewInfo(previewStarLevel, previewStarExp);        
    }

    public void AwakeIconButton(NiceData data)
    {
        // Opens the awake bag with the equipment the button stored, shown first and masked.
        EquipData equipData = data.getObject("DATA") as EquipData;
        //觉醒装备 被素材
        ShowAwakeBag(true, equipData);
    }

    public void AwakeOkButton(NiceData data)
    {
        // Picks any other owned copy with the same index as the attachment and checks the diamond
        // cost. It then sends the fusion, which consumes both copies and returns a new equipment.
        EquipData oldData = data.getObject("EQUIP") as EquipData;
        if (oldData == null)
        {
            UI.ShowTopMessage(GameCommon.Translate("没有可以觉醒的装备"));
            return;
        }

        if (oldData.mAwakeStar >= oldData.mAwakeMaxStar)
        {
            UI.ShowTopMessage(GameCommon.Translate("已经达到最大觉醒星级"));
            return;
        }
        //查找附加装备
        IEnumerable<EquipData> equipDatas = CharacterGameData.Self.mRoleEquipData.GetAllEquipsByIndex(oldData.mIndex);
        EquipData attachData = null;
        foreach (EquipData equip in equipDatas)
        {
            if (equip.mID != oldData.mID)
            {
                attachData = equip;
                break;
            }
        }
        if (attachData == null)
        {
            UI.ShowTopMessage(GameCommon.Translate("没有附加装备"));
            return;
        }

        DataTable.DataRecord awakeRecord = data.getObject("RECORD") as DataTable.DataRecord;
        if (awakeRecord != null)
        {
            int cost = (int)awakeRecord[string.Format("COST_{0}",oldData.mAwakeStar + 1)];
            if(!UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND, 0, cost, true))
            {
                return;
            }
        }

        int oldEquipID = oldData.mID;
        int attachEquipID = attachData.mID;
        NetRequest request = Net.StartEvent("CS_EquipFusion") as NetRequest;
        request.set("DBID_1", oldEquipID);
        request.set("DBID_2", attachEquipID);
        request.Start((resp) =>
        {
            ERROR_CODE ec = (ERROR_CODE)(int)resp.get("RESULT");
            if (ec != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(ec);
                return;
            }

            // Both source copies are removed and the new record is added locally before the open
            // check, so the inventory stays current either way.
            CharacterGameData.Self.mRoleEquipData.RemoveEquipDataByID(oldEquipID);
            CharacterGameData.Self.mRoleEquipData.RemoveEquipDataByID(attachEquipID);

            DataTable.DataRecord record = resp.getObject("NEW_EQUIP") as DataTable.DataRecord;
            EquipData newData = RoleEquipData.InitEquipDataByServerRecord(record);

            UICommon.AddCharacterItemAndEquipBag(RESOURCE_TYPE.RESOURCE_EQUIP, newData.mID, newData.mIndex, 1, true);

            // If the new equipment is worn, the character registers it and swaps the model part,
            // but only when the record gives both a replacement index and a part.
            if (newData.mUseSlot != 0)
            {
                DataTable.DataRecord equipRecord = newData.mConfigRecord;
                if (equipRecord != null && Character.Self != null)
                {
                    int index = newData.mIndex;
                    int type = newData.mType;

                    int newIndex = (int)equipRecord["CHANGE_INDEX"];
                    int changePart = (int)equipRecord["CHANGE_PART"];

                    Character.Self.AddUseEquip(type, index);
                    if (newIndex != 0 && changePart != 0)
                    {
                        eEquipShowPriority priority = UICommon.GetEquipShowPriority(type);
                        Character.Self.AddOrRemoveChangeModelPartData(changePart, priority, newIndex);
                        Character.Self.StartChangeModelPart(changePart);
                    }
                }
            }

            if (!IsOpen())
            {
                return;
            }
            //刷新界面
            AwakeSuccess(newData.mID);


        });
    }

    public void AwakeBagCloseButton(NiceData data)
    {
        ShowAwakeBag(false);
    }

    /// <summary>
    /// Clicking the item already selected does nothing. Another item closes the bag and redraws the
    /// awake panel for it.
    /// </summary>
    public void AwakeBagIconButton(NiceData data)
    {
        bool bSelected = (bool)data.get("IS_SELECTED");
        if (bSelected)
        {
            return;
        }

        EquipData equipData = data.getObject("DATA") as EquipData;
        ShowAwakeBag(false);
        ShowAwakeInfo(equipData);
    }
    #endregion
}
