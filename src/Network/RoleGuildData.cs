/*
 * Keeps the local player's guild state on the client and the network requests that read or change
 * it. InitGuildData rebuilds the state from a response event: it clears the dictionaries, copies
 * guild fields, looks up the config record for the current level, and then fills members,
 * applications and impeachment votes before starting async requests for skills and treasure. Most
 * request helpers are static and deliver results through callbacks. Several of them also write
 * into CharacterGameData.Self.mRoleGuildData, so that instance is the shared state they update.
 * Battle state lives in a GuildBattleTime and a GuildBattleData, both created lazily; the battle
 * data is dropped when a battle ends.
 */
using System;
using System.Collections.Generic;
using DataTable;
using System.Linq;

/// <summary>
/// Fields such as mID, mLevel, mExp, mMemberCount and mMaxMemberCount are not declared here, so
/// they come from GuildData, and this class fills them from server data and config tables.
/// </summary>
public class RoleGuildData : GuildData
{
	// 行会属性
	public bool mbFightStateOpen = false;						// 是否开启了行会战（或者指令行动派是否处于开启）
	/// <summary>
	/// Taken from bit 0 of WAR_PAY, so other bits are ignored: WAR_PAY 3 gives true and WAR_PAY 2
	/// gives false.
	/// </summary>
	public bool mbFightStateShutDown = false;					// 是否为关闭行会战

	/// <summary>
	/// The server sends MONEY as an int and it is cast to uint here. The cost checks compare it
	/// with int costs, and C# promotes both sides to long for that comparison.
	/// </summary>
	public uint mCapitalCount = 0;								//行会资金

	/// <summary>
	/// Declared here, but nothing in this class assigns it.
	/// </summary>
	public int mWeekProfitCount = 0;							// 本周建设资金收益

	/// <summary>
	/// Keyed by member DB id. InitGuildData keeps the first record for an id and skips later
	/// duplicates, so mMemberCount matches the dictionary size.
	/// </summary>
	public Dictionary<int, GuildMemberData> mMemberDic = new Dictionary<int, GuildMemberData>();
	/// <summary>
	/// Keyed by applicant id. Handled applications stay in the dictionary with their handled and
	/// refused flags set, until RemoveApply or the next InitGuildData removes them.
	/// </summary>
	public Dictionary<int, GuildApplyData> mApplyDic = new Dictionary<int, GuildApplyData>();
	/// <summary>
	/// Keyed by the id field of each IMPEACH_LIST record. Each entry holds that record's IS_AGREE
	/// flag.
	/// </summary>
	public Dictionary<int, GuildImpeachStruct> mImpeachDic = new Dictionary<int, GuildImpeachStruct>();

	/// <summary>
	/// Index i holds the title for member level i + 1. InitMemberTitleName fills it with
	/// placeholders, and GetMemberTitleNameList or ModifyMemberTitleName overwrite the entries with
	/// real titles.
	/// </summary>
	private List<string> mMemberTitleNameList = new List<string>();				//行会成员职位 称号

	public string mLeaderName = string.Empty;				//会长名称
	public string mImpeachName = string.Empty;				//弹劾mImpeachID的玩家名称
	/// <summary>
	/// Read from IMPEACH_ID, and used to look up mImpeachName among the loaded members.
	/// </summary>
	public int mImpeachID = 0;								//发起弹劾玩家的ID
	public int mImpeachTime = 0;						//弹劾倒计时
	public int mRanking = 1;								//行会排名

	/// <summary>
	/// Replaced by the same object that goes into mMemberDic for the player's own DB id, so edits
	/// through either reference are seen by both. If the player is missing from MEMBER_LIST, it
	/// keeps its previous value.
	/// </summary>
	public GuildMemberData mSelfMemberData = new GuildMemberData();	//自己在行会中的信息数据

	/// <summary>
	/// The GuildBaseConfig row for mLevel. The cost getters index it directly, so they need
	/// InitBaseDataRecord to have found a row.
	/// </summary>
	public DataTable.DataRecord mRecord = null;
	public Dictionary<int, GuildSkillStruct> mSkillDic = new Dictionary<int, GuildSkillStruct>();//行会技能
	/** 获取本行会的开放最高等级 */
	private int mMaxLevel = 1;
	/** 未读的聊天消息数量 */
	private int mUnreadMessageCount = 0;
	/** 行会宝藏的信息 */
	public GuildTreasureData mTreasureData = null;


	/** 行会战时间数据 */
	GuildBattleTime mBattleTime = null;
	/** 行会战布阵数据 */
	GuildBattleData mBattleData = null;
	/** 行会战剩余次数 */
	public int mBattleCount = 0;
	/** 今天有行会战 */
	public bool mbTodayBattle = false;
	/** 策划配置的数据 */
	static Dictionary<int, DataRecord> msGuildStageCfg = null;
	/** 策划配置的数据（0次进度也会下发的）*/
	static Dictionary<int, GuildStageInfoItem> msGuildStageInfo = null;
	/** 判断是否需要从服务器拉取行会成员职位-称号列表 */
	private bool mIsNeedRequestTitleListFromServer = true;

	public RoleGuildData()
	{

	}

	/// <summary>
	/// 初始化行会频道的聊天信息
	/// </summary>
	/// <param name="respEvt"></param>
	public void InitGuildChat( Logic.tEvent respEvt )
	{
		// Turns each MESSAGE row into a guild-channel chat message. Senders are looked up in
		// mMemberDic, so members must be loaded first; rows from non-members are skipped.
		NiceTable guildChatRecs = respEvt.getTable( "MESSAGE" );
		if ( guildChatRecs == null )
		{
			return;
		}

		if ( guildChatRecs.GetAllRecord().Count == 0 )
		{
			return;
		}

		//遍历结果集
		foreach ( DataTable.DataRecord rec in guildChatRecs.GetAllRecord().Values )
		{
			int senderDBID = (int)rec[ "SENDER_ID" ];
			GuildMemberData senderData = GetMemberData( senderDBID );
			if ( senderData == null )
			{
				continue;
			}
			string msg = (string)rec[ "TEXT" ];

			ChatMessage cmsg = new ChatMessage( CHAT_CHANNEL.CHAT_GUILD, (UInt64)senderDBID );
			cmsg.SenderName = senderData.mName;
			cmsg.SenderLevel = senderData.mLevel;
			cmsg.SenderVipLevel = senderData.mVipLevel;
			cmsg.SenderProfession = (CHAR_PROFESSION)senderData.mProfession;
			// Integer division by 100 picks the gender: profession 105 gives 105 / 100 = 1, so
			// gender 1, while profession 203 gives 2, so gender 2.
			cmsg.SenderGender = (CHAR_GENDER)( senderData.mProfession / 100 == 1 ? 1 : 2 );
			cmsg.FashionHeadIndex = senderData.mHeadIconIndex;
			cmsg.AddText( msg );
			// The message is serialized into a fresh buffer and rewound to offset 0 so that
			// MessageReceive reads it from the start. If serialization fails, the error is logged
			// and only that row is skipped.
			DataBuffer txtBuffer = new DataBuffer();
			try
			{
				cmsg.SerializeTo( txtBuffer );
				txtBuffer.seek( 0 );
			}
			catch ( System.Exception ex )
			{
				LOG.logError( "Error message data serialization : " + ex.Message );
				continue;
			}

			// The row's own TIME is passed on, so a loaded message keeps its stored send time.
			UInt64 _time = (UInt64)rec[ "TIME" ];
			ChatMessage rcvdMsg = Chatter.Instance.MessageReceive( senderDBID, senderData.mName, senderData.mLevel, senderData.mVipLevel, (int)CHAT_CHANNEL.CHAT_GUILD, senderData.mProfession, txtBuffer, _time, senderData.mHeadIconIndex );
		}
	}

	/// <summary>
	/// 初始化行会成员称号。
	/// </summary>
	void InitMemberTitleName()
	{
		// Builds one placeholder per non-null GuildMemberLevel row, whatever the keys are. With
		// five rows the list becomes "Lv.1 称号" to "Lv.5 称号", each passed through Translate before
		// formatting.
		mMemberTitleNameList.Clear();
		NiceTable tab = DataCenter.mGuildMemberLevelConfig;
		if ( tab == null )
		{
			EditorLOG.logError( "GuildMemberLevel config table is NULL!" );
			return;
		}
		int hi = 0;
		foreach ( var drPair in tab.GetAllRecord() )
		{
			if ( drPair.Value == null )
			{
				continue;
			}
			int level = drPair.Key;
			hi++;
		}
		for ( int i = 0; i < hi; i++ )
		{
			mMemberTitleNameList.Add( String.Format( GameCommon.Translate( "Lv.{0} 称号" ), i + 1 ) );
		}
	}
	void InitBaseDataRecord()
	{
		// Takes the first GuildBaseConfig row whose LEVEL equals mLevel. mRecord is not reset
		// before the scan, so when no row matches it keeps whatever it held before, and the error
		// is logged only if it was never set.
		foreach ( var rec in DataCenter.mGuildBaseConfig.GetAllRecord() )
		{
			if ( (int)rec.Value[ "LEVEL" ] == mLevel )
			{
				mRecord = rec.Value;
				break;
			}
		}
		if ( mRecord == null )
		{
			LOG.logError( "DataRecord of GuildBaseConfig is null >>> " + this.mLevel );
		}
	}

	void InitMaxLevel()
	{
		// Only ever raises mMaxLevel, starting from its current value. With rows level 1 open,
		// level 2 open and level 3 closed, the result is 2.
		foreach ( var rec in DataCenter.mGuildBaseConfig.GetAllRecord() )
		{
			if ( (int)rec.Value[ "LEVEL" ] > this.mMaxLevel &&
				(bool)rec.Value[ "OPEN" ] )
			{
				this.mMaxLevel = (int)rec.Value[ "LEVEL" ];
			}
		}
	}

	/// <summary>
	/// Needs mRecord, so it must run after InitBaseDataRecord. Without a record it falls back to
	/// the base class value.
	/// </summary>
	public override void InitMaxMemberCount()
	{
		if ( mRecord != null )
		{
			mMaxMemberCount = (int)mRecord[ "MAX_MEMBER_NUM" ];
		}
		else
		{
			base.InitMaxMemberCount();
		}
	}

	public bool HaveGuild()
	{
		// Both conditions must hold. Clear zeroes both mID and mMemberCount, so it makes this
		// return false.
		return mID > 0 && mMemberCount > 0;
	}

	public void RefershGuildDataFromServer(Action<Logic.tEvent, Logic.tEvent> callBack)
	{
		// Only forwards the response and request to the caller's callback, which may be null.
		// Nothing from the response is applied to this object here.
		CS_GuildInfo rqst = Net.StartEvent("CS_GuildInfo") as CS_GuildInfo;
		rqst.mOnResponseCallBack = (Logic.tEvent response, Logic.tEvent request) =>
		{
			if (callBack != null)
			{
				callBack(response, request);
			}
		};
		rqst.Start();
	}

	public void InitGuildData(Logic.tEvent t)
	{
		// The dictionaries are emptied first so that repeated calls replace the old entries
		// instead of merging with them.
		mMemberDic.Clear();
		mApplyDic.Clear();
		mImpeachDic.Clear();
		mSkillDic.Clear();
		this.mID = (int)t.get("ID");
		this.mName = (string)t.get("NAME");
		this.mIconIndex = (int)t.get("ICON");
		this.mActiveDegree = (int)t.get("POINT");
		this.mLevel = (int)t.get("LEVEL");
		this.mExp = (int)t.get("EXP");
		this.mbAutopApply = (bool)t.get("AUTO_APPLY");
		this.mAutoApplyLevel = (int)t.get("APPLY_LEVEL");
		this.mNotice = (string)t.get("INFO");

		this.mbFightStateOpen = (bool)t.get("WAR");
		// Only bit 0 matters, for example 1 or 5 sets the shut-down flag.
		int warPayFlags = (int)t.get("WAR_PAY");
		this.mbFightStateShutDown = ( warPayFlags & 0x1 ) > 0;

		// The signed MONEY value is cast to uint for storage.
		int money = (int)t.get("MONEY");
		this.mCapitalCount = (uint)money;

		// The order matters: InitMaxMemberCount reads the mRecord that InitBaseDataRecord sets.
		// InitMaxLevel only raises mMaxLevel, which the clamped lookups and UpgrateSeccess use.
		InitMaxLevel();
		InitBaseDataRecord();
		InitMaxMemberCount();
		InitMemberTitleName();

		NiceTable memberTable = t.getTable("MEMBER_LIST");
		// MEMBER_LIST and APPLY_LIST must be present in the event. Only IMPEACH_LIST has a null
		// check.
		foreach (DataRecord rec in memberTable.GetAllRecord().Values )
		{
			GuildMemberData member = new GuildMemberData();
			member.mID = (int)rec["ID"];
			member.mLevel = (int)rec["LEVEL"];
			member.mPosition = (int)rec["POSITION"];
			member.mName = (string)rec["NAME"];
			member.mContribution = (int)rec["CONTRIBUTION"];
			member.mProfession = (int)rec[ "OCCUPATION" ];
			member.mHeadIconIndex = (int)rec["ICON"];
			member.mbOnLine = (bool)rec["ONLINE"];
			member.mLoginTime = (int)rec["LOGIN_TIME"];
			member.mFightPower = (int)rec["FIGHT_POWER"];
			member.mVipLevel = (int)rec["VIP_LEVEL"];

			member.mTitleLevel = (int)rec[ "GMEMBER_LEVEL" ];
			member.mTitleLevelExp = (int)rec[ "GMEMBER_EXP" ];

			// The player's own entry is found by matching the member id with the role's DB id.
			if (member.mID == CharacterGameData.Self.mRoleBaseData.mDBID)
			{
				this.mSelfMemberData = member;
			}
			// If several members have the leader position, the last one read sets mLeaderName.
			if (member.mPosition == (int)GUILD_POSTION.LEADER)
			{
				mLeaderName = member.mName;
			}
			if ( !mMemberDic.ContainsKey( member.mID ) )
			{
				this.mMemberDic.Add(member.mID, member);
			}
		}
		// Counted from the dictionary, so duplicate records in the response do not inflate the
		// count.
		this.mMemberCount = this.mMemberDic.Count;

		NiceTable applyTable = t.getTable("APPLY_LIST");
		foreach (DataRecord rec in applyTable.GetAllRecord().Values )
		{
			GuildApplyData apply = new GuildApplyData();
			apply.mID = (int)rec["ID"];
			apply.mName = (string)rec["NAME"];
			apply.mLevel = (int)rec["LEVEL"];
			apply.mProfession = (int)rec[ "OCCUPATION" ];
			apply.mHeadIconIndex = (int)rec["ICON"];
			if ( !mApplyDic.ContainsKey( apply.mID ) )
			{
				this.mApplyDic.Add(apply.mID, apply);
			}
		}

		mImpeachID = (int)t.get("IMPEACH_ID");
		mImpeachTime = (int)t.get("IMPEACH_TIME");
		NiceTable impeachTable = t.getTable("IMPEACH_LIST");
		// A missing impeachment table is logged, and the impeachment dictionary stays empty.
		if (impeachTable != null)
		{
			foreach (DataRecord rec in impeachTable.GetAllRecord().Values )
			{
                GuildImpeachStruct impeachData = new GuildImpeachStruct();
				impeachData.mID = (int)rec["ID"];
				impeachData.mbIsAgree = (bool)rec["IS_AGREE"];
				if ( !mImpeachDic.ContainsKey( impeachData.mID ) )
				{
					this.mImpeachDic.Add(impeachData.mID, impeachData);
				}
			}
		}
		else
		{
			LOG.logError("NiceTable is null >>> IMPEACH_LIST");
		}

		// mImpeachName is only assigned when the initiator is among the loaded members. Otherwise
		// it keeps its previous value.
		foreach ( GuildMemberData member in mMemberDic.Values )
		{
			if ( member.mID == mImpeachID)
			{
				mImpeachName = member.mName;
				break;
			}
		}
		//获取行会技能
		GetGuildSkills( mSkillDic, null );

		//获取行会宝藏
		RequestMyTreasure( ( ERROR_CODE error, GuildTreasureData data ) =>
			{
				// Runs when the treasure response arrives, after InitGuildData has returned. On an
				// error, data is null and mTreasureData is cleared.
				InitTreasureData( data );
			} );
	}

	public void InitTreasureData( GuildTreasureData data )
	{
		mTreasureData = data;
	}
	/// <summary>
	/// Resets only the four dictionaries, the id and the member count. Fields such as
	/// mSelfMemberData, mLeaderName, mRecord and the battle data keep their values.
	/// </summary>
	public void Clear()
	{
		mMemberDic.Clear();
		mApplyDic.Clear();
		mImpeachDic.Clear();
		mSkillDic.Clear();
		this.mID = 0;
		this.mMemberCount = 0;
	}

	/// <summary>
	/// Returns null for ids that are not loaded. IsMemeber and InitGuildChat rely on this.
	/// </summary>
	public GuildMemberData GetMemberData(int id)
	{
		if ( mMemberDic.ContainsKey( id ) )
		{
			return mMemberDic[id];
		}
		return null;
	}

	public bool IsMemeber( int id )
	{
		return ( GetMemberData( id ) != null );
	}


	//升级需要的建设度
	public int GetNeedExp()
	{
		// Reads from the current level's record, as do the other cost getters below.
		return (int)mRecord[ "EXP_COST" ];
	}
	//升级需要的资金
	public int GetUpgrateCost()
	{
		return (int)mRecord[ "FUNDS_COST" ];
	}
	//是否资金足够用于升级
	public bool IsEnoughUpgrateCost()
	{
		// mCapitalCount is uint and the cost is int, so both are promoted to long for the
		// comparison.
		return mCapitalCount >= GetUpgrateCost();
	}
	/** 开启行会战所需要的资金 */
	public int GetOpenFightCost()
	{
		return (int)mRecord[ "ARMS_COST" ];
	}
	/** 开启行会战所需要的资金是否足够 */
	public bool IsEnoughOpenFightCost()
	{
		return mCapitalCount >= GetOpenFightCost();
	}
	/** 是否为允许的行会最高等级 */
	public bool IsMaxLevel()
	{
		// mMaxLevel is the highest open config level found by InitMaxLevel.
		return this.mLevel >= this.mMaxLevel;
	}

	/** 获取当前等级行会可以卖的碎片等级 */
	public int GetShopLevel()
	{
		return GetShopLevel( mLevel );
	}
	/** 获取行会对应等级可以卖的碎片等级 */
	public int GetShopLevel( int level )
	{
		// Requested levels are capped at the highest open level: with mMaxLevel 5, level 7 is read
		// as 5. A missing row gives 0.
		level = Math.Min( level, this.mMaxLevel );
		DataRecord rec = GetGuildDataRecordByLevel( level );
		if ( rec == null )
		{
			return 0;
		}
		return (int)rec[ "SHOP_LEVEL" ];
	}
	/** 获取行会的最大技能的数量 */
	public int	GetSkillCount( int level )
	{
		// Returns the level capped at mMaxLevel without reading any config: with mMaxLevel 4,
		// level 2 gives 2 and level 6 gives 4.
		level = Math.Min( level, this.mMaxLevel );
		return level;
	}

	/** 获取当前的行会未读聊天消息数量 */
	public int GetUnreadMessageCount()
	{
		// Only the returned value is capped at 99 for display. The stored counter keeps growing.
		return Math.Min( 99, this.mUnreadMessageCount );
	}
	/** 清理一下 */
	public bool ClearUnreadMessageCount()
	{
		// Returns whether there was anything to clear, so callers can skip a refresh when it was
		// already zero.
		bool isChanged = ( this.mUnreadMessageCount > 0 );
		this.mUnreadMessageCount = 0;
		return isChanged;
	}
	/** 标记未读信息 */
	public bool AddUnreadMessageCount()
	{
		// Nothing is counted while guild chat is on screen, meaning ChatWindow is open on the
		// guild tab or MyGuildChatInfoWindow is open. The return value says whether the count went
		// up.
		ChatWindow chatWin = UI.GetWindow( "ChatWindow" ) as ChatWindow;
		if ( chatWin != null && chatWin.IsOpen() && chatWin.IsGuildChat() )
		{
			return false;
		}

		tWindow guildInfoWindow = UI.GetWindow( "MyGuildChatInfoWindow" );
		if ( guildInfoWindow != null && guildInfoWindow.IsOpen() )
		{
			return false;
		}

		this.mUnreadMessageCount++;
		return true;
	}
    /** 获取当前行会对应等级经验百分比加成 */
    public int GetExpPercent( int level )
    {
        DataRecord rec = GetGuildDataRecordByLevel( level );
        if ( rec == null )
        {
            return 0;
        }

        // ARMS_BUFF2 holds a StageBuffConfig id, and GetFightAttrValue resolves it to a number.
        // GetAttackPercent does the same with ARMS_BUFF1.
        int nAttr = (int)rec[ "ARMS_BUFF2" ];
        int nAttrValue = GetFightAttrValue( nAttr );
        return nAttrValue;
    }

	/** 获取当前行会对应等级攻击百分比加成 */
	public int GetAttackPercent( int level )
	{
		DataRecord rec = GetGuildDataRecordByLevel( level );
		if ( rec == null )
		{
			return 0;
		}

		int nAttr = (int)rec[ "ARMS_BUFF1" ];
		int nAttrValue = GetFightAttrValue( nAttr );
		return nAttrValue;
	}

	DataTable.DataRecord GetGuildDataRecordByLevel(int level)
	{
		// After clamping, the current level uses the cached mRecord. Any other level scans
		// GuildBaseConfig, and if no row matches it logs and returns null.
		level = Math.Min( level, this.mMaxLevel );

		if ( level == mLevel )
		{
			return mRecord;
		}
		else
		{
			foreach ( var rec in DataCenter.mGuildBaseConfig.GetAllRecord() )
			{
				if ( (int)rec.Value[ "LEVEL" ] == level )
				{
					return rec.Value;
				}
			}
		}
		UnityEngine.Debug.LogError( "GuildBaseConfig DataRecord is null >>> level = " + level );
		return null;
	}

	int GetFightAttrValue( int stageBufferID )
	{
		// Works as a two-step lookup. When ATTR_TYPE is ATTR_BUFF_ATTR, ATTR_VALUE is a
		// BufferConfig id and that row's PEECENTAGE is returned; otherwise ATTR_VALUE itself is
		// the result. A missing row at either step gives 0.
		DataTable.DataRecord rec = DataCenter.mStageBuffConfig.GetRecord( stageBufferID );
		if ( rec == null )
		{
			UnityEngine.Debug.LogError( string.Format( "StageBuffConfig DataRecord is null >>> {0}", stageBufferID ) );
			return 0;
		}
		int AttrType = (int)rec[ "ATTR_TYPE" ];
		int AttrID = (int)rec[ "ATTR_VALUE" ];
		if ( AttrType == ( int )CHAR_ATTR_INDEX.ATTR_BUFF_ATTR )
		{
			rec = DataCenter.mBufferConfig.GetRecord( AttrID );
			if ( rec == null )
			{
				UnityEngine.Debug.LogError( string.Format( "BufferConfig DataRecord is null >>> {0}", AttrID ) );
				return 0;
			}
			return (int)rec[ "PEECENTAGE" ];
		}
		return AttrID;
	}

	public bool IsNormalMember()
	{
		// These role checks read mSelfMemberData, so they reflect the last InitGuildData.
		return mSelfMemberData.mPosition == (int)GUILD_POSTION.NORMAL;
	}

	public bool IsLeader()
	{
		return mSelfMemberData.mPosition == (int)GUILD_POSTION.LEADER;
	}

	public bool IsElder()
	{
		return mSelfMemberData.mPosition == (int)GUILD_POSTION.ELDER;
	}
	//移除某个成员
	public void DeleteMember(int id)
	{
		// Keeps mMemberCount in step with the dictionary. An unknown id changes nothing.
		if (mMemberDic.ContainsKey(id))
		{
			this.mMemberDic.Remove(id);
			this.mMemberCount--;
		}
	}

	
	/// <summary>
	/// 判断自己是否还能进行个人的行会捐赠。
	/// </summary>
	public bool CanPrivateDonate()
	{
		// The low three bits of mGuildDonate are treated as flags, and donating is allowed until
		// all three are set: 5 (binary 101) gives true, while 7 or 15 gives false.
		return ( ( CharacterGameData.Self.mRoleBaseData.mGuildDonate & 7 ) != 7 );
	}
	
	/// <summary>
	/// 升级成功
	/// </summary>
	public void UpgrateSeccess(int nowLevel,int nowExp,uint nowFunds)
	{
		// The new level is capped at mMaxLevel. The config record is then reloaded so the cost
		// getters follow the new level.
		mLevel = Math.Min( mMaxLevel, nowLevel );
		this.mExp = nowExp;
		this.mCapitalCount = nowFunds;
		InitBaseDataRecord();
	}

    //移除某个玩家的申请
    public void RemoveApply(int id)
    {
        if (mApplyDic.ContainsKey(id))
        {
            mApplyDic.Remove(id);
        }
    }
    //同意或者拒绝处理成功
    public void AgreeOrRefuseApplySuccess(int id,bool isRefuse)
    {
        if (mApplyDic.ContainsKey(id))
        {
			// The application stays in mApplyDic and is only marked as handled, together with
			// whether it was refused.
			mApplyDic[ id ].mbHadHandel = true;
            mApplyDic[id].mbIsRefuse = isRefuse;
        }
    }
    //离开行会
    public void LeaveSuccess()
    {
        // Leaving uses the same partial reset as Clear.
        this.Clear();
    }
	/** 报名城堡争夺成功了 */
	public void JoinBattleSuccess( Logic.tEvent resp )
	{
		// Joining the battle and changing the defence both rebuild the battle data from the
		// response's INFO object.
		NiceData data = resp.getNice( "INFO" );
		InitBattleData( data );
	}
	/** 修改阵型成功 */
	public void ChangeDefenceArraySuccess( Logic.tEvent resp )
	{
		NiceData data = resp.getNice( "INFO" );
		InitBattleData( data );
	}
	/** 获取行会的技能列表 */
	static void _InitGuildSkills( NiceTable skillTable, Dictionary<int, GuildSkillStruct> skillContainer )
	{
		// Upserts by SKILL_ID, so a later row with the same id replaces an earlier one. Entries
		// missing from the table are not removed; InitGuildData clears mSkillDic before the
		// request for this reason.
		foreach ( var rec in skillTable.GetAllRecord() )
		{
			int skillID = (int)rec.Value[ "SKILL_ID" ];
			GuildSkillStruct skillDetail = new GuildSkillStruct();
			skillDetail.mID = skillID;
			skillDetail.mConfigID = (int)rec.Value[ "CONFIG_ID" ];

			if ( !skillContainer.ContainsKey( skillID ) )
			{
				skillContainer.Add( skillID, skillDetail );
			}
			else
			{
				skillContainer[skillID] = skillDetail;
			}
		}
	}

	/** 获取行会的技能 */
	public static void GetGuildSkills( Dictionary<int, GuildSkillStruct> skillContainer, Action<ERROR_CODE> OnResult )
	{
		NetRequest request = ( Net.StartEvent( "CS_GuildSkillList" ) as NetRequest );
		request.Start( delegate( Logic.tEvent rsp )
		{
			// Here success is checked against the literal 1. On success, the container is filled
			// before the callback runs, and the callback may be null.
			int error = (int)rsp.get( "RESULT" );
			if ( error != 1 )
			{
				if ( OnResult != null )
				{
					OnResult.Invoke( (ERROR_CODE)error );
				}
				return;
			}

			NiceTable _skillTable = rsp.getTable( "SKILL_TABLE" );
			if ( _skillTable != null )
			{
				_InitGuildSkills( _skillTable, skillContainer );
			}
			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error );
			}
			return;
		} );
	}

	/** 请求行会技能更新 */
	public static void RequestGuildSkillUpgrade( int skillId, Action<ERROR_CODE, Logic.tEvent> OnResult )
	{
		NetRequest request = ( Net.StartEvent( "CS_RequestGuildSkillUpgrate" ) as NetRequest );
		request.set( "SKILL_ID", skillId );
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp.get( "RESULT" );
			// Only a successful upgrade updates the shared guild funds from NOW_MONEY. The
			// callback receives every result.
			if ( error == (int)ERROR_CODE.SUCCEED )
			{
				UInt32 leftMoney = (UInt32)(int)rsp.get( "NOW_MONEY" );
				CharacterGameData.Self.mRoleGuildData.mCapitalCount = leftMoney;
			}
			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, rsp );
			}
			//行会技能升级完请求一遍行会的技能情况
			int configID = (int)rsp[ "CONFIG_ID" ];
			// A known skill gets the new CONFIG_ID in place. An unknown skill triggers a full
			// refetch into the shared dictionary. The entry is read, changed and stored back,
			// which also covers a value-type GuildSkillStruct.
			if ( CharacterGameData.Self.mRoleGuildData.mSkillDic.ContainsKey( skillId ) )
			{
				GuildSkillStruct currSkill = CharacterGameData.Self.mRoleGuildData.mSkillDic[skillId];
				currSkill.mConfigID = configID;
				CharacterGameData.Self.mRoleGuildData.mSkillDic[skillId] = currSkill;
			}
			else
			{
				GetGuildSkills( CharacterGameData.Self.mRoleGuildData.mSkillDic, null );
			}
		} );
	}

	/** 请求行会捐赠 */
	public static void RequestGuildDonate( GuildDonateType donateType, Action<ERROR_CODE, Logic.tEvent> OnResult )
	{
		// On success, the donation flags and remaining contribution go to the role data, funds and
		// exp go to the guild, and CONTRIBUTION goes to the player's own member entry, all before
		// the callback. On failure, only the callback runs.
		NetRequest request = Net.Start( "CS_RequestGuildDonate" ) as NetRequest;
		request.set( "DONATE_INDEX", (int)donateType );
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp.get( "RESULT" );
			if ( error != (int)ERROR_CODE.SUCCEED )
			{
				if ( OnResult != null )
				{
					OnResult.Invoke( (ERROR_CODE)error, rsp );
				}
				return;
			}
			CharacterGameData.Self.mRoleBaseData.mGuildDonate = (int)rsp.get( "DONATE_FLAG" );
			CharacterGameData.Self.mRoleBaseData.mGuildTotalContribution = (int)rsp.get( "CONTRIBUTION_LEFT" );

			if ( CharacterGameData.Self.mRoleGuildData != null )
			{
				int allFunds = (int)rsp.get( "FUNDS" );
				CharacterGameData.Self.mRoleGuildData.mCapitalCount = (uint)allFunds;
				CharacterGameData.Self.mRoleGuildData.mExp = (int)rsp.get( "EXP" );
			}

			if ( CharacterGameData.Self.mRoleGuildData.mSelfMemberData != null )
			{
				CharacterGameData.Self.mRoleGuildData.mSelfMemberData.mContribution = (int)rsp.get( "CONTRIBUTION" );
			}

			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, rsp );
			}
		}
		);
	}

	/** 请求成员碎片求助列表 */
	public static void GetCurrentFragmentAskingList( Action<ERROR_CODE, DataTable.NiceTable> OnResult )
	{
		// Without a callback, no request is sent at all.
		if ( OnResult == null )
		{
			return;
		}
		NetRequest request = Net.Start( "CS_RequestCurrentFragmentAsk" ) as NetRequest;
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp.get( "RESULT" );
			DataTable.NiceTable response = null;
			if ( error == (int)ERROR_CODE.SUCCEED )
			{
				// The fragment table is passed on only for a successful result. Failures deliver
				// null together with the error code.
				response = rsp.getTable( "FRAGMENT_TABLE" );
			}
			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, response );
			}
		} );
	}

	/** 请求成员碎片捐赠 */
	public static void RequestFragmentDonate( int playerDBID, Action<ERROR_CODE, Logic.tEvent> OnResult )
	{
		// Always donates a count of 1. Failures are shown as a top message and the callback is not
		// called, so callers hear only about success.
		NetRequest request = Net.StartEvent( "CS_RequestFragmentDonate" ) as NetRequest;
		request.set( "TARGET_ID", playerDBID );
		request.set( "DONATE_COUNT", 1 );
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp[ "RESULT" ];
			if ( error != (int)ERROR_CODE.SUCCEED )
			{
				UI.ShowTopMessage( (ERROR_CODE)error );
				return;
			}

			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, rsp );
			}
		} );
	}

	/** 求一个碎片 */
	public static void RequestAskFragment( int itemIndex, Action<ERROR_CODE, Logic.tEvent> OnResult )
	{
		// Like the donation request, errors go to a top message and the callback runs only on
		// success.
		NetRequest request = Net.StartEvent( "CS_RequestAskFragment" ) as NetRequest;
		request.set( "FRAGMENT_INDEX", itemIndex );
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp[ "RESULT" ];
			if ( error != (int)ERROR_CODE.SUCCEED )
			{
				UI.ShowTopMessage( (ERROR_CODE)error );
				return;
			}

			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, rsp );
			}
		} );
	}
	/** 获取关卡战勋章进度 */
	public static void GetStageWarProgress( Action<ERROR_CODE, GuildStageInfo> OnResult )
	{
		if ( OnResult == null )
		{
			return;
		}

		// Built once and kept in a static field for the rest of the process. It holds the
		// SceneConfig rows whose TYPE is 116, keyed by scene ID.
		if ( msGuildStageCfg == null )
		{
			msGuildStageCfg = new Dictionary<int, DataRecord>();
			foreach ( var itemRec in DataCenter.mSceneConfig.GetAllRecord() )
			{
				int type = (int)itemRec.Value[ "TYPE" ];
				if ( type != 116 )//策划说的......
				{
					continue;
				}
				int sceneId = (int)itemRec.Value[ "ID" ];
				msGuildStageCfg.Add( sceneId, itemRec.Value );
			}
		}

		if ( msGuildStageInfo == null )
		{
			// Seeds a zero-clear item for every configured stage, so stages the server does not
			// report still show 0 progress against their GUILD_MAX_PROGRESS goal.
			msGuildStageInfo = new Dictionary<int, GuildStageInfoItem>();
			foreach ( var itemRec in msGuildStageCfg )
			{
				GuildStageInfoItem item = new GuildStageInfoItem();
				item.mIndex = itemRec.Key;
				item.mClearCount = 0;
				item.mGoalCount = (int)itemRec.Value[ "GUILD_MAX_PROGRESS" ];
				item.mSceneConfig = itemRec.Value;
				msGuildStageInfo.Add( item.mIndex, item );
			}
		}
		NetRequest request = Net.StartEvent( "CS_GuildStageProgress" ) as NetRequest;
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp[ "RESULT" ];
			GuildStageInfo info = new GuildStageInfo();
			info.mNowProgress = (int)rsp[ "STAGE_PROGRESS" ];
			info.mTodayParticipate = (int)rsp[ "DAILY_ATTEND_COUNT" ];
			// This is the static dictionary itself, not a copy. Clear counts written here stay for
			// later calls and are visible through every GuildStageInfo handed out earlier.
			info.mStageInfoItems = msGuildStageInfo;

			NiceTable response = rsp.getTable( "STAGE_DATA" );
			if ( response != null )
			{
				foreach ( var responseRec in response.GetAllRecord().Values )
				{
					int stageIndex = (int)responseRec[ "STAGE_INDEX" ];
					if ( !info.mStageInfoItems.ContainsKey( stageIndex ) )
					{
						// A stage reported by the server but not configured is added without a
						// scene config and logged, so its mSceneConfig stays null.
						GuildStageInfoItem item = new GuildStageInfoItem();
						item.mIndex = stageIndex;
						item.mClearCount = (int)responseRec[ "CLEAR_COUNT" ];
						info.mStageInfoItems.Add( item.mIndex, item );
					}
					else
					{
						info.mStageInfoItems[ stageIndex ].mClearCount = (int)responseRec[ "CLEAR_COUNT" ];
					}
					if ( info.mStageInfoItems[ stageIndex ].mSceneConfig == null )
					{
						EditorLOG.logError( string.Format( "guild stage {0} do NOT have a config!", stageIndex ) );
					}
				}
			}

			// Called whatever RESULT holds, after the progress fields and stage data have been
			// read.
			OnResult( (ERROR_CODE)error, info );


		} );
	}

	/// <summary>
	/// 设置职位称号列表需要重新请求刷新的标记（如果为false,则会使用上一次的结果来显示）。
	/// </summary>
	public void SetTitleListRequestFlag( bool isNeedRequestServer = true )
	{
		// Passing false makes the next GetMemberTitleNameList return the cached list without a
		// request.
		mIsNeedRequestTitleListFromServer = isNeedRequestServer;
	}

	/** 获取成员职位称号列表 */
	public void GetMemberTitleNameList( Action<List<string>> onResult )
	{
		// The title list is replaced only if it is null. A cached list is returned at once unless
		// a refresh was requested.
		if ( mMemberTitleNameList == null )
		{
			mMemberTitleNameList = new List<string>();
			mIsNeedRequestTitleListFromServer = true;
		}
		if ( !mIsNeedRequestTitleListFromServer )
		{
			if ( onResult != null )
			{
				onResult( mMemberTitleNameList );
			}
			return;
		}
		NetRequest request = Net.StartEvent( "CS_RequestGuildLevelTitles" ) as NetRequest;
		request.set( "LEVEL", -1 );
		request.Start( ( Logic.tEvent rsp ) =>
			{
				int error = (int)rsp[ "RESULT" ];
				if ( error == 1 )
				{
					NiceData titlesData = rsp.getNice( "TITLES" );
					// Only indices that already exist are filled, from fields LEVEL_1 to LEVEL_n.
					// A list of 4 reads LEVEL_1 to LEVEL_4, and an empty title keeps the
					// placeholder.
					for ( int i = 1; i <= mMemberTitleNameList.Count; i++ )
					{
						string fieldName = string.Format( "LEVEL_{0}", i );
						string title = (string)titlesData[ fieldName ];
						if ( !string.IsNullOrEmpty( title ) )
						{
							mMemberTitleNameList[i - 1] = title;
						}

					}
				}
				if ( onResult != null )
				{
					onResult( mMemberTitleNameList );
				}
			} );
		// The flag is cleared as soon as the request starts, not when the response arrives. A
		// second call made before the response returns the current list without sending another
		// request.
		mIsNeedRequestTitleListFromServer = false;
	}

	/** 获取成员列表中指定等级的名称 */
	public string GetMemberTitleNameByLevel( int level )
	{
		// Levels are 1-based: level 3 reads index 2. A level above the list size returns an empty
		// string.
		if ( level > mMemberTitleNameList.Count )
		{
			return string.Empty;
		}
		return mMemberTitleNameList[level - 1];
	}

	/** 改变某一级的称号为新名称 */
	public void ModifyMemberTitleName( int level, string newName, Action<bool> onResult )
	{
		// Levels above the list size are rejected locally and no request is sent.
		if ( level > mMemberTitleNameList.Count )
		{
			if ( onResult != null )
			{
				onResult( false );
			}
			return;
		}
		NetRequest request = Net.StartEvent( "CS_RequestEditLevelTitle" ) as NetRequest;
		request.set( "LEVEL", level );
		request.set( "TITLE", newName );
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp[ "RESULT" ];
			if ( error != (int)ERROR_CODE.SUCCEED )
			{
				UI.ShowTopMessage( (ERROR_CODE)error );
				if ( onResult != null )
				{
					onResult( false );
				}
				return;
			}
			// 显示缓存时使用的接口需改变下记录中的数据
			mMemberTitleNameList[level - 1] = newName;
			if ( onResult != null )
			{
				onResult( true );
			}
		} );
	}

	/** 请求创建宝藏 */
	public static void RequestCreateTreasure( int treasureIndex, Action<ERROR_CODE, GuildTreasureData> OnResult )
	{
		NetRequest request = Net.StartEvent( "CS_RequestStartGuildTreasure" ) as NetRequest;
		request.set( "TREASUER_INDEX", treasureIndex );
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp[ "RESULT" ];
			if ( error != (int)ERROR_CODE.SUCCEED )
			{
				if ( OnResult != null )
				{
					OnResult.Invoke( (ERROR_CODE)error, null );
				}
				return;
			}

			GuildTreasureData treasure = null;
			DataBuffer buffer = rsp.getObject( "TREASURES" ) as DataBuffer;
			if ( buffer != null )
			{
				// Parsing starts 8 bytes into the buffer, and the constructor reads one treasure
				// from there. The join request below uses the same layout.
				buffer.seek( 8 );
				treasure = new GuildTreasureData( buffer );
			}

			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, treasure );
			}
		} );
	}

	/** 请求参加指定ID的宝藏 */
	public static void RequestJoinTreasure( int treasureID, Action<ERROR_CODE, GuildTreasureData> OnResult )
	{
		NetRequest request = Net.StartEvent( "CS_RequestJoinGuildTreasure" ) as NetRequest;
		request.set( "TREASURE_ID", treasureID );
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp[ "RESULT" ];
			if ( error != (int)ERROR_CODE.SUCCEED )
			{
				if ( OnResult != null )
				{
					OnResult.Invoke( (ERROR_CODE)error, null );
				}
				return;
			}

			GuildTreasureData treasure = null;
			DataBuffer buffer = rsp.getObject( "TREASURES" ) as DataBuffer;
			if ( buffer != null )
			{
				buffer.seek( 8 );
				treasure = new GuildTreasureData( buffer );
			}

			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, treasure );
			}
		} );
	}

	/** 请求获取自己发起的宝藏列表 */
	public static void RequestMyTreasure( Action<ERROR_CODE, GuildTreasureData> OnResult )
	{
		NetRequest request = Net.StartEvent( "CS_RequestGuildTreasureList" ) as NetRequest;
		// The list requests differ only in the WITCH_LIST type and, for robbing, the paging
		// fields.
		request.set( "WITCH_LIST", (int)GuildTreasureData.TreasuerRequestType.eMyTreasure );
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp[ "RESULT" ];
			if ( error != (int)ERROR_CODE.SUCCEED )
			{
				if ( OnResult != null )
				{
					OnResult.Invoke( (ERROR_CODE)error, null );
				}
				return;
			}

			GuildTreasureData treasure = null;
			DataBuffer buffer = rsp.getObject( "TREASURES" ) as DataBuffer;
			if ( buffer != null )
			{
				// For this list, the count is read at offset 4 and passed to the constructor
				// together with the buffer.
				buffer.seek( 4 );
				int bufferCount = 0;
				buffer.read( out bufferCount );
				treasure = new GuildTreasureData( buffer, bufferCount );
			}

			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, treasure );
			}
		} );
	}

	/** 请求获取参加的宝藏列表 */
	public static void RequestTreasureListToJoin( Action<ERROR_CODE, List<GuildTreasureData>> OnResult )
	{
		NetRequest request = Net.StartEvent( "CS_RequestGuildTreasureList" ) as NetRequest;
		request.set( "WITCH_LIST", (int)GuildTreasureData.TreasuerRequestType.eJoinableTreasures );
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp[ "RESULT" ];
			if ( error != (int)ERROR_CODE.SUCCEED )
			{
				if ( OnResult != null )
				{
					OnResult.Invoke( (ERROR_CODE)error, null );
				}
				return;
			}

			//解析有多少个宝藏
			List<GuildTreasureData> treasureList = new List<GuildTreasureData>();
			DataBuffer buffer = rsp.getObject( "TREASURES" ) as DataBuffer;
			if ( buffer != null )
			{
				// The layout is an int count, then an int record length, then count records. The
				// length is read only to move past it, and each GuildTreasureData constructor is
				// expected to advance the buffer to the next record.
				buffer.seek( 0 );
				//先获取有多少个GuildTreasureData
				int count = 0;
				buffer.read( out count );
				//获取每条记录的总长度
				int length = 0;
				buffer.read( out length );
				for ( int i = 0; i < count; i++ )
				{
					treasureList.Add( new GuildTreasureData( buffer ) );
				}
			}

			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, treasureList );
			}
		} );

	}

	/** 请求获取可拾取的宝藏列表 */
	public static void RequestTreasureListToPickup( Action<ERROR_CODE, List<GuildTreasureData>> OnResult )
	{
		NetRequest request = Net.StartEvent( "CS_RequestGuildTreasureList" ) as NetRequest;
		request.set( "WITCH_LIST", (int)GuildTreasureData.TreasuerRequestType.ePickUpableTreasures );
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp[ "RESULT" ];
			if ( error != (int)ERROR_CODE.SUCCEED )
			{
				if ( OnResult != null )
				{
					OnResult.Invoke( (ERROR_CODE)error, null );
				}
				return;
			}

			//解析有多少个宝藏
			List<GuildTreasureData> treasureList = new List<GuildTreasureData>();
			DataBuffer buffer = rsp.getObject( "TREASURES" ) as DataBuffer;
			if ( buffer != null )
			{
				// Parsed the same way as the joinable list: count, record length, then the
				// records.
				buffer.seek( 0 );
				//先获取有多少个GuildTreasureData
				int count = 0;
				buffer.read( out count );
				//获取每条记录的总长度
				int length = 0;
				buffer.read( out length );
				for ( int i = 0; i < count; i++ )
				{
					treasureList.Add( new GuildTreasureData( buffer ) );
				}
			}

			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, treasureList );
			}
		} );
	}

	/** 请求获取可抢夺的宝藏列表 */
	public static void RequestTreasureListToRob( int pageIndex, int recCount, Action<ERROR_CODE, List<GuildTreasureData>, bool> OnResult )
	{
		NetRequest request = Net.StartEvent( "CS_RequestGuildTreasureList" ) as NetRequest;
		request.set( "WITCH_LIST", (int)GuildTreasureData.TreasuerRequestType.eRobableTreasures );
		// PAGE and COUNT select one page. HAVE_NEXT in the response tells the caller whether
		// another page exists.
		request.set( "PAGE", pageIndex );
		request.set( "COUNT", recCount );
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp[ "RESULT" ];
			if ( error != (int)ERROR_CODE.SUCCEED )
			{
				if ( OnResult != null )
				{
					OnResult.Invoke( (ERROR_CODE)error, null, false );
				}
				return;
			}

			//解析有多少个宝藏
			List<GuildTreasureData> treasureList = new List<GuildTreasureData>();
			DataBuffer buffer = rsp.getObject( "TREASURES" ) as DataBuffer;
			if ( buffer != null )
			{
				//先获取有多少个GuildTreasureData
				int count = 0;
				buffer.seek( 0 );
				buffer.read( out count );
				//获取每条记录的总长度
				int length = 0;
				buffer.read( out length );
				for ( int i = 0; i < count; i++ )
				{
					treasureList.Add( new GuildTreasureData( buffer ) );
				}
			}
			// Read only on success. Failures report false together with a null list.
			bool hasNext = (bool)rsp[ "HAVE_NEXT" ];

			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, treasureList, hasNext );
			}
		} );
	}
	/** 请求开启已打开的宝箱 */
	public static void RequestPickupTreasure( int treasureID, Action<ERROR_CODE, Logic.tEvent> OnResult )
	{
		NetRequest request = Net.StartEvent( "CS_RequestPickDropsGuildTreasure" ) as NetRequest;
		request.set( "TREASURE_ID", treasureID );
		request.Start( delegate( Logic.tEvent rsp )
		{
			// The callback receives both the code and the raw response, even on failure. The rob
			// and settle requests below follow the same pattern.
			int error = (int)rsp[ "RESULT" ];
			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, rsp );
			}
		} );
	}

	/** 请求抢一个人的宝箱 */
	public static void RequestRobTreasure( int treasureID, Action<ERROR_CODE> OnResult )
	{
		NetRequest request = Net.StartEvent( "CS_RequestRobGuildTreasure" ) as NetRequest;
		request.set( "TREASURE_ID", treasureID );
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp[ "RESULT" ];
			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error );
			}
		} );
	}
	/** 请求领取宝箱的奖励 */
	public static void RequestSettleMyTreasure( Action<ERROR_CODE, Logic.tEvent> OnResult )
	{
		NetRequest request = Net.StartEvent( "CS_RequestSettleGuildTreasure" ) as NetRequest;
		request.Start( delegate( Logic.tEvent rsp )
		{
			int error = (int)rsp[ "RESULT" ];
			if ( OnResult != null )
			{
				OnResult.Invoke( (ERROR_CODE)error, rsp );
			}
		} );
	}
	//~ 行会战功能
	/** 初始化时间 */
	public void InitBattleTime( Int64 lastTime = 0 )
	{
		// The time object is created on first use and reused after that. The fighting flag comes
		// from mBattleData, so InitBattleData or InitBattleIsFighting should run first for it to
		// be true.
		if ( mBattleTime == null )
		{
			mBattleTime = new GuildBattleTime();
		}
		bool isFighting = JudgeBattleIsFighting();
		mBattleTime.Init( lastTime, isFighting );
	}
	/** 获取行会战时间数据 */
	public GuildBattleTime GetBattleTime()
	{
		if ( mBattleTime == null )
		{
			return null;
		}
		return mBattleTime;
	}
    /** 让玩家进行布阵初步判定 */
    public bool JudgeTimeCanAdjustment()
    {
		// An empty message means adjustment is allowed, and that includes the case where no battle
		// time has been initialized.
		string msg = JudgeTimeCanAdjustmentMessage();
        return string.IsNullOrEmpty( msg );
    }
	/** 让玩家进行布阵的文本判定 */
	public string JudgeTimeCanAdjustmentMessage()
	{
		if ( mBattleTime == null )
		{
			return string.Empty;
		}
		return mBattleTime.JudgeAdjustmentMessage();
	}

	/** 让玩家进行报名判定 */
	public string JudgeTimeCanJoinBattleMessage()
	{
		// As with adjustment, a null battle time gives an empty message.
		if ( mBattleTime == null )
		{
			return string.Empty;
		}
		return mBattleTime.JudgeJoinBattleMessage();
	}
	/** 初始化行会战布阵 */
	public void InitBattleData( NiceData niceData )
	{
		if ( niceData == null )
		{
			LOG.logError( "NiceData is null >>> InitBattleData()" );
			return;
		}
		// An existing battle data object is cleared and reused instead of being replaced.
		if ( mBattleData == null )
		{
			mBattleData = new GuildBattleData();
		}
		else
		{
			mBattleData.Clear();
		}
		mBattleData.Init( niceData );
	}
	/** 设置驻守状态 */
	public void InitBattleGarrisonState( NiceData niceData )
	{
		if ( niceData == null )
		{
			LOG.logError( "NiceData is null >>> InitBattleGarrisonState()" );
			return;
		}
		// Garrison state can only be applied after InitBattleData has created the battle data.
		if ( mBattleData == null )
		{
			LOG.logError( "GuildBattleData  is null" );
			return;
		}
		mBattleData.InitGarrisonState( niceData );
	}
	/** 设置战斗状态 */
	public void InitBattleIsFighting( bool isFighting )
	{
		// Ignored when there is no battle data, so the flag is not remembered for a later
		// InitBattleData.
		if ( mBattleData == null )
		{
			return;
		}
		mBattleData.mbIsFighting = isFighting;
	}
	/** 判断是否可以进报名界面 */
	public bool JudgeJoinBattle()
	{
		// Whether battle data exists is the only test.
		return ( mBattleData != null );
	}
	/** 判断是否为战斗时间，以及是否开启了战斗服没有 */
	public bool JudgeBattleIsFighting()
	{
		return ( mBattleData != null ) && ( mBattleData.mbIsFighting );
	}
	/** 获取指定塔的数据 */
	public GuildBattleTowerData GetTowerDataByType( eGuildBattleArrangementTowerIndex eType )
	{
		if ( mBattleData == null )
		{
			return null;
		}
		return mBattleData.GetTowerDataByType( eType );
	}
	/** 行会战进入结算时间 走这个接口 */
	public void GuildBattleOver()
	{
		// Dropping the battle data makes JudgeJoinBattle and JudgeBattleIsFighting return false.
		// The attack count is then refilled from the global config value
		// GUILD_BATTLE_ATTACK_COUNT.
		if ( mBattleData != null )
		{
			mBattleData.Clear();
		}
		mBattleData = null;
		ResetBattleCount();
	}
	/** 重置一下行会战的次数 */
	void ResetBattleCount()
	{
		mBattleCount = GetMaxBattleCount();
	}
	/** 获取最多的次数 */
	public int GetMaxBattleCount()
	{
		return (int)DataCenter.mGlobalConfig.GetData( "GUILD_BATTLE_ATTACK_COUNT", "VALUE" );
	}

	//状态改变的方法
	public GuildBattleTowerData ChangeTowerState( string towerIndex, int state )
	{
		// Returns null when there is no battle data. Otherwise it passes the tower state change on
		// to GuildBattleData.
		if ( !JudgeJoinBattle() )
		{
			return null;
		}
		return mBattleData.ChangeTowerState( towerIndex, state );
	}


}
