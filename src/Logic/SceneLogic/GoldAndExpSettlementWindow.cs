/*
 * Shows the result screen of a gold or experience stage. Open passes the received tEvent to
 * _ShowSettlementInfo, which fills the kill and wave counters, builds the gold/experience award
 * list, shows the success or failure title and enables the confirm button. OnOpen lays out the
 * screen, picks the full-body art and plays the clear-stage sound. If a troop leader is in an auto
 * activity, it presses confirm after two seconds. BtnConfirm closes the window with a scale tween,
 * then either returns a guide scene to the main game or reports settlement to the server and opens
 * LoadingWindow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Logic;

public class GoldAndExpSettlementWindow : tWindow
{
	public GoldAndExpSettlementWindow()
	{
	}

	public override void Init()
	{
		base.Init();
		// Clicks on this button event name are routed to BtnConfirm by method name.
		EventCenter.StaticRegister("Button_gold_exp_back_town_button", new WindowEventFactory(this, "BtnConfirm"));
	}

	public override void Open(object param)
	{
		base.Open(param);
		// A null or non-tEvent param becomes null here, and _ShowSettlementInfo then returns
		// without touching the labels.
		_ShowSettlementInfo(param as Logic.tEvent);
	}

	public override void OnOpen()
	{
		base.OnOpen();
		GameCommon.SelfAdaptiveScale(GetSub("background_texture"));
		// When the UI root's active height differs from its manual height, the top effect moves
		// down 30 units; otherwise it sits at the origin.
		_AdjustTopEffectPosition();
		_SetWholeBodyTexture();
		SetAllLabels(GetSub("gold_exp_back_town_button"), GameCommon.Translate("确定"));

		// This may schedule an automatic confirm, so it runs only after the window is set up.
		_CheckTeamAutoActivity();

		// The global config value is cast to int and used as the audio file id for the clear-stage
		// sound.
		int file_id = (int)DataCenter.mGlobalConfig.GetData("ClearStage", "VALUE");
		Sound.PlayAudioInMainCamera(file_id, "_ClearStage");
	}

	private void _SetWholeBodyTexture()
	{
		string texName = "js3_6";
		// Occupation 1 gets the "js3_5" art, and every other occupation gets "js3_6".
		if (CharacterGameData.Self.mRoleBaseData.mOccupation == 1) {
			texName = "js3_5";
		}

		string art_path = "Resources/UI/Texture/Settlement/" + texName;
		UnityEngine.Texture tex = GameCommon.LoadTexture(art_path);
		UITexture wholeBody = GetComponent<UITexture>("whole_body_texture");
		if (wholeBody != null) {
			wholeBody.mainTexture = tex;
		}
	}

	private void _AdjustTopEffectPosition()
	{
		UnityEngine.GameObject awardUI = GetSub("top_effect_info");
		if (awardUI == null) {
			return;
		}

		UIRoot root = MainStart.msUIRoot;
		if (root.activeHeight != root.manualHeight) {
			awardUI.transform.localPosition = new UnityEngine.Vector3(0, -30, 0);
		}
		else {
			awardUI.transform.localPosition = UnityEngine.Vector3.zero;
		}
	}

	private void _AdjustPosition(bool bWin)
	{
		UnityEngine.GameObject skillUI = GetSub("skill_info");
		if (skillUI != null) {
			// A win moves the skill block down 30 units and the reward block down 40; a loss
			// leaves both at the origin.
			skillUI.transform.localPosition = bWin ? new UnityEngine.Vector3(0, -30, 0) : UnityEngine.Vector3.zero;
		}

		skillUI = GetSub("reward_info");
		if (skillUI != null) {
			skillUI.transform.localPosition = bWin ? new UnityEngine.Vector3(0, -40, 0) : UnityEngine.Vector3.zero;
		}
	}

	public void _EnableConfirmButton(bool isEnable)
	{
		UnityEngine.GameObject btn = GetSub("gold_exp_back_town_button");
		if (btn == null) {
			return;
		}

		// Enabled buttons get a yellow label outline and disabled ones gray; the flag itself is
		// also passed to SetButtonInfo.
		eButtonLabelOutlineColor color = isEnable ? eButtonLabelOutlineColor.eYellow : eButtonLabelOutlineColor.eGray;
		UICommon.SetButtonInfo(btn, color, isEnable);
	}

	private void _CheckTeamAutoActivity()
	{
		RoleTroopData troopData = CharacterGameData.Self.mRoleTroopData;
		if (troopData == null) {
			return;
		}
		// Only a troop leader during an auto activity is advanced automatically; troop members
		// have their button disabled and wait for the leader.
		if (troopData.HaveTroop() 
		&& troopData.mbIsLeader 
		&& DailyActivity.IsAutoActivity()) {
			// BtnConfirm ignores its argument, so passing null behaves like a normal click two
			// seconds later.
			tWindowExtend.StartCoroutine(this, _DefferedCall(2f, ()=>{BtnConfirm(null);}));
		}
	}

	private IEnumerator _DefferedCall(float seconds, Action callBack)
	{
		yield return new UnityEngine.WaitForSeconds(seconds);
		callBack();
	}
	
	private void _ShowSettlementInfo(Logic.tEvent notify)
	{
		if (notify == null) {
			return;
		}

		int monKills = (int)notify["MON_KILLS"];
		int monTotal = (int)notify["MON_TOTAL"];
		int bossKills = (int)notify["BOSS_KILLS"];
		int bossTotal = (int)notify["BOSS_TOTAL"];
		int wavePassed = (int)notify["WAVE_PASSED"];
		int waveTotal = (int)notify["WAVE_TOTAL"];

		_ShowBattleStatistics(monKills, monTotal, bossKills, bossTotal, wavePassed, waveTotal);
		// This fills mAwardsItemList, which _ShowAwardItems reads further down, so it must run
		// first.
		_DecodeAwardItems(notify);

		bool bWin = (bool)notify.get("IS_WIN");
		_AdjustPosition(bWin);

		if (bWin) {
			string hintText = GameCommon.Translate("恭喜您!!!通关成功");

			// 其实可以在服务器那端区分场景类型然后返回不同字符串，但是觉得再加个event会把协议搞得更复杂...
			if (GameScene.Self is ChopinStageScene) {
				hintText = GameCommon.Translate("恭喜您！！！成功完成经验副本！");
			}
			else {
				hintText = GameCommon.Translate("恭喜您！！！成功完成金币副本！");
			}

			_ShowSuccessHint(hintText);
		}
		else {
			_ShowFailedHint();
		}

		_ShowAwardItems();

		// bEnable is true only for a troop member who is not the leader. Example: a solo player
		// gives false and gets an enabled button, while a non-leader member gives true and gets a
		// disabled one.
		bool bEnable = CharacterGameData.Self.mRoleTroopData.HaveTroop() 
				&& !CharacterGameData.Self.mRoleTroopData.mbIsLeader;
		_EnableConfirmButton(!bEnable);
	}

	private void _DecodeAwardItems(Logic.tEvent notify)
	{
		// The list is cleared so that a repeated Open does not pile awards on top of the old ones.
		mAwardsItemList.Clear();
		int totalGold = (int)notify["TOTAL_GOLDS"];
		int totalExp = (int)notify["TOTAL_EXPS"];

		// Totals of zero or less add no entry; with both at zero the reward grid shows no items.
		if (totalGold > 0) {
			mAwardsItemList.Add(new ResourceData() { 
				mIndex = 0, mNum = totalGold, meType = RESOURCE_TYPE.RESOURCE_GOLD 
			});
		}

		if (totalExp > 0) {
			mAwardsItemList.Add(new ResourceData() { 
				mIndex = 0, 
				mNum = totalExp, 
				meType = RESOURCE_TYPE.RESOURCE_EXP 
			});
		}
	}

	private void _ShowAwardItems()
	{
		int count = mAwardsItemList.Count;
		UIGrid awardGrid = GetComponent<UIGrid>("reward_grid");
		// Setting MaxCount makes the grid show count children; the loop then indexes them
		// one-to-one with mAwardsItemList.
		awardGrid.MaxCount = count;
		var awardUIs = awardGrid.GetChildList();

		for (int i = 0; i < count; ++i) {
			UnityEngine.GameObject go = awardUIs[i].gameObject;
			ResourceData data = mAwardsItemList[i];
			UICommon.SetResSprite(go, "item_icon", data.meType, data.mIndex);
			UICommon.SetResName(go, "name", data.meType, data.mIndex);

			UnityEngine.GameObject btn = GameCommon.FindObject(go, "small_tips_button");
			// The tips button stores the resource index and type so its click handler can find
			// which reward to describe.
			GameCommon.GetButtonData(btn).set("INDEX", data.mIndex);
			GameCommon.GetButtonData(btn).set("TYPE", (int)data.meType);

			UICommon.SetResFrameSprite(go, "frame_icon", data.meType, data.mIndex, data.mNum);
			// The amount label is hidden for non-positive amounts and set only when shown.
			GameCommon.SetUIVisiable(go, "num", data.mNum > 0);
			if (data.mNum > 0) {
				GameCommon.SetUIText(go, "num", data.mNum.ToString());
			}
		}
	}

	private void _ShowSuccessHint(string hintText)
	{
		SetVisible(true, "success_title");
		SetVisible(false, "fail_title");
		SetUIText("success_title", "success_text", hintText);
	}

	private void _ShowFailedHint()
	{
		SetVisible(false, "success_title");
		SetVisible(true, "fail_title");
	}

	private void _ShowBattleStatistics(int monsterKills, int monsterTotal, int bossKills, int bossTotal, int wavePassed, int waveTotal)
	{
		SetUIText("monster_kills", "num", monsterKills + "/" + monsterTotal);
		SetUIText("boss_kills", "num", bossKills + "/" + bossTotal);
		SetUIText("wave_info", "num", wavePassed + "/" + waveTotal);
	}

	public void BtnConfirm(NiceData data)
	{
		// Close is passed as the tween's finish callback, so the window closes only after the
		// shrink animation ends.
		PlayTweenScaleAnim(mWinPrefabName, false, null, new EventDelegate.Callback(Close));
		
		var guideScene = GameScene.Self as GuideScene;
		if(guideScene != null){
			guideScene.ReturnToMainGame();
		}
		else {
			// Outside the guide scene, the server is told settlement is finished with IS_RETURN
			// true, and the loading window covers the scene change.
			tEvent settlementDone = Net.StartEvent("CS_SceneSettlementDone");
			settlementDone.set("IS_RETURN", true);
			settlementDone.Start();
			
			UI.OpenWindow("LoadingWindow");
		}
	}

	/// <summary>
	/// _DecodeAwardItems rebuilds this list for each settlement, with at most one gold entry and
	/// one experience entry.
	/// </summary>
	private List<ResourceData> mAwardsItemList = new List<ResourceData>();

	private int mMonsterKills;
	private int mExpectedMonKills;
	private int mBossKills;
	private int mExpectedBossKills;
	private int mPassWaves;
	private int mTotalWaves;
	private bool mIsWin;
}
