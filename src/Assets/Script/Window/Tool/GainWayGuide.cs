/*
 * Shows a floating guide that lists where a resource can be obtained: stages, windows to jump to,
 * and a plain text note. ShowGainWayGuide finds the gain-way record for the resource, takes a
 * pooled or newly created guide object for the requested slot, places it next to a target object,
 * fills its grid and sizes its scroll panel and widgets. msObjDic keeps one guide object per slot
 * and is pruned of destroyed objects before use. msGuideAction holds the callback of the latest
 * shown guide. The button event reads it when a row is clicked and again when the opened window
 * closes.
 */
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;
using System;

public class GainWayGuideData
{
    public int mStageIndex;
    public int mGotoWindowIndex;
    public string mDes = string.Empty;
}

public static class GainWayGuide
{
    static Dictionary<eGainWayGiudeIndex, GameObject> msObjDic = new Dictionary<eGainWayGiudeIndex,GameObject>();
    public static Action<bool> msGuideAction = null;
    /// <summary>
    /// Drops entries whose object has been destroyed, since a destroyed Unity object compares equal
    /// to null. Keys are gathered first because removing from a dictionary while enumerating it
    /// throws.
    /// </summary>
    static void CheckGainObj()
    {
        List<eGainWayGiudeIndex> tRemoveList = new List<eGainWayGiudeIndex>();
        foreach (KeyValuePair<eGainWayGiudeIndex, GameObject> pair in msObjDic)
        {
            if (pair.Value == null)
                tRemoveList.Add(pair.Key);
        }

        foreach (eGainWayGiudeIndex eIndex in tRemoveList)
        {
            msObjDic.Remove(eIndex);
        }
    }

    /// <summary>
    /// Returns the slot's existing object if it has one. Otherwise it takes over an inactive guide
    /// held by another slot, or creates one from the prefab. Removal inside the loop is safe only
    /// because of the break right after it.
    /// </summary>
    static GameObject GetGainObj(eGainWayGiudeIndex eType)
    {
        CheckGainObj();
        GameObject tObj = null;
        if (!msObjDic.TryGetValue(eType,out tObj))
        {
            foreach (KeyValuePair<eGainWayGiudeIndex, GameObject> pair in msObjDic)
            {
                if (pair.Value.activeSelf == false || pair.Value.activeInHierarchy == false)
                {
                    tObj = pair.Value;
                    msObjDic.Remove(pair.Key);
                    break;
                }
            }

            if (tObj == null)
            {
                string strPrefabName = CommonParam.strUIPrefabsPath + "gain_way_guide";
                tObj = GameCommon.CreateObject(strPrefabName);
                if (tObj == null)
                {
                    LOG.logError("CreateObjcet is null >>> " + strPrefabName);
                }
            }
            else
            {
                // A taken-over object may be active itself but sit under an inactive parent; force
                // it inactive so the caller's activation starts from a known state.
                tObj.SetActiveBetter(false);
            }

            if (tObj != null)
            {
                msObjDic.Add(eType, tObj);
            }

        }
        return tObj;
    }

    /// <summary>
    /// Equipment and items look up their access id by resIndex; equipment needs resIndex above
    /// zero. Any other type, including equipment with resIndex zero, uses the resource type value
    /// itself as the key into the resource config. An access id of zero or less yields null.
    /// </summary>
    public static DataRecord GetGainWayRecord(int resType, int resIndex)
    {
        DataRecord record = null;
        int nAccessID = 0;
        RESOURCE_TYPE eRes = (RESOURCE_TYPE)resType;
        if (eRes == RESOURCE_TYPE.RESOURCE_EQUIP && resIndex > 0)
		{
			nAccessID = (int)DataCenter.mEquipConfig.GetData(resIndex, "ACCESS_ID");
		}
		else if (eRes == RESOURCE_TYPE.RESOURCE_ITEM)
		{   
			nAccessID = (int)DataCenter.mItemConfig.GetData(resIndex, "ACCESS_ID");
		}
		else
		{
            nAccessID = (int)DataCenter.mResourceConfig.GetData((int)eRes,"ACCESS_ID");
		}
        if (nAccessID > 0)
        {
            record = DataCenter.mGainWayConfig.GetRecord(nAccessID);
        }
        return record;
    }

    /// <summary>
    /// Only hides or shows a guide already held for this slot; nothing is created.
    /// </summary>
    static void VisibleGainWayGuide(eGainWayGiudeIndex eType,bool bVisible)
    {
        CheckGainObj();
        if (msObjDic.ContainsKey(eType))
        {
            msObjDic[eType].SetActiveBetter(bVisible);
        }
    }

    /// <summary>
    /// Passing visible as false only hides the slot's guide. Every failed lookup also hides it and
    /// returns false; true means the guide is now shown. On the show path obj and parentObj must be
    /// non-null, and parentObj must have a UIPanel among its parents.
    /// </summary>
    public static bool ShowGainWayGuide(eGainWayGiudeIndex eType, int resType = 0, int resIndex = 0, bool visible = false, GameObject obj = null, GameObject parentObj = null, Action<bool> action = null)
    {
        if (visible == false)
        {
            VisibleGainWayGuide(eType,visible);
            return false;
        }
        DataRecord dataRecord = GetGainWayRecord(resType, resIndex);
        visible = (dataRecord != null);
        if (visible == false)
        {
            VisibleGainWayGuide(eType, visible);
            return false;
        }
       

        DataRecord guideRecord = DataCenter.mGainWayGuideConfig.GetRecord((int)eType);
        visible = (guideRecord != null);
        if (visible == false)
        {
            VisibleGainWayGuide(eType, visible);
            return false;
        }
        
        GameObject tGainObj = GetGainObj(eType);
        if (tGainObj == null)
            return false;

        // Replaces any earlier callback; the button event invokes whichever action is stored when
        // it runs.
        msGuideAction = action;
        tGainObj.SetActiveBetter(true);
        tGainObj.transform.parent = parentObj.transform;
        tGainObj.transform.localScale = Vector3.one;
        tGainObj.transform.localRotation = Quaternion.identity;
        // The world position is copied from the target, then the configured offset is added in the
        // new parent's local space.
        tGainObj.transform.position = obj.transform.position;
        int nOffsetX = (int)guideRecord["OFFSET_X"];
        int nOffsetY = (int)guideRecord["OFFSET_Y"];
        tGainObj.transform.localPosition += new Vector3(nOffsetX, nOffsetY,0);

        UIGrid grid = GameCommon.FindComponent<UIGrid>(tGainObj, "grid");
        grid.hideInactive = true;

        ShowGainWayDetail(grid, dataRecord);

        UIPanel parentPanel = NGUITools.FindInParents<UIPanel>(parentObj);

        UIPanel scrollPanel = GameCommon.FindComponent<UIPanel>(tGainObj, "scroll_view");
        UIScrollView scrollView = scrollPanel.transform.GetComponent<UIScrollView>();
        scrollView.transform.localPosition = Vector3.zero;
        scrollPanel.depth = parentPanel.depth + 1;
        scrollPanel.sortingOrder = parentPanel.sortingOrder + 1;

        // Content height is capped at 190 and the clip is shifted to keep short lists centred.
        // With 3 rows of height 40 the height is min(190, 130), so 130, and the offset is (190 -
        // 130) * 0.5 = 30. With 5 such rows it is min(190, 210), so 190, and the offset is 0.
        int nContentMaxH = 190;
        Vector4 ClipRegion = scrollPanel.baseClipRegion;
        int nContentH = Mathf.Min(nContentMaxH, (int)(grid.MaxCount * grid.cellHeight) + 10);
        float fClipOffsetY = (nContentMaxH - nContentH) * 0.5f;
        scrollPanel.SetRect(ClipRegion.x, ClipRegion.y, ClipRegion.z, nContentH);
        scrollPanel.clipOffset = new Vector2(0,fClipOffsetY);

        // Inactive children are counted too, so the background and arrow end up above every widget
        // under the parent, the arrow one step above the background.
        int depthMax = 0;
        UIWidget[] widgetArray = parentObj.GetComponentsInChildren<UIWidget>(true);
        foreach (UIWidget var in widgetArray)
        {
            depthMax = Mathf.Max(depthMax, var.depth);
        }
        UISprite background = GameCommon.FindComponent<UISprite>(tGainObj, "background");
        if (background != null)
        {
            background.height = nContentH + 12;
            background.depth = depthMax + 1;
        }

        UISprite arrow = GameCommon.FindComponent<UISprite>(tGainObj, "arrow_icon");
        if (arrow != null)
        {
            arrow.depth = depthMax + 2;
            int nArrowAngle = (int)guideRecord["ARROW_ANGLE"];
            int nArrowX = (int)guideRecord["ARROW_X"];
            int nArrowY = (int)guideRecord["ARROW_Y"];
            arrow.transform.localEulerAngles = new Vector3(0, 0, nArrowAngle);
            arrow.transform.localPosition = new Vector3(nArrowX, nArrowY);
        }
        return true;
    }

    /// <summary>
    /// Rows are built in a fixed order: stages from SCENE_1 to SCENE_9, then windows from
    /// GOTO_WINDOW_INDEX_1 to _9, then the DES text. Only these nine numbered columns are read.
    /// </summary>
    static void ShowGainWayDetail(UIGrid grid, DataRecord gainWayRecord)
    {
        if (grid == null || gainWayRecord == null)
            return;

        List<GainWayGuideData> mGuideList = new List<GainWayGuideData>();
        for (int i = 1; i < 10; i++)
        {
            int nSceneIndex = (int)gainWayRecord["SCENE_" + i.ToString()];
            if (nSceneIndex <= 0)
                continue;
            StageData stageData = CharacterGameData.Self.mRoleStageData.GetDataByIndex(nSceneIndex);
            if (stageData == null)
            {
                LOG.logError("StageData is null >>> " + nSceneIndex);
                continue;
            }

            // A missing scene or string record only logs an error; the row is still added with an
            // empty name.
            string strName = string.Empty;
            DataRecord dataRecord = DataCenter.mSceneConfig.GetRecord(nSceneIndex);
            if (dataRecord != null)
            {
                int nameIndex = (int)dataRecord["NAME_INDEX"];
                DataRecord nameRecord = DataCenter.mStringList.GetRecord(nameIndex);
                if (nameRecord == null)
                {
                    LOG.logError("StringList DataRecord is null >>>" + nameIndex);
                }
                else
                {
                    strName = (string)DataCenter.mStringList.GetData(nameIndex, "DESCRIBE");
                }
               
            }
            else
            {
                LOG.logError("SceneConfig DataRecord is null >>>" + nSceneIndex);
            }

            int chapter = stageData.GetShowChapter();
            eStageType eStageType = stageData.GetStageType();
            if (eStageType == eStageType.eElite || eStageType == eStageType.eHero)
            {
                strName += string.Format(" ({0})", UICommon.GetStageTypeName(eStageType));
            }
            // For example, chapter 3, stage order 5 and name "Forest" give "3-5 Forest". Elite and
            // hero stages add the type name in brackets.
            string strDes = string.Format("{0}-{1} {2}", chapter, stageData.mStageOrder, strName);

            GainWayGuideData guideData = new GainWayGuideData
            {
                mStageIndex = nSceneIndex,
                mDes = strDes
            };
            mGuideList.Add(guideData);
        }

        for (int i = 1; i < 10; i++)
        {
            GainWayGuideData windowData = new GainWayGuideData();
            windowData.mGotoWindowIndex = (int)gainWayRecord["GOTO_WINDOW_INDEX_" + i.ToString()];
            windowData.mDes = (string)gainWayRecord["WINDOW_DES_" + i.ToString()];
            // Window rows with an index of zero or less are skipped, even if they have a
            // description.
            if (windowData.mGotoWindowIndex > 0)
            {
                mGuideList.Add(windowData);
            }
        }

        string strTextDes = (string)gainWayRecord["DES"];
        if (!string.IsNullOrEmpty(strTextDes))
        {
            // The text row has neither a stage nor a window index, so clicking it does no
            // navigation.
            GainWayGuideData textData = new GainWayGuideData
            {
                mDes = strTextDes,
            };
            mGuideList.Add(textData);
        }


        int NumElement = mGuideList.Count;
        // Setting MaxCount comes before reading the children, because the loop expects the grid to
        // hold at least that many rows.
        grid.MaxCount = NumElement;
        List<Transform> childList = grid.GetChildList();
        for (int e = 0; e < NumElement; ++e)
        {
            GameObject itemObj = childList[e].gameObject;

            GainWayGuideData guideData = mGuideList[e];

            GameCommon.SetUIText(itemObj, "des", guideData.mDes);

            NiceData buttonData = GameCommon.GetButtonData(itemObj, "gain_way_guide_button");
            // The row's data is stored on its button, and Button_gain_way_guide_button reads it
            // back when clicked.
            buttonData.set("GUIDE_DATA", guideData);
        }

    }

}

/// <summary>
/// Handles a click on a guide row. It opens the stage info window or the configured window, and
/// tells msGuideAction false when it navigates and true when that window closes. It returns false
/// when nothing could be opened.
/// </summary>
class Button_gain_way_guide_button : CEvent
{
    public override bool _DoEvent()
    {
        GainWayGuideData guideData = getObject("GUIDE_DATA") as GainWayGuideData;
        if (guideData == null)
            return false;

        bool bClick = false;
        if (guideData.mStageIndex > 0)
        {
            StageData stageData = CharacterGameData.Self.mRoleStageData.GetDataByIndex(guideData.mStageIndex);
            if (stageData == null)
            {
                LOG.logError("StageData is null >>> " + guideData.mStageIndex);
                return false;
            }
            eStageType stageType = stageData.GetStageType();
            if (stageType == eStageType.eElite)
            {
                // Elite and hero stages also require their feature to be open; FunctionMessage
                // returning false stops the click.
                if (OpenFunction.FunctionMessage(eFunctionIndex.eStageElite) == false)
                    return false;
            }
            else if (stageType == eStageType.eHero)
            {
                if (OpenFunction.FunctionMessage(eFunctionIndex.eStageHero) == false)
                    return false;
            }
            if (stageData.mbUnlock == false)
            {
                UI.ShowTopMessage(GameCommon.Translate("关卡未解锁"));
                return false;
            }
            if (stageData.HaveEnoughLevel() == false)
            {
                UI.ShowTopMessage(ERROR_CODE.ERROR_LOW_LEVEL);
                return false;
            }

            // The stage window is only reused if it already exists. If it does not, nothing opens,
            // yet the click still returns true without calling the action.
            StageInfoWindow stageWin = UI.GetWindow("StageInfoWindow") as StageInfoWindow;
            if (stageWin != null)
            {
                stageWin.set("TARGET_STAGE", stageData.mIndex);
                // The callback reads msGuideAction when the window closes, so it calls the action
                // of whichever guide was shown last.
                stageWin.mClickCloseCallBack = () =>
                {
                    if (GainWayGuide.msGuideAction != null)
                    {
                        GainWayGuide.msGuideAction(true);
                    }
                };
                stageWin.Open(true);
                bClick = true;
            }
        }
        else if (guideData.mGotoWindowIndex > 0)
        {
            tWindow tWin = UICommon.GotoWindow(guideData.mGotoWindowIndex);
            if (tWin == null)
                return false;
            tWin.mClickCloseCallBack = () =>
            {
                if (GainWayGuide.msGuideAction != null)
                {
                    GainWayGuide.msGuideAction(true);
                }
            };
            bClick = true;
        }
        // Called with false right after navigating. The close callbacks above later call it with
        // true.
        if (bClick)
        {
            if (GainWayGuide.msGuideAction != null)
            {
                GainWayGuide.msGuideAction(false);
            }
        }
        return true;
    }
}
