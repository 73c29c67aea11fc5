/*
 * Plain data holders for the client's guild screens: join applicants, members (which extend the
 * applicant record), the guild itself, crystal stage nodes, treasure event notices and cheer
 * counts. Most classes only carry fields. GuildData resolves its member cap from the guild base
 * config table by level. GuildTreasureEventData fills itself from a server buffer in a fixed read
 * order.
 */
using UnityEngine;
using DataTable;
using System;

/// <summary>
/// 一个成员的申请数据
/// </summary>
public class GuildApplyData
{
    public int mID;
    public string mName = string.Empty;
    public int mHeadIconIndex;
    public int mLevel;
    public int mProfession;
    public bool mbHadHandel;
    public bool mbIsRefuse;
}

/// <summary>
/// 成员数据
/// </summary>
public class GuildMemberData : GuildApplyData
{
    public int mFightPower;
    public bool mbOnLine;            //是否在线 true在线
    /// <summary>
    /// Also drives GetMemberPositionDes, which checks only the values 2 and 1.
    /// </summary>
    public int mPosition; //0会员 1副会长 2会长
    public int mGuildLevel;          //公会等级
    public int mContribution;        //贡献点，公会内货币， 排行榜按照此进行排序
    public int mLoginTime;          // 离线时长(单位：分钟；在线为0)
    public int mVipLevel;
    public int mTitleLevel;            //当前进阶称号等级
    public int mTitleLevelExp;         //当前spirit值



    public eGuildBattleArrangementTowerIndex meTowerType = eGuildBattleArrangementTowerIndex.eNone;


    /// <summary>
    /// Returns a translated title: 2 gives the president title and 1 the vice-president title. Any
    /// other value, including 0 or an unexpected code such as 5, falls back to the member title.
    /// </summary>
    public string GetMemberPositionDes()
    {
        string str = GameCommon.Translate("会员");
        if (mPosition == 2)
        {
            str = GameCommon.Translate("会长");
        }
        else if (mPosition == 1)
        {
            str = GameCommon.Translate("副会长");
        }

        return str;
    }
}

/// <summary>
/// 公会数据
/// </summary>
public class GuildData
{
    public int mID;
    public string mName = string.Empty;
    private int IconIndex;          // 头像id
    public int mLevel = 1;
    public int mAutoApplyLevel = 1;  // 自动入会所需等级
    public int mActiveDegree;    //众望，公会排行榜按照此排序
    public int mExp;
    public string mNotice = string.Empty;
    public int mMemberCount = 1;
    public int mMaxMemberCount = 20;
    public bool mbAutopApply;       // 自动审核
    public bool mbAlreadyApplied;

	public int mIconIndex
	{
		get
		{
            return IconIndex;
        }
		set
		{
            IconIndex = value;
            // Clamps the stored index to at least 1, so setting 0 or -3 stores 1.
            IconIndex = Math.Max(IconIndex, 1);
        }
    }
    public bool IsFullStarffed()
    {
        // Uses >= so a count above the cap also reads as full; with the defaults 1 and 20 it
        // returns false.
        return mMemberCount >= mMaxMemberCount;
    }
    public bool IsAlreadyApplied()
    {
        return mbAlreadyApplied;
    }

    /// <summary>
    /// Set mLevel before calling. It scans the config records and takes MAX_MEMBER_NUM from the
    /// first one whose LEVEL matches. If no record matches, mMaxMemberCount keeps its previous
    /// value (20 by default).
    /// </summary>
    public virtual void InitMaxMemberCount()
    {
        foreach(DataRecord _levelData in DataCenter.mGuildBaseConfig.GetAllRecord().Values)
        {
            int _level = (int)_levelData["LEVEL"];

            if(_level == mLevel)
            {
                mMaxMemberCount = (int)_levelData["MAX_MEMBER_NUM"];
                break;
            }
        }
    }
};

// 公会源晶节点信息
public class GuildStageInfoItem
{
    public int mIndex;
    public int mClearCount;
    public int mGoalCount;
    public bool mbHaveGetAward;
    public DataRecord mSceneConfig;
};

/// <summary>
/// 裁判被攻击提示
/// </summary>
public class GuildTreasureEventData
{
    public enum eType
    {
        OccurEvent = 0,         // 触发事件
        OtherPickupMe,          // 其他玩家帮我拾取
        RobSuccessed,           // 打劫成功(打劫其他人)
        RobFailed,              // 打劫失败(打劫其他人)
        DagovernorSuccessed,    // 被打劫成功(被打劫)
        DagovernorFailed        // 被打劫失败(被打劫)
    }
    public int mIndex;
    /// <summary>
    /// Holds an eType value stored as an int.
    /// </summary>
    public int mType;
    public int mOccurTime;
    public int mChangePercent;
    public int mRanking;
    public string mTreasureName = string.Empty;
    public string mOpName = string.Empty;

    /// <summary>
    /// The reads must stay in this order, matching the server's field layout: type, index, time,
    /// float percent, rank, then the two strings.
    /// </summary>
    public GuildTreasureEventData(DataBuffer serverData)
    {
        serverData.read(out mType);
        serverData.read(out mIndex);
        serverData.read(out mOccurTime);
        float changePersent;
        serverData.read(out changePersent);
        // The cast truncates toward zero, so 12.9 becomes 12.
        mChangePercent = (int)changePersent;
        int rank;
        serverData.read(out rank);
        serverData.readString(out mTreasureName);
        serverData.readString(out mOpName);
    }
};



/// <summary>
/// 公会助威
/// </summary>
public class GuildEncouragementItem
{
    public int mCurrentEncouragement;           //当前助威次数
    public int mMaxEncouragement;               //最大助威次数;
    public float mMaxEncouragementPersent = 0.5f;  //最大助威效果;
    public float mCurrentEncouragementPersent;  //当前助威效果;
    public int mNextCondition;                  //助威之战
}
