/*
 * NPC placed in the scene. On Start it loads its config, schedules its overhead info panel, fills
 * three weighted sound tables, and starts an idle AI node. World bosses get an HP-bar panel
 * instead, plus scheduled damage-list requests and a CheckWorldBossAwary check. Press input scales
 * the model, and a click plays a sound and an effect, then starts the configured click event with
 * per-event parameters and checks. Visibility changes toggle the panel and reschedule its refresh.
 * Activity NPCs count down a survival time and can destroy themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class NpcObject : ActiveObject
{
	public int mNpcID;
	public bool mHaveAcceptTask;
	public bool mHaveDoTask;
	public int mModelIndex;

	public int mActivityRealmID;
	public bool mbActivityNpc;
	public bool mIsAutoDestroy;

	public GameObject mTopInfo;
	public string mClickEvent = string.Empty;
	public string mTitleSprite = string.Empty;
	public string mTitleAtlas = "NpcTitleAtlas";
	/// <summary>
	/// Extra lift above the renderer's top edge when placing the normal panel.
	/// </summary>
	Vector3 mTopInfoOffset = new Vector3(0, 20, 0);
	/// <summary>
	/// Prefab path for the normal overhead panel; world bosses use the path below.
	/// </summary>
	public string mNpcTopInfoUIPath = string.Format("{0}npc_info_", CommonParam.strUIPrefabsPath);
	public string mWorldBossNpcUIPath = string.Format("{0}npc_info_world_", CommonParam.strUIPrefabsPath);
	public string mFirstTalk = string.Empty;
	public string mPortraitSprite = string.Empty;
	public string mPortraitAtlas = string.Empty;
	/// <summary>
	/// Model x scale captured at model init, used as the base for press feedback.
	/// </summary>
	private float mOldScale = 1.0f;

	public int mNpcDBID;
	public int mTreasureMapConfigIndex;
	public int mNpcConfigIndex;
	public int mType;
	public int mActivityID;
	/// <summary>
	/// Remaining time for activity NPCs; Update subtracts frame time and may destroy the NPC once
	/// it reaches zero.
	/// </summary>
	public float mSurvivalTime;

	public int mCurHp;

	/// <summary>
	/// Last visibility passed to SetRangeVisible; ShowNpcTopInfo does nothing while it is false.
	/// </summary>
	private bool mbViewed = false;
	public DataTable.DataRecord mNpcConfig;
	/// <summary>
	/// Weighted sound tables, each filled with five entries by InitSoundArr when the config record
	/// exists.
	/// </summary>
	public List<SoundRate> mClickSoundArr;
	public List<SoundRate> mIdle1SoundArr;
	public List<SoundRate> mIdle2SoundArr;
	/// <summary>
	/// Effect from the latest click. It is finished before a new one plays, on destroy, and by
	/// NPC_WindowOnCloseEvent.
	/// </summary>
	public BaseEffect mClickEffect;

	public NpcObject()
		: base()
	{
		SetCamp( 0 );
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if ( mClickEffect != null )
		{
			mClickEffect.Finish();
		}
		UnityEngine.Object.Destroy( mTopInfo );
	}

	public override void OnModelChanged()
	{
		base.OnModelChanged();
		// Passing true includes inactive children. Every disabled 2D box collider on the new model
		// is destroyed, so only enabled ones remain.
		BoxCollider2D[] boxColliderArr = mMainObject.GetComponentsInChildren<BoxCollider2D>( true );
		foreach ( BoxCollider2D box in boxColliderArr )
		{
			if ( !box.enabled )
			{
				UnityEngine.Object.Destroy( box );
			}
		}
	}

	public override void ClearEffect()
	{
		base.ClearEffect();

		mHaveAcceptTask = false;
		mHaveDoTask = false;
	}

	public override void OnInitModelObject()
	{
		base.OnInitModelObject();
		// Captured after the base has set up the model, so OnPress scales relative to the model's
		// own scale.
		mOldScale = mMainObject.transform.localScale.x;
	}

	public override bool SetRangeVisible( bool bv )
	{
		bool bRet = base.SetRangeVisible( bv );
		// Recorded regardless of bRet, so later panel refreshes know the current visibility.
		if( mbViewed != bv )
		{
			mbViewed = bv;
		}

		if( bRet && mTopInfo != null )
		{
			mTopInfo.SetActiveBetter( bv );
		}
		// On becoming visible, if the base reports success, a panel refresh is scheduled after a
		// 0.8 delay: the world-boss HP panel or the normal one.
		if( bRet && bv )
		{
			if(mType == (int)ACTIVITY_TYPE.WORLD_BOSS)
			{
				Logic.EventCenter.WaitAction( this, "UpdateWorldBossHp", null, 0.8f );
			}
			else
			{
				Logic.EventCenter.WaitAction( this, "ShowNpcTopInfo", null, 0.8f );
			}
		}

		return bRet;
	}

	public override void Start()
	{
		// The record here is looked up by mNpcID, while the sound tables use mNpcConfigIndex.
		mNpcConfig = DataCenter.mNpcConfig.GetRecord( mNpcID );

		SetCamp( 0 );
		SetLayer( 0 );
		base.Start();

		base.SetVisible( true );
		
		// World bosses also schedule UpdateRequest with 10.0 and CheckWorldBossAwary with 1.0
		// through WaitUpdate.
		if(mType == (int)ACTIVITY_TYPE.WORLD_BOSS)
		{
			Logic.EventCenter.WaitAction( this, "UpdateWorldBossHp", null, 0.8f );
			Logic.EventCenter.WaitUpdate( this, "UpdateRequest", null, 10.0f );

			Logic.EventCenter.WaitUpdate(this, "CheckWorldBossAwary", null, 1.0f );
		}
		else
		{
			Logic.EventCenter.WaitAction( this, "ShowNpcTopInfo", null, 0.8f );
		}


		// The sound tables must be filled before the idle node starts, since Node_NpcDefault reads
		// the idle tables on each animation finish.
		InitSoundArr();
		ResetIdle();
		
		int npcID = GetID();
		// An NPC whose id is -100 gets the plain default node instead of Node_NpcDefault.
		if( npcID == -100)
		{
			mAINode = StartAINode( "Node_DefaultAINode" );
			mAINode.DoEvent();
		}
		else
		{
			mAINode = StartAINode( "Node_NpcDefault" );
			mAINode.DoEvent();
		}
	}

	void InitSoundArr()
	{
		// The lists are created once and cleared on each call, so a repeated Start does not stack
		// duplicate entries.
		if ( mClickSoundArr == null )
		{
			mClickSoundArr = new List<SoundRate>();
		}
		
		if ( mIdle1SoundArr == null )
		{
			mIdle1SoundArr = new List<SoundRate>();
		}
		
		if ( mIdle2SoundArr == null )
		{
			mIdle2SoundArr = new List<SoundRate>();
		}
		
		mClickSoundArr.Clear();
		mIdle1SoundArr.Clear();
		mIdle2SoundArr.Clear();
		
		DataTable.DataRecord config = DataCenter.mNpcConfig.GetRecord( mNpcConfigIndex );
		if ( config != null )
		{
			// Suffixes 1 to 5 pair a sound config index with its weight, e.g. CLICK_SOUND_3 with
			// CLICK_SOUND_RATE_3.
			for ( int i = 1; i < 6; ++i )
			{
				mClickSoundArr.Add( new SoundRate( (int)config[string.Format( "CLICK_SOUND_{0}", i )], 
				                                  (int)config[string.Format( "CLICK_SOUND_RATE_{0}", i )] ) );
				
				mIdle1SoundArr.Add( new SoundRate( (int)config[string.Format( "IDLE1_SOUND_{0}", i )], 
			                                      (int)config[string.Format( "IDLE1_SOUND_RATE_{0}", i )] ) );
				
				mIdle2SoundArr.Add( new SoundRate( (int)config[string.Format( "IDLE2_SOUND_{0}", i )], 
				                                  (int)config[string.Format( "IDLE2_SOUND_RATE_{0}", i )] ) );
			}
		}
	}
	
	public override void OnPress( bool bPress )
	//-------------------------------------------------------------------------
	{
		if ( mMainObject == null )
		{
			return;
		}
		
		if ( bPress )
		{
			// While pressed, x and y become 1.1 times the captured scale, e.g. 2.0 becomes 2.2.
			mMainObject.transform.localScale = new Vector3( mOldScale * 1.1f, mOldScale * 1.1f );
		}
		else
		{
			mMainObject.transform.localScale = new Vector3( mOldScale, mOldScale, 1.0f );
		}
	}
	
	public override void OnClick()
	//-------------------------------------------------------------------------
	{
		PlayClickSound();

		// Only one click effect lives at a time; the previous one is finished before a new effect
		// is played.
		if ( mClickEffect != null )
		{
			mClickEffect.Finish();
		}

		mClickEffect = PlayEffect( 20020 );

		string EventName = mClickEvent;
		if ( EventName != string.Empty )
		{
			// StartAI creates the event by name. NPC_ID and NPC_CONFIG are set before any branch
			// runs it.
			Logic.tEvent ae = StartAI( EventName );
			if ( ae == null )
			{
				LOG.logError( "npc click event is null >>>" + EventName );
				return;
			}
			ae.set( "NPC_ID", GetID() );
			ae.set( "NPC_CONFIG", mNpcID );
			
			// Each known event name gets extra parameters or a type check before DoEvent; any
			// other name runs as is.
			if ( EventName == "NPC_Common_Event" )
			{
				ae.set( "GUIDE_TASK_NAME", System.String.Empty );
				ae.set( "GUIDE_FUNC_TYPE", (int)EGUIDE_FUNCTION_TYPE.GUIDE_INVALID );
				ae.DoEvent();
			}
			else if ( EventName == "Activity_Realm_Npc_Event" )
			{
				Activity_Realm_Npc_Event iae = ae as Activity_Realm_Npc_Event;
				if ( iae != null )
				{
					iae.mShowGuideEffect = false;
					iae.DoEvent();
				}
				else
				{
					LOG.logError( "No exist npc ai >" + EventName );
				}
			}
			else if ( EventName == "World_Boss_Npc_Event" )
			{
				World_Boss_Npc_Event iae = ae as World_Boss_Npc_Event;
				if ( iae != null )
				{
					iae.mShowGuideEffect = false;
					iae.DoEvent();
				}
				else
				{
					LOG.logError( "No exist npc ai >" + EventName );
				}
			}
			else if ( EventName == "Treasure_Map_Event" )
			{
				// The treasure map needs a troop with this player as leader; otherwise a
				// translated message is shown and the event is not run.
				if ( CharacterGameData.Self.mRoleTroopData.HaveTroop() )
				{
					if ( CharacterGameData.Self.mRoleTroopData.mbIsLeader )
					{
						if ( ae != null )
						{
							ae.set( "SHOW_GUIDE_EFFECT", false );
							ae.DoEvent();
						}
						else
						{
							LOG.logError( "No exist npc ai >" + EventName );
						}
					}
					else
					{
						UI.ShowTopMessage( GameCommon.Translate( "必须是队长" ) );
					}
				}
				else
				{
					UI.ShowTopMessage( GameCommon.Translate( "必须有队伍" ) );
				}
			}
			else
			{
				ae.DoEvent();
			}
		}
	}

	void PlayClickSound()
	{
		int rand = UICommon.GenerateRandomNum( 0, 100 );
		int sum = 0;
		int soundIndex = 0;

		// Same cumulative-weight pick as the idle sounds. With weights 0 and 40, a roll of 10
		// skips the first entry (10 < 0 fails) and takes the second. No match plays index 0.
		foreach ( SoundRate e in mClickSoundArr )
		{
			if ( rand < sum + e.mSoundRate )
			{
				soundIndex = e.mSoundCfgIndex;
				break;
			}
			sum += e.mSoundRate;
		}
		
		Sound.PlayAudioOnModel( this, soundIndex );
	}

	public void ShowNpcTopInfo( object param )
	{
		// Skipped while out of view, before the model exists, or when the renderer or panel root
		// is missing.
		if( !mbViewed || mMainObject == null )
		{
			return;
		}
		MeshRenderer mr = GameCommon.FindMeshRenderer( mMainObject );
		if ( mr == null )
		{
			return;
		}
		GameObject parentGo = GetTopHeadParent();
		if ( parentGo == null )
		{
			return;
		}
		// The panel is created once and reused; later calls only reposition and restyle it.
		if ( mTopInfo == null )
		{
			mTopInfo = GameCommon.CreateObject( mNpcTopInfoUIPath );
			mTopInfo.transform.parent = parentGo.transform;
			mTopInfo.name = string.Format( "npc_info_{0}", GetID() );
		}
		Vector3 now_pos = GetPosition();
		// Placed at the renderer's top edge in y, with the NPC's x and z, then lifted by
		// mTopInfoOffset (20 in y).
		Vector3 top_info_pos = new Vector3( now_pos.x, mr.bounds.max.y, now_pos.z );
		mTopInfo.transform.localPosition = top_info_pos + mTopInfoOffset;

		GameCommon.SetUIText( mTopInfo, "npc_name", mName );
		string task_flag_sprite = string.Empty;
		// mHaveDoTask wins over mHaveAcceptTask. A task marker hides the title, and without a
		// marker the title shows only if mTitleSprite is set.
		if( mHaveDoTask )
		{
			task_flag_sprite = "wenhao";
		}
		else if( mHaveAcceptTask )
		{
			task_flag_sprite = "gantanhao";
		}
		bool task_flag_visible = !string.IsNullOrEmpty( task_flag_sprite );
		GameObject task_flag = GameCommon.FindObject( mTopInfo, "npc_task" );
		task_flag.SetActiveBetter( task_flag_visible );
		if( task_flag_visible )
		{
			GameCommon.SetSprite( task_flag, "NpcTaskAtlas", task_flag_sprite );
		}
		GameObject title_object = GameCommon.FindObject( mTopInfo, "npc_title" );
		title_object.SetActiveBetter( !task_flag_visible );
		if( !task_flag_visible )
		{
			if( string.IsNullOrEmpty( mTitleSprite ) )
			{
				title_object.SetActiveBetter( false );
			}
			else
			{
				GameCommon.SetSprite( title_object, mTitleAtlas, mTitleSprite );
			}
		}
	}

	public bool UpdateRequest(object param)
	{
		if ( mMainObject == null )
		{
			return false;
		}

		// Returns false before the model exists, true once the request is sent. The response
		// updates HP, max HP and level only while the current scene is a TownScene, then refreshes
		// the bar and checks for death.
		CS_RequestDamageList req = Net.Start( "CS_RequestDamageList" ) as CS_RequestDamageList;
		
		req.Start( (resp) => 
			{
				ERROR_CODE code = (ERROR_CODE)(int)resp.get( "RESULT" );
				if (code == ERROR_CODE.ERROR_NONE)
				{
					if(GameScene.Self is TownScene)
					{
						mCurHp = (int)resp["HP"];
						mMaxHp = (int)resp["MAX_HP"];
						mLevel = (int)resp["LEVEL"];

						UpdateWorldBossHp(null); //世界boss血量更新
						WorldBossDead();  //世界boss死亡提示
					}
				}
				else
				{
					UI.ShowTopMessage(code);
				}
			} , null );
		
		return true;
	}

	// 世界boss死亡提示
	public void WorldBossDead()
	{
		// Acts only when HP is 0 or below, and tells the boss window only if it is open.
		if(mCurHp > 0) return;		
		LuaWindow wnd = UI.GetWindow( "WorldBossNpcWindow" ) as LuaWindow;
		if ( wnd != null )
		{
			if ( wnd.IsOpen() )
			{
				wnd.RunLuaFun( "BossDead", null );
			}
		}
		else
		{
			LOG.logError( "error : can not find lua window 'WorldBossNpcWindow'" );
		}
	}

	public void WorldBossAwary(bool bAway)
	{
		if(bAway)
		{
			// When away, the main window's prompt flag is reset and the open boss window is told;
			// a false argument does nothing.
			MainWindow.msbHadWorldBossPrompt = false;
			LuaWindow wnd = UI.GetWindow( "WorldBossNpcWindow" ) as LuaWindow;
			if ( wnd != null )
			{
				if ( wnd.IsOpen() )
				{
					wnd.RunLuaFun( "BossAway", null );
				}
			}
			else
			{
				LOG.logError( "error : can not find lua window 'WorldBossNpcWindow'" );
			}
		}
	}
	
	public bool CheckWorldBossAwary(object param)
	{
		// The start time written by the check is not used; the away flag is both passed on and
		// returned as this scheduled callback's result.
		long mStartTime = 0;	
		bool bAway = UICommon.IsWorldBossAwary(ref mStartTime);
		WorldBossAwary( bAway );
		return bAway;
	}

	public void UpdateWorldBossHp( object param )
	{
		if ( mMainObject == null )
		{
			return;
		}
		MeshRenderer mr = GameCommon.FindMeshRenderer( mMainObject );
		if ( mr == null )
		{
			return;
		}

		GameObject parentGo = GetTopHeadParent();
		if ( parentGo == null )
		{
			return;
		}
		if ( mTopInfo == null )
		{
			mTopInfo = GameCommon.CreateObject( mWorldBossNpcUIPath );
			mTopInfo.transform.parent = parentGo.transform;
			mTopInfo.name = string.Format( "npc_info_world_{0}", GetID() );
		}

		// The offset comes from the monster config row at mModelIndex, not from renderer bounds as
		// in the normal panel.
		float x = (float)DataCenter.mMonsterConfigTable.GetData( mModelIndex, "X_AXIS" );
		float y = (float)DataCenter.mMonsterConfigTable.GetData( mModelIndex, "Y_AXIS" );
		Vector3 offset = new Vector3( x, y, 0 );

		Vector3 now_pos = GetPosition();
		mTopInfo.transform.localPosition = now_pos + offset;

		GameCommon.SetUIText( mTopInfo, "npc_name", mName );
		GameCommon.SetUIText( mTopInfo, "npc_level", string.Format( "Lv.{0}", mLevel ) );
		
		UISlider slider = GameCommon.FindComponent<UISlider>( mTopInfo, "slider" );
		if ( slider != null )
		{
			// The HP fraction picks the bar sprite: above 0.30, above 0.10, or otherwise the last
			// one. For example, 250 / 1000 = 0.25 gives shijieboss1_5.
			float value = (float)mCurHp / (float)mMaxHp;
			
			slider.value = value;
			
			string sprteName = string.Empty;
			if( value > 0.30 )
			{
				sprteName = "shijieboss1_4";
			}
			else if( value > 0.10)
			{
				sprteName = "shijieboss1_5";
			}
			else
			{
				sprteName = "shijieboss1_6";
			}
			
			GameCommon.SetUISprite( mTopInfo, "fore_ground", sprteName );
		}
	}

	GameObject GetTopHeadParent()
	{
		// Shared overhead container, found by name or created once under the root node with an
		// identity transform and a UIPanel at sorting order 3000. Returns null when there is no
		// root node.
		GameObject panel = GameObject.Find( "npc_info_panel" );
		if ( panel == null )
		{
			GameObject root = MainStart.mRootNode;
			if ( root == null )
			{
				return null;
			}
			panel = new GameObject( "npc_info_panel" );
			panel.transform.parent = root.transform;
			panel.transform.localPosition = Vector3.zero;
			panel.transform.localScale = Vector3.one;
			panel.transform.localRotation = Quaternion.identity;
			panel.layer = 0;

			UIPanel com = panel.AddComponent<UIPanel>();
			com.sortingOrder = 3000;
		}
		return panel;
	}

	public override void Update( float onceTime )
	//-------------------------------------------------------------------------
	{
		base.Update( onceTime );
		
		// Only activity NPCs count down survival time.
		if ( !mbActivityNpc )
		{
			return;
		}

		// Destroyed once time is up and auto-destroy is set. For example, 0.5 with frames of 0.3
		// goes to 0.2, then -0.1, and the following Update destroys the NPC. The mNeedDestroy
		// check below then stops the countdown.
		if ( mSurvivalTime <= 0 && mIsAutoDestroy )
		{
			Destroy();
			OnDestroy();
		}


		if ( mNeedDestroy )
		{
			return;
		}

		mSurvivalTime -= onceTime;
	}
}
