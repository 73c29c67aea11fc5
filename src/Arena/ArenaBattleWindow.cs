/*
 * Runs the main arena battle HUD and handles the server messages that move the player into an
 * arena scene. Open shows the arena number and calls ReadyBattle. ReadyBattle sets the opponent
 * icon and HP bar, and StartBattle opens the shared battle window and a countdown. The
 * scene-change handlers switch scene, rebuild the UI and place the character.
 * OnNetArenaFlameReward collects up to four resource entries into GainRewardWindow, whether they
 * come from the network or from ArenaDefenseResultWindow on close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;

public class ArenaBattleWindow : tWindow
{
	private long mStartWaitTime;
	private HpBar mOtherHp = new HpBar();

	public ArenaBattleWindow()
	{
	}

	public override void Init()
	{
		// The string names the handler method on this window, so each string must match a method
		// name below.
		Net.Register("SC_NotifyArenaFlameReward", new WindowEventFactory(this, "OnNetArenaFlameReward"));
		Net.Register("SC_NotifyArenaReadyStart", new WindowEventFactory(this, "OnNetArenaReadyStart"));
		Net.Register("SC_NotifyArenaStartWaitDefense", new WindowEventFactory(this, "OnNetStartWaitDefense"));
	}

	public override void Open(object param)
	{
		base.Open(param);

		this.SetText("num", ArenaScene.msArenaID.ToString());

		this.SetVisible("center_defense_info", false);
		this.SetVisible("start_info", false);
		this.SetVisible("battle_time_count_down", false);

		// With null, this only shows start_info and hides center_defense_info; no opponent is set
		// up.
		this.ReadyBattle(null);
	}

	public override void OnClose()
	{
		base.OnClose();
		CommonBattleWindow wnd = UI.GetWindow("CommonBattleWindow") as CommonBattleWindow;
		if (wnd != null)
		{
			// Destroys the UI object of the CommonBattleWindow that StartBattle opens.
			UnityEngine.Object.Destroy(wnd.mGameObjUI);
		}
	}

	public void ReadyBattle(ActiveObject other)
	{
		this.SetVisible("start_info", true);
		this.SetVisible("center_defense_info", false);

		if (other != null)
		{
			RoleObject role = other as RoleObject;

			if (role != null)
			{
				UICommon.SetRoleHeadIcon(this.mGameObjUI, "other_icon", role.mProfession, role.GetUsingFashionHeadIndex());
			}
			else
			{
				GameCommon.SetUISpriteEx(this.mGameObjUI, "other_icon", (string)other.GetConfig("FACE_ATLAS"), (string)other.GetConfig("FACE_ID"));
			}

			// Each call creates a new HpBar on the opponent, bound to the other_* widgets and
			// seeded with its max and current HP.
			other.mUIShowHpBar = new HpBar();
			other.mUIShowHpBar.InitStart(this.GetComponentInChildren<UILabel>("other_cur_hp_label"),
										   this.GetComponentInChildren<UILabel>("other_max_hp_label"),
										   this.GetComponentInChildren<UISlider>("other_hp_bar"),
								  		   other.GetMaxHp(), other.GetHp());
		}
	}

	public void StartBattle(int time)
	{
		CommonBattleWindow wnd = UI.OpenWindow("CommonBattleWindow") as CommonBattleWindow;
		wnd.SetVisible(false, "auto_battle");

		this.SetVisible("start_info", false);
		this.SetVisible("battle_time_count_down", true);
		// The countdown target is an absolute server time; for example, now 5000 plus time 90
		// gives 5090.
		this.SetCountdownTime("battle_time_count_down",CommonParam.NowServerTime() + time);
	}

	public void OnNetStartWaitDefense(tNiceData msgEvt)
	{
		int sceneID = (int)msgEvt["SCENE_ID"];

		if (sceneID > 0)
		{
			// The scene changes first, so GameScene.Self and the UI set up next belong to the new
			// scene.
			GameScene.ChangeScene(sceneID);

			GameScene.Self.InitUI();

			Vector3 pos = new Vector3();
			pos.x = (float)msgEvt["X"];
			pos.y = (float)msgEvt["Y"];
			Character.Self.InitPosition(pos);

			ArenaDefenseWaitWindow wnd = UI.GetWindow("ArenaDefenseWaitWindow") as ArenaDefenseWaitWindow;

			if (wnd != null)
			{
				wnd.ResetFlame((int)msgEvt["FLAME_COUNT"]);
			}
		}
	}

	public void OnNetArenaReadyStart(tNiceData msgEvt)
	{
		int sceneID = (int)msgEvt["SCENE_ID"];

		if (sceneID > 0)
		{
			GameScene.ChangeScene(sceneID);

			ArenaScene scene = GameScene.Self as ArenaScene;

			if (scene != null)
			{
				scene.mbAttacker = false;
			}

			Character.Self.InitPosition(new Vector3((float)msgEvt["X"], (float)msgEvt["Y"], 0));

			GameScene.Self.InitUI();

			// The window is fetched by name, and the arena number from the message replaces the
			// one set in Open.
			ArenaBattleWindow wnd = UI.GetWindow("ArenaBattleWindow") as ArenaBattleWindow;
			int arenaID = (int)msgEvt["ARENA_ID"];
			wnd.SetText("num", arenaID.ToString());
		}
		else
		{
			LOG.logError("未回复斗兽场 ID");
		}
	}

	public void OnNetArenaFlameReward(tNiceData msgData)
	{
		msgData.dump("OnNetArenaFlameReward");

		string[] name = new string[3]{ "RESOURCE_TYPE_", "RESOURCE_ID_" , "RESOURCE_NUM_" };

		List<ResourceReward> list = new List<ResourceReward>();

		// Keys are numbered 1 to 4, such as RESOURCE_TYPE_2, and any entry whose type or count is
		// not positive is skipped.
		for (int i = 1; i <= 4; ++i)
		{
			int resourceType = (int)msgData[name[0] + i.ToString() ];
			int resourceId = (int)msgData[name[1] + i.ToString() ];
			int resourceNum = (int)msgData[name[2] + i.ToString() ];
			if (resourceType > 0 && resourceNum > 0)
			{
				list.Add(new ResourceReward(resourceId, resourceType, resourceNum));
			}
		}

		if (list.Count > 0)
		{
			GainRewardWindow wnd = UI.GetWindow("GainRewardWindow") as GainRewardWindow;

			if (wnd != null)
			{
				// An already open reward window is closed first, so the Open call rebuilds it with
				// the new list.
				if (wnd.IsOpen())
				{
					wnd.Close();
				}
				wnd.mRewardList = list;
				wnd.Open(true);
			}
		}
	}
}
