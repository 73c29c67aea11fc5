/*
 * Tracks unlocked game functions as a 64-bit mask in mFuntionState, with one bit per function
 * table record index. OnGameStart loads the mask and enables checking. Level-ups and stage wins
 * recompute the bits from each record's level and stage conditions, and they queue newly unlocked
 * non-gray functions in mOpenIndexList. CheckOpen then updates buttons in open windows and hands
 * queued functions to OpenFunctionWindow one at a time.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Logic;
using DataTable;

public class OpenFunction
{
	public static ulong mFuntionState = 0;
	public static bool mbStart = false;
	public static List<int> mOpenIndexList = new List<int>();

	public static void OnGameStart(ulong state)
	{
		mFuntionState = state;
		mbStart = true;
		mOpenIndexList.Clear();
		// The bits are updated first so CheckOpen renders buttons from the recomputed mask.
		CheckOpenWhenConditionChange();
		CheckOpen();
	}

	public static void OnWindowOpen(string winName)
	{
		CheckOpen();
	}

	public static void OnLevelUp()
	{
		CheckOpenWhenConditionChange();
		CheckOpen();
	}

	public static void OnLevelSucceed()
	{
		CheckOpenWhenConditionChange();
		CheckOpen();
	}

	public static bool FunctionMessage(eFunctionIndex functionIndex) // return IsOpen
	{
		return FunctionMessage((int)functionIndex);
	}
	/// <summary>
	/// Returns true when the function is open. Otherwise it shows a top message naming the level or
	/// stage that unlocks it and returns false. A missing record is logged and treated as open.
	/// </summary>
	public static bool FunctionMessage(int functionIndex)
	{
		if (FunctionIsOpen(functionIndex))
			return true;

		DataRecord record = DataCenter.mFunctionTable.GetRecord(functionIndex);
		if (record != null)
		{
			string hintMsg = string.Empty;

			int level = (int)record["LEVEL"];
			// A nonzero LEVEL takes precedence, and the stage hint is used only when LEVEL is
			// zero.
			if (level != 0)
			{
				hintMsg = string.Format(GameCommon.Translate("{0}级开放"), level);
			}
			else
			{
				// 关卡ID由原来的章数＋关数ID改为单个关卡ID
				// 因为当前版本无任何作用，原来作用为记录关卡对应的副本，现挪作他用，使得检查更方便，不需要转化
				int chapter = (int)record["SCENE_CHAPTER"];
				int sceneIndex = (int)record["SCENE"];
				StageData stageData = CharacterGameData.Self.mRoleStageData.GetDataByChapterAndIndex(sceneIndex, chapter);
				if (stageData != null)
				{
					string stageType = UICommon.GetStageTypeName(stageData.GetStageType());

					hintMsg = string.Format(GameCommon.Translate("通关[{0}-{1}({2})]开放"),
						 stageData.GetShowChapter(), stageData.mStageOrder, stageType);
				}
			}

			if (!string.IsNullOrEmpty(hintMsg))
				UI.ShowTopMessage(hintMsg);
		}
		else
		{
			LOG.logError("FunctionTable DataRecord is null >>> " + functionIndex.ToString());
			return true;
		}

		return false;
	}
	public static bool FunctionIsOpen(eFunctionIndex functionIndex)
	{
		return IsNowOpen((int)functionIndex);
	}
	public static bool FunctionIsOpen(int functionIndex)
	{
		return IsNowOpen(functionIndex);
	}

	private static bool IsNowOpen(int index)
	{
		// Only bits 0 to 63 exist in the ulong mask, so out-of-range indices are logged and
		// reported as open.
		if (index < 0 || index > 63)
		{
			LOG.logError("Funtion index can not >63");
			return true;
		}

		return (mFuntionState & (ulong)(1L << index)) != 0;
	}

	private static void SetOpen(int index, bool bOpen)
	{
		if (index < 0 || index > 63)
		{
			LOG.logError("Funtion index can not >63");
			return;
		}

		// Setting a bit always notifies. Clearing notifies only when the bit was set, and an
		// unchanged clear returns before the event.
		if (bOpen)
			mFuntionState |= (ulong)(1L << index);
		else if (IsNowOpen(index))
			mFuntionState &= ~(ulong)(1L << index);
		else
			return;

		// Each change is announced through a CS_NotifyOpenFunction event carrying the index and
		// the new state.
		tEvent setEvent = EventCenter.Self.StartDefaultEvent("CS_NotifyOpenFunction");
		setEvent.set("FUN_INDEX", index);
		setEvent.set("IS_OPEN", bOpen);
		setEvent.Start();
	}

	public static void CheckOpenWhenConditionChange()
	{
		if (!mbStart)
			return;

		NiceTable table = DataCenter.mFunctionTable;
		foreach (DataRecord record in table.GetAllRecord().Values)
		{
            int index = record.getIndex();
			bool isGray = ((int)record["IS_GRAY"] != 0);
			int level = (int)record["LEVEL"];
			int preChapter = (int)record["SCENE_CHAPTER"];
			int proSceneIndex = (int)record["SCENE"];

			bool isNowOpen = IsNowOpen(index);
			// The function is open when the role level reaches LEVEL and either SCENE is not
			// positive or that stage is passed; for example, LEVEL 10 with SCENE 0 opens at level
			// 10.
			bool isConditionOpen = CharacterGameData.Self.mRoleBaseData.mLevel >= level
				&& (proSceneIndex <= 0   // 没有关卡开放条件
				|| Guide.IsLevelSucceed(preChapter, proSceneIndex));

			// Only non-gray functions that just became open are queued, and each index at most
			// once.
			if (!isGray && isConditionOpen && !isNowOpen && !OpenFunction.mOpenIndexList.Contains(index))
				OpenFunction.mOpenIndexList.Add(index);

			if (isConditionOpen)
			{
				if (!isNowOpen)
					SetOpen(index, true);
			}
			else
			{
				// Failing conditions close the function even if the loaded mask had it open.
				SetOpen(index, false);
			}
		}
	}

	public static void CheckOpen()
	{
		if (!mbStart)
			return;

		NiceTable table = DataCenter.mFunctionTable;
		foreach (DataRecord record in table.GetAllRecord().Values)
		{
			// Only records whose window is currently open are updated; the others wait for
			// OnWindowOpen.
			tWindow window = UI.GetWindow((string)record["WIN_NAME"]);
			if (window != null && window.IsOpen())
			{
				string buttonName = (string)record["BUTTON_NAME"];
				GameObject button = GameCommon.FindObject(window.mGameObjUI, buttonName);
				int index = record.getIndex();
				bool isGray = ((int)record["IS_GRAY"] != 0);

				if (IsNowOpen(index))
				{
					// Gray-style functions never animate; their button colour is simply set from
					// BUTTON_COLOR.
					if (isGray)
					{
						if (button != null)
						{
							int buttonColor = (int)record["BUTTON_COLOR"];
							window.OpenFuncSetButtonInfo(button, (eButtonLabelOutlineColor)buttonColor);
						}
					}
					else
					{
						OpenFunctionWindow openWindow = UI.GetWindow("OpenFunctionWindow") as OpenFunctionWindow;
						if (mOpenIndexList.Contains(index))
						{
							// While an unlock animation runs, the index stays queued.
							// OpenFunctionWindow calls CheckOpen again when it closes, which plays
							// the next queued unlock.
							if (openWindow.IsOpen())
								continue;
							mOpenIndexList.Remove(index);
							if (button != null)
							{
								string buttonSprite = (string)record["SPRITE"];
								UISprite sprite = GameCommon.FindComponent<UISprite>(button, buttonSprite);
								if (sprite != null)
								{
									openWindow.Open();
									openWindow.mButtonSprite = sprite;
									openWindow.Start(button, window);
                                    // The real button stays hidden until the animation ends and
                                    // OpenFunctionWindow reveals it.
                                    window.OpenFuncVisibleButton(button, false);
                                    window.OpenFuncButtonStartTween(button);
								}
								else
								{
                                    LOG.logError(buttonSprite + " > Sprite no exist at button: " + button.name);
                                    if (button != openWindow.mButton)
                                    {
                                        window.OpenFuncVisibleButton(button, true);
                                    }
								}
							}
						}
						else
						{
                            if (button != null && button != openWindow.mButton)
                            {
                                window.OpenFuncVisibleButton(button, true);
                            }
						}
					}
				}
				else
				{
					// 功能未开 一般都不会走到这
					if (button != null)
					{
						if (isGray)
						{
							// 修改按钮颜色为灰色
							window.OpenFuncSetButtonInfo(button, eButtonLabelOutlineColor.eGray);
						}
						else
						{
                            window.OpenFuncVisibleButton(button, false);
						}
					}
				}
			}
		}
	}
}
