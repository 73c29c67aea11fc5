/*
 * Gives a monster chat lines. _DoEvent reads the say groups and interval bounds from the owner's
 * config record. If an idle or battle group is set, it starts a timer loop: on each expiry the
 * monster says a random line from the current group and the timer is set again. The battle group
 * is used once OnBattleStart has run, the idle group before that. Hooks for skills, relive,
 * transform, death and battle start say a one-off line, subject to a chance rate. SetOwner must
 * come before the event runs, because _DoEvent reads the owner's record.
 */
using System.Collections.Generic;

public class TM_MonsterSay : Logic.CEvent
{
	bool mbAttacking;
	
	ActiveObject mOwner;
	
	DataTable.DataRecord mConfigRecord;
	int mBattleSayID;
	int mIdleSayID;
	int mBattleMinTime;
	int mBattleMaxTime;
	int mIdleMinTime;
	int mIdleMaxTime;
	
	public void SetOwner(ActiveObject obj)
	{
		mOwner = obj;
	}
	
	public ActiveObject GetOwner()
	{
		return mOwner;
	}
	
	public override void InitData ()
	{
		base.InitData ();
		mOwner = null;
	}
	
	public override bool _DoEvent ()
	{
		mbAttacking = false;
		mConfigRecord = mOwner.mConfigRecord;
		mBattleSayID = (int)mConfigRecord["BATTLE_SAY"];
		mIdleSayID = (int)mConfigRecord["IDLE_SAY"];
		if(mBattleSayID != 0 || mIdleSayID != 0)
		{
			if(mBattleSayID != 0)
			{
				mBattleMinTime = (int)mConfigRecord["BATTLE_MIN_TIME"];
				mBattleMaxTime = (int)mConfigRecord["BATTLE_MAX_TIME"];
			}
			
			if(mIdleSayID != 0)
			{
				mIdleMinTime = (int)mConfigRecord["IDLE_MIN_TIME"];
				mIdleMaxTime = (int)mConfigRecord["IDLE_MAX_TIME"];
			}
			
			WaitSay();
		}
		
		
		return true;
	}
	
	public void WaitSay()
	{
		int minTime = mIdleMinTime;
		int maxTime = mIdleMaxTime;
		if(mbAttacking)
		{
			minTime = mBattleMinTime;
			maxTime = mBattleMaxTime;
		}
		// A missing maximum becomes 60, and reversed bounds are swapped. For example, min 5 with
		// max 0 gives Range(5, 60), and min 10 with max 4 gives Range(4, 10). The bounds are ints,
		// so the maximum itself is never drawn.
		if(maxTime <= 0)
			maxTime = 60;
		
		float waitTime = 0;
		if(minTime > maxTime)
			waitTime = UnityEngine.Random.Range(maxTime, minTime);
		else
			waitTime = UnityEngine.Random.Range(minTime, maxTime);
		
		WaitTime(waitTime);
	}
	
	public override void _OnTimeOver ()
	{
		int groupID = 0;
		if(mbAttacking)
		{
			groupID = mBattleSayID;
		}
		else
		{
			groupID = mIdleSayID;
		}
		
		// A mode with no group keeps the timer looping without speaking, so a monster with only a
		// battle group stays quiet until battle starts.
		if(groupID == 0)
		{	
			WaitSay();
			return;
		}
		
		Say(groupID);
		
		WaitSay();
	}
	
	public bool Say(int grounpID)
	{
		int sayStringIndex = GetSayStringRandIndex(grounpID);
		// Index 0 means the group is missing or empty, and this is logged as not configured.
		if(sayStringIndex <= 0)
		{
			LOG.logError(string.Format("Monster Say : group of {0} was not configured" , grounpID));
			return false;
		}
		string msg = (string)DataCenter.mMonsterChat.GetData(sayStringIndex, "CHAT_TEXT");
		if(msg != string.Empty)
		{
			GameMonster obj = mOwner as GameMonster;
			if(obj != null)
				obj.Say(msg);
		}
		return true;
	}
	
	public int GetSayStringRandIndex(int grounpID)
	{
		if(!DataCenter.mMonsterChatGroups.ContainsKey(grounpID))
			return 0;
		
		List<int> chatGroup = DataCenter.mMonsterChatGroups[grounpID];
		int num = chatGroup.Count;
		if(num <= 0)
			return 0;
		// Picks evenly among the group's chat indices. Int Range excludes num, so every result is
		// a valid list index.
		int randIndex = UnityEngine.Random.Range(0, num);
		int finalStringIndex = chatGroup[randIndex];
		return finalStringIndex;
	}
	
	public void OnSkillStarted(int skillIndex)
	{
		DataTable.DataRecord skillConfig = DataCenter.mSkillConfigTable.GetRecord(skillIndex);
		if(skillConfig == null)
		{
			LOG.logError("SkillConfigTable DataRecord is null >>> " + skillIndex.ToString());
			return;
		}
		
		int sayID = (int)skillConfig["SKILL_SAY"];
		if(sayID > 0)
		{
			float rate = (float)mConfigRecord["SKILL_SAY_RATE"];
			// The roll, scaled to 0..1, skips the line when it exceeds the rate, so a rate of 0.3
			// speaks about 30% of the time. A rate of zero or less always speaks.
			if(rate > 0 && NGUITools.RandomRange(0, 10000) * 0.0001f > rate)
			{
				return;
			}
			
			Say(sayID);
		}
		else
		{
			// A skill with no line of its own falls back to the monster's SKILL_SAY, but only when
			// it is the SKILL_EX skill.
			int skillEx = (int)mConfigRecord["SKILL_EX"];
			if(skillEx == skillIndex)
			{
				sayID = (int)mConfigRecord["SKILL_SAY"];
				if(sayID > 0)
				{
					float rate = (float)mConfigRecord["SKILL_SAY_RATE"];
					if(rate > 0 && NGUITools.RandomRange(0, 10000) * 0.0001f > rate)
					{
						return;
					}
					
					Say(sayID);
				}
			}
		}
	}
	
	public void OnRelive()
	{
		int sayID = (int)mConfigRecord["RELIVE_SAY"];
		if(sayID > 0)
		{
			float rate = (float)mConfigRecord["RELIVE_SAY_RATE"];
			if(rate > 0 && NGUITools.RandomRange(0, 10000) * 0.0001f > rate)
			{
				return;
			}
			
			Say(sayID);
		}
	}
	
	public void OnTransform()
	{
		int sayID = (int)mConfigRecord["TRANSFORM_SAY"];
		if(sayID > 0)
		{
			float rate = (float)mConfigRecord["TRANSFORM_SAY_RATE"];
			if(rate > 0 && NGUITools.RandomRange(0, 10000) * 0.0001f > rate)
			{
				return;
			}
			
			Say(sayID);
		}
	}
	
	public void OnDead()
	{
		int sayID = (int)mConfigRecord["DEAD_SAY"];
		if(sayID > 0)
		{
			float rate = (float)mConfigRecord["DEAD_SAY_RATE"];
			if(rate > 0 && NGUITools.RandomRange(0, 10000) * 0.0001f > rate)
			{
				return;
			}
			
			Say(sayID);
		}
	}
	
	public void OnBattleStart()
	{
		// Switches the following timer cycles to the battle group; the wait already running is not
		// changed.
		mbAttacking = true;
		int sayID = (int)mConfigRecord["BATTLE_START_SAY"];
		if(sayID > 0)
		{
			float rate = (float)mConfigRecord["BATTLE_START_SAY_RATE"];
			if(rate > 0 && NGUITools.RandomRange(0, 10000) * 0.0001f > rate)
			{
				return;
			}
			
			Say(sayID);
		}
	}
}
