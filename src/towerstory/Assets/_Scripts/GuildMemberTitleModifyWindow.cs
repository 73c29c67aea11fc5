/*
 * Lets the player rename the title for one guild member level. Open receives the level as an int,
 * and Refresh stores it in mCurLevel and sets up the input field. When the sure button is pressed,
 * the handler registered in Init checks the text and then asks mRoleGuildData to change the title.
 * On success the window animates out and tells any open title or member-info window about the
 * change. mCurLevel is reset to 0 on close.
 */
using Logic;

public class GuildMemberTitleModifyWindow : tWindow
{
	private int mCurLevel;

	public GuildMemberTitleModifyWindow()
	{
	}

	public override void Init()
	{
		EventCenter.StaticRegister("Button_member_title_modify_sure_button", new WindowEventFactory(this, "ModifySureButton"));
	}

	public override void Open(object param)
	{
		// Refresh unboxes param as int, so any other type is logged and the window is not opened.
		if (param.GetType() != typeof(int))
		{
			LOG.logError("param type is error");
			return;
		}
		base.Open(param);
		base.PlayTweenAlphaAnim("black_background", true, null, null);
		base.PlayTweenScaleAnim(this.mWinPrefabName, true, null, null);
		this.Refresh(param);
	}

	public override void OnClose()
	{
		this.mCurLevel = 0;
	}

	public override bool Refresh(object param)
	{
		this.mCurLevel = (int)param;
		this.SetText("des", string.Format(GameCommon.Translate("您公会Lv.{0}成员称号将被改为:"), this.mCurLevel));
		UIInput component = this.GetComponent<UIInput>("input");
		component.defaultText = GameCommon.Translate("点此输入...");
		component.characterLimit = 8;
		// Clearing the handlers first stops repeated Refresh calls from stacking duplicate change
		// handlers on the same input.
		component.onChange.Clear();
		component.onChange.Add(new EventDelegate(() => {
			if (component.value.Length > 8)
			{
				UI.ShowTopMessage(GameCommon.Translate("超过最大字符限制"));
			}
		}));
		return true;
	}

	public void ModifySureButton(NiceData data)
	{
		UIInput component = this.GetComponent<UIInput>("input");
		string str = component.value;
		// Placeholder text counts as no input, so an untouched field is rejected the same way as
		// an empty one.
		if (string.IsNullOrEmpty(str) || str == component.defaultText)
		{
			UI.ShowTopMessage(GameCommon.Translate("请输入新的成员称号"));
		}
		else if (UICommon.CheckSensitiveCharacter(ref str))
		{
			UI.ShowTopMessage(GameCommon.Translate("你的成员称号包含敏感字,请重新输入"));
		}
		else
		{
			string memberTitleNameByLevel = CharacterGameData.Self.mRoleGuildData.GetMemberTitleNameByLevel(this.mCurLevel);
			if (str == memberTitleNameByLevel)
			{
				UI.ShowTopMessage(GameCommon.Translate("和原有成员称号相同,请重新输入"));
			}
			else
			{
				CharacterGameData.Self.mRoleGuildData.ModifyMemberTitleName(this.mCurLevel, str, (bool isSucceed) => {
					// The reply is dropped if the window was closed in the meantime or the change
					// failed, and no failure message is shown here.
					if (!this.IsOpen() || !isSucceed)
					{
						return;
					}
					base.PlayTweenScaleAnim(this.mWinPrefabName, false, null, new EventDelegate.Callback(() => {
						this.Close();
					}));
					UI.ShowTopMessage(GameCommon.Translate("成员称号修改成功"));
					GuildMemberTitleWindow window = UI.GetWindow("GuildMemberTitleWindow") as GuildMemberTitleWindow;
					if (window != null && window.IsOpen())
					{
						window.ModifySuccess();
					}
					MyGuildMemberInfoWindow myGuildMemberInfoWindow = UI.GetWindow("MyGuildMemberInfoWindow") as MyGuildMemberInfoWindow;
					if (myGuildMemberInfoWindow != null && myGuildMemberInfoWindow.IsOpen())
					{
						myGuildMemberInfoWindow.ChangeMemberTitleSuccess(this.mCurLevel);
					}
				});
			}
		}
	}
}
