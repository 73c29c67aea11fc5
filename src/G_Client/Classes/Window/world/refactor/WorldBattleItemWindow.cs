/*
 * Runs the world-battle item and rage buttons. The server opens the window with the item count,
 * and SC_NotifyNuQiVaule updates the rage fill. Pressing the item button sends CS_RequestUseItem,
 * fills the cooldown overlay and starts Update, which drains it. The CS_RequestUseItem reply
 * reaches _OnEvent through window.OnEvent to refresh the count, and a successful CS_RequestUseNuQi
 * reply resets the rage display.
 */
using Logic;
using UnityEngine;

public class WorldBattleItemWindow : tWindow
{
	float mStartItemCDTime = 0.0f;

	public WorldBattleItemWindow()
	{
	}

	public override void Init()
	{
		base.Init();

		Net.Register("SC_OpenUseItemWindow", new WindowEventFactory(this, "OnServerOpen"));
		Net.Register("SC_NotifyNuQiVaule", new WindowEventFactory(this, "OnNotifyNuQi"));
		Net.Register("SC_NotifyPlayerUseItem", new WindowEventFactory(this, "OnNotifyUseItem"));
		Net.Register("SC_NotifyShowTopMessage", new WindowEventFactory(this, "OnNotifyTopMsg"));
		Net.Register("CS_RequestUseItem", new DefineFactory<CS_RequestUseItem>(0, true));
		Net.Register("CS_RequestUseNuQi", new DefineFactory<CS_RequestUseNuQi>(0, true));

		EventCenter.StaticRegister("Button_use_item_button", new WindowEventFactory(this, "OnReqeustUseItem"));
		EventCenter.StaticRegister("Button_use_item_button2", new WindowEventFactory(this, "OnUseNuQi"));
	}

	// 服务端通知开启界面.
	public void OnServerOpen(tNiceData evt)
	{
		Open(evt);
	}

	public void OnNotifyNuQi(tNiceData evt)
	{
		UISprite sprite = GetSprite("skill_cd_icon2");
		if( sprite != null )
		{
			int rate = (int)evt["RATE"];
			// The overlay covers the unfilled share of rage: RATE 30 gives fillAmount 0.7, and
			// RATE 100 gives 0.
			sprite.fillAmount = ( 100.0f - rate ) / 100.0f;
			SetText("num_Label2", rate.ToString());
		}
	}

	public void OnNotifyUseItem(tNiceData evt)
	{
		int id = (int)evt["ID"];
		BaseObject bo = ObjectManager.Self.GetObject(id);
		if( bo != null )
		{
			int nowHp = (int)evt["NOW_HP"];
			bo.SetHp(nowHp);

			string addHpInfo = (string)evt["ADD_HP"];
			UI.ShowTopMessage(GameCommon.Translate("对手使用了食物恢复了血量") + addHpInfo);
		}
	}

	// 请求使用物品的命令.
	public void OnReqeustUseItem(object data)
	{
		UISprite sprite = GetSprite("skill_cd_icon1");
		// A request is sent only once the item overlay has drained below 0.01. When the count
		// reaches zero the overlay is kept full, which also blocks this request.
		if( sprite != null && sprite.fillAmount < 0.01f )
		{
			Logic.tEvent evt = Net.StartEvent("CS_RequestUseItem");
			evt.Start();

			sprite.fillAmount = 1.0f;
			mStartItemCDTime = 0.0f;
			StartUpdate();
		}
	}

	public void OnNotifyTopMsg(tNiceData evt)
	{
		string msg = (string)evt["MSG"];
		if (!string.IsNullOrEmpty(msg))
		    UI.ShowTopMessage(msg);
	}

	// 点击怒气.
	public void OnUseNuQi(object data)
	{
		Logic.tEvent evt = Net.StartEvent("CS_RequestUseNuQi");
		evt.Start();
	}

	public override void Open(object param)
	{
		base.Open(param);

		tNiceData evt = param as tNiceData;
		if( evt != null )
		{
			int startNum = (int)evt["NUM"];
			SetText("num_Label", startNum.ToString());

			UISprite sprite = GetSprite("skill_cd_icon1");
			if( sprite != null )
			{
				// A count of zero or less starts with the item overlay full, so the item button
				// cannot send. The rage overlay always starts full, with "0" shown.
				sprite.fillAmount = startNum <= 0 ? 1.0f : 0.0f;
			}

			sprite = GetSprite("skill_cd_icon2");
			if( sprite != null )
			{
				sprite.fillAmount = 1.0f;
				SetText("num_Label2", "0");
			}
		}
	}

	public override bool Update(float deltaTime)
	{
		bool ret = true;
		
		UISprite sprite = GetSprite("skill_cd_icon1");
		if( sprite != null )
		{
			float perFillAmouont = sprite.fillAmount;
			// Drains half the overlay per second using Time.deltaTime, so a full overlay empties
			// in about 2 seconds. Returns false once the fill reaches 0 or when the sprite is
			// missing.
			perFillAmouont -= Time.deltaTime * 0.5f;
			if( perFillAmouont < 0 )
			{
				perFillAmouont = 0;
				ret = false;
			}
			
			sprite.fillAmount = perFillAmouont;
		}
		else
		{
			ret = false;
		}
		return ret;
	}

	public override bool _OnEvent(Logic.tEvent evt)
	{
		// NOW_NUM comes from the CS_RequestUseItem reply. At zero the drain is stopped and the
		// overlay is pinned full.
		int nowNum = (int)evt["NOW_NUM"];
		SetText("num_Label", nowNum.ToString());

		if( nowNum <= 0 )
		{
			StopUpdate();
			
			UISprite sprite = GetSprite("skill_cd_icon1");
			if( sprite != null )
			{
				sprite.fillAmount = 1.0f;
			}
		}
		return false;
	}
}

class CS_RequestUseItem : tNetEvent
{
	public override void _OnResp(tEvent respEvent)
	{
		tWindow window = UI.GetWindow("WorldBattleItemWindow");
		if( window != null )
		{
			// The window is updated before the player's HP is set from NOW_HP.
			window.OnEvent(ref respEvent);
		}

		int nowHp = (int)respEvent["NOW_HP"];
		Character.Self.SetHp(nowHp);

		string addHpInfo = (string)respEvent["ADD_HP_INFO"];
		if( !string.IsNullOrEmpty(addHpInfo) )
		{
			UI.ShowTopMessage(addHpInfo);
		}
	}
}

class CS_RequestUseNuQi : tNetEvent
{
	public override void _OnResp(tEvent respEvent)
	{
		bool res = (bool)respEvent["RESULT"];
		if( res )
		{
			tWindow window = UI.GetWindow("WorldBattleItemWindow");
			if( window != null )
			{
				UISprite sprite = window.GetSprite("skill_cd_icon2");
				if( sprite != null )
				{
					sprite.fillAmount = 1.0f;
					window.SetText("num_Label2", "0");
				}
			}

			UI.ShowTopMessage(GameCommon.Translate("成功使用蛮荒之力"));
		}
	}
}
