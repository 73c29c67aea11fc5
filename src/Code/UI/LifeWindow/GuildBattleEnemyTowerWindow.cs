/*
 * Shows one enemy guild-battle tower's garrison list and lets the player attack a defender. Open
 * first checks that the player's guild has signed up, then stores the tower data and sorts its
 * garrison list with SortGarrison. Refresh then draws the title count, sizes the backgrounds and
 * the scroll panel to at most four rows, and fills one grid cell per garrison entry. RefreshAgain
 * redraws the title and cells when new data for the same tower type arrives while the window is
 * open. AttackButton reads the garrison stored on a cell's button, rejects unusable defenders, and
 * sends an attack request; on a failed reply it shows the reason and asks GuildBattleWindow to
 * refresh this tower.
 */
using UnityEngine;
using System.Collections.Generic;
using Logic;
public class GuildBattleEnemyTowerWindow : tWindow 
{
    /// <summary>
    /// Set by Open and RefreshAgain and cleared by OnClose; the drawing methods read it without a
    /// null check, except GetWatchCount.
    /// </summary>
    protected GuildBattleTowerData mTowerData;
    /// <summary>
    /// Reference height of the clip region, used by AdjustUIPanelRect to shift the panel's center;
    /// Refresh sets it to 310 before layout and OnClose resets it to 0.
    /// </summary>
    protected int mPanelBaseHeght = 0;
    public GuildBattleEnemyTowerWindow() {}
    public override void Init()
    {
        // The attack buttons in every cell share this one event name; the handler tells them apart
        // by the garrison that ShowGarrisonInfo stores under "DATA" on each button.
        EventCenter.StaticRegister("Button_guild_battle_attack_button", new WindowEventFactory(this, "AttackButton"));
    }

    public override void Open(object param)
    {
        // Checked before param is read, so for a guild that has not signed up a message is shown
        // and base.Open is never called.
        bool isJoinBattle = CharacterGameData.Self.mRoleGuildData.JudgeJoinBattle();
        if (!isJoinBattle) {
            UI.ShowTopMessage(GameCommon.Translate("请先报名公会战"));
            return;
        }
        mTowerData = param as GuildBattleTowerData;
        if (mTowerData == null) {
            LOG.logError("data init error");
            return;
        }
        //sort
        mTowerData.SortGarrisonList(SortGarrison);

        base.Open(param);
        TweenWindowOpen("black_background");
        Refresh(null);
    }

    public override bool Refresh(object param)
    {
        // Reset on every refresh because AdjustUIPanelRect centers the clip region against this
        // height.
        mPanelBaseHeght = 310;
        ShowTitleText();
        AdjustBackground();
        // Cells are filled before AdjustUIPanelRect, so the scroll view is reset against the
        // filled grid.
        ShowGarrisonInfo();
        AdjustUIPanelRect();
        return true;
    }

    public override void OnClose()
    {
        // With mTowerData cleared, a later RefreshAgain stops at its null check and draws nothing.
        mPanelBaseHeght = 0;
        mTowerData = null;
        Destroy();
    }

    /// <summary>
    /// Passes three criteria in priority order (common state, then fighting state, then empty slot
    /// with an extra true flag) to UICommon.SortList, which produces the comparison result; it is
    /// virtual, so subclasses can supply a different order.
    /// </summary>
    public virtual int SortGarrison(GuildBattleGarrisonData a, GuildBattleGarrisonData b)
    {
        SortListParam commonParam = new SortListParam(a.meState == eGuildBattleGarrisonState.eCommon, b.meState == eGuildBattleGarrisonState.eCommon);
        SortListParam fightingParam = new SortListParam(a.meState == eGuildBattleGarrisonState.eFighting, b.meState == eGuildBattleGarrisonState.eFighting);
        SortListParam emptyParam = new SortListParam(a.mbEmpty, b.mbEmpty, true);
        return UICommon.SortList(new SortListParam[] { commonParam, fightingParam, emptyParam });
    }

    /// <summary>
    /// Level shown for empty slots: the player's own level plus the tower config's
    /// SCENE_LEVEL_APPEND, looked up by the integer value of meType. For example, level 40 with an
    /// append of 5 gives 45, and a missing record adds 0.
    /// </summary>
    protected virtual int GetEmptyMonsterLevel()
    {
        int levelAppend = 0;
        DataTable.DataRecord guildBattleTowerData = DataCenter.mGuildBattleTowersConfig.GetRecord((int)mTowerData.meType);
        if (guildBattleTowerData != null) {
            levelAppend = (int)guildBattleTowerData["SCENE_LEVEL_APPEND"];
        }
        return (CharacterGameData.Self.mRoleBaseData.mLevel + levelAppend);
    }

    private void ShowTitleText()
    {
        string towerName = GuildBattleWindow.GetTowerName(mTowerData.meType);
        int maxGarrisonCount = mTowerData.GetMaxGarrisonCount();
        // The count before the slash comes from GetTitleBeforeCount, by default the garrisons not
        // dead; 3 alive out of a maximum of 5 gives a title such as "Name(3/5)".
        int curGarrisonCount = GetTitleBeforeCount();
        SetText("title_text", string.Format("{0}({1}/{2})", towerName, curGarrisonCount, maxGarrisonCount));
    }

    protected virtual int GetTitleBeforeCount()
    {
        return mTowerData.GetGarrisonNotDeadCount();
    }

    private void AdjustBackground()
    {
        // Heights grow with the number of visible rows. With 4 rows and a cellHeight of 100, the
        // background is 4*100+73 = 473 and center_background is 414; without a grid, the cell
        // height stays 0 and only the fixed padding remains.
        int garrisonCountOnce = GetWatchCount();
        float oneCellHeight = 0f;
        UIGrid grid = this.GetComponent<UIGrid>("grid");
        if (grid != null) {
            oneCellHeight = grid.cellHeight;
        }

        UISprite sprite = this.GetComponent<UISprite>("background");
        if (sprite != null) {
            sprite.height = (int)(garrisonCountOnce * oneCellHeight + 73);
        }

        sprite = this.GetComponent<UISprite>("center_background");
        if (sprite != null) {
            sprite.height = (int)(garrisonCountOnce * oneCellHeight + 14);
        }
    }

    private void ShowGarrisonInfo()
    {
        UIGrid grid = this.GetComponent<UIGrid>("grid");
        if (grid == null) {
            LOG.logError("can not find UIGrid >>>> gird");
            return;
        }
        int monsterLevel = GetEmptyMonsterLevel();
        // A level of zero or below shows "? ? ?" instead of a Lv. value.
        string levelStr = (monsterLevel <= 0) ? "? ? ?" : string.Format("Lv.{0}", monsterLevel);
        DataTable.DataRecord monsterRecord = null;
        // One monster record serves every empty slot. The tower's empty-slot scene gives the
        // UI_MONSTER id, and a non-zero BOSS_CONFIG picks the boss table instead of the monster
        // table.
        int sceneIndex = mTowerData.GetEmptySceneIndex();
        DataTable.DataRecord sceneRecord = DataCenter.mSceneConfig.GetRecord(sceneIndex);
        if (sceneRecord != null) {
            int uiMonster = (int)sceneRecord["UI_MONSTER"];
            int bossConfig = (int)sceneRecord["BOSS_CONFIG"];
            bool isBossConfig = bossConfig != 0;
            monsterRecord = isBossConfig ? DataCenter.mBossConfigTable.GetRecord(uiMonster) : DataCenter.mMonsterConfigTable.GetRecord(uiMonster);
        } else {
            LOG.logError("SceneConfig DataRecord is null >>> " + sceneIndex);
        }

        // MaxCount is set to the list size, and the loop indexes childList with the same count, so
        // it relies on the grid having at least that many children.
        int maxCount = mTowerData.mGarrisonList.Count;
        grid.MaxCount = maxCount;
        List<Transform> childList = grid.GetChildList();
        for (int i = 0; i < maxCount; i++) {
            GameObject oneCellObj = childList[i].gameObject;
            GuildBattleGarrisonData garrisonData = mTowerData.mGarrisonList[i];
            bool isDead = (garrisonData.meState == eGuildBattleGarrisonState.eDead);
            //head_icon_bg
            UISprite sprite = GameCommon.FindComponent<UISprite>(oneCellObj, "head_icon_bg");
            if (sprite != null) {
                UICommon.SetUISpriteGrayState(sprite, isDead);
            }
            //bg
            sprite = GameCommon.FindComponent<UISprite>(oneCellObj, "bg");
            if (sprite != null) {
                UICommon.SetUISpriteGrayState(sprite, isDead);
            }
            //fight_num_icon
            sprite = GameCommon.FindComponent<UISprite>(oneCellObj, "fight_num_icon");
            if (sprite != null) {
                UICommon.SetUISpriteGrayState(sprite, isDead);
            }
            //head_icon
            UISprite headIconSprite = GameCommon.FindComponent<UISprite>(oneCellObj, "head_icon");
            // The head icon is hidden only for an empty slot that has no monster record; an empty
            // slot with a record shows the monster's face and name instead.
            bool isEmptyShowMonster = (garrisonData.mbEmpty && monsterRecord == null);
            GameObjectExt.SetActiveBetter(headIconSprite.gameObject, !isEmptyShowMonster);
            if (garrisonData.mbEmpty) {
                if (monsterRecord != null) {
                    GameCommon.SetSprite(headIconSprite.gameObject, (string)monsterRecord["FACE_ATLAS"], (string)monsterRecord["FACE_ID"]);
                    UICommon.SetUISpriteGrayState(headIconSprite, isDead);
                }
            } else {
                // Occupied slots draw the defender's profession head icon, grayed when the
                // defender is dead.
                UICommon.SetRoleHeadIcon(oneCellObj, "head_icon", (CHAR_PROFESSION)garrisonData.mProfession, garrisonData.mHeadIconIndex, isDead);
            }
            //name
            string nameStr = garrisonData.mbEmpty ? ((monsterRecord == null) ? GameCommon.Translate("无人防守") : (string)monsterRecord["NAME"]) : garrisonData.mName;
            UILabel label = GameCommon.FindComponent<UILabel>(oneCellObj, "name");
            if (label != null) {
                label.text = nameStr;
                label.effectStyle = UILabel.Effect.Outline;
                label.effectDistance = Vector2.one;
                label.effectColor = isDead ? new Color(38.0f / 255.0f, 38.0f / 255.0f, 38.0f / 255.0f) : new Color(50.0f / 255.0f, 10.0f / 255.0f, 70.0f / 255.0f);
            }
            //level
            nameStr = garrisonData.mbEmpty ? levelStr : string.Format("Lv.{0}", garrisonData.mLevel);
            // The color string is prefixed to the label text: gray (155) for dead rows, gold
            // otherwise.
            string color = isDead ? GameCommon.GetStrColorByRGB(155, 155, 155) : GameCommon.GetStrColorByRGB(255, 210, 60);
            label = GameCommon.FindComponent<UILabel>(oneCellObj, "level");
            if (label != null) {
                label.text = color + nameStr;
                label.effectStyle = UILabel.Effect.Outline;
                label.effectDistance = Vector2.one;
                label.effectColor = isDead ? new Color(33.0f / 255.0f, 33.0f / 255.0f, 33.0f / 255.0f) : new Color(50.0f / 255.0f, 10.0f / 255.0f, 0.0f);
            }
            //profession
            nameStr = garrisonData.mbEmpty ? string.Empty : UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)garrisonData.mProfession);
            color = isDead ? GameCommon.GetStrColorByRGB(155, 155, 155) : GameCommon.GetStrColorByRGB(255, 210, 60);
            label = GameCommon.FindComponent<UILabel>(oneCellObj, "profession");
            if (label != null) {
                label.text = color + nameStr;
                label.effectStyle = UILabel.Effect.Outline;
                label.effectDistance = Vector2.one;
                label.effectColor = isDead ? new Color(33.0f / 255.0f, 33.0f / 255.0f, 33.0f / 255.0f) : new Color(50.0f / 255.0f, 10.0f / 255.0f, 0.0f);
            }
            //fight_num
            nameStr = garrisonData.mbEmpty ? "? ? ?" : garrisonData.mFightPower.ToString();
            color = isDead ? GameCommon.GetStrColorByRGB(155, 155, 155) : GameCommon.GetStrColorByRGB(255, 210, 60);
            label = GameCommon.FindComponent<UILabel>(oneCellObj, "fight_num");
            if (label != null) {
                label.text = color + nameStr;
                label.effectStyle = UILabel.Effect.Outline;
                label.effectDistance = Vector2.one;
                label.effectColor = isDead ? new Color(25.0f / 255.0f, 25.0f / 255.0f, 25.0f / 255.0f) : new Color(50.0f / 255.0f, 10.0f / 255.0f, 0);
            }
            //dead_text
            GameCommon.SetUIVisiable(oneCellObj, "dead_text", isDead);
            //fighting_icon
            GameCommon.SetUIVisiable(oneCellObj, "fighting_icon", garrisonData.meState == eGuildBattleGarrisonState.eFighting);
            //guild_battle_attack_button
            GameObject handleObj = GameCommon.FindObject(oneCellObj, "guild_battle_attack_button");
            if (handleObj != null) {
                // The garrison is stored on the button for AttackButton to read back; the button
                // is visible only in eCommon state, so dead, fighting and eNone rows hide it.
                GameCommon.GetButtonData(handleObj).set("DATA", garrisonData);
                GameObjectExt.SetActiveBetter(handleObj, garrisonData.meState == eGuildBattleGarrisonState.eCommon);
            }
        }
    }

    private void AdjustUIPanelRect()
    {
        UIGrid grid = this.GetComponent<UIGrid>("grid");
        if (grid == null) {
            LOG.logError("can not find UIGrid >>>> gird");
            return;
        }
        // The panel is found by walking up from the grid; without one, no resizing happens.
        UIPanel panel = NGUITools.FindInParents<UIPanel>(grid.transform);
        if (panel == null) {
            return;
        }
        UIScrollView scollView = panel.GetComponent<UIScrollView>();
        if (scollView != null) {
            scollView.ResetPosition();
        }

        int garrisonCountOnce = GetWatchCount();
        // Panel height is the visible rows times cellHeight plus 10, and the center moves by half
        // the gap to mPanelBaseHeght. With 2 rows of 100, the height is 210 and the center moves
        // up (310-210)*0.5 = 50, which puts the top edge where a 310-high region centered at cr.y
        // would have it.
        float panelHeight = garrisonCountOnce * grid.cellHeight + 10;
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(panel.transform);
        Vector4 cr = panel.baseClipRegion;
        panel.SetRect(cr.x, cr.y + (mPanelBaseHeght - panelHeight) * 0.5f, cr.z, panelHeight);
    }

    private int GetWatchCount()
    {
        int garrisonCount = 0;
        if (mTowerData != null) {
            garrisonCount = mTowerData.GetGarrisonCount();
        }
        // At most four rows are sized into view; further garrisons are reached by scrolling.
        int watchMaxCount = 4;
        return Mathf.Min(garrisonCount, watchMaxCount);
    }

    /// <summary>
    /// Ignored when the window is closed or when the incoming tower type differs from the one
    /// shown. On a match, it replaces the data, re-sorts it, and redraws the title and cells, but
    /// not the backgrounds or the panel size.
    /// </summary>
    public void RefreshAgain(GuildBattleTowerData towerData)
    {
        if (!IsOpen()) {
            return;
        }
        if (towerData == null) {
            LOG.logError("param error");
            return;
        }
        if (mTowerData == null || towerData.meType != mTowerData.meType) {
            return;
        }
        mTowerData = towerData;
        if (mTowerData == null) {
            LOG.logError("data init error");
            return;
        }
        //sort
        mTowerData.SortGarrisonList(SortGarrison);
        
        ShowTitleText();
        ShowGarrisonInfo();
    }

    public void AttackButton(NiceData data)
    {
        GuildBattleGarrisonData garrisonData = data.getObject("DATA") as GuildBattleGarrisonData;
        if (garrisonData == null) {
            return;
        }
        string strError = string.Empty;
        // Local checks use the cached state: dead, fighting and eNone defenders each get their own
        // message and no request is sent.
        if (garrisonData.meState == eGuildBattleGarrisonState.eDead) {
            strError = GameCommon.Translate("对方防守人员已阵亡,请攻击其它防守人员");
        } else if (garrisonData.meState == eGuildBattleGarrisonState.eFighting) {
            strError = GameCommon.Translate("对方防守人员正在战斗中,请攻击其它防守人员");
        } else if (garrisonData.meState == eGuildBattleGarrisonState.eNone) {
            strError = GameCommon.Translate("防守人员不存在,请攻击其它防守人员");
        }
        if (!string.IsNullOrEmpty(strError)) {
            UI.ShowTopMessage(strError);
            return;
        }
        // A battle count of zero or less blocks the attack before any request is sent.
        if (CharacterGameData.Self.mRoleGuildData.mBattleCount <= 0) {
            UI.ShowTopMessage(GameCommon.Translate("本次公会战次数已用完!"));
            return;
        }
        eGuildBattleArrangementTowerIndex towerIndex = garrisonData.meTowerType;
        // The key joins the tower index and the slot, e.g. tower index 2 and slot 3 give "2_3".
        string garrisonIndex = string.Format("{0}_{1}", (int)towerIndex, garrisonData.mSlot);
        NetRequest netRequest = Net.StartEvent("CS_ReqeustGuildBattleAttack") as NetRequest;
        netRequest.set("TOWER_INDEX", garrisonIndex);

        // Only a failed reply is handled here: NOW_STATE is read as an error code for the message,
        // and the parent window refreshes this tower so that stale cell states update.
        netRequest.Start(resp => {
            bool result = (bool)resp.get("RESULT");
            if (!result) {
                int nowState = (int)resp.get("NOW_STATE");
                eGuildBattleGarrisonErrorCode errorCode = (eGuildBattleGarrisonErrorCode)nowState;
                if (errorCode == eGuildBattleGarrisonErrorCode.eAttacking) {
                    UI.ShowTopMessage(GameCommon.Translate("对方防守人员正在战斗中,请攻击其它防守人员"));
                } else if (errorCode == eGuildBattleGarrisonErrorCode.eDied) {
                    UI.ShowTopMessage(GameCommon.Translate("对方防守人员已阵亡,请攻击其它防守人员"));
                } else if (errorCode == eGuildBattleGarrisonErrorCode.eNoExist) {
                    UI.ShowTopMessage(GameCommon.Translate("防守人员不存在,请攻击其它防守人员"));
                } else {
                    UI.ShowTopMessage(GameCommon.Translate("未知错误信息 >>> ") + errorCode);
                }
                GuildBattleWindow window = UI.GetWindow("GuildBattleWindow") as GuildBattleWindow;
                if (window != null && window.IsOpen()) {
                    window.RefreshAgainEnemyTowerWindow(towerIndex);
                }
            }
        });
    }
}
