/*
 * Builds a lazily filled static table of side-story stages, grouping scene IDs by
 * ACTIVITY_SMALL_ID into slots ordered by STAGE_ORDER, and uses it at settlement. Winning any
 * stage except the group's last listed one opens the next-stage window after a delay. A loss, or a
 * win on the last stage, goes to the normal settlement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;

public class WaiZhuanScene : StageScene
{
    public WaiZhuanScene()
    {
    }

    private const int MAX_BIOGRAPHY_SCENES = 5;     // 攻略最多只能5关
    /// <summary>
    /// Built by the first Config_GetBiographyScenes call. It stays non-null afterwards, so it is
    /// never rebuilt, even when it came out empty.
    /// </summary>
    static Dictionary<int, List<int>> msBiographyScenes = null;

    //-------------------------------------------------------------
    // 初始化外传副本的攻略数据
    static void Config_InitBiographyScenes()
    {
        if (msBiographyScenes == null)
            msBiographyScenes = new Dictionary<int, List<int>>();
        msBiographyScenes.Clear();

        int wzActivityID = DailyActivity.GetActivityIdFromActivityType(ACTIVITY_TYPE.WAIZHUAN);
        // With no side-story activity ID, the table is left empty.
        if (wzActivityID <= 0)
            return;
        foreach (var scenePair in DataCenter.mSceneConfig.GetAllRecord())
        {
            DataRecord sceneRecord = scenePair.Value;
            if (sceneRecord == null)
                continue;

            int actID = sceneRecord["ACTIVITY_ID"];
            if (actID != wzActivityID)
                continue;

            int rolePairID = sceneRecord["ACTIVITY_SMALL_ID"];
            int sceneOrder = sceneRecord["STAGE_ORDER"];

            if (!msBiographyScenes.ContainsKey(rolePairID))
            {
                // Each new group starts with five zero slots, so stages can be placed by order.
                List<int> sceneIDs = new List<int>(MAX_BIOGRAPHY_SCENES);
                for (int i = 0; i < MAX_BIOGRAPHY_SCENES; ++i)
                    sceneIDs.Add(0);
                msBiographyScenes.Add(rolePairID, sceneIDs);
            }

            List<int> bioSceneIDs = msBiographyScenes[rolePairID];
            // Orders 1 to 5 map to slots 0 to 4; larger orders wrap, so order 6 overwrites slot 0,
            // and order 0 lands in slot 1.
            bioSceneIDs[(Math.Abs(sceneOrder - 1) % MAX_BIOGRAPHY_SCENES)] = sceneRecord["ID"];
        }


        // 调整最大只有自己的那些
        foreach (List<int> bioSceneIDs in msBiographyScenes.Values)
        {
            // Drops trailing empty slots but keeps gaps inside the list: [a, b, 0, 0, 0] becomes
            // [a, b], and [a, 0, c, 0, 0] becomes [a, 0, c].
            for (int i = bioSceneIDs.Count - 1; i >= 0; --i)
            {
                if (bioSceneIDs[i] > 0)
                {
                    break;
                }
                else
                {
                    bioSceneIDs.RemoveAt(i);
                }
            }
        }
    }

    //-------------------------------------------------------------
    public static List<int> Config_GetBiographyScenes(int biographyId)
    {
        if (msBiographyScenes == null)
        {
            Config_InitBiographyScenes();
        }

        if (msBiographyScenes.ContainsKey(biographyId))
        {
            // Returns the cached list itself, so a caller that changes it changes the table.
            return msBiographyScenes[biographyId];
        }

        return null;
    }

    // 有些外传关卡通关后要显示下一个关卡按钮
    public override void WaitOpenSettlementWindow(object obj)
    {
        if (mConfig == null || !CheckIsInSameStage(mConfigID))
            return;

        Character.Self.StartAINode("Node_DefaultAINode");

        UI.CloseWindow("GoDirWindow", true);

        int biographyId = mConfig["ACTIVITY_SMALL_ID"];
        bool isLastBiographyScene = false;

        List<int> bioScenes = Config_GetBiographyScenes(biographyId);
        if (bioScenes == null || bioScenes.Count == 0)
        {
            EditorLOG.logError("WaiZhuanScenes: no biography Inited!!");
        }
        else
        {
			// 只要有序多次就OK,company可能不是连续的
            {
				// The current stage counts as last when its ID equals the final entry of the
				// trimmed list.
				if( (int)mConfig["ID"] == bioScenes[bioScenes.Count - 1] )
				{
                    isLastBiographyScene = true;	
				}
            }
        }

        Logic.tEvent evt = obj as Logic.tEvent;
        bool isWin = evt["IS_WIN"];

        if ( isLastBiographyScene || !isWin)
        {
            base.WaitOpenSettlementWindow(obj);
        }
        else
        {
            WaiZhuanSettlementNextWindow win = UI.GetWindow("WaiZhuanSettlementNextWindow") as WaiZhuanSettlementNextWindow;

            if (win != null)
            {
                // Passes 3f as the delay; on this path the base settlement does not run.
                MainStart.Instance.WaitActionInUnScaledTime(() =>
                {
                    win.Open(null);
                }, 3f);
            }
        }
    }
};
