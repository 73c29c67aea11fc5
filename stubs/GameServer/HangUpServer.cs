// Stands in for the game server's town hang-up, the bonfire (HANG_UP: TownHangUpWindow): in the hours of its ActivityConfig
// row (two waves, by the server's clock) every role of its level in the town gets experience and gold each BOT_INTERVAL
// seconds (SC_AddBotResource), BOT_EXP and BOT_GOLD times the bonfire's multiple: the wave's third (1 to 3) times 100%, 10%
// a member of its troop and 20% a wood put on the fire (CS_OnlineBotAddFire: GlobalConfig's ONLINE_BOT_FIRE_ID, up to
// MAX_ONLINE_BOT_FIRE_NUM a wave, kept in the role's activity record: ACTIVE_CONTEXT1 the first wave's, 2 the second's)
using System;
using DataTable;
using Logic;

public partial class GameServer
{
    public HangUpServer mHangUpServer = null;

    partial void RegisterHangUpServer()
    {
        mHangUpServer = new HangUpServer(this);
    }
}

public class HangUpServer
{
    // the seconds between two gains, and a gain at 100%
    public const float BOT_INTERVAL = 10f;
    public const int BOT_EXP = 50;
    public const int BOT_GOLD = 200;

    GameServer mServer;
    float mWaitTime = BOT_INTERVAL;

    public HangUpServer(GameServer server)
    {
        mServer = server;
        server.Register("CS_OnlineBotAddFire", AddFire);
        server.mProcessFunction += Process;
    }

    // the wave (1, 2) of the timed activity's row now, 0 out of its hours; begin and end: the wave's times
    public int ActivityWave(DataRecord config, out DateTime begin, out DateTime end)
    {
        DateTime now = mServer.Now();
        for (int wave = 1; wave <= 2; ++wave)
        {
            string suffix = wave == 1 ? string.Empty : "2";
            int beginHour = (int)config["BEGIN_HOUR" + suffix];
            int endHour = (int)config["END_HOUR" + suffix];
            begin = now.Date.AddMinutes(beginHour * 60 + (int)config["BEGIN_MINUTE" + suffix]);
            end = now.Date.AddMinutes(endHour * 60 + (int)config["END_MINUTE" + suffix]);
            if (beginHour > 0 && endHour > 0 && now >= begin && now <= end)
            {
                return wave;
            }
        }
        begin = end = now;
        return 0;
    }

    // the bonfire's multiple for the role now (%), 0 out of its hours or below its level
    int Multiple(ServerRole role, DataRecord config, DataRecord record)
    {
        DateTime begin, end;
        int wave = ActivityWave(config, out begin, out end);
        if (wave == 0 || role.mLevel < (int)config["LEVEL_OPEN"])
        {
            return 0;
        }
        int third = Math.Min(3, 1 + (int)((mServer.Now() - begin).Ticks * 3 / Math.Max(1, (end - begin).Ticks)));
        int members = role.mTroop == null || role.mTroop.mMemberList.Count <= 1 ? 0 : role.mTroop.mMemberList.Count;
        return third * 100 + members * 10 + (int)record["ACTIVE_CONTEXT" + wave] * 20;
    }

    // the gains of the roles in the town
    void Process(float secondTime)
    {
        mWaitTime -= secondTime;
        if (mWaitTime > 0f)
        {
            return;
        }
        mWaitTime = BOT_INTERVAL;
        foreach (ServerRole role in mServer.mRoleServer.GetPlayingRoleList())
        {
            DataRecord config = DailyActivity.GetActivityConfigByActivityType(ACTIVITY_TYPE.HANG_UP);
            int multiple = role.mScene == null && config != null
                ? Multiple(role, config, mServer.mActivityServer.GetActivity(role, config.getIndex())) : 0;
            if (multiple <= 0)
            {
                continue;
            }
            int exp = BOT_EXP * multiple / 100;
            int gold = BOT_GOLD * multiple / 100;
            mServer.mRoleServer.AddExp(role, exp);
            role.mGold += gold;
            mServer.mRoleServer.SendRoleChanged(role);
            tEvent evt = mServer.mEventCenter.StartDefaultEvent("SC_AddBotResource");
            evt.set("EXP", exp);
            evt.set("GOLD", gold);
            mServer.mRoleServer.Send(role, evt);
        }
    }

    // a wood put on the fire of this wave: refused out of its hours (ERROR_ACTION_NOT_IN_TIME_RANGE), without wood
    // (ERROR_NO_ENOUGH_ITEM) or with the fire full (ERROR_ACTION_DAILY_QUOTA_FINISHED)
    void AddFire(GameClientNet client, tEvent request, tEvent resp)
    {
        ServerRole role = mServer.mRoleServer.GetPlayingRole(client);
        DataRecord config = DailyActivity.GetActivityConfigByActivityType(ACTIVITY_TYPE.HANG_UP);
        if (role == null || config == null)
        {
            resp.set("RESULT", (int)ERROR_CODE.ERROR_INVALID_REQUEST);
            return;
        }
        DateTime begin, end;
        int wave = ActivityWave(config, out begin, out end);
        DataRecord record = mServer.mActivityServer.GetActivity(role, config.getIndex());
        int wood = ShopServer.GetGlobalInt("ONLINE_BOT_FIRE_ID");
        ERROR_CODE result = ERROR_CODE.ERROR_NONE;
        if (wave == 0)
        {
            result = ERROR_CODE.ERROR_ACTION_NOT_IN_TIME_RANGE;
        }
        else if ((int)record["ACTIVE_CONTEXT" + wave] >= ShopServer.GetGlobalInt("MAX_ONLINE_BOT_FIRE_NUM"))
        {
            result = ERROR_CODE.ERROR_ACTION_DAILY_QUOTA_FINISHED;
        }
        else if (!mServer.mRoleServer.RemoveItem(role, wood, 1))
        {
            result = ERROR_CODE.ERROR_NO_ENOUGH_ITEM;
        }
        resp.set("RESULT", (int)result);
        if (result == ERROR_CODE.ERROR_NONE)
        {
            record.set("ACTIVE_CONTEXT" + wave, (int)record["ACTIVE_CONTEXT" + wave] + 1);
            mServer.mActivityServer.AddActivityCount(role, ACTIVITY_TYPE.HANG_UP, 1);
        }
    }
}
