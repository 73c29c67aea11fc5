/*
 * Shows another troop's details from a TroopData passed as the open parameter and lets the local
 * player apply to join it. Open plays the intro animations and calls Refresh with the same
 * parameter, which checks the player's level against the troop's range, the troop's free space and
 * whether the player has already applied. Refresh stores the team ID and any refusal message on
 * the apply button and draws up to four member slots; the button handler shows that message if
 * there is one, otherwise runs the pending mApplyAction once and sends CS_ApplyTeam.
 */
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;

public class SeeTroopWindow : tWindow
{
	#region Member
	/// <summary>
	/// Cleared after it runs in SeeApplyJionTroopButton and in OnClose, so it fires at most once.
	/// </summary>
	public System.Action mApplyAction = null;	// 用于 请求队伍成员信息后再冲击副本 BattleServer
	#endregion
	
	#region Common
    public override void Init()
    {
		EventCenter.StaticRegister("Button_see_apply_jion_troop_button", new WindowEventFactory(this, "SeeApplyJionTroopButton"));
    }
	
	// on preload Complete
    public override void Open(object param)
    {
        base.Open(param);

		PlayTweenAlphaAnim("black_background");
		PlayTweenScaleAnim(mWinPrefabName);
		
		Refresh(param);
    }

    public override void OnClose()
    {
		mApplyAction = null;
	}
    
    // 可以重复调用
	public override bool Refresh(object param)
    {
		TroopData troopData = param as TroopData;
		// Any parameter that is not a TroopData logs an error and returns false before any widget
		// changes.
		if (troopData == null)
		{
			LOG.logError("TroopData is null");
			return false;
		}
		
		int troopIndex = troopData.mTroopIndex;
        int minLevel = troopData.mMinLevel;
        int maxLevel = troopData.mMaxLevel;
		
		int level = CharacterGameData.Self.mRoleBaseData.mLevel;
		// The range is inclusive: with 10 to 20, levels 10 and 20 pass and 21 fails.
		bool bLevelOK = level <= maxLevel && level >= minLevel;
		bool bCanAddMember = troopData.CanAddMember();
		bool bLevelAndCount = bLevelOK && bCanAddMember;
		
		bool isApply = false;
		int dbID = CharacterGameData.Self.mRoleBaseData.mDBID;
		// Marks the troop as applied when the local DBID appears in its apply list.
		foreach(TroopMemberData member in troopData.mApplyList)
		{
			if(dbID == member.mDBID)
			{
				isApply = true;
			}
		}
		GameObject enterButton = GetSub("see_apply_jion_troop_button");
		
		string message = string.Empty;
		// Message priority is already applied, then level mismatch, then full; it stays empty when
		// applying is allowed.
		if(isApply)
			message = GameCommon.Translate("你已经申请过了");
		else if(!bLevelAndCount)
		{
			if( !bLevelOK )
				message = GameCommon.Translate("等级不符");
			else if( !bCanAddMember )
				message = GameCommon.Translate("队伍已满");
		}
		
		GameCommon.GetButtonData(enterButton).set("TEAM_ID", troopData.mTeamID);
		GameCommon.GetButtonData(enterButton).set("MESSAGE", message);
		// The in-progress caption needs both checks passing and an existing application; otherwise
		// the plain apply caption is shown.
		GameCommon.SetAllLabelText(enterButton, bLevelAndCount && isApply ? GameCommon.Translate("申请中") : GameCommon.Translate("申请入队"));
		// Yellow outline when level and space both pass, blue otherwise; the same flag is also
		// passed to SetButtonInfo.
		eButtonLabelOutlineColor outColor = bLevelAndCount ? eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eBlue;
		UICommon.SetButtonInfo(enterButton, outColor, bLevelAndCount);
		
		
		DataRecord troopConfig = DataCenter.mTeamConfig.GetRecord(troopIndex);
		// This check runs after the apply button data is written, so a missing record still leaves
		// that data in place.
		if( troopConfig == null )
		{
			LOG.logError("TeamConfig DataRecord is null >>> "+troopIndex.ToString());
			return false;
		}
		
		UILabel textTroopLabel = GetComponent<UILabel>("troop_text");
		if( textTroopLabel != null )
		{
			string troopName = (string)troopConfig["TYPE_DES"];
			string levelDes = string.Format(GameCommon.Translate("{0}-{1}级"), minLevel, maxLevel);
			string yellowColor = GameCommon.GetStrColorByRGB(255, 195, 45);
			textTroopLabel.text = string.Format(GameCommon.Translate("{0}目标:[-] {1}    {2}等级:[-] {3}"), 
			                                 	yellowColor, troopName, 
			                                	yellowColor, levelDes);
		}
		
		int maxSlot = 4;
		UIGrid grid = GetComponent<UIGrid>("member_grid");
		grid.MaxCount = maxSlot;
		List<Transform> childList = grid.GetChildList();
		for(int i=0; i<maxSlot; ++i)
		{
			GameObject slotObj = childList[i].gameObject;
			GameObject infoSlot = GameCommon.FindObject(slotObj, "info");
			GameObject emptySlot = GameCommon.FindObject(slotObj, "no_role");
			if( infoSlot == null || emptySlot == null )
				continue;
			infoSlot.SetActiveBetter(false);
			emptySlot.SetActiveBetter(false);
			
			if( i < troopData.mMemberList.Count )
			{
				//info slot
				TroopMemberData memberData = troopData.mMemberList[i];
				RoleObject roleObj = memberData.GetRoleObj();
				// Unlike the own-troop window, an online member without a local role object still
				// gets an info slot.
				if( memberData.mbOnLine || roleObj != null ) // 已加入
				{
					infoSlot.SetActiveBetter(true);
					
					// 成员
					bool mine = (memberData.mDBID==CharacterGameData.Self.mRoleBaseData.mDBID);
					string m_prefix = (mine)? GameCommon.GetStrColorByRGB(120, 255, 5) : string.Empty;
					GameCommon.SetUIText(infoSlot, "name", m_prefix + memberData.mName);
					GameCommon.SetUIText(infoSlot, "level", "Lv."+memberData.mLevel.ToString());
					GameCommon.SetUIText(infoSlot, "fighting_num", memberData.mFightingNum.ToString());
					GameCommon.SetUIVisiable(infoSlot, "captain_icon", memberData.mbIsleader);
					GameCommon.SetUIText(infoSlot, "occupation_name", UICommon.GetProfessionNameByEnum(memberData.mProfession));
					
					GameObject kRolePoint = GameCommon.FindObject(slotObj, "role_point");
					int objectID = -550 - i;
					ObjectManager.Self.RemoveObject(objectID);
					foreach(Transform child in kRolePoint.transform)
					{
						(child.gameObject).SetActiveBetter(false);
					}
					// With a role object the model is built from it; otherwise from the member's
					// profession and gender alone.
					if (roleObj != null)
					{
                        roleObj = UICommon.CreatUIRoleObject(roleObj.mConfigIndex, objectID ,roleObj, kRolePoint, 18);
					}
					else
					{
						roleObj = UICommon.CreatUIRoleObject((int)memberData.mProfession, 
						                                     objectID,
						                                     memberData.mGender,
						                                     null,
						                                     kRolePoint, 18);
					}
					
					roleObj.mMainObject.transform.localScale = Vector3.one*100f;
				}
				else	// 离线
				{
					// Offline members without a role object look the same as unfilled slots.
					emptySlot.SetActiveBetter(true);
				}
			}
			else
			{
				emptySlot.SetActiveBetter(true);
			}
		}
		
		return true;
	}

	public void SeeApplyJionTroopButton(NiceData data)
	{
		// 检查队伍是否已满人
		string message = (string)data.get("MESSAGE");
		// Any refusal message set by Refresh is shown instead of applying.
		if (!string.IsNullOrEmpty(message))
		{
			UI.ShowTopMessage(message);
			return;
		}

		int teamID = (int)data.get("TEAM_ID");
		// A team ID of 0 sends nothing.
		if (teamID != 0)
		{
			// 队伍成员非最新,需要请求服务器队伍成员信息
			// 冲击副本 BattleServer
			if (mApplyAction != null)
			{
				// Runs before the apply request and is then cleared, so a second click does not
				// repeat it.
				mApplyAction();
				mApplyAction = null;
			}
			
			tEvent kEvent = Net.StartEvent("CS_ApplyTeam");
			kEvent.set("TEAM_ID", teamID);
			// Both keys carry the same team ID.
			kEvent.set("APPLY_TEAM_ID", teamID);
			kEvent.Start();
		}
	}
	#endregion
}
