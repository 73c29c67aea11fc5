/*
 * Runs a team window with three modes: browsing open teams, creating a team, and modifying the
 * player's own team. The window picks an activity from a three-level category tree built from the
 * team config table. On the browse page, the chosen category filters the cached team list into a
 * scrolling list, and the player can apply to a team or toggle auto-matching. On the create and
 * modify pages, the chosen activity drives two scroll wheels for minimum and maximum level. The
 * create button then sends a create or modify request. Selection state in the mCurSelect fields is
 * shared by every handler, and OnClose clears it for the next Open.
 */
using UnityEngine;
using Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using DataRecord = DataTable.DataRecord;

/// <summary>
/// Init must run before the window is used, because it registers the network messages and binds the
/// button names to handler methods on this window by name.
/// </summary>
public class CreateTroopWindow : tWindow
{
    //一级类型
    private int mCurSelectTypeFirst;
    //二级类型
    private int mCurSelectTypeSecond;
    //三级类型，队伍类型
    private int mCurSelectTypeIndex;

    /// <summary>
    /// Second-level button that currently shows its highlight, so the next selection can switch
    /// that highlight off.
    /// </summary>
    private GameObject mCurSelectTypeSecondObj;
    /// <summary>
    /// Third-level button that currently shows its highlight, handled the same way as the
    /// second-level one.
    /// </summary>
    private GameObject mCurSelectTypeThirdObj;

    /// <summary>
    /// Category tree keyed by TYPE_1, then TYPE_2, then a running slot number 0..n-1 holding an
    /// ACTIVITY_ID. For example, records (1,0,A), (2,1,B), (2,1,C), (2,3,D) give {1:{0:{0:A}},
    /// 2:{1:{0:B,1:C}, 3:{0:D}}}. It is filled once per open and cleared in OnClose.
    /// </summary>
    private Dictionary<int, Dictionary<int, Dictionary<int, int>>> mTroopDic = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();

    /// <summary>
    /// Outer table of first-level rows. Tween callbacks reposition it after rows expand or
    /// collapse.
    /// </summary>
    private UITable mTableFirst;

    /// <summary>
    /// Selects the browse, create or modify layout. OpenWindow, the name of first-level key 1 and
    /// the create-button behaviour all branch on it.
    /// </summary>
    private eTroopWindowPage meCurPageType = eTroopWindowPage.eAll;

    /// <summary>
    /// Activity id used whenever first-level type 1 is selected: for matching, for the match
    /// caption and as the default create target. Open sets it and OnClose zeroes it.
    /// </summary>
    private int mIndexForAllTroop;

    /// <summary>
    /// Duration, in seconds, given to every category expand and collapse tween and to the row shift
    /// tweens.
    /// </summary>
    private float mTweemTime;

    /// <summary>
    /// Apply button of the team row last applied to. ApplyJionTroopResult relabels it once the
    /// result arrives.
    /// </summary>
    private GameObject mCurApplyJionTroopButton;

    /// <summary>
    /// Cached label for the elapsed match time. ShowMatchInfo fills it, and RefreshMatchTime looks
    /// it up again if it is null.
    /// </summary>
    private UILabel mMatchTimeLabel;

    /// <summary>
    /// Item centered on the left (minimum level) wheel. GetSelectLevel reads its select_label text.
    /// </summary>
    private GameObject mCurLeftSelectObj;

    /// <summary>
    /// Item centered on the right (maximum level) wheel, used the same way for the maximum level.
    /// </summary>
    private GameObject mCurRightSelectObj;
    //当前最低等级
    private int mCurMinLevel;
    //当前最高等级
    private int mCurMaxLevel;
    //是否自动接受申请
    private bool mbAutoAccept;
    // 修改队伍所用
    private int mOldTypeIndex;

    /// <summary>
    /// The mOld fields hold the team's settings as last sent. In modify mode they seed the wheels,
    /// and an unchanged submit is ignored.
    /// </summary>
    private int mOldMinLevel;

    private int mOldMaxLevel;

    private bool mOldAutoAccept;


    public override void Init()
    {
        // Each request and notification name is mapped to a factory for its event type, so these
        // events can later be started or received by name.
        Net.Register("CS_CreateTeam", new DefineFactory<CS_CreateTeam>(2, true));
        Net.Register("CS_TeamList", new DefineFactory<CS_TeamList>(2, true));
        Net.Register("CS_TeamInfo", new DefineFactory<CS_TeamInfo>(2, true));
        Net.Register("CS_ApplyTeam", new DefineFactory<CS_ApplyTeam>(2, true));
        Net.Register("CS_AcceptApply", new DefineFactory<CS_AcceptApply>(2, true));
        Net.Register("CS_LeaveTeam", new DefineFactory<CS_LeaveTeam>(2, true));
        Net.Register("CS_InviteMember", new DefineFactory<CS_InviteMember>(2, true));
        Net.Register("CS_AcceptInvite", new DefineFactory<CS_AcceptInvite>(2, true));
        Net.Register("CS_KickTeamMember", new DefineFactory<CS_KickTeamMember>(2, true));
        Net.Register("CS_DismissTeam", new DefineFactory<CS_DismissTeam>(2, true));
        Net.Register("CS_AppointTeamLeader", new DefineFactory<CS_AppointTeamLeader>(2, true));
        Net.Register("CS_ModifyTeam", new DefineFactory<CS_ModifyTeam>(2, true));
        Net.Register("CS_StartTeamMatch", new DefineFactory<CS_StartTeamMatch>(2, true));
        Net.Register("CS_StopTeamMatch", new DefineFactory<CS_StopTeamMatch>(2, true));

        Net.Register("SC_AppointTeamLeader", new DefineFactory<SC_AppointTeamLeader>(2, true));
        Net.Register("SC_KickTeamMember", new DefineFactory<SC_KickTeamMember>(2, true));
        Net.Register("SC_DismissTeam", new DefineFactory<SC_DismissTeam>(2, true));
        Net.Register("SC_AcceptInvite", new DefineFactory<SC_AcceptInvite>(2, true));
        Net.Register("SC_ApplyTeam", new DefineFactory<SC_ApplyTeam>(2, true));
        Net.Register("SC_InviteMember", new DefineFactory<SC_InviteMember>(2, true));
        Net.Register("SC_AddTeamMember", new DefineFactory<SC_AddTeamMember>(2, true));
        Net.Register("SC_LeaveTeam", new DefineFactory<SC_LeaveTeam>(2, true));
        Net.Register("SC_AcceptApply", new DefineFactory<SC_AcceptApply>(2, true));
        Net.Register("SC_ModifyTeam", new DefineFactory<SC_ModifyTeam>(2, true));
        Net.Register("SC_TeamMemberLogin", new DefineFactory<SC_TeamMemberLogin>(2, true));
        Net.Register("SC_TeamMemberLogout", new DefineFactory<SC_TeamMemberLogout>(2, true));

        // Each button name maps to the public handler method of the same meaning below. Renaming a
        // handler breaks its binding silently.
        EventCenter.StaticRegister("Button_all_toggle_button", new WindowEventFactory(this, "AllToggleButton"));
        EventCenter.StaticRegister("Button_create_toggle_button", new WindowEventFactory(this, "CreateToggleButton"));
        EventCenter.StaticRegister("Button_refresh_troop_button", new WindowEventFactory(this, "RefreshTroopButton"));
        EventCenter.StaticRegister("Button_apply_jion_troop_button", new WindowEventFactory(this, "ApplyJionTroopButton"));
        EventCenter.StaticRegister("Button_see_troop_button", new WindowEventFactory(this, "SeeTroopButton"));
        EventCenter.StaticRegister("Button_match_troop_button", new WindowEventFactory(this, "MatchButton"));
        EventCenter.StaticRegister("Button_create_troop_button", new WindowEventFactory(this, "CreateTroopButton"));
        EventCenter.StaticRegister("Button_auto_accept_member_button", new WindowEventFactory(this, "AutoAcceptMemberButton"));
        EventCenter.StaticRegister("Button_big_troop_type_button", new WindowEventFactory(this, "TroopTypeFirstButton"));
        EventCenter.StaticRegister("Button_small_troop_type_button", new WindowEventFactory(this, "TroopTypeSecondButton"));
        EventCenter.StaticRegister("Button_end_troop_type_button", new WindowEventFactory(this, "TroopTypeThirdButton"));
    }

    /// <summary>
    /// Open establishes the page, the preselected category and any modify baseline, in that order,
    /// before the tree is drawn. The later steps read all three.
    /// </summary>
    public override void Open(object param)
    {
        base.Open(param);

        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        // The main window is opened underneath if it is not already open.
        if (!MainWindow.msIsOpen)
        {
            UI.OpenWindow("MainWindow");
        }

        mIndexForAllTroop = 10101;
        mTweemTime = 0.1f;

        // Builds the category tree only if it is empty, so repeated opens without a close reuse
        // it.
        SetTroopTypeData();

        meCurPageType = eTroopWindowPage.eAll;

        // TROOP_TYPE can preselect a page. It is reset to 0 right after use, so the next plain
        // open falls back to the browse page.
        int type = (int)get("TROOP_TYPE");

        if (type != 0)
        {
            meCurPageType = (eTroopWindowPage)type;
            set("TROOP_TYPE", 0);
        }

        ResetTypeIndex();

        // A TEAM_RECORD passed in preselects its category. On the browse page, an active match
        // overrides it with the record being matched, so the tree shows what is being searched
        // for.
        DataRecord team = getObject("TEAM_RECORD") as DataRecord;

        if (meCurPageType == eTroopWindowPage.eAll && CharacterGameData.Self.mRoleTroopData.IsMatching())
        {
            DataRecord matchRecord = CharacterGameData.Self.mRoleTroopData.GetMatchRecord();

            if (matchRecord != null)
            {
                team = matchRecord;
            }
        }

        if (team != null)
        {
            mCurSelectTypeFirst = (int)team["TYPE_1"];
            mCurSelectTypeSecond = (int)team["TYPE_2"];
            mCurSelectTypeIndex = (int)team["ACTIVITY_ID"];

            NiceData niceData = getData() as NiceData;

            // The record is removed from the window data after use, so it preselects only once.
            if (niceData != null && niceData.Contains("TEAM_RECORD"))
            {
                niceData.remove("TEAM_RECORD");
            }
        }

        // Modify mode snapshots the player's current team as the baseline. The wheels later center
        // on those levels, and CreateTroopButton compares against them.
        if (IsModify())
        {
            TroopData modifyTroopData = CharacterGameData.Self.mRoleTroopData.mTroopData;

            mOldTypeIndex = modifyTroopData.mTroopIndex;
            mOldMinLevel = modifyTroopData.mMinLevel;
            mOldMaxLevel = modifyTroopData.mMaxLevel;
            mOldAutoAccept = modifyTroopData.mbAutoAccept;

            mbAutoAccept = mOldAutoAccept;

            Refresh(null);
        }
        else
        {
            InitToggleButtonLabel();
            InitAllTroopInfo();
            ShowMatchInfo();
            // The team list is re-requested from the server. The callback redraws only if the
            // window is still open when the reply arrives; Refresh ignores its argument.
            CharacterGameData.Self.mRoleTroopData.UpdataTeamList(() =>
            {
                if (IsOpen())
                {
                    Refresh(false);
                }
            });
        }

        ShowTroopTypeText();

        // Deferred to the end of the frame so the scale tween object exists and its layout is
        // settled. It is centered in modify mode and shifted 18 units right otherwise.
        this.StartCoroutine(WaitForEndOfFrame(() =>
        {
            GameObject child = GetSub("create_troop_window_tween_scale");

            if (child != null)
            {
                child.transform.localPosition = IsModify() ? Vector3.zero : new Vector3(18.0f, 0.0f, 0.0f);
            }
        }));
    }

    /// <summary>
    /// Every refresh rebuilds the visible page through OpenWindow and reports success.
    /// </summary>
    public override bool Refresh(object param)
    {
        OpenWindow();
        return true;
    }

    //清除
    public override void OnClose()
    {
        // Everything is reset, including the category tree, so the next Open rebuilds it from
        // current data such as guild membership.
        ResetTypeIndex();
        mCurSelectTypeSecondObj = null;
        mCurSelectTypeThirdObj = null;
        mTableFirst = null;
        mTroopDic.Clear();
        mIndexForAllTroop = 0;
        mTweemTime = 0.0f;
        mCurApplyJionTroopButton = null;
        mMatchTimeLabel = null;
        mCurLeftSelectObj = null;
        mCurRightSelectObj = null;
        mCurMinLevel = 0;
        mCurMaxLevel = 0;
        mbAutoAccept = false;
        mOldTypeIndex = 0;
        mOldMinLevel = 0;
        mOldMaxLevel = 0;
        mOldAutoAccept = false;
    }

    //初始化顶部类型
    private void InitToggleButtonLabel()
    {
        // Sets the two tab captions, "Find team" and "Create team".
        GameObject togglerButtonParent = GetSub("toggle_button_parent");

        if (togglerButtonParent != null)
        {
            GameCommon.SetAllLabelText(togglerButtonParent, "all_toggle_button", GameCommon.Translate("寻找队伍"));
            GameCommon.SetAllLabelText(togglerButtonParent, "create_toggle_button", GameCommon.Translate("创建队伍"));
        }
    }

    //打开窗口
    private void OpenWindow()
    {
        // The modify page shares the creation content, because only the browse page counts as
        // bIsAll. In modify mode the tabs are hidden and the modify title replaces the create
        // title.
        bool bIsModify = IsModify();
        bool bIsAll = meCurPageType == eTroopWindowPage.eAll;
        bool bIsCreat = meCurPageType == eTroopWindowPage.eCreat;

        SetVisible(bIsAll, "all_toggle_contents");
        SetVisible(!bIsAll, "create_toggle_content");

        SetVisible(!bIsModify, "creat_title");
        SetVisible(bIsModify, "modify_title");

        GameObject toggleButtonParentObj = GetSub("toggle_button_parent");

        if (toggleButtonParentObj != null)
        {
            toggleButtonParentObj.SetActiveBetter(!bIsModify);

            if (!bIsModify)
            {
                VisibleToggleButton(toggleButtonParentObj);
            }
        }

        // eCreat and eModify share ShowCreatTroopInfo, which branches on the page internally.
        switch (meCurPageType)
        {
            case eTroopWindowPage.eAll:
                ShowAllTroopInfo();
                break;
            case eTroopWindowPage.eCreat:
            case eTroopWindowPage.eModify:
                ShowCreatTroopInfo();
                break;
            default:
                break;
        }
    }

    //高亮顶部类型按钮
    private void VisibleToggleButton(GameObject parentObj)
    {
        // Only the tab matching the current page shows its highlight child. The variable is reused
        // for the second tab.
        GameObject allTroopButtonObj = GameCommon.FindObject(parentObj, "all_toggle_button");

        if (allTroopButtonObj != null)
        {
            GameCommon.SetUIVisiable(allTroopButtonObj, meCurPageType == eTroopWindowPage.eAll, "hight");
        }

        allTroopButtonObj = GameCommon.FindObject(parentObj, "create_toggle_button");

        if (allTroopButtonObj != null)
        {
            GameCommon.SetUIVisiable(allTroopButtonObj, meCurPageType == eTroopWindowPage.eCreat, "hight");
        }
    }

    //取得队伍类型数据
    private void SetTroopTypeData()
    {
        // Returns at once when the tree is already populated, so entries are never added twice
        // between closes.
        if (mTroopDic.Count != 0)
        {
            return;
        }

        Dictionary<int, DataRecord>.Enumerator enumerator = DataCenter.mTeamConfig.GetAllRecord().GetEnumerator();

        while (enumerator.MoveNext())
        {
            DataRecord teamData = enumerator.Current.Value;

            int index = (int)teamData["ACTIVITY_ID"];

            // Records with ACTIVITY_ID 0 or below are not selectable and stay out of the tree.
            if (index > 0)
            {
                int typeFirst = (int)teamData["TYPE_1"];

                // First-level type 4 is left out entirely unless the player has a guild. The
                // browse filter also treats 4 as the guild category.
                if (typeFirst == 4 && !CharacterGameData.Self.mRoleGuildData.HaveGuild())
                {
                    continue;
                }

                int typeSecond = (int)teamData["TYPE_2"];
                // typeIndex starts at 0 for a new second-level group and otherwise takes the
                // group's current size, so slots stay dense from 0 upward in record enumeration
                // order.
                int typeIndex = 0;

                if (mTroopDic.ContainsKey(typeFirst))
                {
                    if (mTroopDic[typeFirst].ContainsKey(typeSecond))
                    {
                        typeIndex = mTroopDic[typeFirst][typeSecond].Count;
                        mTroopDic[typeFirst][typeSecond].Add(typeIndex, index);
                    }
                    else
                    {
                        Dictionary<int, int> typeDicThird = new Dictionary<int, int>();
                        typeDicThird.Add(typeIndex, index);
                        mTroopDic[typeFirst].Add(typeSecond, typeDicThird);
                    }
                }
                else
                {
                    Dictionary<int, int> typeDicThird = new Dictionary<int, int>();
                    typeDicThird.Add(typeIndex, index);
                    Dictionary<int, Dictionary<int, int>> typeDicSecond = new Dictionary<int, Dictionary<int, int>>();
                    typeDicSecond.Add(typeSecond, typeDicThird);
                    mTroopDic.Add(typeFirst, typeDicSecond);
                }
            }
        }
    }

    //显示队伍类型
    private void ShowTroopTypeText()
    {
        // Rebuilds the whole category tree UI from mTroopDic: labels, gray state, button payloads
        // and expand or collapse tweens. It reads the current selection to decide which rows open
        // and highlight.
        bool bIsMatching = CharacterGameData.Self.mRoleTroopData.IsMatching();
        int selfLevel = CharacterGameData.Self.mRoleBaseData.mLevel;

        // With no first-level selection, type 1 is treated as selected.
        if (mCurSelectTypeFirst <= 0)
        {
            mCurSelectTypeFirst = 1;
        }

        int typeCount = mTroopDic.Count;
        mTableFirst = GetComponent<UITable>("table_1");
        mTableFirst.MaxCount = typeCount;
        List<Transform> childLst = mTableFirst.GetChildList();

        int typeKeyFirst = 1;

        // typeKeyFirst skips missing keys, so sparse first-level keys map onto dense rows. For
        // keys {1,2,4}, rows 0,1,2 get keys 1,2, then 4 after 3 is skipped.
        for (int i = 0; i < typeCount; i++)
        {
            for (; !mTroopDic.ContainsKey(typeKeyFirst); ++typeKeyFirst);

            Dictionary<int, Dictionary<int, int>> dicTypeFirst = mTroopDic[typeKeyFirst];
            GameObject typeFirstObj = childLst[i].gameObject;
            GameObject typeFirstButtonObj = GameCommon.FindObject(typeFirstObj, "big_troop_type_button");
            GameCommon.SetAllLabelText(typeFirstButtonObj, GetTypeFirstName(typeKeyFirst));

            GameCommon.SetUIVisiable(typeFirstButtonObj, false, "highlight", "chain_open");

            if (mCurSelectTypeFirst == typeKeyFirst)
            {
                VisibleTypeFirstHighLight(typeFirstButtonObj);
            }

            NiceData typeFirstButtonData = GameCommon.GetButtonData(typeFirstButtonObj);
            typeFirstButtonData.set("TYPE_FIRST", typeKeyFirst);
            // Only the first row's button carries an activity INDEX, taken from its second-level
            // key 0, slot 0. Other first-level buttons carry 0 and only filter by category.
            typeFirstButtonData.set("INDEX", i == 0 ? dicTypeFirst[0][0] : 0);

            // A button is grayed while a match is running. The first row is also grayed if the
            // player's level is outside that activity's range.
            bool bLeveGray = bIsMatching;

            if (i == 0)
            {
                int index = dicTypeFirst[0][0];
                bLeveGray = bIsMatching || !SuitLevel(index);
            }

            ShowTypeButtonGray(typeFirstButtonObj, bLeveGray);

            // Second-level key 0 is left out of the row count. Any row that still lands on key 0
            // is deactivated below.
            int typeSecondCount = dicTypeFirst.Count;

            if (dicTypeFirst.ContainsKey(0))
            {
                --typeSecondCount;
            }

            UIGrid middleGrid = GameCommon.FindComponent<UIGrid>(typeFirstObj, "grid_2");
            middleGrid.MaxCount = typeSecondCount;
            List<Transform> childLstFirst = middleGrid.GetChildList();
            int middleGridPos = int.MaxValue;
            // Both values start at int.MaxValue. No row counts as following the selected one until
            // the selected second-level row is found and records its position and expanded height.
            float curAddHeight = int.MaxValue;
            int typeKeySecond = 0;

            List<UITweener> tweenThirdList = new List<UITweener>();
            UITweener thirdNeedPlayTweener = null;

            for (int j = 0; j < typeSecondCount; j++)
            {
                for (; !dicTypeFirst.ContainsKey(typeKeySecond); ++typeKeySecond) ;

                Dictionary<int, int> dicTypeSecond = dicTypeFirst[typeKeySecond];
                GameObject typeSecondObj = childLstFirst[j].gameObject;
                typeSecondObj.SetActiveBetter(typeKeySecond != 0);
                GameObject typeSecondButtonObj = GameCommon.FindObject(typeSecondObj, "small_troop_type_button");
                GameCommon.SetAllLabelText(typeSecondButtonObj, GetTypeSecondName(typeKeyFirst, typeKeySecond));

                GameCommon.SetUIVisiable(typeSecondButtonObj, "highlight", false);

                NiceData typeSecondButtonData = GameCommon.GetButtonData(typeSecondButtonObj);
                typeSecondButtonData.set("TYPE_FIRST", typeKeyFirst);
                typeSecondButtonData.set("TYPE_SECOND", typeKeySecond);
                typeSecondButtonData.set("OBJ_FIRST", typeFirstObj);

                bool bLevelGray = bIsMatching;
                int typeThirdCount = dicTypeSecond.Count;

                // Slot keys always start at 0. A group holding a single activity therefore shows
                // no third-level rows, and its second-level button carries that activity's INDEX
                // and level check itself.
                if (dicTypeSecond.ContainsKey(0))
                {
                    --typeThirdCount;

                    if (typeThirdCount == 0)
                    {
                        int index = dicTypeSecond[0];
                        typeSecondButtonData.set("INDEX", index);
                        bLevelGray = bIsMatching || !SuitLevel(index);
                    }
                }

                ShowTypeButtonGray(typeSecondButtonObj, bLevelGray);

                UIGrid bottomGrid = GameCommon.FindComponent<UIGrid>(typeSecondObj, "grid_3");
                bottomGrid.MaxCount = typeThirdCount;
                List<Transform> childLstSecond = bottomGrid.GetChildList();

                typeSecondButtonData.set("POS", j);
                typeSecondButtonData.set("GRID_SECOND", middleGrid);
                // The height the third-level rows add when expanded: row count times cell height,
                // e.g. 3 rows of 30 give 90. TroopTypeSecondButton uses it to shift the rows
                // below.
                typeSecondButtonData.set("ADD_HEIGHT", typeThirdCount * bottomGrid.cellHeight);

                // 选中后为打开
                if (mCurSelectTypeFirst == typeKeyFirst && mCurSelectTypeSecond != 0 && mCurSelectTypeSecond == typeKeySecond)
                {
                    middleGridPos = j;
                    curAddHeight = typeThirdCount * bottomGrid.cellHeight;
                    VisibleTypeSecondHighLight(typeSecondButtonObj);
                }

                // Rows after the selected one are pushed down by the expanded height after 0.2 s.
                // For example, j=3 with cell height 40 and curAddHeight 90 lands at y = -120 - 90
                // = -210.
                if (j > middleGridPos)
                {
                    float temp = -j * middleGrid.cellHeight;
                    this.StartCoroutine(WaitForSeconds(() =>
                    {
                        typeSecondObj.transform.localPosition = new Vector3(0.0f, temp - curAddHeight);
                    }, 0.2f));
                }

                int typeIndexThird = 0;

                for (int k = 0; k < typeThirdCount; k++)
                {
                    for (; !dicTypeSecond.ContainsKey(typeIndexThird); ++typeIndexThird) ;

                    int index = dicTypeSecond[typeIndexThird];
                    GameObject typeThirdObj = childLstSecond[k].gameObject;
                    GameObject typeThirdButtonObj = GameCommon.FindObject(typeThirdObj, "end_troop_type_button");
                    GameCommon.SetAllLabelText(typeThirdButtonObj, GetTypeThirdName(index));
                    GameCommon.SetUIVisiable(typeThirdButtonObj, false, "highlight");

                    if (mCurSelectTypeIndex == index)
                    {
                        VisibleTypeThirdHighLight(typeThirdButtonObj);
                    }

                    ShowTypeButtonGray(typeThirdButtonObj, bIsMatching || !SuitLevel(index));

                    NiceData typeThirdButtonData = GameCommon.GetButtonData(typeThirdButtonObj);
                    typeThirdButtonData.set("TYPE_FIRST", typeKeyFirst);
                    typeThirdButtonData.set("TYPE_SECOND", typeKeySecond);
                    typeThirdButtonData.set("INDEX", index);
                    typeThirdButtonData.set("OBJ_FIRST", typeFirstObj);
                    typeThirdButtonData.set("OBJ_SECOND", typeSecondObj);

                    typeIndexThird++;
                }

                // Each third-level tween gets a fresh single callback that repositions the outer
                // table when it ends. Clearing first stops callbacks from earlier rebuilds piling
                // up.
                UITweener tweenThird = GameCommon.FindComponent<UITweener>(typeSecondObj, "tween_3");
                tweenThird.duration = mTweemTime;
                tweenThird.onFinished.Clear();
                tweenThird.AddOnFinished(() =>
                {
                    RefreshTableFirst();
                });

                if (mCurSelectTypeFirst == typeKeyFirst && mCurSelectTypeSecond != 0 && mCurSelectTypeSecond == typeKeySecond)
                {
                    thirdNeedPlayTweener = tweenThird;
                }

                tweenThirdList.Add(tweenThird);

                typeKeySecond++;
            }

            UITweener tweenSecond = GameCommon.FindComponent<UITweener>(typeFirstObj, "tween_2");
            tweenSecond.duration = mTweemTime;
            tweenSecond.onFinished.Clear();
            // When the second-level tween finishes, only the selected group expands and every
            // other group collapses. The middle grid repositions itself only when nothing was
            // selected. Clearing thirdNeedPlayTweener makes later runs of this callback collapse
            // all groups.
            tweenSecond.AddOnFinished(() =>
            {
                foreach (UITweener tween in tweenThirdList)
                {
                    if (thirdNeedPlayTweener != null && tween == thirdNeedPlayTweener)
                    {
                        tween.PlayForward();
                    }
                    else
                    {
                        tween.PlayReverse();
                    }
                }

                if (thirdNeedPlayTweener == null)
                {
                    middleGrid.Reposition();
                }
                else
                {
                    thirdNeedPlayTweener = null;
                }
            });

            // Only the selected first-level row expands its second-level list. Every other row
            // plays its tween in reverse to collapse.
            if (mCurSelectTypeFirst == typeKeyFirst)
            {
                tweenSecond.PlayForward();
            }
            else
            {
                tweenSecond.PlayReverse();
            }

            typeKeyFirst++;
        }

        // The outer table is repositioned once every row has been filled.
        mTableFirst.Reposition();
    }

    //显示类型按钮灰态
    private void ShowTypeButtonGray(GameObject buttonObj, bool bGray)
    {
        // Includes inactive children, so sprites and labels hidden right now are also set to the
        // new gray state.
        UISprite[] allSprite = buttonObj.GetComponentsInChildren<UISprite>(true);

        foreach (UISprite sprite in allSprite)
        {
            UICommon.SetUISpriteGrayState(sprite, bGray);
        }

        UILabel[] allLabel = buttonObj.GetComponentsInChildren<UILabel>(true);

        foreach (UILabel label in allLabel)
        {
            // A label named gray_name is visible only while grayed, and every other label only
            // while not grayed. This swaps normal and gray captions.
            if (label.name == "gray_name")
            {
                label.gameObject.SetActiveBetter(bGray);
            }
            else
            {
                label.gameObject.SetActiveBetter(!bGray);
            }
        }

        // Clickability depends only on matching, not on bGray. A level-grayed button still accepts
        // clicks, and the handler then explains the level problem.
        bool bIsMatching = CharacterGameData.Self.mRoleTroopData.IsMatching();
        Collider2D collider = buttonObj.GetComponent<Collider2D>();

        if (collider != null)
        {
            collider.enabled = !bIsMatching;
        }
    }

    //取得队伍类型名字
    private string GetTypeFirstName(int typeFirst)
    {
        // Key 1 reads "All" on the browse page and "None" otherwise. Other keys take TYPE_DES_1
        // from the first config record of that type, with the same fallback.
        string typeName = meCurPageType == eTroopWindowPage.eAll ? GameCommon.Translate("全部") : GameCommon.Translate("无");

        if (typeFirst == 1)
        {
            return typeName;
        }

        Dictionary<int, DataRecord>.Enumerator enumerator = DataCenter.mTeamConfig.GetAllRecord().GetEnumerator();

        while (enumerator.MoveNext())
        {
            DataRecord teamData = enumerator.Current.Value;

            if ((int)teamData["TYPE_1"] == typeFirst)
            {
                return (string)teamData["TYPE_DES_1"];
            }
        }

        return typeName;
    }

    /// <summary>
    /// Returns TYPE_DES_2 of the first record matching both levels, or an empty string if none
    /// matches.
    /// </summary>
    private string GetTypeSecondName(int typeFirst, int typeSecond)
    {
        string typeName = string.Empty;
        Dictionary<int, DataRecord>.Enumerator enumerator = DataCenter.mTeamConfig.GetAllRecord().GetEnumerator();

        while (enumerator.MoveNext())
        {
            DataRecord teamData = enumerator.Current.Value;

            if ((int)teamData["TYPE_1"] == typeFirst && (int)teamData["TYPE_2"] == typeSecond)
            {
                return (string)teamData["TYPE_DES_2"];
            }
        }

        return typeName;
    }

    /// <summary>
    /// Returns the activity's TYPE_DES_3. A missing record is logged and gives an empty string.
    /// </summary>
    private string GetTypeThirdName(int index)
    {
        string typeName = string.Empty;
        DataRecord record = DataCenter.mTeamConfig.GetRecord(index);

        if (record != null)
        {
            typeName = (string)record["TYPE_DES_3"];
        }
        else
        {
            LOG.logError("TeamConfig DataRecord is null >>>" + index);
        }

        return typeName;
    }

    //模拟pressed状态
    private void VisibleTypeFirstHighLight(GameObject obj)
    {
    }

    /// <summary>
    /// Turns off the previous second-level highlight before showing the new one, so at most one is
    /// lit through this path.
    /// </summary>
    private void VisibleTypeSecondHighLight(GameObject obj)
    {
        if (mCurSelectTypeSecondObj != null)
        {
            GameCommon.SetUIVisiable(mCurSelectTypeSecondObj, "highlight", false);
        }

        mCurSelectTypeSecondObj = obj;
        GameCommon.SetUIVisiable(mCurSelectTypeSecondObj, "highlight", true);
    }

    /// <summary>
    /// Same single-highlight rule as the second level, for third-level buttons.
    /// </summary>
    private void VisibleTypeThirdHighLight(GameObject obj)
    {
        if (mCurSelectTypeThirdObj != null)
        {
            GameCommon.SetUIVisiable(mCurSelectTypeThirdObj, "highlight", false);
        }

        mCurSelectTypeThirdObj = obj;
        GameCommon.SetUIVisiable(mCurSelectTypeThirdObj, "highlight", true);
    }

    //刷新UITable
    private void RefreshTableFirst()
    {
        // Sets the flag so the table repositions on its next update rather than right away.
        mTableFirst.repositionNow = true;
    }

    //刷新UIGird
    private void RefreshTableSecond(UIGrid gridSceond, int pos, float addHeight)
    {
        // Every row after pos tweens from its current position by -addHeight on y: positive
        // addHeight moves rows down, negative moves them up. A TweenPosition is added to a row the
        // first time it is needed and reused afterwards.
        List<Transform> childLst = gridSceond.GetChildList();

        for (int i = 0, imax = childLst.Count; i < imax; i++)
        {
            if (i > pos)
            {
                GameObject child = childLst[i].gameObject;

                Vector3 from = child.transform.localPosition;

                TweenPosition twp = child.GetComponent<TweenPosition>();

                if (twp == null)
                {
                    twp = child.AddComponent<TweenPosition>();
                }

                twp.duration = mTweemTime;
                twp.from = from;
                twp.to = from - new Vector3(0.0f, addHeight);
                twp.ResetToBeginning();
                twp.PlayForward();
            }
        }
    }

    /// <summary>
    /// Runs the callback after the current frame finishes rendering. Used as a coroutine body.
    /// </summary>
    private IEnumerator WaitForEndOfFrame(Action callBack)
    {
        yield return new WaitForEndOfFrame();

        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// Runs the callback after waitTime seconds of scaled time.
    /// </summary>
    private IEnumerator WaitForSeconds(Action callBack, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        if (callBack != null)
        {
            callBack();
        }
    }

    //清除类型索引
    private void ResetTypeIndex()
    {
        mCurSelectTypeFirst = 0;
        mCurSelectTypeSecond = 0;
        mCurSelectTypeIndex = 0;
    }

    //是否是修改模式
    private bool IsModify()
    {
        return meCurPageType == eTroopWindowPage.eModify;
    }

    //本地是否符合当前等级
    private bool SuitLevel(int index)
    {
        // True when the level lies in the activity's inclusive MIN..MAX range, e.g. level 30 fits
        // 30..40 but 41 does not. A missing record logs and gives false.
        DataRecord record = DataCenter.mTeamConfig.GetRecord(index);

        if (record != null)
        {
            int selfLevel = CharacterGameData.Self.mRoleBaseData.mLevel;
            int minLevel = (int)record["MIN"];
            int maxLevel = (int)record["MAX"];
            bool bLow = selfLevel >= minLevel;
            bool bHigh = selfLevel > maxLevel;
            bool bSuit = bLow && !bHigh;

            return bSuit;
        }
        else
        {
            LOG.logError("TeamConfig DataRecord is null >>> " + index);
        }

        return false;
    }

    //本地是否符合当前等级(符合提示消息)
    private bool SuitLevelWithMessage(int index)
    {
        // Same range check as SuitLevel, but it also shows the reason: a low-level error code, or
        // a "level too high" message.
        int selfLevel = CharacterGameData.Self.mRoleBaseData.mLevel;
        DataRecord record = DataCenter.mTeamConfig.GetRecord(index);

        if (record == null)
        {
            LOG.logError("TeamConfig DataRecord is null >>> " + index);
            return false;
        }

        int minLevel = (int)record["MIN"];
        int maxLevel = (int)record["MAX"];

        if (selfLevel < minLevel)
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_LOW_LEVEL);
            return false;
        }

        if (selfLevel > maxLevel)
        {
            UI.ShowTopMessage(GameCommon.Translate("等级过高"));
            return false;
        }

        return true;
    }

    //显示全部队伍信息
    private void InitAllTroopInfo()
    {
        // Sets the fixed captions on the browse page: auto-match, refresh list and the waited-time
        // prefix.
        GameObject allTroopRoot = GetSub("all_toggle_contents");
        GameCommon.SetAllLabelText(allTroopRoot, "match_troop_button", GameCommon.Translate("自动匹配"));
        GameCommon.SetAllLabelText(allTroopRoot, "refresh_troop_button", GameCommon.Translate("刷新列表"));
        GameCommon.SetUIText(allTroopRoot, "match_wait_text", GameCommon.Translate("已等待"));
    }

    //显示全部队伍信息
    private void ShowAllTroopInfo()
    {
        // The most specific selection wins: activity id, then second level, then first level. With
        // nothing picked, type 1 (All) is assumed.
        if (mCurSelectTypeIndex != 0)
        {
            ScreeningTroopListByTypeThird();
        }
        else if (mCurSelectTypeSecond != 0)
        {
            ScreeningTroopListByTypeSecond();
        }
        else
        {
            if (mCurSelectTypeFirst <= 0)
            {
                mCurSelectTypeFirst = 1;
            }

            ScreeningTroopListByTypeFirst();
        }
    }

    //显示队伍列表
    private void ShowAllTropList(List<TroopData> troopList)
    {
        int selfLevel = CharacterGameData.Self.mRoleBaseData.mLevel;
        GameObject gridRoot = GetSub("all_toggle_contents");
        // The list is sorted in place. When the caller passes mAllTroopList itself, the shared
        // cache is reordered too.
        troopList.Sort(SortSuitMe);
        int troopCount = troopList.Count;

        UIWrapContent iwc = GameCommon.FindComponent<UIWrapContent>(gridRoot, "grid");
        iwc.cullContent = false;
        // The wrap content counts real indices downward from 0. For 3 teams the range is -2..0,
        // and item realIndex -1 shows troopList[1]. Items outside the range are hidden, and
        // culling is off so all stay laid out.
        iwc.minIndex = 1 - troopCount;
        iwc.maxIndex = 0;
        iwc.onInitializeItem = (go, wrapIndex, realIndex) =>
        {
            if (-realIndex >= 0 && -realIndex < troopCount)
            {
                go.SetActiveBetter(true);
                SetTroopInfo(go, troopList[-realIndex]);
            }
            else
            {
                go.SetActiveBetter(false);    
            }
        };

        iwc.SortAlphabetically();

        // The enclosing scroll view is reset so the refreshed list starts at its first item.
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(iwc.gameObject);

        if (sv != null)
        {
            sv.ResetPosition();
        }
    }

    //设置队伍信息
    private void SetTroopInfo(GameObject obj, TroopData data)
    {
        // A team is joinable when the level fits its range and it has room. bIsApply marks teams
        // whose apply list already holds this player's DBID, including entries added locally by
        // ApplyJionTroopResult.
        int selfLevel = CharacterGameData.Self.mRoleBaseData.mLevel;
        bool bIsLevelEnough = HaveEnoughLevel(data, selfLevel);
        bool bIsMemberEnough = data.CanAddMember();
        bool bSuit = bIsLevelEnough && bIsMemberEnough;
        bool bIsApply = false;
        int thisDBID = CharacterGameData.Self.mRoleBaseData.mDBID;

        foreach (TroopMemberData applyMember in data.mApplyList)
        {
            if (thisDBID == applyMember.mDBID)
            {
                bIsApply = true;
            }
        }
        TroopMemberData captainData = data.GetCaptainData();
        //设置队长头像，名字等级，个数等
        UICommon.SetRoleHeadIcon(obj, "captain_icon", captainData.mProfession, data.mLeaderHead, false);

        GameCommon.SetUIText(obj, "captain_name", data.mLeaderName);
        //设置队伍类型
        string typeStr = (string)DataCenter.mTeamConfig.GetData(data.mTroopIndex, "TYPE_DES");
        GameCommon.SetUIText(obj, "troop_type_text", typeStr);
        
        // Count and level captions show on the row only when that condition is met. Otherwise the
        // unenough_bg mask shows the failing ones instead.
        GameCommon.SetUIVisiable(obj, bIsMemberEnough, "member_text");

        if (bIsMemberEnough)
        {
            GameCommon.SetUIText(obj, "member_text", GameCommon.Translate("人数:"));
        }

        GameCommon.SetUIVisiable(obj, bIsLevelEnough, "troop_level_text");

        if (bIsLevelEnough)
        {
            GameCommon.SetUIText(obj, "troop_level_text", GameCommon.Translate("等级:"));
            GameCommon.SetUIText(obj, "troop_level", data.mMinLevel + "-" + data.mMaxLevel);
        }

        GameObject mask = GameCommon.FindObject(obj, "unenough_bg");

        if (mask != null)
        {
            mask.SetActiveBetter(!bSuit);

            if (!bSuit)
            {
                GameCommon.SetUIVisiable(mask, !bIsMemberEnough, "unenough_member_text");

                if (!bIsMemberEnough)
                {
                    GameCommon.SetUIText(mask, "unenough_member_text", GameCommon.Translate("人数:"));
                }

                GameCommon.SetUIVisiable(mask, !bIsLevelEnough, "unenough_troop_level_text");

                if (!bIsLevelEnough)
                {
                    GameCommon.SetUIText(mask, "unenough_troop_level_text", GameCommon.Translate("等级:"));
                    GameCommon.SetUIText(mask, "unenough_troop_level", data.mMinLevel + "-" + data.mMaxLevel);
                }
            }
        }

        // Four member slots. A full team shows all of them red; otherwise filled slots are yellow
        // and empty ones grey. For example, mMemberCount 2 gives slots 0 and 1 yellow, 2 and 3
        // grey.
        UIGrid troopMemGrid = GameCommon.FindComponent<UIGrid>(obj, "member_grid");
        troopMemGrid.MaxCount = 4;
        List<Transform> memChildList = troopMemGrid.GetChildList();

        for (int i = 0; i < 4; i++)
        {
            GameObject trooperObj = memChildList[i].gameObject;

            GameCommon.SetUIVisiable(trooperObj, !bIsMemberEnough, "red_sprite");
            GameCommon.SetUIVisiable(trooperObj, bIsMemberEnough && i < data.mMemberCount, "yellow_sprite");
            GameCommon.SetUIVisiable(trooperObj, bIsMemberEnough && i >= data.mMemberCount, "grey_sprite");
        }

        GameObject applyButtonObj = GameCommon.FindObject(obj, "apply_jion_troop_button");
        // The team id travels in the button data so ApplyJionTroopButton knows which team to apply
        // to. The sprite is re-enabled because list items are reused after an earlier application
        // disabled it.
        GameCommon.GetButtonData(applyButtonObj).set("TEAM_ID", data.mTeamID);
        applyButtonObj.GetComponentInChildren<UISprite>().enabled = true;

        // Reads "Applying" only when the team is joinable and already applied to, and "Apply"
        // otherwise. The button is green and active only when joinable.
        GameCommon.SetAllLabelText(applyButtonObj, bSuit && bIsApply ? GameCommon.Translate("申请中") : GameCommon.Translate("申请"));

        eButtonLabelOutlineColor labelColor = bSuit ? eButtonLabelOutlineColor.eGreen : eButtonLabelOutlineColor.eGray;
        UICommon.SetButtonInfo(applyButtonObj, labelColor, bSuit);

        //设置查看按钮
        GameCommon.GetButtonData(obj, "see_troop_button").set("TROOP_DATA", data);
        GameCommon.GetButtonData(obj, "see_troop_button").set("JION_BUTTON", applyButtonObj);
    }

    /// <summary>
    /// Compares two teams by a joinable flag (room plus level in range) first, then by mOrder. The
    /// actual ordering is done by UICommon.SortList over the two keys in that array order.
    /// </summary>
    private int SortSuitMe(TroopData a, TroopData b)
    {
        int selfLevel = CharacterGameData.Self.mRoleBaseData.mLevel;
        bool aBool = a.CanAddMember() && HaveEnoughLevel(a, selfLevel);
        bool bBool = b.CanAddMember() && HaveEnoughLevel(b, selfLevel);
        SortListParam aPara1 = new SortListParam(aBool, bBool, false);
        SortListParam aPara2 = new SortListParam(a.mOrder, b.mOrder, true);
        return UICommon.SortList(new SortListParam[2] { aPara1, aPara2 });
    }

    /// <summary>
    /// Inclusive team level range check, e.g. a 20-40 team accepts levels 20 and 40.
    /// </summary>
    private bool HaveEnoughLevel(TroopData data, int selfLevel)
    {
        bool bEnough = false;

        if (data.mMinLevel <= selfLevel && data.mMaxLevel >= selfLevel)
        {
            bEnough = true;
        }

        return bEnough;
    }

    //筛选一级分类
    private void ScreeningTroopListByTypeFirst()
    {
        // Gathers every activity id under the selected first level, then keeps the cached teams
        // whose activity is one of them. Type 1 shows the whole cached list unfiltered.
        List<TroopData> troopList = new List<TroopData>();

        if (mCurSelectTypeFirst != 1)
        {
            List<int> indexList = new List<int>();
            Dictionary<int, Dictionary<int, int>>.Enumerator enumerator = mTroopDic[mCurSelectTypeFirst].GetEnumerator();
            bool bGuildType = mCurSelectTypeFirst == 4;

            while (enumerator.MoveNext())
            {
                Dictionary<int, int>.Enumerator childEnumerator = enumerator.Current.Value.GetEnumerator();

                while (childEnumerator.MoveNext())
                {
                    indexList.Add(childEnumerator.Current.Value);
                }
            }

            List<TroopData>.Enumerator troopEnumerator = CharacterGameData.Self.mRoleTroopData.mAllTroopList.GetEnumerator();

            while (troopEnumerator.MoveNext())
            {
                TroopData data = troopEnumerator.Current;

                foreach (int index in indexList)
                {
                    // For the guild category, a team is kept only if the player has a guild and
                    // the team leader is found in it.
                    if (bGuildType)
                    {
                        bool bHaveGuild = CharacterGameData.Self.mRoleGuildData.HaveGuild();
                        bool bIsGuildMember = CharacterGameData.Self.mRoleGuildData.GetMemberData(data.mLeaderID) != null;

                        if (!bHaveGuild || (bHaveGuild && !bIsGuildMember))
                        {
                            continue;
                        }
                    }

                    if (data.mTroopIndex == index)
                    {
                        troopList.Add(data);
                    }
                }
            }
        }
        else
        {
            troopList = CharacterGameData.Self.mRoleTroopData.mAllTroopList;
        }

        ShowAllTropList(troopList);
    }

    //筛选二级分类
    private void ScreeningTroopListByTypeSecond()
    {
        // Like the first-level filter, but only the ids under the selected second-level key are
        // collected. Type 1 again shows everything.
        List<TroopData> troopList = new List<TroopData>();

        if (mCurSelectTypeFirst != 1)
        {
            List<int> indexList = new List<int>();
            Dictionary<int, Dictionary<int, int>>.Enumerator enumeratorFirst = mTroopDic[mCurSelectTypeFirst].GetEnumerator();

            while (enumeratorFirst.MoveNext())
            {
                if (enumeratorFirst.Current.Key == mCurSelectTypeSecond)
                {
                    Dictionary<int, int>.Enumerator enumeratorSecond = enumeratorFirst.Current.Value.GetEnumerator();

                    while (enumeratorSecond.MoveNext())
                    {
                        indexList.Add(enumeratorSecond.Current.Value);
                    }
                }
            }

            List<TroopData>.Enumerator troopEnumerator = CharacterGameData.Self.mRoleTroopData.mAllTroopList.GetEnumerator();
            while (troopEnumerator.MoveNext())
            {
                TroopData data = troopEnumerator.Current;

                foreach (int index in indexList)
                {
                    if (data.mTroopIndex == index)
                    {
                        troopList.Add(data);
                    }
                }
            }
        }
        else
        {
            troopList = CharacterGameData.Self.mRoleTroopData.mAllTroopList;
        }

        ShowAllTropList(troopList);
    }

    //筛选三级分类
    private void ScreeningTroopListByTypeThird()
    {
        // Keeps only teams of exactly the selected activity. Under type 1 the whole list is shown.
        List<TroopData> troopList = new List<TroopData>();

        if (mCurSelectTypeFirst != 1)
        {
            List<TroopData>.Enumerator troopEnumerator = CharacterGameData.Self.mRoleTroopData.mAllTroopList.GetEnumerator();
            while (troopEnumerator.MoveNext())
            {
                TroopData data = troopEnumerator.Current;

                if (data.mTroopIndex == mCurSelectTypeIndex)
                {
                    troopList.Add(data);
                }
            }
        }
        else
        {
            troopList = CharacterGameData.Self.mRoleTroopData.mAllTroopList;
        }

        ShowAllTropList(troopList);
    }

    //接受申请加入队伍
    public void ApplyJionTroopResult(object param)
    {
        // Called from outside with the team id on success. A positive id adds this player to that
        // team's local apply list, so later redraws of the row keep showing "Applying".
        if (param.GetType() == typeof(int))
        {
            int teamId = (int)param;

            if (teamId > 0)
            {
                TroopData data = null;

                foreach (TroopData troopData in CharacterGameData.Self.mRoleTroopData.mAllTroopList)
                {
                    if (troopData.mTeamID == teamId)
                    {
                        data = troopData;
                        break;
                    }
                }

                if (data != null)
                {
                    TroopMemberData member = new TroopMemberData();
                    member.mDBID = CharacterGameData.Self.mRoleBaseData.mDBID;
                    data.mApplyList.Add(member);
                }
            }
        }

        // The last clicked apply button is relabeled and its sprite hidden. Its TEAM_ID is zeroed
        // so ApplyJionTroopButton ignores further clicks on it.
        if (IsOpen() && mCurApplyJionTroopButton != null)
        {
            GameCommon.SetAllLabelText(mCurApplyJionTroopButton, GameCommon.Translate("申请中"));
            mCurApplyJionTroopButton.GetComponentInChildren<UISprite>().enabled = false;
            GameCommon.GetButtonData(mCurApplyJionTroopButton).set("TEAM_ID", 0);
        }
    }

    //显示匹配信息
    private void ShowMatchInfo()
    {
        // While matching, the match panel replaces the refresh button and the match button reads
        // "Cancel match". Otherwise it reads "Auto match".
        bool bIsMatching = CharacterGameData.Self.mRoleTroopData.IsMatching();
        GameObject allTroopRoot = GetSub("all_toggle_contents");
        GameCommon.SetUIVisiable(allTroopRoot, bIsMatching, "match_info");
        GameCommon.SetUIVisiable(allTroopRoot, !bIsMatching, "refresh_troop_button");

        string matchStr = CharacterGameData.Self.mRoleTroopData.IsMatching() ? GameCommon.Translate("取消匹配") : GameCommon.Translate("自动匹配");

        GameCommon.SetAllLabelText(allTroopRoot, "match_troop_button", matchStr);

        if (bIsMatching)
        {
            // The caption names the activity being matched: the "all" activity for type 1 or no
            // first-level pick, the selected activity otherwise.
            int index = mCurSelectTypeFirst <= 1 ? mIndexForAllTroop : mCurSelectTypeIndex;
            DataRecord record = DataCenter.mTeamConfig.GetRecord(index);
            string strName = (string)record["TYPE_DES"];

            string colorGray = GameCommon.GetStrColorByRGB(250, 230, 255);
            string colorYellow = GameCommon.GetStrColorByRGB(255, 255, 50);
            // The colors are NGUI inline color tags, each closed by [-], wrapping the parts of
            // "Finding you a [name] team". The timer starts at 00:00.
            string matchTipsStr = string.Format(GameCommon.Translate("{0}正在为您寻找[-] {1}[{2}][-] {3}队伍"), colorGray, colorYellow, strName, colorGray);

            GameCommon.SetUIText(allTroopRoot, "match_text", matchTipsStr);
            mMatchTimeLabel = GameCommon.FindComponent<UILabel>(allTroopRoot, "match_wait_time");
            mMatchTimeLabel.text = "00:00";
        }
    }

    //参考间隔一秒
    public void RefreshMatchTime(float useTime)
    {
        // Driven from outside, about once per second per the comment above. The label is looked up
        // again if the cache was never filled.
        if (mMatchTimeLabel == null)
        {
            GameObject allTroopRoot = GetSub("all_toggle_contents");
            mMatchTimeLabel = GameCommon.FindComponent<UILabel>(allTroopRoot, "match_wait_time");
        }

        string formatTime = GameCommon.FormatTime(useTime, true);
        mMatchTimeLabel.text = formatTime;
    }

    //刷新匹配状态
    public void RefreshMatch()
    {
        // Redraws the match panel and the category tree, whose buttons gray out and stop taking
        // clicks while matching.
        ShowMatchInfo();
        ShowTroopTypeText();
    }

    //显示创建队伍页面
    private void ShowCreatTroopInfo()
    {
        // On the create page, an empty selection defaults to type 1 with the "all" activity, and
        // auto-accept is switched on each time the page is shown. Modify keeps the mbAutoAccept
        // taken from the team.
        if (meCurPageType == eTroopWindowPage.eCreat)
        {
            SetAllLabels(GetSub("create_troop_button"), GameCommon.Translate("创建队伍"));

            if (mCurSelectTypeFirst <= 0)
            {
                mCurSelectTypeFirst = 1;
            }

            if (mCurSelectTypeIndex <= 0)
            {
                mCurSelectTypeIndex = mIndexForAllTroop;
            }

            mbAutoAccept = true;
        }
        else
        {
            SetAllLabels(GetSub("create_troop_button"), GameCommon.Translate("确定修改"));
        }

        SetCreatTroopInfo();
        ShowTurnTable();
    }

    //设置创建队伍信息
    private void SetCreatTroopInfo()
    {
        // The checkbox mark follows mbAutoAccept.
        SetText("auto_accept_member_text", GameCommon.Translate("自动接受入队申请"));

        GameCommon.SetUIVisiable(GetSub("auto_accept_member_button"), "select_sprite", mbAutoAccept);
    }

    //显示转盘设置等级
    private void ShowTurnTable()
    {
        // Both wheels are built from the selected activity's MIN, MAX and STEP. The create button
        // is then grayed if the activity cannot be created now.
        DataRecord record = DataCenter.mTeamConfig.GetRecord(mCurSelectTypeIndex);

        if (record == null)
        {
            LOG.logError("TeamConfig DataRecord is null >>>" + mCurSelectTypeIndex);
            return;
        }

        int minLevel = (int)record["MIN"];
        int maxLevel = (int)record["MAX"];
        int step = (int)record["STEP"];

        SetTurnTable(minLevel, maxLevel, step, true);
        SetTurnTable(minLevel, maxLevel, step, false);
        SetCreateTroopButtonGrey(IsMeetConditionToCreatTroop(mCurSelectTypeIndex));
    }

    //设置转盘等级
    private void SetTurnTable(int minLevel, int maxLevel, int step, bool bIsleft)
    {
        GameObject toggleCreateObj = GetSub("create_toggle_content");
        string LeftOrRight = bIsleft ? "left" : "right";
        // Two spare items allow for the final, clamped level. For example, 10..50 step 10 gives 7
        // items: levels 10-50 on items 0-4, items 5-6 hidden. 10..45 step 10 gives 6 items: 10,
        // 20, 30, 40, 45 clamped, item 5 hidden.
        int childCount = (maxLevel - minLevel) / step + 3;

        UIGrid leftGrid = GameCommon.FindComponent<UIGrid>(toggleCreateObj, LeftOrRight + "_grid");

        UICenterOnChild center = leftGrid.GetComponent<UICenterOnChild>();
        // Whenever the wheel centers on an item, that item becomes this side's selection.
        center.onCenter = (centeredObject) =>
        {
            CenterCallBack(centeredObject, bIsleft);
        };

        UIScrollView sv = leftGrid.transform.parent.GetComponent<UIScrollView>();
        sv.ResetPosition();
        leftGrid.MaxCount = childCount;

        bool bIsLast = false;

        for (int i = 0; i < childCount; i++)
        {
            GameObject obj = leftGrid.GetChildList()[i].gameObject;
            // Items are named by position so ChangeLabelColor can find neighbours by parsing
            // names.
            obj.name = i.ToString();

            if (bIsLast)
            {
                obj.SetActiveBetter(false);
                continue;
            }

            int level = minLevel + i * step;

            // The first level reaching MAX is clamped to it and ends the wheel. By default the
            // right wheel centers on this maximum, except in modify mode when the activity is
            // unchanged.
            if (level >= maxLevel)
            {
                level = maxLevel;
                bIsLast = true;

                bool bNeedCenter = true;

                if (IsModify())
                {
                    bNeedCenter = !(mOldTypeIndex == mCurSelectTypeIndex);
                }

                if (!bIsleft && center.enabled && bNeedCenter)
                {
                    this.StartCoroutine(CenterOn(center, obj.transform));
                }
            }

            // In modify mode with the activity unchanged, each wheel centers on its saved level.
            // Otherwise the left wheel centers on the first (minimum) item. Centering waits a
            // frame via CenterOn.
            if (center.enabled)
            {
                if (IsModify() && mOldTypeIndex == mCurSelectTypeIndex)
                {
                    int oldLevel = bIsleft ? mOldMinLevel : mOldMaxLevel;

                    if (level == oldLevel)
                    {
                        this.StartCoroutine(CenterOn(center, obj.transform));
                    }
                }
                else if (bIsleft && i == 0)
                {
                    this.StartCoroutine(CenterOn(center, obj.transform));
                }
            }

            GameCommon.SetAllLabelText(obj, level.ToString());
            VisibleSelectLabel(obj, false);
        }

        // The panel's world-space center is computed once here. While the wheel is dragged, the
        // active item nearest it is treated as selected, so the highlight follows the drag.
        Vector3[] corners = sv.panel.worldCorners;
        Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;

        List<Transform> childTrans = leftGrid.GetChildList();

        sv.onMoving = () =>
        {
            CenterCallBack(GetClosestChild(panelCenter, childTrans), bIsleft);
        };

        // Recenter makes the wheel settle on an item after the rebuild.
        center.Recenter();
    }

    private IEnumerator CenterOn(UICenterOnChild center, Transform tran)
    {
        // Waits until the end of the frame so the grid layout is final before centering.
        yield return new WaitForEndOfFrame();

        center.CenterOn(tran);
    }

    private GameObject GetClosestChild(Vector3 panelCenter, List<Transform> childTrans)
    {
        // Squared distance is enough for picking the minimum. Inactive items are skipped, and null
        // comes back when every item is inactive.
        float minDistance = float.MaxValue;
        GameObject closeChild = null;

        for (int i = 0, imax = childTrans.Count; i < imax; i++)
        {
            Transform t = childTrans[i];

            if (!t.gameObject.activeInHierarchy)
            {
                continue;
            }

            float sqrDistance = Vector3.SqrMagnitude(t.position - panelCenter);

            if (sqrDistance < minDistance)
            {
                minDistance = sqrDistance;
                closeChild = t.gameObject;
            }
        }

        return closeChild;
    }

    //自动回调获取当前中间的值
    private void CenterCallBack(GameObject obj, bool bIsLeft)
    {
        // Restyles the neighbours, then moves this side's select styling from the previous item to
        // the new one.
        ChangeLabelColor(obj);

        if (bIsLeft)
        {
            if (mCurLeftSelectObj != null)
            {
                VisibleSelectLabel(mCurLeftSelectObj, false);
            }

            VisibleSelectLabel(obj, true);
            mCurLeftSelectObj = obj;
        }
        else
        {
            if (mCurRightSelectObj != null)
            {
                VisibleSelectLabel(mCurRightSelectObj, false);
            }

            VisibleSelectLabel(obj, true);
            mCurRightSelectObj = obj;
        }
    }

    private void ChangeLabelColor(GameObject curObj)
    {
        int curValue = 0;

        try
        {
            // The item name is its position index set in SetTurnTable. A name that does not parse
            // is logged and nothing is restyled.
            curValue = Convert.ToInt32(curObj.name);
        }
        catch
        {
            LOG.logError("is not float >>>>>" + curObj.name);
            return;
        }

        // Items within 5 positions get distance styling. For a center named "3", items 2 and 4
        // show label_1, items 0, 1 and 5-8 show label_2, and negative names are skipped.
        int colorUnit = 5;

        for (int i = curValue - colorUnit; i < curValue + (colorUnit + 1); i++)
        {
            if (i >= 0 && i != curValue)
            {
                GameObject childObj = GameCommon.FindObject(curObj.transform.parent.gameObject, i.ToString());

                if (childObj != null)
                {
                    int distance = Math.Abs(i - curValue);
                    GameCommon.SetUIVisiable(childObj, "label_1", distance == 1);
                    GameCommon.SetUIVisiable(childObj, "label_2", distance != 1);
                    GameCommon.SetUIVisiable(childObj, "select_label", false);
                }
            }
        }
    }

    private void VisibleSelectLabel(GameObject obj, bool bVisible)
    {
        // A selected item shows only select_label. A deselected one falls back to label_1.
        GameCommon.SetUIVisiable(obj, "label_1", !bVisible);
        GameCommon.SetUIVisiable(obj, "label_2", false);
        GameCommon.SetUIVisiable(obj, "select_label", bVisible);
    }

    //取得最低和最高等级
    private void GetSelectLevel()
    {
        // Levels are read from the centered items' select_label text. If either wheel has no
        // selection, the previous mCurMinLevel and mCurMaxLevel are kept.
        if (mCurLeftSelectObj == null || mCurRightSelectObj == null)
        {
            return;
        }

        string curMinStr = GameCommon.FindComponent<UILabel>(mCurLeftSelectObj, "select_label").text;
        string curMaxStr = GameCommon.FindComponent<UILabel>(mCurRightSelectObj, "select_label").text;

        mCurMinLevel = Convert.ToInt32(curMinStr);
        mCurMaxLevel = Convert.ToInt32(curMaxStr);
    }

    //判断是否能创建队伍
    private bool IsMeetConditionToCreatTroop(int index)
    {
        // Index 0 means no activity is chosen, so creation is not allowed.
        if (index == 0)
        {
            return false;
        }

        DataRecord record = DataCenter.mTeamConfig.GetRecord(index);

        if (record == null)
        {
            LOG.logError("TeamConfig DataRecord is null >>>" + index);
            return false;
        }

        //本地等级
        int minLevel = (int)record["MIN"];
        int maxLevel = (int)record["MAX"];

        //时间限制
        string cycle = (string)record["CYCLE"];
        string startTime = (string)record["TIME_START"];
        string endTime = (string)record["TIME_END"];

        // CYCLE lists weekdays separated by ';', and "0" or empty means every day. TIME_START and
        // TIME_END are "HH:MM", and a start hour of "0" or empty means no time window.
        string[] cycleArray = cycle.Split(new char[1] { ';' });
        string[] startArray = startTime.Split(new char[1] { ':' });
        string[] endArray = endTime.Split(new char[1] { ':' });

        string strLimit = GameCommon.Translate("时间限制: ");

        if (cycleArray[0] == "0" || cycleArray[0] == string.Empty)
        {
            strLimit += GameCommon.Translate("每天");
        }
        else
        {
            strLimit += GameCommon.Translate("每周");
            strLimit += cycle;
            strLimit += " ";
        }

        if (startArray[0] != "0" && startArray[0] != string.Empty)
        {
            strLimit += startTime;
            strLimit += "-";
            strLimit += endTime;
        }

        bool bSuit = false;

        DateTime now = DateTime.Now;
        int nowWeekDay = (int)now.DayOfWeek;

        // DayOfWeek puts Sunday at 0. Mapping it to 7 makes Monday..Sunday 1..7 to match the CYCLE
        // numbering.
        if (nowWeekDay == 0)
        {
            nowWeekDay = 7;
        }

        int hour = now.Hour;
        int minute = now.Minute;

        if (startArray[0] == "0" || startArray[0] == string.Empty)
        {
            if (cycleArray[0] == "0" || cycleArray[0] == string.Empty)
            {
                bSuit = true;
            }
            else
            {
                foreach (string weekDay in cycleArray)
                {
                    if ((int)GameCommon.StringToFloat(weekDay) == nowWeekDay)
                    {
                        bSuit = true;
                    }
                }
            }
        }
        else
        {
            int startHour = (int)GameCommon.StringToFloat(startArray[0]);
            int startMinute = (int)GameCommon.StringToFloat(startArray[1]);
            int endHour = (int)GameCommon.StringToFloat(endArray[0]);
            int endMinute = (int)GameCommon.StringToFloat(endArray[1]);

            bool bInDate = false;

            if (cycleArray[0] == "0" || cycleArray[0] == string.Empty)
            {
                bInDate = true;
            }
            else
            {
                foreach (string weekDay in cycleArray)
                {
                    if ((int)GameCommon.StringToFloat(weekDay) == nowWeekDay)
                    {
                        bInDate = true;
                    }
                }
            }

            // The window is checked on today's date and includes both ends. For example, CYCLE
            // "1;3;5" with 19:00-21:00 allows a Wednesday at 20:30 but not one at 21:01.
            if (bInDate)
            {
                DateTime startRange = new DateTime(now.Year, now.Month, now.Day, startHour, startMinute, 0);
                DateTime endRange = new DateTime(now.Year, now.Month, now.Day, endHour, endMinute, 0);

                bool bInTimeRange = now >= startRange && now <= endRange;

                bSuit = bInTimeRange;
            }
        }

        int selfLevel = CharacterGameData.Self.mRoleBaseData.mLevel;

        // Even inside the schedule, creation is refused when the player's level is outside
        // MIN..MAX.
        if (selfLevel < minLevel || selfLevel > maxLevel)
        {
            bSuit = false;
        }

        return bSuit;
    }

    //设置创建队伍按钮灰态
    private void SetCreateTroopButtonGrey(bool isNoGrey)
    {
        // Yellow when creation is allowed, gray otherwise. CreateTroopButton later detects the
        // gray state from the button sprite.
        eButtonLabelOutlineColor color = eButtonLabelOutlineColor.eYellow;

        if (!isNoGrey )
        {
            color = eButtonLabelOutlineColor.eGray;
        }

        GameObject buttonObj = GetSub("create_troop_button");
        UICommon.SetButtonInfo(buttonObj, color);
    }

    /// <summary>
    /// 点击全部类型按钮
    /// </summary>
    public void AllToggleButton(NiceData data)
    {
        // Clicking the active tab does nothing. Otherwise the page is rebuilt and the tree is
        // redrawn, since key 1's name and the selection defaults depend on the page.
        if (meCurPageType == eTroopWindowPage.eAll)
        {
            return;
        }

        meCurPageType = eTroopWindowPage.eAll;

        OpenWindow();
        ShowTroopTypeText();
    }

    /// <summary>
    /// 点击创建类型按钮
    /// </summary>
    public void CreateToggleButton(NiceData data)
    {
        // Same as the browse tab, switching to the create page.
        if (meCurPageType == eTroopWindowPage.eCreat)
        {
            return;
        }

        meCurPageType = eTroopWindowPage.eCreat;

        OpenWindow();
        ShowTroopTypeText();
    }

    /// <summary>
    /// 点击刷新按钮
    /// </summary>
    public void RefreshTroopButton(NiceData data)
    {
        // Per-button throttle: LIMIT_TIME in the button data holds the earliest next refresh. A
        // click at 100 s allows the next one after 105 s and shows "please wait" before that.
        float limitTime = (float)data.get("LIMIT_TIME");

        if (limitTime < Time.realtimeSinceStartup)
        {
            data.set("LIMIT_TIME", Time.realtimeSinceStartup + 5.0f);

            CharacterGameData.Self.mRoleTroopData.UpdataTeamList(() =>
            {
                UI.ShowTopMessage(GameCommon.Translate("刷新成功"));
                Refresh(true);
            });
        }
        else
        {
            UI.ShowTopMessage(GameCommon.Translate("请稍等一会"));
        }
    }

    /// <summary>
    /// 点击快速申请加入
    /// </summary>
    public void ApplyJionTroopButton(NiceData data)
    {
        // A TEAM_ID of 0 marks a button already used by ApplyJionTroopResult, so repeat clicks
        // send nothing. The button is stored so the result can update it.
        int teamId = (int)data.get("TEAM_ID");

        if (teamId != 0)
        {
            mCurApplyJionTroopButton = data.getObject("BUTTON") as GameObject;

            tEvent applyEvent = Net.StartEvent("CS_ApplyTeam");
            applyEvent.set("TEAM_ID", teamId);
            applyEvent.set("APPLY_TEAM_ID", teamId);
            applyEvent.Start();
        }
    }

    /// <summary>
    /// 点击查看队伍信息
    /// </summary>
    public void SeeTroopButton(NiceData data)
    {
        // If the team window applies, the stored apply button becomes this row's button, so
        // ApplyJionTroopResult updates the right row.
        TroopData troopData = data.getObject("TROOP_DATA") as TroopData;

        if (troopData != null)
        {
            SeeTroopWindow window = UI.OpenWindow("SeeTroopWindow", troopData) as SeeTroopWindow;

            if (window != null)
            {
                window.mApplyAction = () =>
                {
                    GameObject jionButton = data.getObject("JION_BUTTON") as GameObject;
                    if (jionButton != null)
                    {
                        mCurApplyJionTroopButton = jionButton;
                    }
                };
            }
        }
    }

    /// <summary>
    /// 点击自动匹配
    /// </summary>
    public void MatchButton(NiceData data)
    {
        // Matching needs a concrete activity unless type 1 (All) is selected, which matches the
        // "all" activity.
        if (mCurSelectTypeFirst != 1 && mCurSelectTypeIndex <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("请先选择类型"));
            return;
        }

        // The button toggles: stop when matching, start otherwise. RefreshMatch then redraws the
        // panel and the gray state.
        if (CharacterGameData.Self.mRoleTroopData.IsMatching())
        {
            CharacterGameData.Self.mRoleTroopData.StopMatch(true);
        }
        else
        {
            int index = mCurSelectTypeFirst == 1 ? mIndexForAllTroop : mCurSelectTypeIndex;
            CharacterGameData.Self.mRoleTroopData.StartMatch(index);
        }

        RefreshMatch();
    }

    /// <summary>
    /// 点击创建队伍(修改队伍)
    /// </summary>
    public void CreateTroopButton(NiceData data)
    {
        GameObject buttonObj = data.getObject("BUTTON") as GameObject;
        UISprite sprite = buttonObj.GetComponentInChildren<UISprite>();

        // A sprite whose red channel equals 0.2 counts as grayed by SetCreateTroopButtonGrey, so
        // the click is rejected with "conditions not met".
        if (sprite.color.r == 0.2f)
        {
            UI.ShowTopMessage(GameCommon.Translate("不符合创建队伍的条件"));
            return;
        }

        if (mCurSelectTypeIndex <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("请先选择类型"));
            return;
        }

        // The wheel values are read only now, so a minimum above the maximum (e.g. 40 and 30) is
        // caught here.
        GetSelectLevel();

        if (mCurMinLevel > mCurMaxLevel)
        {
            UI.ShowTopMessage(GameCommon.Translate("请选择正确的等级"));
            return;
        }

        if (meCurPageType == eTroopWindowPage.eCreat)
        {
            tEvent createEvent = Net.StartEvent("CS_CreateTeam");
            createEvent.set("TEAM_TYPE", mCurSelectTypeIndex);
            createEvent.set("AUTO_APPLY", (mbAutoAccept ? 1 : 0));
            createEvent.set("LEVEL_MIN", mCurMinLevel);
            createEvent.set("LEVEL_MAX", mCurMaxLevel);
            createEvent.Start();
        }
        else if (meCurPageType == eTroopWindowPage.eModify)
        {
            // An unchanged modify is a no-op. The baseline is updated before sending, so repeating
            // the same edit sends nothing.
            if (mOldTypeIndex == mCurSelectTypeIndex &&
                mOldMaxLevel == mCurMaxLevel &&
                mOldMinLevel == mCurMinLevel &&
                mOldAutoAccept == mbAutoAccept)
            {
                return;
            }

            mOldTypeIndex = mCurSelectTypeIndex;
            mOldMaxLevel = mCurMaxLevel;
            mOldMinLevel = mCurMinLevel;
            mOldAutoAccept = mbAutoAccept;

            tEvent modifyEvent = Net.StartEvent("CS_ModifyTeam");
            modifyEvent.set("TEAM_TYPE", mCurSelectTypeIndex);
            modifyEvent.set("AUTO_APPLY", (mbAutoAccept ? 1 : 0));
            modifyEvent.set("LEVEL_MIN", mCurMinLevel);
            modifyEvent.set("LEVEL_MAX", mCurMaxLevel);
            modifyEvent.Start();
        }
    }

    /// <summary>
    /// 点击自动接受申请
    /// </summary>
    public void AutoAcceptMemberButton(NiceData data)
    {
        // Toggles locally and updates the checkmark. The value is sent only with the next create
        // or modify request.
        mbAutoAccept = !mbAutoAccept;
        GameObject selfObj = data.getObject("BUTTON") as GameObject;
        GameCommon.SetUIVisiable(selfObj, "select_sprite", mbAutoAccept);
    }

    /// <summary>
    /// 点击一级类型
    /// </summary>
    public void TroopTypeFirstButton(NiceData data)
    {
        // Category clicks are refused while matching.
        bool bIsMatching = CharacterGameData.Self.mRoleTroopData.IsMatching();

        if (bIsMatching)
        {
            UI.ShowTopMessage(GameCommon.Translate("匹配队伍中"));
            return;
        }

        int curTypeIndex;

        // Only the first row carries a positive INDEX, and that index must pass the level check
        // before the selection changes.
        if (data.get("INDEX", out curTypeIndex))
        {
            if (curTypeIndex > 0)
            {
                if (!SuitLevelWithMessage(curTypeIndex))
                {
                    return;
                }
            }
        }

        // Selecting a first level clears the lower selections. On the create page the wheels
        // rebuild only for the first row, which has an activity.
        ResetTypeIndex();

        mCurSelectTypeFirst = (int)data.get("TYPE_FIRST");
        mCurSelectTypeIndex = curTypeIndex;
        GameObject firstButtonObj = data.getObject("BUTTON") as GameObject;

        if (meCurPageType == eTroopWindowPage.eAll)
        {
            ScreeningTroopListByTypeFirst();
        }
        else if ( mCurSelectTypeIndex > 0)
        {
            ShowTurnTable();
        }

        VisibleTypeFirstHighLight(firstButtonObj);

        // Second- and third-level highlights are switched off, since those selections were just
        // cleared.
        if (mCurSelectTypeSecondObj != null)
        {
            GameCommon.SetUIVisiable(mCurSelectTypeSecondObj, "highlight", false);
            mCurSelectTypeSecondObj = null;
        }

        if (mCurSelectTypeThirdObj != null)
        {
            GameCommon.SetUIVisiable(mCurSelectTypeThirdObj, "highlight", false);
            mCurSelectTypeThirdObj = null;
        }
    }

    /// <summary>
    /// 点击二级类型
    /// </summary>
    public void TroopTypeSecondButton(NiceData data)
    {
        bool bIsMatching = CharacterGameData.Self.mRoleTroopData.IsMatching();

        if (bIsMatching)
        {
            UI.ShowTopMessage(GameCommon.Translate("匹配队伍中"));
            return;
        }

        int curTypeIndex;

        // The INDEX is present and positive only for single-activity groups, and the level check
        // applies to them.
        if (data.get("INDEX", out curTypeIndex))
        {
            if (curTypeIndex > 0)
            {
                if (!SuitLevelWithMessage(curTypeIndex))
                {
                    return;
                }
            } 
        }

        ResetTypeIndex();
        mCurSelectTypeFirst = (int)data.get("TYPE_FIRST");
        mCurSelectTypeSecond = (int)data.get("TYPE_SECOND");
        mCurSelectTypeIndex = curTypeIndex;
        GameObject secondButtonObj = data.getObject("BUTTON") as GameObject;
        GameObject firstButtonObj = data.getObject("OBJ_FIRST") as GameObject;

        // On the create page the wheels rebuild only when the group maps straight to one activity.
        if (meCurPageType == eTroopWindowPage.eAll)
        {
            ScreeningTroopListByTypeSecond();
        }
        else if (mCurSelectTypeIndex != 0)
        {
            ShowTurnTable();
        }

        VisibleTypeSecondHighLight(secondButtonObj);

        if (mCurSelectTypeThirdObj != null)
        {
            GameCommon.SetUIVisiable(mCurSelectTypeThirdObj, "highlight", false);
            mCurSelectTypeThirdObj = null;
        }

        // ADD_HEIGHT is nonzero only for groups with third-level rows. A tween target y scale
        // below 0.5 keeps it positive, so later rows tween down by it. Otherwise it is negated and
        // they tween up.
        float addHeight = (float)data.get("ADD_HEIGHT");

        if(addHeight != 0.0f)
        {
            bool bIsOpen = false;

            UIPlayTween playTween = secondButtonObj.GetComponent<UIPlayTween>();

            if (playTween != null && (playTween.tweenTarget != null))
            {
                bIsOpen = playTween.tweenTarget.transform.localScale.y < 0.5f;
            }

            UIGrid gridSecond = data.getObject("GRID_SECOND") as UIGrid;

            if (!bIsOpen)
            {
                addHeight = -addHeight;
            }

            int pos = (int)data.get("POS");

            RefreshTableSecond(gridSecond, pos, addHeight);
        }
    }

    /// <summary>
    /// 点击三级类型
    /// </summary>
    public void TroopTypeThirdButton(NiceData data)
    {
        bool bIsMatching = CharacterGameData.Self.mRoleTroopData.IsMatching();

        if (bIsMatching)
        {
            UI.ShowTopMessage(GameCommon.Translate("匹配队伍中"));
            return;
        }

        int curTypeIndex;

        // A third-level button always carries its activity, so the level check guards every
        // selection here.
        if (data.get("INDEX", out curTypeIndex))
        {
            if (curTypeIndex > 0)
            {
                if (!SuitLevelWithMessage(curTypeIndex))
                {
                    return;
                }
            }
        }

        ResetTypeIndex();
        mCurSelectTypeFirst = (int)data.get("TYPE_FIRST");
        mCurSelectTypeSecond = (int)data.get("TYPE_SECOND");
        mCurSelectTypeIndex = curTypeIndex;
        GameObject thirdButtonObj = data.getObject("BUTTON") as GameObject;
        GameObject firstButtonObj = data.getObject("OBJ_FIRST") as GameObject;
        GameObject secondButtonObj = data.getObject("OBJ_SECOND") as GameObject;

        // On the create page the wheels always rebuild for the chosen activity.
        if (meCurPageType == eTroopWindowPage.eAll)
        {
            ScreeningTroopListByTypeThird();
        }
        else
        {
            ShowTurnTable();
        }

        VisibleTypeThirdHighLight(thirdButtonObj);

        // The parent group's highlight moves here when the click came from a different group.
        if (secondButtonObj != mCurSelectTypeSecondObj)
        {
            VisibleTypeSecondHighLight(secondButtonObj);
        }
    }
}
