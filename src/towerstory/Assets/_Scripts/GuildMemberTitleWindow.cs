/*
 * Lists the guild's member title names, one row per level starting at Lv.1. Each row has a modify
 * button that opens GuildMemberTitleModifyWindow for that level. Refresh fetches the names
 * asynchronously and fills the grid in the callback. Its bool parameter decides whether the scroll
 * view resets its position: OnOpen asks for a reset, and ModifySuccess does not, so the list keeps
 * its place after an edit.
 */
using Logic;
using System.Collections.Generic;
using UnityEngine;

public class GuildMemberTitleWindow : tWindow
{
	public GuildMemberTitleWindow()
	{
	}

	public override void Init()
	{
		EventCenter.StaticRegister("Button_member_title_modify_button", new WindowEventFactory(this, "ModifyButton"));
	}

	public override void OnOpen()
	{
		base.PlayTweenAlphaAnim("black_background", true, null, null);
		base.PlayTweenScaleAnim(this.mWinPrefabName, true, null, null);
		this.Refresh(true);
	}

	private void RefreshTileNames(List<string> titles, bool bResetPosition)
	{
		int count = titles.Count;
		UIGrid uIGrid = this.GetComponent<UIGrid>("grid");
		uIGrid.MaxCount = count;
		List<Transform> childList = uIGrid.GetChildList();
		GameObject gameObject = null;
		string title = string.Empty;
		for (int i = 0; i < count; i++)
		{
			gameObject = childList[i].gameObject;
			title = titles[i];
			// Rows use 1-based levels, and the bg sprite shows on even levels such as Lv.2 and
			// Lv.4 to stripe the list.
			int level = i + 1;
			GameCommon.SetUIText(gameObject, "name", title);
			GameCommon.SetUIText(gameObject, "level", string.Format("Lv.{0}", level));
			GameCommon.GetButtonData(gameObject, "member_title_modify_button").@set("LEVEL", level);
			GameCommon.SetUIVisiable(gameObject, "bg", level % 2 == 0);
		}
		if (bResetPosition)
		{
			UIScrollView uIScrollView = NGUITools.FindInParents<UIScrollView>(uIGrid.gameObject);
			if (uIScrollView != null)
			{
				uIScrollView.ResetPosition();
			}
		}
	}

	public override bool Refresh(object param)
	{
		bool resetPosition = false;
		if (param.GetType() == typeof(bool))
		{
			resetPosition = (bool)param;
		}
		CharacterGameData.Self.mRoleGuildData.GetMemberTitleNameList((List<string> nameList) => {
			// Ignores a name list that arrives after the window closed.
			if (!this.IsOpen())
			{
				return;
			}
			this.RefreshTileNames(nameList, resetPosition);
		});
		return true;
	}

	public void ModifySuccess()
	{
		if (base.IsOpen())
		{
			this.Refresh(false);
		}
	}

	public void ModifyButton(NiceData data)
	{
		int level = (int)data.@get("LEVEL");
		UI.OpenWindow("GuildMemberTitleModifyWindow", level);
	}
}
