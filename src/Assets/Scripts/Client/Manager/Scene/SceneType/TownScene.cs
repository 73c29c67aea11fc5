/*
 * Runs the town hub scene. Moving objects are switched to straight-line town movement, and each
 * move is checked against a grid of blocked cells loaded from a map-path data file. On entry it
 * opens the town UI, runs the configured client script and requests the task lists. InitData must
 * run before InitUI, which shows the thread code InitData stored. PlayBackGroundMusic starts a
 * TM_BgSoundEvent that alternates between a random configured track and a random silent gap, and
 * Close finishes that event and clears the shared follower list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;

public class TownScene : GameScene
{
    public int mLogicThreadID;
	/// <summary>
	/// Static, so every town scene instance shares it; Close empties it when a scene ends.
	/// </summary>
	public static List<ActiveObject> mFollowerList = new List<ActiveObject>();
    public TownScene()
    {
    }
    
    public override bool ApplyClickEvent()
    {
        return true;
    }
    public override bool AllowUpDown()
    {
        return true;
    }
    public override bool AllowState(ActionState state)
    {
        // Every action state except jumping is allowed in town.
        return state != ActionState.eJump;
    }
    public override void Close()
    {
        base.Close();
		TownScene.mFollowerList.Clear();
        if (mBgSoundEvent != null)
        {
            mBgSoundEvent.Finish();
        }
    }
    public override void ActiveEnterScene(ActiveObject obj)
    {
        // Objects that arrive with path-following movement get town 2D movement instead, and their
        // walk ground is cleared; this matches GetTargetPosByLength, which ignores the line path
        // here.
        if (obj.mMoveComponent != null && obj.mMoveComponent is PathMoveComponent)
        {
            obj.mMoveComponent = new Move2DComponent_Town();
        }
        obj.mWalkGround = null;
    }
    public override bool ModifyGroundHeight(Vector3 pos, Collider2D currentColl, out Vector3 resultPos, out Collider2D resultColl)
    {
        // Town applies no ground-height correction: the position passes through unchanged, and
        // false reports that nothing was adjusted.
        resultPos = pos;
        resultColl = null;
        return false;
    }
    public override LinePath GetTargetPosByLength(LinePath line, Vector2 nowPos, Vector2 dir, float len, out Vector2 targetPos)
    {
        // Moves in a straight line and ignores the line path. The absolute length keeps the step
        // along dir: from (0,0) with dir (3,4) and len -10, the target is (6,8).
        dir.Normalize();
        targetPos = nowPos + dir * Mathf.Abs(len);
        return null;
    }
    public override AudioSource PlayBackGroundMusic()
    {
        // Kept so Close can finish the looping music; the returned AudioSource is null because the
        // event does the playing.
        mBgSoundEvent = EventCenter.Start("TM_BgSoundEvent");
        mBgSoundEvent.DoEvent();
        return null;
    }
    public override void InitUI()
    {
        CommonBattleWindow.mbOpenAllSkill = false;
        UI.CloseWindow("GoDirWindow", true);
        UI.RunActive("LoadingWindow", "ClientReady", true);

		// A window index left in the character data sends the player to that window instead of
		// MainWindow; it is reset to eNone below, so it applies to this entry only.
		if( CharacterGameData.Self.meTownSceneGotoWindowIndex != eGotoWindowIndex.eNone )
		{
			UICommon.GotoWindow((int)CharacterGameData.Self.meTownSceneGotoWindowIndex);
		}
		else
		{
        	UI.OpenWindow("MainWindow");
		}
		
		CharacterGameData.Self.meTownSceneGotoWindowIndex = eGotoWindowIndex.eNone;

        // The channel label shows the translated label text followed by the thread code that
        // InitData read from THREAD_CODE.
        tWindow main = UI.GetWindow("MainWindow");
        if (main != null)
            main.SetText("logic_thread_id", GameCommon.Translate("频道") + mLogicThreadID.ToString());

        // Runs the event named in the scene config's CLIENT_SCRIPT column, if one starts.
        Logic.tEvent evt = EventCenter.Start((string)mConfig["CLIENT_SCRIPT"]);
        if (evt != null)
            evt.DoEvent();
		
		// Flags activity data to be fetched again from the server.
		CharacterGameData.Self.mActivityData.mIsNeeReGetFromServer = true;

        AutoFollowLeader();

		AdjustAutoDoTask.ResetAutoDoTaskFlag();
        // 请求已接任务列表
        RequestAcceptedTask();

        BattleGuide.NeedGuideNotify = false;

        // Movement and input are unlocked last, after the windows, the script and the task
        // requests have started.
        UI.UnlockCharMovement(false);
        UI.UnBlockCharInput(false);
    }
    
    public override void InitData(tNiceData data)
    {
        mLogicThreadID = data["THREAD_CODE"];
        PVPWindow.msPvpRefreshRanking = data["SEASON_REFRESH_RANKING"];
    }

    /// <summary>
    /// 请求已接任务和未接任务
    /// </summary>
    private void RequestAcceptedTask()
    {
        // Marks the next task window opening as the first one, then sends both the accepted-task
        // and the acceptable-task requests.
        TaskTroopWindow.msIsFirstOpen = true;
        tEvent evt = Net.StartEvent("CS_RequestTaskTable");
        evt.Start();

        tEvent evt1 = Net.StartEvent("CS_RequestCanAcceptTaskTable");
        evt1.Start();
    }

    public override void UpdateUIOnCharPublicChanged()
    {
		// All refreshes share one try block, so an exception in one window skips the windows after
		// it and is logged instead of reaching the caller. Each window is refreshed only if it
		// exists and is open.
		try
		{
	        RoleSkillWindow roleSkillWindow = UI.GetWindow("RoleSkillWindow") as RoleSkillWindow;
	        if (roleSkillWindow != null && roleSkillWindow.IsOpen())
	        {
	            roleSkillWindow.UpdateUI(true);
	        }

	        TalentWindow roleTalentWindow = UI.GetWindow("TalentWindow") as TalentWindow;
	        if (roleTalentWindow != null && roleTalentWindow.IsOpen())
	        {
	            roleTalentWindow.UpgradeSuccessRefreshUI();
	        }

	        RoleEquipWindow roleEquipWindow = UI.GetWindow("RoleEquipWindow") as RoleEquipWindow;
	        if (roleEquipWindow != null && roleEquipWindow.IsOpen())
	        {
	            roleEquipWindow.SetDynamicLabels();
	        }

	        RolePropertyWindow rolePropertyWindow = UI.GetWindow("RolePropertyWindow") as RolePropertyWindow;
	        if (rolePropertyWindow != null && rolePropertyWindow.IsOpen())
	        {
	            rolePropertyWindow.Refresh(null);
	        }

	        MainWindow main = UI.GetWindow("MainWindow") as MainWindow;
	        if (main != null && main.IsOpen())
	        {
	            main.SetNoTroopInfo();
	            main.RefreshRoleWealth();
	        }

	        FriendChatWindow friendChatWindow = UI.GetWindow("FriendChatWindow") as FriendChatWindow;
	        if (friendChatWindow != null && friendChatWindow.IsOpen())
	        {
	            friendChatWindow.UpdateDataAndUI();
	        }
		}
		catch (Exception ex)
		{
			EditorLOG.logError ("========================================================================");
			EditorLOG.logError ("Exception catched when updating UI: " + ex.Message);
			EditorLOG.logError ("         stack trascce: " + ex.StackTrace);

			//	The full stack trace
			EditorLOG.logError (ex.StackTrace);
			EditorLOG.logError ("=========================================================================");
		}
    }

    public override void Settlement(Logic.tEvent evt)
    {
        base.Settlement(evt);
    }

    void AutoFollowLeader()
    {
    }

    public override void InitWalkPath()
    {
        // Tries MAP_PATH as a .bytes resource in the data pack first, then through
        // GameCommon.LoadData. A parse failure falls through and logs both the block-data error
        // and the open-file error.
        string sName = "MapPath/" + (string)mConfig["MAP_PATH"];
        DataBuffer buf = Core.ResourceManager.LoadResourceFromPack(sName + ".bytes");
        if (buf != null)
        {
            LOG.log("==== Load town path succeed from data pack >" + sName);
        }
        else
        {
            buf = GameCommon.LoadData(sName, LOAD_MODE.BYTES_TRY_RES);
        }

        if (buf != null)
        {
            // Rewinds the buffer so BlockData reads from the start.
            buf.seek(0);
            if (mBlockData.Load(ref buf))
                return;

            LOG.logError("Load block data fail >" + sName);
        }

        LOG.logError("Fail open map data file >" + sName);
    }

    public override bool ModifyPosition(ActiveObject obj, Vector3 pos)
    {
        // Positions are shifted by these offsets, then integer-divided into grid cells; with a
        // grid size of 50, x = 100 maps to column (100 + 3000) / 50 = 62.
        int offsetX = 3000;
        int offsetY = 500;
        int gridX = ((int)pos.x + offsetX) / CommonParam.GroundGirdSize;
        int gridY = ((int)pos.y + offsetY) / CommonParam.GroundGirdSize;
        if (!mBlockData.IsBlock(gridX, gridY))
        {
            obj.SetPosition(pos);
            obj.OnPositionChanged();
            return true;
        }
        // Signed length of the whole step, negative when moving down: from (0,0) to (3,-4) it is
        // -5. The vertical-only fallback uses it.
        Vector3 v = pos - obj.GetPosition();
        float l = v.magnitude;
        if (v.y < 0)
            l = -l;

        // Second try: keep the old y and slide along x only.
        pos.y = obj.GetPosition().y;
        gridY = ((int)pos.y + offsetY) / CommonParam.GroundGirdSize;
        if (!mBlockData.IsBlock(gridX, gridY))
        {
            obj.SetPosition(pos);
            obj.OnPositionChanged();
            return true;
        }

        // Third try: keep the old x and move vertically by the full step length, so (0,0) toward
        // (3,-4) tries (0,-5).
        pos.x = obj.GetPosition().x;
        pos.y = obj.GetPosition().y + l;
        gridX = ((int)pos.x + offsetX) / CommonParam.GroundGirdSize;
        gridY = ((int)pos.y + offsetY) / CommonParam.GroundGirdSize;
        if (!mBlockData.IsBlock(gridX, gridY))
        {
            obj.SetPosition(pos);
            obj.OnPositionChanged();
            return true;
        }
        
        // If all three tries are blocked, the object stays where it was and true is still
        // returned.
        return true;
    }
    public BlockData GetBlockData()
    {
        return mBlockData;
    }
    public void InitHangUpEffect()
    {
        if (mSceneObject == null)
            return;

        // The fixed name lets FindObject reuse an existing effect, so repeated calls create only
        // one; DestoryHangUpEffect and OnClickHangUpEffect find it by the same name.
        string name = "hang_up_effect";
        GameObject hangUpEffect = GameCommon.FindObject(mSceneObject, name);
        if (hangUpEffect == null)
        {
            string path = "Scene/SceneEffect/zhucheng/hang_up_effect";
            hangUpEffect = GameCommon.CreateObject(path, mSceneObject);
            if (hangUpEffect != null)
            {
                hangUpEffect.name = name;
                hangUpEffect.transform.localPosition = new Vector3(-580, -116, 0);
            }
        }
    }
    public void DestoryHangUpEffect()
    {
        GameObject hangUpEffect = GameCommon.FindObject(mSceneObject, "hang_up_effect");
        if (hangUpEffect != null)
        {
            NGUITools.Destroy(hangUpEffect);
        }
    }
    public void OnClickHangUpEffect(Vector3 mousePos)
    {
        tWindow hangUpWnd = UI.GetWindow("TownHangUpWindow");
        // Clicks on the effect count only while TownHangUpWindow is open.
        if(hangUpWnd == null || !hangUpWnd.IsOpen())
        {
            return;
        }

        string name = "hang_up_effect";
        GameObject hangUpEffect = GameCommon.FindObject(mSceneObject, name);
        if (hangUpEffect == null)
            return;

        BoxCollider2D box = GameCommon.GetComponentTryChild<BoxCollider2D>(hangUpEffect);
        if (box != null)
        {
            // The collider's bounds are in world space, so mousePos must already be in world
            // coordinates.
            if (box.bounds.Contains(mousePos))
            {
                TownHangUpWindow townHangUpWnd = hangUpWnd as TownHangUpWindow;
                if(townHangUpWnd != null)
                {
                    townHangUpWnd.OnclickTownHangUpEffect();
                }
            }
        }
    }
	
	#region BackGround Music
	/// <summary>
	/// Set by PlayBackGroundMusic and finished by Close.
	/// </summary>
	private tEvent mBgSoundEvent;
	#endregion
	
	#region 判定有效移动
	/// <summary>
	/// Grid of blocked cells filled by InitWalkPath and tested by ModifyPosition; GetBlockData
	/// returns this same instance.
	/// </summary>
	private BlockData mBlockData = new BlockData();
	#endregion
};

/// <summary>
/// Loops the town music: each track is followed by a random silent gap, then another random track.
/// </summary>
public class TM_BgSoundEvent : CEvent
{
    int[] mMusicList;
    int mSpaceTimeMax = 1;
    int mSpaceTimeMin;
    bool mbPlaying;
    public override bool _DoEvent()
    {
        // Reads up to three track IDs and uses only the positive ones; non-positive wait bounds
        // fall back to 2 and 4.
        int music1 = (int)DataCenter.mGlobalConfig.GetData("TOWN_MUSIC_1", "VALUE");
        int music2 = (int)DataCenter.mGlobalConfig.GetData("TOWN_MUSIC_2", "VALUE");
        int music3 = (int)DataCenter.mGlobalConfig.GetData("TOWN_MUSIC_3", "VALUE");
        mSpaceTimeMin = (int)DataCenter.mGlobalConfig.GetData("TOWN_MUSIC_WAIT_MIN", "VALUE");
        mSpaceTimeMax = (int)DataCenter.mGlobalConfig.GetData("TOWN_MUSIC_WAIT_MAX", "VALUE");

        if (mSpaceTimeMin <= 0) mSpaceTimeMin = 2;
        if (mSpaceTimeMax <= 0) mSpaceTimeMax = 4;

        int wait = 0;
        if (music1 > 0) wait++;
        if (music2 > 0) wait++;
        if (music3 > 0) wait++;

        // With no positive track ID, the event logs an error and returns false without scheduling
        // anything.
        if (wait <= 0)
        {
            LOG.logError("GlobalConfig.csv未配置广场背景音乐 >TOWN_MUSIC_1, TOWN_MUSIC_2, TOWN_MUSIC_3");
            return false;
        }

        // Counts first, then fills a compact array: IDs 0, 12, 7 give [12, 7].
        mMusicList = new int[wait];
        wait = 0;
        if (music1 > 0) mMusicList[wait++] = music1;
        if (music2 > 0) mMusicList[wait++] = music2;
        if (music3 > 0) mMusicList[wait++] = music3;

        _PlayOnce();
        return true;
    }
    void _PlayOnce()
    {
        // With int arguments, Random.Range excludes the upper bound, so every index in the list
        // can be picked.
        int r = UnityEngine.Random.Range(0, mMusicList.Length);
        int soundID = mMusicList[r];
        AudioSource source = Sound.PlayBackGroundMusic(soundID, false);
        if (source != null)
        {
            mbPlaying = true;
            // mbPlaying marks that the timer now covers the clip, so the next _OnTimeOver starts a
            // gap; if no source came back, the gap starts at once.
            WaitTime(source.clip.length);
        }
        else
        {
            WaitFree();
        }
    }
    void WaitFree()
    {
        mbPlaying = false;
        // The +1 makes the maximum reachable: bounds 2 and 4 give 2, 3 or 4.
        int wait = UnityEngine.Random.Range(mSpaceTimeMin, mSpaceTimeMax + 1);
        WaitTime(wait);
    }
    public override void _OnTimeOver()
    {
        // Each timeout flips the phase: the end of a track starts a gap, and the end of a gap
        // plays a new track.
        if (mbPlaying)
        {
            WaitFree();
        }
        else
        {
            _PlayOnce();
        }
    }
};
