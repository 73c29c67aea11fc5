/*
 * Upgrades a gem socketed in equipment by one level, paid for with gem forge points. Open passes
 * the gem id, which Refresh stores. SetGemInfoWhenLevelUp then draws the current gem, the
 * next-level preview, the cost and the button state. UpgratedOkButton checks the level cap and the
 * points, then sends CS_GemUpgrated with the equipment id and slot read from the window's own
 * data. On success the response updates the forge points and the equipment slot and calls
 * GemUpgratedSuccessResult, which either closes at max level or redraws with the new gem; on
 * failure GemUpgratedFailResult turns the button back on.
 */
using System;
using UnityEngine;

using DataTable;
using Logic;

/// <summary>
/// Response handler for an upgrade request, routing success and failure to the matching window
/// method.
/// </summary>
internal class CS_GemUpgrated : tNetEvent
{
    public override void _OnResp(tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE result =	(ERROR_CODE)(int)respEvent.get("RESULT");
        if (result == ERROR_CODE.ERROR_NONE)
        {
            // SURPLUS_POINT is the remainder UpgratedOkButton computed when sending, and it
            // replaces the stored forge points.
            int survivalPoint = (int)this.get("SURPLUS_POINT");
            CharacterGameData.Self.mRoleBaseData.mForgePoint = survivalPoint;

            var gemIndex = (int)this.get("GEM_ID");
            var record = DataCenter.mGemConfig.GetRecord(gemIndex);
            if (record == null)
            {
                LOG.logError("GemConfig DataRecord is null >>> " + gemIndex);
                return;
            }
            int gemType = (int)record["COLOR"];
            int gemLevel = (int)record["LEVEL"];

            var gemTable =  DataCenter.mGemConfig.GetAllRecord();
            // Finds the row with the same COLOR and the next LEVEL; if none exists, gemIndex keeps
            // the old id.
            foreach (var kvp in gemTable)
            {
                var gem = kvp.Value;
                if ((int)gem["COLOR"] == gemType && (int)gem["LEVEL"] == (gemLevel + 1))
                {
                    gemIndex = (int)gem["ID"];
                    break;
                }
            }

            var equipID = (int)this.get("EQUIP_DBID");
            EquipData equipData = CharacterGameData.Self.mRoleEquipData.GetEquipDataByID(equipID);
            if (equipData != null)
            {
                int slotIndex = (int)this.get("SLOT");
                // SLOT is 1-based, so slot 1 writes mGemIDlist[0].
                equipData.mGemIDlist[slotIndex-1] = gemIndex;

            }          
            // These values are set on the response so that GemUpgratedSuccessResult can move to
            // the new gem and check the cap.
            respEvent.set("GEM_ID", gemIndex);
            respEvent.set("TYPE", gemType);
            respEvent.set("UPGRATED_LEVEL", gemLevel + 1);
            UI.RunActive("GemUpgratedWindow", "GemUpgratedSuccessResult", respEvent);
        }
        else
        {
            // Runs before the message so the window re-enables its button whatever the error.
            UI.RunActive("GemUpgratedWindow", "GemUpgratedFailResult", respEvent);
            UI.ShowTopMessage(result);
        }
    }
}

public class GemUpgratedWindow : tWindow {

    private int mCurGemID = 0;
    public Action mUpgratedCallBack = null;

    public override void Init()
    {
        EventCenter.StaticRegister("Button_upgrated_ok_button", new WindowEventFactory(this, "UpgratedOkButton"));
        Net.Register("CS_GemUpgrated", new DefineFactory<CS_GemUpgrated>());
    }

    public override void Open(object param)
    {
        base.Open(param);
        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        Refresh(param);
    }

    public override bool Refresh(object param)
    {
        // param must be a boxed int gem id; Open passes its own param through.
        mCurGemID = (int)param;
        SetAllLabels();
        SetGemInfoWhenLevelUp();
        EffectiveUpgratedOkButton(true);
        return true;
    }

    public override void OnClose()
    {        
        mCurGemID = 0;
        mUpgratedCallBack = null;
    }

    void SetAllLabels()
    {
        SetText("forge_label", GameCommon.Translate("锻造值:"));

        SetAllLabels(GetSub("upgrated_ok_button"), GameCommon.Translate("升级"));
        UICommon.SetResSprite(mGameObjUI, "forge_point_icon", RESOURCE_TYPE.RESOURCE_GEM_FORGE_POINT, 0);
    }

    void SetGemInfoWhenLevelUp()
    {
        var record = DataCenter.mGemConfig.GetRecord(mCurGemID);
        if (record == null)
        {
            LOG.logError("GemConfig DataRecord is null >>> " + mCurGemID);
            return;
        }

        int upgrateForgePoint = (int)record["UPGRATE"];
        bool bSatisfy = CharacterGameData.Self.mRoleBaseData.mForgePoint >= upgrateForgePoint;
        // The cost is drawn in one colour when affordable and another when not, e.g. 80/120 takes
        // the unaffordable colour.
        string forgeColor = bSatisfy ? GameCommon.GetStrColorByRGB(255, 225, 20) : GameCommon.GetStrColorByRGB(240, 30, 50);
        SetText("forge_num", forgeColor + string.Format("{0}/{1}", (int)CharacterGameData.Self.mRoleBaseData.mForgePoint, upgrateForgePoint));

        var parentObj = GetSub("gem_info");
        SetGemInfo(parentObj, mCurGemID, record);

        int gemLevel = (int)record["LEVEL"];
        int gemType = (int)record["COLOR"];
        // Max level is the row count for the colour, so this holds only when a colour's levels are
        // 1..n with one row each.
        bool bMaxLevel = gemLevel == GetMaxGemLevel(gemType);

        parentObj = GetSub("preview_gem_info");
        if (!bMaxLevel)
        {
            int preLevel = gemLevel + 1;
            var previewRecord = GetGemRecord(gemType, preLevel);
            int previewGemIndex = (int)previewRecord["ID"];
            if (previewRecord != null)
            {
                SetGemInfo(parentObj, previewGemIndex, previewRecord);
            }
            else
            {
                LOG.logError("GemConfig DataRecord is null >>> " + previewGemIndex);
            } 
        }
        else
        {
            // At max level the preview shows the current gem again.
            SetGemInfo(parentObj, mCurGemID, record);
        }
        
        var upGradeGameObj = GetSub("upgrated_ok_button");
        // The button is drawn yellow only when the gem can still level up and the points cover the
        // cost, otherwise gray.
        var btnLabelOutlinecolor = !bMaxLevel && bSatisfy ? eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eGray;
        UICommon.SetButtonInfo(upGradeGameObj, btnLabelOutlinecolor);
    }

    void SetGemInfo(GameObject parentObj, int gemIndex, DataRecord gemRecord)
    {       
        int attributeType = (int)gemRecord["ATTR_TYPE"];
        int attributeNum = (int)gemRecord["ATTR_NUM"];

        string whiteColor = GameCommon.GetStrColorByRGB(200, 175, 220);
        string greenColor = GameCommon.GetStrColorByRGB(120, 240, 80);
        string attributeNumColor = string.Format("[-]{0}", greenColor, attributeNum);
        string attributeStr = whiteColor + UICommon.GetAttrTextByTypeAndNum(attributeType, attributeNum, attributeNumColor);

        UICommon.SetResSprite(parentObj, "gem_icon", RESOURCE_TYPE.RESOURCE_ITEM, gemIndex);
        UICommon.SetResFrameSprite(parentObj, "frame_icon", RESOURCE_TYPE.RESOURCE_ITEM, gemIndex);
        UICommon.SetResName(parentObj, "gem_name", RESOURCE_TYPE.RESOURCE_ITEM, gemIndex);
        GameCommon.SetUIText(parentObj, "gem_attribute", attributeStr);
    }

    /// <summary>
    /// Counts gem rows of the given COLOR, e.g. rows for levels 1 to 5 return 5.
    /// </summary>
    int GetMaxGemLevel(int gemType)
    {
        int gemLevelCount = 0;
        var gemRecords = DataCenter.mGemConfig.GetAllRecord();
        foreach (var record in gemRecords)
        {
            DataRecord gemRecord = record.Value;
            if (gemType == (int)gemRecord["COLOR"])
            {
                gemLevelCount++;
            }
        }
        return gemLevelCount;
    }

    /// <summary>
    /// There is no break, so the last matching row wins; null if nothing matches.
    /// </summary>
    DataRecord GetGemRecord(int type, int level)
    {
        DataRecord record = null;
        var gemTable = DataCenter.mGemConfig.GetAllRecord();
        foreach (var kvp in gemTable)
        {
            var gem = kvp.Value;
            if ((int)gem["LEVEL"] == level && (int)gem["COLOR"] == type)
            {
                record = gem;
            }
        }
        return record;
    }

    /// <summary>
    /// The callback runs even when the window is closed; the button and display are updated only
    /// while it is open.
    /// </summary>
    public void GemUpgratedSuccessResult(object param)
    {
        if (mUpgratedCallBack != null)
        {
            mUpgratedCallBack();
        }

        if (!IsOpen())
        {
            return;
        }
        EffectiveUpgratedOkButton(true);

        tEvent evt = param as tEvent;
        if (evt != null)
        {
            var gemID = (int)evt.get("GEM_ID");
            int gemType = (int)evt.get("TYPE");
            int gemLevel = (int)evt.get("UPGRATED_LEVEL");
            // Reaching the cap after this upgrade shows a message and closes, since nothing
            // further can be upgraded.
            bool bMaxLevel = gemLevel == GetMaxGemLevel(gemType);
            if (bMaxLevel)
            {
                UI.ShowTopMessage(GameCommon.Translate("宝石已达到最大等级"));
                Close();
                return;
            }
            mCurGemID = gemID;
            SetGemInfoWhenLevelUp();
        }
    }

    public void GemUpgratedFailResult(object param)
    {
        if (!IsOpen())
        {
            return;
        }
        EffectiveUpgratedOkButton(true);
    }

    void EffectiveUpgratedOkButton(bool bEffective)
    {
        GetComponent<UIButtonEvent>("upgrated_ok_button").enabled = bEffective;
    }

    /// <summary>
    /// Checks run in order: cap, then points, then the request is sent.
    /// </summary>
    public void UpgratedOkButton(NiceData data)
    {
        var record = DataCenter.mGemConfig.GetRecord(mCurGemID);
        if (record == null)
        {
            LOG.logError("GemConfig DataRecord is null >>> " + mCurGemID);
            return;
        }

        int gemLevel = (int)record["LEVEL"];
        int gemType = (int)record["COLOR"];
        bool bMaxLevel = gemLevel == GetMaxGemLevel(gemType);
        if (bMaxLevel)
        {
            UI.ShowTopMessage(GameCommon.Translate("宝石已达到最大等级"));
            return;
        }

        int upgrateForgePoint = (int)record["UPGRATE"];
        int ownForgePoint = CharacterGameData.Self.mRoleBaseData.mForgePoint;
        bool bSatisfy = ownForgePoint >= upgrateForgePoint;
        if (bSatisfy)
        {
            DataBuffer db = new DataBuffer(64);
            var evt = Net.StartEvent("CS_GemUpgrated");
            evt.set("GEM_ID", mCurGemID);
            evt.set("GEM_LIST", db);
            // EQUIP_ID and POS come from this window's data, and SLOT is 1-based as the response
            // handler expects.
            evt.set("EQUIP_DBID", (int)this.get("EQUIP_ID"));
            evt.set("SLOT", (int)this.get("POS"));     
            // e.g. 300 owned with a cost of 120 sends 180, which the response writes back as the
            // new total.
            evt.set("SURPLUS_POINT", ownForgePoint - upgrateForgePoint);
            evt.Start();

            // Stays disabled until GemUpgratedSuccessResult or GemUpgratedFailResult turns it back
            // on.
            EffectiveUpgratedOkButton(false);

            int effectID = (int)DataCenter.mGlobalConfig.GetData("UpgradeGem", "VALUE");
            Sound.PlayAudioInMainCamera(effectID, "_UpgradeGem");  
        }
        else
        { 
            UI.ShowTopMessage(GameCommon.Translate("请熔炼无用的宝石以获得更多锻造值"));
        }
    }
}
