// Stands in for the game server's escort (YABIAO), a stage of the activity stages (ActivityStageServer): the role's cart, of a
// BiaoChe quality drawn by its WEIGHT (its MonsterConfig row MONSTER, the GOLDS it brings), goes along the stage's path from where
// the role stands to ESCORT_DISTANCE further (SC_ActiveMove) while the stage's monsters (MONSTER MONSTER_NUM times, standing
// along the path) go for it and the role guards it; the cart arrives: won, with its GOLDS; the cart or the role dies: lost
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public EscortServer mEscortServer = null;

    partial void RegisterEscortServer()
    {
        mEscortServer = new EscortServer(this);
    }
}

public class EscortServer
{
    // how far the cart goes, and the monsters' spacing along its way
    public const float ESCORT_DISTANCE = 1600f;
    public const float MONSTER_SPACE = 400f;

    GameServer mServer;
    Random mRandom = new Random();
    // the carts of the escorts going on, by their fights, and the fights whose carts move
    Dictionary<ServerScene, ServerObject> mCartMap = new Dictionary<ServerScene, ServerObject>();
    List<ServerScene> mMovingList = new List<ServerScene>();

    public EscortServer(GameServer server)
    {
        mServer = server;
        server.mProcessFunction += Process;
    }

    // the escort's fight begins with its cart and monsters, and ends by its own rule
    public void Escort(ServerScene scene)
    {
        scene.mBegin = Begin;
        scene.mDead = Dead;
    }

    // a BiaoChe quality drawn by the rows' WEIGHT
    DataRecord DrawCart()
    {
        int total = 0;
        foreach (DataRecord record in DataCenter.mBiaoChe.GetAllRecord().Values)
        {
            total += (int)record["WEIGHT"];
        }
        int draw = mRandom.Next(total);
        foreach (DataRecord record in DataCenter.mBiaoChe.GetAllRecord().Values)
        {
            draw -= (int)record["WEIGHT"];
            if (draw < 0)
            {
                return record;
            }
        }
        return null;
    }

    // the client gets the role's cart (eYaBiaoChe in the role's camp: its owner and QUALITY) and the monsters along its way, the
    // fight's state and its area
    void Begin(ServerScene scene)
    {
        ServerRole role = scene.mRole;
        DataRecord quality = DrawCart();
        ServerObject cart = mServer.mBattleServer.NewMonster(scene, (int)quality["MONSTER"], scene.mPlayer.mX);
        cart.mType = OBJECT_TYPE.eYaBiaoChe;
        cart.mTargetX = scene.mPlayer.mX + ESCORT_DISTANCE;
        cart.mData = new NiceData();
        cart.mData.set("GOLDS", (int)quality["GOLDS"]);
        scene.mMonsterTarget = cart;
        mCartMap[scene] = cart;

        NiceTable objectTable = new NiceTable();
        objectTable.LoadTableFromText(LoginServer.OBJECT_TABLE_FIELD);
        DataRecord record = mServer.mBattleServer.MonsterRecord(objectTable, scene, cart);
        NiceData data = record.getObject("DATA") as NiceData;
        data.set("OWNER_DBID", role.mDBID);
        data.set("OWNER_NAME", role.mName);
        data.set("QUALITY", quality.getIndex());
        record.set("NAME", role.mName);
        record.set("DIR", 1f);
        record.set("CAMP", BattleServer.ROLE_CAMP);
        for (int i = 0; i < (int)scene.mConfig["MONSTER_NUM"]; ++i)
        {
            float x = scene.mPlayer.mX + BattleServer.MONSTER_START_X + MONSTER_SPACE * i;
            mServer.mBattleServer.MonsterRecord(objectTable, scene, mServer.mBattleServer.NewMonster(scene, (int)scene.mConfig["MONSTER"], x));
        }
        mServer.mBattleServer.CreateActive(scene, role, objectTable, true);

        mServer.mBattleServer.SendState(scene);
        tEvent area = mServer.mEventCenter.StartDefaultEvent("SC_StartEnterArea");
        area.set("AREA_ID", 0);
        area.set("MIN_X", (int)scene.mPlayer.mX);
        area.set("MIN_Y", -BattleServer.AREA_HEIGHT);
        area.set("MAX_X", (int)(cart.mTargetX + BattleServer.MONSTER_START_X));
        area.set("MAX_Y", BattleServer.AREA_HEIGHT);
        area.set("GO_DIR", (int)eGoDirection.eGoRight);
        mServer.mRoleServer.Send(role, area);
        LOG.log("Escort > " + role.mName + " " + (string)quality["NAME"]);
    }

    // the escort is lost with its cart or its role; its monsters just die
    void Dead(ServerScene scene, ServerObject dead)
    {
        if (dead == scene.mPlayer || dead == scene.mMonsterTarget)
        {
            mCartMap.Remove(scene);
            mMovingList.Remove(scene);
            mServer.mBattleServer.Settle(scene, false, false);
        }
    }

    // the carts go their way once the fight begins (SC_ActiveMove: to their end at their speed); one that arrives wins its escort
    // its GOLDS
    void Process(float secondTime)
    {
        foreach (KeyValuePair<ServerScene, ServerObject> escort in new List<KeyValuePair<ServerScene, ServerObject>>(mCartMap))
        {
            ServerScene scene = escort.Key;
            ServerObject cart = escort.Value;
            if (scene.mbOver || scene.mRole.mScene != scene)
            {
                mCartMap.Remove(scene);
                mMovingList.Remove(scene);
                continue;
            }
            if (scene.mTime < 0f)
            {
                continue;
            }
            if (!mMovingList.Contains(scene))
            {
                mMovingList.Add(scene);
                tEvent move = mServer.mEventCenter.StartDefaultEvent("SC_ActiveMove");
                move.set("ID", cart.mID);
                move.set("X", cart.mX);
                move.set("Y", cart.mY);
                move.set("PATH", 0);
                move.set("DEST_X", cart.mTargetX);
                move.set("DEST_Y", cart.mY);
                move.set("DEST_SPEED", cart.mMoveSpeed);
                move.set("DEST_DIR", 1);
                move.set("ANIM", string.Empty);
                move.set("STOP", false);
                mServer.mRoleServer.Send(scene.mRole, move);
            }
            cart.mX = Math.Min(cart.mTargetX, cart.mX + cart.mMoveSpeed * secondTime);
            if (cart.mX >= cart.mTargetX)
            {
                mCartMap.Remove(scene);
                mMovingList.Remove(scene);
                scene.mDropList.Add(new int[] { (int)RESOURCE_TYPE.RESOURCE_GOLD, 0, (int)cart.mData["GOLDS"] });
                mServer.mBattleServer.Settle(scene, true, false);
            }
        }
    }
}
