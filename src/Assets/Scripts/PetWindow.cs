/*
 * Runs the pet management window. It lists every pet in the role's pet list, shows the selected
 * pet's model, stats, equipment slots, skills, fragment progress and feeding panel, and sends pet
 * requests to the server. Open and Refresh put a pet in mCurPetData, read its star ratio, merge
 * its attribute sources into mCurPetAttrList and then draw each part; picking another pet repeats
 * those steps. The star ratio has to be read before the attribute list is built, because every
 * row's level growth is multiplied by it. Button handlers registered in Init check local state and
 * start CS_ network events, and the *Success methods write server results into the shared PetData
 * and only redraw when the window is open.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Logic;

public class PetWindow : tWindow
{
    /// <summary>
    /// Model shown in the main info panel (slot number 0 in CreatPetObject). It is rebuilt by
    /// ShowCurPetModel and destroyed in OnClose.
    /// </summary>
    private PetObject mPetObj;
    /// <summary>
    /// Model shown inside the popups for rising star, evolve and compose (slot number 1). It is
    /// replaced each time ShowPetModel runs with number 1.
    /// </summary>
    private PetObject mPetObj1;
    /// <summary>
    /// Set once the repeat-play sequence has finished and the idle animation is back, so later
    /// Spine End events on the model do nothing.
    /// </summary>
    private bool mbAnimationEnd = false;
    /// <summary>
    /// Number of times the current one-shot animation has started. The End handler in
    /// CreatPetObject replays it while this is below 2, which gives two plays in total.
    /// </summary>
    private int mPlayAnimTimes = 0;
    /// <summary>
    /// Name of the animation that the End handler replays. When it is empty, the handler goes
    /// straight to idle.
    /// </summary>
    private string mPlayAnimName = string.Empty;

    private PetData mCurPetData;
    private List<PetAttrClass> mCurPetAttrList = new List<PetAttrClass>();
    /// <summary>
    /// Index of the skill slot highlighted in the skill grid, with -1 meaning none. ShowCurPetSkill
    /// compares it with each slot index to place selected_flag.
    /// </summary>
    private int mCurPetSkillSlot;

    /// <summary>
    /// Growth multiplier for the current star level, read from global config by
    /// InitCurPetStarRatio. Every per-level attribute gain is scaled by it.
    /// </summary>
    private float mStarRatio;

    private GameObject mMessageObj;
    private GameObject mSelectPetInfoObj;

    /// <summary>
    /// Last value produced by the experience animation, stored as level plus fraction (for example
    /// 5.4). A new animation starts from here if the previous one has not finished.
    /// </summary>
    private float mNowPercent;
    /// <summary>
    /// Periodic update event that calls ExpUpdate every 0.02 seconds while the experience bar
    /// animates. It is finished when the bar is set directly or when the window closes.
    /// </summary>
    private tEvent mExpUpdateEvt;
    private ValueAnimation mExpAni;
    /// <summary>
    /// Cached "feed" child, fetched the first time ShowFeed or ShowCurPetExp needs it.
    /// </summary>
    private GameObject mFeedParentObj;

    /// <summary>
    /// One attribute row, keyed by mType. Values from pet config, evolve record and worn equipment
    /// are summed into it by AddAttrInCurPetAttrList.
    /// </summary>
    private class PetAttrClass
    {
        public int mType;
        public float mInitNum;
        public float mAttrLevel;
        public float mEquipAttrNum;
        public float mEvolveAttrNum;
        public float mTotalNum;
        public string mAttrName = string.Empty;
        public string mGrowUpCal = string.Empty;

        /// <summary>
        /// Reads the display name for mType from the item attribute table.
        /// </summary>
        public void InitName()
        {
            mAttrName = (string)DataCenter.mItemAttribute.GetData(mType, "ITEM_ATTRIBUTE_TEXT");
        }

        /// <summary>
        /// Total = base value + summed level growth + equipment bonus + evolve bonus. Example:
        /// mInitNum 100, no formula, mAttrLevel 10, star ratio 1.5, level 4: the growth loop adds
        /// 15 three times (levels 1 to 3), which gives 45, so the total is 145 plus the equipment
        /// and evolve values.
        /// </summary>
        public void InitTotalNum(float starRatio, int petLevel)
        {
            float lvAttrNum = GetTotalLevelGrowUpNum(starRatio, petLevel);
            mTotalNum = mInitNum + lvAttrNum + mEquipAttrNum + mEvolveAttrNum;
        }

        /// <summary>
        /// With no growth formula the gain is linear, the same starRatio * mAttrLevel at every
        /// level, and nextLevel is ignored. Otherwise the formula string is evaluated at nextLevel
        /// and the result is scaled by the star ratio.
        /// </summary>
        public float GetNextLevelGrowUpAttrNum(float starRatio, int nextLevel)
        {
            if (string.IsNullOrEmpty(mGrowUpCal))
            {
                return starRatio * mAttrLevel;
            }

            return starRatio * UICommon.GetFloatNumByFormula(mGrowUpCal, nextLevel);
        }

        /// <summary>
        /// Adds the gains for levels 1 through petLevel - 1. A level-1 pet therefore gets no
        /// growth, and a level of 0 or below skips the loop and returns 0.
        /// </summary>
        private float GetTotalLevelGrowUpNum(float starRatio, int petLevel)
        {
            float attrVal = 0;
            for (int i = 1; i < petLevel; ++i)
            {
                attrVal += GetNextLevelGrowUpAttrNum(starRatio, i);
            }
            return attrVal;
        }
    }

    /// <summary>
    /// Binds UI button event names to handler methods of this window, looked up by the method name
    /// string. The four cancel and close buttons all go to PetCloseSmallWindow, which hides
    /// whatever object the button's CLOSE_OBJ data points to.
    /// </summary>
    public override void Init()
    {
        EventCenter.StaticRegister("Button_add_apple_button", new WindowEventFactory(this, "AddAppleButton"));
        EventCenter.StaticRegister("Button_add_milk_button", new WindowEventFactory(this, "AddMilkButton"));
        EventCenter.StaticRegister("Button_add_faragment_icon_button", new WindowEventFactory(this, "AddFaragmentIconButton"));
        EventCenter.StaticRegister("Button_select_pet_button", new WindowEventFactory(this, "SelectPetButton"));
        EventCenter.StaticRegister("Button_select_pet_equip_button", new WindowEventFactory(this, "SelectPetEquipButton"));
        EventCenter.StaticRegister("Button_change_pet_name_button", new WindowEventFactory(this, "ChangePetNameButton"));
        EventCenter.StaticRegister("Button_change_pet_greeting_button", new WindowEventFactory(this, "ChangePetGreetingButton"));
        EventCenter.StaticRegister("Button_pet_evolve_button", new WindowEventFactory(this, "PetEvolveButton"));
        EventCenter.StaticRegister("Button_pet_compose_button", new WindowEventFactory(this, "PetComposeButton"));
        EventCenter.StaticRegister("Button_pet_feed_button", new WindowEventFactory(this, "PetFeedButton"));
        EventCenter.StaticRegister("Button_pet_fight_button", new WindowEventFactory(this, "PetFightButton"));
        EventCenter.StaticRegister("Button_pet_skill_icon", new WindowEventFactory(this, "PetSkillIcon"));
        EventCenter.StaticRegister("Button_pet_close_small_window", new WindowEventFactory(this, "PetCloseSmallWindow"));
        EventCenter.StaticRegister("Button_pet_greet_cancel_button", new WindowEventFactory(this, "PetCloseSmallWindow"));
        EventCenter.StaticRegister("Button_pet_change_name_cancel_button", new WindowEventFactory(this, "PetCloseSmallWindow"));
        EventCenter.StaticRegister("Button_pet_input_name_cancel_button", new WindowEventFactory(this, "PetCloseSmallWindow"));
        EventCenter.StaticRegister("Button_select_food_button", new WindowEventFactory(this, "SelectFoodButton"));
        EventCenter.StaticRegister("Button_pet_feed_back_button", new WindowEventFactory(this, "PetFeedBackButton"));
        EventCenter.StaticRegister("Button_ui_pet_button", new WindowEventFactory(this, "UIPetButton"));
        EventCenter.StaticRegister("Button_pet_equip_window_button", new WindowEventFactory(this, "PetEquipWindowButton"));
        EventCenter.StaticRegister("Button_pet_skill_upgrade_button", new WindowEventFactory(this, "PetSkillUpgradeButton"));
        EventCenter.StaticRegister("Button_pet_skill_back_button", new WindowEventFactory(this, "PetSkillBackButton"));
        EventCenter.StaticRegister("Button_pet_greet_ok_button", new WindowEventFactory(this, "PetGreetOkButton"));
        EventCenter.StaticRegister("Button_pet_input_name_ok_button", new WindowEventFactory(this, "PetInputNameOkButton"));
        EventCenter.StaticRegister("Button_pet_change_name_ok_button", new WindowEventFactory(this, "PetChangeNameOkButton"));

        // Registers the outgoing request types started later through Net.StartEvent. A name that
        // is not registered here cannot be started by the handlers below.
        Net.Register("CS_RequestPetList", new DefineFactory<CS_RequestPetList>(0, true));
        Net.Register("CS_SetPetName", new DefineFactory<CS_SetPetName>(0, true));
        Net.Register("CS_SetPetTip", new DefineFactory<CS_SetPetTip>(0, true));
        Net.Register("CS_UsePet", new DefineFactory<CS_UsePet>(0, true));
        Net.Register("CS_FeedPet", new DefineFactory<CS_FeedPet>(0, true));
        Net.Register("CS_PetEvolve", new DefineFactory<CS_PetEvolve>(0, true));
        Net.Register("CS_PetCombine", new DefineFactory<CS_PetCombine>(0, true));
        Net.Register("CS_PetStarLevelUp", new DefineFactory<CS_PetStarLevelUp>(0, true));
        Net.Register("CS_UsePetEquip", new DefineFactory<CS_UsePetEquip>(0, true));
        Net.Register("CS_PetSkillLevelUp", new DefineFactory<CS_PetSkillLevelUp>(0, true));
    }

    public override void Open(object param)
    {
        // The base Open runs first, so the window's UI objects exist before the close button is
        // hooked and before Refresh looks up children.
        base.Open(param);
        CloseWinButton();

        // Clears the skill highlight before Refresh draws the skill grid, so no slot from a
        // previous visit shows as selected.
        mCurPetSkillSlot = -1;

        Refresh(param);
    }

    /// <summary>
    /// Replaces the close button's handler so that closing this window also opens MainWindow. If
    /// the button is not found, nothing is changed.
    /// </summary>
    private void CloseWinButton()
    {
        UIButtonClose closeBtn = GetComponent<UIButtonClose>("close_pet_window_button");
        if (closeBtn != null)
        {
            closeBtn.mCloseHandle = () =>
            {
                Close();
                UI.OpenWindow("MainWindow");
            };
        }
    }

    /// <summary>
    /// Tears down both models and resets every cached value and object reference, so the next Open
    /// rebuilds the state from scratch through Refresh.
    /// </summary>
    public override void OnClose()
    {
        if (mPetObj != null)
        {
            mPetObj.OnDestroy();
            mPetObj = null;
        }

        if (mPetObj1 != null)
        {
            mPetObj1.OnDestroy();
            mPetObj1 = null;
        }

        mbAnimationEnd = false;
        mPlayAnimTimes = 0;
        mPlayAnimName = string.Empty;

        if (mCurPetData != null)
        {
            mCurPetData = null;
        }

        mCurPetAttrList.Clear();

        mNowPercent = 0;

        // Finishing the experience event stops the periodic ExpUpdate calls that ShowCurPetExp
        // registered for the bar.
        if (mExpUpdateEvt != null)
        {
            mExpUpdateEvt.Finish();
            mExpUpdateEvt = null;
        }

        if (mExpAni != null)
        {
            mExpAni.Finish();
            mExpAni = null;
        }

        // The slot is reset to 0 here, but Open sets it back to -1 before anything is drawn.
        mCurPetSkillSlot = 0;

        mStarRatio = 0.0f;

        mMessageObj = null;
        mSelectPetInfoObj = null;
        mFeedParentObj = null;
    }

    /// <summary>
    /// Full rebuild of the window. An int param is used as the pet's config index; null or any
    /// other type falls back to 0, which means the first pet in the sorted list.
    /// </summary>
    public override bool Refresh(object param)
    {
        // A fresh ValueAnimation is created on every refresh, so an old animation's progress never
        // carries over.
        mExpAni = new ValueAnimation();
        mMessageObj = GetSub("message_label");
        mSelectPetInfoObj = GetSub("select_pet_info");

        InitLabel();
        SetTopBackgroundWidth();
        int petIndex = 0;
        if (param != null && param.GetType() == typeof(int))
        {
            petIndex = (int)param;
        }
        // Sorting has to come before InitCurPetData, because index 0 takes whatever pet sits first
        // in mRolePetList.
        CharacterGameData.Self.mRolePetData.SortRolePetList();
        InitCurPetData(petIndex);

        // The star ratio is read before the attribute list is built, since InitTotalNum multiplies
        // level growth by mStarRatio.
        InitCurPetStarRatio();
        InitCurPetAttrList();
        ShowCurPetInfos();
        ShowAllPet();
        ShowFoodCount();

        ResetSrollView(GetSub("all_pets_container"), "scroll_view");

        // Every popup and the compose effect start hidden, whatever state the window was left in.
        SetVisible(false, "equip_window", "rising_star_window",
            "evolve_window", "compose_window", "change_greet_window",
            "input_name_window", "change_name_window", "change_success_window",
            "compose_effect");
        return true;
    }

    private void InitLabel()
    {
        GameCommon.SetAllLabelText(GetSub("pet_evolve_button"), GameCommon.Translate("进化"));
        GameCommon.SetAllLabelText(GetSub("pet_feed_button"), GameCommon.Translate("喂食"));
        GameCommon.SetAllLabelText(GetSub("pet_fight_button"), GameCommon.Translate("参战"));
    }

    private void ShowFoodCount()
    {
        // Counts of the current pet's own apple and milk item ids. A pet-specific food index means
        // these numbers change when another pet is selected.
        SetText("apple_num", CharacterGameData.Self.mRoleItemData.GetItemCountByID(mCurPetData.mAppleIndex).ToString());
        SetText("milk_num", CharacterGameData.Self.mRoleItemData.GetItemCountByID(mCurPetData.mMilkIndex).ToString());
    }

    /// <summary>
    /// Stretches the top background to the screen width in UI units: activeHeight * aspect ratio.
    /// Example: a 1920x1080 screen with activeHeight 720 gives 720 * 1.777, which truncates to
    /// 1279.
    /// </summary>
    private void SetTopBackgroundWidth()
    {
        Vector2 screenSize = NGUITools.screenSize;
        float screenRatio = screenSize.x / screenSize.y;
        UIRoot uIRoot = MainStart.msUIRoot;
        GetComponent<UISprite>("top_bg").width = (int)(uIRoot.activeHeight * screenRatio);
    }

    /// <summary>
    /// Chooses the current pet in one of three ways. With index 0 and no data, it takes the first
    /// entry of the role's pet list, which must not be empty. A non-zero index is looked up by
    /// config index. With index 0 and data, the given PetData is used, which is how SelectPetButton
    /// switches pets.
    /// </summary>
    private void InitCurPetData(int index, PetData data = null)
    {
        // The skill highlight is dropped on every pet change, because slot positions refer to the
        // previous pet's skills.
        mCurPetSkillSlot = -1;

        if (index == 0 && data == null)
        {
            mCurPetData = CharacterGameData.Self.mRolePetData.mRolePetList[0];
        }
        else if (index != 0)
        {
            mCurPetData = CharacterGameData.Self.mRolePetData.GetPetDataByIndex(index);
        }
        else
        {
            mCurPetData = data;
        }
    }

    /// <summary>
    /// Re-sorts the role's pet list and fills one grid item per pet. MaxCount sizes the grid so
    /// there is a child for each entry.
    /// </summary>
    private void ShowAllPet()
    {
        CharacterGameData.Self.mRolePetData.SortRolePetList();
        List<PetData> datalist = CharacterGameData.Self.mRolePetData.mRolePetList;

        UIGrid uIGrid = GetComponent<UIGrid>("all_pet_grid");
        uIGrid.MaxCount = datalist.Count;

        List<Transform> transformList = uIGrid.GetChildList();

        for (int i = 0; i < datalist.Count; ++i)
        {
            GameObject itemObj = transformList[i].gameObject;
            PetData petData = datalist[i];

            // Only the item whose config index matches the current pet shows the selection marker.
            GameCommon.SetUIVisiable(itemObj, "select_icon", petData.mIndex == mCurPetData.mIndex);

            GameCommon.SetUIVisiable(itemObj, "fight_icon", petData.mbUsing);

            GameCommon.SetUIText(itemObj, "level", petData.mLevel.ToString());

            bool canEvolve = petData.CanEvolve();
            bool canCompose = petData.CanCompose();
            bool canRisingStar = petData.CanRisingStar();
            // The "new" badge appears when any action is open for that pet: compose, rising star,
            // evolve, wearing equipment, feeding or a skill upgrade.
            bool ableNew = canCompose || canRisingStar || canEvolve ||
                petData.CanWearEquip() || petData.CanFeed() || petData.CanUpgradeSkill();

            GameCommon.SetUIVisiable(itemObj, ableNew, "new_icon");

            GameCommon.SetUIVisiable(itemObj, canEvolve, "evolve_icon");

            GameCommon.SetUIVisiable(itemObj, canCompose, "compose_icon");

            GameCommon.SetUIVisiable(itemObj, canRisingStar, "rising_star_icon");

            DataTable.DataRecord evolveRecord = petData.GetPetEvolveRecord();
            if (evolveRecord == null)
            {
                return;
            }
            int quality = (int)evolveRecord["QUALITY"];
            // The frame sprite comes from the evolve quality plus one. Example: quality 2 gives
            // "cw3_3".
            string spriteName = string.Format("cw3_{0}", quality + 1);
            GameCommon.SetUISprite(itemObj, "frame", spriteName);

            UISprite icon = GameCommon.FindComponent<UISprite>(itemObj, "icon");
            GameCommon.SetSprite(icon.gameObject, (string)evolveRecord["FACE_ATLAS"], (string)evolveRecord["FACE_ID"], true);
            // Pets the role does not own are drawn with a grey icon but can still be selected.
            UICommon.SetUISpriteGrayState(icon, !petData.mbHave);

            NiceData buttonData = GameCommon.GetButtonData(itemObj, "select_pet_button");
            // SelectPetButton reads this PetData reference back when the item is clicked.
            buttonData.set("PET_DATA", petData);

            UIGrid star_grid = GameCommon.FindComponent<UIGrid>(itemObj, "star_grid");
            if (star_grid != null)
            {
                star_grid.MaxCount = petData.mStar;
            }
        }
    }

    /// <summary>
    /// Scrolls the named scroll view back to its start. A null parent falls back to the window's
    /// root object, and a missing scroll view is ignored.
    /// </summary>
    private void ResetSrollView(GameObject parentObj, string srollViewName)
    {
        if (parentObj == null)
        {
            parentObj = mGameObjUI;
        }
        UIScrollView scrollView = GameCommon.FindComponent<UIScrollView>(parentObj, srollViewName);
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Draws the whole info side for mCurPetData. It first returns the view to its default state:
    /// feed panel hidden, experience bar set directly, skill panel closed. Then it draws each
    /// section.
    /// </summary>
    private void ShowCurPetInfos()
    {
        ShowFeed(false);
        ShowCurPetExp(false);
        ShowSkillUpgradeWindow(0, false);

        ShowCurPetAttrType();
        ShowCurPetLevel();
        ShowCurPetName();
        ShowCurPetEquip();
        ShowCurPetFragment();
        ShowCurPetSkill();
        ShowCurPetAttr();

        ShowCurPetStar();

        ShowCurPetModel();

        ShowCurPetVisibleByHave();

        SetFightButtonIcon();
    }

    /// <summary>
    /// Maps the pet type to its type icon. A type outside the four cases leaves the sprite name
    /// empty.
    /// </summary>
    private void ShowCurPetAttrType()
    {
        string attrTypeSpriteName = string.Empty;
        switch ((ePetType)mCurPetData.mType)
        {
            case ePetType.eAttack:
                attrTypeSpriteName = "cw3_lx_4";
                break;
            case ePetType.eDefense:
                attrTypeSpriteName = "cw3_lx_3";
                break;
            case ePetType.eReply:
                attrTypeSpriteName = "cw3_lx_1";
                break;
            case ePetType.eHelp:
                attrTypeSpriteName = "cw3_lx_2";
                break;
        }

        if (mSelectPetInfoObj != null)
        {
            GameCommon.SetUISprite(mSelectPetInfoObj, "type_icon", attrTypeSpriteName);
        }
    }

    private void ShowCurPetName()
    {
        if (mSelectPetInfoObj != null)
        {
            SetPetName(GameCommon.FindComponent<UILabel>(mSelectPetInfoObj, "name_label"), mCurPetData.GetPetEvolveRecord());
        }
    }

    private void ShowCurPetLevel()
    {
        if (mSelectPetInfoObj != null)
        {
            GameCommon.SetUIText(mSelectPetInfoObj, "level_label", "Lv." + mCurPetData.mLevel.ToString());
        }
    }

    /// <summary>
    /// Draws the evolve cost and button, the fighting marker and the equipment slots. The evolve
    /// cost and button only show when the pet can evolve.
    /// </summary>
    private void ShowCurPetEquip()
    {
        DataTable.DataRecord evolveRecord = mCurPetData.GetPetEvolveRecord();
        if (evolveRecord == null)
        {
            return;
        }

        bool canEvolve = mCurPetData.CanEvolve();

        UILabel evolveCost = GetComponent<UILabel>("evolve_cost_count");
        if (evolveCost != null)
        {
            evolveCost.gameObject.SetActiveBetter(canEvolve);
        }

        GameObject evolveBtn = GetSub("pet_evolve_button");
        if (evolveBtn != null)
        {
            evolveBtn.SetActiveBetter(canEvolve);
        }

        if (canEvolve)
        {
            // Cost type and amount come from the current evolve record. The yellow or red colour
            // shows whether the role already holds enough of that resource.
            int costType = (int)evolveRecord["COST_TYPE"];
            int costCount = (int)evolveRecord["COST_COUNT"];
            bool haveEnoughCount = UICommon.EnoughResource((RESOURCE_TYPE)costType, 0, costCount);

            string heightColor = haveEnoughCount ? GameCommon.GetStrColorByRGB(255, 210, 60)
                : GameCommon.GetStrColorByRGB(255, 80, 80);
            if (evolveCost != null)
            {
                evolveCost.text = heightColor + costCount;
                UICommon.SetResSprite(evolveCost.gameObject, "evolve_cost_icon", costType);
            }

            if (evolveBtn != null)
            {
                // PetEvolveButton reads TYPE and COUNT back from this button, so they must be set
                // whenever the button is shown.
                GameCommon.GetButtonData(evolveBtn).set("TYPE", costType);
                GameCommon.GetButtonData(evolveBtn).set("COUNT", costCount);
            }
        }

        SetVisible("fighting_icon", mCurPetData.mbUsing);

        int petEquipCount = mCurPetData.mEquipList.Count;

        UIGrid uIGrid = GetComponent<UIGrid>("pet_equip_grid");
        // Pets that are not owned hide the equipment grid entirely, and the slot loop is skipped.
        uIGrid.gameObject.SetActiveBetter(mCurPetData.mbHave);
        if (!mCurPetData.mbHave)
        {
            return;
        }
        
        // Makes sure only the first qualifying slot in this pass shows a gain-way guide. It
        // becomes true once ShowGainWayGuide reports that it showed one.
        bool newEquip = false;

        uIGrid.MaxCount = petEquipCount;
        List<Transform> transformList = uIGrid.GetChildList();
        for (int i = 0; i < petEquipCount; ++i)
        {
            GameObject itemObj = transformList[i].gameObject;

            GameCommon.SetUIVisiable(itemObj, canEvolve, "wear_effect");

            // Slot i reads column EQUIP_{i+1} of the evolve record, so slot 0 uses EQUIP_1. The
            // evolve stage therefore decides which item fits each slot.
            int petEquipIndex = (int)evolveRecord["EQUIP_" + (i + 1).ToString()];

            // A value above zero in the pet's equipment list means something is worn in that slot.
            // Zero or less means the slot is empty.
            bool bWear = mCurPetData.mEquipList[i] > 0;

            GameCommon.SetUIVisiable(itemObj, "icon", bWear);
            GameCommon.SetUIVisiable(itemObj, "no_icon", !bWear);

            DataTable.DataRecord petEquipRecord = DataCenter.mPetEquip.GetRecord(petEquipIndex);
            if (petEquipRecord == null)
            {
                LOG.logError("PetEquip DataRecord is null >>> " + petEquipIndex);
                continue;
            }

            bool haveWear = true;

            if (bWear)
            {
                GameCommon.SetUISprite(itemObj, "icon", (string)petEquipRecord["ATLAS"], (string)petEquipRecord["ICON"]);
                UICommon.SetResFrameSpriteWithQuality(itemObj, "frame", (int)petEquipRecord["QUALITY"]);
            }
            else
            {
                // For an empty slot, one of three markers shows. Level too low shows
                // add_no_enough_level. Level reached but none held shows add_no_have. Level
                // reached and at least one held shows add_have. Example: pet level 20 with a
                // required level of 25 gives the level marker.
                int needLevel = (int)petEquipRecord["LEVEL"];
                int haveCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(petEquipIndex);
                haveWear = haveCount != 0;
                bool canWear = mCurPetData.mLevel >= needLevel;

                GameCommon.SetUIVisiable(itemObj, "add_no_enough_level", !canWear);
                GameCommon.SetUIVisiable(itemObj, "add_no_have", canWear && !haveWear);
                GameCommon.SetUIVisiable(itemObj, "add_have", canWear && haveWear);
            }

            string buttonName_1 = "select_pet_equip_button";
            
            GameObject specialButton = GameCommon.FindObject(itemObj, buttonName_1);
            NiceData itemData = GameCommon.GetButtonData(specialButton);
            if (itemData != null)
            {
                // SelectPetEquipButton reads POS, WEAR and EQUIP_INDEX from this data to open the
                // equipment popup.
                itemData.set("POS", i);
                itemData.set("WEAR", bWear);
                itemData.set("EQUIP_INDEX", petEquipIndex);
            }

            // The guide is offered only for an empty slot whose item the role does not hold, and
            // only if no earlier slot already showed one.
            bool bCanShowTutorial = !newEquip && !bWear && !haveWear;

            // The pet index is copied into a local so the callback reopens this window on that
            // pet, even if mCurPetData changes in the meantime.
            int petIndex = mCurPetData.mIndex;

            // Each slot has its own guide entry, counted from ePetEquip1 by the slot index. Slot
            // 2, for example, uses ePetEquip1 + 2.
            eGainWayGiudeIndex showEquip = (eGainWayGiudeIndex)((int)eGainWayGiudeIndex.ePetEquip1 + i);
            bool bShowTut = GainWayGuide.ShowGainWayGuide(showEquip, (int)RESOURCE_TYPE.RESOURCE_ITEM, petEquipIndex, bCanShowTutorial, specialButton, specialButton, (bool bBack) =>
            {
                // 打开宠物界面
                if (bBack)
                {
                    UICommon.OpenWindowByName("PetWindow", petIndex);
                }
                else
                {
                    Close();
                }
            });

            if (bShowTut)
            {
                newEquip = true;
            }
        }
    }

    /// <summary>
    /// Rename, greeting, feed and fight buttons appear only for pets the role owns.
    /// </summary>
    private void ShowCurPetVisibleByHave()
    {
        SetVisible(mCurPetData.mbHave, "change_pet_name_button",
            "change_pet_greeting_button", "pet_feed_button", "pet_fight_button");
    }

    private void ShowCurPetStar()
    {
        if (mSelectPetInfoObj == null)
        {
            LOG.logError("mSelectPetInfoObj is null");
            return;
        }
        bool canEvolve = mCurPetData.CanEvolve();
        UIGrid star_grid = GameCommon.FindComponent<UIGrid>(mSelectPetInfoObj, "star_grid");
        if (star_grid != null)
        {
            // When the pet can evolve, the star row is emptied (MaxCount 0). Otherwise it shows
            // one star per star level.
            star_grid.MaxCount = canEvolve ? 0 : mCurPetData.mStar;
        }
    }

    /// <summary>
    /// Draws the fragment bar and the compose or rising-star button. At maximum star, the button is
    /// hidden, the bar sits at 0 and the label shows the max-star text.
    /// </summary>
    private void ShowCurPetFragment()
    {
        GameObject parentObj = GetSub("down_no_feed");

        bool hadMaxStar = mCurPetData.mStar == mCurPetData.mMaxStar;
        GameObject petComposeBtn = GameCommon.FindObject(parentObj, "pet_compose_button");
        if (petComposeBtn != null)
        {
            petComposeBtn.SetActiveBetter(!hadMaxStar);
        }

        string fragmentPercentStr = GameCommon.Translate("最高星级");
        float fragmentPercent = 0.0f;
        bool enoughFragment = false;
        if (!hadMaxStar)
        {
            DataTable.DataRecord petConfigRecord = DataCenter.mPetConfig.GetRecord(mCurPetData.mIndex);
            int fragmentIndex = 0;
            if (petConfigRecord != null)
            {
                // The fragment item id is the PATCH column of the pet config. If the record is
                // missing, the id stays 0 and an error is logged.
                fragmentIndex = (int)petConfigRecord["PATCH"];
            }
            else
            {
                LOG.logError("PetConfig DataRecord is null >>> " + mCurPetData.mIndex);
            }
            int needFragmentCount = mCurPetData.GetNeedFragmentCount();
            int haveCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(fragmentIndex);
            // The ratio is clamped to 1. Example: holding 15 of 20 needed gives 0.75 and "15/20".
            // Holding 25 gives 1.0 with the text "25/20", and the enough flag is set.
            fragmentPercent = (float)haveCount / needFragmentCount;
            if (fragmentPercent > 1.0f)
            {
                fragmentPercent = 1.0f;
            }
            enoughFragment = haveCount >= needFragmentCount;
            fragmentPercentStr = haveCount.ToString() + "/" + needFragmentCount.ToString();

            // Owned pets use this button to raise their star level, and unowned pets use it to
            // compose. CAN_CLICK lets PetComposeButton ignore clicks while fragments are short.
            string strLabel = mCurPetData.mbHave ? GameCommon.Translate("升星") : GameCommon.Translate("合成");

            if (petComposeBtn != null)
            {
                GameCommon.SetAllLabelText(petComposeBtn, strLabel);
                GameCommon.GetButtonData(petComposeBtn).set("CAN_CLICK", enoughFragment);
                eButtonLabelOutlineColor color = enoughFragment ? eButtonLabelOutlineColor.eBlue : eButtonLabelOutlineColor.eGray;
                UICommon.SetButtonInfo(petComposeBtn, color, enoughFragment);
            }
        }

        GameObject fragmentPercentObj = GameCommon.FindObject(parentObj, "fragment_percent");
        if (fragmentPercentObj != null)
        {
            GameCommon.SetUIText(fragmentPercentObj, fragmentPercentStr);
        }

        GameCommon.SetUIVisiable(parentObj, enoughFragment, "frangment_enough_effect");

        UISlider slider = GameCommon.FindComponent<UISlider>(parentObj, "fragment_bar");
        slider.value = fragmentPercent;
        // The slider thumb is hidden at exactly zero progress, so an empty bar shows no handle.
        slider.thumb.gameObject.SetActiveBetter(fragmentPercent != 0);

        UICommon.SetResSprite(parentObj, "pet_frangment_icon", RESOURCE_TYPE.RESOURCE_PET, mCurPetData.mEvolveIndex);
    }

    /// <summary>
    /// Fills one grid item per skill slot, using parallel lists: mSkillList holds the skill index
    /// and mSkillLevelLsit its level.
    /// </summary>
    private void ShowCurPetSkill()
    {
        UIGrid uIGrid = GetComponent<UIGrid>("skill_grid");
        int skillCount = mCurPetData.mSkillList.Count;
        uIGrid.MaxCount = skillCount;
        List<Transform> transformList = uIGrid.GetChildList();
        for (int i = 0; i < skillCount; ++i)
        {
            GameObject itemObj = transformList[i].gameObject;

            int level = mCurPetData.mSkillLevelLsit[i];
            int skillIndex = mCurPetData.mSkillList[i];

            DataTable.DataRecord geniusRecord = DataCenter.mGeniusConfig.GetRecord(skillIndex);
            if (geniusRecord == null)
            {
                LOG.logError("GeniusConfig DataRecord is null >>> " + skillIndex);
                return;
            }

            int maxLevel = (int)geniusRecord["MAX_LEVEL"];
            bool haveMaxLevel = level >= maxLevel;

            UISprite skillIcon = GameCommon.FindComponent<UISprite>(itemObj, "pet_skill_icon");
            GameCommon.SetSprite(skillIcon.gameObject, (string)geniusRecord["SKILL_ATLAS_NAME"], (string)geniusRecord["SKILL_SPRITE_NAME"], false);

            // A skill at level 0 or below is still locked. Its icon is greyed, and its level label
            // and upgrade icon are hidden.
            UICommon.SetUISpriteGrayState(skillIcon, level <= 0);

            // At or above MAX_LEVEL the label shows the max-level text. Otherwise it shows "Lv."
            // plus the level.
            string showLevel = haveMaxLevel ? GameCommon.Translate("满级") : string.Format("Lv.{0}", level);

            GameCommon.SetUIText(itemObj, "level_label", showLevel);

            GameCommon.SetUIVisiable(itemObj, level > 0, "level_label", "upgrade_icon");

            GameCommon.SetUIVisiable(itemObj, "selected_flag", mCurPetSkillSlot == i);

            NiceData skillData = GameCommon.GetButtonData(itemObj, "pet_skill_icon");
            // PetSkillIcon reads POS to select this slot and open the upgrade panel.
            skillData.set("POS", i);

            if (level > 0)
            {
                // Pet level needed for the next upgrade = LEARN_LEVEL + level * LEARN_LEVEL_UP.
                // Example: 10 + 2 * 5 = 20 for a level-2 skill.
                int needLevel = (int)geniusRecord["LEARN_LEVEL"] + level * (int)geniusRecord["LEARN_LEVEL_UP"];

                bool canUpgrade = mCurPetData.mLevel >= needLevel;
                int haveCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(GetSkillBookIndex());
                int needCount = mCurPetData.GetNeedSkillBookCount(skillIndex, level);
                bool haveEnough = haveCount >= needCount;
                // Refines the upgrade icon switched on above. It stays visible only when the skill
                // is below max level, the pet level is reached and enough skill books are held.
                GameCommon.SetUIVisiable(itemObj, !haveMaxLevel && canUpgrade && haveEnough, "upgrade_icon");
            }
        }
    }

    /// <summary>
    /// Rebuilds mCurPetAttrList from three sources, merged by attribute type: the pet config's five
    /// attribute columns, the current evolve record's ATK, DEFENSE and HP, and each worn equipment
    /// item. It then computes every row's total. mStarRatio must already match the pet's star
    /// level.
    /// </summary>
    private void InitCurPetAttrList()
    {
        mCurPetAttrList.Clear();

        DataTable.DataRecord petRecord = DataCenter.mPetConfig.GetRecord(mCurPetData.mIndex);
        if (petRecord == null)
        {
            LOG.logError("PetEquip DataRecord is null >>> " + mCurPetData.mIndex);
            return;
        }

        // Columns 1 to 5 are read, and a type of 0 marks an unused column.
        for (int i = 1; i < 6; ++i)
        {
            int type = (int)petRecord["ATTR_TYPE_" + i];
            if (type == 0)
            {
                continue;
            }

            PetAttrClass tempAttr = new PetAttrClass();

            tempAttr.mType = type;

            tempAttr.mInitNum = (float)petRecord["ATTR_INITIAL_" + i];

            string growUpCal = (string)petRecord[string.Format("ATTR_LEVEL_{0}_CAL", i)];
            tempAttr.mGrowUpCal = growUpCal;

            tempAttr.mAttrLevel = (float)petRecord["ATTR_LEVEL_" + i];

            tempAttr.InitName();

            AddAttrInCurPetAttrList(tempAttr);
        }

        DataTable.DataRecord evolveRecord = mCurPetData.GetPetEvolveRecord();
        if (evolveRecord != null)
        {
            // Evolve bonuses are added under fixed types: ATK goes to type 1, DEFENSE to type 3
            // and HP to type 5. They merge into config rows of the same type, if there are any.
            PetAttrClass attackAttrTemp = new PetAttrClass();
            attackAttrTemp.mType = 1;
            attackAttrTemp.mEvolveAttrNum = (float)evolveRecord["ATK"];
            attackAttrTemp.InitName();
            AddAttrInCurPetAttrList(attackAttrTemp);

            PetAttrClass defAttrTemp = new PetAttrClass();
            defAttrTemp.mType = 3;
            defAttrTemp.mEvolveAttrNum = (float)evolveRecord["DEFENSE"];
            defAttrTemp.InitName();
            AddAttrInCurPetAttrList(defAttrTemp);

            PetAttrClass hpAttrTemp = new PetAttrClass();
            hpAttrTemp.mType = 5;
            hpAttrTemp.mEvolveAttrNum = (float)evolveRecord["HP"];
            hpAttrTemp.InitName();
            AddAttrInCurPetAttrList(hpAttrTemp);
        }

        for (int i = 0; i < mCurPetData.mEquipList.Count; ++i)
        {
            int equipIndex = mCurPetData.mEquipList[i];
            // Empty slots (0 or less) add nothing.
            if (equipIndex <= 0)
            {
                continue;
            }

            AddEquipAttrInCurPetAttrList(equipIndex);
        }

        // Totals are computed only after every source has been merged, so each row's sum includes
        // all bonuses at the current level and star ratio.
        for (int i = 0; i < mCurPetAttrList.Count; ++i)
        {
            mCurPetAttrList[i].InitTotalNum(mStarRatio, mCurPetData.mLevel);
        }
    }

    private void InitCurPetStarRatio()
    {
        // The config key is built from the star count. Example: star 3 reads "PetAttrStarRatio3".
        mStarRatio = (float)DataCenter.mGlobalConfig.GetData("PetAttrStarRatio" + mCurPetData.mStar, "VALUE");
    }

    /// <summary>
    /// Adds one attribute row for each used column of the equipment record, carrying only the
    /// equipment bonus. Columns with a type of 0 or below are skipped.
    /// </summary>
    private void AddEquipAttrInCurPetAttrList(int equipIndex)
    {
        DataTable.DataRecord equipRecord = DataCenter.mPetEquip.GetRecord(equipIndex);
        if (equipRecord != null)
        {
            for (int i = 1; i < 6; ++i)
            {
                int type = (int)equipRecord["ATTR_TYPE_" + i];
                if (type <= 0)
                {
                    continue;
                }

                PetAttrClass tempAttr = new PetAttrClass();

                tempAttr.mType = type;

                tempAttr.mEquipAttrNum = (float)equipRecord["ATTR_NUM_" + i];

                tempAttr.InitName();

                AddAttrInCurPetAttrList(tempAttr);
            }
        }
        else
        {
            LOG.logError("PetEquip DataRecord is null >>> " + equipIndex);
        }
    }

    /// <summary>
    /// Merges a row into the list by type. On a match, all four numeric parts are added into the
    /// existing row, which keeps its own name and growth formula. Otherwise the row is appended, so
    /// list order is the order in which types first appear. Example: a config type 1 with base 50,
    /// then evolve ATK 30, gives one type-1 row with base 50 and evolve 30.
    /// </summary>
    private void AddAttrInCurPetAttrList(PetAttrClass temp)
    {
        bool bHad = false;

        foreach (PetAttrClass attrInfo in mCurPetAttrList)
        {
            if (attrInfo.mType == temp.mType)
            {
                attrInfo.mInitNum += temp.mInitNum;
                attrInfo.mAttrLevel += temp.mAttrLevel;
                attrInfo.mEquipAttrNum += temp.mEquipAttrNum;
                attrInfo.mEvolveAttrNum += temp.mEvolveAttrNum;

                bHad = true;
                break;
            }
        }

        if (!bHad)
        {
            mCurPetAttrList.Add(temp);
        }
    }

    /// <summary>
    /// Shows at most three rows. Grid slot 0 shows type 1, slot 1 shows type 5 and slot 2 shows
    /// type 3, each found by type rather than by list position. If a type is absent, its slot is
    /// left unchanged.
    /// </summary>
    private void ShowCurPetAttr()
    {
        int infiniteCount = mCurPetAttrList.Count;
        infiniteCount = Mathf.Min(infiniteCount, 3);

        UIGrid uIGrid = GetComponent<UIGrid>("add_attr_grid");
        uIGrid.MaxCount = infiniteCount;

        List<Transform> transformList = uIGrid.GetChildList();

        for (int i = 0; i < infiniteCount; ++i)
        {
            GameObject itemObj = transformList[i].gameObject;
            int type = 1;
            if (i == 1)
            {
                type = 5;
            }
            else if (i == 2)
            {
                type = 3;
            }

            PetAttrClass petAttrClass = null;
            foreach (PetAttrClass info in mCurPetAttrList)
            {
                if (info.mType == type)
                {
                    petAttrClass = info;
                    break;
                }
            }

            if (petAttrClass == null)
            {
                continue;
            }

            if (!string.IsNullOrEmpty(petAttrClass.mAttrName))
            {
                GameCommon.SetUIText(itemObj, "attr_name_label", petAttrClass.mAttrName);
            }

            GameCommon.SetUIText(itemObj, "attr_level_text", GameCommon.Translate("每级"));

            // The number is grey for pets the role does not own and green for owned ones. The
            // total is truncated to an int.
            string heighColor = !mCurPetData.mbHave ? GameCommon.GetStrColorByRGB(125, 125, 125) :
                GameCommon.GetStrColorByRGB(90, 205, 85);
            GameCommon.SetUIText(itemObj, "attr_num_label", string.Format("{0}+{1}{2}", heighColor, (int)petAttrClass.mTotalNum, "[-]"));

            // "Per level" shows the gain for the pet's current level, using the same formula path
            // as the totals, with one decimal.
            float growUpNum = petAttrClass.GetNextLevelGrowUpAttrNum(mStarRatio, mCurPetData.mLevel);

            GameCommon.SetUIText(itemObj, "attr_add_num_label", growUpNum.ToString("f1"));
        }
    }

    /// <summary>
    /// Fully disposes of the previous main model (object cleanup, scene object, manager entry)
    /// before creating a new one. This keeps only one model in the info panel.
    /// </summary>
    private void ShowCurPetModel()
    {
        if (mPetObj != null)
        {
            mPetObj.OnDestroy();
            if (mPetObj.mMainObject != null)
            {
                GameObject.Destroy(mPetObj.mMainObject);
            }
            ObjectManager.Self.RemoveObject(mPetObj.mID);
            mPetObj = null;
        }
        
        if (mSelectPetInfoObj != null)
        {
            // The main model uses fixed ID -524 and sorting order 6, and its position is not
            // adjusted.
            CreatPetObject(0, mCurPetData.mEvolveLevel, mSelectPetInfoObj, -524, 6, false);
        }
    }

    /// <summary>
    /// Rebuilds the popup model at the given evolve level under parentObj. Only slot 1 has a
    /// previous model to dispose of here.
    /// </summary>
    private void ShowPetModel(int num, int evolveLevel, GameObject parentObj)
    {
        PetObject petObj = null;
        if (num == 1)
        {
            petObj = mPetObj1;
        }

        if (petObj != null)
        {
            petObj.OnDestroy();
            if (petObj.mMainObject != null)
            {
                GameObject.Destroy(petObj.mMainObject);
            }
            ObjectManager.Self.RemoveObject(petObj.mID);
            petObj = null;
        }

        // The ID is offset by the slot number, so slot 1 gets -525. Sorting order 10 draws it
        // above the main model's 6.
        CreatPetObject(num, evolveLevel, parentObj, -524 - num, 10, true);

        if (num == 1 && mPetObj1 != null)
        {
            MeshRenderer dragon = GameCommon.FindComponent<MeshRenderer>(mPetObj1.mMainObject, "dragon");
            if (dragon != null)
            {
                // Shifts the popup model down by the dragon mesh's half-height scaled by 320.
                // Example: extents.y 0.5 gives a y of -160.
                mPetObj1.mMainObject.transform.localPosition = new Vector3(0, -dragon.bounds.extents.y * 320, 0);
            }
        }
    }

    /// <summary>
    /// Creates a UI pet model for the current pet at the "pet_point" anchor, makes it clickable,
    /// hooks the shared replay logic to its animation End event, and stores it in mPetObj or
    /// mPetObj1 depending on num.
    /// </summary>
    private void CreatPetObject(int num, int evolve, GameObject parentObj, int ID, int sortingOrder, bool needChangePos)
    {
        GameObject posObj = GameCommon.FindObject(parentObj, "pet_point");
        PetObject petObj = UICommon.CreatUIPetObject(mCurPetData.mIndex, evolve, ID, posObj, sortingOrder);

        // The local position is zeroed one frame later, after the object has been created and
        // placed by UICommon.
        this.StartCoroutine(WaitForEndOfFrame(() =>
        {
            petObj.mMainObject.transform.localPosition = Vector3.zero;
        }));
        
        MeshRenderer dragon = GameCommon.FindComponent<MeshRenderer>(petObj.mMainObject, "dragon");
        if (dragon != null)
        {
            // The dragon mesh's parent is renamed "ui_pet_button", the name paired with the
            // Button_ui_pet_button handler registered in Init. Its button data carries the
            // PetObject that UIPetButton reads.
            GameObject dragonObj = dragon.transform.parent.gameObject;
            dragonObj.name = "ui_pet_button";
            UIButtonEvent buttonEvent = dragonObj.GetComponent<UIButtonEvent>();
            if (buttonEvent == null)
            {
                buttonEvent = dragonObj.AddComponent<UIButtonEvent>();
            }
            buttonEvent.mData.set("PET", petObj);

            SkeletonAnimation animation = dragon.gameObject.GetComponent<SkeletonAnimation>();
            // On each animation end, the last one-shot animation is replayed while fewer than two
            // plays have happened, and then idle resumes. Trace: TwicePlayAnim sets the count to
            // 1; the first end replays and sets it to 2; the second end plays idle and sets
            // mbAnimationEnd. The counter is a window field, so every model hooked here shares it.
            animation.state.End += (Spine.AnimationState state, int trackIndex) =>
            {
                if (!mbAnimationEnd)
                {
                    if (mPlayAnimTimes < 2 && !string.IsNullOrEmpty(mPlayAnimName))
                    {
                        PetPlayAnimation(petObj, mPlayAnimName);
                    }
                    else
                    {
                        mbAnimationEnd = true;
                        petObj.PlayIdleAnim(false);
                    }
                }
            };
        }

        if (num == 0)
        {
            mPetObj = petObj;
        }
        if (num == 1)
        {
            mPetObj1 = petObj;
        }
    }

    private int GetSkillBookIndex()
    {
        return mCurPetData.mSkillBookIndex;
    }

    /// <summary>
    /// Runs the action once, after the current frame has finished rendering. A null action is
    /// skipped.
    /// </summary>
    IEnumerator WaitForEndOfFrame(Action action)
    {
        yield return new WaitForEndOfFrame();
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Runs the action once, after waitTime seconds. A null action is skipped.
    /// </summary>
    IEnumerator WaitForSeconds(Action action, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Counts this play and clears the end flag, so the End handler keeps managing replays until
    /// the count reaches 2.
    /// </summary>
    private void PetPlayAnimation(PetObject pet, string anim)
    {
        ++mPlayAnimTimes;
        mPlayAnimName = anim;
        pet.PlayAnim(anim, false);
        mbAnimationEnd = false;
    }

    /// <summary>
    /// Starts a fresh two-play sequence. The counter and name are reset first, so a sequence
    /// already running is replaced. A null pet does nothing.
    /// </summary>
    private void TwicePlayAnim(PetObject pet, string anim)
    {
        if (pet == null)
        {
            return;
        }
        mPlayAnimTimes = 0;
        mPlayAnimName = string.Empty;
        PetPlayAnimation(pet, anim);
    }

    /// <summary>
    /// Opening fades in "&lt;name&gt;_mask" and scales the window. Closing only runs the scale
    /// tween. Example: "equip_window" uses "equip_window_mask".
    /// </summary>
    private void SmallWinPlayAnim(string smallWinName, bool isOpen)
    {
        if (isOpen)
        {
            string maskName = string.Format("{0}_mask", smallWinName);
            PlayTweenAlphaAnim(maskName);
        }

        string tweenScaleName = smallWinName;
        PlayTweenScaleAnim(tweenScaleName, isOpen);
    }

    private void SetFightButtonIcon()
    {
        GameObject parentObj = GetSub("pet_fight_button");
        GameCommon.SetUIVisiable(parentObj, mCurPetData.mbUsing, "select_icon");
    }

    /// <summary>
    /// Appends the evolve step after the name when QUALITY_LEVEL is above 1. Example: QUALITY_LEVEL
    /// 3 gives "name +2", and level 1 gives the plain name. The label colour follows QUALITY.
    /// </summary>
    private void SetPetName(UILabel nameLabel, DataTable.DataRecord evolveRecord)
    {
        if (nameLabel != null && evolveRecord != null)
        {
            int quality = (int)evolveRecord["QUALITY"];
            int evolveLevel = (int)evolveRecord["QUALITY_LEVEL"];
            string str_name = mCurPetData.mName;
            if (evolveLevel - 1 > 0)
            {
                str_name += string.Format(" +{0}", evolveLevel - 1);
            }
            UICommon.SetLabelWithQuality(nameLabel, str_name, quality);
        }
    }

    /// <summary>
    /// Floats a text message. The message_label template is cloned right away, but it is shown and
    /// filled only after the delay. Each UITweener on the clone is forced to 1 second, and the
    /// clone is destroyed after that duration (immediately if it has no tweeners).
    /// </summary>
    private void ShowPetMessage(string message, float delay)
    {
        if (mMessageObj != null)
        {
            GameObject label = NGUITools.AddChild(mMessageObj.transform.parent.gameObject, mMessageObj);
            if (label != null)
            {
                this.StartCoroutine(WaitForSeconds(() =>
                {
                    label.SetActiveBetter(true);
                    label.transform.localPosition = mMessageObj.transform.localPosition;

                    float time = 0;
                    UILabel laContent = label.GetComponent<UILabel>();
                    if (laContent != null)
                    {
                        laContent.text = message;
                    }

                    UITweener[] tweeners = label.GetComponents<UITweener>();

                    foreach (UITweener tweener in tweeners)
                    {
                        tweener.duration = 1.0f;
                        time = tweener.duration;
                    }

                    GameObject.Destroy(label, time);
                }, delay));
            }
        }
    }

    /// <summary>
    /// Turns on the wear effect for one equipment slot. Positions past the grid's child count are
    /// ignored.
    /// </summary>
    private void ShowWearEffect(int pos)
    {
        UIGrid uIGrid = GetComponent<UIGrid>("pet_equip_grid");
        List<Transform> transList = uIGrid.GetChildList();
        if (pos < transList.Count)
        {
            bool canEvolve = mCurPetData.CanEvolve();
            GameObject itemObj = transList[pos].gameObject;
            GameCommon.SetUIVisiable(itemObj, true, "wear_effect");
        }
    }

    /// <summary>
    /// Shows or hides the feed button. When shown, it marks the button "new" if the pet can be fed.
    /// </summary>
    private void ShowPetFeedButton(bool bVisible)
    {
        GameObject parentObj = GetSub("pet_feed_button");
        parentObj.SetActiveBetter(bVisible);
        if (bVisible)
        {
            bool canFeed = mCurPetData.CanFeed();
            GameCommon.SetUIVisiable(parentObj, canFeed, "new_icon");
        }
    }

    /// <summary>
    /// Switches between the feed panel and the normal panels. In feed mode, the fight and feed
    /// buttons are hidden. In normal mode, they show only for owned pets.
    /// </summary>
    private void ShowFeed(bool visible)
    {
        SetVisible(visible, new string[] { "feed", "pet_feed_back_button" });
        SetVisible(!visible, new string[] { "center_no_feed", "down_no_feed" });

        bool showFight = !visible && mCurPetData.mbHave;
        SetVisible(showFight, new string[] { "pet_fight_button" });
        ShowPetFeedButton(showFight);

        if (visible)
        {
            if (mFeedParentObj == null)
            {
                mFeedParentObj = GetSub("feed");
            }

            // Both feed effects start hidden. FeedSuccess shows clones of them, not the originals.
            GameCommon.SetUIVisiable(mFeedParentObj, false, "feed_effect", "feed_upgrade_effect");

            int milk = mCurPetData.mMilkIndex;
            int apple = mCurPetData.mAppleIndex;

            // The four food buttons, in order: milk x1, apple x1, milk x10, apple x10. The two
            // lists are read in parallel by index.
            List<int> foodIndexList = new List<int>()
            {
                milk,
                apple,
                milk,
                apple
            };

            List<int> foodCountList = new List<int>()
            {
                1,
                1,
                10,
                10
            };

            UIGrid uIGrid = GetComponent<UIGrid>("food_grid");
            uIGrid.MaxCount = 4;
            List<Transform> transformList = uIGrid.GetChildList();

            for (int i = 0; i < 4; ++i)
            {
                GameObject itemObj = transformList[i].gameObject;

                int petFoodIndex = foodIndexList[i];
                int petFoodCount = foodCountList[i];

                UIButtonEvent eventBtn = GameCommon.FindComponent<UIButtonEvent>(itemObj, "select_food_button");
                eventBtn.enabled = true;
                // SelectFoodButton reads INDEX and COUNT. NEED_LONG_PRESS is a flag for the button
                // component itself.
                eventBtn.mData.set("INDEX", petFoodIndex);
                eventBtn.mData.set("COUNT", petFoodCount);
                eventBtn.mData.set("NEED_LONG_PRESS", true);

                DataTable.DataRecord itemRecord = DataCenter.mItemConfig.GetRecord(petFoodIndex);
                if (itemRecord != null)
                {
                    // A count above 1 adds an "x<count>" suffix. Example: "x10" for the last two
                    // buttons.
                    GameCommon.SetUIText(itemObj, "describle", (string)itemRecord["NAME"] + (petFoodCount > 1 ? ("x" + petFoodCount) : string.Empty));
                }
                else
                {
                    LOG.logError("ItemConfig DataRecord is null >>> " + petFoodIndex);
                }

                UICommon.SetResSprite(itemObj, "food_icon", RESOURCE_TYPE.RESOURCE_ITEM, petFoodIndex);

                GameCommon.FindComponent<UISprite>(itemObj, "food_icon").MakePixelPerfect();

                bool bHaveEnough = CharacterGameData.Self.mRoleItemData.HavEnoughItem(petFoodIndex, petFoodCount);
                // A food shows "new" only when the role holds at least that amount and the pet can
                // be fed.
                GameCommon.SetUIVisiable(itemObj, "new_icon", bHaveEnough && mCurPetData.CanFeed());
            }

            bool bHaveFood = mCurPetData.HaveFood();

            int petIndex = mCurPetData.mIndex;

            GameObject firstItem = transformList[0].gameObject;

            // The food gain-way guide is anchored to the first button (milk x1) and offered only
            // when the pet has no food. Coming back from the guide reopens this pet and returns to
            // feed mode.
            GainWayGuide.ShowGainWayGuide(eGainWayGiudeIndex.ePetFood, (int)RESOURCE_TYPE.RESOURCE_ITEM, foodIndexList[0], !bHaveFood, firstItem, firstItem, (bool bBack) =>
            {
                // 打开宠物界面
                if (bBack)
                {
                    tWindow window = UICommon.OpenWindowByName("PetWindow", petIndex);
                    if (window != null && window.IsOpen())
                    {
                        ShowCurPetExp(false);
                        ShowFeed(true);
                    }
                }
                else
                {
                    Close();
                }
            });
        }
    }

    /// <summary>
    /// Draws the experience bar for the current pet. With needSlider it animates from a starting
    /// level-plus-fraction value to the current one; without it, it sets the bar directly. Example:
    /// level 5 with 300 of 1200 exp gives 0.25 and the text "25.0%".
    /// </summary>
    private void ShowCurPetExp(bool needSlider, float startPercent = 0.0f)
    {
        if (mFeedParentObj == null)
        {
            mFeedParentObj = GetSub("feed");
        }
        
        UISlider bar = GameCommon.FindComponent<UISlider>(mFeedParentObj, "exp_bar");
        bar.foregroundWidget.gameObject.SetActiveBetter(true);

        float maxExp = (float)DataCenter.mLevelExp.GetData(mCurPetData.mLevel, "PET_EXP");
        float percentExp = (float)mCurPetData.mExp / maxExp;

        if (needSlider)
        {
            // The target is stored as level plus fraction (5.25 in the example above). This lets
            // an animation across several levels run through whole numbers.
            float endPercent = mCurPetData.mLevel + percentExp;
            // If an earlier animation is still running, the new one starts from its last shown
            // value instead of the passed start.
            if (mExpUpdateEvt != null && !mExpUpdateEvt.GetFinished())
            {
                startPercent = mNowPercent;
                mExpUpdateEvt.Finish();
            }
            if (mExpAni != null)
            {
                // Duration is one second per level crossed. Example: from 5.5 to 6.25 takes 0.75
                // seconds.
                mExpAni.Start(startPercent, endPercent, (endPercent - startPercent) * 1.0f);
            }

            // ExpUpdate is called every 0.02 seconds with the bar as its parameter, until the
            // event is finished.
            mExpUpdateEvt = EventCenter.WaitUpdate(this, "ExpUpdate", bar, 0.02f);
        }
        else
        {
            if (mExpUpdateEvt != null)
            {
                mExpUpdateEvt.Finish();
            }

            bar.value = percentExp;
            bar.foregroundWidget.gameObject.SetActiveBetter(percentExp != 0);
            bar.thumb.gameObject.SetActiveBetter(percentExp != 0);
        }

        GameCommon.SetUIText(mFeedParentObj, "exp_percent", string.Format(GameCommon.Translate("经验{0:N1}%"), percentExp * 100));
    }

    /// <summary>
    /// Steps the experience animation by 0.02 seconds and draws only the fractional part. Example:
    /// 6.1 shows 0.1, so the bar wraps to empty each time a level is crossed. It returns true while
    /// the animation still has time left, and finishes the event at the end.
    /// </summary>
    public bool ExpUpdate(object param)
    {
        if (mExpAni == null)
        {
            return false;
        }

        float expValue;
        bool updateFinish = mExpAni.Update(0.02f, out expValue);

        // The full level-plus-fraction value is kept, so a later ShowCurPetExp call can continue
        // from it.
        mNowPercent = expValue;

        expValue -= (int)expValue;

        UISlider bar = (UISlider)param;
        if (bar != null)
        {
            bar.value = expValue;
            bar.foregroundWidget.gameObject.SetActiveBetter(expValue != 0);
            bar.thumb.gameObject.SetActiveBetter(expValue != 0);
        }

        if (updateFinish && mExpUpdateEvt != null)
        {
            mExpUpdateEvt.Finish();
        }

        return !updateFinish;
    }

    /// <summary>
    /// Opens the equipment detail popup for one slot's item. It shows the item's attributes and
    /// requirements and sets up the single action button according to whether the item is worn,
    /// held and usable.
    /// </summary>
    private void ShowEquipWindow(int petEquipIndex, bool bHaveWear, int pos)
    {
        DataTable.DataRecord petEquipRecord = DataCenter.mPetEquip.GetRecord(petEquipIndex);
        if (petEquipRecord == null)
        {
            LOG.logError("PetEquip DataRecord is null >>" + petEquipIndex);
            return;
        }

        GameObject windowObj = GetSub("equip_window");
        windowObj.SetActiveBetter(true);
        SmallWinPlayAnim("equip_window", true);

        windowObj.transform.localPosition = Vector3.zero;

        UISprite blackBackground = GameCommon.FindComponent<UISprite>(windowObj, "equip_window_mask");
        blackBackground.enabled = true;

        int needLevel = (int)petEquipRecord["LEVEL"];
        int haveCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(petEquipIndex);
        bool canWear = mCurPetData.mLevel >= needLevel;
        bool haveWear = haveCount != 0;

        GameCommon.SetUISprite(windowObj, "icon", (string)petEquipRecord["ATLAS"], (string)petEquipRecord["ICON"]);

        UICommon.SetResFrameSpriteWithQuality(windowObj, "frame", (int)petEquipRecord["QUALITY"]);

        UICommon.SetLabelWithQuality(windowObj, "name", (string)petEquipRecord["NAME"], (int)petEquipRecord["QUALITY"]);

        GameCommon.SetUIText(windowObj, "describle", GameCommon.Translate("宠物装备"));

        GameCommon.SetUIText(windowObj, "attr_text", GameCommon.Translate("【装备属性】"));

        GameCommon.SetUIText(windowObj, "condition_text", GameCommon.Translate("【装备条件】"));

        string strColor_0 = GameCommon.GetStrColorByRGB(200, 175, 220);
        string strColor_1 = GameCommon.GetStrColorByRGB(240, 30, 50);
        // The required level is shown in the normal colour when the pet meets it and in red when
        // it does not.
        string canUseText = string.Format(GameCommon.Translate("{0}使用等级:[-] {1}{2}"), strColor_0, canWear ? strColor_0 : strColor_1, needLevel);
        GameCommon.SetUIText(windowObj, "use_level", canUseText);

        GameCommon.SetUIText(windowObj, "num", GameCommon.Translate("数量: ") + haveCount);

        // Collects the column numbers (1 to 5) that have a non-zero type, so the grid shows only
        // the used attributes.
        List<int> attrList = new List<int>();
        for (int i = 1; i < 6; ++i)
        {
            int type = (int)petEquipRecord["ATTR_TYPE_" + i];
            if (type != 0)
            {
                attrList.Add(i);
            }
        }

        int infiniteCount = attrList.Count;

        UIGrid uIGrid = GameCommon.FindComponent<UIGrid>(windowObj, "attr_grid");
        uIGrid.MaxCount = infiniteCount;
        List<Transform> transformList = uIGrid.GetChildList();
        
        for (int i = 0; i < infiniteCount; ++i)
        {
            GameObject itemObj = transformList[i].gameObject;
            int showId = attrList[i];

            int attrType = (int)petEquipRecord["ATTR_TYPE_" + showId];
            int attrNum = (int)petEquipRecord["ATTR_NUM_" + showId];

            string attrName = string.Empty;
            DataTable.DataRecord attrRecord = DataCenter.mItemAttribute.GetRecord(attrType);
            if (attrRecord != null)
            {
                attrName = (string)attrRecord["ITEM_ATTRIBUTE_TEXT"];
            }
            else
            {
                LOG.logError("ItemAttribute DataRecord is null >>> " + attrType);
            }
            string strColor_2 = GameCommon.GetStrColorByRGB(90, 200, 85);
            GameCommon.SetUIText(itemObj, "label", string.Format("{0}:[-]{1}+{2}", strColor_0 + attrName, strColor_2, attrNum));
        }

        GameCommon.SetUIText(windowObj, "warn_label", (canWear ? strColor_0 : strColor_1) + string.Format(GameCommon.Translate("需要宠物 {0} 级"), needLevel));

        // Button label: a worn item keeps the confirm text. A held item shows "wear" when the
        // level is met and confirm when it is not. An item the role does not hold shows the
        // gain-way text with no letter spacing.
        string labelStr = GameCommon.Translate("确定");
        int space = 10;
        if (!bHaveWear)
        {
            if (haveWear)
            {
                if (canWear)
                {
                    labelStr = GameCommon.Translate("穿戴");
                }
                else
                {
                    labelStr = GameCommon.Translate("确定");
                }
            }
            else
            {
                labelStr = GameCommon.Translate("获取途径");
                space = 0;
            }
        }

        GameObject windowsBtnObj = GameCommon.FindObject(windowObj, "pet_equip_window_button");

        UILabel[] labelArray = windowsBtnObj.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labelArray)
        {
            label.text = labelStr;
            label.spacingX = space;
        }

        // PetEquipWindowButton decides what to do purely from these values, so they must describe
        // the same state as the label chosen above.
        NiceData data = GameCommon.GetButtonData(windowsBtnObj);
        data.set("INDEX", petEquipIndex);
        data.set("HAVE_WEAR", bHaveWear);
        data.set("HAVE_ENOUGH", canWear);
        data.set("HAVE", haveWear);
        data.set("CLOSE_OBJ", windowObj);
        data.set("POS", pos);
    }

    /// <summary>
    /// Shows or hides the skill upgrade panel for slot pos. When hidden, only the tip text switches
    /// back and nothing else is read. When shown, it fills the skill details, the book cost, the
    /// upgrade button state and a warning about the requirement.
    /// </summary>
    private void ShowSkillUpgradeWindow(int pos, bool visible)
    {
        string tipStr = visible ? GameCommon.Translate("技能升级") : GameCommon.Translate("附加属性");
        SetText("right_tips_text", tipStr);

        GameObject topParentObj = GetSub("top_right_skill_upgrade_window");
        topParentObj.SetActiveBetter(visible);

        GameObject downParentObj = GetSub("down_right_skill_upgrade_window");
        downParentObj.SetActiveBetter(visible);

        if (!visible)
        {
            return;
        }

        int skillIndex = mCurPetData.mSkillList[pos];
        DataTable.DataRecord geniusRecord = DataCenter.mGeniusConfig.GetRecord(skillIndex);
        if (geniusRecord == null)
        {
            LOG.logError("GeniusConfig DataRecord is null >>>" + skillIndex);
            return;
        }

        int level = mCurPetData.mSkillLevelLsit[pos];
        // A skill at level 0 is still locked, so the attribute block is hidden and the unlock
        // requirement is shown instead.
        bool bHaveAttr = level > 0;
        int maxLevel = (int)geniusRecord["MAX_LEVEL"];
        bool haveMaxLevel = level >= maxLevel;

        GameCommon.SetUISprite(topParentObj, "skill_icon", (string)geniusRecord["SKILL_ATLAS_NAME"], (string)geniusRecord["SKILL_SPRITE_NAME"]);
        GameCommon.SetUIText(topParentObj, "skill_name", (string)geniusRecord["NAME"]);
        GameCommon.SetUIText(topParentObj, "skill_level", "Lv." + level);
        GameCommon.SetUIText(topParentObj, "skill_describle", mCurPetData.GetSkillDesByLevel(skillIndex, level));
        GameCommon.SetUIVisiable(topParentObj, false, "skill_upgrade_effect");
        GameCommon.SetUIVisiable(topParentObj, bHaveAttr, "attr_info");
        if (bHaveAttr)
        {
            string attrName = (string)geniusRecord["ITEM_ATTRIBUTE_TEXT"];
            int effectType = (int)geniusRecord["ATTR_TYPE_1"];
            bool bPercent = false;

            // For effect type 75, the name stays the genius record's own text and the percent flag
            // comes from the linked buffer config. Other types take both the name and the flag
            // from the item attribute table.
            if (effectType == 75)
            {
                int bufferIndex = (int)geniusRecord["BUFFER_ID"];
                DataTable.DataRecord bufferConfigRecord = DataCenter.mBufferConfig.GetRecord(bufferIndex);
                if (bufferConfigRecord != null)
                {
                    bPercent = (bool)bufferConfigRecord["IS_PERCENT"];
                }
                else
                {
                    LOG.logError("BufferConfig DataRecord is null >>> " + bufferIndex);
                }
            }
            else
            {
                attrName = (string)DataCenter.mItemAttribute.GetData(effectType, "ITEM_ATTRIBUTE_TEXT");
                bPercent = (bool)DataCenter.mItemAttribute.GetData(effectType, "IS_PERCENT");
            }

            float lastAttrNum = mCurPetData.GetAttrNumByLevel(skillIndex, level);
            string lastNumStr = lastAttrNum > 0 ? "+" : string.Empty;
            // Percent values show one decimal and a % sign, and others show none. Example: 12.5
            // gives "+12.5%". A "+" is added only when the value is positive.
            lastNumStr += bPercent ? lastAttrNum.ToString("f1") + "%" : lastAttrNum.ToString("f0");

            GameCommon.SetUIText(topParentObj, "attr_name", attrName);
            GameCommon.SetUIText(topParentObj, "attr_num", lastNumStr);

            // The preview level is capped at MAX_LEVEL, so a maxed skill previews its own level.
            int nextLevel = Math.Min(level + 1, maxLevel);
            float nextAtrrNum = mCurPetData.GetAttrNumByLevel(skillIndex, nextLevel);
            string nextNumStr = lastAttrNum > 0 ? "+" : string.Empty;
            nextNumStr += bPercent ? nextAtrrNum.ToString("f1") + "%" : nextAtrrNum.ToString("f0");

            GameCommon.SetUIText(topParentObj, "upgrade_text", GameCommon.Translate("升级"));
            GameCommon.SetUIText(topParentObj, "next_attr_num", nextNumStr);
        }

        int bookIndex = GetSkillBookIndex();
        int haveCount = CharacterGameData.Self.mRoleItemData.GetItemCountByID(bookIndex);
        int needCount = mCurPetData.GetNeedSkillBookCount(skillIndex, level);

        RESOURCE_TYPE resType = RESOURCE_TYPE.RESOURCE_ITEM;

        bool enough = haveCount >= needCount;
        string strColor_0 = GameCommon.GetStrColorByRGB(200, 175, 220);
        string strColor_1 = enough ? GameCommon.GetStrColorByRGB(255, 210, 60) : GameCommon.GetStrColorByRGB(240, 30, 50);
        // The cost line formats needCount and haveCount with the enough or short colour.
        GameCommon.SetUIText(downParentObj, "have_num", string.Format(GameCommon.Translate("{0}剩余: {1}{2}/{3}"), 
            strColor_0, strColor_1, needCount, haveCount));

        UICommon.SetResName(downParentObj, "cost_name", resType, bookIndex);
        GameObject iconObj = GameCommon.FindObject(downParentObj, "cost_icon");
        UICommon.SetResSprite(iconObj, (int)resType, bookIndex);
        UICommon.SetResFrameSprite(downParentObj, "frame_icon", resType, bookIndex);

        int petIndex = mCurPetData.mIndex;
        // Pet and slot are copied so that returning from the guide restores this pet's skill
        // highlight and panel.
        int petSkillSlot = mCurPetSkillSlot;

        GainWayGuide.ShowGainWayGuide(eGainWayGiudeIndex.ePetSkillBook, (int)resType, bookIndex, !enough, iconObj, iconObj, (bool bBack) =>
        {
            // 打开宠物界面
            if (bBack)
            {
                tWindow window = UICommon.OpenWindowByName("PetWindow", petIndex);
                if (window != null && window.IsOpen())
                {
                    mCurPetSkillSlot = petSkillSlot;
                    ShowCurPetSkill();
                    ShowSkillUpgradeWindow(petSkillSlot, true);
                }
            }
            else
            {
                Close();
            }
        });

        GameCommon.SetUIVisiable(downParentObj, !bHaveAttr, "warn_label");
        GameCommon.SetAllLabelText(downParentObj, "pet_skill_back_button", GameCommon.Translate("返回"));

        GameObject skillUpBtn = GameCommon.FindObject(downParentObj, "pet_skill_upgrade_button");
        GameCommon.SetAllLabelText(skillUpBtn, GameCommon.Translate("升级"));
        bool haveEnough = haveCount >= needCount;
        int needPlayerLevel = (int)geniusRecord["LEARN_LEVEL"] + level * (int)geniusRecord["LEARN_LEVEL_UP"];
        bool bReach = mCurPetData.mLevel >= needPlayerLevel;
        // Upgrading needs enough books, the required pet level, a skill below max level and an
        // unlocked skill. POS is stored only when the button is active.
        bool canUpgrade = haveEnough && bReach && !haveMaxLevel && bHaveAttr;
        eButtonLabelOutlineColor color = canUpgrade ? eButtonLabelOutlineColor.eBlue : eButtonLabelOutlineColor.eGray;
        UICommon.SetButtonInfo(skillUpBtn, color, canUpgrade);
        if (canUpgrade)
        {
            NiceData skillUpBtnData = GameCommon.GetButtonData(skillUpBtn);
            skillUpBtnData.set("POS", pos);
        }

        if (bHaveAttr)
        {
            // For an unlocked skill, the warning shows the required pet level only when it is not
            // yet reached and the skill is not maxed.
            bool visible_2 = !bReach && !haveMaxLevel;
            GameCommon.SetUIVisiable(downParentObj, visible_2, "warn_label");
            if (visible_2)
            {
                GameCommon.SetUIText(downParentObj, "warn_label", string.Format(GameCommon.Translate("升级需要宠物达到 {0} 级"), needPlayerLevel));
            }
        }
        else
        {
            // For a locked skill, the warning names the quality and step of the evolve stage that
            // unlocks it.
            int petEvolveLevel = mCurPetData.GetNeedEvolveLevel(skillIndex);
            DataTable.DataRecord evoleRecord = mCurPetData.GetPetEvolveRecord(petEvolveLevel);
            if (evoleRecord != null)
            {
                int quality = (int)evoleRecord["QUALITY"];
                int qualityLevel = (int)evoleRecord["QUALITY_LEVEL"];
                string qualityName = UICommon.GetQualityName(quality);
                GameCommon.SetUIText(downParentObj, "warn_label", 
                    string.Format(GameCommon.Translate("宠物进化至{0}+{1}阶解锁"), qualityName, qualityLevel));
            }
        }
    }

    /// <summary>
    /// Rising-star result popup. It is called after the star has already been incremented, so
    /// "before" values use star - 1.
    /// </summary>
    private void ShowPetRisingStarWindow()
    {
        GameObject parentObj = GetSub("rising_star_window");
        parentObj.SetActiveBetter(true);
        SmallWinPlayAnim("rising_star_window", true);

        GameCommon.GetButtonData(parentObj, "pet_close_small_window").set("CLOSE_OBJ", parentObj);

        UIGrid starobj = GameCommon.FindComponent<UIGrid>(parentObj, "star_grid");
        if (starobj != null)
        {
            starobj.MaxCount = mCurPetData.mStar;
        }

        UICommon.SetResSprite(parentObj, "icon", RESOURCE_TYPE.RESOURCE_PET, mCurPetData.mEvolveIndex);

        UICommon.SetResFrameSprite(parentObj, "frame", RESOURCE_TYPE.RESOURCE_PET, mCurPetData.mEvolveIndex);

        SetPetName(GameCommon.FindComponent<UILabel>(parentObj, "name_label"), mCurPetData.GetPetEvolveRecord());

        int infiniteCount = mCurPetAttrList.Count;

        UIGrid uIGrid = GameCommon.FindComponent<UIGrid>(parentObj, "attr_grid");
        uIGrid.MaxCount = infiniteCount;

        List<Transform> transformList = uIGrid.GetChildList();

        for (int i = 0; i < infiniteCount; ++i)
        {
            GameObject itemObj = transformList[i].gameObject;

            PetAttrClass petAttrClass = mCurPetAttrList[i];

            // The previous ratio is read from config with the previous star. Example: star 4 reads
            // "PetAttrStarRatio3".
            float initNum = (float)DataCenter.mGlobalConfig.GetData("PetAttrStarRatio" + (mCurPetData.mStar - 1), "VALUE");
            float beforeAddInitNum = petAttrClass.mAttrLevel * initNum;

            float addInitNum = petAttrClass.mAttrLevel * mStarRatio;

            // Both growth values are rounded to one decimal and their difference is multiplied by
            // the pet level. Example: mAttrLevel 10, old ratio 1.2, new 1.5 gives 12.0 and 15.0,
            // so a level-8 pet gains 24.0.
            float oldLevelNum = (float.Parse(addInitNum.ToString("f1")) - float.Parse(beforeAddInitNum.ToString("f1"))) * mCurPetData.mLevel;

            GameCommon.SetUIText(itemObj, "before_attr_num_label", beforeAddInitNum.ToString("f1"));

            GameCommon.SetUIText(itemObj, "attr_num_label", addInitNum.ToString("f1"));

            if (!string.IsNullOrEmpty(petAttrClass.mAttrName))
            {
                GameCommon.SetUIText(itemObj, "before_attr_name_label", petAttrClass.mAttrName + GameCommon.Translate("成长"));

                GameCommon.SetUIText(itemObj, "attr_name_label", string.Format("({0}+{1:N1})", 
                    petAttrClass.mAttrName, oldLevelNum));
            }
        }

        ShowPetModel(1, mCurPetData.mEvolveLevel, parentObj);
    }

    /// <summary>
    /// Evolve result popup. It is called after mEvolveLevel has been incremented, so the previous
    /// stage is mEvolveLevel - 1. The old totals arrive as parameters, because the attribute list
    /// has already been rebuilt.
    /// </summary>
    private void ShowPetEvolveWindow(bool bNewModel, float oldTotalHp, float oldTotalDef, float oldTotalAttack)
    {
        GameObject parentObj = GetSub("evolve_window");
        parentObj.SetActiveBetter(true);
        SmallWinPlayAnim("evolve_window", true);

        GameCommon.GetButtonData(parentObj, "pet_close_small_window").set("CLOSE_OBJ", parentObj);

        DataTable.DataRecord oldEvolveRecord = mCurPetData.GetPetEvolveRecord(mCurPetData.mEvolveLevel - 1);
        DataTable.DataRecord evolveRecord = mCurPetData.GetPetEvolveRecord();
        if (oldEvolveRecord == null || evolveRecord == null)
        {
            return;
        }

        UIGrid starObj = GameCommon.FindComponent<UIGrid>(parentObj, "star_grid");
        if (starObj != null)
        {
            starObj.MaxCount = mCurPetData.mStar;
        }

        UICommon.SetResSprite(parentObj, "icon", RESOURCE_TYPE.RESOURCE_PET, mCurPetData.mEvolveIndex);

        UICommon.SetResFrameSprite(parentObj, "frame", RESOURCE_TYPE.RESOURCE_PET, mCurPetData.mEvolveIndex);

        SetPetName(GameCommon.FindComponent<UILabel>(parentObj, "name_label"), mCurPetData.GetPetEvolveRecord());

        GameCommon.SetUIText(parentObj, "level_limit", GameCommon.Translate("[ffcd00]等级上限:[-]  ") + (int)evolveRecord["LEVEL_MAX"]);

        GameCommon.SetUIVisiable(parentObj, "old_pet_fade_effect", false);
        GameCommon.SetUIVisiable(parentObj, "new_pet_appear_effect", false);

        // When the model changes, the old stage's model fades out. At 2.0 seconds the new model
        // replaces it, at 2.1 seconds the appear effect starts, and at 3.0 seconds the effect is
        // hidden.
        if (bNewModel)
        {
            ShowPetModel(1, mCurPetData.mEvolveLevel - (bNewModel ? 1 : 0), parentObj);
            TM_ObjectFadeout fade = Logic.EventCenter.Start("TM_ObjectFadeout") as TM_ObjectFadeout;
            fade.mOwner = mPetObj1;
            fade.DoEvent();

            GameCommon.SetUIVisiable(parentObj, "old_pet_fade_effect", true);
            this.StartCoroutine(WaitForSeconds(() =>
            {
                GameCommon.SetUIVisiable(parentObj, "old_pet_fade_effect", false);
                ShowPetModel(1, mCurPetData.mEvolveLevel, parentObj);

            }, 2.0f));
            this.StartCoroutine(WaitForSeconds(() =>
            {
                GameCommon.SetUIVisiable(parentObj, "new_pet_appear_effect", true);
            }, 2.1f));
            this.StartCoroutine(WaitForSeconds(() =>
            {
                GameCommon.SetUIVisiable(parentObj, "new_pet_appear_effect", false);

            }, 3.0f));
        }
        else
        {
            // When the model stays the same, it is hidden for one second behind the appear effect
            // and then redrawn at the current stage.
            GameCommon.SetUIVisiable(parentObj, "new_pet_appear_effect", true);
            if (mPetObj1 != null)
            {
                mPetObj1.SetVisible(false);
            }
            this.StartCoroutine(WaitForSeconds(() =>
            {
                GameCommon.SetUIVisiable(parentObj, "new_pet_appear_effect", false);
                if (mPetObj1 != null)
                {
                    mPetObj1.SetVisible(true);
                }
                ShowPetModel(1, mCurPetData.mEvolveLevel - (bNewModel ? 1 : 0), parentObj);

            }, 1.0f));
        }

        int infiniteCount = mCurPetAttrList.Count;

        UIGrid uIGrid = GameCommon.FindComponent<UIGrid>(parentObj, "attr_grid");
        uIGrid.MaxCount = infiniteCount;

        List<Transform> transformList = uIGrid.GetChildList();

        for (int i = 0; i < infiniteCount; ++i)
        {
            GameObject itemObj = transformList[i].gameObject;

            PetAttrClass petAttrClass = mCurPetAttrList[i];
            // Old totals are picked by grid row: row 0 shows attack, row 1 HP and row 2 defence,
            // next to the row at the same list position.
            float oldTotalNum = oldTotalAttack;
            if (i == 1)
            {
                oldTotalNum = oldTotalHp;
            }
            else if (i == 2)
            {
                oldTotalNum = oldTotalDef;
            }

            if (!string.IsNullOrEmpty(petAttrClass.mAttrName))
            {
                GameCommon.SetUIText(itemObj, "attr_name", petAttrClass.mAttrName);
            }

            GameCommon.SetUIText(itemObj, "old_attr_num", ((int)oldTotalNum).ToString());
            GameCommon.SetUIText(itemObj, "attr_num", ((int)petAttrClass.mTotalNum).ToString());
        }

        // A non-zero SKILL column announces the skill gained at this stage, described at level 1.
        int skillIndex = (int)evolveRecord["SKILL"];
        GameCommon.SetUIVisiable(parentObj, "get_new_skill", skillIndex != 0);
        if (skillIndex > 0)
        {
            DataTable.DataRecord geniusRecord = DataCenter.mGeniusConfig.GetRecord(skillIndex);
            if (geniusRecord == null)
            {
                LOG.logError("SkillConfigTable DataRecord is null >>>" + skillIndex);
                return;
            }

            GameCommon.SetUIText(parentObj, "title_label", GameCommon.Translate("获得新的技能！"));

            GameCommon.SetUISprite(parentObj, "skill_icon", (string)geniusRecord["SKILL_ATLAS_NAME"], (string)geniusRecord["SKILL_SPRITE_NAME"]);

            GameCommon.SetUIText(parentObj, "skill_name", (string)geniusRecord["NAME"]);

            GameCommon.SetUIText(parentObj, "skill_describle", mCurPetData.GetSkillDesByLevel(skillIndex, 1));
        }
    }

    /// <summary>
    /// Plays the compose effect for one second, then opens the compose popup with the pet's stars,
    /// name and model.
    /// </summary>
    private void ShowComposeWindow()
    {
        SetVisible("compose_effect", true);
        this.StartCoroutine(WaitForSeconds(() =>
        {
            SetVisible("compose_effect", false);
            GameObject parentObj = GetSub("compose_window");
            parentObj.SetActiveBetter(true);
            SmallWinPlayAnim("compose_window", true);

            GameCommon.GetButtonData(parentObj, "pet_close_small_window").set("CLOSE_OBJ", parentObj);

            UIGrid star_grid = GameCommon.FindComponent<UIGrid>(parentObj, "star_grid");
            if (star_grid != null)
            {
                star_grid.MaxCount = mCurPetData.mStar;
            }

            SetPetName(GameCommon.FindComponent<UILabel>(parentObj, "name_label"), mCurPetData.GetPetEvolveRecord());

            ShowPetModel(1, mCurPetData.mEvolveLevel, parentObj);

        }, 1.0f));
    }

    /// <summary>
    /// Greeting input popup. The OK button gets the popup as PARENT_OBJ so PetGreetOkButton can
    /// read its input. Input is capped at 30 characters.
    /// </summary>
    private void ShowPetChangeGreetWindow(bool visible)
    {
        GameObject parentObj = GetSub("change_greet_window");
        parentObj.SetActiveBetter(visible);
        SmallWinPlayAnim("change_greet_window", visible);

        if (!visible)
        {
            return;
        }

        GameCommon.GetButtonData(parentObj, "pet_greet_cancel_button").set("CLOSE_OBJ", parentObj);
        GameCommon.GetButtonData(parentObj, "pet_greet_ok_button").set("PARENT_OBJ", parentObj);
        GameCommon.SetUIText(parentObj, "title_label", GameCommon.Translate("请输入宠物问候语"));

        UIInput inputObj = GameCommon.FindComponent<UIInput>(parentObj, "greet_input");
        inputObj.defaultText = GameCommon.Translate("最多输入30字!");
        inputObj.characterLimit = 30;
    }

    /// <summary>
    /// Name input popup, capped at 6 characters. The OK button gets the popup as PARENT_OBJ for
    /// PetInputNameOkButton.
    /// </summary>
    private void ShowPetInputNameWindow(bool visible)
    {
        GameObject parentObj = GetSub("input_name_window");
        parentObj.SetActiveBetter(visible);
        SmallWinPlayAnim("input_name_window", visible);

        if (!visible)
        {
            return;
        }

        GameCommon.SetUIText(parentObj, "title_label", GameCommon.Translate("请输入宠物名称（最多6个字）"));

        UIInput inputObj = GameCommon.FindComponent<UIInput>(parentObj, "name_input");
        inputObj.defaultText = GameCommon.Translate("点击这里输入");
        inputObj.characterLimit = 6;

        GameCommon.GetButtonData(parentObj, "pet_input_name_cancel_button").set("CLOSE_OBJ", parentObj);

        GameCommon.GetButtonData(parentObj, "pet_input_name_ok_button").set("PARENT_OBJ", parentObj);
    }

    /// <summary>
    /// Confirmation step for a rename. The chosen name is stored on the OK button as NEW_NAME, and
    /// PetChangeNameOkButton sends it.
    /// </summary>
    private void ShowPetChangeNameWindow(bool visible, string newName)
    {
        GameObject parentObj = GetSub("change_name_window");
        parentObj.SetActiveBetter(visible);
        SmallWinPlayAnim("change_name_window", visible);

        if (!visible)
        {
            return;
        }

        string strColor_0 = GameCommon.GetStrColorByRGB(230, 180, 255);
        GameCommon.SetUIText(parentObj, 
            "describle", string.Format(GameCommon.Translate("{0}宠物名称改为[-] {1} {2}是否保存？[-]"), strColor_0, newName, strColor_0));

        GameCommon.GetButtonData(parentObj, "pet_change_name_cancel_button").set("CLOSE_OBJ", parentObj);

        GameCommon.GetButtonData(parentObj, "pet_change_name_ok_button").set("NEW_NAME", newName);
    }

    private void ShowPetChangeSuccessWindow(string text)
    {
        GameObject parentObj = GetSub("change_success_window");
        parentObj.SetActiveBetter(true);
        SmallWinPlayAnim("change_success_window", true);

        UILabel label = GameCommon.FindComponent<UILabel>(parentObj, "change_success_text");
        label.text = text;
    }

    /// <summary>
    /// Server reply to a feed request. It updates the pet's level and exp and keeps the character's
    /// active pet in sync. If the window is open, it shows level-up messages, redraws, animates the
    /// bar from the old value, and plays the feed effect, sound and animation.
    /// </summary>
    public void FeedSuccess(object obj)
    {
        tEvent evt = obj as tEvent;

        int id = (int)evt.get("ID");
        int item_index = (int)evt.get("ITEM_INDEX");
        int count = (int)evt.get("COUNT");
        int level = (int)evt.get("LEVEL");
        int exp = (int)evt.get("EXP");

        PetData data = CharacterGameData.Self.mRolePetData.GetPetDataByID(id);
        if (data == null)
        {
            LOG.logError("PetData is null >>> " + id);
            return;
        }

        int contrast = level - data.mLevel;
        bool bUpgrade = contrast > 0 ? true : false;

        // The old level-plus-fraction is captured before level and exp are overwritten, so the bar
        // animates from where it was. Example: level 5 with 600 of 1200 exp gives 5.5.
        float old_percentExp = data.mLevel + (float)data.mExp / (float)DataCenter.mLevelExp.GetData(data.mLevel, "PET_EXP");

        data.mLevel = level;
        data.mExp = exp;

        // If this pet is the active one, the character's pet level and name display update on a
        // level-up, and the active-pet data is refreshed.
        if (data.mbUsing)
        {
            if (bUpgrade)
            {
                Character.Self.mPet.SetPetLevel(level);
                Character.Self.mPet.SetNameInfo();
            }

            CharacterGameData.Self.mRolePetData.mUsingPetData = data;
        }

        // Data is updated even when the window is closed. Only the visual refresh is skipped.
        if (!IsOpen())
        {
            return;
        }

        if (bUpgrade)
        {
            int effectIndex_0 = (int)DataCenter.mGlobalConfig.GetData("UpgradePet", "VALUE");
            Sound.PlayAudioInMainCamera(effectIndex_0, "_UpgradePet", 0f, true);

            GameObject effectObj = GameCommon.FindObject(mFeedParentObj, "feed_upgrade_effect");
            if (effectObj != null)
            {
                GameObject kObj_upgrade = NGUITools.AddChild(effectObj.transform.parent.gameObject, effectObj);
                if (kObj_upgrade != null)
                {
                    kObj_upgrade.SetActiveBetter(true);
                    kObj_upgrade.transform.localPosition = effectObj.transform.localPosition;

                    GameObject.Destroy(kObj_upgrade, 3);
                }
            }

            int petAttrClassCount = mCurPetAttrList.Count;
            for (int i = 0; i < petAttrClassCount; ++i)
            {
                PetAttrClass petAttrClass = mCurPetAttrList[i];

                // Each attribute message shows linear growth times levels gained, truncated.
                // Example: mAttrLevel 10, ratio 1.5, two levels gives 30. Zero results and unnamed
                // rows are skipped, and messages are staggered 0.5 seconds apart.
                float attrLevel = petAttrClass.mAttrLevel * mStarRatio;
                int upgradeAttrLevel = (int)(attrLevel * contrast);
                if (upgradeAttrLevel > 0 && !string.IsNullOrEmpty(petAttrClass.mAttrName))
                {
                    string text = GameCommon.GetStrColorByRGB(115, 220, 65) + petAttrClass.mAttrName + "+" + upgradeAttrLevel;
                    ShowPetMessage(text, (i + 1) * 0.5f);
                }
            }

            UI.ShowTopMessage(GameCommon.Translate("宠物等级提升"));

            // Totals are rebuilt for the new level before ShowCurPetAttr redraws them.
            InitCurPetAttrList();
        }

        ShowCurPetAttr();

        ShowCurPetEquip();

        ShowFoodCount();

        ShowFeed(true);

        ShowCurPetExp(true, old_percentExp);

        ShowCurPetLevel();

        ShowAllPet();

        int critical = (int)evt.get("CRITICAL");

        int get_exp = (int)DataCenter.mItemConfig.GetData(item_index, "VALUE");
        // Exp shown = item count * the item's VALUE * CRITICAL. Example: 10 * 50 * 2 = 1000.
        int exp_num = count * get_exp * critical;
        string strColor_1 = GameCommon.GetStrColorByRGB(255, 220, 0);
        string expMessage = strColor_1 + GameCommon.Translate("经验+") + exp_num;
        ShowPetMessage(expMessage, 0);

        GameObject effectObj_1 = GameCommon.FindObject(mFeedParentObj, "feed_effect");
        if (effectObj_1)
        {
            GameObject kObj_feed = NGUITools.AddChild(effectObj_1.transform.parent.gameObject, effectObj_1);
            if (kObj_feed != null)
            {
                kObj_feed.SetActiveBetter(true);
                kObj_feed.transform.localPosition = effectObj_1.transform.localPosition;

                GameObject.Destroy(kObj_feed, 3);
            }
        }

        int effectIndex = (int)DataCenter.mGlobalConfig.GetData("FeedPet", "VALUE");
        Sound.PlayAudioInMainCamera(effectIndex, "_FeedPet", 0f, true);

        PetObject pet = mPetObj;
        TwicePlayAnim(pet, "pet_feed");
    }

    /// <summary>
    /// Server reply to wearing equipment. POS is 1-based from the server, so slot pos - 1 receives
    /// the item index. If the window is open, it rebuilds attributes, redraws, closes the equipment
    /// popup and floats one message per positive attribute.
    /// </summary>
    public void WearEquipSuccess(object obj)
    {
        tEvent evt = obj as tEvent;

        int id = (int)evt.get("ID");
        int index = (int)evt.get("INDEX");
        int pos = (int)evt.get("POS");
        PetData data = CharacterGameData.Self.mRolePetData.GetPetDataByID(id);
        if (data == null)
        {
            LOG.logError("PetData is null >>> " + id);
            return;
        }

        data.mEquipList[pos - 1] = index;

        if (data.mbUsing)
        {
            CharacterGameData.Self.mRolePetData.mUsingPetData = data;
        }

        if (!IsOpen())
        {
            return;
        }

        InitCurPetAttrList();

        ShowCurPetEquip();

        ShowCurPetStar();

        ShowCurPetAttr();

        ShowAllPet();

        GameObject equipWinObj = GetSub("equip_window");

        SmallWinPlayAnim("equip_window", false);

        equipWinObj.SetActiveBetter(false);

        ShowWearEffect(pos - 1);

        DataTable.DataRecord petEquipRecord = DataCenter.mPetEquip.GetRecord(index);
        if (petEquipRecord != null)
        {
            // The counter starts at 1, so the first message waits 0.5 seconds and each later one
            // another 0.5 seconds. Only attributes with a positive integer value count.
            int showTips = 1;
            for(int i = 1; i < 6; ++i)
            {
                int attrType = (int)petEquipRecord["ATTR_TYPE_" + i];
                if (attrType <= 0)
                {
                    continue;
                }

                float attrNum = (float)petEquipRecord["ATTR_NUM_" + i];
                string attrName = (string)DataCenter.mItemAttribute.GetData(attrType, "ITEM_ATTRIBUTE_TEXT");

                int attrNumInt = (int)attrNum;
                if (attrNumInt > 0)
                {
                    string strColor_0 = GameCommon.GetStrColorByRGB(115, 220, 65);
                    string attrMessage = strColor_0 + attrName + "+" + attrNumInt;
                    ShowPetMessage(attrMessage, showTips * 0.5f);
                    showTips++;
                }
            }
        }
    }

    /// <summary>
    /// Server reply to a skill upgrade. The 1-based POS is converted to a list index, and that
    /// skill's level is raised by one locally.
    /// </summary>
    public void SkillUpgradeSuccess(object obj)
    {
        tEvent evt = obj as tEvent;

        int id = (int)evt.get("ID");
        int pos = (int)evt.get("POS");
        pos -= 1;
        PetData data = CharacterGameData.Self.mRolePetData.GetPetDataByID(id);
        if (data == null)
        {
            LOG.logError("PetData is null >>> " + id);
            return;
        }

        data.mSkillLevelLsit[pos] += 1;

        if (data.mbUsing)
        {
            CharacterGameData.Self.mRolePetData.mUsingPetData = data;
        }

        if (!IsOpen())
        {
            return;
        }

        UI.ShowTopMessage(GameCommon.Translate("升级成功"));

        ShowSkillUpgradeWindow(pos, true);

        ShowCurPetSkill();

        ShowAllPet();

        int effectIndex = (int)DataCenter.mGlobalConfig.GetData("UpgradePetSkill", "VALUE");
        Sound.PlayAudioInMainCamera(effectIndex, "_UpgradePetSkill", 0f, true);

        SetVisible("skill_upgrade_effect", true);

        // The upgrade effect's Spine animation is reset to a single non-looping play, and it hides
        // itself when track 0 ends.
        GameObject effectObj = GetSub("skill_upgrade_effect");
        SkeletonAnimation dragon = GameCommon.FindComponent<SkeletonAnimation>(effectObj, "dragon");
        dragon.loop = false;
        dragon.Reset();
        dragon.state.GetCurrent(0).End += (state, trackIndex) => 
        {
            SetVisible("skill_upgrade_effect", false);
        };
    }

    /// <summary>
    /// Server reply to composing an unowned pet. The pet is found by config index because it had no
    /// ID yet. It receives the server ID, is marked owned, and its first skill is set to level 1.
    /// </summary>
    public void ComposeSuccess(object obj)
    {
        tEvent evt = obj as tEvent;

        int index = (int)evt.get("INDEX");
        PetData data = CharacterGameData.Self.mRolePetData.GetPetDataByIndex(index);
        if (data == null)
        {
            LOG.logError("PetData is null >>> " + index);
            return;
        }

        int id = (int)evt.get("ID");
        data.mID = id;
        data.mbHave = true;
        data.mSkillLevelLsit[0] = 1;

        if (!IsOpen())
        {
            return;
        }

        // The attribute list is rebuilt before ShowCurPetInfos, which redraws every section for
        // the now-owned pet.
        InitCurPetAttrList();

        ShowComposeWindow();
        
        ShowCurPetInfos();

        ShowAllPet();

        int effectIndex = (int)DataCenter.mGlobalConfig.GetData("CompoundPet", "VALUE");
        Sound.PlayAudioInMainCamera(effectIndex, "_CompoundPet", 0f, true);

        PetObject pet = mPetObj1;

        if (pet != null)
        {
            TwicePlayAnim(pet, "pet_upgrade");
        }
    }

    /// <summary>
    /// Server reply to a star increase. The ratio must be re-read before the attribute list is
    /// rebuilt, because the new star changes every row's growth.
    /// </summary>
    public void RisingStarSuccess(object obj)
    {
        tEvent evt = obj as tEvent;

        int id = (int)evt.get("ID");
        PetData data = CharacterGameData.Self.mRolePetData.GetPetDataByID(id);
        if (data == null)
        {
            LOG.logError("PetData is null >>> " + id);
            return;
        }

        data.mStar += 1;

        if (data.mbUsing)
        {
            CharacterGameData.Self.mRolePetData.mUsingPetData = data;
        }

        if (!IsOpen())
        {
            return;
        }

        InitCurPetStarRatio();

        InitCurPetAttrList();

        ShowPetRisingStarWindow();

        ShowCurPetFragment();

        ShowCurPetAttr();

        ShowCurPetStar();

        ShowAllPet();

        PetObject pet = mPetObj1;

        if (pet != null)
        {
            TwicePlayAnim(pet, "pet_upgrade");
        }
    }

    /// <summary>
    /// Server reply to an evolve. It raises the evolve stage, empties every equipment slot, and
    /// unlocks at level 1 any skill whose required evolve level is now reached.
    /// </summary>
    public void EvolveSuccess(object obj)
    {
        tEvent evt = obj as tEvent;

        int id = (int)evt.get("ID");
        PetData data = CharacterGameData.Self.mRolePetData.GetPetDataByID(id);
        if (data == null)
        {
            LOG.logError("PetData is null >>> " + id);
            return;
        }

        data.mEvolveLevel += 1;

        for (int i = 0; i < data.mEquipList.Count; ++i)
        {
            data.mEquipList[i] = 0;
        }

        for (int i = 0; i < data.mSkillList.Count; ++i)
        {
            if (data.mSkillLevelLsit[i] <= 0 && data.mEvolveLevel >= data.GetNeedEvolveLevel(data.mSkillList[i]))
            {
                data.mSkillLevelLsit[i] = 1;
            }
        }

        bool isChange = false;
        DataTable.DataRecord oldRecord = data.GetPetEvolveRecord(data.mEvolveLevel - 1);
        DataTable.DataRecord newRecord = data.GetPetEvolveRecord();
        // The model changes only when the MODEL column differs between the previous and the new
        // stage. If either record is missing, it counts as unchanged.
        if (oldRecord != null && newRecord != null)
        {
            int oldModel = (int)oldRecord["MODEL"];
            int newModel = (int)newRecord["MODEL"];
            isChange = oldModel != newModel;
        }

        if (data.mbUsing)
        {
            CharacterGameData.Self.mRolePetData.mUsingPetData = data;
            if (isChange)
            {
                // The active character pet is rebuilt only when its model changed.
                Character.Self.InitPet();
            }
        }

        if (!IsOpen())
        {
            return;
        }

        float old_hp = 0;
        float old_def = 0;
        float old_atttack = 0;

        // The old totals for types 1, 3 and 5 are read before InitCurPetAttrList replaces the
        // rows, so the popup can show before and after values.
        for(int i = 0; i < mCurPetAttrList.Count; ++i)
        {
            PetAttrClass attr = mCurPetAttrList[i];
            if (attr.mType == 1)
            {
                old_atttack = attr.mTotalNum;
            }
            else if (attr.mType == 3)
            {
                old_def = attr.mTotalNum;
            }
            else if (attr.mType == 5)
            {
                old_hp = attr.mTotalNum;
            }
        }

        InitCurPetAttrList();
        
        ShowPetEvolveWindow(isChange, old_hp, old_def, old_atttack);

        if (isChange)
        {
            ShowCurPetModel();
        }

        ShowPetFeedButton(true);

        ShowCurPetName();

        ShowCurPetAttr();

        ShowCurPetEquip();
        
        ShowCurPetStar();

        ShowCurPetSkill();

        ShowAllPet();

        int effectIndex = (int)DataCenter.mGlobalConfig.GetData("EvolvePet", "VALUE");
        Sound.PlayAudioInMainCamera(effectIndex, "_EvolvePet", 0f, true);
    }

    /// <summary>
    /// Server reply to a greeting change. It stores the text on the pet and on the active character
    /// pet, then swaps the input popup for the success popup.
    /// </summary>
    public void ChangeGreetingSuccess(object obj)
    {
        tEvent evt = obj as tEvent;

        int id = (int)evt.get("ID");
        string tip = (string)evt.get("TIP");
        PetData data = CharacterGameData.Self.mRolePetData.GetPetDataByID(id);
        if (data == null)
        {
            LOG.logError("PetData is null >>> " + id);
            return;
        }

        data.mGreeting = tip;

        if (data.mbUsing)
        {
            Character.Self.mPet.mGreeting = tip;
            CharacterGameData.Self.mRolePetData.mUsingPetData = data;
        }

        if (!IsOpen())
        {
            return;
        }

        ShowPetChangeGreetWindow(false);

        ShowPetChangeSuccessWindow(GameCommon.Translate("修改问候语成功！"));
    }

    /// <summary>
    /// Server reply to a rename. It updates the pet and, if the pet is active, the character's pet
    /// name display, then closes the confirm popup and redraws the name.
    /// </summary>
    public void ChangeNameSuccess(object obj)
    {
        tEvent evt = obj as tEvent;

        int id = (int)evt.get("ID");
        string name = (string)evt.get("NAME");
        PetData data = CharacterGameData.Self.mRolePetData.GetPetDataByID(id);
        if (data == null)
        {
            LOG.logError("PetData is null >>> " + id);
            return;
        }

        data.mName = name;

        if (data.mbUsing)
        {
            Character.Self.mPet.mName = name;
            Character.Self.mPet.SetNameInfo();

            CharacterGameData.Self.mRolePetData.mUsingPetData = data;
        }

        if (!IsOpen())
        {
            return;
        }

        ShowPetChangeNameWindow(false, null);

        ShowCurPetName();

        ShowPetChangeSuccessWindow(GameCommon.Translate("修改名字成功！"));
    }

    /// <summary>
    /// Server reply to a fight toggle. PetFightSuccess updates the using flags, and the pet's
    /// resulting flag decides whether the character's pet is loaded or unloaded.
    /// </summary>
    public void FightSuccess(object obj)
    {
        tEvent evt = obj as tEvent;
        int petID = (int)evt.get("ID");

        PetData data = CharacterGameData.Self.mRolePetData.GetPetDataByID(petID);
        if (data == null)
        {
            LOG.logError("PetData is null >>> " + petID);
            return;
        }

        CharacterGameData.Self.mRolePetData.PetFightSuccess(petID);

        if (data.mbUsing)
        {
            Character.Self.InitPet();
        }
        else
        {
            Character.Self.UnloadPet();
        }

        if (!IsOpen())
        {
            return;
        }

        ShowAllPet();

        SetVisible("fighting_icon", mCurPetData.mbUsing);

        SetFightButtonIcon();
    }

    public void AddAppleButton(NiceData data)
    {
    }

    public void AddMilkButton(NiceData data)
    {
    }

    /// <summary>
    /// Opens the gain-way window for the current pet's fragment item. If the role has no entry for
    /// that item, one is created so the window has data to show. Its callback reopens this window
    /// on the same pet or closes it.
    /// </summary>
    public void AddFaragmentIconButton(NiceData data)
    {
        int petIndex = mCurPetData.mIndex;
        int fragmentIndex = (int)DataCenter.mPetConfig.GetData(petIndex, "PATCH");

        ItemData itemData = CharacterGameData.Self.mRoleItemData.GetItemDataByID(fragmentIndex);
        if (itemData == null)
        {
            itemData = CharacterGameData.Self.mRoleItemData.InitItemData(fragmentIndex);
        }

        GainWayWindow window = UI.GetWindow("GainWayWindow") as GainWayWindow;
        window.mCallBack = (bool bBack) =>
        {
            tWindow winObj = UI.GetWindow("PetWindow");
            if (bBack)
            {
                winObj.Open(petIndex);
            }
            else
            {
                winObj.Close();
            }
        };
        window.InitWindowPosition(Vector3.zero);
        window.Open(itemData);
    }

    /// <summary>
    /// Clicking the pet that is already selected does nothing. Any other pet goes through the same
    /// steps as Refresh, with the star ratio read before the attribute list.
    /// </summary>
    public void SelectPetButton(NiceData data)
    {
        PetData petData = data.getObject("PET_DATA") as PetData;
        if (petData == mCurPetData)
        {
            return;
        }

        // Index 0 together with non-null data takes the direct-assignment branch of
        // InitCurPetData.
        InitCurPetData(0, petData);
        InitCurPetStarRatio();
        InitCurPetAttrList();
        ShowCurPetInfos();
        ShowAllPet();
    }

    /// <summary>
    /// Reads the slot data stored by ShowCurPetEquip and opens the equipment popup. Unowned pets
    /// only get a message.
    /// </summary>
    public void SelectPetEquipButton(NiceData data)
    {
        if (!mCurPetData.mbHave)
        {
            UI.ShowTopMessage(GameCommon.Translate("你还未获得该宠物"));
            return;
        }

        int petEquipIndex = (int)data.get("EQUIP_INDEX");
        bool bHaveWear = (bool)data.get("WEAR");

        int pos = (int)data.get("POS");

        ShowEquipWindow(petEquipIndex, bHaveWear, pos);
    }

    public void ChangePetNameButton(NiceData data)
    {
        if (!mCurPetData.mbHave)
        {
            UI.ShowTopMessage(GameCommon.Translate("你还未获得该宠物"));
            return;
        }

        ShowPetInputNameWindow(true);
    }

    public void ChangePetGreetingButton(NiceData data)
    {
        if (!mCurPetData.mbHave)
        {
            UI.ShowTopMessage(GameCommon.Translate("你还未获得该宠物"));
            return;
        }

        ShowPetChangeGreetWindow(true);
    }

    /// <summary>
    /// Checks the evolve cost stored on the button, calling EnoughResource with true as its fourth
    /// argument. Only when that returns true is the evolve request sent, with the pet's server ID.
    /// </summary>
    public void PetEvolveButton(NiceData data)
    {
        int type = (int)data.get("TYPE");
        int count = (int)data.get("COUNT");
        bool bReduce = UICommon.EnoughResource((RESOURCE_TYPE)type, 0, count, true);
        if (!bReduce)
        {
            return;
        }

        tEvent evt = Net.StartEvent("CS_PetEvolve");

        evt.set("ID", mCurPetData.mID);

        evt.Start();
    }

    public void PetComposeButton(NiceData data)
    {
        // Ignores clicks while fragments are short, using the flag from ShowCurPetFragment.
        bool canClick = (bool)data.get("CAN_CLICK");
        if (!canClick)
        {
            return;
        }
        // Owned pets ask for a star increase by ID, guarded at max star. Unowned pets ask to
        // combine by config index, because they have no ID yet.
        if (mCurPetData.mbHave)
        {
            if (mCurPetData.mStar == mCurPetData.mMaxStar)
            {
                UI.ShowTopMessage(GameCommon.Translate("已达到最高星级"));
                return;
            }

            int effectIndex = (int)DataCenter.mGlobalConfig.GetData("PetRiseStar", "VALUE");
            Sound.PlayAudioInMainCamera(effectIndex, "_PetRiseStar", 0f, true);
            tEvent evt_0 = Net.StartEvent("CS_PetStarLevelUp");

            evt_0.set("ID", mCurPetData.mID);
            
            evt_0.Start();
        }
        else
        {
            tEvent evt_1 = Net.StartEvent("CS_PetCombine");

            evt_1.set("INDEX", mCurPetData.mIndex);

            evt_1.Start();
        }
    }

    /// <summary>
    /// Switches to feed mode. The bar is set directly first, so no earlier animation continues into
    /// it.
    /// </summary>
    public void PetFeedButton(NiceData data)
    {
        if (!mCurPetData.mbHave)
        {
            UI.ShowTopMessage(GameCommon.Translate("你还未获得该宠物"));
            return;
        }

        ShowCurPetExp(false);
        ShowFeed(true);
    }

    public void PetFightButton(NiceData data)
    {
        if (mCurPetData.mbHave)
        {
            tEvent evt = Net.StartEvent("CS_UsePet");

            evt.set("ID", mCurPetData.mID);
            // FIGHT asks for the opposite of the current state, so the same button both sends the
            // pet to fight and withdraws it.
            evt.set("FIGHT", !mCurPetData.mbUsing);

            evt.Start();
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("你还未获得该宠物"));
        }
    }

    /// <summary>
    /// Highlights the clicked slot and opens its upgrade panel.
    /// </summary>
    public void PetSkillIcon(NiceData data)
    {
        int pos = (int)data.get("POS");
        mCurPetSkillSlot = pos;

        ShowCurPetSkill();
        ShowSkillUpgradeWindow(pos, true);
    }

    /// <summary>
    /// Sends a feed request when the pet is under its level limit and enough of the chosen food is
    /// held. The clicked button is disabled for 0.5 seconds, which limits how fast requests are
    /// sent.
    /// </summary>
    public void SelectFoodButton(NiceData data)
    {
        if (!mCurPetData.WithinLimitLevel())
        {
            UI.ShowTopMessage(GameCommon.Translate("宠物已到达最大等级"));
            return;
        }

        int index = (int)data.get("INDEX");
        int count = (int)data.get("COUNT");

        bool bEnoug = CharacterGameData.Self.mRoleItemData.HavEnoughItem(index, count);
        if (bEnoug)
        {
            GameObject buttonObj = data.getObject("BUTTON") as GameObject;
            UIButtonEvent btnEvt = buttonObj.GetComponent<UIButtonEvent>();
            btnEvt.enabled = false;
            this.StartCoroutine(WaitForSeconds(() =>
            {
                btnEvt.enabled = true;
            }, 0.5f));

            tEvent evt = Net.StartEvent("CS_FeedPet");

            evt.set("ID", mCurPetData.mID);
            evt.set("ITEM_INDEX", index);
            evt.set("COUNT", count);
            

            evt.Start();
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("数量不足"));
        }
    }

    public void PetFeedBackButton(NiceData data)
    {
        ShowCurPetExp(false);
        ShowFeed(false);
    }

    /// <summary>
    /// Handles the equipment popup's button using the values stored by ShowEquipWindow. A worn item
    /// just closes the popup. A held item sends a wear request when the level is met, and otherwise
    /// closes. An item not held opens the gain-way window beside the popup.
    /// </summary>
    public void PetEquipWindowButton(NiceData data)
    {
        GameObject closeObj = data.getObject("CLOSE_OBJ") as GameObject;
        bool bHaveWear = (bool)data.get("HAVE_WEAR");
        closeObj.SetActiveBetter(!bHaveWear);

        if (!bHaveWear)
        {
            int equipIndex = (int)data.get("INDEX");
            bool bHaveEnough = (bool)data.get("HAVE_ENOUGH");
            bool bHave = (bool)data.get("HAVE");
            int pos = (int)data.get("POS");

            if (bHave)
            {
                if (bHaveEnough)
                {
                    tEvent evt = Net.StartEvent("CS_UsePetEquip");

                    evt.set("ID", mCurPetData.mID);
                    // The server slot is 1-based, so list slot 0 is sent as 1.
                    evt.set("SLOT", pos + 1);
                    evt.set("ITEM_INDEX", equipIndex);

                    evt.Start();
                }
                else
                {
                    closeObj.SetActiveBetter(false);
                }
            }
            else
            {
                // Moves the popup 180 units left and hides its dark mask so the gain-way window
                // can sit beside it. The close callback undoes both and redraws the slots.
                closeObj.transform.localPosition = new Vector3(-180f, 0f, 0f);
                UISprite blackBackground = GameCommon.FindComponent<UISprite>(closeObj, "equip_window_mask");
                blackBackground.enabled = false;

                ItemData itemData = CharacterGameData.Self.mRoleItemData.GetItemDataByID(equipIndex);
                if (itemData == null)
                {
                    itemData = CharacterGameData.Self.mRoleItemData.InitItemData(equipIndex);
                }

                GainWayWindow window = UI.GetWindow("GainWayWindow") as GainWayWindow;
                window.mClickCloseCallBack = () => 
                {
                    closeObj.transform.localPosition = Vector3.zero;
                    blackBackground.enabled = true;

                    ShowCurPetEquip();
                };


                int petIndex = mCurPetData.mIndex;
                // Returning from a gain-way route reopens this window on the same pet and reopens
                // the popup for the same item and slot.
                window.mCallBack = (bool bBack) =>
                {
                    tWindow winObj = UI.GetWindow("PetWindow");
                    if (bBack)
                    {
                        winObj.Open(petIndex);

                        this.ShowEquipWindow(equipIndex, false, pos);
                    }
                    else
                    {
                        winObj.Close();
                    }
                };
                window.Open(itemData);
            }
        }
    }

    /// <summary>
    /// Sends the upgrade for the slot stored on the button, converted to the server's 1-based slot
    /// number.
    /// </summary>
    public void PetSkillUpgradeButton(NiceData data)
    {
        int pos = (int)data.get("POS");
        tEvent evt = Net.StartEvent("CS_PetSkillLevelUp");

        evt.set("ID", mCurPetData.mID);
        evt.set("SLOT", (int)pos + 1);

        evt.Start();
    }

    /// <summary>
    /// Clears the highlight and returns the right side to the attribute view.
    /// </summary>
    public void PetSkillBackButton(NiceData data)
    {
        mCurPetSkillSlot = -1;

        ShowCurPetSkill();
        ShowSkillUpgradeWindow(0, false);
    }

    /// <summary>
    /// Reads the greeting, rejects it if the sensitive-word check flags it, and sends it only if it
    /// is non-empty, differs from the current greeting and is not the placeholder text. The popup
    /// stays open until ChangeGreetingSuccess closes it.
    /// </summary>
    public void PetGreetOkButton(NiceData data)
    {
        GameObject parentObj = data.getObject("PARENT_OBJ") as GameObject;
        UIInput input = GameCommon.FindComponent<UIInput>(parentObj, "greet_input");
        
        string tip = input.value;
        if (UICommon.CheckSensitiveCharacter(ref tip))
        {
            UI.ShowTopMessage(GameCommon.Translate("你的宠物问候语包含敏感字, 请重新输入"));
            return;
        }

        if (tip != string.Empty && tip != mCurPetData.mGreeting 
            && tip != input.defaultText)
        {
            tEvent evt = Net.StartEvent("CS_SetPetTip");

            evt.set("ID", mCurPetData.mID);
            evt.set("TIP", tip);
            
            evt.Start();
        }
    }

    /// <summary>
    /// Applies the same checks to the name, but instead of sending, it swaps the input popup for
    /// the confirm popup.
    /// </summary>
    public void PetInputNameOkButton(NiceData data)
    {
        GameObject parentObj = data.getObject("PARENT_OBJ") as GameObject;
        UIInput input = GameCommon.FindComponent<UIInput>(parentObj, "name_input");
        
        string name = input.value;
        if (UICommon.CheckSensitiveCharacter(ref name))
        {
            UI.ShowTopMessage(GameCommon.Translate("你的宠物名字包含敏感字, 请重新输入"));
            return;
        }
        
        if (name != string.Empty && name != mCurPetData.mName
            && name != input.defaultText)
        {
            this.ShowPetInputNameWindow(false);

            this.ShowPetChangeNameWindow(true, name);
        }
    }

    public void PetChangeNameOkButton(NiceData data)
    {
        string newName = (string)data.get("NEW_NAME");

        tEvent evt = Net.StartEvent("CS_SetPetName");

        evt.set("ID", mCurPetData.mID);
        evt.set("NAME", newName);
        
        evt.Start();
    }

    /// <summary>
    /// Hides whatever object the clicked button's CLOSE_OBJ data points to. Each popup sets this
    /// when it opens.
    /// </summary>
    public void PetCloseSmallWindow(NiceData data)
    {
        GameObject obj = data.getObject("CLOSE_OBJ") as GameObject;
        obj.SetActiveBetter(false);
    }

    /// <summary>
    /// Plays a randomly weighted animation when the model is tapped. Each ANIM_i column (1 to 3)
    /// has a non-empty name and a range starting at the sum of PERCENT_1 through PERCENT_{i-1},
    /// PERCENT_i wide. Example: percents 30, 50, 20 and a roll of 45 fall into 30 to 80, so ANIM_2
    /// plays. A roll that matches no range falls back to ANIM_1.
    /// </summary>
    public void UIPetButton(NiceData data)
    {
        PetObject pet = data.getObject("PET") as PetObject;
        if (pet != null)
        {
            int add = UnityEngine.Random.Range(0, 101); // [0~100]

            int atkIndex = 1;
            for (int i = 1; i < 4; ++i)
            {
                string anim = (string)pet.mConfigRecord["ANIM_" + i];
                if (anim != null && anim != string.Empty)
                {
                    int allAdd = 0;
                    for (int j = 1; j < i; ++j)
                    {
                        allAdd += (int)pet.mConfigRecord["PERCENT_" + j];
                    }
                    int showAdd = (int)pet.mConfigRecord["PERCENT_" + i];
                    if (allAdd <= add && add < allAdd + showAdd)
                    {
                        atkIndex = i;
                        break;
                    }
                }
            }

            string attack = (string)pet.mConfigRecord["ANIM_" + atkIndex];

            if (attack != null && attack != string.Empty)
            {
                TwicePlayAnim(pet, attack);
            }
        }
    }
}
