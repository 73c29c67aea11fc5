/*
 * Lets the player or the server pick one of seven music tracks, read once from the Chopin music
 * config into a shared static list. Pressing start sends a view update request. When the server's
 * view data arrives, OnServerViewNotify starts a roll animation that Update advances one entry at
 * a time, slowing as it goes, until it stops on MUSIC_ID. The window then closes after a short
 * wait, and OnClose hands the chosen track to MusicNotifyWindow and the stage scene.
 */
using Logic;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One track slot: config text and audio id, plus flags and the two row views that SelectMusic
/// switches between.
/// </summary>
public class MusicSelectionEntry
{
    public string mName;
    public string mDesc;
    public string mOddDesc;
    public int mResName;
    public int mId;
    public bool mIsSelected = false;
    public bool mIsHaveData = false;
    public GameObject mSelectedInfoGObj;
    public GameObject mCommonInfoGObj;
}

public class MusicSelectionWindow : tWindow
{
    public SceneOperateView mSceneViewOperate;
    public int mNowSelection = 1;
    /// <summary>
    /// Shared by every window instance and built once by GetMusicInfo; it holds seven entries, one
    /// for each config id from 1 to 7.
    /// </summary>
    public static List<MusicSelectionEntry> msMusicSelectionEntries = null;
    private const int MAX_MUSIC_COUNT = 7;
    private bool mSelectionAnimateStarted = false;
    private int mExpectedSelection;
    /// <summary>
    /// Minimum number of steps the roll takes before it may stop on the expected entry.
    /// </summary>
    private const int MIN_SELECTION_ROLL_COUNT = 14;
    private bool mIsAutoCloseOnSelection = false;
    private const float SELECTION_ANIM_RATE = 0.01f;
    private float mSelectionAnimateRate = 0.01f;
    /// <summary>
    /// Amount added to the delay between roll steps after each step; SELECTION_ANIM_RATE is the
    /// first delay in seconds.
    /// </summary>
    private const float SELECTION_ANIM_ACC_RATE = 0.005f;
    private float mSelectionAnimateAccRate = 0.005f;
    private float mLastAnimateTime;
    private int mAnimateRollCount;

    public override void Init()
    {
        base.Init();
        Logic.EventCenter.StaticRegister("Button_chopin_music_start_button", new WindowEventFactory(this, "BtnStart"));
    }

    /// <summary>
    /// The count is seven once the list exists, including entries whose config record is missing.
    /// </summary>
    public static int GetRealMusicCount()
    {
        if (msMusicSelectionEntries == null)
        {
            GetMusicInfo(1);
        }
        return msMusicSelectionEntries.Count;
    }

    /// <summary>
    /// On the first call, builds the list from config ids 1 to 7. Entries without a record keep
    /// empty text and mIsHaveData false. The index is 1-based: 1 returns the first entry, while 0
    /// or 8 return null.
    /// </summary>
    public static MusicSelectionEntry GetMusicInfo(int musicIndex)
    {
        if (msMusicSelectionEntries == null)
        {
            msMusicSelectionEntries = new List<MusicSelectionEntry>();
            for (int i = 0; i < 7; i++)
            {
                MusicSelectionEntry entry = new MusicSelectionEntry {
                    mId = i + 1,
                    mIsSelected = false,
                    mIsHaveData = false,
                    mName = string.Empty,
                    mDesc = string.Empty,
                    mOddDesc = string.Empty,
                    mResName = 0
                };
                msMusicSelectionEntries.Add(entry);
                DataTable.DataRecord record = DataCenter.mChopinMusicsConfig.GetRecord(i + 1);
                if (record != null)
                {
                    entry.mName = (string) record["TITLE"];
                    entry.mDesc = (string) record["BUFF_DESC"];
                    entry.mOddDesc = (string) record["ODD_DESC"];
                    entry.mResName = (int) record["AUDIO_RESOURCE"];
                    entry.mIsHaveData = true;
                }
            }
        }
        if ((musicIndex > 0) && (musicIndex <= 7))
        {
            return msMusicSelectionEntries[musicIndex - 1];
        }
        return null;
    }

    /// <summary>
    /// Pairs grid child i with entry i+1, so the grid needs at least seven children. Visibility
    /// comes from mIsSelected, which stays in the static list between openings.
    /// </summary>
    private void BindMusicEntryViews()
    {
        UIGrid component = this.GetComponent<UIGrid>("chopin_music_entries");
        if (component != null)
        {
            List<Transform> childList = component.GetChildList();
            int realMusicCount = GetRealMusicCount();
            for (int i = 0; i < realMusicCount; i++)
            {
                MusicSelectionEntry musicSelection = GetMusicInfo(i + 1);
                GameObject gameObject = childList[i].gameObject;
                musicSelection.mSelectedInfoGObj = GameCommon.FindObject(gameObject, "select_info");
                musicSelection.mCommonInfoGObj = GameCommon.FindObject(gameObject, "common_info");
                GameCommon.SetUIText(musicSelection.mSelectedInfoGObj, "name", musicSelection.mName);
                GameCommon.SetUIText(musicSelection.mCommonInfoGObj, "name", musicSelection.mName);
                if (musicSelection.mIsSelected)
                {
                    GameCommon.SetUIVisiable(musicSelection.mSelectedInfoGObj, true, new string[0]);
                    GameCommon.SetUIVisiable(musicSelection.mCommonInfoGObj, false, new string[0]);
                }
                else
                {
                    GameCommon.SetUIVisiable(musicSelection.mSelectedInfoGObj, false, new string[0]);
                    GameCommon.SetUIVisiable(musicSelection.mCommonInfoGObj, true, new string[0]);
                }
            }
        }
    }

    public override void OnOpen()
    {
        SetFinished(false);
        this.mIsAutoCloseOnSelection = false;
        base.OnOpen();
        ButtonHelper component = this.GetComponent<ButtonHelper>("chopin_music_start_button");
        if (component)
        {
            component.Enable(true);
        }
        this.BindMusicEntryViews();
        // Selects entry 1 and, because mNowSelection keeps its value, deselects any entry left
        // selected by an earlier opening.
        this.SelectMusic(1);
    }

    /// <summary>
    /// Resets the step count and delay to their start values, then turns on per-frame Update calls.
    /// </summary>
    private void SelectExpectionMusic(int expection)
    {
        this.mExpectedSelection = expection;
        this.mIsAutoCloseOnSelection = true;
        this.mAnimateRollCount = 0;
        this.mSelectionAnimateStarted = true;
        this.mSelectionAnimateRate = 0.01f;
        this.mSelectionAnimateAccRate = 0.005f;
        StartUpdate();
    }

    public override bool Update(float secondTime)
    {
        if (!IsOpen())
        {
            return false;
        }
        if (this.mSelectionAnimateStarted)
        {
            // Stepping continues until at least 14 steps have run and the current entry equals the
            // expected one.
            if ((this.mNowSelection != this.mExpectedSelection) || (this.mAnimateRollCount < 14))
            {
                if ((Time.time - this.mLastAnimateTime) > this.mSelectionAnimateRate)
                {
                    // The delay grows before each step. The first step needs more than 0.01 s, the
                    // next more than 0.015 s, and after 14 steps the delay is 0.08 s, so the roll
                    // slows down.
                    this.mSelectionAnimateRate += this.mSelectionAnimateAccRate;
                    this.SelectNextMusic();
                    this.mLastAnimateTime = Time.time;
                    this.mAnimateRollCount++;
                }
            }
            else
            {
                this.mSelectionAnimateStarted = false;
                this.SelectMusic(this.mExpectedSelection);
                if (this.mIsAutoCloseOnSelection)
                {
                    // The wait leads to _OnTimeOver, which closes the window.
                    WaitTime(0.5f);
                }
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// With a valid selection, passes the entry's name, description and audio id to
    /// MusicNotifyWindow. It also stores the index on the scene and calls ShowExpHint before
    /// Finish.
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();
        if ((this.mNowSelection > 0) && (this.mNowSelection <= GetRealMusicCount()))
        {
            MusicSelectionEntry musicSelection = GetMusicInfo(this.mNowSelection);
            MusicNotifyWindow window = UI.GetWindow("MusicNotifyWindow") as MusicNotifyWindow;
            if (window != null)
            {
                window.mMusicName = musicSelection.mName;
                window.mMusicDesc = musicSelection.mDesc;
                window.mBgMusicResourceName = musicSelection.mResName;
                window.Open(null);
            }
            ChopinStageScene scene = GameScene.Self as ChopinStageScene;
            if (scene != null)
            {
                scene.mNowMusicIndex = this.mNowSelection;
                scene.ShowExpHint();
            }
        }
        Finish();
    }

    /// <summary>
    /// An index outside 1 to 7 changes nothing. When the index differs from mNowSelection, the old
    /// entry is deselected and mNowSelection is updated. Views still null before
    /// BindMusicEntryViews leave only the flags changed.
    /// </summary>
    public void SelectMusic(int selection)
    {
        MusicSelectionEntry musicSelection = GetMusicInfo(selection);
        if (musicSelection != null)
        {
            musicSelection.mIsSelected = true;
            if (musicSelection.mSelectedInfoGObj != null)
            {
                musicSelection.mSelectedInfoGObj.SetActiveBetter(true);
            }
            if (musicSelection.mCommonInfoGObj != null)
            {
                musicSelection.mCommonInfoGObj.SetActiveBetter(false);
            }
            if (selection != this.mNowSelection)
            {
                musicSelection = GetMusicInfo(this.mNowSelection);
                musicSelection.mIsSelected = false;
                if (musicSelection.mSelectedInfoGObj != null)
                {
                    musicSelection.mSelectedInfoGObj.SetActiveBetter(false);
                }
                if (musicSelection.mCommonInfoGObj != null)
                {
                    musicSelection.mCommonInfoGObj.SetActiveBetter(true);
                }
                this.mNowSelection = selection;
            }
        }
    }

    /// <summary>
    /// Moves to the next entry that has config data and wraps after the last one, so from 7 it
    /// tries 1. It tries at most seven positions and keeps the current selection if none has data.
    /// </summary>
    private void SelectNextMusic()
    {
        if (GetRealMusicCount() != 0)
        {
            if (GetRealMusicCount() == 1)
            {
                this.SelectMusic(1);
            }
            else
            {
                int selection = this.mNowSelection;
                for (int i = 0; i < 7; i++)
                {
                    selection++;
                    if (selection > GetRealMusicCount())
                    {
                        selection = 1;
                    }
                    if (GetMusicInfo(selection).mIsHaveData)
                    {
                        this.SelectMusic(selection);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads MUSIC_ID from the view data, disables the start button and rolls the selection toward
    /// that id. Without view data it does nothing.
    /// </summary>
    public void OnServerViewNotify()
    {
        NiceData viewData = null;
        if (this.mSceneViewOperate != null)
        {
            viewData = this.mSceneViewOperate.ViewData;
        }
        if (viewData != null)
        {
            ButtonHelper component = this.GetComponent<ButtonHelper>("chopin_music_start_button");
            if (component)
            {
                component.Enable(false);
            }
            int waitTime = (int) viewData["WAIT"];
            int musicId = (int) viewData["MUSIC_ID"];
            EditorLOG.logError(string.Format("Music [{0}] selected by server", musicId));
            this.SelectExpectionMusic(musicId);
            WaitTime(3f);
        }
    }

    /// <summary>
    /// A result of 1 starts a 3 s wait; any other value is shown as an error-code message.
    /// </summary>
    private void OnServerResp(Logic.tEvent resp)
    {
        int result = (int) resp["RESULT"];
        if (result != 1)
        {
            UI.ShowTopMessage((ERROR_CODE) result);
        }
        else
        {
            WaitTime(3f);
        }
    }

    public override void _OnTimeOver()
    {
        base._OnTimeOver();
        this.Close();
    }

    /// <summary>
    /// Bound to the start button in Init. A player in a troop who is not its leader gets a message;
    /// otherwise the scene view is asked to update, and OnServerResp handles the reply.
    /// </summary>
    public void BtnStart(NiceData data)
    {
        if (CharacterGameData.Self.mRoleTroopData.HaveTroop() && ((CharacterGameData.Self.mRoleTroopData != null) && !CharacterGameData.Self.mRoleTroopData.mbIsLeader))
        {
            UI.ShowTopMessage(GameCommon.Translate("你不是队长"));
        }
        else if (this.mSceneViewOperate != null)
        {
            this.mSceneViewOperate.RequestViewUpdate(new Action<Logic.tEvent>(this.OnServerResp));
        }
    }
}
