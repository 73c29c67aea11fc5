/*
 * Shows the stage list for one daily activity and lets the player enter or sweep each stage. On
 * open, the activity id is resolved if unset, the static list msAllWorlds is rebuilt from that
 * activity's scene config records and sorted by stage order, and then the stage cards and the
 * remaining-count label are drawn. Each card's buttons carry the stage's scene id, which the
 * handlers registered in Init read back; sweeping sends a request and, on success, updates stage
 * data and opens the sweep result window.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Logic;
using DataTable;

public class MusicWorldDifficaltySelectWindow : tWindow
{
    /// <summary>
    /// 所有关卡数据
    /// </summary>
    public static System.Collections.Generic.List<MusicWorldViewDataEntry> msAllWorlds = new List<MusicWorldViewDataEntry>();

    /// <summary>
    /// 对应活动的ID
    /// </summary>
    public static int msActivityId = 0;

    /// <summary>
    /// 类的初始化
    /// </summary>
    public MusicWorldDifficaltySelectWindow()
    {
    }
    /// <summary>
    /// 初始化所有的显示数据
    /// </summary>
    public static void InitAllWorldsViewData()
    {
        // Cleared first so that each open rebuilds the list instead of appending to it; records of
        // other activities are skipped below.
        msAllWorlds.Clear();
        foreach (var kvp in DataCenter.mSceneConfig.GetAllRecord())
        {
            var record = kvp.Value;
            if (record == null)
                continue;

            var activityId = (int)record["ACTIVITY_ID"];
            if (activityId != msActivityId)
                continue;

            var sceneId = (int)record["ID"];
            var order = (int)record["STAGE_ORDER"];
            var nameIndex = (int)record["NAME_INDEX"];
            var needLevel = (int)record["OPEN_LEVEL"];
            // The display name is looked up in the string table by the record's NAME_INDEX.
            var name = (string)DataCenter.mStringList.GetData(nameIndex, "DESCRIBE");
            // Both flags depend only on the player's level against OPEN_LEVEL; the sweep button is
            // further gated by unlock state when the cards are drawn.
            msAllWorlds.Add(new MusicWorldViewDataEntry
            {
                mWorldName = name,
                mNeedLevel = needLevel,
                mSceneIndex = sceneId,
                mStageOrder = order,
                mIsCanEnterStage = (Character.Self.mLevel >= needLevel),
                mIsCanSweep = (Character.Self.mLevel >= needLevel && true),
            });
        }
        // OrderBy keeps records with equal STAGE_ORDER in config iteration order, and the sorted
        // copy replaces the static list.
        if (msAllWorlds.Count > 1)
        {
            msAllWorlds = msAllWorlds.OrderBy(entry => entry.mStageOrder).ToList();
        }
    }
    /// <summary>
    /// 窗口初始化
    /// </summary>
    public override void Init()
    {

        base.Init();
        // Clicks on these buttons are routed to BtnEnterStage and BtnSweepStage by method name.
        EventCenter.StaticRegister("Button_chopon_music_enter_button", new WindowEventFactory(this, "BtnEnterStage"));
        EventCenter.StaticRegister("Button_chopon_music_sweep_button", new WindowEventFactory(this, "BtnSweepStage"));
    }
    /// <summary>
    /// 窗口打开处理
    /// </summary>
    public override void OnOpen()
    {
        base.OnOpen();
        this.PlayTweenAlphaAnim("black_background", true);
        this.PlayTweenScaleAnim(mWinPrefabName, true);
        // A positive id set before opening is kept; otherwise the id of the CHOPIN_MUSIC activity
        // type is used.
        if (msActivityId <= 0)
        {
            msActivityId = DailyActivity.GetActivityIdFromActivityType(ACTIVITY_TYPE.CHOPIN_MUSIC);
        }
        InitAllWorldsViewData();

        RefushUIView();
    }
    /// <summary>
    /// 刷新场景UI显示
    /// </summary>
    private void RefreshMusicWorlds()
    {
        UIGrid gambling = this.GetComponent<UIGrid>("chopin_music_worlds_grid");
        if (gambling == null)
            return;

        // Children are indexed by entry position below, so the grid must hold at least one child
        // per entry once MaxCount is set.
        gambling.MaxCount = msAllWorlds.Count;
        var children = gambling.GetChildList();
        for (int index = 0; index < msAllWorlds.Count; index += 1)
        {
            var entry = msAllWorlds[index];
            var cardObj = children[index].gameObject;
            GameCommon.SetUIText(cardObj, "name", entry.mWorldName);
            GameCommon.SetUIText(cardObj, "need_level", string.Format(GameCommon.Translate("需要{0}级"), entry.mNeedLevel));
            // The enter button carries both the list position and the scene id for the battle
            // start; the sweep button only needs the scene id that BtnSweepStage reads.
            GameCommon.GetButtonData(cardObj, "chopon_music_enter_button").set("ENTRY_ID", index);
            GameCommon.GetButtonData(cardObj, "chopon_music_enter_button").set("SCENE_ID", entry.mSceneIndex);
            GameCommon.GetButtonData(cardObj, "chopon_music_sweep_button").set("SCENE_ID", entry.mSceneIndex);
            var enterButton = GameCommon.FindComponent<ButtonHelper>(cardObj, "chopon_music_enter_button");
            var sweepButton = GameCommon.FindComponent<ButtonHelper>(cardObj, "chopon_music_sweep_button");

            if (entry.mIsCanEnterStage)
            {
                if (enterButton != null)
                    enterButton.Enable(true);
                if (sweepButton != null)
                {
                    // Sweeping also needs the stage unlocked in the role's stage data; with no
                    // data for the scene the button stays disabled.
                    var stageData = CharacterGameData.Self.mRoleStageData.GetDataByIndex(entry.mSceneIndex);
                    bool unLock = false;
                    if (stageData != null)
                        unLock = stageData.mbUnlock;
                    sweepButton.Enable(unLock);
                }
                // Reachable cards use one color pair; locked cards below give both texts the same
                // color.
                GameCommon.SetUITextColor(cardObj, "name", new Color { a = 1f, r = 1f, g = 1f, b = 1f });
                GameCommon.SetUITextColor(cardObj, "need_level", new Color { a = 1f, r = 1f, g = 0.8235294f, b = 0.3137255f });
            }
            else
            {
                if (enterButton != null)
                    enterButton.Enable(false);
                if (sweepButton != null)
                    sweepButton.Enable(false);
                GameCommon.SetUITextColor(cardObj, "name", new Color { a = 1f, r = 0.9607843f, g = 0.3137255f, b = 0.3137255f });
                GameCommon.SetUITextColor(cardObj, "need_level", new Color { a = 1f, r = 0.9607843f, g = 0.3137255f, b = 0.3137255f });
            }
        }
    }
    /// <summary>
    /// 刷新跟次数相关的显示
    /// </summary>
    private void RefreshActivityUIView()
    {
        // When cached activity data is stale, a server refresh is requested with this method as
        // its callback, so the label is drawn once the data arrives.
        if(CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer)
        {        
            CharacterGameData.Self.mActivityData.RefresActivityByRequestServerData(msActivityId, RefreshActivityUIView);
        }
        else
        {
            var data = CharacterGameData.Self.mActivityData.mCurrentActivities[msActivityId];
            // Shows remaining over total, e.g. total 5 with 2 accesses gives 3/5; a total of zero
            // or less shows the translated unlimited text.
            string accessCountString = data.TotalCount > 0 ? string.Format("{0}/{1}", data.TotalCount - data.mAccessCount, data.TotalCount) :
                string.Format(GameCommon.Translate("不限"));
            GameCommon.SetUIText(mGameObjUI, "surplus_count", accessCountString);
        }
    }
    /// <summary>
    /// 刷新界面
    /// </summary>
    public void RefushUIView()
    {
        RefreshMusicWorlds();
        RefreshActivityUIView();
    }
    /// <summary>
    /// 扫荡关卡次数
    /// </summary>
    /// <param name="times"> 次数</param>
    /// <param name="resp"> 返回的协议</param>
    /// <param name="stageIndex"> 关卡索引</param>
    void SweepSuccess(int times, Logic.tEvent resp, int stageIndex)
    {
        // Local stage data is updated with the sweep count before the result window is shown.
        CharacterGameData.Self.mRoleStageData.SweepStageSuccess(stageIndex, times);
        tWindow sweepResultWindow = UI.GetWindow("SweepResultWindow");
        if (sweepResultWindow != null)
        {
            int targetType, targetIndex;
            // Target info stored on this window is forwarded only when both values are present and
            // nonzero.
            if (this.get("TARGET_TYPE", out targetType) && this.get("TARGET_INDEX", out targetIndex)
                && targetType != 0 && targetIndex != 0)
            {
                sweepResultWindow.set("TARGET_TYPE", targetType);
                sweepResultWindow.set("TARGET_INDEX", targetIndex);
            }
            // The swept scene id is added to the response that the result window opens with.
            resp.set("CUR_SCENE", stageIndex);
            sweepResultWindow.Open(resp);
        }
    }
    /// <summary>
    /// 开始场景
    /// </summary>
    /// <param name="data"></param>
    public void BtnEnterStage(NiceData data)
{
    // The card's button data (ENTRY_ID, SCENE_ID) and the cached activity data go to the shared
    // DailyActivity battle start.
    var activityData = CharacterGameData.Self.mActivityData.mCurrentActivities[msActivityId];
    DailyActivity.OnCommonWinStartBattle(msActivityId, activityData, data);
}
    /// <summary>
    /// 关卡扫荡
    /// </summary>
    /// <param name="data"></param>
    public void BtnSweepStage(NiceData data)
    {
        int stageIndex = (int)data.get("SCENE_ID");
        // A non-positive scene id sends no request.
        if (stageIndex <= 0)
            return;
        NetRequest request = (NetRequest)Net.Start("CS_RequestSaoDang");
        // IS_FIVE is 0 here, and a successful response is recorded as a single sweep.
        request.set("IS_FIVE", 0);
        request.set("SCENE_ID", stageIndex);
        request.Start((Logic.tEvent resp) =>
        {
            int result = (int)resp["RESULT"];
            // On failure the error code is shown with the response's NEED value as its argument.
            if (result != (int)ERROR_CODE.ERROR_NONE)
            {
                int need = (int)resp["NEED"];
                UI.ShowTopMessage((ERROR_CODE)result, need.ToString());
            }
            else
            {
                this.SweepSuccess(1, resp, stageIndex);
            }
        });
    }
}
