/*
 * Settlement window shown after a stage of a biography activity is cleared. It offers a button
 * that starts the next scene's battle. On open it scales the background, places the top effect,
 * picks a full-body texture by the player's occupation, and labels the biography name with the
 * current and next stages. The two navigation buttons are disabled for a troop member who is not
 * the leader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;

public class WaiZhuanSettlementNextWindow : tWindow
{
    /// <summary>
    /// Reused across clicks. Btn_NextScene overwrites the same two keys each time before starting
    /// the battle.
    /// </summary>
    NiceData mViewData = new ExNiceData();

    public override void Init()
    {
        EventCenter.StaticRegister("Button_waizhuan_settlement_next_scene_button", new WindowEventFactory(this, "Btn_NextScene"));
    }

    public override void OnOpen()
    {
        base.OnOpen();

        GameCommon.SelfAdaptiveScale(GetSub("background_texture"));

        AdjustTopEffectPosition();

        SetWholeBodyTexture();

        InitLable();

        // True only when in a troop and not its leader. In that case both buttons are disabled and
        // the choice is left to the leader.
        bool hasLeader = CharacterGameData.Self.mRoleTroopData.HaveTroop() && !CharacterGameData.Self.mRoleTroopData.mbIsLeader;
        EnableButton(!hasLeader);
    }

    public void EnableButton(bool isEnable)
    {
        GameObject gonext = GetSub("waizhuan_settlement_next_return_town_button");
        if (gonext != null)
        {
            ButtonHelper bh = gonext.GetComponent<ButtonHelper>();
            if (bh != null)
            {
                bh.Enable(isEnable);
            }
        }
        gonext = GetSub("waizhuan_settlement_next_scene_button");
        if (gonext != null)
        {
            ButtonHelper bh = gonext.GetComponent<ButtonHelper>();
            if (bh != null)
            {
                bh.Enable(isEnable);
            }
        }
    }

    private void AdjustTopEffectPosition()
    {
        GameObject topEffect = GetSub("top_effect_info");
        if (topEffect == null)
        {
            return;
        }
        UIRoot root = MainStart.msUIRoot;
        // When the UI root's active height differs from its manual height, the top effect is
        // shifted down by 30. Otherwise it sits at the origin.
        if (root.activeHeight != root.manualHeight)
        {
            topEffect.transform.localPosition = new Vector3(0f, -30f, 0f);
        }
        else
        {
            topEffect.transform.localPosition = Vector3.zero;
        }
    }

    private void SetWholeBodyTexture()
    {
        string mTextureName = "js3_6";
        // An occupation value of 1 selects the other texture name, and every other value keeps the
        // default.
        if (CharacterGameData.Self.mRoleBaseData.mOccupation == 1)
        {
            mTextureName = "js3_5";
        }

        string textureName = "Resources/UI/Texture/Settlement/" + mTextureName;
        Texture mWholeBodyTexture = GameCommon.LoadTexture(textureName, LOAD_MODE.RESOURCE);
        UITexture wholeBodyTexture = GetComponent<UITexture>("whole_body_texture");
        if (wholeBodyTexture != null)
        {
            wholeBodyTexture.mainTexture = mWholeBodyTexture;
            wholeBodyTexture.MakePixelPerfect();
        }
    }

    private void InitLable()
    {
        string name = string.Empty;
        string nextStage = string.Empty;

        int activeId = (int)GameScene.Self.mConfig["ACTIVITY_SMALL_ID"];
        // The biography id is the activity small id with its last digit dropped, for example 123 /
        // 10 = 12.
        int biographyId = activeId / 10;
        foreach (DataRecord record in DataCenter.mWaiZhuanConfig.GetAllRecord().Values)
        {
            if ((int)record["BIOGRAPHY_ID"] == biographyId)
            {
                name = record["NAME"];
                break;
            }
        }

        int currentFloorIndex = 0;
        int currentSceneId = GameScene.Self.mConfigID;
        List<int> biographyScenes = WaiZhuanScene.Config_GetBiographyScenes(activeId);
        // The current stage is the position of the current scene in the biography's scene list. If
        // it is not found, it stays 0 and is labeled stage 1.
        for (int index = 0; index < biographyScenes.Count; index++)
        {
            if (biographyScenes[index] == currentSceneId)
            {
                currentFloorIndex = index;
                break;
            }
        }

        int nameIndex = (int)GameScene.Self.mConfig["NAME_INDEX"];
        string sceneText = (string)DataCenter.mStringList.GetData(nameIndex, "DESCRIBE");
        string strCurrentFloor = string.Format(GameCommon.Translate("阶段{0}: {1}"), currentFloorIndex + 1, sceneText);

        // The next stage text is filled only when another scene follows and its config exists.
        // Otherwise the second label is set empty.
        if (currentFloorIndex + 1 < biographyScenes.Count)
        {
            int nextLayerSceneId = biographyScenes[currentFloorIndex + 1];
            DataRecord record = DataCenter.mSceneConfig.GetRecord(nextLayerSceneId);
            if (record != null)
            {
                nameIndex = record["NAME_INDEX"];
                sceneText = (string)DataCenter.mStringList.GetData(nameIndex, "DESCRIBE");
                nextStage = string.Format(GameCommon.Translate("阶段{0}: {1}"), currentFloorIndex + 2, sceneText);
            }
        }

        SetText("name", name);
        SetText("stage_text_1", strCurrentFloor);
        SetText("stage_text_2", nextStage);
    }

    public void Btn_NextScene(NiceData data)
    {
        ActivityDataEntry activityEntry = null; 
        // Nothing happens unless the player data has an activity entry of the WAIZHUAN type. The
        // biography id and difficulty come from WaiZhuanWindow's static fields.
        CharacterGameData.Self.mActivityData.GetActivityEntryByType((int)ACTIVITY_TYPE.WAIZHUAN, ref activityEntry);
        if (activityEntry != null)
        {
            mViewData.set("BIO_ID", WaiZhuanWindow.mBiographyID);
            mViewData.set("BIO_DIFFICULT", (int)WaiZhuanWindow.meDifficultType);
            DailyActivity.OnCommonWinStartBattle(activityEntry.mActivityId, activityEntry, mViewData);
        }
    }
}
