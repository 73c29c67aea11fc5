/*
 * Shows one row per guild donation type, with the guild experience, funds and contribution each
 * donation gives and its resource cost, and lets the player donate. Row i of guild_donate_grid
 * stands for donation type i + 1. A bit mask on the role's base data marks types already applied,
 * and their buttons are disabled. A successful donation reports the gains, redraws only that row
 * and plays its effect.
 */
using System.Collections.Generic;

using UnityEngine;
using Logic;
using DataTable;


public class GuildDonateWindow : tWindow
{
	public GuildDonateWindow()
	{
	}

	#region
	//whether this guild donate has applied
	private bool _IsDonateApplied(GuildDonateType donateType)
	{
		// Types start at 1, so type n maps to bit n - 1. For example, type 3 tests mask 4, and
		// with mGuildDonate 5 (bits 0 and 2) types 1 and 3 count as applied.
		int index = (int)donateType - 1;//MAKE SURE GUILD DONATE TYPE START FROM 1
		return (CharacterGameData.Self.mRoleBaseData.mGuildDonate & (1 << index)) > 0;
	}

	private DataRecord _GetDonateCfgRec(GuildDonateType donateType)
	{
		DataRecord dr = DataCenter.mGuildDonateConfig.GetRecord((int)donateType);
		return dr;
	}
	#endregion

	#region 
	public override void Init()
	{
		EventCenter.StaticRegister("Button_guild_donate_button", new WindowEventFactory(this, "GuildDonateButton"));
	}

	public override void OnOpen()
	{
		PlayTweenAlphaAnim("black_background", true, null, null);
		PlayTweenScaleAnim(mWinPrefabName, true, null, null);

		Refresh(null);
	}

	public override bool Refresh(object param)
	{
		int donateType = 0;
		// Only an int param narrows the redraw to one donation type; null or any other type
		// redraws every row.
		if (param != null && param.GetType() == typeof(int))
		{
			donateType = (int)param;
		}
		_BindUIView(donateType);
		return true;
	}

    private void _BindUIView(int donateType = 0)
    {
        UIGrid dontateGrid = this.GetComponent<UIGrid>("guild_donate_grid");
        if(dontateGrid != null)
        {
            List<Transform> childTranList = dontateGrid.GetChildList();
            for(int i = 0; i < childTranList.Count; i++)
            {
                int typeIndex = i + 1;
                // A positive donateType skips every row except its own, which keeps the other
                // rows' effects playing.
                if(donateType > 0 && donateType != typeIndex)
                {
                    continue;
                }
                bool bApplied = _IsDonateApplied((GuildDonateType)(i + 1));
                ButtonHelper bhlp = GameCommon.GetComponentTryChild<ButtonHelper>(childTranList[i].gameObject);
                DataRecord dr = _GetDonateCfgRec((GuildDonateType)(i + 1));
                // A type with no config row gets a disabled button and keeps whatever texts it
                // already showed.
                if (dr == null)
                {
                    EditorLOG.logError(string.Format("guild donate[{0}] config NOT found!", i + 1));
                    if (bhlp != null)
                    {
                        bhlp.Enable(false);
                    }
                    continue;
                }
                // parse resource
                int gain_exp = (int)dr["GUILD_EXP"];
                int gain_funds = (int)dr["GUILD_FUNDS"];
                int gain_contribution = (int)dr["GUILD_CONTRIBUTION"];
                GameCommon.SetUIText(childTranList[i].gameObject, "exp", string.Format("+{0}", gain_exp));
                GameCommon.SetUIText(childTranList[i].gameObject, "funds", string.Format("+{0}", gain_funds));
                GameCommon.SetUIText(childTranList[i].gameObject, "contr", string.Format("+{0}", gain_contribution));

                //resource shown
                int cost_type = (int)dr["RESOURCE_TYPE"];
                int cost_index = (int)dr["RESOURCE_INDEX"];
                int cost_num = (int)dr["RESOURCE_NUM"];
                GameCommon.SetUIText(childTranList[i].gameObject, "cost_num", cost_num.ToString());
                UICommon.SetResSprite(childTranList[i].gameObject, "cost_icon", cost_type, cost_index);

                if (bhlp != null)
                {
                    // The button stays usable only while this type's bit is not set.
                    bhlp.Enable(!bApplied);
                }

                // GuildDonateButton reads these values back, and DONATE carries the row's type
                // number.
                NiceData btnData = GameCommon.GetButtonData(childTranList[i].gameObject, "guild_donate_button");
                if (btnData != null)
                {
                    btnData.set("TYPE", cost_type);
                    btnData.set("INDEX", cost_index);
                    btnData.set("NUM", cost_num);
                    btnData.set("DONATE", typeIndex);
                }
                //动画资源播放
                GameCommon.SetUIVisiable(childTranList[i].gameObject, false, new string[] { "effect" });
                SkeletonAnimation ani = GameCommon.FindComponent<SkeletonAnimation>(childTranList[i].gameObject, "dragon");
                if (ani != null)
                {
                    ani.loop = false;
                    ani.AnimationName = string.Empty;
                }
            }
        }
    }

	public void GuildDonateButton(NiceData data)
	{
		if (data == null)
		{
			return;
		}
		//verify if resource enough
		int cost_type = (int)data.get("TYPE");
		int cost_index = (int)data.get("INDEX");
		int cost_num = (int)data.get("NUM");
		// The request is sent only when the role has at least cost_num of the cost resource.
		if (!UICommon.EnoughResource((RESOURCE_TYPE)cost_type, cost_index, cost_num))
		{
			return;
		}
		int donateType = (int) data.get("DONATE");
		RoleGuildData.RequestGuildDonate((GuildDonateType)donateType, (ERROR_CODE error, tEvent rsp) => {
            // A response that arrives after the window has closed is ignored.
            if (!IsOpen())
                return;
			if (error != ERROR_CODE.ERROR_NONE)
			{
				UI.ShowTopMessage(error);
				return;
			}
			UI.ShowTopMessage(GameCommon.Translate("捐赠成功"));
			DataRecord dr = _GetDonateCfgRec((GuildDonateType)donateType);
			if (dr != null)
			{
				// process resource
				int gain_exp = (int)dr["GUILD_EXP"];
				int gain_funds = (int)dr["GUILD_FUNDS"];
				int gain_contribution = (int)dr["GUILD_CONTRIBUTION"];
                UI.ShowTopMessage(string.Format(GameCommon.Translate("公会经验  +{0}"), gain_exp));
                UI.ShowTopMessage(string.Format(GameCommon.Translate("公会资金  +{0}"), gain_funds));
                UI.ShowTopMessage(string.Format(GameCommon.Translate("个人贡献  +{0}"), gain_contribution));
			}
            // Redraws only the donated row so its button picks up the new applied bit.
            Refresh(donateType);

            //资源播放
            GameObject obj = data.getObject("BUTTON") as GameObject;
            GameCommon.SetUIVisiable(obj, true, new string[] { "effect" });
            // The dragon animation sits under the button's parent, which is the row object.
            SkeletonAnimation ani = GameCommon.FindComponent<SkeletonAnimation>(obj.transform.parent.gameObject, "dragon");
            if (ani != null)
            {
                ani.loop = false;
                ani.AnimationName = "animation";
            }

            //公会捐赠回调处理公会界面
            if (!CharacterGameData.Self.mRoleGuildData.CanPrivateDonate())
            {
                tWindow win = UI.GetWindow("MyGuildFunctionInfoWindow");
                if (win != null && win.IsOpen())
                {
                    win.Refresh(null);
                }
            }
		});
	}
	#endregion
}
