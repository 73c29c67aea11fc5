/*
 * Keeps one shared instance of each game function type and links it to its config code.
 * `InitGameFunctions` maps each config row's FUNC_ENTRY name to its code. `RegisterGameFunction`
 * creates an instance keyed by its class name. Whichever of the two runs second calls `Init`, so
 * they may run in either order, but a row only binds when FUNC_ENTRY equals the class name.
 * `GameFunction` lets callers watch state through a list of `StateWatch` objects.
 * `Func_DefaultGameFunction` answers from config records, and the guild subclasses override UI
 * text and quota checks using `CharacterGameData.Self`.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ClientLocalMessages;

/// <summary>
/// `GetUIData` returns this bag of display values by value, so subclasses take the base copy,
/// change fields and return it; fields nobody sets stay null or false.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 1)]
public struct GameFunctionUIData
{
	public string SpriteSet
	{
		get;
		set;
	}

	public string SpriteName
	{
		get;
		set;
	}

	public string Title
	{
		get;
		set;
	}

	public string TitleSpriteSet
	{
		get;
		set;
	}

	public string TitleSpriteName
	{
		get;
		set;
	}

	public string Description
	{
		get;
		set;
	}

	public string TipsDescription
	{
		get;
		set;
	}

	public string TimeRangeDesc
	{
		get;
		set;
	}

	/// <summary>
	/// Short status text, filled by the guild subclasses as a level such as "Lv.3", a count such as
	/// "2/5", or translated text.
	/// </summary>
	public string StateDescription
	{
		get;
		set;
	}

	public string AccessDescription
	{
		get;
		set;
	}

	public bool IsShowInUnActive
	{
		get;
		set;
	}

	public string InformingStrInUnActive
	{
		get;
		set;
	}
}

// NOTE: GameFuncion state watch framework
public class StateWatch
{
	/// <summary>
	/// Written by `FireStateChangeEvt` just before the callback runs, so the callback reads the old
	/// and new state from its own `StateWatch`.
	/// </summary>
	public int mFastNewState;

	public int mFastOldState;

	public NiceData mOtherStateData;

	public int mWatchContext;

	/// <summary>
	/// Index of this watch in the target's watcher list; `RemoveWatch` renumbers the later entries
	/// so this always equals the current position.
	/// </summary>
	internal int mWatherId;

	internal IWatchable mWatchTarget;

	/// <summary>
	/// Takes no arguments; the handler reads `mFastOldState`, `mFastNewState` and `mOtherStateData`
	/// from this object.
	/// </summary>
	internal System.Action OnStateChanged;

	public StateWatch()
	{

	}
	public void AddCallBack(System.Action callBack)
	{
		this.OnStateChanged += callBack;
	}
	public void RemoveCallBack(System.Action callBack)
	{
		if (this.OnStateChanged != null)
		{
			this.OnStateChanged -= callBack;
		}
	}
	/// <summary>
	/// `mWatchTarget` is left set afterwards; a repeated call finds another object (or none) at the
	/// old index and removes nothing.
	/// </summary>
	public void UnWatch()
	{
		if (this.mWatchTarget != null)
		{
			this.mWatchTarget.UnWatchState(this);
		}
	}
}

public class GameFunctionRegistry
{
	/// <summary>
	/// Keyed by class name; holds one instance per registered type.
	/// </summary>
	private static Dictionary<string, GameFunction> mGameFunctionRegs = new Dictionary<string, GameFunction>();

	/// <summary>
	/// Keyed by FUNC_ENTRY from config; the first code seen for a name wins.
	/// </summary>
	private static Dictionary<string, int> mGameFuncCodeRegs = new Dictionary<string, int>();

	public GameFunctionRegistry()
	{

	}
	/// <summary>
	/// Rows with INDEX &lt;= 0 are skipped without a message. Rows with an empty name, or a name
	/// already mapped, are logged and ignored. If the named function was registered earlier, it is
	/// initialised here with this row.
	/// </summary>
	public static void InitGameFunctions(DataTable.NiceTable gameFuncCfgTable)
	{
		if (gameFuncCfgTable == null)
		{
			LOG.logError("Config is null");
		}
		else
		{
			foreach (DataTable.DataRecord dataRecord in gameFuncCfgTable.GetAllRecord().Values)
			{
				if (dataRecord == null)
				{
					continue;
				}
				int funcCode = (int)dataRecord["INDEX"];
				string funcEntry = (string)dataRecord["FUNC_ENTRY"];
				if (funcCode <= 0)
				{
				}
				else
				{
					if (string.IsNullOrEmpty(funcEntry))
					{
						Debug.LogError(string.Format("An invalid game function of code [{0}] without name provided", funcCode));
					}
					else if (!GameFunctionRegistry.mGameFuncCodeRegs.ContainsKey(funcEntry))
					{
						GameFunctionRegistry.mGameFuncCodeRegs.Add(funcEntry, funcCode);
						if (GameFunctionRegistry.mGameFunctionRegs.ContainsKey(funcEntry))
						{
							GameFunction gameFunction = GameFunctionRegistry.mGameFunctionRegs[funcEntry];
							gameFunction.Init(funcCode, dataRecord);
						}
					}
					else
					{
						Debug.LogError(string.Format("A duplicated game function<{0}> with diffrent cond found: {1} => {2}", funcEntry, GameFunctionRegistry.mGameFuncCodeRegs[funcEntry], funcCode));
					}
				}
			}
		}
	}
	/// <summary>
	/// Each call creates and stores one instance; calling this twice logs an error for every type
	/// and keeps the first instances.
	/// </summary>
	public static void RegisterGameFunctions()
	{
		GameFunctionRegistry.RegisterGameFunction<GuildFunctions.Func_GuildChat>();
		GameFunctionRegistry.RegisterGameFunction<GuildFunctions.Func_GuildMemberLevel>();
		GameFunctionRegistry.RegisterGameFunction<GuildFunctions.Func_GuildShop>();
		GameFunctionRegistry.RegisterGameFunction<GuildFunctions.Func_GuildSkill>();
		GameFunctionRegistry.RegisterGameFunction<GuildFunctions.Func_GuildDonate>();
		GameFunctionRegistry.RegisterGameFunction<GuildFunctions.Func_GuildFragmentAsking>();
		GameFunctionRegistry.RegisterGameFunction<GuildFunctions.Func_GuildTreasureTeam>();
		GameFunctionRegistry.RegisterGameFunction<GuildFunctions.Func_GuildStage>();
		GameFunctionRegistry.RegisterGameFunction<GuildFunctions.Func_GuildFestivalCake>();
		GameFunctionRegistry.RegisterGameFunction<GuildFunctions.Func_GuildBattle>();
	}
	/// <summary>
	/// Looks up the config record by the code that `InitGameFunctions` stored, from
	/// `DataCenter.mGameFunctionsConfig`. Without a stored code, the instance stays uninitialised
	/// until `InitGameFunctions` finds a matching row.
	/// </summary>
	public static void RegisterGameFunction<T>()
	where T : GameFunction, new()
	{
		string name = typeof(T).Name;
		if (GameFunctionRegistry.mGameFunctionRegs.ContainsKey(name) && GameFunctionRegistry.mGameFunctionRegs[name] != null)
		{
			Debug.LogError(string.Format("game function <{0}> was registered with another new object instance!!", name));
		}
		else
		{
			// The entry is added as null first, then replaced by the new instance below, so a
			// stored value is never left null.
			if (!GameFunctionRegistry.mGameFunctionRegs.ContainsKey(name))
			{
				GameFunctionRegistry.mGameFunctionRegs.Add(name, (GameFunction)null);
			}
			T gameFunction = Activator.CreateInstance<T>();
			GameFunctionRegistry.mGameFunctionRegs[name] = gameFunction;
			if (GameFunctionRegistry.mGameFuncCodeRegs.ContainsKey(name))
			{
				int funcCode = GameFunctionRegistry.mGameFuncCodeRegs[name];
				DataTable.DataRecord record = DataCenter.mGameFunctionsConfig.GetRecord(funcCode);
				if (record != null)
				{
					gameFunction.Init(funcCode, record);
				}
				else
				{
					Debug.LogError(string.Format("game function[{0}] <{1}>  config record NOT found!!", funcCode, name));
				}
			}
		}
	}
	/// <summary>
	/// Resolves code to name through the config row, then uses the name lookup. An unknown code or
	/// an unregistered name each log an error and return null.
	/// </summary>
	public static GameFunction GetGameFunction(int funcCode)
	{
		DataTable.DataRecord record = DataCenter.mGameFunctionsConfig.GetRecord(funcCode);
		if (record == null)
		{
			Debug.LogError(string.Format("Invalid game func code: {0}", funcCode));
			return null;
		}
		string func = (string)record["FUNC_ENTRY"];
		return GameFunctionRegistry.GetGameFunction(func);
	}
	public static GameFunction GetGameFunction(string func)
	{
		if (!GameFunctionRegistry.mGameFunctionRegs.ContainsKey(func))
		{
			Debug.LogError(string.Format("Invalid game func : {0}", func));
			return null;
		}
		GameFunction result = GameFunctionRegistry.mGameFunctionRegs[func];
		return result;
	}
}

public abstract class GameFunction : IWatchable
{
	protected GameFunction mParent;

	protected List<StateWatch> mStateWatchers;

	public int FuncCode
	{
		get;
		internal set;
	}

	public DataTable.DataRecord BaseCfgRecord
	{
		get;
		protected set;
	}

	public DataTable.DataRecord OpenCfgRecord
	{
		get;
		protected set;
	}

	public List<GameFunction> ChildFunctions
	{
		get;
		protected set;
	}

	/// <summary>
	/// The id is taken from the count before `Add`, so it equals the new entry's index, e.g. the
	/// third watcher gets id 2.
	/// </summary>
	private StateWatch AddWatchToList(int watchContex)
	{
		StateWatch stateWatch = new StateWatch();
		stateWatch.mWatchContext = watchContex;
		stateWatch.mWatchTarget = this;
		stateWatch.mWatherId = this.mStateWatchers.Count;
		this.mStateWatchers.Add(stateWatch);
		return stateWatch;
	}
	/// <summary>
	/// Removes by shifting later watchers down one slot and updating their ids, keeping order and
	/// id = index. A watch whose id no longer points at itself is ignored.
	/// </summary>
	private void RemoveWatch(StateWatch watch)
	{
		if (watch.mWatherId < this.mStateWatchers.Count && this.mStateWatchers[watch.mWatherId] == watch)
		{
			int index = watch.mWatherId;
			while (index < this.mStateWatchers.Count - 1)
			{
				this.mStateWatchers[index] = this.mStateWatchers[index + 1];
				this.mStateWatchers[index].mWatherId = index;
				index++;
			}
			this.mStateWatchers.RemoveAt(this.mStateWatchers.Count - 1);
		}
		else
		{
		}
	}
	/// <summary>
	/// Watchers without a callback are skipped and their state fields are not updated.
	/// </summary>
	private void FireStateChangeEvt(int oldeState, int newState, NiceData otherParam = null)
	{
		if (this.mStateWatchers != null)
		{
			int i = 0;
			while (i < this.mStateWatchers.Count)
			{
				if (this.mStateWatchers[i].OnStateChanged != null)
				{
					this.mStateWatchers[i].mFastOldState = oldeState;
					this.mStateWatchers[i].mFastNewState = newState;
					this.mStateWatchers[i].mOtherStateData = otherParam;
					this.mStateWatchers[i].OnStateChanged();
				}
				i++;
			}
		}
	}
	/// <summary>
	/// The list is created on first watch, so `mStateWatchers` stays null for functions nobody has
	/// watched.
	/// </summary>
	public StateWatch WatchOnState(int watchContex)
	{
		if (this.mStateWatchers == null)
		{
			this.mStateWatchers = new List<StateWatch>();
		}
		return this.AddWatchToList(watchContex);
	}
	public void UnWatchState(StateWatch watch)
	{
		this.RemoveWatch(watch);
	}
	public abstract void Init(int funcCode, DataTable.DataRecord baseCfgRecord);
	public abstract bool IsInOpen();
	public abstract bool IsCanAccess();
	public abstract bool IsHaveRunQuota();
	public abstract void OnLocalClientEvtMsg(LocalEventMsgEntry msg);
	public abstract string GetEntryUIName();
	public abstract string GetTopEntryUIName();
	public abstract GameFunctionUIData GetUIData();
	/// <summary>
	/// Requests to run once正常的单次触发流程请求，如果失败，需要调用 onResult 回调函数
	/// </summary>
	/// <param name="onResult">On result.</param>
	public abstract void RequestRunOnce<T>(System.Action<ERROR_CODE, T> onResult) where T : class;
}

public class Func_DefaultGameFunction : GameFunction
{
	public Func_DefaultGameFunction()
	{

	}
	/// <summary>
	/// Open, access and quota all mean "no record for this code in `mFunctionTable`".
	/// </summary>
	public override bool IsInOpen()
	{
		return this.OpenCfgRecord == null;
	}
	public override bool IsCanAccess()
	{
		return this.OpenCfgRecord == null;
	}
	public override bool IsHaveRunQuota()
	{
		return this.OpenCfgRecord == null;
	}
	public override void OnLocalClientEvtMsg(LocalEventMsgEntry msg)
	{
	}
	/// <summary>
	/// The open record is looked up in `DataCenter.mFunctionTable` by the same code as the base
	/// record.
	/// </summary>
	public override void Init(int funcCode, DataTable.DataRecord baseCfgRecord)
	{
		this.FuncCode = funcCode;
		this.BaseCfgRecord = baseCfgRecord;
		this.OpenCfgRecord = DataCenter.mFunctionTable.GetRecord(this.FuncCode);
	}
	public override string GetEntryUIName()
	{
		if (this.OpenCfgRecord != null)
		{
			return (string)this.OpenCfgRecord["WIN_NAME"];
		}
		return string.Empty;
	}
	/// <summary>
	/// Walks up the `mParent` chain and returns the root function's entry UI name.
	/// </summary>
	public override string GetTopEntryUIName()
	{
		if (this.mParent != null)
		{
			return this.mParent.GetTopEntryUIName();
		}
		return this.GetEntryUIName();
	}
	/// <summary>
	/// Base-record fields win; the open record's DES is used, as Title only, when there is no base
	/// record.
	/// </summary>
	public override GameFunctionUIData GetUIData()
	{
		GameFunctionUIData result = default(GameFunctionUIData);
		if (this.BaseCfgRecord != null)
		{
			result.SpriteSet = (string)this.BaseCfgRecord["SPRITE_SET"];
			result.SpriteName = (string)this.BaseCfgRecord["SPRITE_NAME"];
			result.Title = (string)this.BaseCfgRecord["TITLE"];
			result.TitleSpriteSet = (string)this.BaseCfgRecord["TITLE_SPRITE_SET"];
			result.TitleSpriteName = (string)this.BaseCfgRecord["TITLE_SPRITE_NAME"];
			result.TimeRangeDesc = (string)this.BaseCfgRecord["FUNC_TIME_RANGE"];
			result.AccessDescription = (string)this.BaseCfgRecord["FUNC_ACCESS_INFORM"];
		}
		else if (this.OpenCfgRecord != null)
		{
			result.Title = (string)this.OpenCfgRecord["DES"];
		}
		result.IsShowInUnActive = false;
		return result;
	}
	/// <summary>
	/// The default always fails with ERROR_INVALID_REQUEST and a null payload; only overrides send
	/// a real request.
	/// </summary>
	public override void RequestRunOnce<T>(System.Action<ERROR_CODE, T> onResult)
	{
		if (onResult != null)
		{
			onResult.Invoke(ERROR_CODE.ERROR_INVALID_REQUEST, (T)((object)null));
		}
	}
}

namespace GuildFunctions
{
	public class GuildFunction : Func_DefaultGameFunction
	{
		/// <summary>
		/// When set, it overrides only the sprite set and name taken from the base record.
		/// </summary>
		public DataTable.DataRecord mGuildFuncCfgRecord;

		public GuildFunction()
		{

		}
		public override GameFunctionUIData GetUIData()
		{
			GameFunctionUIData uIData = base.GetUIData();
			if (this.mGuildFuncCfgRecord != null)
			{
				uIData.SpriteSet = (string)this.mGuildFuncCfgRecord["SPRITE_SET"];
				uIData.SpriteName = (string)this.mGuildFuncCfgRecord["SPRITE_NAME"];
			}
			return uIData;
		}
		public override bool IsHaveRunQuota()
		{
			return false;
		}
	}

	public class Func_GuildChat : GuildFunction
	{
		public Func_GuildChat()
		{

		}
	}

	public class Func_GuildMemberLevel : GuildFunction
	{
		public Func_GuildMemberLevel()
		{

		}
		/// <summary>
		/// Finds the player's own member entry by their DBID; with no entry, `StateDescription`
		/// keeps the base value.
		/// </summary>
		public override GameFunctionUIData GetUIData()
		{
			GameFunctionUIData uIData = base.GetUIData();
			GuildMemberData memberData = CharacterGameData.Self.mRoleGuildData.GetMemberData(CharacterGameData.Self.mRoleBaseData.mDBID);
			if (memberData != null)
			{
				uIData.StateDescription = string.Format("Lv.{0}", memberData.mTitleLevel);
			}
			return uIData;
		}
		public override bool IsHaveRunQuota()
		{
			return true;
		}
	}

	public class Func_GuildShop : GuildFunction
	{
		public Func_GuildShop()
		{

		}
		public override GameFunctionUIData GetUIData()
		{
			GameFunctionUIData uIData = base.GetUIData();
			uIData.StateDescription = string.Format("Lv.{0}", CharacterGameData.Self.mRoleGuildData.GetShopLevel());
			return uIData;
		}
	}

	public class Func_GuildSkill : GuildFunction
	{
		public Func_GuildSkill()
		{

		}
	}

	/// <summary>
	/// The quota depends only on whether a private donation is still allowed.
	/// </summary>
	public class Func_GuildDonate : GuildFunction
	{
		public Func_GuildDonate()
		{

		}
		public override bool IsHaveRunQuota()
		{
			return CharacterGameData.Self.mRoleGuildData.CanPrivateDonate();
		}
	}

	public class Func_GuildFragmentAsking : GuildFunction
	{
		public Func_GuildFragmentAsking()
		{

		}
		public override bool IsHaveRunQuota()
		{
			return CharacterGameData.Self.mPeriodQuotas.GetQuota(PERIOD_QUOTA.FRAGMENT_ASK_QUOTA) > 0;
		}
	}

	public class Func_GuildTreasureTeam : GuildFunction
	{
		public Func_GuildTreasureTeam()
		{

		}
		/// <summary>
		/// While treasure data exists, the text depends on whether it is complete. Otherwise the
		/// text shows remaining over total guild treasure quota, e.g. 1 left of 3 gives "1/3".
		/// </summary>
		public override GameFunctionUIData GetUIData()
		{
			GameFunctionUIData uIData = base.GetUIData();
			if (CharacterGameData.Self.mRoleGuildData.mTreasureData != null)
			{
				if (CharacterGameData.Self.mRoleGuildData.mTreasureData.mbComplete)
				{
					uIData.StateDescription = GameCommon.Translate("可收获");
				}
				else
				{
					uIData.StateDescription = GameCommon.Translate("寻宝中");
				}
			}
			else
			{
				int quotaTotalCount = CharacterGameData.Self.mPeriodQuotas.GetQuotaTotalCount(PERIOD_QUOTA.GUILD_TREASURE);
				int quota = CharacterGameData.Self.mPeriodQuotas.GetQuota(PERIOD_QUOTA.GUILD_TREASURE);
				uIData.StateDescription = string.Format("{0}/{1}", quota, quotaTotalCount);
			}
			return uIData;
		}
		public override bool IsHaveRunQuota()
		{
			return CharacterGameData.Self.mPeriodQuotas.GetQuota(PERIOD_QUOTA.GUILD_TREASURE) > 0;
		}
	}

	public class Func_GuildStage : GuildFunction
	{
		public Func_GuildStage()
		{

		}
		public override GameFunctionUIData GetUIData()
		{
			GameFunctionUIData uIData = base.GetUIData();
			// Remaining first, then total, e.g. quota 2 and total 5 gives "2/5".
			int quota = CharacterGameData.Self.mPeriodQuotas.GetQuota(PERIOD_QUOTA.GUILD_STAGE_QUOTA);
			int quotaTotalCount = CharacterGameData.Self.mPeriodQuotas.GetQuotaTotalCount(PERIOD_QUOTA.GUILD_STAGE_QUOTA);
			uIData.StateDescription = string.Format("{0}/{1}", quota, quotaTotalCount);
			return uIData;
		}
		public override bool IsHaveRunQuota()
		{
			return CharacterGameData.Self.mPeriodQuotas.GetQuota(PERIOD_QUOTA.GUILD_STAGE_QUOTA) > 0;
		}
	}

    public class Func_GuildFestivalCake : GuildFunction
    {
        public Func_GuildFestivalCake() { }
        public override GameFunctionUIData GetUIData()
        {
            GameFunctionUIData uIData = base.GetUIData();
            // Clears any status text so nothing shows under this entry.
            uIData.StateDescription = string.Empty;
            return uIData;
        }
        public override bool IsHaveRunQuota()
        {
            return false;
        }
        /// <summary>
        /// Sends the buy request even when `onResult` is null; the callback is checked only when
        /// the response arrives. RESULT is cast to `ERROR_CODE`, and the response is passed via `as
        /// T`, so a T the response isn't gives null.
        /// </summary>
        public override void RequestRunOnce<T>(Action<ERROR_CODE, T> onResult)
        {
            var uippReq = (Net.Start("CS_RequestBuyGuildFestivalCake")) as NetRequest;
            uippReq.Start((rsp) => {
                if (onResult != null) {
                    ERROR_CODE ret = (ERROR_CODE)((int)rsp["RESULT"]);
                    onResult(ret, (object)rsp as T);
                }
            });
        }
    }

	public class Func_GuildBattle : GuildFunction
	{
		public Func_GuildBattle()
		{

		}
		/// <summary>
		/// The time range shows only during or on the day of battle, when `mBattleCount` &gt; 0 and
		/// the stored time is positive; otherwise the base FUNC_TIME_RANGE text stays.
		/// </summary>
		public override GameFunctionUIData GetUIData()
		{
			GameFunctionUIData uIData = base.GetUIData();
			bool isFighting = CharacterGameData.Self.mRoleGuildData.JudgeBattleIsFighting();
			if (isFighting || CharacterGameData.Self.mRoleGuildData.mbTodayBattle)
			{
				if (this.IsHaveRunQuota())
				{
					long battleTimeSeconds = 0L;
					GuildBattleTime battleTime = CharacterGameData.Self.mRoleGuildData.GetBattleTime();
					if (battleTime != null)
					{
						battleTimeSeconds = battleTime.GetTime();
					}
					if (battleTimeSeconds > 0L)
					{
						long startTime = 0L;
						int battleMinutes = (int)DataCenter.mGlobalConfig.GetData("GUILD_BATTLE_TIME", "VALUE");
						// While fighting, the stored time is the end, so start = time −
						// minutes×60; e.g. 30 minutes and 72000 gives start 70200 and end 72000.
						// Before the fight it is the start.
						if (isFighting)
						{
							startTime = battleTimeSeconds - (long)(battleMinutes * 60);
						}
						else
						{
							startTime = battleTimeSeconds;
						}
						System.DateTime startDateTime = GameCommon.TotalSeconds2DateTime(startTime);
						System.DateTime endDateTime = GameCommon.TotalSeconds2DateTime(startTime + (long)(battleMinutes * 60));
						// Hours are not padded and minutes are two digits, e.g. "9:05-9:35".
						uIData.TimeRangeDesc = string.Format("{0}:{1:D2}-{2}:{3:D2}", new object[]
						{
							startDateTime.Hour,
							startDateTime.Minute,
							endDateTime.Hour,
							endDateTime.Minute
						});
					}
				}
			}
			// A joined player sees battles used over max while fighting, else the signed-up text;
			// a player who has not joined sees the can-sign-up text.
			bool isJoinedBattle = CharacterGameData.Self.mRoleGuildData.JudgeJoinBattle();
			if (isJoinedBattle)
			{
				if (isFighting)
				{
					int mBattleCount = CharacterGameData.Self.mRoleGuildData.mBattleCount;
					int maxBattleCount = CharacterGameData.Self.mRoleGuildData.GetMaxBattleCount();
					uIData.StateDescription = string.Format("{0}/{1}", mBattleCount, maxBattleCount);
				}
				else
				{
					uIData.StateDescription = GameCommon.Translate("已报名");
				}
			}
			else
			{
				uIData.StateDescription = GameCommon.Translate("可报名");
			}
			return uIData;
		}
		/// <summary>
		/// Also gates the time range display in `GetUIData` above.
		/// </summary>
		public override bool IsHaveRunQuota()
		{
			return CharacterGameData.Self.mRoleGuildData.mBattleCount > 0;
		}
	}
}
