/*
 * Lets the player look at one guild stage and choose paid buffs before fighting it.
 * GuildStageWindow opens it with a GuildStageInfoItem. Refresh then shows the stage name,
 * description, background and clear progress, and lists five buff rows. The add and reduce buttons
 * toggle buffs in mSelectProperty. Each addition checks that the player has enough diamonds for
 * all chosen buffs. EnterStageButton sends the stage index with one flag per chosen buff, and
 * OnClose drops the choices.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;

public class GuildEnterStageWindow : tWindow
{
    /// <summary>
    /// Diamond cost of one buff, read from global config on every Open.
    /// </summary>
    private int                     mCostCount;
    /// <summary>
    /// Chosen buffs, without duplicates. It drives which panel each row shows and which BUFF fields
    /// are sent.
    /// </summary>
    private List<eProperty>         mSelectProperty = new List<eProperty>();
    private GuildStageInfoItem      mStageInfo = new GuildStageInfoItem();

    #region tWindow 接口

    public GuildEnterStageWindow()
        : base()
    {
    }

    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_join_troop_button", new WindowEventFactory(this, "JoinTroopButton"));
        EventCenter.StaticRegister("Button_guild_enter_stage_button", new WindowEventFactory(this, "EnterStageButton"));
        EventCenter.StaticRegister("Button_guild_add_property_button", new WindowEventFactory(this, "AddPropertyButton"));
        EventCenter.StaticRegister("Button_guild_reduce_property_button", new WindowEventFactory(this, "ReducePropertyButton"));
    }

    /// <summary>
    /// The cost must be loaded before Refresh, because ShowPropertyInfo prints it on every row.
    /// </summary>
    public override void Open(object param)
    {
        base.Open(param);

        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        mCostCount = (int)DataCenter.mGlobalConfig.GetData("GUILD_DUNGEON_COST", "VALUE");
        
        // The parameter must be a GuildStageInfoItem, because Refresh reads its scene config
        // straight away.
        mStageInfo = param as GuildStageInfoItem;
        Refresh(param);
    }

    public override bool Refresh(object param = null)
    {
        GameObject btns = GetSub("buttons");
        SetAllLabels(GameCommon.FindObject(btns, "guild_join_troop_button"), GameCommon.Translate("快速组队"));
        SetAllLabels(GameCommon.FindObject(btns, "guild_enter_stage_button"), GameCommon.Translate("开始战斗"));

        DataTable.DataRecord record = mStageInfo.mSceneConfig;

        int chaptID = (int)record["ACT"];
        // Uses the same numbering as the chapter map: ACT 502 with STAGE_ORDER 3 is titled "2-3"
        // followed by the stage name.
        int act = chaptID - 501 + 1;
        int order = (int)record["STAGE_ORDER"];

        int name = (int)record["NAME_INDEX"];
        SetText("stage_name", string.Format("{0}-{1}  ",act,order) + (string)DataCenter.mStringList.GetData(name, "DESCRIBE"));
        string strDes = string.Empty;
        if (mStageInfo.mSceneConfig != null)
        {
            strDes = (string)mStageInfo.mSceneConfig["DETAIL_DES"];
        }
        SetText("des", strDes);
        UITexture texture = GetComponent<UITexture>("center_background");
        texture.mainTexture = GameCommon.LoadTexture((string)record["GUILD_BACKGROUND"],LOAD_MODE.RESOURCE);

        int count = mStageInfo.mClearCount;
        // The goal is floored at 1 and only the percentage is clamped, so 5 clears of a goal of 4
        // shows 100% but "5/4".
        int total = Mathf.Max(1, mStageInfo.mGoalCount);
        float percent = ((float)count) / ((float)total);
        percent = Mathf.Clamp01(percent);
        int percentNum = (int)(percent*100.0);

        SetVisible("guild_stage_treasure_button", percent >= 1.0f && !mStageInfo.mbHaveGetAward);
        SetText("progress_percent", string.Format("{0}%", percentNum));
        SetText("progress_bar_text", string.Format("{0}/{1}", count, total));

        UISlider slider = GetComponent<UISlider>("percent_bar");
        if (slider != null)
        {
            slider.value = percent;
        }

        ShowPropertyInfo();

        return true;
    }

    /// <summary>
    /// Choices and cost do not survive a close. Reopening starts with no buffs chosen.
    /// </summary>
    public override void OnClose()
    {
        mSelectProperty.Clear();
        mCostCount = 0;
    }

    /// <summary>
    /// Property value 0 is looked up as buff 5, the same remap EnterStageButton applies. For
    /// example, value 0 reads GUILD_DUNGEON_BUFF_5 and value 2 reads GUILD_DUNGEON_BUFF_2.
    /// </summary>
    public DataTable.DataRecord GetStageBuffCfgRecFromPropertyType(eProperty prop)
    {
        int propertyTypeVal = (int)prop;
        if (propertyTypeVal == 0)
            propertyTypeVal = 5;

        string dbFieldName = string.Format("GUILD_DUNGEON_BUFF_{0}", propertyTypeVal);
        int dbRecID = (int)DataCenter.mGlobalConfig.GetData(dbFieldName, "VALUE");
        return DataCenter.mStageBuffConfig.GetRecord(dbRecID);
    }

    private void ShowPropertyInfo()
    {
        UIGrid grid = GetComponent<UIGrid>("property_grid");
        // Expects the grid to hold at least five rows. Row i stands for the property whose value
        // is i.
        grid.MaxCount = 5;
        List<Transform> list = grid.GetChildList();
        for (int i = 0; i < 5; ++i)
        {
            GameObject itemGO = list[i].gameObject;

            eProperty type = (eProperty)(i);

            string desc = string.Empty;
            string propertyTypeSpr = string.Empty;
            string propertySpr = UICommon.GetPropertySpriteName(type);
            DataTable.DataRecord stageBuffCfgRec = GetStageBuffCfgRecFromPropertyType(type);
            if (stageBuffCfgRec != null)
            {
                desc = (string)stageBuffCfgRec["SHOW_HINT"];
            }
            else
            {
                EditorLOG.logError(string.Format("Guild StageBuff type[{0}] NOT exists!!", type));
            }

            switch (type)
            {
                case eProperty.eNone:
                    propertyTypeSpr = "gh_fbxx10";
                    break;
                case eProperty.eFire:
                    propertyTypeSpr = "gh_fbxx2";
                    break;
                case eProperty.eIce:
                    propertyTypeSpr = "gh_fbxx4";
                    break;
                case eProperty.eDark:
                    propertyTypeSpr = "gh_fbxx8";
                    break;
                case eProperty.eLight:
                    propertyTypeSpr = "gh_fbxx6";
                    break;
            }

            // Each row has an unselected panel with the cost and an add button, and a selected
            // panel with a reduce button. Both buttons carry the property and the row so the
            // handlers can flip just that row.
            GameObject common_info = GameCommon.FindObject(itemGO, "common_info");

            GameCommon.SetUIText(common_info, "cost_count", mCostCount.ToString());
            GameCommon.SetUIText(common_info, "property_des", desc);
            GameCommon.SetUISpriteEx(common_info, "property_icon", propertyTypeSpr);

            GameCommon.GetButtonData(common_info, "guild_add_property_button").set("TYPE", (int)type);
            GameCommon.GetButtonData(common_info, "guild_add_property_button").set("PARENT", itemGO);

            GameObject select_info = GameCommon.FindObject(itemGO, "select_info");
            GameCommon.SetUIText(select_info, "property_des", desc);
            GameCommon.SetUISpriteEx(select_info, "property_icon", propertySpr);

            GameCommon.GetButtonData(select_info, "guild_reduce_property_button").set("TYPE", (int)type);
            GameCommon.GetButtonData(select_info, "guild_reduce_property_button").set("PARENT", itemGO);

            // Restores each row's panel from mSelectProperty, so a redraw keeps the current
            // choices.
            bool bSelect = mSelectProperty.Contains(type);
            common_info.SetActiveBetter(!bSelect);
            select_info.SetActiveBetter(bSelect);
        }
    }

    /// <summary>
    /// Shows exactly one of the row's two panels. A missing row object is ignored.
    /// </summary>
    private void VisibelSelectProperty(GameObject obj, bool bSelect)
    {
        if (obj == null)
        {
            return;
        }

        GameCommon.SetUIVisiable(obj, bSelect, "select_info");
        GameCommon.SetUIVisiable(obj, !bSelect, "common_info");
    }

    #endregion

    #region 点击

    /// <summary>
    /// Quick team-up needs the troop function to be open and the player to be in no troop already.
    /// It then uses the first team config entry whose TYPE_1 is 4.
    /// </summary>
    public void JoinTroopButton(NiceData data)
    {
        if (!OpenFunction.FunctionMessage(eFunctionIndex.eTroop))
        {
            return;
        }
        
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_IS_TEAM_MEMBER);
            return;
        }


        DataTable.DataRecord record = null;
        foreach (DataTable.DataRecord r in DataCenter.mTeamConfig.GetAllRecord().Values)
        {
            if ((int)r["TYPE_1"] == 4)
            {
                record = r;
                break;
            }
        }

        if (record == null)
        {
            return;
        }

        tWindow wnd = UI.GetWindow("CreateTroopWindow");
        if (wnd != null)
        {
            wnd.set("TEAM_RECORD", record);
            wnd.Open(true);
            // This window scales out and closes itself after the tween, and the guild window is
            // closed as well.
            PlayTweenScaleAnim(mWinPrefabName, false, null, Close);
            UI.CloseWindow("MyGuildWindow", true);
        }
    }

    /// <summary>
    /// Sends no cost or diamond data: only the stage index and a BUFF&lt;n&gt; flag of 1 for each
    /// chosen buff. For example, choosing values 0 and 2 sends BUFF5 and BUFF2.
    /// </summary>
    public void EnterStageButton(NiceData data)
    {
        int stageIndex = mStageInfo.mIndex;
        Logic.tEvent tempEvent = Net.StartEvent("CS_RequestEnterGuildStage");
        tempEvent.set("SCENE_INDEX", stageIndex);

        for (int i = 0; i < mSelectProperty.Count; ++i)
        {
            int type = (int)mSelectProperty[i];
            if (type == 0) //注意~data.GuildStageBuff表中0的buff是战力加成,服务器勿错加
                type = 5;
            tempEvent.set("BUFF" + type, 1);
        }

        tempEvent.Start();
    }

    public void AddPropertyButton(NiceData data)
    {
        int itemType = (int)data.get("TYPE");
        eProperty type = (eProperty)itemType;

        if (mSelectProperty.Contains(type))
        {
            return;
        }

        // The check covers the whole selection including the new buff. With a cost of 10 and two
        // buffs already chosen, 30 diamonds are needed. Nothing is deducted here.
        if (!UICommon.EnoughResource(RESOURCE_TYPE.RESOURCE_DIAMOND, 0, (mSelectProperty.Count+1)*mCostCount, true))
        {
            return;
        }

        mSelectProperty.Add(type);
        GameObject obj = data.getObject("PARENT") as GameObject;
        VisibelSelectProperty(obj, true);
    }

    public void ReducePropertyButton(NiceData data)
    {
        int itemType = (int)data.get("TYPE");
        eProperty type = (eProperty)itemType;

        // Removing a buff that is not chosen is ignored, so repeated clicks have no effect.
        if (!mSelectProperty.Contains(type))
        {
            return;
        }

        mSelectProperty.Remove(type);
        GameObject obj = data.getObject("PARENT") as GameObject;
        VisibelSelectProperty(obj, false);
    }

    #endregion
}
