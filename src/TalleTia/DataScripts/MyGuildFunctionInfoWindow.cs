/*
 * Builds the guild function window from the guild function config and routes clicks to each
 * function's own window. Open makes fresh collections and calls Refresh, which fills the common
 * grid and then the activity grid, and while filling either grid collects open functions into the
 * today list; ShowTodayFunction then draws that list, so it must run last. Every button stores its
 * function code under "TYPE", which the click handler reads back to choose a window to open.
 * RefreshGuildBattleState redraws only the activity and today sections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;
using GuildFunctions;

public class MyGuildFunctionInfoWindow : tWindow
{
    private Dictionary<eGuildFunction, GameObject> mFunObjDic;
    /// <summary>
    /// Built up by ShowGuildFunctionDetailButton and read by ShowTodayFunction; Refresh never
    /// empties it, so a function once added stays listed until OnClose clears it.
    /// </summary>
    private List<GuildFunction> mToadyFuncList; // 今日可开放的功能

    /// <summary>
    /// The handler is given by method name, so renaming GuildFunctionDetailButton breaks the button
    /// event.
    /// </summary>
    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_function_detail_button", new WindowEventFactory(this, "GuildFunctionDetailButton")); // 功能入口按钮
    }

    public override void Open(object param)
    {
        base.Open(param);

        SetText("common_des_text", GameCommon.Translate("常规"));
        SetText("activity_des_text", GameCommon.Translate("活动"));

        // Both collections are recreated on every open because OnClose sets them to null.
        mFunObjDic = new Dictionary<eGuildFunction, GameObject>();
        mToadyFuncList = new List<GuildFunction>();

        // Refresh runs before the jump below, so the grids are already filled even when the window
        // hands off straight to another window.
        Refresh(param);

        // Only a boxed int greater than zero is a function code to jump to; it goes in with
        // bPlayerClick false, so for the battle function a running battle opens GuildBattleWindow,
        // not the start window.
        if (param != null && param.GetType() == typeof(Int32))
        {
            int iType = (Int32)param;
            if (iType > 0)
            {
                OpenGuildDetailyFunc(iType);
            }
        }
    }

    /// <summary>
    /// The order matters: the two section methods add to the today list and ShowTodayFunction only
    /// reads it.
    /// </summary>
    public override bool Refresh(object param)
    {
        ShowCommonFunction();
        ShowActivityFunction();
        ShowTodayFunction();
        return true;
    }

    private void ShowCommonFunction()
    {
        // 常规开放的系统
        List<GuildFunction> commonList = new List<GuildFunction>();
        // Walks every config record; only those whose TAG is the common tag and whose
        // FUNCTION_ENTRY resolves through the registry to a GuildFunction are kept, and null
        // records, empty entries and other function types are skipped.
        var itr = DataCenter.mGuildFunctionsConfig.GetAllRecord().GetEnumerator();
        while (itr.MoveNext())
        {
            DataRecord data = itr.Current.Value;
            if (data == null)
            { continue; }

            int iTag = (Int32)data["TAG"];
            if (iTag != (Int32)eGuildAgendaTag.eCommon)
            { continue; }

            string strFun = (string)data["FUNCTION_ENTRY"]; // 功能入口名字
            if (!string.IsNullOrEmpty(strFun))
            {
                GameFunction gameFuncObj = GameFunctionRegistry.GetGameFunction(strFun);
                if (gameFuncObj != null)
                {
                    GuildFunction guildFuncObj = gameFuncObj as GuildFunction;
                    if (guildFuncObj != null)
                    {
                        // The config record is attached to the function object before it is listed
                        // and shown.
                        guildFuncObj.mGuildFuncCfgRecord = data;
                        commonList.Add(guildFuncObj);
                    }
                }   
            }
        }

        UIGrid grid = GetComponent<UIGrid>("common_grid");
        int iCount = commonList.Count;
        // Setting MaxCount sizes the grid's children; the loop below indexes GetChildList by
        // iCount, so it relies on the grid having at least that many children.
        grid.MaxCount = iCount; // 可显示的最大数目
        List<Transform> listChild = grid.GetChildList();
        for (int i = 0; i < iCount; ++i)
        {
            GameObject objTemp = listChild[i].gameObject;
            GuildFunction funcObj = commonList[i];
            ShowGuildFunctionDetailButton(objTemp, funcObj);
        }

        //////////////////////////////////////////
        int iMaxPerLine = grid.maxPerLine; // 设置最大列数(需要正确设置最大列数，否则显示在错误的位置)
        // The row index of the last item decides how far down the activity block goes. Example: 7
        // items at 4 per line gives (7-1)/4 = 1, so it moves down one cellHeight; 4 items gives 0
        // and no shift; 0 items gives -1/4 = 0 in integer division. A maxPerLine of 0 falls back
        // to one row.
        int iRow = iMaxPerLine != 0 ? ((iCount - 1) / iMaxPerLine) : 1; // 最大行数(需要正确设置最大列数，否则显示在错误的位置)
        GameObject objActivityInfo = GetSub("activity_info"); // 活动开放的系统
        // The offset is negative because rows grow downward in local space.
        objActivityInfo.transform.localPosition = new Vector3(0, iRow * -grid.cellHeight, 0);
    }

    /// <summary>
    /// Same filter as the common section but with the activity tag; this section is not
    /// repositioned.
    /// </summary>
    private void ShowActivityFunction()
    {
        // 活动开放的系统
        List<GuildFunction> activityList = new List<GuildFunction>();

        var itr = DataCenter.mGuildFunctionsConfig.GetAllRecord().GetEnumerator();
        while (itr.MoveNext())
        {
            DataRecord data = itr.Current.Value;
            if (data == null)
            { continue; }

            int iTag = (Int32)data["TAG"];
            if (iTag != (Int32)eGuildAgendaTag.eActivity)
            { continue; }

            string strFun = (string)data["FUNCTION_ENTRY"]; // 功能入口名字
            if (!string.IsNullOrEmpty(strFun))
            {
                GameFunction gameFuncObj = GameFunctionRegistry.GetGameFunction(strFun);
                if (gameFuncObj != null)
                {
                    GuildFunction guildFuncObj = gameFuncObj as GuildFunction;
                    if (guildFuncObj != null)
                    {
                        guildFuncObj.mGuildFuncCfgRecord = data;
                        activityList.Add(guildFuncObj);
                    }
                }
            }
        }

        UIGrid grid = GetComponent<UIGrid>("activity_grid");
        int iCount = activityList.Count;
        grid.MaxCount = iCount; // 可显示的最大数目
        List<Transform> listChild = grid.GetChildList();
        for (int i = 0; i < iCount; ++i)
        {
            GameObject objTemp = listChild[i].gameObject;
            GuildFunction funcObj = activityList[i];
            ShowGuildFunctionDetailButton(objTemp, funcObj);
        }
    }

    /// <summary>
    /// Starts from defaults (no color prefix, black outline, the state description as tip, open
    /// meaning the function has a run quota) and lets each function code override them; the
    /// resulting open flag drives both the "new" mark and membership in the today list.
    /// </summary>
    private void ShowGuildFunctionDetailButton(GameObject obj, GuildFunction funcObj)
    {
        GameFunctionUIData uiData = funcObj.GetUIData();

        string strBackSpriteSet = uiData.TitleSpriteSet;
        string strBackSprite = uiData.TitleSpriteName;
        string strIconSpriteSet = uiData.SpriteSet;
        string strIconSprite = uiData.SpriteName;
        string strColor = string.Empty;
        string strTip = uiData.StateDescription;
        Color outLine = Color.black;

        // 当前是否可开启功能
        bool bFuncOpen = funcObj.IsHaveRunQuota();

        // 分功能判断(以下都需要在已有运行配额的情况下显示)
        switch ((eGuildFunction)funcObj.FuncCode)
        {
            // The shop keeps its quota-based open flag and default tip, with a fixed light text
            // color and dark brown outline.
            case eGuildFunction.eShop: // 军团商店
                {
                    strColor = GameCommon.GetStrColorByRGB(245, 235, 215);
                    outLine = new Color(55f / 255f, 25f / 255f, 10f / 255f);
                    break;
                }
            case eGuildFunction.eSkill: // 军团技能
                {
                    break;
                }
            case eGuildFunction.ePrivateDonate: // 军团私人捐献
            case eGuildFunction.eFrangmentDonate: // 军团碎片捐献
            // For the two donate functions and member level, a run quota turns the text green and
            // prefers the access description as tip when one is set.
            case eGuildFunction.eMemberLevel:
                {
                    if (funcObj.IsHaveRunQuota())
                    {
                        strColor = GameCommon.GetStrColorByRGB(85, 240, 60);
                        if (!string.IsNullOrEmpty(uiData.AccessDescription))
                        {
                            strTip = uiData.AccessDescription;
                        }
                        outLine = new Color(0 / 255f, 40f / 255f, 5 / 255f);
                    }
                    break;
                }
            // Once treasure data exists, the open flag becomes its completion flag: completed
            // shows yellow, otherwise green. With no data, the quota alone gives green or red and
            // the open flag stays the quota result.
            case eGuildFunction.eTreasure: // 军团密宝
                {
                    if (CharacterGameData.Self.mRoleGuildData.mTreasureData != null) // 已经开启
                    {
                        bFuncOpen = CharacterGameData.Self.mRoleGuildData.mTreasureData.mbComplete;
                        if (bFuncOpen) // 已结束
                        {
                            strColor = GameCommon.GetStrColorByRGB(255, 255, 60);
                            outLine = new Color(100f / 255f, 20f / 255f, 20f / 255f);
                        }
                        else // 已开启
                        {
                            strColor = GameCommon.GetStrColorByRGB(85, 240, 60);
                            outLine = new Color(0 / 255f, 40f / 255f, 5 / 255f);
                        }
                    }
                    else // 没有开启
                    {
                        if (funcObj.IsHaveRunQuota())
                        {
                            strColor = GameCommon.GetStrColorByRGB(85, 240, 60);
                            outLine = new Color(0 / 255f, 40f / 255f, 5 / 255f);
                        }
                        else
                        {
                            strColor = GameCommon.GetStrColorByRGB(255, 60, 60);
                            outLine = new Color(80f / 255f, 15f / 255f, 15f / 255f);
                        }  
                    }
                    break;
                }
            case eGuildFunction.eStage: // 军团大厅
                {
                    // 当前已可使用
                    strColor = GameCommon.GetStrColorByRGB(85, 240, 60);
                    outLine = new Color(0 / 255f, 40f / 255f, 5 / 255f);
                    break;
                }
            case eGuildFunction.eBattle: // 军团战
                {
                    // 判断当前是否可看
                    bool bBattleFighting = CharacterGameData.Self.mRoleGuildData.JudgeBattleIsFighting();
                    // Battle counts as open only when a battle is running now or one is set for
                    // today, and a run quota also exists; the color still follows the quota alone.
                    bFuncOpen = (bBattleFighting || CharacterGameData.Self.mRoleGuildData.mbTodayBattle) && funcObj.IsHaveRunQuota();
                    if (funcObj.IsHaveRunQuota())
                    {
                        strColor = GameCommon.GetStrColorByRGB(85, 240, 60);
                        outLine = new Color(0 / 255f, 40f / 255f, 5 / 255f);
                    }
                    else
                    {
                        strColor = GameCommon.GetStrColorByRGB(255, 60, 60);
                        outLine = new Color(80f / 255f, 15f / 255f, 15f / 255f);
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }

        // 今日开启功能处理
        if (bFuncOpen && !mToadyFuncList.Contains(funcObj))
        {
            // The Contains check keeps one entry per function across repeated refreshes.
            mToadyFuncList.Add(funcObj);
        }

        //显示
        UILabel desLabel  = GameCommon.FindComponent<UILabel>(obj, "des");
        // The description label is shown only for a non-empty tip; the color string is put in
        // front of the tip text, and with an empty color the tip shows as is.
        GameObjectExt.SetActiveBetter(desLabel.gameObject, !string.IsNullOrEmpty(strTip)); // 功能状态 "消耗军团繁荣值50领取捐献";
        if (!string.IsNullOrEmpty(strTip))
        { 
            desLabel.text = strColor + strTip;
            desLabel.effectStyle = UILabel.Effect.Outline;
            desLabel.effectColor = outLine;
        }

        GameCommon.SetUISpriteEx(obj, strBackSpriteSet, strBackSprite); // 背景
        GameCommon.SetUISprite(obj, strIconSpriteSet, strIconSprite); // 图标
        GameCommon.SetUIVisiable(obj, "new_icon", bFuncOpen); // new

        // This code is what GuildFunctionDetailButton reads back as "TYPE" on click.
        GameCommon.GetButtonData(obj, "guild_function_detail_button").set("TYPE", funcObj.FuncCode);
    }

    /// <summary>
    /// Draws one grid cell per entry of the today list, in the order the section methods added
    /// them.
    /// </summary>
    private void ShowTodayFunction()
    {
        // 今日开启
        UIGrid gridToday = GetComponent<UIGrid>("today_grid");
        int iCountOfToday = mToadyFuncList.Count;
        gridToday.MaxCount = iCountOfToday;
        List<Transform> toadyChildLst = gridToday.GetChildList();
        for (int i = 0; i < iCountOfToday; ++i)
        {
            GameObject objTemp = toadyChildLst[i].gameObject;
            GuildFunction funcObj = mToadyFuncList[i];

            GameFunctionUIData uiData = funcObj.GetUIData();
            string strSpriteSet = uiData.SpriteSet;
            string strSprite = uiData.SpriteName;
            // ICON
            GameCommon.SetUISprite(objTemp, strSpriteSet, strSprite);

            string strTimeRange = uiData.TimeRangeDesc; // 时间范围
            string strTipOfTime = uiData.Title;

            // A function with an empty Title hides its cell and skips the rest, so that cell gets
            // no time text, name or click data.
            bool bTimeRangeOpen = !string.IsNullOrEmpty(strTipOfTime);
            GameObjectExt.SetActiveBetter(objTemp, bTimeRangeOpen);
            if (!bTimeRangeOpen)
            { continue; }

            GameCommon.SetUIText(objTemp, "time_des", strTimeRange);
            // tip
            GameCommon.SetUIText(objTemp, "name", strTipOfTime);
            // ICON
            GameCommon.SetUISprite(objTemp, strSpriteSet, strSprite);

            GameCommon.GetButtonData(objTemp, "guild_function_detail_button").set("TYPE", funcObj.FuncCode);
        }
    }

    /// <summary>
    /// Dropping both collections means any redraw after closing must be kept out, which
    /// RefreshGuildBattleState does with its IsOpen check.
    /// </summary>
    public override void OnClose()
    {
        if (mFunObjDic != null)
        {
            mFunObjDic.Clear();
            mFunObjDic = null;
        }

        if (mToadyFuncList != null)
        {
            mToadyFuncList.Clear();
            mToadyFuncList = null;
        }
    }

    // 刷新军团战状态显示
    public void RefreshGuildBattleState()
    {
        // The today list is null after OnClose and ShowTodayFunction would read it, so the redraw
        // happens only while the window is open.
        if (!IsOpen())
        { return; }

        ShowActivityFunction();
        ShowTodayFunction();
    }

    /// <summary>
    /// Called through the event registered in Init; the click path passes true so the battle case
    /// can pick the start window.
    /// </summary>
    public void GuildFunctionDetailButton(NiceData data)
    {
        int iType = (int)data.get("TYPE");
        OpenGuildDetailyFunc(iType, true);
    }

    /// <summary>
    /// Windows opened from here differ in what they close: the shop closes MyGuildWindow, several
    /// functions close this window only when their window actually opens, and private donate, cake
    /// and member level open on top without closing anything.
    /// </summary>
    private void OpenGuildDetailyFunc(int type, bool bPlayerClick = false)
    {
        switch ((eGuildFunction)type)
        {
            case eGuildFunction.eShop: // 军团商店
                {
                    // The two numbers passed to the shop open call select which shop page opens.
                    if (UICommon.OpenWindowByName("ShopWindow", 1000, 50030)!=null) // 军团商店(暂时先使用同一个商城界面,根据引导直接打开那个页签)
                    {
                        UI.CloseWindow("MyGuildWindow");
                    }
                    break;
                }
            case eGuildFunction.eSkill: // 军团技能
                {
                    if (UI.OpenWindow("GuildSkillInfoWindow") != null)
                    {
                        Close();
                    }
                    break;
                }
            case eGuildFunction.ePrivateDonate: // 军团私人捐献
                {
                    UI.OpenWindow("GuildDonateWindow");
                    break;
                }
            case eGuildFunction.eFrangmentDonate: // 军团碎片捐献
                {
                    if (UI.OpenWindow("GuildDonateFrangmentWindow") != null)
                    {
                        Close();
                    }
                    break;
                }
            case eGuildFunction.eTreasure: // 军团密宝
                {
                    // Whether treasure data exists picks the joined or not-joined treasure window,
                    // the same test used for its button coloring.
                    bool bHavaJion = (CharacterGameData.Self.mRoleGuildData.mTreasureData != null);
                    if (bHavaJion) // 已开启，存在军团数据, 打开已开启页面
                    {
                        if (UI.OpenWindow("GuildTreasureAlreadyJoinWindow") != null)
                        {
                            Close();
                        }
                    }
                    else // 没有开启，打开未开启页面
                    {
                        if (UI.OpenWindow("GuildTreasureNotJoinWindow") != null)
                        {
                            Close();
                        }
                    }
                    break;
                }
            case eGuildFunction.eStage: // 军团据点
                {
                    if (UI.OpenWindow("GuildStageWindow") != null)
                    {
                        Close();
                    }
                    break;
                }
            case eGuildFunction.eFestivalCake: // 军团节日蛋糕
                {
                    UI.OpenWindow("GuildCakeWindow");
                    break;
                }
            case eGuildFunction.eMemberLevel: // 会员等级经验领取
                {
                    UI.OpenWindow("GuildMemberTitleGuideWindow");
                    break;
                }
            case eGuildFunction.eBattle: // 军团战
                {
                    // 请求军团战信息
                    tNetEvent cd = Net.StartEvent("CD_RequestGuildDefenceArrangementInfo") as tNetEvent;
                    // The window is chosen only after the server replies, so the battle state is
                    // read fresh in the callback rather than at click time.
                    cd.mOnResponseCallBack = delegate(tEvent respEvt, tEvent evtEvent)
                    {
                        bool bBattleFighting = CharacterGameData.Self.mRoleGuildData.JudgeBattleIsFighting();
                        // During a running battle, a player click opens the start window and a
                        // jump from Open opens the battle window, both given the response event;
                        // with no battle running, the battle window opens without it.
                        if (bBattleFighting)
                        {
                            if (bPlayerClick) // 玩家点击跳转过来的
                            {
                                UI.OpenWindow("GuildBattleStartWindow", respEvt);
                            }
                            else // 功能跳转过来的
                            {
                                UI.OpenWindow("GuildBattleWindow", respEvt);
                            }
                        }
                        else
                        {
                            UI.OpenWindow("GuildBattleWindow");
                        }
                    };
                    cd.Start();
                    break;
                }
            // Any code without a case here, including an unknown value passed to Open, only logs
            // an error and opens nothing.
            default:
                {
                    LOG.logError("param error");
                    break;
                }
        }
    }
}
