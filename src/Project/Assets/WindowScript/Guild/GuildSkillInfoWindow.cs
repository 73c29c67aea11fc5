/*
 * Lists a guild's skills in a grid and shows the selected skill's details with an upgrade button.
 * On open it groups the guild skill config table by skill id and level, then asks RoleGuildData
 * for the guild's current skills and, in the callback, either builds one UI model per configured
 * skill or refreshes the existing ones. Selecting a grid item shows that model in the detail
 * panel. An upgrade goes through RoleGuildData, and on success only the upgraded skill is
 * re-rendered from its new config id. The cached skills, models and selection survive reopening
 * and are cleared only when the player's guild id changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;

public class GuildSkillInfoWindow : tWindow
{
    /// <summary>
    /// Index into mGuildSkillUIModels, which is also the grid child index and the M_ID stored on
    /// each item button.
    /// </summary>
    private int                                             mCurrentSelectedItemId = 0;
    /// <summary>
    /// Guild id seen at the last open; 0 means the window has not been opened yet, so the first
    /// open clears nothing.
    /// </summary>
    private int                                             mLastGuildId = 0;
    /// <summary>
    /// Current skill state keyed by skill id; mConfigID names a row of the guild skill config
    /// table.
    /// </summary>
    Dictionary<int, GuildSkillStruct>                       mGuildSkills = new Dictionary<int, GuildSkillStruct>();
    /// <summary>
    /// Skill id to level to config record, built from the whole config table.
    /// </summary>
    Dictionary<int, Dictionary<int, DataRecord>>            mGuildSkillCfg = new Dictionary<int, Dictionary<int, DataRecord>>();
    /// <summary>
    /// One model per skill in mGuildSkillCfg enumeration order, so a model's list index matches its
    /// grid child.
    /// </summary>
    List<GuildSkillUIModel>                                 mGuildSkillUIModels = new List<GuildSkillUIModel>();

    private GameObject                                      mSelectBgObj = null;

    public GuildSkillInfoWindow()
    {
    }

    /// <summary>
    /// Runs only while the map is empty, so it is built once per window instance. Each
    /// SKILL_ID/LEVEL pair must be unique, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    void _InitGuildSkillCfg()
    {
        if (mGuildSkillCfg.Count <= 0)
        {
            NiceTable table = DataCenter.mGuildSkillConfig;
            foreach (DataRecord record in table.GetAllRecord().Values)
            {
                int skillId = (int)record["SKILL_ID"];
                if (!mGuildSkillCfg.ContainsKey(skillId))
                {
                    mGuildSkillCfg.Add(skillId, new Dictionary<int, DataRecord>());
                }

                Dictionary<int, DataRecord> curSkillInfo = mGuildSkillCfg[skillId];
                int skillLevel = (int)record["LEVEL"];
                curSkillInfo.Add(skillLevel, record);
            }
        }
    }

    public override void Init()
    {
        // Each registration ties a button event name to the handler method of this window named in
        // the factory.
        EventCenter.StaticRegister("Button_guild_skill_back_button", new WindowEventFactory(this, "GuildSkillBackButton"));
        EventCenter.StaticRegister("Button_guild_skill_upgrate_button", new WindowEventFactory(this, "GuildSkillUpgrateButton"));
        EventCenter.StaticRegister("Button_guild_skill_button", new WindowEventFactory(this, "GuildSkillSelectButton"));
    }

    public override void OnOpen()
    {
        MyGuildWindow guildWindow = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
        if (null != guildWindow)
        {
            guildWindow.VisibleGuildSkillInfo(true);
        }
        SetAllLabels( GetSub("guild_skill_back_button"), GameCommon.Translate("返回"));
        mSelectBgObj = GetSub("select_info");

        // Switching guilds drops the cached skills, models and selection, so the next callback
        // rebuilds the grid instead of updating stale models.
        if (mLastGuildId > 0 && mLastGuildId != CharacterGameData.Self.mRoleGuildData.mID)
        {
            mGuildSkills.Clear();
            mGuildSkillUIModels.Clear();
            mCurrentSelectedItemId = 0;
        }
        mLastGuildId = CharacterGameData.Self.mRoleGuildData.mID;
        // The config map must exist before the Refresh callback binds or updates models.
        _InitGuildSkillCfg();
        ShowTotalCapitalCount();
        Refresh(null);
    }

    public override bool Refresh(object param)
    {
        // The callback can arrive after the window closed, hence the IsOpen check. The first
        // successful load builds the models; later loads pass -1, which fails the skillId > 0
        // filter, so every skill is updated.
        RoleGuildData.GetGuildSkills(mGuildSkills, delegate(ERROR_CODE error) 
        {
            if (!this.IsOpen())
            {
                return;
            }

            if (error != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(error);
                return;
            }

            if (mGuildSkillUIModels.Count <= 0)
            {
                _BindSkillsToUI();
            }
            else
            {
                _UpdateSkillUI(-1);
            }
        });
        // Returns at once; the grid is filled later in the callback.
        return base.Refresh(param);
    }

    public override void OnClose()
    {
        mSelectBgObj            = null;
    }

    /// <summary>
    /// An out-of-range index leaves the current selection untouched. The index is stored and
    /// details are shown even when the model has no bound grid item.
    /// </summary>
    void _SelectSkill(int skillItemIndx)
    {
        // 保护
        if (skillItemIndx < 0 || mGuildSkillUIModels.Count <= skillItemIndx)
        {
            return;
        }

        GameObject skillObj = mGuildSkillUIModels[skillItemIndx].mBoundUIObject;
        if (skillObj != null)
        {
            SetSelectBgPos(skillObj);
            ShowSelectInfo(mGuildSkillUIModels[skillItemIndx]);
        }
        mCurrentSelectedItemId = skillItemIndx;
        ShowSelectInfo(mGuildSkillUIModels[skillItemIndx]);
    }

    /// <summary>
    /// A skill missing from mGuildSkills gets level 0, with both current and next config set to its
    /// level 1 row. A learned skill at level 3 of 5 gets the level 3 row as current and the level 4
    /// row as next; at level 5, next equals current. The max level is the number of rows configured
    /// for the skill.
    /// </summary>
    void _BindSkillsToUI()
    {
        UIGrid grid = GetComponent<UIGrid>("guild_skill_grid");
        if (grid != null)
        {
            mGuildSkillUIModels.Clear();
            foreach (KeyValuePair<int, Dictionary<int, DataRecord>> kv in mGuildSkillCfg)
            {
                Dictionary<int, DataRecord> skillCfgs = kv.Value;
                if (skillCfgs.Count <= 0)
                {
                    continue;
                }
                int maxLevel            = skillCfgs.Count;
                int skillId             = kv.Key;
                int curSkillLevel       = 0;
                // Every configured skill needs a level 1 row, or this lookup throws.
                DataRecord curSkillCfg = skillCfgs[1];
                DataRecord nextSkillCfg = skillCfgs[1];
                if (mGuildSkills.ContainsKey(skillId))
                {
                    int cfgId = mGuildSkills[skillId].mConfigID;
                    curSkillCfg = DataCenter.mGuildSkillConfig.GetRecord(cfgId);
                    if (curSkillCfg != null)
                    {
                        curSkillLevel = (int)curSkillCfg["LEVEL"];
                        int nextLevel = curSkillLevel + 1;
                        if (skillCfgs.ContainsKey(nextLevel))
                        {
                            nextSkillCfg = skillCfgs[nextLevel];
                        }
                        else
                        {
                            nextSkillCfg = curSkillCfg;
                        }
                    }
                }

                GuildSkillUIModel data = new GuildSkillUIModel { mSkillId = skillId, mSkillCfg = curSkillCfg, mSkillLevel = curSkillLevel, mNextLevelSkillCfg = nextSkillCfg, mMaxSkillLevel = skillCfgs.Count };
                mGuildSkillUIModels.Add(data);
            }
            // The loop below indexes childs by model index, so the grid must hold at least one
            // child per model once MaxCount is set.
            grid.MaxCount   = mGuildSkillUIModels.Count;
            List<Transform> childs = grid.GetChildList();
            for (int i = 0; i < mGuildSkillUIModels.Count; ++i)
            {
                GameObject item = childs[i].gameObject;
                GuildSkillUIModel data = mGuildSkillUIModels[i];
                data.mBoundUIObject = item;
                ShowSingleSkillInfo(item, data);
                // M_ID is read back by GuildSkillSelectButton to find this model.
                GameCommon.GetButtonData(item, "guild_skill_button").set("M_ID", i);
            }
            UIScrollView sv = NGUITools.FindInParents<UIScrollView>(grid.gameObject);
            if (sv != null)
            {
                sv.ResetPosition();
            }
            // A fresh bind always selects the first skill.
            _SelectSkill(0);
        }
    }

    /// <summary>
    /// A positive skillId updates only that skill and stops at its first match; any other value
    /// updates all skills. Skills absent from mGuildSkills keep their old model data. Reselecting
    /// the stored index at the end redraws the detail panel.
    /// </summary>
    void _UpdateSkillUI(int skillId)
    {
        UIGrid grid     = GetComponent<UIGrid>("guild_skill_grid");
        if (grid != null)
        {
            for (int i = 0; i < mGuildSkillUIModels.Count; ++i)
            {
                GuildSkillUIModel data = mGuildSkillUIModels[i];
                if (skillId > 0 && data.mSkillId != skillId)
                {
                    continue;
                }
                if (!mGuildSkills.ContainsKey(data.mSkillId))
                {
                    continue;
                }
                int cfgId = mGuildSkills[data.mSkillId].mConfigID;
                DataRecord cfg = DataCenter.mGuildSkillConfig.GetRecord(cfgId);
                if (cfg != null)
                {
                    data.mSkillCfg = cfg;
                    data.mSkillLevel = (int)cfg["LEVEL"];
                    // Next defaults to current, so at the top level both point to the same row, as
                    // in _BindSkillsToUI.
                    data.mNextLevelSkillCfg = cfg;
                    int nextLevel = data.mSkillLevel + 1;
                    if (mGuildSkillCfg[data.mSkillId].ContainsKey(nextLevel))
                    {
                        data.mNextLevelSkillCfg = mGuildSkillCfg[data.mSkillId][nextLevel];
                    }
                    if (data.mBoundUIObject != null)
                    {
                        ShowSingleSkillInfo(data.mBoundUIObject, data);
                    }
                }
                if (skillId > 0)
                {
                    break;
                }
            }
            UIScrollView sv = NGUITools.FindInParents<UIScrollView>(grid.gameObject);
            if (sv != null)
            {
                sv.ResetPosition();
            }
            _SelectSkill(mCurrentSelectedItemId);
        }
    }

    /// <summary>
    /// For a level 0 skill the name, icon and attribute come from the level 1 row, while the level
    /// text reads for example "0/5".
    /// </summary>
    void ShowSingleSkillInfo(GameObject obj, GuildSkillUIModel data)
    {
        string name = (string)data.mSkillCfg["NAME"];
        GameCommon.SetUIText(obj, "name", name);

        string level = string.Format("{0}/{1}", data.mSkillLevel, data.mMaxSkillLevel);
        GameCommon.SetUIText(obj, "level", level);

        string iconAtlas = (string)data.mSkillCfg["ATLAS"];
        string icon = (string)data.mSkillCfg["ICON"];
        GameCommon.SetUISprite(obj, "icon", iconAtlas, icon);

        int iAttrType = (int)data.mSkillCfg["ATTR_TYPE"];
        int iAttrValue = (int)data.mSkillCfg["ATTR_VALUE"];
        string attribute = UICommon.GetAttrTextByTypeAndNum(iAttrType, iAttrValue);
        GameCommon.SetUIText(obj, "attribute", attribute);
    }

    private void SetSelectBgPos(GameObject curSkillObj)
    {
        if (mSelectBgObj == null || curSkillObj == null)
        {
            return;
        }

        mSelectBgObj.SetActiveBetter(true);
        mSelectBgObj.transform.position = curSkillObj.transform.position;
    }

    /// <summary>
    /// Fills the detail panel from the model.
    /// </summary>
    void ShowSelectInfo(GuildSkillUIModel data)
    {
        GameObject obj = GetSub("detail_info");
        string iconAtlas = (string)data.mSkillCfg["ATLAS"];
        string icon = (string)data.mSkillCfg["ICON"];
        GameCommon.SetUISprite(obj, "icon", iconAtlas, icon);

        string skillName = (string)data.mSkillCfg["NAME"];
        string level = string.Format(" ({0}/{1})", data.mSkillLevel, data.mMaxSkillLevel);
        GameCommon.SetUIText(obj, "skill_name_des", skillName + level);

        int iAttrType = (int)data.mSkillCfg["ATTR_TYPE"];
        int iAttrValue = (int)data.mSkillCfg["ATTR_VALUE"];
        string attribute = UICommon.GetAttrTextByTypeAndNum(iAttrType, iAttrValue);
        GameCommon.SetUIText(obj, "detail_des", attribute);

        // For example, level 5 of 5 shows only level_max and hides the cost, next-level attribute
        // and upgrade button.
        bool bIsMax = data.mSkillLevel >= data.mMaxSkillLevel;
        GameCommon.SetUIVisiable(obj, bIsMax, "level_max");
        GameCommon.SetUIVisiable(obj, !bIsMax, "level", "after_attr", "cost_num", "guild_skill_upgrate_button");

        GameCommon.SetUIText(obj, "now_attr", iAttrValue.ToString());
        string warningStr = string.Empty;
        if (!bIsMax && data.mNextLevelSkillCfg != null)
        {
            GameCommon.SetUIText(obj, "now_level", data.mSkillLevel.ToString());
            GameCommon.SetUIText(obj, "after_level", (data.mSkillLevel + 1).ToString());
            GameCommon.SetUIText(obj, "after_attr", (string)data.mNextLevelSkillCfg["ATTR_VALUE"]);

            int iReqGuildLevel = (int)data.mNextLevelSkillCfg["GUILD_LEVEL"];
            int iReqCost = (int)data.mNextLevelSkillCfg["UPGRATE_COST"];
            // The guild level requirement is checked before the capital cost, so only the first
            // unmet requirement is shown as the warning.
            if (CharacterGameData.Self.mRoleGuildData.mLevel < iReqGuildLevel)
            {
                warningStr = string.Format(GameCommon.Translate("需要公会{0}级"), iReqGuildLevel);
            }
            else if (CharacterGameData.Self.mRoleGuildData.mCapitalCount < iReqCost)
            {
                warningStr = GameCommon.Translate("公会资金不足");
            }

            GameCommon.SetUIText(obj, "cost_num", iReqCost.ToString());
            GameObject upgrateButton = GameCommon.FindObject(obj, "guild_skill_upgrate_button");
            eButtonLabelOutlineColor eColor = eButtonLabelOutlineColor.eYellow;
            if (!string.IsNullOrEmpty(warningStr))
            {
                eColor = eButtonLabelOutlineColor.eGray;
            }
            else
            {
                // GuildSkillUpgrateButton reads this DATA entry. It is set only when no warning
                // applies.
                GameCommon.GetButtonData(upgrateButton).set("DATA", data);
            }

            // The last argument passes whether the upgrade is currently allowed.
            UICommon.SetButtonInfo(upgrateButton, eColor, string.IsNullOrEmpty(warningStr));
        }

        GameCommon.SetUIText(obj, "warning_des", warningStr);
    }

    void ShowTotalCapitalCount()
    {
        SetText("total_count", CharacterGameData.Self.mRoleGuildData.mCapitalCount.ToString());
    }
 
    /// <summary>
    /// Applies a confirmed upgrade locally. An unknown skill triggers a full reload through Refresh
    /// instead. Writing the entry back keeps the dictionary current even if GuildSkillStruct is a
    /// value type.
    /// </summary>
    void UpgrateSuccess(int skillID, int skillCfgID)
    {
        if (!mGuildSkills.ContainsKey(skillID))
        {
            Refresh(null);
            return;
        }

        GuildSkillStruct skillStruct = mGuildSkills[skillID];
        skillStruct.mConfigID = skillCfgID;
        mGuildSkills[skillID] = skillStruct;

        _UpdateSkillUI(skillID);
    }

    /// <summary>
    /// This window closes only if MyGuildFunctionInfoWindow was opened. The guild window's skill
    /// info section is then hidden again.
    /// </summary>
    public void GuildSkillBackButton(NiceData data)
    {
        tWindow window = UI.OpenWindow("MyGuildFunctionInfoWindow");
        if (window != null)
        {
            Close();
            MyGuildWindow guildWindow = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
            if (null != guildWindow)
            {
                guildWindow.VisibleGuildSkillInfo(false);
            }
        }
    }
  
    public void GuildSkillUpgrateButton(NiceData data)
    {
        // DATA is the model stored by ShowSelectInfo; without it the click does nothing.
        GuildSkillUIModel curData = data.getObject("DATA") as GuildSkillUIModel;
        if (null == curData)
        {
            return;
        }

        // The skill id is read from the config row. For a level 0 skill this is the level 1 row,
        // which has the same SKILL_ID.
        int skillId             = (int)curData.mSkillCfg["SKILL_ID"];
        RoleGuildData.RequestGuildSkillUpgrade(skillId, delegate(ERROR_CODE error, tEvent respEvt)
        {
            if (error != ERROR_CODE.ERROR_NONE)
            {
                UI.ShowTopMessage(error);
                return;
            }

            // Errors are shown even after the window has closed, but a success is ignored once it
            // is closed.
            if (!this.IsOpen())
            {
                return;
            }
            ShowTotalCapitalCount();

            // The response carries the config id of the skill's new level, which replaces the
            // stored mConfigID.
            int curSkillCfgId               = (int)respEvt["CONFIG_ID"];
            UpgrateSuccess(skillId, curSkillCfgId);
        });
    }

    public void GuildSkillSelectButton(NiceData data)
    {
        // M_ID is the model index set when the grid was bound.
        int curSkillItemId = (int)data["M_ID"];
        _SelectSkill(curSkillItemId);
    }

    /// <summary>
    /// Per-skill view data. mSkillCfg and mNextLevelSkillCfg are config rows, and mBoundUIObject is
    /// the grid item that shows the skill.
    /// </summary>
    private class GuildSkillUIModel
    {
        public int                      mSkillId;
        public DataRecord               mSkillCfg;
        public int                      mSkillLevel;
        public DataRecord               mNextLevelSkillCfg;
        public int                      mMaxSkillLevel;
        public GameObject               mBoundUIObject;
    }
}
