// Stands in for the game server's town scene: where each role stands and how fast it walks (CharBase's MOVE_SPEED),
// its walking told to the others in the town (CS_ActiveMove, CS_SyncPosition -> SC_ActiveMove, SC_SyncPosition),
// and the players who come (SC_CreateActive's object list: each sees the others with their names) and go
// (SC_NotifyPlayerLeaveScene)
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public TownSceneServer mTownSceneServer = null;

    partial void RegisterTownSceneServer()
    {
        mTownSceneServer = new TownSceneServer(this);
    }
}

public partial class ServerRole
{
    // where it stands in the town: a new role at the town's entry
    public float mTownX = TownSceneServer.TOWN_ENTRY_X;
    public float mTownY = TownSceneServer.TOWN_ENTRY_Y;
}

public class TownSceneServer
{
    // the town's entry: the cell of the walk map (MapPath/main_town) that a new role stands on
    public const float TOWN_ENTRY_X = 0f;
    public const float TOWN_ENTRY_Y = 0f;

    GameServer mServer;
    // told of a role in the town that stands somewhere else now (`+=` a job's function)
    public delegate void RoleFunction(ServerRole role);
    public RoleFunction mRoleMovedFunction = null;
    // the roles in the town, and the connection of each
    Dictionary<ServerRole, GameClientNet> mTownRoleMap = new Dictionary<ServerRole, GameClientNet>();

    public TownSceneServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestRoleData", EnterTown);
        server.RegisterEvent("CS_ActiveMove", ActiveMove);
        server.RegisterEvent("CS_SyncPosition", SyncPosition);
        server.mClientClosedFunction += ClientClosed;
        // the client numbers these events' data (tArrayDataNetEvent)
        foreach (string name in new string[] { "CS_ActiveMove", "CS_SyncPosition", "SC_SyncPosition", "SC_CreateActive" })
        {
            server.mEventCenter.RegisterEvent(name, new DefineFactory<tArrayDataNetEvent>());
        }
    }

    public float GetMoveSpeed(ServerRole role)
    {
        return (float)DataCenter.mCharBase.GetData(role.mProfession, "MOVE_SPEED");
    }

    // the role's character stands where the role stood and walks at its speed; it sees the others in the town, and
    // they see it
    public void EnterTown(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if ((int)resp["RESULT"] != (int)ERROR_CODE.ERROR_NONE || role == null)
        {
            return;
        }
        foreach (tEvent evt in client.mAfterAnswerList)
        {
            if (evt.GetEventName() == "SC_CreateMainCharacter" || evt.GetEventName() == "SC_CreateActive")
            {
                evt.set("X", role.mTownX);
                evt.set("Y", role.mTownY);
                evt.set("MOVE_SPEED", GetMoveSpeed(role));
            }
            NiceData attribute = evt.getObject("DATA") as NiceData;
            if (evt.GetEventName() == "SC_CreateMainCharacter" && attribute != null)
            {
                attribute.set(CHAR_ATTR_INDEX.ATTR_MOVE_SPEED.ToString(), (int)GetMoveSpeed(role));
            }
        }
        LeaveTown(role);
        if (mTownRoleMap.Count > 0)
        {
            client.mAfterAnswerList.Add(CreateActive(new List<ServerRole>(mTownRoleMap.Keys)));
        }
        foreach (ServerRole other in mTownRoleMap.Keys)
        {
            mServer.mRoleServer.Send(other, CreateActive(new List<ServerRole> { role }));
        }
        mTownRoleMap[role] = client;
    }

    // SC_CreateActive with the roles as its object list (OBJECT_LIST, its layout LoginServer's OBJECT_TABLE_FIELD)
    tEvent CreateActive(List<ServerRole> roleList)
    {
        NiceTable objectTable = new NiceTable();
        objectTable.LoadTableFromText(LoginServer.OBJECT_TABLE_FIELD);
        foreach (ServerRole role in roleList)
        {
            DataRecord record = objectTable.CreateRecord(role.mObjectID);
            record.set("DBID", role.mDBID);
            record.set("NAME", role.mName);
            record.set("GENDER", role.mGender);
            record.set("TYPE", (int)OBJECT_TYPE.eROLE);
            record.set("CONFIG", role.mProfession);
            record.set("MOVE_SPEED", GetMoveSpeed(role));
            record.set("MAX_HP", role.mMaxHp);
            record.set("HP", role.mMaxHp);
            record.set("LEVEL", role.mLevel);
            record.set("X", role.mTownX);
            record.set("Y", role.mTownY);
            record.set("DIR", 1f);
            NiceData attribute = new NiceData();
            attribute.set(CHAR_ATTR_INDEX.ATTR_MAX_HP.ToString(), role.mMaxHp);
            attribute.set(CHAR_ATTR_INDEX.ATTR_MOVE_SPEED.ToString(), (int)GetMoveSpeed(role));
            attribute.set("OCCUPATION", role.mProfession);
            SetPet(role, attribute);
            record.set("DATA", attribute);
        }
        DataBuffer data = new DataBuffer(1024);
        objectTable.serialize(ref data);
        tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_CreateActive");
        evt.set(0, data);
        return evt;
    }

    // the role's pet in battle as the others see it (PET_ID, PET_EVOLVE, PET_LEVEL, PET_NAME, PET_TIP; none: PET_ID 0)
    public void SetPet(ServerRole role, tNiceData data)
    {
        DataRecord pet = mServer.mPetServer.GetUsingPet(role);
        data.set("PET_ID", pet == null ? 0 : (int)pet["PET_INDEX"]);
        data.set("PET_EVOLVE", pet == null ? 0 : (int)pet["EVOLVE"]);
        data.set("PET_LEVEL", pet == null ? 0 : (int)pet["LEVEL"]);
        data.set("PET_NAME", pet == null ? string.Empty : (string)pet["NAME"]);
        data.set("PET_TIP", pet == null ? string.Empty : (string)pet["TIP"]);
    }

    // sends the others in the town of the role (none while it is not there) the event that fill fills
    public void SendToOthers(ServerRole role, string eventName, Action<tEvent> fill)
    {
        if (!mTownRoleMap.ContainsKey(role))
        {
            return;
        }
        foreach (ServerRole other in mTownRoleMap.Keys)
        {
            if (other != role)
            {
                tEvent evt = mServer.mEventCenter.StartDefaultEvent(eventName);
                fill(evt);
                mServer.mRoleServer.Send(other, evt);
            }
        }
    }

    // the role leaves the town (its client closed, or it enters another scene): the others see it go
    public void LeaveTown(ServerRole role)
    {
        if (!mTownRoleMap.Remove(role))
        {
            return;
        }
        foreach (ServerRole other in mTownRoleMap.Keys)
        {
            tEvent leave = mServer.mEventCenter.StartDefaultEvent("SC_NotifyPlayerLeaveScene");
            leave.set("ID", role.mObjectID);
            leave.set("SCENE_INDEX", RoleServer.TOWN_SCENE_INDEX);
            mServer.mRoleServer.Send(other, leave);
        }
    }

    void ClientClosed(GameClientNet client)
    {
        foreach (KeyValuePair<ServerRole, GameClientNet> town in mTownRoleMap)
        {
            if (town.Value == client)
            {
                LeaveTown(town.Key);
                return;
            }
        }
    }

    // the role in the town of the client, if the object is its character
    ServerRole GetTownRole(GameClientNet client, int objectID)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        GameClientNet townClient;
        return role != null && role.mObjectID == objectID && mTownRoleMap.TryGetValue(role, out townClient) && townClient == client ? role : null;
    }

    // a step of the character (ID, X, Y, PATH, DEST_X, DEST_Y): from X, Y it walks to DEST_X, DEST_Y, where it stands
    // once the step is done (the client tells no stop in the town)
    void ActiveMove(GameClientNet client, tEvent evt)
    {
        ServerRole role = GetTownRole(client, (int)evt.get(0));
        if (role == null)
        {
            return;
        }
        role.mTownX = (float)evt.get(4);
        role.mTownY = (float)evt.get(5);
        if (mRoleMovedFunction != null)
        {
            mRoleMovedFunction(role);
        }
        foreach (ServerRole other in mTownRoleMap.Keys)
        {
            if (other != role)
            {
                mServer.mRoleServer.Send(other, MoveEvent(role, evt, GetMoveSpeed(role)));
            }
        }
    }

    // the step as the other clients see it (SC_ActiveMove), at that speed
    public tEvent MoveEvent(ServerRole role, tEvent evt, float speed)
    {
        tEvent move = mServer.mEventCenter.StartDefaultEvent("SC_ActiveMove");
        move.set("ID", role.mObjectID);
        move.set("X", (float)evt.get(1));
        move.set("Y", (float)evt.get(2));
        move.set("PATH", 0);
        move.set("DEST_X", (float)evt.get(4));
        move.set("DEST_Y", (float)evt.get(5));
        move.set("DEST_SPEED", speed);
        move.set("ANIM", string.Empty);
        move.set("STOP", false);
        return move;
    }

    // the character's position and action (ID, X, Y, PATH, ACTION, RIGHT, -, ON_GROUND)
    void SyncPosition(GameClientNet client, tEvent evt)
    {
        ServerRole role = GetTownRole(client, (int)evt.get(0));
        if (role == null)
        {
            return;
        }
        role.mTownX = (float)evt.get(1);
        role.mTownY = (float)evt.get(2);
        if (mRoleMovedFunction != null)
        {
            mRoleMovedFunction(role);
        }
        foreach (ServerRole other in mTownRoleMap.Keys)
        {
            if (other != role)
            {
                tEvent sync = mServer.mEventCenter.StartDefaultEvent("SC_SyncPosition");
                sync.set(0, role.mObjectID);
                sync.set(1, role.mTownX);
                sync.set(2, role.mTownY);
                sync.set(3, 0);
                sync.set(4, (int)evt.get(4));
                sync.set(5, (bool)evt.get(5));
                sync.set(7, true);
                mServer.mRoleServer.Send(other, sync);
            }
        }
    }
}
