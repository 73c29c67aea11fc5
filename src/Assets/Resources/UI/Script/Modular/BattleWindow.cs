/*
 * Drives the stage battle screen: the scene calls its setters to show the current monster's name,
 * face and health, a protected NPC's health, waves and kill counts through the StageScenarioUIHelp
 * it owns, stage buffs, the time limit and the stars. OnOpen hides the per-stage panels and opens
 * the common battle controls window, and OnClose stops the countdowns, releases the scenario
 * helper and closes that window. SetMonsterInfos must run before SetMonsterCurHp, because it
 * stores the maximum health that the bar and the label divide by. Short texts fade in and then
 * hide themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;

/// <summary>
/// 关卡战斗界面: 当前怪物血条, 波次, 计时, 关卡增益, 提示文字
/// </summary>
public class BattleWindow : tWindow
{
    public StageScenarioUIHelp mScenarioUI;

    /// <summary>
    /// Buffer descriptions shown joined by line breaks; cleared on open and close so each stage
    /// starts with an empty list.
    /// </summary>
    private List<string> mBufferDesList = new List<string>();
    private string mCountDownTitle = string.Empty;
    /// <summary>
    /// Maximum health of the shown monster, at least 1 so the bar never divides by zero; it keeps
    /// the value from the last SetMonsterInfos call.
    /// </summary>
    private int mMonsterMaxHp = 1;

    public BattleWindow()
    {
        mScenarioUI = new StageScenarioUIHelp(this);
    }

    public override void OnOpen()
    {
        mBufferDesList.Clear();
        mCountDownTitle = string.Empty;
        SetVisible(false, "monster_info", "alert_text", "pnpc_hp_info");
        mScenarioUI.OnOpen();
        // 战斗操作: 摇杆, 攻击, 技能, 角色血量
        UI.OpenWindow("CommonBattleWindow");
    }

    public override void OnClose()
    {
        StopCountDownTimer();
        mScenarioUI.Release();
        mBufferDesList.Clear();
        UI.CloseWindow("CommonBattleWindow");
    }

    // 目标怪物进入屏幕外时, 在屏幕边缘显示指向它的箭头
    static public void StartMonsterJianTou(ActiveObject obj)
    {
        // An arrow already running for this object is finished first, so each object has at most
        // one arrow event.
        if (obj.mJianTouEvent != null)
        {
            obj.mJianTouEvent.Finish();
        }
        UI_MonsterJianTou jianTou = new UI_MonsterJianTou();
        jianTou.mTarget = obj;
        obj.mJianTouEvent = jianTou;
        jianTou.DoEvent();
    }

    // BOSS登场: 登场特效, 在屏幕外时边缘的箭头
    public void ShowBossAlert(int bossID)
    {
        ActiveObject boss = ObjectManager.Self.GetObject(bossID) as ActiveObject;
        if (boss != null && !boss.IsDead())
        {
            UI.OpenWindow("BossAppearWindow");
        }
        // A new arrow starts only when the boss has none or its last one has finished, so repeated
        // alerts do not restart a running arrow.
        if (boss != null && !boss.IsDead() && (boss.mJianTouEvent == null || boss.mJianTouEvent.GetFinished()))
        {
            StartMonsterJianTou(boss);
        }
    }

    public void SetMonsterInfos(GameMonster monster)
    {
        // A null monster or one without a config record hides the panel and leaves mMonsterMaxHp
        // unchanged.
        if (monster == null || monster.mConfigRecord == null)
        {
            SetVisible("monster_info", false);
            return;
        }
        SetVisible("monster_info", true);
        SetText("monster_name", monster.mName);
        mMonsterMaxHp = Mathf.Max(1, monster.GetMaxHp());
        GameObject faceObj = GetSub("monster_face");
        if (faceObj != null)
        {
            GameCommon.SetSprite(faceObj, (string)monster.mConfigRecord["FACE_ATLAS"], (string)monster.mConfigRecord["FACE_ID"], false);
        }
    }

    public void SetMonsterCurHp(int hp)
    {
        // Health is clamped to 0..max before display, e.g. 1500 with a max of 1000 shows a full
        // bar and 1000/1000.
        hp = Mathf.Clamp(hp, 0, mMonsterMaxHp);
        UISlider bar = GetComponent<UISlider>("monster_hp_bar");
        if (bar != null)
        {
            bar.value = (float)hp / mMonsterMaxHp;
        }
        SetText("monster_hp_label", hp.ToString() + "/" + mMonsterMaxHp.ToString());
    }

    // 守护的NPC血量: 参数带 CURHP, MAXHP
    public void SetPNPCCurHpLabel(NiceData hpData)
    {
        int curHp = (int)hpData.get("CURHP");
        // The maximum is at least 1 to avoid dividing by zero; the bar ratio is clamped to 0..1,
        // but the label shows the unclamped current value.
        int maxHp = Mathf.Max(1, (int)hpData.get("MAXHP"));
        SetVisible("pnpc_hp_info", true);
        SetText("pnpc_hp_label", curHp.ToString() + "/" + maxHp.ToString());
        UISlider bar = GetComponent<UISlider>("pnpc_hp_bar");
        if (bar != null)
        {
            bar.value = Mathf.Clamp01((float)curHp / maxHp);
        }
    }

    public void OnMonsterKilled(int configIndex, BaseObject obj)
    {
        // Each kill counts as one for its config index, and the kill display is refreshed right
        // after.
        mScenarioUI.AddMonsterKilled(1, configIndex);
        mScenarioUI.RefreshMonsterKillInfo();
    }

    public void SetTotalMonsters(int total, int targetMonsterIndex, int hintID)
    {
        mScenarioUI.SetTotalMonsters(total, targetMonsterIndex, hintID);
        mScenarioUI.RefreshMonsterKillInfo();
    }

    public void NextWaveStart(int wave, int tipStringID = 0, int param1 = 0, int param2 = 0, int param3 = 0)
    {
        mScenarioUI.SetCurrentWaves(wave, tipStringID, param1, param2, param3);
        mScenarioUI.RefreshWaveInfo();
    }

    public void AddStageBuffs(DataRecord sceneConfig, NiceTable buffConfigTable)
    {
        // A missing scene config or buff table leaves the buff display unchanged.
        if (sceneConfig == null || buffConfigTable == null)
        {
            return;
        }
        mScenarioUI.AddStageBuffs(sceneConfig, buffConfigTable);
        mScenarioUI.ShowStageBuffs();
    }

    public void AddBufferDes(string des)
    {
        // Null or empty descriptions are skipped; each added one shows the info button and
        // rewrites the whole text.
        if (string.IsNullOrEmpty(des))
        {
            return;
        }
        mBufferDesList.Add(des);
        SetVisible("battle_buffer_info_button", true);
        SetText("battle_buffer_des", string.Join("\n", mBufferDesList.ToArray()));
    }

    // 关卡限时: 普通计时
    public void StartCaculateTime(int limitTime)
    {
        // A limit of zero or less hides the clock; otherwise the countdown ends limitTime after
        // the current server time.
        bool bShow = limitTime > 0;
        SetVisible("time_text_normal", bShow);
        SetVisible("common_clock", bShow);
        if (bShow)
        {
            SetCountdownTime("time_text_normal", CommonParam.NowServerTime() + limitTime);
        }
    }

    public void HideTimeCounter()
    {
        StopCountDownTimer();
        mScenarioUI.HideSpecialCountDown();
        SetVisible(false, "time_text_normal", "common_clock");
    }

    public void StopCountDownTimer()
    {
        CountdownUI countdown = GetComponent<CountdownUI>("time_text_normal");
        if (countdown != null)
        {
            countdown.mCallBack = null;
            countdown.enabled = false;
        }
        mScenarioUI.StopCountDown();
    }

    public void SetCountDownTitle(string title)
    {
        // The title is kept so that a later ShowSpecialCountDown passes it along with its end
        // time.
        mCountDownTitle = title;
        mScenarioUI.SetCountDownTitle(title);
    }

    // 特殊倒计时(红色), 到服务器时间 countToServerTime 为止
    public void ShowSpecialCountDown(long countToServerTime)
    {
        mScenarioUI.ShowSpecialCountDown(mCountDownTitle, countToServerTime, null);
    }

    public void ShowStageWellcome()
    {
        if (GameScene.Self == null || GameScene.Self.mConfig == null)
        {
            return;
        }
        ShowFadeText("stage_wellcome", (string)GameScene.Self.mConfig["NAME"]);
    }

    public void ShowAlertText(string text)
    {
        ShowFadeText("alert_text", text);
    }

    // 星级变化: 参数带剩余星数 STAR
    public void StarInfoChange(tEvent evt)
    {
        int star = (int)evt.get("STAR");
        // Star icons 1 to 3 show when their number is at most STAR, e.g. STAR 2 shows the first
        // two and hides the third.
        for (int i = 1; i <= 3; ++i)
        {
            SetVisible("battle_star_" + i.ToString(), i <= star);
        }
    }

    public void VisiblePromptButton(bool bVisible)
    {
        SetVisible("prompt_button", bVisible);
    }

    public void ShowBackTownButton(bool bVisible)
    {
        SetVisible("back_town_button", bVisible);
    }

    private void ShowFadeText(string name, string text)
    {
        GameObject textObj = GetSub(name);
        if (textObj == null)
        {
            return;
        }
        // The object is shown before the fade and hidden again by the fade's end callback; a
        // missing object is skipped, and one without FadeInOut stays visible.
        textObj.SetActiveBetter(true);
        GameCommon.SetUIText(textObj, text);
        FadeInOut fadeInOut = textObj.GetComponent<FadeInOut>();
        if (fadeInOut != null)
        {
            fadeInOut.StartFadeInOut(3, 0.5f, true, 0.0f, delegate
            {
                GameObjectExt.SetActiveBetter(textObj, false);
            }, null);
        }
    }
}
