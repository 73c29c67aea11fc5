/*
 * Defines the client-side guild battle API and the data types its callbacks receive. Each of the
 * four clock getters reads the current server time with GameCommon.NowServerDateTime and converts
 * it with GameCommon.ServerUTCTimeToLocalTime, so all four return the present local time at the
 * moment of the call. Most request methods take an Action whose first argument is an int, paired
 * where needed with a result object. A white board is a list of A-versus-B guild entries, and an
 * arrangement is a list of per-tower defence records.
 */
using System;
using System.Collections.Generic;

public class GuildBattle
{
    private GuildBattleWhiteBoard mWhiteBoard;
    private GuildBattleArrangement mArrangement;

    public DateTime GetNextGuildBattleOpenClock()
    {
        DateTime serverTime = GameCommon.NowServerDateTime();
        return GameCommon.ServerUTCTimeToLocalTime(serverTime);
    }

    public DateTime GetNextGuildBattleAdaptationClock()
    {
        DateTime serverTime = GameCommon.NowServerDateTime();
        return GameCommon.ServerUTCTimeToLocalTime(serverTime);
    }

    public DateTime GetNextGuildBattleStartClock()
    {
        DateTime serverTime = GameCommon.NowServerDateTime();
        return GameCommon.ServerUTCTimeToLocalTime(serverTime);
    }

    public DateTime GetNextGuildBattleEndClock()
    {
        DateTime serverTime = GameCommon.NowServerDateTime();
        return GameCommon.ServerUTCTimeToLocalTime(serverTime);
    }

    public void RequestJoinGuildBattle(Action<int> onResult)
    {
    }

    public void RequestArrangementInfo(int guildId, Action<int, GuildBattleArrangement> onResult)
    {
    }

    public void RequestChangeArrangement(int towerIndex, UInt64 memberDBID, Action<int> onResult)
    {
    }

    public void RequestDefenceInfoOfTower(int guildId, int towerIndex, Action<int, DefenceInfoOfTower> onResult)
    {

    }

    public void RequestStartBattle(int towerIndex, int defenceIndex,  Action<int> onResult)
    {
    }

    public void RequestWideTowerInfo()
    {
    }

    public void RequestBattleStatus(Action<int, GuildBattleWhiteBoardItem> onResult)
    {
    }

    public void RequestWhiteBoard(Action<int, GuildBattleWhiteBoard> onResult)
    {
    }
}

public class GuildBattleWhiteBoardItem
{
    public int     mGuildAId;
    public int     mGuildALevel;
    public int     mGuildAIcon;
    public string  mGuildAName;
    public string  mGuildALeaderName;


    public int     mGuildBId;
    public int     mGuildBLevel;
    public int     mGuildBIcon;
    public string  mGuildBName;
    public string  mGuildBLeaderName;

    /// <summary>
    /// mPointsOfA and mPointsOfB are the points of the two guilds described by the A and B fields
    /// above; both start at 0.
    /// </summary>
    public int     mPointsOfA;
    public int     mPointsOfB;
}

public class GuildBattleWhiteBoard
{
    public List<GuildBattleWhiteBoardItem> mWhiteBoradList = new List<GuildBattleWhiteBoardItem>();

}

public class DefenceInfoOfTower
{
    public int mDefenceMaxCount;  //防御格口个数
    public int mDefenceCount;     //已经布置防御力量的个数
    public List<GBDefenceInfoItem> mDefencers = new List<GBDefenceInfoItem>();
}

public class GuildBattleArrangement 
{
    /// <summary>
    /// Unlike mDefenceDistribution, mArrangemens has no initializer, so it is null until assigned;
    /// mDefenceDistribution maps a UInt64 key, the same type as the memberDBID taken by
    /// RequestChangeArrangement, to an int.
    /// </summary>
    public List<DefenceInfoOfTower> mArrangemens;
    public Dictionary<UInt64, int> mDefenceDistribution = new Dictionary<UInt64, int>();
}
