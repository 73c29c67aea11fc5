/*
 * Shows a popup for a talent the player has just gained. On open it finds the talent whose id
 * equals the static mNewTalentId in the player's talent list, then fills the talent_info panel
 * with that talent's name, its level-one description and its icon.
 */
using UnityEngine;

public class NewTalentWindow : tWindow
{
	public static int mNewTalentId = 0;

	public override void OnOpen()
	{
		base.OnOpen();

		// mNewTalentId must be set before the window opens. Only the first matching talent is
		// shown, and if none matches, the panel is left unfilled.
		for (int i = 0; i < CharacterGameData.Self.mRoleTalentData.mCharTalentDataList.Count; i++)
		{
			if (CharacterGameData.Self.mRoleTalentData.mCharTalentDataList[i].mID == mNewTalentId)
			{
				SetTalentUIInfo(CharacterGameData.Self.mRoleTalentData.mCharTalentDataList[i]);
				break;
			}
		}
	}

	void SetTalentUIInfo(TalentData talentData)
	{
		GameObject talenttInfo = GameCommon.FindObject(mGameObjUI, "talent_info");
		if (talenttInfo == null)
		{
			return;
		}

		GameCommon.SetAllLabelText(talenttInfo, "name", talentData.mName);

		string colorHead = GameCommon.GetStrColorByRGB(225, 200, 240);
		string strAttributeInfo = colorHead + talentData.GetDescribleByLevel(1);
		GameCommon.SetAllLabelText(talenttInfo, "des", strAttributeInfo);

		UISprite talentIcon = GameCommon.FindComponent<UISprite>(talenttInfo, "icon");
		if (talentIcon != null)
		{
			GameCommon.SetSprite(talentIcon.gameObject, talentData.mAtlas, talentData.mIconName);
		}
	}
}
