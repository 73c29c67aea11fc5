/*
 * One-on-one arena battle scene, plus the AI script that walks the local character in. InitUI
 * places the character and a scene object (ID -1, config 6017) on the attacker or defender side of
 * mRolePosX. When the opponent enters, OnAttackerEnterArena adds a second such object (ID -2) and
 * runs AI_ArenaStartBattle on the character. That AI plays idle_1, waits, walks the character to
 * mRolePosX, plays idle_2, waits again, then reports ready and locks the movement area around both
 * fighters. SC_NotifyArenaStart then calls StartBattle, which starts every living object that is
 * not a role.
 */
using UnityEngine;

public class AI_ArenaStartBattle : ObjectAI
{
    /// <summary>
    /// Tells the two timer expiries apart: the first starts the walk and the second finishes the
    /// AI.
    /// </summary>
    private bool mbEnter;
    public Vector3 mAttackerPos = Vector3.zero;
    public Vector3 mChallengerPos = Vector3.zero;

    public override bool _DoEvent()
    {
        // Object -1 is the scene object created in ArenaScene.InitUI.
        BaseObject obj = ObjectManager.Self.GetObject(-1);
        if (obj != null)
            obj.PlayAnim("idle_1");

        WaitTime(1.2f);
        return true;
    }


    public override bool OnMoveEnd()
    {
        BaseObject obj = ObjectManager.Self.GetObject(-1);
        if (obj != null)
            obj.PlayAnim("idle_2");

        WaitTime(0.8f);
        // Returns false after arming a 0.8 s wait. When that wait expires, _OnTimeOver runs with
        // mbEnter already set and finishes the AI.
        return false;
    }

    public override void _OnTimeOver()
    {
        if (!mbEnter)
        {
            mbEnter = true;

            ArenaScene arenScene = GameScene.Self as ArenaScene;
            if (arenScene != null)
            {
                Vector3 pos = Character.Self.GetPosition();
                CharacterGameData.Self.mbAutoMoving = true;
                // Passing this as the mover's owner makes OnMoveEnd run on arrival. Auto-moving is
                // flagged for the walk and cleared in _OnFinish.
                Character.Self.MoveTo(new Vector3(arenScene.mRolePosX, pos.y, 0), this);
            }
            else
            {
                WorldBattleScene battleScene = GameScene.Self as WorldBattleScene;
                if (battleScene != null)
                {
                    Vector3 pos = Character.Self.GetPosition();
                    CharacterGameData.Self.mbAutoMoving = true;
                    Character.Self.MoveTo(new Vector3(battleScene.mRolePosX, pos.y, 0), this);
                }
                else
                    Finish();
            }
        }
        else
            Finish();
    }

    public override bool _OnFinish()
    {
        CharacterGameData.Self.mbAutoMoving = false;
        Logic.tEvent respEvent = Logic.EventCenter.Self.StartDefaultEvent("SC_NotifyBattleSceneReadyOk");

        respEvent.Start();

        // The area box widens x by 0.3 of msAIMoveDistance on each side and y by 2000. Example
        // with distance 500: attacker x 1000 and challenger x 1500 give min x 850 and max x 1650.
        float posOffsetX = ArenaScene.msAIMoveDistance * 0.3f;
        Vector3 attackerPos = mAttackerPos;
        Vector3 challengerPos = mChallengerPos;
        attackerPos.x -= posOffsetX;
        attackerPos.y -= 2000;
        challengerPos.x += posOffsetX;
        challengerPos.y += 2000;
        Character.mAreaMin = attackerPos;
        Character.mAreaMax = challengerPos;
        Character.mbLockAreaRange = true;
        return true;
    }
}

public class ArenaScene : GameScene
{
    /// <summary>
    /// Set from the ARENA_ID field in InitData.
    /// </summary>
    public static int msArenaID;
    /// <summary>
    /// Base spacing. The character starts this far from mRolePosX, the scene object half as far,
    /// and the area lock widens by 0.3 of it.
    /// </summary>
    public static float msAIMoveDistance = 500;
    public ActiveObject mOtherAttacker;
    public float mRolePosX = 0.0f;
    public bool mbAttacker = true;

    /// <summary>
    /// Maps each message name to its handler class, and the AI name to AI_ArenaStartBattle.
    /// </summary>
    public static void RegisterNetEvent()
    {
        Net.Register("CS_RequestEnterArena", new Logic.DefineFactory<CS_RequestEnterArena>(0, true));
        Net.Register("SC_NotifyArenaResult", new Logic.DefineFactory<SC_NotifyArenaResult>(0, true));
        Net.Register("SC_NotityArenaFinish", new Logic.DefineFactory<SC_NotityArenaFinish>(0, true));
        Net.Register("SC_NotifyArenaStart", new Logic.DefineFactory<SC_NotifyArenaStart>(0, true));
        Net.Register("SC_NotifyStartArenaActivity", new Logic.DefineFactory<SC_NotifyStartArenaActivity>(0, true));
        Logic.EventCenter.StaticRegister("AI_ArenaStartBattle", new Logic.DefineFactory<AI_ArenaStartBattle>(0, true));
    }

    public override bool NeedCheckAreaPos()
    {
        return true;
    }

    public override void AffectDamage(ref int damage)
    {
        // Damage is scaled and truncated toward zero: 3 with a factor of 0.5 gives 1.5, then 1.
        float beAttackDamage = (float)damage * DataCenter.mSceneDamageAffect;
        damage = (int)beAttackDamage;
    }

    public override void InitData(tNiceData data)
    {
        msArenaID = (int)data["ARENA_ID"];
        // Reset to the attacker side on every scene load; InitUI reads it.
        mbAttacker = true;
    }

    public override void InitUI()
    {
        UI.CloseAllWindow();
        UI.OpenWindow("ArenaBattleWindow");
        Character.msNowAutoBattle = false;
        Character.Self.mbSuperArmor = false;
        Character.mbLockAreaRange = true;

        ActiveObject obj = ObjectManager.Self.CreateObject(OBJECT_TYPE.eSceneAIObject, -1) as ActiveObject;
        obj.Init(6017, 1);
        obj.SetVisible(true);
        obj.mAnim.StopAtAnim("idle_1");
        Vector3 pos = Character.Self.GetPosition();
        // mRolePosX keeps the character's original x as the arena centre. Later placements and the
        // walk-in are measured from it.
        mRolePosX = Character.Self.GetPosition().x;

        // Attacker side: with the default distance, the character goes to centre minus 500 and the
        // object to minus 250, facing right. The defender side mirrors both to the plus side,
        // facing left.
        if (mbAttacker)
        {
            Character.Self.InitPosition(new Vector3(mRolePosX - ArenaScene.msAIMoveDistance, pos.y, 0));
            obj.InitPosition(new Vector3(mRolePosX - ArenaScene.msAIMoveDistance * 0.5f, pos.y, 0));
            obj.SetDirection(1, true);
        }
        else
        {
            Character.Self.SetDirection(-1);
            Character.Self.InitPosition(new Vector3(mRolePosX + ArenaScene.msAIMoveDistance, pos.y, 0));
            obj.InitPosition(new Vector3(mRolePosX + ArenaScene.msAIMoveDistance * 0.5f, pos.y, 0));
            obj.SetDirection(-1, true);
        }
    }

    public void OnAttackerEnterArena(ActiveObject obj)
    {
        // Only a remote fighter sets up the opponent. The local character entering gets only the
        // common handling below.
        if (Character.Self != obj)
        {
            mOtherAttacker = obj;
            ActiveObject other = ObjectManager.Self.CreateObject(OBJECT_TYPE.eSceneAIObject, -2) as ActiveObject;
            other.Init(6017, 1);
            other.SetVisible(true);
            other.mAnim.StopAtAnim("idle_1");
            Vector3 pos = mOtherAttacker.GetPosition();
            // The second object stands half the distance from the opponent, on the centre side:
            // plus for an attacker, minus for a defender.
            if (mbAttacker)
                pos.x += ArenaScene.msAIMoveDistance * 0.5f;
            else
                pos.x -= ArenaScene.msAIMoveDistance * 0.5f;

            other.InitPosition(pos);
            other.SetLookDirection(obj.GetPosition(), true);
            AI_ArenaStartBattle ai = Character.Self.StartAI("AI_ArenaStartBattle") as AI_ArenaStartBattle;
            if (ai != null)
            {
                Vector3 rolePos = Character.Self.GetPosition();
                rolePos.x = mRolePosX;
                // The positions are ordered so the area lock in _OnFinish takes min from the
                // attacker side and max from the challenger side. The local side uses mRolePosX as
                // its x because the character is about to walk there.
                if (mbAttacker)
                {
                    ai.mAttackerPos = rolePos;
                    ai.mChallengerPos = mOtherAttacker.GetPosition();
                }
                else
                {
                    ai.mAttackerPos = mOtherAttacker.GetPosition();
                    ai.mChallengerPos = rolePos;
                }
                ai.DoEvent();
            }
        }
        ActiveEnterScene(obj);

        ArenaBattleWindow wnd = UI.GetWindow("ArenaBattleWindow") as ArenaBattleWindow;
        wnd.ReadyBattle(mOtherAttacker);
    }

    public void StartBattle(int time)
    {
        UI.ShowTopMessage(GameCommon.Translate("开始战斗"));
        ArenaBattleWindow wnd = UI.GetWindow("ArenaBattleWindow") as ArenaBattleWindow;
        wnd.StartBattle(time);
        foreach (BaseObject obj in ObjectManager.Self.mObjectMap.Values)
        {
            // Roles and dead objects stay unstarted; everything else, including the scene objects,
            // is started.
            if ((obj is RoleObject) || obj.IsDead())
                continue;
            obj.Start();
        }
    }

    public override LinePath GetTargetPosByLength(LinePath line, Vector2 nowPos, Vector2 dir, float len, out Vector2 targetPos)
    {
        // With no path the object stays where it is and no path is returned. Otherwise it moves
        // along the path in x only, using the absolute length and the sign of dir.x.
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
