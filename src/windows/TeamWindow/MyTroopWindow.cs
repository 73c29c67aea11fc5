/*
 * Drives the window for the player's own troop: Init binds each button name to a handler method,
 * Open caches the enlist button, reads the enlist cooldown from global config, labels the buttons
 * and asks the server for team info, and Refresh redraws everything from
 * CharacterGameData.Self.mRoleTroopData. Refresh also writes the troop type and level range into
 * the enlist button's data, which TroopEnlistButton reads back when clicked. The enlist cooldown
 * is the last yell time plus the configured gap, compared with Time.realtimeSinceStartup; while it
 * runs, Update redraws the countdown and reports whether it is still running. The remaining
 * handlers open other windows, show messages or send a single request, some behind a confirmation
 * dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;

public class MyTroopWindow : tWindow
{
	#region Member
	/// <summary>
	/// Cached in Open and cleared in OnClose; ShowEnlistButtonCdInfo checks it for null, so a late
	/// Update after closing does nothing.
	/// </summary>
	private GameObject  mEnlistButton = null;
	/// <summary>
	/// Enlist cooldown length from the ChatEnlist global config entry; it is added to a
	/// realtimeSinceStartup timestamp, so it counts in seconds.
	/// </summary>
	private float mEnlistSpaceTime = 0.0f;
	#endregion
	
	#region Common
	public override void Init()
    {
		// Each second argument matches the name of a public handler below, so renaming a handler
		// means changing its string here too.
		EventCenter.StaticRegister("Button_troop_enlist_button", new WindowEventFactory(this, "TroopEnlistButton"));
		EventCenter.StaticRegister("Button_troop_apply_list_button", new WindowEventFactory(this, "TroopApplyListButton"));
		EventCenter.StaticRegister("Button_exit_troop_button", new WindowEventFactory(this, "ExitTroopButton"));
		EventCenter.StaticRegister("Button_troop_modify_button", new WindowEventFactory(this, "TroopModifyButton"));
		EventCenter.StaticRegister("Button_my_troop_auto_accept_button", new WindowEventFactory(this, "MyTroopAutoAcceptButton"));
		EventCenter.StaticRegister("Button_invite_others_button", new WindowEventFactory(this, "InviteOthersButton"));
		EventCenter.StaticRegister("Button_troop_empty_button", new WindowEventFactory(this, "TroopEmptyButton"));
		EventCenter.StaticRegister("Button_troop_transfer_captain_button", new WindowEventFactory(this, "TroopTransferCaptainButton"));
		EventCenter.StaticRegister("Button_troop_remove_button", new WindowEventFactory(this, "TroopRemoveButton"));
	}
	
	// on preload Complete
    public override void Open(object param)
    {
		base.Open(param);

		PlayTweenAlphaAnim("black_background");
		PlayTweenScaleAnim(mWinPrefabName);
		
		// Must be cached before OnInitLabel, which labels this button through the field.
		mEnlistButton = GetSub("troop_enlist_button");
		mEnlistSpaceTime = (float)DataCenter.mGlobalConfig.GetData("ChatEnlist", "VALUE");
		
		// 初始化文字
		OnInitLabel();
		
		{
			// Open does not call Refresh itself, so the member slots are drawn only when Refresh
			// is called.
			tEvent kEvent = Net.StartEvent("CS_TeamInfo");
			kEvent.Start();
		}
	}
	
	// 可以重复调用
	public override bool Refresh(object param)
    {
		// 招募CD显示
		ShowEnlistButtonInfo();
		
		TroopData troopData = CharacterGameData.Self.mRoleTroopData.mTroopData;
		int troopIndex = troopData.mTroopIndex;
		int minLevel = troopData.mMinLevel;
		int maxLevel = troopData.mMaxLevel;
		int leaderID = troopData.mLeaderID;
		
		// A missing TeamConfig record logs an error and returns false before any widget is
		// touched.
		DataRecord troopConfig = DataCenter.mTeamConfig.GetRecord(troopIndex);
		if( troopConfig == null )
		{
			LOG.logError("TeamConfig DataRecord is null >>> " + troopIndex.ToString());
			return false;
		}
		bool bIsLeader = CharacterGameData.Self.mRoleTroopData.mbIsLeader;
		
		
		UILabel textTroopLabel = GetComponent<UILabel>("troop_text");
		if( textTroopLabel != null )
		{
			string troopName = (string)troopConfig["TYPE_DES"];
			string levelDes = string.Format(GameCommon.Translate("{0}-{1}级"), minLevel, maxLevel);
			string yellowColor = GameCommon.GetStrColorByRGB(255, 195, 45);
			// The [-] tags close each yellow colour run, so only the two captions are yellow and
			// the values keep the label's own colour.
			textTroopLabel.text = string.Format(GameCommon.Translate("{0}目标:[-] {1}    {2}等级:[-] {3}"), 
			                                 	yellowColor, troopName, 
			                                	yellowColor, levelDes);
			Vector3 pos = textTroopLabel.transform.localPosition;
			// A leader's label sits at x = -55 and anyone else's at x = 0; y and z are kept.
			textTroopLabel.transform.localPosition = new Vector3(bIsLeader?-55:0, pos.y, pos.z);
		}
		
		GameCommon.SetUIVisiable(GetSub("my_troop_auto_accept_button"), "select_sprite", troopData.mbAutoAccept);
		
		// The grid must hold at least four children, since slots are read by index 0 to 3 without
		// a count check.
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
			// Both halves are hidden first so each slot ends with at most one of them active,
			// whatever a previous Refresh left.
			infoSlot.SetActiveBetter(false);
			emptySlot.SetActiveBetter(false);
			
			// Indexes past the member list count fall to the else branch and become invite slots.
			if( i < troopData.mMemberList.Count )
			{
				//info slot
				TroopMemberData memberData = troopData.mMemberList[i];
				RoleObject roleObj = memberData.GetRoleObj();
				bool bHaveRole = (roleObj != null);	//同时在线 可以显示装备
				if( bHaveRole ) // 已加入
				{
					infoSlot.SetActiveBetter(true);
					
					// 成员
					bool mine = (memberData.mDBID==CharacterGameData.Self.mRoleBaseData.mDBID);
					UILabel nameLabel = GameCommon.FindComponent<UILabel>(infoSlot, "name");
					UILabel vipLabel = GameCommon.FindComponent<UILabel>(infoSlot, "vip_level");
					// Only the local player's own name gets the green colour prefix.
					string m_prefix = (mine)? GameCommon.GetStrColorByRGB(120, 255, 5) : string.Empty;
					nameLabel.text = m_prefix + memberData.mName;
					// VIP level 3 gives "V3"; level 0 or below leaves the label empty.
					string vipString = roleObj.mVipLevel > 0 ? string.Format("V{0}", roleObj.mVipLevel) : string.Empty;
					vipLabel.text = vipString;
					// Centres the VIP and name pair: with name width 80 and VIP width 20, the VIP
					// label goes to x = -50 and the name to x = -30, right after it.
					vipLabel.transform.localPosition = new Vector3(-(nameLabel.width + vipLabel.width) * 0.5f, 0f, 0f);
					nameLabel.transform.localPosition = vipLabel.transform.localPosition + new Vector3(vipLabel.width, 0f, 0f);
					
					GameCommon.SetUIText(infoSlot, "level", "Lv."+memberData.mLevel.ToString());
					GameCommon.SetUIText(infoSlot, "fighting_num", memberData.mFightingNum.ToString());
					GameCommon.SetUIVisiable(infoSlot, "captain_icon", memberData.mbIsleader);
					GameCommon.SetUIText(infoSlot, "occupation_name", UICommon.GetProfessionNameByEnum(memberData.mProfession));
					
					// 角色Object
					NiceData buttonData = GameCommon.GetButtonData(infoSlot, "player_head_icon_button");
					// Packs the member's identity, look and online state into the head icon
					// button's data under fixed keys.
					buttonData.set("ID", memberData.mDBID);
					buttonData.set("LEVEL", memberData.mLevel);
					buttonData.set("PLAYER_NAME", memberData.mName);
					buttonData.set("PROFESSION", (int)memberData.mProfession);
					buttonData.set("GENDER", (int)UICommon.GetGenderTypeByPrfession(memberData.mProfession));
					buttonData.set("HEAD_INDEX", memberData.GetUsingFashionHeadIndex());
					buttonData.set("ON_LINE", memberData.mbOnLine);
					
					// role
					GameObject kRolePoint = GameCommon.FindObject(slotObj, "role_point");
					// Slot 0 uses object ID -550 and slot 3 uses -553; removing the old object and
					// hiding the point's children first keeps a repeated Refresh from stacking
					// models.
					int objectID = -550 - i;
					ObjectManager.Self.RemoveObject(objectID);
					foreach(Transform child in kRolePoint.transform)
					{
						(child.gameObject).SetActiveBetter(false);
					}

                    // The new model replaces roleObj for the rest of this branch and is scaled by
                    // 100 on all axes.
                    roleObj = UICommon.CreatUIRoleObject(roleObj.mConfigIndex, objectID, roleObj, kRolePoint, 8);
                    roleObj.mMainObject.transform.localScale = Vector3.one*100f;
				}
				else	// 不在同一场景/离线
				{
					// Members without a local role object show the empty half, with the invite
					// button hidden and the offline note shown only for offline members.
					emptySlot.SetActiveBetter(true);

					GameCommon.SetUIVisiable(emptySlot, false, "invite_others_button");
					GameCommon.SetUIVisiable(emptySlot, !memberData.mbOnLine, "off_line_des");

					GameObject disable = GameCommon.FindObject(emptySlot, "troop_empty_button");
					// The empty button's collider is enabled only for online members, so the
					// not-in-same-scene message from TroopEmptyButton can appear only for them.
					disable.GetComponent<Collider2D>().enabled = memberData.mbOnLine;
					if (!memberData.mbOnLine)
					{
						// For offline members the head icon data also carries an ACTION callback
						// that shows the offline message.
						NiceData buttonData = GameCommon.GetButtonData(infoSlot, "player_head_icon_button");
						buttonData.set("ID", memberData.mDBID);
						buttonData.set("LEVEL", memberData.mLevel);
						buttonData.set("PLAYER_NAME", memberData.mName);
						buttonData.set("PROFESSION", (int)memberData.mProfession);
						buttonData.set("GENDER", (int)UICommon.GetGenderTypeByPrfession(memberData.mProfession));
						buttonData.set("HEAD_INDEX", memberData.GetUsingFashionHeadIndex());
						buttonData.set("ON_LINE", memberData.mbOnLine);
						
						System.Action action = delegate()
						{
							UI.ShowTopMessage(GameCommon.Translate("此队员已离线"));
						};
						buttonData.set("ACTION", action);
					}
				}
			}
			else
			{
				// Unfilled slots show the invite button, hide the offline note and disable the
				// empty button's collider.
				emptySlot.SetActiveBetter(true);
				GameCommon.SetUIVisiable(emptySlot, true, "invite_others_button");
				GameCommon.SetUIVisiable(emptySlot, false, "off_line_des");
				GameCommon.FindComponent<Collider2D>(slotObj, "troop_empty_button").enabled = false;
			}
		}
		
		// Enable/Disable reslut button
		SetVisible(bIsLeader, "my_troop_auto_accept_button", "troop_apply_list_button", "troop_modify_button");
		// VisibleHaveOne runs only for a leader, so for other members this call leaves the
		// have_one marker untouched.
		if(bIsLeader)
			VisibleHaveOne();
		
		// 招募按钮data
		NiceData enlistButtonData = GameCommon.GetButtonData(mEnlistButton);
		// TroopEnlistButton reads these three keys back, so they are set only once Refresh has run
		// successfully.
		if(enlistButtonData != null)
		{
			enlistButtonData.set("TROOP_TYPE", troopIndex);
			enlistButtonData.set("MIN_LEVEL", minLevel);
			enlistButtonData.set("MAX_LEVEL", maxLevel);
		}
		return true;
	}

    public override void OnClose()
    {
		// Clearing the cached button makes ShowEnlistButtonCdInfo return false if Update still
		// fires.
		mEnlistButton = null;
		mEnlistSpaceTime = 0.0f;
	}
    
	#endregion
	
	private void OnInitLabel()
	{
		SetAllLabels(mEnlistButton, GameCommon.Translate("招募队员"));
		SetAllLabels(GetSub("troop_apply_list_button"), GameCommon.Translate("申请列表"));
		SetAllLabels(GetSub("exit_troop_button"), GameCommon.Translate("退出队伍"));
		SetAllLabels(GetSub("troop_modify_button"), GameCommon.Translate("队伍设置"));
		SetText("auto_accept_member_text", GameCommon.Translate("自动接受入队申请"));
	}
	
	// 请离成员
	void RemoveMember(int id, string name)
	{
		// Sends the kick request; reached only through the confirmation dialog in
		// TroopRemoveButton.
		tEvent kEvent = Net.StartEvent("CS_KickTeamMember");
		kEvent.set("PLAYER_ID", id);
		kEvent.set("PLAYER_NAME", name);
		kEvent.Start();
	}
	
	// 退出队伍
	void LeaveTroopCallBack()
	{
		tEvent kEvent = Net.StartEvent("CS_LeaveTeam");
		kEvent.Start();
	}

	void ShowEnlistButtonInfo()
	{
		// Example: last yell at 100 s with a 30 s gap gives offTime 130; at 110 the button shows
		// cd_info with a blue outline and updates start, and from 130 on it shows common_info with
		// a yellow outline.
		float offTime = CharacterGameData.Self.mRoleTroopData.mLastTrumpetYellTime + mEnlistSpaceTime;
		bool bFreezeTime = Time.realtimeSinceStartup < offTime;
		GameCommon.SetUIVisiable(mEnlistButton, !bFreezeTime, "common_info");
		GameCommon.SetUIVisiable(mEnlistButton, bFreezeTime, "cd_info");
		eButtonLabelOutlineColor outColor = bFreezeTime?eButtonLabelOutlineColor.eBlue:eButtonLabelOutlineColor.eYellow;
		UICommon.SetButtonInfo(mEnlistButton, outColor);
		
		// 如果在倒计时,刷新
		if(bFreezeTime)
		{
			StartUpdate();
		}
	}
	
	bool ShowEnlistButtonCdInfo()
	{
		if( mEnlistButton == null )
			return false;
		GameObject frezeTimeObj = GameCommon.FindObject(mEnlistButton, "cd_info");
		// Seconds left until the cooldown ends; Math.Ceiling shows 4.2 s as 5.
		float leftTime = CharacterGameData.Self.mRoleTroopData.mLastTrumpetYellTime + mEnlistSpaceTime - Time.realtimeSinceStartup;
		GameCommon.SetAllLabelText(frezeTimeObj, string.Format(GameCommon.Translate("({0})招募队员"), Math.Ceiling(leftTime)));
		bool bNeedUpdate = leftTime > 0;
		// Once time runs out, ShowEnlistButtonInfo switches the button back to its normal look; it
		// reads a later time, so it does not start updates again.
		if(!bNeedUpdate)
		{
			ShowEnlistButtonInfo();
		}
		return bNeedUpdate;
	}
	
	public override bool Update(float secondTime)
	{
		// Returns false when closed; otherwise true only while the countdown still has time left.
		if (!IsOpen()) return false;
		
		return ShowEnlistButtonCdInfo();
	}
	
	public void VisibleHaveOne()
	{
		// The have_one marker is shown when at least one application is pending.
		bool visible = (CharacterGameData.Self.mRoleTroopData.mTroopData.mApplyList.Count > 0);
		
		SetVisible("have_one", visible);
		return;
	}
	
	// 招募队员
	public void TroopEnlistButton(NiceData data)
	{
		// Same cooldown test as ShowEnlistButtonInfo; a click during it only shows a wait message.
		float offTime = CharacterGameData.Self.mRoleTroopData.mLastTrumpetYellTime + mEnlistSpaceTime;
		bool bFreeze = Time.realtimeSinceStartup < offTime;
		if(bFreeze)
		{
			UI.ShowTopMessage(GameCommon.Translate("请等待冷却完成后再使用招募功能"));
			return;
		}
		// The timestamp is set before sending, so the countdown starts at once and a second click
		// is refused until the gap has passed.
		CharacterGameData.Self.mRoleTroopData.mLastTrumpetYellTime = Time.realtimeSinceStartup;
		ShowEnlistButtonInfo();
		
		// These keys are written as ints by Refresh.
		int troopType = (int)data.get("TROOP_TYPE");
		int minLevel = (int)data.get("MIN_LEVEL");
		int maxLevel = (int)data.get("MAX_LEVEL");
		
		string typeString = (string)DataCenter.mTeamConfig.GetData(troopType, "TYPE_DES");
		int teamChannel = (int)DataCenter.mTeamConfig.GetData(troopType, "TYPE_1");
		// A TYPE_1 value of 4 routes the enlist message to the guild channel with the
		// CS_GuildTeamEnlist event; any other value goes to world chat through CS_Chat.
		bool isGuild = (teamChannel==4);
		
		CHAT_CHANNEL messageChannel = isGuild ? CHAT_CHANNEL.CHAT_GUILD : CHAT_CHANNEL.CHAT_WORLD;
		ChatMessage message = new ChatMessage(messageChannel, (ulong)CharacterGameData.Self.mRoleBaseData.mDBID);
		message.SetSelfBaseInfo();
		message.AddTeam(typeString, CharacterGameData.Self.mRoleTroopData.mTeamID, minLevel, maxLevel);
		
		string ccString = isGuild ? "CS_GuildTeamEnlist" : "CS_Chat";
		// Both event names must yield a CS_Chat object, since the as-cast result is used without a
		// null check.
		CS_Chat kEvent = Net.StartEvent(ccString) as CS_Chat;
		kEvent.mMessageToSend = message;	//DboJson 类型
		kEvent.set("MSG", Chatter.Instance.MessageSend(message));
		kEvent.set("CHANNEL", (int)messageChannel);
		kEvent.Start();
	}
	
	// 申请列表
	public void TroopApplyListButton(NiceData data)
	{
		UI.OpenWindow("TroopApplyListWindow");
	}
	
	// 退出队伍
	public void ExitTroopButton(NiceData data)
	{
		// Leaving happens only when the dialog is confirmed.
		UI.OpenMessageWindow(GameCommon.Translate("确定要退出队伍吗？"), delegate(bool isOk) {
			if(isOk)
			{
				LeaveTroopCallBack();
			}
		});
	}
	
	// 设置
	public void TroopModifyButton(NiceData data)
	{
		// Nothing happens if CreateTroopWindow is not found; a missing TeamConfig record is
		// logged, but the window still opens on its modify page without TEAM_RECORD.
		tWindow win = UI.GetWindow("CreateTroopWindow");
		if( win != null )
		{
			int troopIndex = CharacterGameData.Self.mRoleTroopData.mTroopData.mTroopIndex;
			DataRecord troopConfig = DataCenter.mTeamConfig.GetRecord(troopIndex);
			if(troopConfig != null)
			{
				win.set("TEAM_RECORD", troopConfig);
			}
			else
			{
				LOG.logError("TeamConfig DataRecord is null >>> "+troopIndex.ToString());
			}
			win.set("TROOP_TYPE", eTroopWindowPage.eModify);
			win.Open("CreateTroopWindow");
		}
	}

	// 自动接受申请
	public void MyTroopAutoAcceptButton(NiceData data)
	{
		bool bIsLeader = CharacterGameData.Self.mRoleTroopData.mbIsLeader;
		// Only the leader can toggle auto-accept.
		if (bIsLeader == true)
		{
			TroopData troopData = CharacterGameData.Self.mRoleTroopData.mTroopData;
			int troopIndex = troopData.mTroopIndex;
			int minLevel = troopData.mMinLevel;
			int maxLevel = troopData.mMaxLevel;
			
			tEvent kEvent = Net.StartEvent("CS_ModifyTeam");
			kEvent.set("TEAM_TYPE", troopIndex);
			// Sends the opposite of the current flag (true becomes 0, false becomes 1) with type
			// and level range unchanged; the local flag is not changed here, so the checkbox
			// updates only when Refresh runs again.
			kEvent.set("AUTO_APPLY", troopData.mbAutoAccept ? 0 : 1);
			kEvent.set("LEVEL_MIN", minLevel);
			kEvent.set("LEVEL_MAX", maxLevel);
			kEvent.Start();
		}
	}
	
	// 交还队长
	public void TroopTransferCaptainButton(NiceData data)
	{
		// Expects the clicked button's data to carry an int ID and a PLAYER_NAME string.
		int id = (int)data.get("ID");
		string name = (string)data.get("PLAYER_NAME");
		
		tEvent kEvent = Net.StartEvent("CS_AppointTeamLeader");
		kEvent.set("PLAYER_ID", id);
		kEvent.set("PLAYER_NAME", name);
		kEvent.Start();
	}
	
	// 请离队伍
	public void TroopRemoveButton(NiceData data)
	{
		int id = (int)data.get("ID");
		string name = (string)data.get("PLAYER_NAME");
		
		// id and name are captured by the callback, so the kick sends the values read at click
		// time.
		UI.OpenMessageWindow(ERROR_CODE.ERROR_TEAM_REMOVE_MEMBER, name, delegate(bool isOk) {
			if (isOk)
			{
				RemoveMember(id, name);
			}
		});
	}
	
	// 邀请好友
	public void InviteOthersButton(NiceData data)
	{
		UI.OpenWindow("InviteFriendListWindow");
	}
	
	// 不同场景
	public void TroopEmptyButton(NiceData data)
	{
		UI.ShowTopMessage(GameCommon.Translate("此队员和你不在同一个场景"));
	}
}
