/*
 * Shows the team's pending join applications in a scrolling list and turns the list's accept and
 * refuse buttons into "CS_AcceptApply" network requests. Opening the window plays its tweens, sets
 * labels and sends "CS_TeamInfo" asking for the apply list to be refreshed. Drawing reads the
 * apply list from CharacterGameData.Self, so Refresh, AcceptApplyResult and RequestFirendData's
 * response all redraw from whatever that shared data holds at the time. Each row's buttons carry
 * the row's TroopMemberData under "DATA", which the single accept and refuse handlers read back.
 */
using UnityEngine;
using Logic;

public class TroopApplyListWindow : tWindow
{
	#region Common
	public override void Init()
	{
		// Each button event name is bound to this window with the name of the handler method
		// below, and these names must stay in step with those methods.
		EventCenter.StaticRegister("Button_troop_apply_argee_button", new WindowEventFactory(this, "TroopApplyArgeeButton"));
		EventCenter.StaticRegister("Button_troop_apply_argee_all_button", new WindowEventFactory(this, "TroopApplyArgeeAllButton"));
		EventCenter.StaticRegister("Button_troop_apply_refuse_button", new WindowEventFactory(this, "TroopApplyRefuseButton"));
		EventCenter.StaticRegister("Button_troop_apply_refuse_all_button", new WindowEventFactory(this, "TroopApplyRefuseAllButton"));
	}
	
	public override void OnOpen()
	{
		PlayTweenAlphaAnim("black_background");
		PlayTweenScaleAnim(mWinPrefabName);
		
		InitLabel();
		
		{
			tEvent kEvent = Net.StartEvent("CS_TeamInfo");
			// The request only asks for the apply list; nothing here draws it, the list is drawn
			// when Refresh or AcceptApplyResult runs.
			kEvent.set("IS_REFRESH_APPLY_LIST", true);
			kEvent.Start();
		}
	}
	
	void InitLabel()
	{
		SetAllLabels(GetSub("troop_apply_argee_all_button"), GameCommon.Translate("一键同意"));
		SetAllLabels(GetSub("troop_apply_refuse_all_button"), GameCommon.Translate("一键拒绝"));
	}
	
	public void RequestFirendData()
	{
		tNetEvent kEvent = Net.StartEvent("CS_RequestFriendList") as tNetEvent;
		kEvent.mOnResponseCallBack = delegate(tEvent response, tEvent request)
		{
			Refresh(true);
		};
		kEvent.Start();
	}
	
	/// <summary>
	/// The param is ignored; any refresh redraws the full list.
	/// </summary>
	public override bool Refresh(object param)
	{
		ShowApplyList();
		return true;
	}
	
	void ShowApplyList()
	{
		TroopData troopData = CharacterGameData.Self.mRoleTroopData.mTroopData;
		int maxCount = CharacterGameData.Self.mRoleTroopData.mTroopData.mApplyList.Count;
		UIWrapContent wrap = GetComponent<UIWrapContent>("grid");
		wrap.cullContent = false;
		// Rows use non-positive indexes, so realIndex runs from 0 down to 1-maxCount and is
		// negated to index the list; with 3 applicants minIndex is -2 and realIndex 0, -1, -2 map
		// to entries 0, 1, 2.
		wrap.minIndex = 1-maxCount;
		wrap.maxIndex = 0;
		wrap.onInitializeItem = delegate(GameObject go, int wrapIndex, int realIndex)
		{
			// Out-of-range rows, including every row when the list is empty, are hidden instead of
			// filled.
			if( -realIndex >= 0 && -realIndex < maxCount)
			{
				go.SetActiveBetter(true);
				SetSingleSlotInfo(go, CharacterGameData.Self.mRoleTroopData.mTroopData.mApplyList[-realIndex]);
			}
			else
			{
				go.SetActiveBetter(false);
			}
		};
		wrap.SortAlphabetically();
		
		UIScrollView scollView = NGUITools.FindInParents<UIScrollView>(wrap.gameObject);
		if (scollView != null)
		{
			scollView.ResetPosition();
		}
	}
	
	void SetSingleSlotInfo(GameObject obj, TroopMemberData data)
	{
		UICommon.SetRoleHeadIcon(obj, "icon", data.mProfession, data.GetUsingFashionHeadIndex(), false);
		int nameLabelWidth = 0;
		UILabel nameLabel = GameCommon.FindComponent<UILabel>(obj, "name");
		if (nameLabel != null)
		{
			nameLabel.text = data.mName;
			nameLabelWidth = nameLabel.width;
		}
		UILabel friendFlag = GameCommon.FindComponent<UILabel>(nameLabel.gameObject, "friend_flag");
		if (friendFlag != null)
		{
			bool bIsFriend = data.mbIsFriend;
			GameObjectExt.SetActiveBetter(friendFlag.gameObject, bIsFriend);
			if (bIsFriend)
			{
				friendFlag.text = GameCommon.Translate("(好友)");
                // The flag sits 10 units to the right of the name's width, so it follows the name
                // text; if no name label is found the width stays 0.
                friendFlag.transform.localPosition = new Vector3(nameLabelWidth + 10, 0f, 0f);
			}
		}

		GameCommon.SetUIText(obj, "level", "Lv."+data.mLevel.ToString());
		
		string occupationName = UICommon.GetProfessionNameByEnum(data.mProfession);
		
		GameCommon.SetUIText(obj, "occupation_name", occupationName);
		
		GameObject button = GameCommon.FindObject(obj, "troop_apply_argee_button");
		if(button != null)
		{
			GameCommon.SetAllLabelText(button, GameCommon.Translate("同意"));
			// Storing the member on the button lets the single accept and refuse handlers know
			// which applicant the row shows.
			GameCommon.GetButtonData(button).set("DATA", data);
		}

		button = GameCommon.FindObject(obj, "troop_apply_refuse_button");
		if(button != null)
		{
			GameCommon.SetAllLabelText(button, GameCommon.Translate("拒绝"));
			GameCommon.GetButtonData(button).set("DATA", data);
		}
	}
	
	public void AcceptApplyResult()
	{
		ShowApplyList();
	}
	
	// 同意
	public void TroopApplyArgeeButton(NiceData data)
	{
		if(!CharacterGameData.Self.mRoleTroopData.mTroopData.CanAddMember())
		{
			UI.ShowTopMessage(GameCommon.Translate("队伍已满员,同意加入队伍失败"));
			return;
		}

		TroopMemberData memberData = data.getObject("DATA") as TroopMemberData;
		if (memberData != null)
		{
			tEvent kEvent = Net.StartEvent("CS_AcceptApply");
			kEvent.set("PLAYER_ID", memberData.mDBID);
			kEvent.set("PLAYER_NAME", memberData.mName);
			// IS_REFUSE 0 accepts and 1 refuses; both single and bulk actions share this one
			// request type.
			kEvent.set("IS_REFUSE", 0);
			kEvent.Start();
		}
		else
		{
			LOG.logError("TroopMemberData is null");
		}
	}
	
	//一键同意
	public void TroopApplyArgeeAllButton(NiceData data)
	{
		if(!CharacterGameData.Self.mRoleTroopData.mTroopData.CanAddMember())
		{
			UI.ShowTopMessage(GameCommon.Translate("队伍已满员,同意加入队伍失败"));
			return;
		}

		// Sends at most 4 minus the current member count requests, taking applicants in list
		// order; with 2 members and 5 applicants, 2 requests go out and the loop returns.
		int maxAddCount = 4 - CharacterGameData.Self.mRoleTroopData.mTroopData.mMemberCount;
		int failCount = 0;
		foreach(TroopMemberData member in CharacterGameData.Self.mRoleTroopData.mTroopData.mApplyList)
		{
			if(failCount >= maxAddCount)
			{
				return;
			}
			tEvent kEvent = Net.StartEvent("CS_AcceptApply");
			kEvent.set("PLAYER_ID", member.mDBID);
			kEvent.set("PLAYER_NAME", member.mName);
			kEvent.set("IS_REFUSE", 0);
			kEvent.Start();
			
			// The counter counts requests sent, not failures.
			failCount++;
		}
	}
	
	// 拒绝
	public void TroopApplyRefuseButton(NiceData data)
	{
		TroopMemberData memberData = data.getObject("DATA") as TroopMemberData;
		if (memberData != null)
		{
			tEvent kEvent = Net.StartEvent("CS_AcceptApply");
			kEvent.set("PLAYER_ID", memberData.mDBID);
			kEvent.set("PLAYER_NAME", memberData.mName);
			kEvent.set("IS_REFUSE", 1);
			kEvent.Start();
		}
		else
		{
			LOG.logError("TroopMemberData is null");
		}
	}
	
	//一键拒绝
	public void TroopApplyRefuseAllButton(NiceData data)
	{
		if(CharacterGameData.Self.mRoleTroopData.mTroopData.mApplyList.Count == 0)
		{
			return;
		}
		
		// One refusal request is sent per applicant, with no cap on the count.
		foreach(TroopMemberData member in CharacterGameData.Self.mRoleTroopData.mTroopData.mApplyList)
		{
			tEvent kEvent = Net.StartEvent("CS_AcceptApply");
			kEvent.set("PLAYER_ID", member.mDBID);
			kEvent.set("PLAYER_NAME", member.mName);
			kEvent.set("IS_REFUSE", 1);
			kEvent.Start();
		}
	}
	#endregion
}
