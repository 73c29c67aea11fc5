using Logic;

internal class SC_SetGuildPosition : CEvent
{
	public SC_SetGuildPosition()
	{
	}

	public override bool _DoEvent()
	{
		int oldLeaderId = CharacterGameData.Self.mRoleGuildData.mSelfMemberData.mID;
		CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((tEvent lhs1, tEvent lhs2) => {
			int num = (int)base.get("ID");
			int num1 = (int)base.get("POSITION");
			string str = (string)base.get("NAME");
			string str1 = CharacterGameData.Self.mRoleGuildData.mName;
			bool mDBID = CharacterGameData.Self.mRoleBaseData.mDBID == num;
			bool flag = num1 == 2;
			bool flag1 = num1 == 1;
			bool flag2 = false;
			if (mDBID)
			{
				if (!flag)
				{
					if (!flag1)
					{
						UI.ShowTopMessage(string.Format(GameCommon.Translate("您被免去 {0} 公会副会长"), str1));
					}
					else
					{
						UI.ShowTopMessage(string.Format(GameCommon.Translate("您已成为 {0} 公会副会长"), str1));
					}
				}
				else
				{
					flag2 = true;
					UI.ShowTopMessage(string.Format(GameCommon.Translate("您已成为 {0} 公会会长"), str1));
				}
			}
			else if (oldLeaderId != num)
			{
				if (!flag)
				{
					if (!flag1)
					{
						UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家 {0} 被免去副会长职务"), str));
					}
					else
					{
						UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家 {0} 成为公会副会长"), str));
					}
				}
				else
				{
					UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家 {0} 成为公会会长"), str));
				}
			}
			else if (!flag)
			{
				if (!flag1)
				{
					UI.ShowTopMessage(string.Format(GameCommon.Translate("成功免去 {0} 的副会长职务"), str));
				}
				else
				{
					UI.ShowTopMessage(string.Format(GameCommon.Translate("成功设置 {0} 为副会长"), str));
				}
			}
			else
			{
				flag2 = true;
				UI.ShowTopMessage(string.Format(GameCommon.Translate("成功转移 {0} 为会长"), str));
			}
			if (flag2)
			{
				MyGuildWindow window = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
				if (window != null && window.IsOpen())
				{
					window.ShowMemberButtonNewIcon();
				}
				MyGuildBaseInfoWindow myGuildBaseInfoWindow = UI.GetWindow("MyGuildBaseInfoWindow") as MyGuildBaseInfoWindow;
				if (myGuildBaseInfoWindow != null && myGuildBaseInfoWindow.IsOpen())
				{
					myGuildBaseInfoWindow.ShowButtonInfo();
				}
			}
			tWindow tWindow = UI.GetWindow("MyGuildMemberInfoWindow");
			if (tWindow != null && tWindow.IsOpen())
			{
				tWindow.Refresh(null);
			}
		});
		return true;
	}
}
