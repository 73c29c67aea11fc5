/*
 * Shows the list of guilds the player can join and registers the client's guild network messages.
 * On open it requests the guild list from the server and only opens the window once the response
 * arrives. It turns the response table into GuildData rows, sorts them and lays them out in a
 * wrapped NGUI scroll list from a coroutine. Search shows a separate result list but leaves the
 * full list in place, so quick join and reset keep using the full list. mObjDic remembers which
 * guild each recycled row shows, so an apply response can redraw just that row. The tNetEvent and
 * CEvent classes below it check each guild response or notification and update role data or open
 * windows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Logic;

public class GuildListWindow : tWindow
{
    /// <summary>
    /// Full guild list from the CS_GuildList response, kept sorted by SortByDefault. It is created
    /// in Open's response callback and set to null in OnClose, so the quick-join and apply handlers
    /// rely on the window being open.
    /// </summary>
    List<GuildData> mGuildDataList;
    /// <summary>
    /// Maps each on-screen row object to the guild ID it shows now. Wrap content reuses row
    /// objects, so SetGuildInfo overwrites the entry instead of adding a second one for the same
    /// object.
    /// </summary>
    Dictionary<GameObject, int> mObjDic;
    /// <summary>
    /// Handle to the running layout coroutine. Each refresh stops it before starting a new one, and
    /// OnClose stops it, so two layouts never move the same rows at once.
    /// </summary>
    Coroutine           mRefreshGuildInfo;

    public GuildListWindow()
    {
    }
    //配合DataCenter.mGlobalConfig表中配置
    public static string GetSpriteNameByActiveDegree(int activeDegree)
    {
        // Walks the GUILD_ACTIVE_4 down to GUILD_ACTIVE_1 thresholds and keeps the lowest i whose
        // threshold is still at or above activeDegree, stopping at the first one it exceeds.
        // Example with thresholds 400/300/200/100 and degree 250: i=4 gives level 4, i=3 gives
        // level 3, i=2 breaks. A degree above the GUILD_ACTIVE_4 value breaks at once and leaves
        // eMax.
        eGuildActiveDegree  level = eGuildActiveDegree.eMax;

        int value = 0;
        for(int i = 4;i > 0;i--)
        {
            value = (int)DataCenter.mGlobalConfig.GetData("GUILD_ACTIVE_" + i.ToString(),"VALUE");
            if(activeDegree <= value)
            {
                level = (eGuildActiveDegree)i;
            }
            else
            {
                break;
            }
        }

        // Any level that is not one of the four lettered degrees, eMax included, keeps the S
        // sprite.
        string spriteName = "gh3_cj_S";
        if (level == eGuildActiveDegree.eDegreeA)
        {
            spriteName = "gh3_cj_A";
        }
        else if (level == eGuildActiveDegree.eDegreeB)
        {
            spriteName = "gh3_cj_B";
        }
        else if (level == eGuildActiveDegree.eDegreeC)
        {
            spriteName = "gh3_cj_C";
        }
        else if (level == eGuildActiveDegree.eDegreeD)
        {
            spriteName = "gh3_cj_D";
        }
        
        return spriteName;
    }

    public override void Init()
    {
        // Pairs each message name with the event class built for it. Guild messages used by other
        // guild windows are registered here as well, so they only exist after this window's Init
        // has run.
        Net.Register("CS_GuildList", new DefineFactory<CS_GuildNetEvent>());
        Net.Register("CS_GuildInfo", new DefineFactory<CS_GuildInfo>());
        Net.Register("CS_SearchGuild", new DefineFactory<CS_GuildNetEvent>());

        Net.Register("CS_ApplyGuild", new DefineFactory<CS_ApplyGuild>());
        Net.Register("CS_GuildInviteMember", new DefineFactory<CS_GuildNetEvent>());
        Net.Register("CS_GuildAcceptInvite", new DefineFactory<CS_GuildNetEvent>());
        Net.Register("CS_GuildAcceptApply", new DefineFactory<NetRequest>());
        Net.Register("CS_LeaveGuild", new DefineFactory<CS_GuildNetEvent>());
        Net.Register("CS_KickGuildMember", new DefineFactory<CS_GuildNetEvent>());
        Net.Register("CS_SetGuildPosition", new DefineFactory<CS_GuildNetEvent>());
        Net.Register("CS_ModifyGuild", new DefineFactory<CS_GuildNetEvent>());
        Net.Register("CS_ImpeachGuild", new DefineFactory<CS_GuildNetEvent>());
        Net.Register("CS_AcceptImpeach", new DefineFactory<CS_GuildNetEvent>());
        Net.Register("CS_StartGuildWar", new DefineFactory<CS_GuildNetEvent>());
        Net.Register("CS_GuildLevelUp", new DefineFactory<CS_GuildNetEvent>());
        Net.Register("CS_RequestGuildSkillUpgrate",new DefineFactory<NetRequest>());
        Net.Register("CS_GuildSkillList",new DefineFactory<NetRequest>());
        Net.Register("CS_GuildStageProgress", new DefineFactory<NetRequest>());
        Net.Register("CS_GuildRank", new DefineFactory<CS_GuildNetEvent>());
        Net.Register("CS_GuildChat", new DefineFactory<CS_GuildChat>());
        Net.Register("CS_GuildTeamEnlist", new DefineFactory<CS_Chat>());
        Net.Register("CS_RequestStartGuildTreasure", new DefineFactory<NetRequest>(eCreateType.OnlyWindow));
        Net.Register("CS_RequestJoinGuildTreasure", new DefineFactory<NetRequest>(eCreateType.OnlyWindow));
        Net.Register("CS_RequestRobGuildTreasure", new DefineFactory<NetRequest>());
        Net.Register("CS_RequestPickDropsGuildTreasure", new DefineFactory<NetRequest>());
        Net.Register("CS_RequestGuildTreasureList", new DefineFactory<NetRequest>());
        Net.Register("CS_RequestSettleGuildTreasure", new DefineFactory<NetRequest>(eCreateType.OnlyWindow));
        Net.Register("CS_CreateGuild",new DefineFactory<CS_GuildNetEvent>(eCreateType.OnlyWindow));        
        Net.Register("CS_RequestAskFragment",new DefineFactory<NetRequest>(eCreateType.OnlyWindow));
        Net.Register("CS_RequestFragmentDonate",new DefineFactory<NetRequest>(eCreateType.OnlyWindow));
        Net.Register("CS_RequestCurrentFragmentAsk",new DefineFactory<NetRequest>(eCreateType.OnlyWindow));
        Net.Register("CS_RequestGuildDonate", new DefineFactory<NetRequest>(eCreateType.OnlyWindow));
        Net.Register("CS_RequestGuildSign", new DefineFactory<CS_GuildNetEvent>(eCreateType.OnlyWindow));
        Net.Register("CS_RequestGuildProgressAward", new DefineFactory<NetRequest>(eCreateType.OnlyWindow));
        Net.Register("CS_RequestBuyGuildFestivalCake", new DefineFactory<NetRequest>(eCreateType.OnlyWindow));
        Net.Register("CS_RequestGuildLevelTitles",new DefineFactory<NetRequest>());
        Net.Register("CS_RequestEditLevelTitle",new DefineFactory<NetRequest>());
        Net.Register("CD_RequestSignUpGuildBattle", new DefineFactory<NetRequest>());
        Net.Register("CD_RequestGuildDefenceArrangementInfo", new DefineFactory<CD_RequestGuildDefenceArrangementInfo>());
        Net.Register("CD_ChangeGuildDefenceArrangement", new DefineFactory<NetRequest>());
        Net.Register("CS_ReqeustGuildBattleAttack",new DefineFactory<NetRequest>(eCreateType.OnlyWindow));
        Net.Register("CS_ReqeustGuildBattleAttackMonster",new DefineFactory<NetRequest>(eCreateType.OnlyWindow));
        Net.Register("SC_NotifyGuildPVPResult", new DefineFactory<SC_NotifyGuildPVPResult>(eCreateType.OnlyWindow));
        Net.Register("SC_NotifyStartGuildBattleActivity", new DefineFactory<SC_NotifyStartGuildBattleActivity>(eCreateType.OnlyWindow));
        Net.Register("SC_NotifyGuildBattleActivityStop", new DefineFactory<SC_NotifyGuildBattleActivityStop>(eCreateType.OnlyWindow));
        Net.Register("CD_RequestGuildBattleInfo", new DefineFactory<NetRequest>());
        Net.Register("CD_RequestGuildBattleRecord", new DefineFactory<NetRequest>());
        Net.Register("CS_ReqeustBuyGuildButtleAttackCount", new DefineFactory<NetRequest>(eCreateType.OnlyWindow));
        Net.Register("DC_NotifyGuildBattleState",new DefineFactory<DC_NotifyGuildBattleState>());
        Net.Register("SC_ApplyGuild",new DefineFactory<SC_ApplyGuild>());
        Net.Register("SC_AddGuildMember",new DefineFactory<SC_AddGuildMember>());

        Net.Register("SC_GuildInviteMember",new DefineFactory<SC_GuildInviteMember>());
        Net.Register("SC_GuildAcceptInvite",new DefineFactory<SC_GuildAcceptInvite>());
        Net.Register("SC_GuildAcceptApply",new DefineFactory<SC_GuildAcceptApply>());
        Net.Register("SC_LeaveGuild",new DefineFactory<SC_LeaveGuild>());
        Net.Register("SC_DismissGuild",new DefineFactory<SC_DismissGuild>());
        Net.Register("SC_KickGuildMember",new DefineFactory<SC_KickGuildMember>());
        Net.Register("SC_SetGuildPosition",new DefineFactory<SC_SetGuildPosition>());
        Net.Register("SC_ModifyGuild",new DefineFactory<SC_ModifyGuild>());
        Net.Register("SC_GuildMemberLogin",new DefineFactory<SC_GuildMemberLogin>());
        Net.Register("SC_GuildMemberLogout",new DefineFactory<SC_GuildMemberLogout>());
        Net.Register("SC_ImpeachGuild",new DefineFactory<SC_ImpeachGuild>());
        Net.Register("SC_AcceptImpeach",new DefineFactory<SC_AcceptImpeach>());
        Net.Register("SC_ImpeachResult",new DefineFactory<SC_ImpeachResult>());
        Net.Register("SC_GuildStageProgress", new DefineFactory<SC_GuildStageProgress>());

        Net.Register("SC_AddNewAsking", new DefineFactory<SC_AddNewAsking>());
        Net.Register("SC_FragmentDonated", new DefineFactory<SC_FragmentDonated>());

        Net.Register("SC_GuildChat", new DefineFactory<SC_GuildChat>());
        
        // The string is the name of a public handler method on this window, so renaming
        // CreatGuildButton or any of the others below also means changing its string here.
        EventCenter.StaticRegister("Button_creat_guild_button", new WindowEventFactory(this, "CreatGuildButton"));
        EventCenter.StaticRegister("Button_add_guild_qulickly",new WindowEventFactory(this, "AddGuildQulickly"));
        EventCenter.StaticRegister("Button_search_guild_button",new WindowEventFactory(this, "SearchGuildButton"));
        EventCenter.StaticRegister("Button_reset_search_button",new WindowEventFactory(this, "ResetSearchButton"));
        EventCenter.StaticRegister("Button_apply_jion_guild_button",new WindowEventFactory(this, "ApplyJionGuildButton"));
    }
    
    public override void Open(object param)
    {
        // Waits for the server response before calling base.Open, so the window never shows
        // without data. A fresh list and row map are made on every open.
        tNetEvent global = Net.StartEvent("CS_GuildList") as tNetEvent;
        global.mOnResponseCallBack = (tEvent respEvt, tEvent requestEvt) =>
        {
            base.Open(param);

            mGuildDataList = new List<GuildData>();
            mObjDic = new Dictionary<GameObject, int>();

            PlayTweenAlphaAnim("black_background",true,null,null);
            PlayTweenScaleAnim(mWinPrefabName,true,null,null);

            InitLabel();
            // Starts in search mode, with the input and search button shown and the reset button
            // hidden.
            VisibleSearchInfo(true);
            Refresh(respEvt);
        };
        global.Start();
    }

    public override void OnClose()
    {
        if (null != mGuildDataList)
        {
            mGuildDataList.Clear();
        }
        mGuildDataList = null;

        if (null != mObjDic)
        {
            mObjDic.Clear();
        }
        mObjDic = null;

        if (null != mRefreshGuildInfo)
        {
            this.StopCoroutine(mRefreshGuildInfo);
        }

        mRefreshGuildInfo = null;
    }

    public override bool Refresh(object param)
    {
        // Refresh(null), or any param that is not a tEvent, returns false and changes nothing.
        tEvent evt = param as tEvent;
        if (null == evt)
        {
            return false;
        }

        DataTable.NiceTable dataTabel = evt.getTable("TABLE_LIST");
        if (null != dataTabel)
        {
            // Rows are appended to whatever the list already holds. Open creates an empty list
            // just before this runs.
            SetGuildDataList(dataTabel,ref mGuildDataList);
        }

        // Sorts even when the response had no TABLE_LIST, so the list stays in SortByDefault
        // order.
        mGuildDataList.Sort(SortByDefault);

        //刷新UI信息
        RefreshAllGuildListInfo();

        return true;
    }

    void SetGuildDataList(DataTable.NiceTable table,ref List<GuildData> list)
    {
        if(null != table)
        {
            GuildData data = null;
            // Builds one GuildData per table record by casting the named columns.
            // InitMaxMemberCount runs only after all fields are filled.
            foreach (var row in table.GetAllRecord().Values)
            {
                data = new GuildData();
                data.mID = (int)row["ID"];
                data.mName = (string)row["NAME"];
                data.mIconIndex = (int)row["ICON"];
                data.mActiveDegree = (int)row["POINT"];
                data.mLevel = (int)row["LEVEL"];
                data.mExp = (int)row["EXP"];
                data.mbAutopApply = (bool)row["AUTO_APPLY"];
                data.mAutoApplyLevel = (int)row["APPLY_LEVEL"];
                data.mbAlreadyApplied = (bool)row["APPLY"];

                string note = (string)row["INFO"];
                // An empty or null notice is replaced with a translated default line, so the
                // declaration label is never blank.
                if (string.IsNullOrEmpty(note))
                {
                    note = GameCommon.Translate("帮主很懒,什么都没写");
                }
                data.mNotice = note;

                data.mMemberCount = (int)row["NUM"];
                data.InitMaxMemberCount();

                list.Add(data);
            }
        }
    }

    //全部更新公会信息
    void RefreshAllGuildListInfo()
    {
        // Stops any layout still running before starting a new one over mGuildDataList.
        if (null != mRefreshGuildInfo)
        {
            this.StopCoroutine(mRefreshGuildInfo);
        }

        mRefreshGuildInfo = this.StartCoroutine(RefreshGuildInfo(mGuildDataList));
    }

    //刷新公会列表并重新排列各项的位置
    IEnumerator RefreshGuildInfo(List<GuildData> list)
    {
        // Waits until the end of the frame before touching the wrap content.
        yield return new WaitForEndOfFrame();

        int maxCount = list.Count;

        UIWrapContent wrap = this.GetComponent<UIWrapContent>("wrap_content");
        wrap.cullContent = false;
        // The wrap uses indices from 1-maxCount up to 0, so each row ID is zero or negative and
        // -pID is the list index. With 5 guilds, minIndex is -4, and row -3 shows list[3]. With an
        // empty list, minIndex 1 is above maxIndex 0.
        wrap.minIndex = (1 - maxCount);
        wrap.maxIndex = 0;

        wrap.onInitializeItem = (pItem, pType, pID) =>
        {
            // Rows whose index falls outside the list are hidden rather than given data.
            if (-pID >= 0 && -pID < maxCount)
            {
                pItem.SetActiveBetter(true);
                SetGuildInfo(pItem, list[-pID]);
            }
            else
            {
                pItem.SetActiveBetter(false);
            }
        };

        // Re-lays out the children by name, which runs onInitializeItem for them.
        wrap.SortAlphabetically();

        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(wrap.gameObject);
        if (null != scrollView)
        {
            scrollView.ResetPosition();
        }

        // Moves every active row to the origin so the staggered placement below starts from one
        // point.
        Transform trans = wrap.transform;
        for (int i = 0; i < trans.childCount; ++i)
        {
            if (trans.GetChild(i).gameObject.activeSelf)
            {
                trans.GetChild(i).localPosition = Vector3.zero;
            }
        }

        // After a short pause, every child, hidden ones too, is sorted by name and stacked
        // downward one item size apart.
        yield return new WaitForSeconds(0.1f);

        List<Transform> childTrans = new List<Transform>();
        for (int i = 0; i < wrap.transform.childCount; ++i)
        {
            childTrans.Add(wrap.transform.GetChild(i));
        }
        childTrans.Sort(UIGrid.SortByName);

        int imax = childTrans.Count;
        for (int i = 0; i < imax; ++i)
        {
            // Places one row per frame, so the list builds up visibly. With itemSize 120, the
            // third row (i=2) lands at y=-240.
            yield return new WaitForEndOfFrame();
            Transform t = childTrans[i];
            t.localPosition = new Vector3(0f, -i * wrap.itemSize, 0f);
        }
    }

    int SortByDefault(GuildData a,GuildData b)
    {
        // Builds the comparison keys in priority order: full-or-not, level, active degree and ID.
        // The first and last keys get the extra true flag, and UICommon.SortList decides the
        // result from them.
        SortListParam paramA,paramB;
        paramA = new SortListParam(a.IsFullStarffed(),b.IsFullStarffed(),true);
        paramB = new SortListParam(a.mLevel,b.mLevel);
        SortListParam paramC;
        paramC = new SortListParam(a.mActiveDegree,b.mActiveDegree);
        SortListParam paramD;
        paramD = new SortListParam(a.mID,b.mID,true);
        SortListParam[] arg = new SortListParam[] {paramA,paramB,paramC,paramD };
        return UICommon.SortList(arg);
    }

    //设置单个公会信息
    void SetGuildInfo(GameObject obj,GuildData data)
    {
        // A null row or null data leaves the row untouched.
        if (null == obj || null == data)
        {
            return;
        }

        // Records which guild this row now shows, replacing any guild it showed before being
        // recycled.
        if (mObjDic.ContainsKey(obj))
        {
            mObjDic[obj] = data.mID;
        }
        else
        {
            mObjDic.Add(obj,data.mID);
        }

        //公会图标
        GameCommon.SetUISprite(obj,"icon",data.mIconIndex.ToString());

        //公会活跃度
        string spriteName = GetSpriteNameByActiveDegree(data.mActiveDegree);

        UISprite info = GameCommon.FindComponent<UISprite>(obj,"active_degree_icon");
        info.spriteName = spriteName;
        // MakePixelPerfect sizes the sprite to its source image, and the 0.75 scale is applied
        // after that, so the order matters.
        info.MakePixelPerfect();
        info.transform.localScale = Vector3.one * 0.75f;

        // The background sprite name is the degree sprite plus "bg", e.g. "gh3_cj_A" becomes
        // "gh3_cj_Abg".
        GameCommon.SetUISprite(obj,"active_degree_icon_bg",spriteName + "bg");

        GameCommon.SetUIText(obj,"guild_name_text",GameCommon.Translate("公会:"));
        GameCommon.SetUIText(obj,"guild_name",data.mName);
        GameCommon.SetUIText(obj,"active_degree_text",GameCommon.Translate("活跃度"));

        //公会等级
        GameCommon.SetUIText(obj,"guild_level",data.mLevel.ToString());
        GameCommon.SetUIText(obj,"guild_level_text",GameCommon.Translate("等级:"));

        //公会宣言
        GameCommon.SetUIText(obj,"guild_declaration",data.mNotice);

        //公会成员数量信息
        GameCommon.SetUIText(obj,"member_count_text",GameCommon.Translate("人数:"));
        // Puts a color prefix before the count, one color when the guild is full and another
        // otherwise, giving text like "<color>12/30".
        string digit = data.IsFullStarffed()?GameCommon.GetStrColorByRGB(250,40,85):GameCommon.GetStrColorByRGB(255,210,55);
        GameCommon.SetUIText(obj,"member_count",string.Format("{0}{1}/{2}",digit,data.mMemberCount,data.mMaxMemberCount));

        //申请
        GameObject applyButton = GameCommon.FindObject(obj,"apply_jion_guild_button");

        string btnText = GameCommon.Translate("申请");
        bool bUesd = true;
        // Full takes precedence over already applied. Either state disables the button and shows
        // it gray, and only the remaining case gets a green, usable "申请" button.
        if (data.IsFullStarffed())
        {
            btnText = GameCommon.Translate("已满");
            bUesd = false;
        }
        else
        {
            if (data.IsAlreadyApplied())
            {
                btnText = GameCommon.Translate("已申请");
                bUesd = false;
            }
        }
        GameCommon.SetAllLabelText(applyButton,btnText);
        eButtonLabelOutlineColor btnColor = bUesd ? eButtonLabelOutlineColor.eGreen : eButtonLabelOutlineColor.eGray;
        UICommon.SetButtonInfo(applyButton,btnColor,bUesd);
        // Stores the guild ID on the button, and ApplyJionGuildButton reads it back from the click
        // data.
        GameCommon.GetButtonData(applyButton).set("GUILD_ID",data.mID);
    }

    void InitLabel()
    {
        SetAllLabels(GetSub("creat_guild_button"),GameCommon.Translate("创建公会"));
        SetAllLabels(GetSub("add_guild_qulickly"),GameCommon.Translate("一键加入"));
        SetAllLabels(GetSub("reset_search_button"),GameCommon.Translate("搜索重置"));
    }

    void VisibleSearchInfo(bool bVisible)
    {
        // Hides or shows the search input and search button together, with the reset button always
        // in the opposite state.
        UIInput search = this.GetComponent<UIInput>("input_search_info");
        search.defaultText = GameCommon.Translate("点此输入...");
        search.gameObject.SetActiveBetter(bVisible);
        SetVisible("search_guild_button",bVisible);
        SetVisible("reset_search_button",!bVisible);
    }


    //搜索公会
    void SearchGuildSuccess(tEvent respEvt,tEvent netEvent)
    {
        //搜索后不允许继续搜索，确保搜索直接进入
        VisibleSearchInfo(false);

        // Search results go into a new list, which is not sorted. mGuildDataList stays as it was,
        // so reset and quick join still work on the full list.
        List<GuildData> lst = new List<GuildData>();

        DataTable.NiceTable dataTabel = respEvt.getTable("TABLE_LIST");
        if (null != dataTabel)
        {
            SetGuildDataList(dataTabel,ref lst);
        }

        // Replaces any running layout with one over the search results.
        if (null != mRefreshGuildInfo)
        {
            this.StopCoroutine(mRefreshGuildInfo);
        }

        mRefreshGuildInfo = this.StartCoroutine(RefreshGuildInfo(lst));
    }

    //创建公会事件处理
    public void CreatGuildButton(NiceData data)
    {
        UI.OpenWindow("CreatGuildWindow");
    }
    //一键加入公会
    public void AddGuildQulickly(NiceData data)
    {
        // Refuses at once while the role's CanAddGuild check fails and shows the time-limit error.
        if (!CharacterGameData.Self.mRoleBaseData.CanAddGuild())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_GUILD_TIME_LIMIT);
            return;
        }

        int guildID = 0;
        int count = mGuildDataList.Count;
        GuildData conf = null;
        // Takes the first guild in sorted order that has auto-apply on, is not full, has not been
        // applied to, and has an apply level no higher than the player's level.
        for (int i = 0;i < count;++i)
        {
            conf = mGuildDataList[i];
            if(null == conf || !conf.mbAutopApply || conf.IsFullStarffed() || conf.IsAlreadyApplied())
            {
                continue;
            }

            if(conf.mAutoApplyLevel > CharacterGameData.Self.mRoleBaseData.mLevel)
            {
                continue;
            }

            guildID = conf.mID;
            break;
        }

        // A guildID of zero means nothing qualified. IDs at or below zero are never sent.
        if (guildID <= 0)
        {
            UI.ShowTopMessage(GameCommon.Translate("找不到可以快速加入的公会"));
            return;
        }

        // No callback is set, so the outcome depends only on CS_ApplyGuild's own response
        // handling.
        tNetEvent joinEvent = Net.StartEvent("CS_ApplyGuild") as tNetEvent;
        joinEvent.set("GUILD_ID",guildID);
        joinEvent.Start();
    }

    public void SearchGuildButton(NiceData data)
    {
        UIInput search = this.GetComponent<UIInput>("input_search_info");
        string searchInfo = search.value;
        // The placeholder text counts as empty input, so the placeholder itself is never sent as a
        // search key.
        if (string.IsNullOrEmpty(searchInfo) || searchInfo == search.defaultText)
        {
            UI.ShowTopMessage(GameCommon.Translate("请输入想要搜索的公会"));
            return;
        }

        //搜索请求
        tNetEvent searchGuild = Net.StartEvent("CS_SearchGuild") as tNetEvent;
        searchGuild.set("KEY",searchInfo);
        // The search response goes to SearchGuildSuccess, which swaps the shown list and hides the
        // search input.
        searchGuild.mOnResponseCallBack = SearchGuildSuccess;
        searchGuild.Start();
    }

    //重新搜索
    public void ResetSearchButton(NiceData data)
    {
        // Shows the stored full list again without sending a new request.
        VisibleSearchInfo(true);
        RefreshAllGuildListInfo();
    }

    //申请加入公会
    public void ApplyJionGuildButton(NiceData data)
    {
        // GUILD_ID comes from the button data that SetGuildInfo stored on the clicked row.
        int guildID = (int)data.get("GUILD_ID");
        if (guildID <= 0)
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_GUILD_NOT_EXIST);
            return;
        }

        if(!CharacterGameData.Self.mRoleBaseData.CanAddGuild())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_GUILD_TIME_LIMIT);
            return;
        }

        tNetEvent joinEvent = Net.StartEvent("CS_ApplyGuild") as tNetEvent;
        joinEvent.set("GUILD_ID",guildID);
        // CS_ApplyGuild only calls this when the application is pending, so the row is redrawn as
        // "已申请" instead of the window closing.
        joinEvent.mOnResponseCallBack = (respEvt,requestEvt) =>{

            // The response may arrive after the window has closed, when both mGuildDataList and
            // mObjDic are null.
            if(!IsOpen())
            {
                return;
            }

            foreach(var guild in mGuildDataList)
            {
                if(guild.mID == guildID)
                {
                    guild.mbAlreadyApplied = true;

                    // Redraws the first row object mapped to this guild and returns. If no visible
                    // row shows it, only the data flag changes.
                    foreach(var objPair in mObjDic)
                    {
                        if(objPair.Value == guildID)
                        {
                            SetGuildInfo(objPair.Key,guild);
                            return;
                        }
                    }

                    break;
                }
            }
        };
        joinEvent.Start();
    }
}

//内部类 请求公会类型事件[点击创建 加入 搜索查询请求]
class CS_GuildNetEvent : tNetEvent
{
    public CS_GuildNetEvent()
    {
        
    }

    public override void _OnResp ( tEvent respEvent )
    {
        // A response with no RESULT field is treated as success. Any non-zero RESULT is shown as
        // an error and the callback is skipped.
        respEvent.Dump();

        int result = 0;
        if(respEvent.get("RESULT",out result))
        {
            ERROR_CODE errCode = (ERROR_CODE)((int)respEvent.get("RESULT"));
            if (errCode == ERROR_CODE.ERROR_NONE)
            {
                GuildOnResp(respEvent);
            }
            else
            {
                UI.ShowTopMessage(errCode);
            }
        }
        else
        {
            GuildOnResp(respEvent);
        }
    }

    void GuildOnResp(tEvent respEvent)
    {
        // The callback runs at most once, because it is cleared after the first call.
        if (null != mOnResponseCallBack)
        {
            mOnResponseCallBack(respEvent, this);
            mOnResponseCallBack = null;
        }
    }
}

//新版本协议
//请求公会详细信息
class CS_GuildInfo : tNetEvent
{
    public CS_GuildInfo()
    {
        
    }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        // RESULT must be present here. On success the role's guild data is loaded before the
        // callback runs, so the callback sees the new data.
        ERROR_CODE errCode = (ERROR_CODE)((int)respEvent.get("RESULT"));
        if (errCode == ERROR_CODE.ERROR_NONE)
        {
            CharacterGameData.Self.mRoleGuildData.InitGuildData(respEvent);
            if (null != mOnResponseCallBack)
            {
                mOnResponseCallBack(respEvent,this);
                mOnResponseCallBack = null;
            }
        }
        else
        {
            UI.ShowTopMessage(errCode);
        }
    }
}

//内部类 请求加入公会
class CS_ApplyGuild : tNetEvent
{
    public CS_ApplyGuild()
    {
    }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        // A positive GUILD_ID in the response means the player joined at once. The list window
        // closes, MyGuildWindow opens, and the callback is not called.
        ERROR_CODE errCode = (ERROR_CODE)((int)respEvent.get("RESULT"));
        if (errCode == ERROR_CODE.ERROR_NONE)
        {
            int guildID = (int)respEvent.get("GUILD_ID");
            if (guildID > 0)
            {
                UI.ShowTopMessage(GameCommon.Translate("申请加入公会成功"));
                //关闭公会列表
                UI.CloseWindow("GuildListWindow",true);
                UI.OpenWindow("MyGuildWindow");
            }
            else
            {
                // Otherwise the application waits for approval. The callback runs and is not
                // cleared afterwards.
                UI.ShowTopMessage(GameCommon.Translate("申请成功,等待会长同意"));
                if (null != mOnResponseCallBack)
                {
                    mOnResponseCallBack(respEvent, this);
                }
            }
        }
        else
        {
            UI.ShowTopMessage(errCode);
        }
    }
}



//请求发送聊天信息
class CS_GuildChat : tNetEvent
{
    public CS_GuildChat()
    {
        
    }

    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();

        // On success, an open guild chat window trims the guild channel to 100 messages and
        // refreshes. If it is not open, ChatWindow is told about the guild message instead.
        ERROR_CODE errcode = (ERROR_CODE)((int)respEvent.get("RESULT"));
        if (errcode == ERROR_CODE.ERROR_NONE)
        {
            MyGuildChatInfoWindow win = UI.GetWindow("MyGuildChatInfoWindow") as MyGuildChatInfoWindow;
            if (null != win && win.IsOpen())
            {
                Chatter.Instance.TruncateMessageCountTo(CHAT_CHANNEL.CHAT_GUILD,100);
                win.RefreshMessage();
            }
            else{

                //输入框中显示最新的一条聊天信息(公会聊天)
                UI.RunActive("ChatWindow","SendMessageSuccessResult",(int)CHAT_CHANNEL.CHAT_GUILD);
            }

            // CONTEXT is read from this request event, not the response, so the character says the
            // text that was sent.
            string info = (string)get("CONTEXT");
            Character.Self.Say(info);
        }
        else if (errcode == ERROR_CODE.ERROR_CHAT_BAN)
        {
            UI.ShowTopMessage(GameCommon.Translate("你已被禁言"));
        }
        else
        {
            UI.ShowTopMessage(errcode);
        }
    }
}


//请求公会防守战信息[请求和返回是这个]
class CD_RequestGuildDefenceArrangementInfo : tNetEvent
{
    public CD_RequestGuildDefenceArrangementInfo()
    {
        
    }

    public override void _OnResp(tEvent respEvent)
    {
        // The general battle fields below are read whatever RESULT is. Only the hero list and
        // garrison state depend on success.
        ERROR_CODE errCode = (ERROR_CODE)((int)respEvent["RESULT"]);
        if (errCode == ERROR_CODE.ERROR_NONE)
        {
            //英雄列表
            NiceData data = respEvent.getNice("INFO");
            CharacterGameData.Self.mRoleGuildData.InitBattleData(data);

            //防守信息
            NiceData selfState = respEvent.getNice("SELF_STATE");
            if(null != selfState)
            {
                CharacterGameData.Self.mRoleGuildData.InitBattleGarrisonState(selfState);
            }
        }
        else if (errCode == ERROR_CODE.ERROR_GUILD_ONT_IN_BATTLE)//没有参加
        {
            //这是正常情况 公会中可以把成员踢出公会,或者不加入公会防守战
        }
        else//服务器反馈错误代码是其它
        {
            UI.ShowTopMessage(errCode);
        }

        //初始化公会战基础数据
        bool bToday = (bool)respEvent.get("TODAY_BATTLE");
        CharacterGameData.Self.mRoleGuildData.mbTodayBattle = bToday;

        bool bBatting = (bool)respEvent.get("IS_BATTLE_START");
        CharacterGameData.Self.mRoleGuildData.InitBattleIsFighting(bBatting);

        int attackCount = (int)respEvent.get("ATTACK_COUNT");
        // When the role is not in the battle, the attack count is set to the maximum instead of
        // the server's value.
        if (!CharacterGameData.Self.mRoleGuildData.JudgeJoinBattle())
        {
            attackCount = CharacterGameData.Self.mRoleGuildData.GetMaxBattleCount();
        }
        CharacterGameData.Self.mRoleGuildData.mBattleCount = attackCount;

        //是否正在PVP
        if (bBatting)
        {
            long time = (long)respEvent.get("LAST_TIME");
            CharacterGameData.Self.mRoleGuildData.InitBattleTime(time);
        }
        else//没有现场创建
        {
            // Before the battle starts, the stored time is the wait left until WAIT_START_TIME,
            // clamped at zero. For example, start 1000 and now 1300 gives -300, stored as 0.
            // During battle, LAST_TIME is passed through as is.
            long time = (long)respEvent.get("WAIT_START_TIME");
            long interver = time - CommonParam.NowServerTime();
            if(interver <= 0)
            {
                interver = 0;
            }
            CharacterGameData.Self.mRoleGuildData.InitBattleTime(interver);
        }

        // Runs the base response handling last, after all role guild data is updated.
        base._OnResp(respEvent);
    }
}

//请求同意加入公会
class SC_ApplyGuild : CEvent
{
    public override bool _DoEvent()
    {
        int guildID = (int)get("ID");
        string name = (string)get("NAME");

        // Tells the current member that a player has applied, then fetches guild data again before
        // touching any window.
        UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家‘{0}’申请加入公会"),name));

        //服务器端公会申请列表和成员列表添加了新的成员信息,所以要重新请求发送刷新数据
        CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((respEvt,requestEvt) => {

            // Each of the three windows is refreshed only if it exists and is open. The others are
            // left alone.
            tWindow apply = UI.GetWindow("GuildApplyWindow");
            if (null != apply && apply.IsOpen())
            {
                apply.Refresh(null);
            }

            MyGuildWindow main = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
            if(null != main && main.IsOpen())
            {
                main.ShowMemberButtonNewIcon();
            }

            MyGuildMemberInfoWindow info = UI.GetWindow("MyGuildMemberInfoWindow") as MyGuildMemberInfoWindow;
            if(null != info && info.IsOpen())
            {
                info.ShowApplyButtonNewIcon();
            }
        });

        return true;
    }
}

//请求同意公会申请
class SC_AddGuildMember : CEvent
{
    public override bool _DoEvent()
    {
        int guildID = (int)get("ID");
        string name = (string)get("NAME");

        // The ID is compared with the player's own database ID, so here it is treated as the ID of
        // the player who joined.
        bool bSelf = guildID == CharacterGameData.Self.mRoleBaseData.mDBID;

        //刷新数据
        CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((respEvt,requestEvt) => {

            if (bSelf)
            {//自己加入公会
                
                // When the player joins, an open guild list closes and MyGuildWindow opens. The
                // message is shown even if the list was not open.
                tWindow jion = UI.GetWindow("GuildListWindow");
                if(null != jion && jion.IsOpen())
                {
                    jion.Close();

                    UI.OpenWindow("MyGuildWindow");
                }
                UI.ShowTopMessage(GameCommon.Translate("成功加入公会"));
            }
            else
            {//刷新其它成员加入公会
                // When someone else joins, an open member info window is refreshed to include
                // them.
                tWindow wnd = UI.GetWindow("MyGuildMemberInfoWindow");
                if(null != wnd && wnd.IsOpen())
                {
                    wnd.Refresh(null);
                }

                UI.ShowTopMessage(string.Format(GameCommon.Translate("{0} 成功加入公会"),name));
            }

        });

        return true;
    }
}
