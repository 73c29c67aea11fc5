/*
 * Builds a "become stronger" guide from the strong config, grouped into tabs by TYPE. Open
 * rebuilds mDic from config, picks a tab and calls Refresh. Refresh draws the player's overall
 * power grade, then the tab strip, then the entries of the current tab. mDic and mPageType are
 * shared by every drawing method. Tab clicks redraw only the strip and the detail list. Goto
 * clicks jump to another window and close this one.
 */
using System.Collections.Generic;
using UnityEngine;

public class StrongWindow : tWindow
{
	private Dictionary<int, List<DataTable.DataRecord>> mDic; // <大类型,<小界面>>
	/// <summary>
	/// Key into mDic for the tab being shown. 1 is the default and is also the tab drawn with
	/// progress bars instead of icons.
	/// </summary>
	private int mPageType;

	public StrongWindow()
	{
	}

	public override void Init()
	{
		// The strings name the public handlers below, so renaming either side breaks the button
		// binding.
		Logic.EventCenter.StaticRegister("Button_strong_type_button", new WindowEventFactory(this, "StrongTypeButton"));
		Logic.EventCenter.StaticRegister("Button_strong_goto_button", new WindowEventFactory(this, "StrongGotoButton"));
	}
	
	public override void OnClose()
	{
		if (mDic != null)
			mDic.Clear();
		// Dropping the dictionary makes the next Open rebuild it from config at the player's
		// current level.
		mDic = null;
		mPageType = 0;
	}

	public override void Open(object param)
	{
		InitFromConfig();
		// With no visible entries, the window is not opened at all, because the return comes
		// before base.Open.
		if (mDic == null || mDic.Count == 0)
		{
			LOG.logError("data init error");
			return;
		}

		base.Open(param);

		PlayTweenAlphaAnim("black_background", true);
		PlayTweenScaleAnim(mWinPrefabName, true);

		mPageType = 1;
		if (param.GetType() == typeof(int))
		{
			mPageType = (int)param;
		}

		// A requested type can be filtered out by level or CLOSE, so the first group in dictionary
		// order is used instead.
		if (!mDic.ContainsKey(mPageType))
		{
			foreach (var pair in mDic)
			{
				mPageType = pair.Key;
				break;
			}
		}

		Refresh();
	}

	public override bool Refresh(object param = null)
	{
		ShowCurBaseInfo();
		ShowPageType();
		ShowDetail();

		return true;
	}

	void InitFromConfig()
	{
		// Keeps only records that are not closed and whose OPEN_LEVEL is at or below the player's
		// level. For example, at level 20 a record with OPEN_LEVEL 25 is skipped.
		mDic = new Dictionary<int, List<DataTable.DataRecord>>();

		int curLevel = CharacterGameData.Self.mRoleBaseData.mLevel;
		foreach (var dataRecord in DataCenter.mStrongConfig.GetAllRecord().Values)
		{
			bool close = (bool)dataRecord["CLOSE"];
			if (close)
				continue;
			int openLevel = (int)dataRecord["OPEN_LEVEL"];
			if (openLevel > curLevel)
				continue;
			int type = (int)dataRecord["TYPE"];

			if (mDic.ContainsKey(type))
			{
				mDic[type].Add(dataRecord);
			}
			else
			{
				mDic.Add(type, new List<DataTable.DataRecord>() {dataRecord});
			}
		}
	}

	void ShowCurBaseInfo()
	{
		GameObject root = GetSub("base_info");

		// Stays 1 when no record exists for the level, so the ratio below still has a nonzero
		// divisor.
		int normFightPower = 1;
		int level = CharacterGameData.Self.mRoleBaseData.mLevel;
		DataTable.DataRecord normalRecord = null;
		foreach (var record in DataCenter.mNormalFightPowerConfig.GetAllRecord().Values)
		{
			if ((int)record["LEVEL"] == level)
			{
				normalRecord = record;
				break;
			}
		}
		if (normalRecord == null)
		{
			LOG.logError("NormalFightPowerConfig DataRecord is null >>> " + level);
		}
		else
		{
			normFightPower = (int)normalRecord["TOTAL"];	
		}

		int curFightPower = Character.Self.mAttributeData.mFightPower;
		GameCommon.SetUIText(root, "current_fight_text", GameCommon.Translate("当前战斗力"));
		GameCommon.SetUIText(root, "current_fight_num", curFightPower.ToString());
		GameCommon.SetUIText(root, "recommend_fight_text", string.Format(GameCommon.Translate("Lv.{0}推荐战斗力"), level));
		GameCommon.SetUIText(root, "recommend_fight_num", normFightPower.ToString());

		// For example, a current power of 12000 against a recommended 10000 gives 1.2, which is
		// then graded by the global thresholds.
		float ratio = curFightPower / (float)normFightPower;
		string iconSprite, frameSprite;
		GetEvaluateIconAndFrame(ratio, out iconSprite, out frameSprite);
		var icon = GameCommon.FindComponent<UISprite>(root, "evaluate_icon");
		icon.spriteName = iconSprite;
		// The sprite is first sized to its native pixels and then shrunk to 80%.
		icon.MakePixelPerfect();
		icon.transform.localScale = Vector3.one * 0.8f;
		GameCommon.SetUISprite(root, "evaluate_frame_sprite", frameSprite);
	}

	void ShowPageType(bool bResetPositon = true)
	{
		int count = mDic.Count;
		var pageGrid = this.GetComponent<UIGrid>("page_grid");
		pageGrid.MaxCount = count;
		var childList = pageGrid.GetChildList();
		int index = 0;

		foreach (var pair in mDic)
		{
			// Grid children are filled in dictionary enumeration order, so tab order follows the
			// order of config insertion.
			var root = childList[index++].gameObject;

			int type = pair.Key;
			// The tab label comes from the first record of each group.
			string typeName = (string)pair.Value[0]["TYPE_NAME"];

			var button = GameCommon.FindObject(root, "strong_type_button");
			GameCommon.SetAllLabelText(button, typeName);
			GameCommon.SetUIVisiable(button, type == mPageType, "select_info");
			// StrongTypeButton reads this TYPE back to switch tabs.
			GameCommon.GetButtonData(button).set("TYPE", type);
		}

		// Tab switches pass false so the strip keeps its scroll position.
		if (bResetPositon)
		{
			var scrollView = NGUITools.FindInParents<UIScrollView>(pageGrid.gameObject);
			if (scrollView != null)
			{
				scrollView.ResetPosition();
			}
		}
	}

	void ShowDetail()
	{
		if (!mDic.ContainsKey(mPageType))
		{
			LOG.logError("data error!!!");
			return;
		}

		var recordList = mDic[mPageType];
		if (recordList == null || recordList.Count == 0)
		{
			LOG.logError("data error!!!");
			return;
		}

		// Sorts the cached list in place by ORDER, so every redraw sees the same order.
		recordList.Sort(DefaultSort);

		int count = recordList.Count;
		var pageGrid = this.GetComponent<UIGrid>("grid");
		pageGrid.MaxCount = count;
		var childList = pageGrid.GetChildList();

		GameObject root = null;
		DataTable.DataRecord dataRecord = null;
		for (int i = 0; i < count; i++)
		{
			root = childList[i].gameObject;
			dataRecord = recordList[i];

			if (root == null || dataRecord == null)
				continue;

			// Page 1 rows show a progress bar and a grade frame, while other pages show a config
			// icon instead.
			var isProgress = (mPageType == 1);

			UILabel des = GameCommon.FindComponent<UILabel>(root, "des");
			des.text = (string)dataRecord["DES"];

			UILabel name = GameCommon.FindComponent<UILabel>(root, "name");
			Vector3 vPos = name.transform.localPosition;
			name.text = (string)dataRecord["NAME"];
			des.transform.localPosition = new Vector3(isProgress ? -25 : vPos.x, isProgress ? vPos.y : -23, 0);

			UISprite icon = GameCommon.FindComponent<UISprite>(root, "icon");
			icon.gameObject.SetActiveBetter(!isProgress);
			UISprite frame = GameCommon.FindComponent<UISprite>(root, "evaluate_frame_sprite");
			frame.gameObject.SetActiveBetter(isProgress);

			if (isProgress)
			{
				des.transform.localPosition = new Vector3(-25, vPos.y, 0.0f);

				int strongId = (int)dataRecord["STRONG_TYPE"];
				var bar = GameCommon.FindComponent<UISlider>(root, "progress_bar");
				int cur = GetCurrentPartFightPower(strongId);
				int normal = GetNormalPartFightPower(strongId);
				GameCommon.SetUIText(bar.gameObject, "progress_text", string.Format("{0}/{1}", cur, normal));
				GameCommon.SetUIVisiable(bar.gameObject, "progress_text", false);

				// For example, a part at 600 against a norm of 400 gives 1.5. The bar clamps to
				// full, while the grade uses the unclamped 1.5.
				float ratio = cur / (float)normal;
				bar.value = Mathf.Clamp01(ratio);

				string iconSprite, frameSprite;
				GetEvaluateIconAndFrame(ratio, out iconSprite, out frameSprite);
				frame.spriteName = frameSprite;
				var icon2 = GameCommon.FindComponent<UISprite>(frame.gameObject, "evaluate_icon");
				icon2.spriteName = iconSprite;
				icon2.MakePixelPerfect();
				icon2.transform.localScale = Vector3.one * 0.8f;
			}
			else
			{
				des.transform.localPosition = new Vector3(vPos.x, -23, 0.0f);

				GameCommon.SetSprite(icon.gameObject, (string)dataRecord["ATLAS"], (string)dataRecord["ICON"]);
			}

			int gotoWindow = (int)dataRecord["GOTO_WINDOW_INDEX"];
			var button = GameCommon.FindObject(root, "strong_goto_button");
			// StrongGotoButton reads INDEX back when this row's button is clicked.
			GameCommon.GetButtonData(button).set("INDEX", gotoWindow);
		}

		var scrollView = NGUITools.FindInParents<UIScrollView>(pageGrid.gameObject);
		if (scrollView != null)
		{
			scrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Compares records by their integer ORDER column through the shared UICommon sort helper.
	/// </summary>
	int DefaultSort(DataTable.DataRecord a, DataTable.DataRecord b)
	{
		SortListParam param = new SortListParam((int)a["ORDER"], (int)b["ORDER"], true);
		return UICommon.SortList(param);
	}

	int GetCurrentPartFightPower(int strongType)
	{
		eStrongType eType = (eStrongType)strongType;
		// The double from FightPower is truncated to int.
		return (int)FightPower.GetFightPower(eType);
	}

	/// <summary>
	/// Reads the norm column for one part from the same level record used by ShowCurBaseInfo. Types
	/// without a case, or a missing level record, yield 1.
	/// </summary>
	int GetNormalPartFightPower(int strongType)
	{
		int level = CharacterGameData.Self.mRoleBaseData.mLevel;

		DataTable.DataRecord normalRecord = null;
		foreach (var record in DataCenter.mNormalFightPowerConfig.GetAllRecord().Values)
		{
			if ((int)record["LEVEL"] == level)
			{
				normalRecord = record;
				break;
			}
		}
		if (normalRecord == null)
		{
			LOG.logError("NormalFightPowerConfig DataRecord is null >>> " + level);
			return 1;
		}

		int normFightPower = 1;
		var dataEType = (eStrongType)strongType;
		switch (dataEType)
		{
			case eStrongType.eEquip:
				normFightPower = (int)normalRecord["EQUIP_BASE"];
				break;
			case eStrongType.eEquipStrengthen:
				normFightPower = (int)normalRecord["EQUIP_STRENGTHEN"];
				break;
			case eStrongType.eEquipRefine:
				normFightPower = (int)normalRecord["EQUIP_REFINE"];
				break;
			case eStrongType.eEquipGem:
				normFightPower = (int)normalRecord["EQUIP_GEM"];
				break;
			case eStrongType.eEquipEnchantment:
				normFightPower = (int)normalRecord["EQUIP_ENCHANTMENT"];
				break;
			case eStrongType.eJewelry:
				normFightPower = (int)normalRecord["JEWELRY_BASE"];
				break;
			case eStrongType.eJewelryStrengthen:
				normFightPower = (int)normalRecord["JEWELRY_STRENGTHEN"];
				break;
			case eStrongType.eFashion:
				normFightPower = (int)normalRecord["FASHION_BASE"];
				break;
			case eStrongType.eFuWen:
				normFightPower = (int)normalRecord["FASHION_FUWEN"];
				break;
			case eStrongType.eSKillUpgrate:
				normFightPower = (int)normalRecord["SKILL_UPGRATE"];
				break;
			case eStrongType.eSkillEvolve:
				normFightPower = (int)normalRecord["SKILL_EVOLVE"];
				break;
			case eStrongType.ePet:
				normFightPower = (int)normalRecord["PET"];
				break;
			case eStrongType.eTalent:
				normFightPower = (int)normalRecord["TALENT"];
				break;
		}
		return normFightPower;
	}

	void GetEvaluateIconAndFrame(float ratio, out string iconSprite, out string frameSprite)
	{
		float c = (float)DataCenter.mGlobalConfig.GetData("STRONG_C", "VALUE");
		float b = (float)DataCenter.mGlobalConfig.GetData("STRONG_B", "VALUE");
		float a = (float)DataCenter.mGlobalConfig.GetData("STRONG_A", "VALUE");
		float s = (float)DataCenter.mGlobalConfig.GetData("STRONG_S", "VALUE");
		// Thresholds are tested in order C, B, A, S with inclusive upper bounds, so they must
		// ascend. For example, if STRONG_C is 0.6 and STRONG_B is 1.0, a ratio of 0.9 gets the B
		// sprites.
		if (ratio <= c)
		{
			iconSprite = "gh3_cj_C";
			frameSprite = "gh3_cj_Cbg";
		}
		else if (ratio <= b)
		{
			iconSprite = "gh3_cj_B";
			frameSprite = "gh3_cj_Bbg";
		}
		else if (ratio <= a)
		{
			iconSprite = "gh3_cj_A";
			frameSprite = "gh3_cj_Abg";
		}
		else if (ratio <= s)
		{
			iconSprite = "gh3_cj_S";
			frameSprite = "gh3_cj_Sbg";
		}
		else
		{
			// Above the S threshold, the icon changes but the S frame is reused.
			iconSprite = "gh3_cj_SS";
			frameSprite = "gh3_cj_Sbg";
		}
	}

	public void StrongTypeButton(NiceData data)
	{
		int pageType = (int)data.get("TYPE");
		// Clicking the current tab does nothing. Otherwise only the strip and the detail list are
		// redrawn, because the base info does not depend on the tab.
		if (pageType == mPageType)
			return;
		mPageType = pageType;
		ShowPageType(false);
		ShowDetail();
	}

	public void StrongGotoButton(NiceData data)
	{
		int gotoWindow = (int)data.get("INDEX");
		// The window closes, after its scale-out tween, only when the target window was actually
		// opened.
		var window = UICommon.GotoWindow(gotoWindow);
		if (window != null)
		{
			PlayTweenScaleAnim(mWinPrefabName, false, null, Close);
		}
	}
}
