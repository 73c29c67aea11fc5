// Stands in for the game server's PVP ladder: each role's place on it (given at its first look, below all others), the best
// place it held and its honour; its tickets (PVP_DAY_TICKETS a day, more bought with diamonds, CS_RequestTicketCount,
// CS_BuyPVPTicket); the opponents ranked next above it (CS_RequestPVPPlayer); a fight with one of them (CS_RequestStartPVP:
// refused without a ticket, or when the opponent's place has changed), in which the server's AI plays the opponent's role
// (BattleServer); its end (SC_PVPFinish: a win over a better-placed role takes its place; the level's honour, the diamonds of a
// new best place), the records of both (CS_RequestPVPRecord) and the way back to the PVP window (CS_NotifyClosePVP); the seasons,
// on the server's clock (GameServer.txt's PVP_SEASON_TIME, each day): at a season's end each placed role gets its level's season
// honour (PVPRankingConfig) and is told its place when it next enters the town (SEASON_REFRESH_RANKING)
using System;
using System.Collections.Generic;
using DataTable;
using Logic;

public partial class GameServer
{
    public PVPServer mPVPServer = null;

    partial void RegisterPVPServer()
    {
        mPVPServer = new PVPServer(this);
    }
}

public partial class ServerRole
{
    // the best place it held on the ladder (0: none yet), its honour, its tickets left and bought on the day they count for, the
    // place it is told at the season's start (0: nothing to tell), the role it fights, its records (PVPRecordWindow: RESULT 1 won,
    // MODE 1 it attacked, 2 it was attacked, RANKING the place it rose to, minus the place it fell to, 0 none)
    public int mPVPMaxRank;
    public int mPVPHonor;
    public int mPVPTicket;
    public int mPVPBuyTicket;
    public DateTime mPVPTicketDay;
    public int mPVPSeasonRank;
    public ServerRole mPVPTarget;
    public NiceTable mPVPRecordTable = StageServer.NewTable("INDEX:INT RESULT:INT OTHER_NAME:STRING MODE:INT RANKING:INT");
}

public class PVPServer
{
    // the PVP fight's scene (SceneConfig), the tickets of a day, a bought ticket's price step (PVPWindow.BuyTicket: the n-th of a
    // day costs n times it), the opponents offered, how near the opponent's role comes to attack, the seconds the client counts
    // down before the fight (PVPBattle: 3, 2, 1, fight)
    public const int PVP_SCENE_INDEX = 17001;
    public const int PVP_DAY_TICKETS = 5;
    public const int TICKET_PRICE = 20;
    public const int OPPONENTS = 4;
    public const float ROLE_ATTACK_RANGE = 100f;
    public const float READY_TIME = 4.5f;
    // the ends of the walk path of the PVP and arena fights' scene (MapPath/pvp_arena), the area their roles move in
    public const int AREA_MIN_X = -800;
    public const int AREA_MAX_X = 1400;

    GameServer mServer;
    // the ladder, the first the best
    public List<ServerRole> mRankList = new List<ServerRole>();
    // the server's clock when the season's end was last looked for
    DateTime mSeasonClock;

    public PVPServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_RequestTicketCount", TicketCount);
        server.Register("CS_BuyPVPTicket", BuyTicket);
        server.Register("CS_RequestPVPPlayer", PVPPlayer);
        server.Register("CS_RequestStartPVP", StartPVP);
        server.Register("CS_RequestPVPRecord", Record);
        server.RegisterEvent("CS_NotifyClosePVP", ClosePVP);
        server.Register("CS_RequestRoleData", TellSeason);
        server.Register("CS_SceneSettlementDone", TellSeason);
        server.mProcessFunction += Process;
        server.mRoleServer.mPlayerDataFunction += FillPlayerData;
        mSeasonClock = server.Now();
    }

    // HORNOR_POINT: the honour it has to spend (the PVP shop)
    void FillPlayerData(ServerRole role, ArrayNiceData playerData)
    {
        playerData.set((int)CS_RequestRoleData.PLAYER_DATA.HORNOR_POINT, role.mPVPHonor);
    }

    // the role's place on the ladder (1 the best), given below all others the first time
    public int Rank(ServerRole role)
    {
        if (!mRankList.Contains(role))
        {
            mRankList.Add(role);
        }
        return mRankList.IndexOf(role) + 1;
    }

    // the level of that place: the first PVPRankingConfig row whose RANK it reaches (RANK 0: any place)
    public DataRecord RankConfig(int rank)
    {
        int level;
        return PVPScene.GetPVPLevelByRanking(rank, out level);
    }

    // the tickets of a new day
    void UpdateTicket(ServerRole role)
    {
        if (role.mPVPTicketDay != mServer.Now().Date)
        {
            role.mPVPTicketDay = mServer.Now().Date;
            role.mPVPTicket = PVP_DAY_TICKETS;
            role.mPVPBuyTicket = 0;
        }
    }

    // TICKET: the tickets left, PVP_BUY_TICKET: those bought today
    void TicketCount(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null)
        {
            UpdateTicket(role);
            resp.set("TICKET", role.mPVPTicket);
            resp.set("PVP_BUY_TICKET", role.mPVPBuyTicket);
        }
    }

    // RESULT: a ticket bought for the price of the day's next, only when none is left
    void BuyTicket(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null)
        {
            UpdateTicket(role);
        }
        int cost = role == null ? 0 : (role.mPVPBuyTicket + 1) * TICKET_PRICE;
        bool bBought = role != null && role.mPVPTicket <= 0 && role.mDiamond >= cost;
        resp.set("RESULT", bBought);
        if (bBought)
        {
            role.mDiamond -= cost;
            ++role.mPVPBuyTicket;
            ++role.mPVPTicket;
            mServer.mRoleServer.SendRoleChanged(role);
        }
    }

    // NOW_RANK, MAX_RANK, HORNOR_POINT, and the opponents: the roles placed next above (at the top, next below), COUNT of them,
    // PLAYER_DATA each: id, name, gender, level, fight power, place, occupation, best place, equipment (the pieces worn)
    void PVPPlayer(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role == null)
        {
            return;
        }
        int index = Rank(role) - 1;
        role.mPVPMaxRank = role.mPVPMaxRank == 0 ? index + 1 : Math.Min(role.mPVPMaxRank, index + 1);
        DataBuffer data = new DataBuffer(256);
        int count = 0;
        for (int i = Math.Max(0, Math.Min(index - OPPONENTS, mRankList.Count - 1 - OPPONENTS)); i < mRankList.Count && count < OPPONENTS; ++i)
        {
            if (i == index)
            {
                continue;
            }
            ServerRole other = mRankList[i];
            List<int> wornList = new List<int>();
            foreach (DataRecord equip in other.mEquipTable.GetAllRecord().Values)
            {
                if ((int)equip["USE_SLOT"] != 0)
                {
                    wornList.Add((int)equip["EQUIP_INDEX"]);
                }
            }
            int[] equipList = wornList.ToArray();
            data.write(other.mDBID);
            data.writeString(other.mName);
            data.write((byte)other.mGender);
            data.write(other.mLevel);
            data.write(mServer.mEquipServer.GetFightPower(other));
            data.write(i + 1);
            data.write((short)other.mProfession);
            data.write(other.mPVPMaxRank);
            data.writeIntArray(ref equipList);
            ++count;
        }
        resp.set("NOW_RANK", index + 1);
        resp.set("MAX_RANK", role.mPVPMaxRank);
        resp.set("HORNOR_POINT", role.mPVPHonor);
        resp.set("COUNT", count);
        resp.set("PLAYER_DATA", data);
    }

    // a fight with PLAYER_DBID, if the role has a ticket (else COUNT_ERROR) and the opponent still holds CHAR_RANKING (else
    // ERROR: the text of why not); RESULT: it begins: the client loads the PVP scene, where the opponent's role stands facing it
    void StartPVP(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        ServerRole other = mServer.mRoleServer.FindRole((int)request["PLAYER_DBID"]);
        if (role != null)
        {
            UpdateTicket(role);
        }
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (role == null || role.mPVPTicket <= 0)
        {
            result = ERROR_CODE.ERROR_NO_TICKET;
            resp.set("COUNT_ERROR", true);
        }
        else if (other == null || other == role || !mRankList.Contains(other) || Rank(other) != (int)request["CHAR_RANKING"])
        {
            result = ERROR_CODE.ERROR_CONDITION_NOTMATCH;
        }
        resp.set("RESULT", result == ERROR_CODE.ERROR_NONE);
        if (result != ERROR_CODE.ERROR_NONE)
        {
            resp.set("ERROR", (string)DataCenter.mStringList.GetData((int)result, "DESCRIBE"));
            return;
        }
        --role.mPVPTicket;
        role.mPVPTarget = other;
        mServer.mTownSceneServer.LeaveTown(role);
        tEvent teleport = mServer.mEventCenter.StartDefaultEvent("SC_SceneTeleport");
        teleport.set("SCENE_INDEX", PVP_SCENE_INDEX);
        teleport.set("SCENE_ID", PVP_SCENE_INDEX);
        client.mAfterAnswerList.Add(teleport);
        ServerScene scene = mServer.mBattleServer.StartScene(role, PVP_SCENE_INDEX, new List<int[]>(), Settle);
        scene.mBegin = BeginFight;
        scene.mDead = Dead;
        LOG.log("PVP > " + role.mName + " attacks " + other.mName);
    }

    // the opponent's role comes, the server's AI playing it once the client's count down is over
    void BeginFight(ServerScene scene)
    {
        BringOpponent(scene, scene.mRole.mPVPTarget);
    }

    // the other role comes into the fight, played by the server's AI once the client's count down is over
    public void BringOpponent(ServerScene scene, ServerRole other)
    {
        ServerObject opponent = RoleObject(scene, other, BattleServer.FIRST_OBJECT_ID + ++scene.mLastObjectID, OBJECT_TYPE.ePVP_PLAYER,
            scene.mPlayer.mX + BattleServer.MONSTER_START_X);
        opponent.mAttackSkill = (int)opponent.mConfig["ATTACK_SKILL"];
        opponent.mAttackRange = ROLE_ATTACK_RANGE;
        scene.mTime = -READY_TIME;
        NiceTable objectTable = new NiceTable();
        objectTable.LoadTableFromText(LoginServer.OBJECT_TABLE_FIELD);
        RoleRecord(objectTable, other, opponent, -1f);
        mServer.mBattleServer.CreateActive(scene, scene.mRole, objectTable, true);
        EnterArea(scene.mRole);
    }

    // the role's client keeps its role within the fight's area (SC_StartEnterArea; the scene's walls give it none)
    public void EnterArea(ServerRole role)
    {
        tEvent area = mServer.mEventCenter.StartDefaultEvent("SC_StartEnterArea");
        area.set("AREA_ID", 0);
        area.set("MIN_X", AREA_MIN_X);
        area.set("MIN_Y", -BattleServer.AREA_HEIGHT);
        area.set("MAX_X", AREA_MAX_X);
        area.set("MAX_Y", BattleServer.AREA_HEIGHT);
        area.set("GO_DIR", (int)eGoDirection.eGoRight);
        mServer.mRoleServer.Send(role, area);
    }

    // a role in the fight, standing there: a copy the server's AI plays (ePVP_PLAYER), or a player's own (eROLE)
    public ServerObject RoleObject(ServerScene scene, ServerRole role, int id, OBJECT_TYPE type, float x)
    {
        ServerObject obj = new ServerObject();
        obj.mID = id;
        obj.mType = type;
        obj.mConfigIndex = role.mProfession;
        obj.mConfig = DataCenter.mCharBase.GetRecord(role.mProfession);
        obj.mAttr = mServer.mBattleServer.RoleAttr(role);
        obj.mMaxHp = role.mMaxHp;
        obj.mHp = role.mMaxHp;
        obj.mMoveSpeed = (float)obj.mConfig["MOVE_SPEED"];
        obj.mX = x;
        obj.mTargetX = x;
        obj.mRandom.SetSeed((uint)id, (uint)role.mDBID);
        scene.mObjectMap[id] = obj;
        return obj;
    }

    // the role's object as the other clients make it (a record of LoginServer's OBJECT_TABLE_FIELD), in the enemies' camp
    public void RoleRecord(NiceTable objectTable, ServerRole role, ServerObject obj, float dir)
    {
        DataRecord record = objectTable.CreateRecord(obj.mID);
        record.set("DBID", role.mDBID);
        record.set("NAME", role.mName);
        record.set("GENDER", role.mGender);
        record.set("TYPE", (int)obj.mType);
        record.set("CONFIG", obj.mConfigIndex);
        record.set("MOVE_SPEED", obj.mMoveSpeed);
        record.set("MAX_HP", obj.mMaxHp);
        record.set("HP", obj.mHp);
        record.set("LEVEL", role.mLevel);
        record.set("X", obj.mX);
        record.set("Y", obj.mY);
        record.set("DIR", dir);
        record.set("W", (int)obj.mRandom.W);
        record.set("Z", (int)obj.mRandom.Z);
        NiceData data = mServer.mBattleServer.RoleFightData(role);
        data.set("OCCUPATION", role.mProfession);
        record.set("DATA", data);
        record.set("CAMP", BattleServer.MONSTER_CAMP);
    }

    // the fight is over when one of the two dies
    void Dead(ServerScene scene, ServerObject dead)
    {
        mServer.mBattleServer.Settle(scene, dead != scene.mPlayer, false);
    }

    // the end of the fight (SC_PVPFinish): RESULT, the place now (RANKING) and before (LAST_RANKING); a won fight takes the place
    // of a better-placed opponent (who takes the role's) and gives the new level's WIN_HONOR (SEASON_RONGYU), a new best place its
    // RANK_DIAMOND diamonds (REWARD_DIAMOND); both keep a record of it
    void Settle(ServerScene scene, bool bWin, bool bTimeOver)
    {
        ServerRole role = scene.mRole;
        ServerRole other = role.mPVPTarget;
        int lastRank = Rank(role);
        int otherRank = Rank(other);
        if (bWin && otherRank < lastRank)
        {
            mRankList[otherRank - 1] = role;
            mRankList[lastRank - 1] = other;
        }
        int rank = Rank(role);
        DataRecord config = RankConfig(rank);
        int honor = bWin ? (int)config["WIN_HONOR"] : 0;
        int diamond = 0;
        if (rank < role.mPVPMaxRank)
        {
            role.mPVPMaxRank = rank;
            diamond = (int)config["RANK_DIAMOND"];
        }
        role.mPVPHonor += honor;
        if (diamond > 0 || honor > 0)
        {
            role.mDiamond += diamond;
            mServer.mRoleServer.SendRoleChanged(role);
        }
        AddRecord(role, bWin, other.mName, 1, rank == lastRank ? 0 : rank);
        AddRecord(other, !bWin, role.mName, 2, Rank(other) == otherRank ? 0 : -Rank(other));

        tEvent finish = mServer.mEventCenter.StartDefaultEvent("SC_PVPFinish");
        finish.set("RESULT", bWin);
        finish.set("RANKING", rank);
        finish.set("LAST_RANKING", lastRank);
        finish.set("REWARD", 0);
        finish.set("REWARD_DIAMOND", diamond);
        finish.set("SEASON_RONGYU", honor);
        mServer.mRoleServer.Send(role, finish);
        LOG.log("PVP > " + role.mName + (bWin ? " won, place " : " lost, place ") + rank);
    }

    void AddRecord(ServerRole role, bool bWin, string otherName, int mode, int ranking)
    {
        DataRecord record = role.mPVPRecordTable.CreateRecord(role.mPVPRecordTable.GetRecordCount() + 1);
        record.set("RESULT", bWin ? 1 : 0);
        record.set("OTHER_NAME", otherName);
        record.set("MODE", mode);
        record.set("RANKING", ranking);
    }

    // RCORD_TABLE: the role's records, the last the newest
    void Record(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null)
        {
            resp.set("RCORD_TABLE", role.mPVPRecordTable);
        }
    }

    // the role leaves the fight for the town, where the PVP window opens again
    void ClosePVP(GameClientNet client, tEvent evt)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        if (role != null && role.mScene != null && role.mScene.mbOver)
        {
            ReturnToTown(client, role);
        }
    }

    // the role's client leaves its scene (a PVP fight, the arena) for the main town at once, as after a stage
    public void ReturnToTown(GameClientNet client, ServerRole role)
    {
        mServer.mBattleServer.EndScene(role);
        mServer.mRoleServer.EnterTown(client, role);
        tEvent answer = mServer.mEventCenter.StartDefaultEvent("SC_SceneTeleport");
        answer.set("RESULT", (int)ERROR_CODE.ERROR_NONE);
        mServer.mTownSceneServer.EnterTown(client, answer, answer);
        TellSeason(client, answer, answer);
        answer.Free();
        foreach (tEvent after in client.mAfterAnswerList)
        {
            client.SendEvent(after);
            after.Free();
        }
        client.mAfterAnswerList.Clear();
    }

    // a role entering the town is told its place at a new season (SEASON_REFRESH_RANKING), once
    void TellSeason(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        foreach (tEvent evt in client.mAfterAnswerList)
        {
            if (role != null && role.mPVPSeasonRank > 0 && evt.GetEventName() == "SC_SceneTeleport"
                && (int)evt["SCENE_INDEX"] == RoleServer.TOWN_SCENE_INDEX)
            {
                evt.set("SEASON_REFRESH_RANKING", role.mPVPSeasonRank);
                role.mPVPSeasonRank = 0;
            }
        }
    }

    // the season ends when the server's clock passes PVP_SEASON_TIME: each placed role gets its level's SEASON_HONOR
    void Process(float secondTime)
    {
        TimeSpan seasonTime;
        DateTime now = mServer.Now();
        DateTime end = TimeSpan.TryParse(mServer.GetSetting("PVP_SEASON_TIME"), out seasonTime) ? mSeasonClock.Date + seasonTime : DateTime.MaxValue;
        if (end <= mSeasonClock)
        {
            end = end.AddDays(1);
        }
        mSeasonClock = now;
        if (now >= end)
        {
            EndSeason();
        }
    }

    public void EndSeason()
    {
        for (int i = 0; i < mRankList.Count; ++i)
        {
            mRankList[i].mPVPHonor += (int)RankConfig(i + 1)["SEASON_HONOR"];
            mRankList[i].mPVPSeasonRank = i + 1;
        }
        LOG.log("PVP season over > " + mRankList.Count + " roles placed");
    }
}
