/*
 * Shows the timed online reward as a countdown to the next award, a claim button once its server
 * time has passed, or a completion hint when no award remains. RefreshWin hides the button, list,
 * countdown and hint, then rebuilds the view from the online data. It is re-run after the
 * countdown's server sync and after each claim response. Only RefreshWin sets mIsCanRequestAccept,
 * which gates the claim request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using Process = System.Diagnostics.Process;
using StringBuilder = System.Text.StringBuilder;
using Thread = System.Threading.Thread;

using UnityEngine;
using LuaInterface;
using Logic;
using DataTable;

public class OnLineAwardWindow : tWindow
{
	/// <summary>
	/// True only while the last RefreshWin found the next award time already passed.
	/// AcceptAwardButton ignores clicks otherwise, and the claim callback closes the window when it
	/// stays false.
	/// </summary>
	bool mIsCanRequestAccept = false;

	public OnLineAwardWindow() { }

	public override void Init()
	{
		// Routes clicks on the receive button to AcceptAwardButton by method name.
		EventCenter.StaticRegister("Button_on_line_receive_button", new WindowEventFactory(this, "AcceptAwardButton"));
	}

	public override void OnOpen()
	{
		this.PlayTweenAlphaAnim("black_background");
		this.PlayTweenScaleAnim(mWinPrefabName);

		this.RefreshWin();
	}

	private void EnableAcceptButton(bool enable)
	{
		GameObject buttonObj = this.GetSub("on_line_receive_button");
		ButtonHelper buttonHelper = buttonObj.GetComponent<ButtonHelper>();
		buttonHelper.Enable(enable);
		this.SetAllLabels(buttonObj, GameCommon.Translate("领取"));
		this.SetVisible(enable, new string[] { "effect" });
	}
    private void ShowAwardHintLabel(bool show, bool isCompleteHint)
    {
        this.SetVisible(show, new string[] { "awardhint" });
        if (isCompleteHint)
        {
            this.SetVisible(false, new string[] { "awardhint_hint" });
            this.SetVisible(true, new string[] { "awardhint_complete" });
        }
        else
        {
            this.SetVisible(true, new string[] { "awardhint_hint" });
            this.SetVisible(false, new string[] { "awardhint_complete" });
        }
    }
	private void HideCountDown()
	{
		this.SetVisible(false, new string[] { "countdown" });
	}
	private void ShowCountDown(long serverToTime)
	{
		this.SetVisible(true, new string[] { "countdown" });
		// When the countdown to serverToTime ends, RefreshCallBack resyncs with the server and
		// redraws.
		this.SetCountdownTime("countdown_time", serverToTime, new CallBack(this, "RefreshCallBack"));
	}

	public void RefreshCallBack(object param)
	{
		// Asks the server for the current award time before redrawing, so RefreshWin compares
		// against synced data rather than the local countdown.
		CharacterGameData.Self.mOnline.RequestSyncOnlineAwardTime(
			 new Action(this.RefreshWin));
	}

	private void ShowAwardList(bool show)
	{
		this.SetVisible(show, new string[] { "award_list" });
		if (show)
		{
			// 获取下一个奖励时间表对应的显示文字数据显示
			int nextIndex = CharacterGameData.Self.mOnline.GetNextAwardTimeIndex();
			DataRecord onlineTimeStepRecord = DataCenter.mOnlineTimeStep.GetRecord(nextIndex);
			if (onlineTimeStepRecord != null)
			{
				string hintString = (string)onlineTimeStepRecord["INFO"];
				if (string.IsNullOrEmpty(hintString))
				{
					this.SetText("awardhint_hint", string.Empty);
				}
				else
				{
					this.SetText("awardhint_hint", hintString);
				}

				DataRecord configRecord = CharacterGameData.Self.mOnline.GetNextAwardConfigRecord();
				if (configRecord == null)
					return;

				// 获取奖励物品 
				List<int> awardIndexList = new List<int>();
				// Award slots are the columns AWARD_TYPE_1 to AWARD_TYPE_11, and a zero type marks
				// an empty slot; for example, nonzero types in slots 1 and 3 give the list [1, 3].
				for (int i = 1; i < 12; i++)
				{
					if ((int)configRecord["AWARD_TYPE_" + i] != 0)
						awardIndexList.Add(i);
				}

				int awardCount = awardIndexList.Count;

				// 生成选择物品
				UIGrid awardGrid = this.GetComponent<UIGrid>("grid");
				// The grid is sized to the number of filled slots, and child i is paired with slot
				// awardIndexList[i]; with [1, 3], child 1 reads the AWARD_*_3 columns.
				awardGrid.MaxCount = awardCount;
				List<Transform> awardList = awardGrid.GetChildList();
				for (int i = 0; i < awardCount; i++)
				{
					GameObject go = awardList[i].gameObject;
					string index = awardIndexList[i].ToString();
					int awardType = (int)configRecord["AWARD_TYPE_" + index];
					int awardId = (int)configRecord["AWARD_ID_" + index];
					int awardNum = (int)configRecord["AWARD_NUM_" + index];

					UICommon.SetResSprite(go, "small_tips_button_icon", awardType, awardId);
					GameCommon.GetButtonData(go, "small_tips_button").set("TYPE", awardType);
					GameCommon.GetButtonData(go, "small_tips_button").set("INDEX", awardId);
					GameCommon.SetUIText(go, "num", awardNum.ToString());
					GameCommon.SetUIVisiable(go, awardNum > 1, "num");
					UICommon.SetResFrameSprite(go, "frame_icon", awardType, awardId, awardNum);
				}
			}
        }
	}

	private System.Collections.IEnumerator WaitNextFrame(System.Action callBack)
	{
		// Yields one frame before invoking the optional callback.
		yield return 0;
		if (callBack != null)
		{
			callBack();
		}
	} 

	public void RefreshWin()
	{
		EnableAcceptButton(false);
		ShowAwardList(false);
		HideCountDown();
        ShowAwardHintLabel(false, false);
		mIsCanRequestAccept = false;
		long seconds = 0;
		if (!CharacterGameData.Self.mOnline.GetNextAwardServerTime(out seconds))
		{
            ShowAwardHintLabel(true, true);
            return;
		}
		else
		{
			// Seconds left until the next award: an award at 1000 with server time 1005 gives -5,
			// so it is claimable, while zero or more starts the countdown.
			long toSeconds = seconds - CommonParam.NowServerTime();
			if (toSeconds < 0)
			{
				mIsCanRequestAccept = true;
                ShowAwardHintLabel(true, false);
				EnableAcceptButton(true);
			}
			else
			{
				ShowCountDown(seconds);
			}

			ShowAwardList(true);
		}
	}

	public void AcceptAwardButton(NiceData data)
	{
		if (!mIsCanRequestAccept)
			return;

		CharacterGameData.Self.mOnline.RequestAcceptOnlineAward(
			delegate(tEvent resp)
			{
				// The response RESULT code decides the path; any error other than a condition
				// mismatch shows a top message and stops.
				ERROR_CODE result = (ERROR_CODE)(int)resp["RESULT"];
				if (result != ERROR_CODE.ERROR_NONE)
				{
					if(result != ERROR_CODE.ERROR_CONDITION_NOTMATCH)
					{
						UI.ShowTopMessage(result);
						return;
					}
					else
					{
						//It is not a error.
						this.RefreshWin();
						OnLineAwardUI.RefreshMainHintWindow();
					}
				}

				// The sound id for the reward effect comes from the global config row
				// GetOnlineReward.
				int EffectId = (int)DataCenter.mGlobalConfig.GetData("GetOnlineReward", "VALUE");
				Sound.PlayAudioInMainCamera(EffectId, "_GetOnlineReward", 0, true);

				NiceTable awards = resp.getTable("AWARDS");
				if (awards != null)
				{
					ShowAwardsItemsList(awards);
				}

				this.RefreshWin();
				OnLineAwardUI.RefreshMainHintWindow();

				// RefreshWin has just re-evaluated the next award; if it is not yet claimable or
				// none remains, the window closes.
				if (!mIsCanRequestAccept) 
					this.Close();
			});
	}

	private void ShowAwardsItemsList(NiceTable awards)
	{
		// Each awarded record gets its own top message, so ITEM_COUNT 5 shows as x5.
		foreach (DataRecord record in awards.GetAllRecord().Values)
		{
			int itemType = (int)record["ITEM_TYPE"];
			int itemIndex = (int)record["ITEM_INDEX"];
			int itemCount = (int)record["ITEM_COUNT"];

            UI.ShowTopMessageWithSprite(GameCommon.Translate("获得"), string.Format("x{0}",itemCount), itemType, itemIndex);
		}
	}
}
