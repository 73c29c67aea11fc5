/*
 * Window that lists players the leader can invite and sends CS_InviteMember to one or all of them.
 * OnOpen builds mCanInviteList from online friends without a team and nearby non-friend roles
 * without a team. Refresh then binds that list to an NGUI UIWrapContent, which fills recycled rows
 * on demand. mDic maps each DBID to the row last filled for it, so InviteFriendResult can mark the
 * entry and swap the row's button for the invited sprite. CS_InviteMember's successful reply calls
 * InviteFriendResult, and OnClose empties both collections.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;

public class InviteFriendListWindow : tWindow
{
    /// <summary>
    /// Candidates in display order, each paired with an invited flag.
    /// </summary>
    private List<InviteMemberData> mCanInviteList = new List<InviteMemberData>();
    /// <summary>
    /// Maps DBID to row object. Rows are recycled, so an entry holds the latest row filled for that
    /// player.
    /// </summary>
    private Dictionary<int, GameObject> mDic = new Dictionary<int, GameObject>();

    public override void Init()
    {
        // Button clicks are routed by name to InviteFriendButton and InviteAllFriendButton.
        EventCenter.StaticRegister("Button_invite_friend_button", new WindowEventFactory(this, "InviteFriendButton"));
        EventCenter.StaticRegister("Button_invite_all_friend_button", new WindowEventFactory(this, "InviteAllFriendButton"));
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background", true);
        PlayTweenScaleAnim(mWinPrefabName, true);

        SetCanInviteList();

        OnInitLabel();
        Refresh();
    }

    void SetCanInviteList()
    {
        // Without Character.Self the list is left as it was, which after OnClose is empty.
        if (Character.Self != null)
        {
            mCanInviteList.Clear();

            List<PlayerBasicInfo> friendList = CharacterGameData.Self.mFriendData.FriendDataSet;
            foreach (PlayerBasicInfo playerBasic in friendList)
            {
                if (!playerBasic.mOnLine) continue;
                // A positive mTeamID marks someone already in a team, so that friend is skipped.
                if (playerBasic.mTeamID > 0) continue;

                TroopMemberData member = new TroopMemberData();
                member.mDBID = (int)playerBasic.mID;
                member.mName = playerBasic.mName;
                member.mLevel = playerBasic.mLevel;
                member.mbIsFriend = true;
                member.mProfession = playerBasic.mProfession;
                InviteMemberData inviteData = new InviteMemberData();
                inviteData.mData = member;
                inviteData.mHaveInvited = false;
                if (!mCanInviteList.Contains(inviteData))
                {
                    mCanInviteList.Add(inviteData);
                }
            }

            // Second pass over scene objects: keeps roles other than the player that have
            // non-negative mID, no team, no friendship, and are within 1000 units of the player's
            // position.
            foreach (var obj in ObjectManager.Self.mObjectMap.Values)
            {
                if (obj.GetObjectType() != OBJECT_TYPE.eROLE) continue;
                if (obj.mDBID == CharacterGameData.Self.mRoleBaseData.mDBID) continue;
                if (obj.mID < 0)   continue; 
 
                RoleObject role = obj as RoleObject;
                if (role != null && role.mTeamID > 0) continue;
                
                bool bIsFriend = CharacterGameData.Self.mFriendData.IsFriend((ulong)role.mDBID);
                // Friends are skipped here because the friend loop already decided on them, online
                // or not.
                if (bIsFriend) continue;

                if (Vector3.Distance(Character.Self.GetPosition(), obj.GetPosition()) < 1000)
                {
                    TroopMemberData member = new TroopMemberData();
                    member.mDBID = obj.mDBID;
                    member.mName = obj.mName;
                    member.mLevel = obj.mLevel;
                    member.mFightingNum = role.GetAttributeData().mFightPower;
                    member.mProfession = role.mProfession;
                    InviteMemberData inviteData = new InviteMemberData();
                    inviteData.mData = member;
                    inviteData.mHaveInvited = false;
                    if (!mCanInviteList.Contains(inviteData))
                    {
                        mCanInviteList.Add(inviteData);
                    }
                }
            }
        }
    }

    void OnInitLabel()
    {
        SetAllLabels(GetSub("invite_all_friend_button"), GameCommon.Translate("全部邀请"));
    }

    public override bool Refresh(object param = null)
    {
        int maxCount = mCanInviteList.Count;
        var itemWrap = GetComponent<UIWrapContent>("grid");
        itemWrap.cullContent = false;
        // Indices run from -(count-1) to 0, and the delegate negates realIndex to get the list
        // position. With 3 entries, rows get realIndex 0, -1 and -2 and show entries 0, 1 and 2.
        // With 0 entries no index is in range, so every row is hidden.
        itemWrap.minIndex = -(maxCount - 1);
        itemWrap.maxIndex = 0;

        itemWrap.onInitializeItem = delegate(GameObject go, int wrapIndex, int realIndex)
        {
            int realtiveIndex = -realIndex;
            if (realtiveIndex >= 0 && realtiveIndex < maxCount)
            {
                go.SetActiveBetter(true);
                SetSingleSlotInfo(go, mCanInviteList[realtiveIndex].mData);
            }
            else
            {
                go.SetActiveBetter(false);
                return;
            }
        };

        // The layout is rebuilt and the scroll view reset, so the list starts at its top.
        itemWrap.SortAlphabetically();
        UIScrollView scrollVew = NGUITools.FindInParents<UIScrollView>(itemWrap.gameObject);
        if (scrollVew != null)
        {
            // 只有在数据重置的时候才需要将滚轮位置移动到最顶处
            scrollVew.ResetPosition();
        }

        return true;
    }

    void SetSingleSlotInfo(GameObject obj, TroopMemberData data)
    {
        // Overwrites any earlier row so the row currently bound for this DBID wins.
        if (mDic.ContainsKey(data.mDBID))
        {
            mDic[data.mDBID] = obj;
        }
        else
        {
            mDic.Add(data.mDBID, obj);
        }

        UICommon.SetRoleHeadIcon(obj, "icon", data.mProfession, data.GetUsingFashionHeadIndex());

        UILabel nameLabel = GameCommon.FindComponent<UILabel>(obj, "name");
        int nameLabelWidth = 0;
        if (null != nameLabel)
        {
            nameLabel.text = (data.mName);
            nameLabelWidth = nameLabel.width;
        }

        UILabel friendFlagLabel = GameCommon.FindComponent<UILabel>(nameLabel.gameObject, "friend_flag");
        if (friendFlagLabel != null)
        {
            bool bFriend = data.mbIsFriend;
            friendFlagLabel.gameObject.SetActiveBetter(bFriend);
            if (bFriend)
            {
                friendFlagLabel.text = GameCommon.Translate("(好友)");
                // The friend tag sits on the x axis at the name label's width plus 10, just after
                // the name.
                nameLabelWidth += 10;
                friendFlagLabel.transform.localPosition = new Vector3(nameLabelWidth, 0, 0);
            }
        }

        GameCommon.SetUIVisiable(obj, false, "invited_sprite");
        GameCommon.SetUIVisiable(obj, true, "invite_friend_button");
        GameCommon.SetUIText(obj, "level", "Lv." + data.mLevel);
        string occupation = UICommon.GetProfessionNameByEnum(data.mProfession);
        GameCommon.SetUIText(obj, "occupation_name", occupation);

        GameObject button = GameCommon.FindObject(obj, "invite_friend_button");
        if (null != button)
        {
            GameCommon.SetAllLabelText(button, GameCommon.Translate("邀请"));
            // The member is stored on the button as DATA, which InviteFriendButton reads back on
            // click.
            GameCommon.GetButtonData(button).set("DATA", data);
        }
    }

    public override void OnClose()
    {
        mCanInviteList.Clear();
        mDic.Clear();
    }

    public void InviteFriendResult(object param)
    {
        int id = (int)param;
        for (int i = 0; i < mCanInviteList.Count; i++)
        {
            InviteMemberData data = mCanInviteList[i];
            if (data != null && data.mData != null && data.mData.mDBID == id)
            {
                data.mHaveInvited = true;
                break;
            }
        }

        GameObject obj = null;
        // Only a row still recorded for this ID changes its look; the list entry's flag is set
        // either way.
        if (mDic.TryGetValue(id, out obj))
        {
            GameCommon.SetUIVisiable(obj, false, "invite_friend_button");
            GameCommon.SetUIVisiable(obj, true, "invited_sprite");
        }
    }

    public void InviteFriendButton(NiceData data)
    {
        GameObject Button = data.getObject("BUTTON") as GameObject;
        TroopMemberData memberData = data.getObject("DATA") as TroopMemberData;

        // Only the request is sent here. The row changes once the reply reaches CS_InviteMember
        // and it calls InviteFriendResult. TYPE carries the troop's mTroopIndex.
        tEvent evt = Net.StartEvent("CS_InviteMember");
        evt.set("PLAYER_ID", memberData.mDBID);
        evt.set("PLAYER_NAME", memberData.mName);
        evt.set("TYPE", CharacterGameData.Self.mRoleTroopData.mTroopData.mTroopIndex);
        evt.Start();
    }

    public void InviteAllFriendButton(NiceData data)
    {
        foreach (var item in mCanInviteList)
        {
            // Entries already marked invited are skipped, so pressing again after replies re-sends
            // only to the rest.
            if (item == null || item.mHaveInvited || item.mData == null) continue;

            tEvent evt = Net.StartEvent("CS_InviteMember");
            evt.set("PLAYER_ID", item.mData.mDBID);
            evt.set("PLAYER_NAME", item.mData.mName);
            evt.set("TYPE", CharacterGameData.Self.mRoleTroopData.mTroopData.mTroopIndex);
            evt.Start();
        }
    }

    /// <summary>
    /// Pairs a candidate with whether a successful invite reply has marked it.
    /// </summary>
    class InviteMemberData
    {
        public TroopMemberData mData;
        public bool mHaveInvited;
    }
}
