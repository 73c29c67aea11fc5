/*
 * Drives the guild battle screen: it reads sign-up and fighting flags from the player's guild
 * data, places guard monsters and the two sides' sub-fort buttons on a draggable map, and shows
 * timers, attack count and scores. Open and the server push handlers BattleStart, BattleOver and
 * RefreshBattleInfoFromServer all follow the same order: re-read the flags, rebuild the monster
 * slots, load monster and enemy state from the server event only while fighting, then redraw
 * everything through Refresh. While fighting, Update polls the server for scores. Button callbacks
 * use the same state flags. The tower buttons carry side, type and tower data in their NiceData,
 * which ShowSingleTowerInfo writes and TowerButton reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Logic;

/// <summary>
/// 公会战界面
/// </summary>
public class GuildBattleWindow : tWindow
{
    private bool mbJoinBattle = false; // 是否已报名
    private bool mbIsAdjustment = false; // 是否为调整布防状态
    /// <summary>
    /// Set only by JudgeIsFighting. It gates the score polling in Update, the loading of monster
    /// and enemy state, and the ChangeMonsterState and ChangeEnemyTowerState entry points, which
    /// all do nothing unless it is true.
    /// </summary>
    private bool mbIsFighting = false; // 当前是否在战斗中

    private GameObject mTweenInfo = null; // 可滑动的下部ui
    /// <summary>
    /// Set by InitTweenInfo. Drag keeps the map's x position between the negative of this value and
    /// 0, so the map can only slide left from its reset position.
    /// </summary>
    private float mTweenMoveMaxDistance = 0f; // 可滑动ui的最大有效距离

    // 衔接的分寨
    private Dictionary<eGuildBattleArrangementTowerIndex, List<eGuildBattleArrangementTowerIndex>> mTowerUnlockRelationDic;

    /// <summary>
    /// One entry per monster anchor point found under tween_info. Entries are destroyed and rebuilt
    /// by InitAllMonsterData whenever the battle state is reloaded.
    /// </summary>
    private List<GuildBattleUIMonsterData> mUIMonsterList;

    /// <summary>
    /// Opponent guild data. It exists only after an event with ENEMY_INFO has been handled while
    /// fighting, and it is cleared and nulled by OnClose and BattleOver, so callers must allow for
    /// null.
    /// </summary>
    private GuildEnemyBattleData mEnemyBattleData = null;

    /// <summary>
    /// Seconds between score requests. ShowScore raises it to 3 when it is not positive, and
    /// OnClose resets it to 0.
    /// </summary>
    private float mRequestScoreSpaceTime = 0f;
    /// <summary>
    /// Realtime at which the last score request was sent. Starting from 0 means the first Update
    /// while fighting sends a request at once.
    /// </summary>
    private float mRequestScoreTime = 0f;

    /// <summary>
    /// 通过分寨类型获取最大防守数量
    /// </summary>
    public static int GetTowerMaxCount(eGuildBattleArrangementTowerIndex type)
    {
        // Fallback limit used when the tower config has no row for this type.
        int maxCount = 3;
        DataTable.DataRecord record = DataCenter.mGuildBattleTowersConfig.GetRecord((int)type);
        if (record != null)
        {
            maxCount = (int)record["DEFENCE_COUNT"];
        }
        return maxCount;
    }

    /// <summary>
    /// 通过分寨类型获取分寨名
    /// </summary>
    public static string GetTowerName(eGuildBattleArrangementTowerIndex type)
    {
        // Stays empty when no config row exists, so a message built from it shows a blank tower
        // name.
        string name = string.Empty;
        DataTable.DataRecord record = DataCenter.mGuildBattleTowersConfig.GetRecord((int)type);
        if (record != null)
        {
            name = (string)record["TOWER_NAME"];
        }
        return name;
    }

    #region tWindow 相关方法

    /// <summary>
    /// All seven tower buttons go to the same TowerButton handler, which tells them apart by the
    /// SELF and TYPE values that ShowSingleTowerInfo writes into each button's data.
    /// </summary>
    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_battle_base_camp_button", new WindowEventFactory(this, "TowerButton"));
        EventCenter.StaticRegister("Button_guild_battle_inside_tower_button", new WindowEventFactory(this, "TowerButton"));
        EventCenter.StaticRegister("Button_guild_battle_middle_up_tower_button", new WindowEventFactory(this, "TowerButton"));
        EventCenter.StaticRegister("Button_guild_battle_middle_down_tower_button", new WindowEventFactory(this, "TowerButton"));
        EventCenter.StaticRegister("Button_guild_battle_outside_up_tower_button", new WindowEventFactory(this, "TowerButton"));
        EventCenter.StaticRegister("Button_guild_battle_outside_down_tower_button", new WindowEventFactory(this, "TowerButton"));
        EventCenter.StaticRegister("Button_guild_battle_special_tower_button", new WindowEventFactory(this, "TowerButton"));

        EventCenter.StaticRegister("Button_guild_battle_all_result_button", new WindowEventFactory(this, "AllResultButton"));
        EventCenter.StaticRegister("Button_guild_battle_join_button", new WindowEventFactory(this, "JoinGuildBattleButton"));
        EventCenter.StaticRegister("Button_guild_battle_rule_button", new WindowEventFactory(this, "RuleButton"));

        EventCenter.StaticRegister("Button_guild_battle_adjust_button", new WindowEventFactory(this, "AdjustButton"));
        EventCenter.StaticRegister("Button_guild_battle_adjust_sure_button", new WindowEventFactory(this, "AdjustSureButton"));

        EventCenter.StaticRegister("Button_add_guild_battle_count_button", new WindowEventFactory(this, "AddCountButton"));
        EventCenter.StaticRegister("Button_guild_battle_ui_monster_button", new WindowEventFactory(this, "UIMonsterButton"));
    }

    public override void Open(object param)
    {
        base.Open(param);

        GameCommon.SelfAdaptiveScale(GetSub("background_texture"));

        // The map is reset to x = 0 before InitTweenInfo measures the drag range, so the clamp in
        // Drag starts from a known position.
        InitTweenInfoPosition();

        // Both flags must be read before the monster and enemy setup below, because that setup and
        // every Show method branch on them.
        JudgeJoinGuildBattle();
        JudgeIsFighting();

        InitTweenInfo();

        // Monster slots are rebuilt on every open. Server state is applied to them only when a
        // battle is running.
        InitAllMonsterData();

        if (mbIsFighting)
        {
            // param is expected to be the server tEvent carrying MONSTER_DATA, ENEMY_INFO and
            // ENEMY_STATE.
            InitAllMonsterState(param);
            InitEnemyInfo(param);
        }

        // Refresh runs once every flag and data field is in place, so all widgets are drawn from
        // the same state.
        Refresh(null);

        // Starts the per-frame Update calls that drive score polling.
        StartUpdate();
    }
    
    /// <summary>
    /// Redraws every part of the window from the current fields. It does not re-read anything from
    /// the server or from role data, and it always returns true.
    /// </summary>
    public override bool Refresh(object param)
    {
        ShowTopTime();
        ShowBattleCount();

        ShowAllMonsters();

        ShowAllTowersInfo();

        ShowAdjustButton();
        ShowAdjustSureButton();
        ShowAllResultButton();
        ShowJoinBattleButton();

        ShowScore();

        return true;
    }

    /// <summary>
    /// Resets every field to its starting value so the next Open rebuilds from scratch. The unlock
    /// table is nulled so JudgeEnemyTowerUnlockMessage recreates it lazily.
    /// </summary>
    public override void OnClose()
    {
        mbIsAdjustment = false;
        mbJoinBattle = false;
        mbIsFighting = false;

        mTweenInfo = null;
        mTweenMoveMaxDistance = 0f;

        mRequestScoreSpaceTime = 0f;
        mRequestScoreTime = 0f;

        if (mUIMonsterList  != null)
        {
            foreach (var item in mUIMonsterList)
            {
                item.Clear();
            }
        }
        if (mEnemyBattleData != null)
        {
            mEnemyBattleData.Clear();
        }
        mEnemyBattleData = null;

        if (mTowerUnlockRelationDic != null)
        {
            mTowerUnlockRelationDic.Clear();
        }
        mTowerUnlockRelationDic = null;

        // 关闭公会界面时，刷新战斗信息
        MyGuildFunctionInfoWindow myGuildFunctionInfoWindow = UI.GetWindow("MyGuildFunctionInfoWindow") as MyGuildFunctionInfoWindow;
        // The guild function window is refreshed only if it is both created and open.
        if (myGuildFunctionInfoWindow != null && myGuildFunctionInfoWindow.IsOpen())
        {
            myGuildFunctionInfoWindow.RefreshGuildBattleState();
        }

    }

    public override bool Update(float secondTime)
    {
        if (!IsOpen())
        {
            return false;
        }

        // Polls while fighting once the interval has passed. For example, with an interval of 3
        // and a last request at 10.0 s, the next request goes out on the first frame after 13.0 s.
        if (mbIsFighting && Time.realtimeSinceStartup  > mRequestScoreTime + mRequestScoreSpaceTime)
        {
            mRequestScoreTime = Time.realtimeSinceStartup;
            RequestScore();
        }

        return true;
    }

    #endregion

    #region 刷新界面显示

    /// <summary>
    /// 初始化 可滑动的ui 的位置
    /// </summary>
    private void InitTweenInfoPosition()
    {
        // Caches tween_info on first use. If the object is missing, the position reset is skipped
        // without an error.
        if (mTweenInfo == null)
        {
            mTweenInfo = GetSub("tween_info");
        }
        if (mTweenInfo == null)
        {
            return;
        }
        mTweenInfo.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// 从角色数据中读取是否已报名    
    /// </summary>
    private void JudgeJoinGuildBattle()
    {
        mbJoinBattle = CharacterGameData.Self.mRoleGuildData.JudgeJoinBattle();
    }

    /// <summary>
    /// 从角色数据中读取当前是否在战斗中
    /// </summary>
    private void JudgeIsFighting()
    {
        mbIsFighting = CharacterGameData.Self.mRoleGuildData.JudgeBattleIsFighting();
    }

    /// <summary>
    /// Destroys the display of every existing slot and then recreates the slots. Only anchor points
    /// that are actually found under tween_info, self_info and enemy_info produce entries, so the
    /// list can hold fewer than seven entries.
    /// </summary>
    private void InitAllMonsterData()
    {
        GameObject parentObj = GetSub("tween_info");
        if (parentObj == null)
        {
            LOG.logError("GameObject is null >>> tween_info");
            return;
        }

        if (mUIMonsterList == null)
        {
            mUIMonsterList = new List<GuildBattleUIMonsterData>();
        }
        // Old UI monsters are destroyed before the list is cleared, because once the entries are
        // dropped nothing else here refers to those objects.
        foreach (var item in mUIMonsterList)
        {
            item.DestroyUIMonster();
        }
        mUIMonsterList.Clear();

        // Each slot gets its own id from consecutive values starting here. ShowSingleMonster uses
        // the id to look up and reuse the monster object it already created.
        int initIDValue = -619;

        AddUIMonsterData(parentObj, "monster_point_middle_up", eGuildBattleUIMonsterPos.eMiddleUp, initIDValue++);
        AddUIMonsterData(parentObj, "monster_point_middle", eGuildBattleUIMonsterPos.eMiddle, initIDValue++);
        AddUIMonsterData(parentObj, "monster_point_middle_down", eGuildBattleUIMonsterPos.eMiddleDown, initIDValue++);

        // self_info and enemy_info each hold an up and a down anchor with the same names, so the
        // parent object is what tells the two sides apart.
        GameObject subObj = GameCommon.FindObject(parentObj, "self_info");
        if (subObj != null)
        {
            AddUIMonsterData(subObj, "monster_point_up", eGuildBattleUIMonsterPos.eSelfUp, initIDValue++);
            AddUIMonsterData(subObj, "monster_point_down", eGuildBattleUIMonsterPos.eSelfDown, initIDValue++);
        }

        subObj = GameCommon.FindObject(parentObj, "enemy_info");
        if (subObj != null)
        {
            AddUIMonsterData(subObj, "monster_point_up", eGuildBattleUIMonsterPos.eOtherUp, initIDValue++);
            AddUIMonsterData(subObj, "monster_point_down", eGuildBattleUIMonsterPos.eOtherDown, initIDValue++);
        }
    }

    /// <summary>
    /// Adds nothing when the named point is absent, so a missing anchor silently removes that slot.
    /// </summary>
    private void AddUIMonsterData(GameObject obj, string pointName, eGuildBattleUIMonsterPos ePos, int ID)
    {
        GameObject pointObj = GameCommon.FindObject(obj, pointName);
        if (pointObj != null)
        {
            GuildBattleUIMonsterData newData = new GuildBattleUIMonsterData(pointObj, ePos, ID);
            mUIMonsterList.Add(newData);
        }
    }

    /// <summary>
    /// Gives each slot a state from MONSTER_DATA, using the slot's position enum as an index into
    /// the array. A positive value is seconds until respawn and marks the slot dead, -1 marks it as
    /// fighting, and any other value leaves it in the common state.
    /// </summary>
    private void InitAllMonsterState(object param)
    {
        if (mUIMonsterList == null)
        {
            return;
        }

        tEvent respEvt = param as tEvent;
        int[] monsterStateArray = null;
        if (respEvt.getData().GetIntArray("MONSTER_DATA", out monsterStateArray))
        {
            foreach (var item in mUIMonsterList)
            {
                // Slots whose enum value falls outside the array are skipped and keep their
                // previous state.
                int index = (int)item.mePos;
                if (index < 0 || index >= monsterStateArray.Length)
                {
                    continue;
                }
                // Example: a value of 120 gives eDead, with the next refresh time set to the
                // current server time plus 120, which ShowSingleMonster later counts down.
                int nextResetTime = monsterStateArray[index];
                eGuildBattleUIMonsterState eState = eGuildBattleUIMonsterState.eCommon;
                if (nextResetTime > 0)
                {
                    eState = eGuildBattleUIMonsterState.eDead;
                    item.mNextRefreshTime = CommonParam.NowServerTime() + nextResetTime;
                }
                else if (nextResetTime == -1)
                {
                    eState = eGuildBattleUIMonsterState.eFighting;
                }
                item.meState = eState;
                // Each slot's config data is loaded after its state is set.
                item.InitConfigData();
            }
        }
        else
        {
            LOG.logError("monster state data init error");
        }
    }

    /// <summary>
    /// Linear search that returns the first slot at the given position, or null when the list is
    /// missing or has no such slot.
    /// </summary>
    private GuildBattleUIMonsterData GetMonsterDataByPos(eGuildBattleUIMonsterPos ePos)
    {
        if (mUIMonsterList == null)
        {
            return null;
        }

        foreach (var item in mUIMonsterList)
        {
            if (item.mePos == ePos)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Applies a single server update for one monster position, using the same value rules as
    /// InitAllMonsterState, and redraws only that slot. It returns null when not fighting or when
    /// no slot matches.
    /// </summary>
    public GuildBattleUIMonsterData ChangeMonsterState(int monsterPos, int serverValue)
    {
        if (!mbIsFighting)
        {
            return null;
        }

        foreach (var item in mUIMonsterList)
        {
            if ((int)item.mePos == monsterPos)
            {
                eGuildBattleUIMonsterState eState = eGuildBattleUIMonsterState.eCommon;
                if (serverValue > 0)
                {
                    eState = eGuildBattleUIMonsterState.eDead;
                    item.mNextRefreshTime = CommonParam.NowServerTime() + serverValue;
                }
                else if (serverValue == -1)
                {
                    eState = eGuildBattleUIMonsterState.eFighting;
                }
                item.meState = eState;
                ShowSingleMonster(item);
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// 初始化对手公会信息
    /// </summary>
    private void InitEnemyInfo(object param)
    {
        tEvent respEvt = param as tEvent;

        // Enemy towers and info must exist before the garrison state can be applied to them.
        InitEnemyBattleData(respEvt);

        // ENEMY_STATE is optional. Without it the enemy towers keep whatever state
        // InitEnemyBattleData gave them.
        NiceData niceData = respEvt.getNice("ENEMY_STATE");        
        if (niceData != null)
        {
            InitEnemyBattleGarrisonState(niceData);
        }
    }

    /// <summary>
    /// Rebuilds the opponent data from ENEMY_INFO, reusing the existing object after clearing it.
    /// If the event or the table is missing, it logs an error and leaves the current data as it
    /// was.
    /// </summary>
    public void InitEnemyBattleData(tEvent respEvt)
    {
        if (respEvt == null)
        {
            LOG.logError("tEvent is null");
            return;
        }

        DataTable.NiceTable table = respEvt.getTable("ENEMY_INFO");
        if (table == null)
        {
            LOG.logError("NiceTable is null >>> InitEnemyBattleData()");
            return;
        }

        if (mEnemyBattleData == null)
        {
            mEnemyBattleData = new GuildEnemyBattleData();
        }
        else
        {
            mEnemyBattleData.Clear();
        }
        // The tower list is filled first, then the remaining info is read from the same event.
        mEnemyBattleData.InitEnemyTowerList(table);

        mEnemyBattleData.InitInfo(respEvt);
    }

    /// <summary>
    /// Requires InitEnemyBattleData to have run first. Otherwise it logs an error and applies
    /// nothing.
    /// </summary>
    public void InitEnemyBattleGarrisonState(NiceData niceData)
    {
        if (niceData == null)
        {
            LOG.logError("NiceData is null >>> InitBattleGarrisonState()");
            return;
        }

        if (mEnemyBattleData == null)
        {
            LOG.logError("GuilEnemydBattleData is null");
            return;
        }

        mEnemyBattleData.InitGarrisonState(niceData);
    }

    /// <summary>
    /// Returns null whenever no opponent data is loaded. Callers treat that as an enemy tower with
    /// no data.
    /// </summary>
    public GuildBattleTowerData GetEnemyTowerDataByType(eGuildBattleArrangementTowerIndex eType)
    {
        if (mEnemyBattleData == null)
        {
            return null;
        }

        return mEnemyBattleData.GetTowerDataByType(eType);
    }

    /// <summary>
    /// 改变分寨状态
    /// </summary>
    public GuildBattleTowerData ChangeEnemyTowerState(string towerIndex, int state)
    {
        // Ignored outside a fight or before opponent data exists. Otherwise the change is handed
        // on by index and the updated tower data is returned.
        if (!mbIsFighting || mEnemyBattleData == null)
        {
            return null;
        }

        return mEnemyBattleData.ChangeTowerState(towerIndex, state);
    }

    /// <summary>
    /// 初始化 玩家分寨解锁关系
    /// </summary>
    private void InitTowersUnlockRelationDic()
    {
        // Maps each tower to the towers that must be destroyed before it can be attacked. It is
        // built once per window lifetime and filled with Add, so it relies on OnClose nulling it
        // before it is built again.
        if (mTowerUnlockRelationDic == null)
        {
            mTowerUnlockRelationDic = new Dictionary<eGuildBattleArrangementTowerIndex, List<eGuildBattleArrangementTowerIndex>>();
        }

        // Both outside towers share one empty list, which means they have no prerequisites.
        List<eGuildBattleArrangementTowerIndex> BaseCampUnlockList = new List<eGuildBattleArrangementTowerIndex>();
        mTowerUnlockRelationDic.Add(eGuildBattleArrangementTowerIndex.eOutsideTowerUpIndex, BaseCampUnlockList);
        mTowerUnlockRelationDic.Add(eGuildBattleArrangementTowerIndex.eOutsideTowerDownIndex, BaseCampUnlockList);

        // Each middle tower requires the outside tower on the same side.
        mTowerUnlockRelationDic.Add(eGuildBattleArrangementTowerIndex.eMiddleTowerUpIndex, new List<eGuildBattleArrangementTowerIndex>() { eGuildBattleArrangementTowerIndex.eOutsideTowerUpIndex });
        mTowerUnlockRelationDic.Add(eGuildBattleArrangementTowerIndex.eMiddleTowerDownIndex, new List<eGuildBattleArrangementTowerIndex>() { eGuildBattleArrangementTowerIndex.eOutsideTowerDownIndex });

        // The box tower requires both middle towers. The inside tower requires the box tower, and
        // the main tower requires the inside tower, which forms a single chain toward the base.
        mTowerUnlockRelationDic.Add(eGuildBattleArrangementTowerIndex.eBoxTower, new List<eGuildBattleArrangementTowerIndex>() { eGuildBattleArrangementTowerIndex.eMiddleTowerUpIndex, eGuildBattleArrangementTowerIndex.eMiddleTowerDownIndex });
        mTowerUnlockRelationDic.Add(eGuildBattleArrangementTowerIndex.eInsideTowerIndex, new List<eGuildBattleArrangementTowerIndex>() { eGuildBattleArrangementTowerIndex.eBoxTower });
        mTowerUnlockRelationDic.Add(eGuildBattleArrangementTowerIndex.eMainTowerIndex, new List<eGuildBattleArrangementTowerIndex>() { eGuildBattleArrangementTowerIndex.eInsideTowerIndex });
    }

    /// <summary>
    /// 初始化可拖拽的ui的显示
    /// </summary>
    private void InitTweenInfo()
    {
        // Measures how far the map can be dragged, from the background texture width, its x offset
        // and the visible width of the UI root. It also gives the drag component on the background
        // a reference back to this window.
        if (mTweenInfo == null)
        {
            mTweenInfo = GetSub("tween_info");
        }

        if (mTweenInfo == null)
        {
            LOG.logError("can not find GameObject >>> tween_info");
            return;
        }

        UITexture backGround = GameCommon.FindComponent<UITexture>(mTweenInfo, "background_texture");
        if (backGround == null)
        {
            LOG.logError("can not find UITexture >>> tween/background_texture");
            return;
        }

        // The drag component calls Drag on this window, so it needs the reference before the user
        // can drag.
        GuildBattleDrag drag = backGround.GetComponent<GuildBattleDrag>();
        if (drag != null)
        {
            drag.mWindow = this;
        }

        // 计算可移动区域
        float left = backGround.width * 0.5f - backGround.transform.localPosition.x;

        // UIRoot的高度除以或乘以实际屏幕与游戏分辨率大小比例，获取到游戏区域可见长度
        UIRoot uiRoot = MainStart.msUIRoot;
        // Without the UI root the drag range stays at its last value, which is 0 after OnClose, so
        // the map cannot move.
        if (uiRoot == null)
        {
            LOG.logError("UIRoot is null");
            return;
        }

        // Visible width in UI units is the root's active height scaled by the screen aspect ratio.
        // For example, 640 × 1136 / 640 = 1136.
        float visibleWidth = uiRoot.activeHeight * Screen.width / Screen.height;

        // Example: a 2000-wide texture at x = 800 gives left = 1000 − 800 = 200, and with 1136
        // visible the range is 2000 − 1136 − 400 = 464.
        mTweenMoveMaxDistance = backGround.width - visibleWidth - left * 2f;
    }

    /// <summary>
    /// 刷新上方战斗时间ui显示
    /// </summary>
    private void ShowTopTime()
    {
        // Hidden during adjustment. While fighting it shows a countdown to the battle end;
        // otherwise it shows the next start time as text.
        GameObject parentObj = GetSub("time_info");
        if (parentObj == null)
        {
            LOG.logError("can not find GameObjcet >>> time_info");
            return;
        }

        GameObjectExt.SetActiveBetter(parentObj, !mbIsAdjustment);
        if (mbIsAdjustment)
        {
            // 布防时，不显示时间
            return;
        }

        // Only one of the two time panels is shown, chosen by the fighting flag.
        GameCommon.SetUIVisiable(parentObj, "fight_start_info", !mbIsFighting);
        GameCommon.SetUIVisiable(parentObj, "count_down_info", mbIsFighting);

        GuildBattleTime battleTime = CharacterGameData.Self.mRoleGuildData.GetBattleTime();
        if (battleTime == null)
        {
            LOG.logError("GuildBattleTime is null");
            return;
        }

        if (mbIsFighting)
        {
            // 战斗时，显示倒计时
            GameObject subObj = GameCommon.FindObject(parentObj, "count_down_info");

            UILabel timeLabel = GameCommon.FindComponent<UILabel>(subObj, "time");
            if (timeLabel == null)
            {
                LOG.logError("can not find UILabel >>> time_info/time");
                return;
            }
            // Any CountdownUI left on the label by an earlier refresh is removed before a new
            // countdown is set.
            CountdownUI countDownUI = timeLabel.GetComponent<CountdownUI>();
            if (countDownUI != null)
            {
                UnityEngine.Object.Destroy(countDownUI);
            }

            // Counts down to the battle time and calls BattleTimeEnd when it finishes.
            SetCountdownTime(parentObj, "time", battleTime.GetTime(), new CallBack(this, "BattleTimeEnd"));
        }
        else
        {
            // 未开战，显示下次战斗时间
            GameObject subObj = GameCommon.FindObject(parentObj, "fight_start_info");

            UILabel timeLabel = GameCommon.FindComponent<UILabel>(subObj, "time");
            if (timeLabel == null)
            {
                LOG.logError("can not find UILabel >>> time_info/time");
                return;
            }

            // Outside a fight the label is plain text with no countdown component.
            timeLabel.text = battleTime.GetStrNextStartTime();
        }
    }

    public void BattleTimeEnd(object param)
    {
        // 倒计时结束后服务器会发公会战开始消息过来，所以这里客户端不做刷新 
    }

    /// <summary>
    /// 刷新当天挑战次数ui显示
    /// </summary>
    private void ShowBattleCount()
    {
        // Shows the player's remaining daily attacks from role data, and hides the whole button
        // during adjustment.
        GameObject parentObj = GetSub("add_guild_battle_count_button");
        if (parentObj == null)
        {
            LOG.logError("can not find GameObject >>> add_guild_battle_count_button");
            return;
        }

        GameObjectExt.SetActiveBetter(parentObj, !mbIsAdjustment);
        if (mbIsAdjustment)
        {
            // 布防时，隐藏剩余次数
            return;
        }

        // Read from role data on every call, so AddCountButton only needs to update that value and
        // call this method again.
        int battleCount = CharacterGameData.Self.mRoleGuildData.mBattleCount;

        GameCommon.SetUIText(parentObj, "num", battleCount.ToString());
    }

    /// <summary>
    /// 显示全部守卫
    /// </summary>
    private void ShowAllMonsters()
    {
        // Every slot's display is destroyed and then redrawn, so each Refresh rebuilds all monster
        // objects.
        if (mUIMonsterList == null)
        {
            return;
        }

        foreach (var item in mUIMonsterList)
        {
            item.DestroyUIMonster();
            ShowSingleMonster(item);
        }
    }

    /// <summary>
    /// 显示单个守卫
    /// </summary>
    private void ShowSingleMonster(GuildBattleUIMonsterData data)
    {
        // Draws one slot. eNone hides the countdown and shows nothing; other states create the
        // monster object if it is missing and show a respawn countdown only for eDead.
        if (data == null)
        {
            return;
        }

        if (data.mPointObj == null)
        {
            return;
        }

        bool bNone = data.meState == eGuildBattleUIMonsterState.eNone;
        if (bNone)
        {
            GameCommon.SetUIVisiable(data.mPointObj, "monster_count_down", false);
            return;
        }

        if (data.mRecord == null)
        {
            LOG.logError("DataRecord is null");
            return;
        }

        // A non-positive monster index from the slot's config means there is nothing to show, and
        // the method stops before any object is created.
        int index = data.GetMonsterIndex();
        if (index <= 0)
        {
            return;
        }

        // A missing or non-positive scale in config falls back to 30.
        int monsterScale = (int)data.mRecord["MONSTER_SCALE"];
        if (monsterScale <= 0)
        {
            monsterScale = 30;
        }

        // The slot id is the object id, so an object that already exists is reused rather than
        // created twice.
        GameMonster monster = ObjectManager.Self.GetObject(data.mID) as GameMonster;
        if (monster == null)
        {
            // A new monster gets the config scale, a button event, a shadow and a click callback.
            monster = UICommon.CreatUIMonsterObject(index, data.mID, data.mPointObj, 11);
            if (monster != null && monster.mMainObject != null)
            {
                monster.mMainObject.transform.localScale = Vector3.one * monsterScale;
                monster.mMainObject.AddComponent<UIButtonEvent>();
                monster.ShowShadow(true);
                ActiveColliderEvent collider = monster.mMainObject.GetComponentInChildren<ActiveColliderEvent>();
                if (collider != null)
                {
                    UISprite sprite = collider.GetComponent<UISprite>();
                    if (sprite == null)
                    {
                        collider.gameObject.AddComponent<UISprite>();
                    }

                    // Tapping the monster opens the detail window with this slot's data.
                    collider.mCallBack = () =>
                        {
                            UI.OpenWindow("GuildBattleMonsterShowWindow", data);
                        };
                }
            }
        }

        // The countdown runs to the stored respawn time and calls MonsterRefresh with this slot
        // when it finishes.
        bool bShowCountDown = data.meState == eGuildBattleUIMonsterState.eDead;
        GameCommon.SetUIVisiable(data.mPointObj, "monster_count_down", bShowCountDown);
        if (bShowCountDown)
        {
            SetCountdownTime(data.mPointObj, "monster_count_down", data.mNextRefreshTime, new CallBack(this, "MonsterRefresh", data));
        }
    }

    /// <summary>
    /// Countdown callback: the slot returns to the common state locally and is redrawn, with no
    /// server request.
    /// </summary>
    public void MonsterRefresh(object obj)
    {
        GuildBattleUIMonsterData data = obj as GuildBattleUIMonsterData;
        if (data == null)
        {
            return;
        }

        data.meState = eGuildBattleUIMonsterState.eCommon;
        ShowSingleMonster(data);
    }

    /// <summary>
    /// 显示所有阵营分寨
    /// </summary>
    public void ShowAllTowersInfo()
    {
        // Draws both sides and marks each side's special tower button with its side. Enemy widgets
        // are drawn even before opponent data exists and simply show no tower data.
        GameObject parentObj = GetSub("self_info");
        if (parentObj != null)
        {
            ShowUnilateralTowersInfo(parentObj, true);
            NiceData towerButtonData = GameCommon.GetButtonData(parentObj, "guild_battle_special_tower_button");
            if (towerButtonData != null)
            {
                towerButtonData.set("SELF", true);
            }
        }

        parentObj = GetSub("enemy_info");
        if (parentObj != null)
        {
            ShowUnilateralTowersInfo(parentObj, false);
            NiceData towerButtonData = GameCommon.GetButtonData(parentObj, "guild_battle_special_tower_button");
            if (towerButtonData != null)
            {
                towerButtonData.set("SELF", false);
            }
        }
    }

    /// <summary>
    /// 显示单纯一方的所有分寨
    /// </summary>
    private void ShowUnilateralTowersInfo(GameObject parentObj, bool bSelf)
    {
        // The guild name is shown only on the main tower: the player's guild for their own side,
        // and the opponent's name only once enemy data is loaded.
        if (parentObj == null)
        {
            return;
        }

        string guildName = string.Empty;
        if (bSelf)
        {
            guildName = CharacterGameData.Self.mRoleGuildData.mName;
        }
        else if (mEnemyBattleData != null)
        {
            guildName = mEnemyBattleData.mGuildName;
        }

        GameObject towerObj = GameCommon.FindObject(parentObj, "guild_battle_base_camp_button");
        ShowSingleTowerInfo(towerObj, bSelf, eGuildBattleArrangementTowerIndex.eMainTowerIndex, guildName);

        towerObj = GameCommon.FindObject(parentObj, "guild_battle_inside_tower_button");
        ShowSingleTowerInfo(towerObj, bSelf, eGuildBattleArrangementTowerIndex.eInsideTowerIndex);

        towerObj = GameCommon.FindObject(parentObj, "guild_battle_middle_up_tower_button");
        ShowSingleTowerInfo(towerObj, bSelf, eGuildBattleArrangementTowerIndex.eMiddleTowerUpIndex);

        towerObj = GameCommon.FindObject(parentObj, "guild_battle_outside_up_tower_button");
        ShowSingleTowerInfo(towerObj, bSelf, eGuildBattleArrangementTowerIndex.eOutsideTowerUpIndex);

        towerObj = GameCommon.FindObject(parentObj, "guild_battle_middle_down_tower_button");
        ShowSingleTowerInfo(towerObj, bSelf, eGuildBattleArrangementTowerIndex.eMiddleTowerDownIndex);

        towerObj = GameCommon.FindObject(parentObj, "guild_battle_outside_down_tower_button");
        ShowSingleTowerInfo(towerObj, bSelf, eGuildBattleArrangementTowerIndex.eOutsideTowerDownIndex);

        towerObj = GameCommon.FindObject(parentObj, "guild_battle_special_tower_button");
        ShowSingleTowerInfo(towerObj, bSelf, eGuildBattleArrangementTowerIndex.eBoxTower);
    }

    private void ShowSingleTowerInfo(GameObject obj, bool bSelf, eGuildBattleArrangementTowerIndex eType, string name = "")
    {
        if (obj == null)
        {
            return;
        }

        // Towers without a config row are hidden, and their buttons receive no data.
        DataTable.DataRecord record = DataCenter.mGuildBattleTowersConfig.GetRecord((int)eType);
        GameObjectExt.SetActiveBetter(obj, record != null);
        if (record == null)
        {
            return;
        }

        // Enemy tower data is used only while fighting, and own tower data only after sign-up. In
        // every other case data stays null and the tower is drawn as intact.
        GuildBattleTowerData data = null;
        if (!bSelf && mbIsFighting)
        {
            data = GetEnemyTowerDataByType(eType);
        }
        if (bSelf && mbJoinBattle)
        {
            data = CharacterGameData.Self.mRoleGuildData.GetTowerDataByType(eType);
        }

        // 每个分寨都需要显示是否被摧毁
        bool bDestory = data != null ? data.meState == eGuildBattleTowerState.eDestroy : false;
        // A tower counts as destroyed only when it has data in the eDestroy state.
        GameCommon.SetUIVisiable(obj, "tower_icon", !bDestory);
        GameCommon.SetUIVisiable(obj, "destroy_tower_icon", bDestory);

        // Only the main tower shows a name, and the label is hidden when the name is empty.
        if (eType == eGuildBattleArrangementTowerIndex.eMainTowerIndex)
        {
            UILabel nameLabel = GameCommon.FindComponent<UILabel>(obj, "name");
            if (nameLabel != null)
            {
                nameLabel.text = name;
                GameObjectExt.SetActiveBetter(nameLabel.gameObject, !string.IsNullOrEmpty(name));
            }
        }

        if (bSelf)
        {
            // 显示布防人数
            UILabel countLabel = GameCommon.FindComponent<UILabel>(obj, "count");
            if (countLabel == null)
            {
                LOG.logError("can not find UILabel >>> " + obj + "/count");
                return;
            }
            // The garrison count is shown only in adjustment mode.
            GameObjectExt.SetActiveBetter(countLabel.gameObject, mbIsAdjustment);

            if (mbIsAdjustment)
            {
                int maxCount = GetTowerMaxCount(eType);
                int curCount = 0;
                if (data != null)
                {
                    curCount = data.GetGarrisonNonEmptyNum();
                }
                // Red marks a full tower, green one with room. For example, 3/3 shows red and 2/3
                // shows green.
                string colorStr = curCount >= maxCount ? GameCommon.GetStrColorByRGB(250, 90, 75) : GameCommon.GetStrColorByRGB(80, 250, 75);

                countLabel.text = string.Format("{0}{1}/{2}", colorStr, curCount, maxCount);
            }
        }
        else
        {
            // 显示战斗中
            bool bFighting = data != null ? data.meState == eGuildBattleTowerState.eFighting : false;
            GameCommon.SetUIVisiable(obj, "fighting_icon", bFighting);
        }

        // TowerButton reads these values when the button is clicked. TOWER_DATA may be null, which
        // that handler checks for.
        NiceData towerButtonData = GameCommon.GetButtonData(obj);
        if (towerButtonData != null)
        {
            towerButtonData.set("SELF", bSelf);
            towerButtonData.set("TYPE", (int)eType);
            towerButtonData.set("TOWER_DATA", data);
        }
    }

    /// <summary>
    /// 显示调整准备按钮
    /// </summary>
    private void ShowAdjustButton()
    {
        // Shown only when neither adjusting nor fighting.
        GameObject buttonObj = GetSub("guild_battle_adjust_button");
        if (buttonObj == null)
        {
            LOG.logError("can not find GameObjcet >>> guild_battle_adjust_button");
            return;
        }

        bool bActive = !mbIsAdjustment && !mbIsFighting;
        GameObjectExt.SetActiveBetter(buttonObj, bActive);

        if (bActive)
        {
            bool isLeader = CharacterGameData.Self.mRoleGuildData.IsLeader() || CharacterGameData.Self.mRoleGuildData.IsElder();
            eButtonLabelOutlineColor blColor = eButtonLabelOutlineColor.eYellow;
            // The outline is gray when the player is not leader or elder, has not signed up, or is
            // outside the allowed time. The button stays clickable, and AdjustButton then explains
            // the reason.
            if (!isLeader || !mbJoinBattle || !CharacterGameData.Self.mRoleGuildData.JudgeTimeCanAdjustment())
            {
                blColor = eButtonLabelOutlineColor.eGray;
            }
            UICommon.SetButtonInfo(buttonObj, blColor);
        }
    }

    /// <summary>
    /// The confirm button is visible exactly while adjustment mode is on.
    /// </summary>
    private void ShowAdjustSureButton()
    {
        SetVisible("guild_battle_adjust_sure_button", mbIsAdjustment);
    }

    /// <summary>
    /// The full results button is hidden during adjustment and during a fight.
    /// </summary>
    private void ShowAllResultButton()
    {
        SetVisible("guild_battle_all_result_button", !mbIsAdjustment && !mbIsFighting);
    }

    /// <summary>
    /// The join button is visible until the guild has signed up.
    /// </summary>
    private void ShowJoinBattleButton()
    {
        SetVisible("guild_battle_join_button", !mbJoinBattle);
    }

    /// <summary>
    /// Refresh calls this with the default zeros, so the score shows 0:0 until the first
    /// RequestScore response arrives. It also makes sure the polling interval is positive.
    /// </summary>
    private void ShowScore(int score = 0, int enemyScore = 0)
    {
        if (mRequestScoreSpaceTime <= 0f)
        {
            mRequestScoreSpaceTime = 3;
        }

        GameObject parentObj = GetSub("score_info");
        if (parentObj == null)
        {
            return;
        }

        GameObjectExt.SetActiveBetter(parentObj, mbIsFighting);
        if (mbIsFighting)
        {
            GameCommon.SetUIText(parentObj, "self_score", score.ToString());
            GameCommon.SetUIText(parentObj, "enemy_score", enemyScore.ToString());
        }
    }

    #endregion

    #region 刷新界面逻辑相关

    /// <summary>
    /// 判断对方攻打分寨所需消息
    /// </summary>
    private string JudgeEnemyTowerUnlockMessage(eGuildBattleArrangementTowerIndex eType)
    {
        // Returns a message naming the first prerequisite tower that the enemy still has standing,
        // or an empty string when the tower can be attacked.
        if (mTowerUnlockRelationDic == null)
        {
            InitTowersUnlockRelationDic();
        }

        List<eGuildBattleArrangementTowerIndex> relationList = null;
        // Towers with no entry in the table have no prerequisites.
        if (mTowerUnlockRelationDic.TryGetValue(eType, out relationList) && relationList != null)
        {
            foreach (var item in relationList)
            {
                GuildBattleTowerData lastTowerData = GetEnemyTowerDataByType(item);
                // A prerequisite with no enemy data does not block the attack; only data in a
                // state other than eDestroy does.
                if (lastTowerData != null && lastTowerData.meState != eGuildBattleTowerState.eDestroy)
                {
                    string towerName = GetTowerName(lastTowerData.meType);
                    return string.Format(GameCommon.Translate("请先攻打{0}"), towerName);
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Sends the score request and draws the two scores from the response. It does not check
    /// whether the window is still open.
    /// </summary>
    private void RequestScore()
    {
        NetRequest request = Net.StartEvent("CD_RequestGuildBattleInfo") as NetRequest;
        request.Start((resp) =>
        {
            int score = (int)resp.get("SCORE");
            int enemyscore = (int)resp.get("ENEMY_SCORE");

            ShowScore(score, enemyscore);
        }, null, null);
    }

    /// <summary>
    /// Sign-up changes the tower data that is shown and the state of the buttons, so those are
    /// redrawn after the flag is read again.
    /// </summary>
    public void JoinBattleSuccess()
    {
        if (!IsOpen())
        {
            return;
        }

        JudgeJoinGuildBattle();

        ShowAllTowersInfo();
        ShowAdjustButton();
        ShowJoinBattleButton();
    }

    /// <summary>
    /// Only the tower display depends on the new garrison data, so only that is redrawn.
    /// </summary>
    public void AdjustSuccess()
    {
        if (!IsOpen())
        {
            return;
        }

        ShowAllTowersInfo();
    }

    /// <summary>
    /// 拖动ui
    /// </summary>
    public void Drag(float moveDistance)
    {
        // Adds the drag delta to the map's x and keeps the result in the allowed range. For
        // example, with a range of 464 and x = −400, a delta of −100 stops at −464.
        if (!IsOpen())
        {
            return;
        }

        if (mTweenInfo == null)
        {
            return;
        }

        Vector3 localPos = mTweenInfo.transform.localPosition;
        float moveX = localPos.x + moveDistance;
        moveX = Mathf.Clamp(moveX, -mTweenMoveMaxDistance, 0);
        mTweenInfo.transform.localPosition = new Vector3(moveX, localPos.y, localPos.z);
    }

    /// <summary>
    /// 战斗开始
    /// </summary>
    public void BattleStart(tEvent resp)
    {
        // Server signal that the battle has begun. It runs the same reload sequence as Open, using
        // resp as the server event, but leaves the map position where it is.
        if (!IsOpen())
        {
            return;
        }

        JudgeJoinGuildBattle();
        JudgeIsFighting();

        InitAllMonsterData();
        if (mbIsFighting)
        {
            InitAllMonsterState(resp);
            InitEnemyInfo(resp);
        }

        Refresh(null);
    }

    /// <summary>
    /// Drops all monster and opponent state and then re-reads the flags. Because it no longer
    /// fights, it loads no server state, so enemy towers are drawn without data.
    /// </summary>
    public void BattleOver()
    {
        if (!IsOpen())
        {
            return;
        }

        if (mUIMonsterList != null)
        {
            foreach (var item in mUIMonsterList)
            {
                item.Clear();
            }
        }
        if (mEnemyBattleData != null)
        {
            mEnemyBattleData.Clear();
        }
        mEnemyBattleData = null;

        JudgeJoinGuildBattle();
        JudgeIsFighting();

        InitAllMonsterData();

        Refresh(null);
    }

    /// <summary>
    /// Requests the arrangement info again and reloads from the response in the same order as Open.
    /// Only the fighting flag is re-read, not the sign-up flag. The callback runs after the redraw,
    /// so it sees the new data.
    /// </summary>
    private void RefreshBattleInfoFromServer(System.Action callBack)
    {
        tNetEvent request = Net.StartEvent("CD_RequestGuildDefenceArrangementInfo") as tNetEvent;
        request.mOnResponseCallBack = (Logic.tEvent respEvt, Logic.tEvent evtEvent) =>
        {
            // The response may arrive after the window has closed; in that case nothing is updated
            // and the callback is not run.
            if (!IsOpen())
            {
                return;
            }

            JudgeIsFighting();

            InitAllMonsterData();
            if (mbIsFighting)
            {
                InitAllMonsterState(respEvt);
                InitEnemyInfo(respEvt);
            }

            Refresh(null);

            if (callBack!=null)
            {
                callBack();
            }
        };
        request.Start();
    }

    /// <summary>
    /// After the reload, an open enemy tower window is given the fresh data for the same tower
    /// type, if that data exists.
    /// </summary>
    public void RefreshAgainEnemyTowerWindow(eGuildBattleArrangementTowerIndex eType)
    {
        RefreshBattleInfoFromServer(() =>
        {
            GuildBattleEnemyTowerWindow window = UI.GetWindow("GuildBattleEnemyTowerWindow") as GuildBattleEnemyTowerWindow;
            if (window != null && window.IsOpen())
            {
                GuildBattleTowerData towerData = GetEnemyTowerDataByType(eType);
                if (towerData != null)
                {
                    window.RefreshAgain(towerData);
                }
            }
        });
    }

    /// <summary>
    /// After the reload, an open monster detail window is given the fresh slot at the same
    /// position, if that slot exists.
    /// </summary>
    public void RefreshAgainMonsterShowWindow(eGuildBattleUIMonsterPos ePos)
    {
        RefreshBattleInfoFromServer(() =>
        {
            GuildBattleMonsterShowWindow window = UI.GetWindow("GuildBattleMonsterShowWindow") as GuildBattleMonsterShowWindow;
            if (window != null && window.IsOpen())
            {
                GuildBattleUIMonsterData monosterData = GetMonsterDataByPos(ePos);
                if (monosterData != null)
                {
                    window.RefreshAgain(monosterData);
                }
            }
        });
    }

    #endregion

    #region 界面上按钮回调

    /// <summary>
    /// 分寨按钮点击回调
    /// </summary>
    public void TowerButton(NiceData data)
    {
        // Signing up is required for any tower action, including viewing.
        if (!mbJoinBattle)
        {
            UI.ShowTopMessage(GameCommon.Translate("请先报名公会战"));
            return;
        }

        bool bSelf = (bool)data.get("SELF");
        int towerType = (int)data.get("TYPE");

        // Neither branch runs for an enemy tower outside a fight, so that click does nothing.
        if (bSelf || mbIsFighting)
        {
            // In adjustment mode only own towers react; they open the arrangement window with the
            // tower type.
            if (mbIsAdjustment)
            {
                if (bSelf)
                {
                    UI.OpenWindow("GuildBattleArrayWindow", towerType);
                }
            }
            else
            {
                // Outside adjustment the tower data stored on the button is needed. It is null,
                // for example, when the guild has not signed up or the enemy data is not loaded.
                GuildBattleTowerData towerData = data.getObject("TOWER_DATA") as GuildBattleTowerData;
                if (towerData == null)
                {
                    LOG.logError("GuildBattleTowerData is null");
                    return;
                }
                
                if (bSelf)
                {
                    UI.OpenWindow("GuildBattleSelfTowerWindow", towerData);
                }
                else if (mbIsFighting)
                {
                    // Enemy towers open only after the prerequisite chain is destroyed; otherwise
                    // the blocking tower is named.
                    string enemyMessage = JudgeEnemyTowerUnlockMessage(towerData.meType);
                    if (!string.IsNullOrEmpty(enemyMessage))
                    {
                        UI.ShowTopMessage(enemyMessage);
                        return;
                    }
                    UI.OpenWindow("GuildBattleEnemyTowerWindow", towerData);
                }
            }
        }
    }

    /// <summary>
    /// 宝箱（挑战）按钮点击回调
    /// </summary>
    public void SpecialTowerButton(NiceData data)
    {
        // Applies only the unlock check for the enemy box tower and opens nothing itself.
        bool bSelf = (bool)data.get("SELF");
        if (!bSelf && mbIsFighting)
        {            
            string enemyMessage = JudgeEnemyTowerUnlockMessage(eGuildBattleArrangementTowerIndex.eBoxTower);
            if (!string.IsNullOrEmpty(enemyMessage))
            {
                UI.ShowTopMessage(enemyMessage);
                return;
            }
        }
    }

    /// <summary>
    /// 调整准备按钮点击回调
    /// </summary>
    public void AdjustButton(NiceData data)
    {
        // The checks run in order: sign-up, then the time window, then leader or elder rank. Each
        // failure shows its own message.
        if (!mbJoinBattle)
        {
            UI.ShowTopMessage(GameCommon.Translate("请先报名参加公会战"));
            return;
        }

        string adjustmentMessage = CharacterGameData.Self.mRoleGuildData.JudgeTimeCanAdjustmentMessage();
        if (!string.IsNullOrEmpty(adjustmentMessage))
        {
            UI.ShowTopMessage(adjustmentMessage);
            return;
        }

        if (CharacterGameData.Self.mRoleGuildData.IsLeader() == false && CharacterGameData.Self.mRoleGuildData.IsElder() == false)
        {
            UI.ShowTopMessage(GameCommon.Translate("只有会长或副会长才可以布防公会战"));
            return;
        }

        // Adjustment mode is a local flag. The widgets that depend on it are redrawn, but monsters
        // and score are left as they are.
        mbIsAdjustment = true;

        ShowTopTime();
        ShowBattleCount();
        ShowAllTowersInfo();
        ShowAdjustButton();
        ShowAdjustSureButton();
        ShowAllResultButton();
        ShowJoinBattleButton();
    }

    /// <summary>
    /// 调整准备完成确定按钮回调
    /// </summary>
    public void AdjustSureButton(NiceData data)
    {
        // Leaves adjustment mode and redraws the same set of widgets, without sending anything to
        // the server.
        mbIsAdjustment = false;

        ShowTopTime();
        ShowBattleCount();
        ShowAllTowersInfo();
        ShowAdjustButton();
        ShowAdjustSureButton();
        ShowAllResultButton();
        ShowJoinBattleButton();
    }

    /// <summary>
    /// 报名公会战按钮点击回调
    /// </summary>
    public void JoinGuildBattleButton(NiceData data)
    {
        // The time window is checked before rank. Both checks must pass before the confirmation
        // window opens.
        string joinMessage = CharacterGameData.Self.mRoleGuildData.JudgeTimeCanJoinBattleMessage();
        if (!string.IsNullOrEmpty(joinMessage))
        {
            UI.ShowTopMessage(joinMessage);
            return;
        }

        if (CharacterGameData.Self.mRoleGuildData.IsLeader() == false && CharacterGameData.Self.mRoleGuildData.IsElder() == false)
        {
            UI.ShowTopMessage(GameCommon.Translate("只有会长或副会长才可以报名公会战"));
            return;
        }

        UI.OpenWindow("GuildBattleJoinSureWindow");
    }

    /// <summary>
    /// 报名规则按钮点击回调
    /// </summary>
    public void RuleButton(NiceData data)
    {
        UI.OpenWindow("GuildBattleRuleWindow");
    }

    /// <summary>
    /// 全部战报按钮点击回调
    /// </summary>
    public void AllResultButton(NiceData data)
    {
        UI.OpenWindow("GuildBattleAllResultWindow");
    }

    /// <summary>
    /// 购买挑战次数按钮回调
    /// </summary>
    public void AddCountButton(NiceData data)
    {
        // Buying requires sign-up and a running battle.
        if (!mbJoinBattle)
        {
            UI.ShowTopMessage(GameCommon.Translate("请先报名公会战"));
            return;
        }

        if (!mbIsFighting)
        {
            UI.ShowTopMessage(GameCommon.Translate("非战斗期间不能购买"));
            return;
        }

        int costType = 1; // 金砖
        int costIndex = 0; // 金砖类型
        // The price is read from global config on every click.
        int costNum = (int)DataCenter.mGlobalConfig.GetData("GUILD_BATTLE_BUY_ATTACK_COST", "VALUE");

        string str = GameCommon.Translate("本次购买公会战次数需要消耗");

        // The player confirms first, then resources are checked, then the purchase request is
        // sent.
        UI.OpenMessageWithSpriteWindow(str, costType, 0, costNum,
            (bool isOk) =>
            {
                if (!isOk) return;

                // Not enough resources stops the purchase before any request is sent.
                if (!UICommon.EnoughResource((RESOURCE_TYPE)costType, costIndex, costNum, true)) return;

                NetRequest request = Net.StartEvent("CS_ReqeustBuyGuildButtleAttackCount") as NetRequest;
                request.Start((resp) =>
                {
                    // On success the server's count replaces the local value, and the label is
                    // redrawn only if the window is still open. On failure the server's error text
                    // is shown if it is not empty.
                    bool result = (bool)resp["RESULT"];
                    if (result)
                    {
                        int count = (int)resp["COUNT"];
                        CharacterGameData.Self.mRoleGuildData.mBattleCount = count;
                        if (IsOpen())
                        {
                            ShowBattleCount();
                        }
                    }
                    else
                    {
                        string message = (string)resp.get("ERROR");
                        if (!string.IsNullOrEmpty(message))
                        {
                            UI.ShowTopMessage(message);
                        }
                    }
                }, null, null);
            }
        );
    }
    #endregion
}
