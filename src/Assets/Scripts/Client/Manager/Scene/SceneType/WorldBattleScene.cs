/*
 * Runs a two-player duel scene. InitData records which side the local player is on, and InitUI
 * moves the player and spawns a boss object near them. When the opponent arrives, OnAttackerEnter
 * spawns a second boss object near them and starts the arena AI with both start positions. Damage
 * is scaled by a global factor, and camera limits go to the area-entry node.
 * WorldBattleSceneWindow shows the opponent's icon and HP, and starts the battle countdown when
 * the server sends the start notice.
 */
using System;
using UnityEngine;
using Logic;
using DataTable;
// 天下第一大乱斗
public class WorldBattleScene : GameScene
{
    public static float msAIMoveDistance = 500;
    public ActiveObject mOtherAttacker;
    /// <summary>
    /// The player's x before InitUI moves them; OnAttackerEnter uses it as the player's AI start x.
    /// </summary>
    public float mRolePosX;
    public bool mbAttacker = true;
    public WorldBattleScene()
    {
    }
    public override bool NeedCheckAreaPos()
    {
        return true;
    }
    public override void AffectDamage(ref int damage)
    {
        // The cast truncates toward zero: 101 with a factor of 0.75 gives 75.75, stored as 75.
        float f = (float)damage * DataCenter.mSceneDamageAffect;
        damage = (int)f;
    }
    public override void InitData(tNiceData data)
    {
        mbAttacker = data["IS_ATTACKER"];   // bool
    }
    public override void InitUI()
    {
        UI.CloseAllWindow();
        UI.OpenWindow("WorldBattleSceneWindow");
        Character.msNowAutoBattle = false;
        Character.Self.mbSuperArmor = false;
        Character.mbLockAreaRange = true;
        ActiveObject boss = ObjectManager.Self.CreateObject(OBJECT_TYPE.eSceneAIObject, -1) as ActiveObject;
        boss.Init(6017, 1);
        boss.SetVisible(true);
        boss.mAnim.StopAtAnim("idle_1");
        Vector3 posCur = Character.Self.GetPosition();
        mRolePosX = Character.Self.GetPosition().x;
        // The two sides start on opposite sides of the stored x. With x 1000 and distance 500, an
        // attacker stands at 500 with the boss at 750 facing +1, and a defender stands at 1500
        // with the boss at 1250 facing -1.
        if (mbAttacker)
        {
            Character.Self.InitPosition(new Vector3(mRolePosX - msAIMoveDistance, posCur.y, 0));
            boss.InitPosition(new Vector3(mRolePosX - msAIMoveDistance * 0.5f, posCur.y, 0));
            boss.SetDirection(1, true);
        }
        else
        {
            Character.Self.SetDirection(-1, false);
            Character.Self.InitPosition(new Vector3(mRolePosX + msAIMoveDistance, posCur.y, 0));
            boss.InitPosition(new Vector3(mRolePosX + msAIMoveDistance * 0.5f, posCur.y, 0));
            boss.SetDirection(-1, true);
        }
        
    }
    public void OnAttackerEnter(ActiveObject obj)
    {
        // Setup runs only for another object; when the local player enters, only the base enter
        // and the window update below run.
        if (Character.Self != obj)
        {
            if (obj.GetCamp() == Character.Self.GetCamp())
            {
                // An opponent in the player's camp is moved to camp 300.
                obj.SetCamp(300);
            }
            mOtherAttacker = obj;
            ActiveObject boss = ObjectManager.Self.CreateObject(OBJECT_TYPE.eSceneAIObject, -2) as ActiveObject;
            boss.Init(6017, 1);
            boss.SetVisible(true);
            boss.mAnim.StopAtAnim("idle_1");
            Vector3 tmpPos = mOtherAttacker.GetPosition();
            // The second boss is offset by half the distance: to the right of the opponent when
            // the local player is the attacker, to the left otherwise.
            if (mbAttacker)
            {
                tmpPos.x += msAIMoveDistance * 0.5f;
            }
            else
            {
                tmpPos.x -= msAIMoveDistance * 0.5f;
            }
			boss.InitPosition(tmpPos);
			boss.SetLookDirection( obj.GetPosition(), true );

            AI_ArenaStartBattle ar = Character.Self.StartAI("AI_ArenaStartBattle") as AI_ArenaStartBattle;
            if (ar != null)
            {
                Vector3 myPos = Character.Self.GetPosition();
                // Uses the stored pre-move x rather than the current one, so the AI gets the
                // original spot as this side's position.
                myPos.x = mRolePosX;
                if (mbAttacker)
                {
                    ar.mAttackerPos = myPos;
                    ar.mChallengerPos = mOtherAttacker.GetPosition();
                }
                else
                {
                    ar.mAttackerPos = mOtherAttacker.GetPosition();
                    ar.mChallengerPos = myPos;
                }
                ar.DoEvent();
            }
        }
        // Runs on every call; mOtherAttacker may still be null, and then ReadyBattle only shows
        // the start info.
        base.ActiveEnterScene(obj);
        WorldBattleSceneWindow battleWindow = UI.GetWindow("WorldBattleSceneWindow") as WorldBattleSceneWindow;
        battleWindow.ReadyBattle(mOtherAttacker);
    }
    public override LinePath GetTargetPosByLength(LinePath line, Vector2 nowPos, Vector2 dir, float len, out Vector2 targetPos)
    {
        // Without a line path the object stays in place; otherwise the walk path finds the point
        // len away, going right when dir.x is positive.
        if (line == null)
        {
            targetPos = nowPos;
            return null;
        }
        return line.mWalkPath.FindPosByLen(nowPos.x, dir.x > 0, Mathf.Abs(len), out targetPos);
    }
    protected override void OnLimitCamera(Vector2 min, Vector2 max)
    {
        Node_CharacterStartEnterArea.SetCameraRange(min, max);
    }
};

class WorldBattleSceneWindow : tWindow
{
    long mStartWaitTime;
    public WorldBattleSceneWindow()
    {
    }
    public override void Init()
    {
        // Routes the server start notice to OnStartBattle, which passes 1800 as the countdown
        // length.
        Net.Register("SC_NotifyWorldBattleSceneStart", new WindowEventFactory(this, "OnStartBattle"));
    }
    public void OnStartBattle(object p)
    {
        StartBattle(1800);
    }
    public override void Open(object param)
    {
        base.Open(param);
        SetVisible("num", false);
        SetVisible("center_defense_info", false);
        SetVisible("start_info", false);
        SetVisible("battle_time_count_down", false);
        // Opening hides the battle info and then shows the start prompt through ReadyBattle(null).
        ReadyBattle(null);
    }
    public override void OnClose()
    {
        base.OnClose();
        CommonBattleWindow commonBattleWindow = UI.GetWindow("CommonBattleWindow") as CommonBattleWindow;
        if (commonBattleWindow != null)
        {
            // Closing also destroys the UI object of the CommonBattleWindow that StartBattle
            // opened.
            UnityEngine.Object.Destroy(commonBattleWindow.mGameObjUI);
        }
    }
    HpBar mOtherHp = new HpBar();
    public void ReadyBattle(ActiveObject other)
    {
        SetVisible("start_info", true);
        SetVisible("center_defense_info", false);
        if (other != null)
        {
            // Role objects use their profession and fashion head icon; other objects use the
            // sprite named by FACE_ATLAS and FACE_ID in their config.
            RoleObject role = other as RoleObject;
            if (role != null)
            {
                UICommon.SetRoleHeadIcon(this.mGameObjUI, "other_icon", role.mProfession, role.GetUsingFashionHeadIndex());
            }
            else
            {
                GameCommon.SetUISpriteEx(mGameObjUI, "other_icon", (string)other.GetConfig("FACE_ATLAS"), (string)other.GetConfig("FACE_ID"));
            }

            // A new HpBar on the opponent is bound to this window's HP labels and slider and
            // seeded with max and current HP.
            other.mUIShowHpBar = new HpBar();
            other.mUIShowHpBar.InitStart(this.GetComponentInChildren<UILabel>("other_cur_hp_label"),
                    this.GetComponentInChildren<UILabel>("other_max_hp_label"),
                    this.GetComponentInChildren<UISlider>("other_hp_bar"),
                    other.GetMaxHp(), other.GetHp());
        }
    }
    public void StartBattle(int time)
    {
        UI.ShowTopMessage(GameCommon.Translate("开始战斗"));
        CommonBattleWindow commonBattleWin = UI.OpenWindow("CommonBattleWindow") as CommonBattleWindow;
        commonBattleWin.SetVisible(false, "auto_battle");
        SetVisible("start_info", false);
        SetVisible("battle_time_count_down", true);
        // The countdown ends at the current server time plus time.
        SetCountdownTime("battle_time_count_down", CommonParam.NowServerTime() + time);
    }
};
