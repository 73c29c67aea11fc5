/*
 * Fills a shared info panel for the player's own character: head icon, fight power, name, VIP tag,
 * level, diamond and gold counts, and current power. OnOpen runs the role, wealth and power
 * refreshes in turn. SetCurRoleLevel and RefreshPowerView do nothing while the window is closed,
 * so calling them from elsewhere only has an effect once it is open.
 */
using Logic;
using UnityEngine;

public class RoleInfoCommonWindow : tWindow
{
	public RoleInfoCommonWindow()
	{
	}

	public override void OnOpen()
	{
        SetRoleInfos();

		RefreshRoleWealth();

		// 体力
		RefreshPowerView();
	}

	private void SetRoleInfos()
	{
        GameObject subObj = GetSub("role_common_info");
        UICommon.SetRoleSelfHeadIcon(subObj, "head_icon", false);
		GameCommon.SetUIText(subObj, "fighting_num", Character.Self.mAttributeData.mFightPower.ToString());
		GameCommon.SetUIText(subObj, "role_name", CharacterGameData.Self.mRoleBaseData.mName);
		
		int vip = CharacterGameData.Self.mRoleBaseData.mVipLevel;
		UILabel vipLabel = GameCommon.FindComponent<UILabel>(subObj, "vip_level");
		// The VIP label is hidden at VIP level 0; VIP level 3 shows as "V3".
		vipLabel.gameObject.SetActiveBetter(vip > 0);
		if (vip > 0)
		{
			vipLabel.text = string.Format("V{0}", vip);
		}
        
        // The head button carries the character's ID, level, name, profession, gender, team ID and
        // fashion head index, and ON_LINE is always true, so its click handling can read them
        // back.
        NiceData data = GameCommon.GetButtonData(subObj, "player_head_icon_button");
		data.set("ID",CharacterGameData.Self.mRoleBaseData.mDBID);
		data.set("LEVEL",CharacterGameData.Self.mRoleBaseData.mLevel);
		data.set("PLAYER_NAME",CharacterGameData.Self.mRoleBaseData.mName);
		data.set("PROFESSION",CharacterGameData.Self.mRoleBaseData.mProfession);
		data.set("GENDER",CharacterGameData.Self.mRoleBaseData.mGender);
		data.set("TEAM_ID", CharacterGameData.Self.mRoleTroopData.mTeamID);
		data.set("ON_LINE",true);
        data.set("HEAD_INDEX", CharacterGameData.Self.mRoleEquipData.GetUsingFashionHeadIndex());
		this.SetCurRoleLevel();
	}

	public void SetCurRoleLevel()
	{
		if (!this.IsOpen())
		{
			return;
		}
		this.SetText("level_label", CharacterGameData.Self.mRoleBaseData.mLevel.ToString());
	}

	public void RefreshRoleWealth()
	{
		this.SetText("diamond_num", CharacterGameData.Self.mRoleBaseData.mDiamond.ToString());

		int gold = CharacterGameData.Self.mRoleBaseData.mGold;

		string str = gold.ToString();

		// Large amounts are shown in units of ten thousand using integer division, so 25000 gold
		// shows as 2 and the remainder is dropped; amounts under 10000 show exactly.
		if (gold >= 10000)
		{
			gold = gold / 10000;
			str = string.Format(GameCommon.Translate("{0}万"), gold);
		}

		this.SetText("gold_num", str);
	}

	public void RefreshPowerView()
	{
		if (!this.IsOpen())
		{
			return;
		}
		int nowVit = CharacterGameData.Self.mPhysicalPower.GetNowPower();

		// The maximum is the fixed number 100, not a value read from the character data.
		SetText("vitality_num", string.Format("{0}/{1}", nowVit, 100));
	}
}
