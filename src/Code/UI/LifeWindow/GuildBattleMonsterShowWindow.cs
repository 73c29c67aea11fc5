/*
 * Shows a guild battle monster's details and a 3D preview of it, and sends the attack request.
 * Open takes a GuildBattleUIMonsterData and rejects anything else. Refresh fills the score,
 * refresh-time, fighting, countdown and enter-button widgets and rebuilds the preview model under
 * a fixed object ID. OnClose deletes that model. RefreshAgain lets GuildBattleWindow push newer
 * data for the same monster position. A failed attack asks GuildBattleWindow to push that data
 * again.
 */
using UnityEngine;
using Logic;
public class GuildBattleMonsterShowWindow : tWindow 
{
    /// <summary>
    /// Set by Open, replaced by RefreshAgain and cleared in OnClose; every display method reads it.
    /// </summary>
    private GuildBattleUIMonsterData mMonsterData = null;
    public GuildBattleMonsterShowWindow() {}
    public override void Init()
    {
        EventCenter.StaticRegister("Button_guild_battle_monster_enter_button", new WindowEventFactory(this, "EnterButton"));
    }

    public override void Open(object param)
    {
        // The null check comes before base.Open, so a wrong parameter leaves the window unopened.
        mMonsterData = param as GuildBattleUIMonsterData;
        if (mMonsterData == null) {
            LOG.logError("param error");
            return;
        }

        base.Open(param);
        TweenWindowOpen("black_background");
        Refresh(null);
    }

    public override bool Refresh(object param)
    {
        ShowDetailInfo();
        CreateMonster();
        return true;
    }

    public override void OnClose()
    {
        // Uses the same fixed ID as CreateMonster, so closing removes the preview that was built.
        int monsterID = GetMonsterID();
        GameMonster monster = ObjectManager.Self.GetObject(monsterID) as GameMonster;
        if (monster != null) {
            ObjectManager.Self.DeleteObject(monster);
        }
        mMonsterData = null;
    }

    private void ShowDetailInfo()
    {
        if (mMonsterData == null) {
            return;
        }
        DataTable.DataRecord record = mMonsterData.mRecord;
        if (record == null) {
            LOG.logError("DataRecord is null");
            return;
        }
        //title_text
        string monsterName = (string)record["MONSTER_TYPE"];
        SetText("title_text", monsterName);
        //win_score
        int winPoints = (int)record["WIN_POINTS"];
        SetText("win_score", winPoints.ToString());
        //fail_score
        int failPoints = (int)record["FAIL_POINTS"];
        // A zero or negative fail score hides its label.
        bool isShowFailPoints = (failPoints > 0);
        SetVisible("fail_score", isShowFailPoints);
        if (isShowFailPoints) {
            SetText("fail_score", failPoints.ToString());
        }
        //refresh_space_time
        int refreshTimeSec = (int)record["REFRESH_TIME"];
        // The refresh interval is shown only when the fail score is hidden. For example, 90061
        // seconds gives 1 day, 1 hour, 1 minute and 1 second, shown as the translated day text
        // followed by "1:01:01". 125 seconds gives "02:05", because a zero day or hour part is
        // left out.
        bool isShowRefreshTime = !isShowFailPoints && (refreshTimeSec > 0);
        SetVisible("refresh_space_time", isShowRefreshTime);
        if (isShowRefreshTime) {
            int iDay = refreshTimeSec / 86400;
            int iHour = (refreshTimeSec - iDay * 24 * 3600) / 3600;
            int iMin = (refreshTimeSec - iDay * 24 * 3600 - iHour * 3600) / 60;
            int iSecond = refreshTimeSec - iDay * 24 * 3600 - iHour * 3600 - iMin * 60;
            string timeStr = string.Empty;
	        if (iDay > 0) {
		        timeStr += string.Format(GameCommon.Translate("{0}天"), iDay);
	        }
	        if (iHour > 0) {
		        timeStr += string.Format("{0}:", iHour);
            }
	        timeStr += string.Format("{0:D2}:", iMin);
	        timeStr += string.Format("{0:D2}", iSecond);
            SetText("refresh_space_time", timeStr);
        }
        //fighting_text
        SetVisible("fighting_text", mMonsterData.IsFighting());
        //倒计时
        ShowCountdown();
        //挑战按钮
        ShowEnterButton();
    }

    private void ShowCountdown()
    {
        bool needShowCountdown = NeedShowCountdown();
        SetVisible("count_down", needShowCountdown);
        if (needShowCountdown) {
            // The countdown runs only for a dead monster, toward mNextRefreshTime. EndOfCoundown
            // is called when it ends.
            SetCountdownTime("count_down", mMonsterData.mNextRefreshTime,
                new CallBack(this, "EndOfCoundown"));
        }
    }

    private bool NeedShowCountdown()
    {
        if (mMonsterData == null) {
            return false;
        }
        return mMonsterData.meState == eGuildBattleUIMonsterState.eDead;
    }

    private void ShowEnterButton()
    {
        GameObject handleObj = GetSub("guild_battle_monster_enter_button");
        if (handleObj == null) {
            return;
        }
        // The enter button is hidden while the monster is being fought or while it is dead and
        // waiting to refresh.
        bool show = !mMonsterData.IsFighting() && !NeedShowCountdown();
        GameObjectExt.SetActiveBetter(handleObj, show);
    }

    /// <summary>
    /// Re-evaluates the countdown and button visibility from the current mMonsterData.
    /// </summary>
    public void EndOfCoundown(object param)
    {
        ShowCountdown();
        ShowEnterButton();
    }

    private void CreateMonster()
    {
        if (mMonsterData == null) {
            return;
        }
        int monsterIndex = mMonsterData.GetMonsterIndex();
        // An index of zero or below means no model is built.
        if (monsterIndex <= 0) {
            return;
        }
        GameObject parent = GetSub("monster_point");
        if (parent == null) {
            return;
        }
        // Any earlier object under this ID is torn down and unregistered first, so only one
        // preview exists at a time.
        int monsterID = GetMonsterID();
        GameMonster monster = ObjectManager.Self.GetObject(monsterID) as GameMonster;
        if (monster != null) {
			monster.OnDestroy();
			if (monster.mMainObject != null) {
				GameObject.Destroy(monster.mMainObject);
			}
			ObjectManager.Self.RemoveObject(monsterID);
            monster = null;
        }
        // The preview is scaled by 60 so it fits the UI.
        monster = UICommon.CreatUIMonsterObject(monsterIndex, monsterID, parent, 16);
        monster.mMainObject.transform.localScale = Vector3.one * 60f;
        monster.ShowShadow(true);
    }

    private int GetMonsterID()
    {
        // Shared by CreateMonster and OnClose to find the preview object.
        return -600 ;
    }

    public void RefreshAgain(GuildBattleUIMonsterData monsterData)
    {
        // Updates are ignored while the window is closed or when they concern a different monster
        // position.
        if (!IsOpen()) {
            return;
        }
        if (monsterData == null) {
            LOG.logError("param error");
            return;
        }
        if (mMonsterData == null || monsterData.mePos != mMonsterData.mePos) {
            return;
        }
        mMonsterData = monsterData;
        Refresh(null);
    }

    public void EnterButton(NiceData data)
    {
        // The remaining battle count is checked before anything is sent.
        if (CharacterGameData.Self.mRoleGuildData.mBattleCount <= 0) {
            UI.ShowTopMessage(GameCommon.Translate("本次公会战次数已用完!"));
            return;
        }
        if (mMonsterData == null) {
            return;
        }
        // The position is captured here so the callback still has it if mMonsterData is cleared by
        // closing.
        eGuildBattleUIMonsterPos monsterPos = mMonsterData.mePos;

        NetRequest netRequest = Net.StartEvent("CS_ReqeustGuildBattleAttackMonster") as NetRequest;
        netRequest.set("MONSTER_POS", (int)monsterPos);
        netRequest.Start(resp => {
            bool result = (bool)resp.get("RESULT");
            // On failure the error is shown and GuildBattleWindow is asked to resend this
            // position's data. A successful result does nothing here.
            if (!result) {
                string error = (string)resp.get("ERROR");
                UI.ShowTopMessage(error);
                GuildBattleWindow window = UI.GetWindow("GuildBattleWindow") as GuildBattleWindow;
                if (window != null && window.IsOpen()) {
                    window.RefreshAgainMonsterShowWindow(monsterPos);
                }
            }
        });
    }
}
