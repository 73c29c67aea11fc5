/*
 * Drives the battle revive prompt from server messages. SC_NotifyOpenReliveWindow either opens the
 * window with a countdown or closes it, and SC_NotifyBattlePlayerRelive restores a revived
 * object's state. The two buttons send CS_RequestBattleRelive with RELIVE false or true, then
 * close the window at once without waiting for a reply.
 */
using UnityEngine;

using Logic;
public class BattleReliveWindow : tWindow
{
	public BattleReliveWindow()
	{
	}

	public override void Init()
	{
		base.Init();

		Net.Register("SC_NotifyOpenReliveWindow", new WindowEventFactory(this, "OnOpenWindow"));
		Net.Register("SC_NotifyBattlePlayerRelive", new WindowEventFactory(this, "OnPlayerRelive"));

		EventCenter.StaticRegister("Button_giveup_relive_button", new WindowEventFactory(this, "OnGiveUpRelive"));
		EventCenter.StaticRegister("Button_battle_relive_button", new WindowEventFactory(this, "OnReliveButton"));
	}

	public void OnOpenWindow(tNiceData evt)
	{
		bool isOpen = (bool)evt["OPEN"];
		if( isOpen )
		{
			Open(null);

			// WAIT is read only when OPEN is true, so a close notice does not need to carry it.
			int wait = (int)evt["WAIT"];
			SetOverTime(mGameObjUI, "down_time", wait, null);
		}
		else
		{
			Close();
		}
	}

	public void OnPlayerRelive(tNiceData evt)
	{
		int id = (int)evt["ID"];
		int dbid = (int)evt["DBID"];

		ActiveObject ao = ObjectManager.Self.GetObject(id) as ActiveObject;
		if( ao != null )
		{
			ao.mDied = false;
			int hp = (int)evt["HP"];
			ao.SetHp(hp);

			ao.PlayExpression(100, 1000);
			ao.StopExpression(100);
			ao.ResetAnim();

			Vector3 pos = ao.GetPosition();
			float x = (float)evt["X"];
			float y = (float)evt["Y"];
			// The server position replaces the current one only when both X and Y are non-zero;
			// with X=0 and Y=5 the object stays where it is.
			if( Mathf.Abs(x) > 0.0f && Mathf.Abs(y) > 0.0f )
			{
				pos.x = x;
				pos.y = y;
			}
			ao.InitPosition(pos);
			
			// 需要重新刷新 名字, 称号信息
			ao.ShowTitleAndName();

			// A reference comparison chooses the message: one for the local player's own revive,
			// another for an opponent's.
			if( (object)ao == (object)Character.Self )
			{
				UI.ShowTopMessage(GameCommon.Translate("你成功复活一次"));
			}
			else
			{
				UI.ShowTopMessage(GameCommon.Translate("对手成功使用复活一次"));
			}
		}
	}

	public void OnGiveUpRelive(object data)
	{
		Logic.tEvent evt = Net.gNetEventCenter.StartDefaultEvent("CS_RequestBattleRelive");
		evt.set("RELIVE", false);
		evt.Start();

		Close();
	}

	public void OnReliveButton(object data)
	{
		Logic.tEvent evt = Net.gNetEventCenter.StartDefaultEvent("CS_RequestBattleRelive");
		evt.set("RELIVE", true);
		evt.Start();

		Close();
	}

	public void OnSendRequest(Logic.tEvent resp, Logic.tEvent request)
	{
	}
}
