/*
 * Drives the stage-specific parts of the battle window: the monster kill counter with its target
 * face, the wave banner, a special countdown and the stage buff icons. StageScenarioUIHelp reaches
 * every widget by name through the BattleWindow given to its constructor. Kill and wave data are
 * stored by SetTotalMonsters, AddMonsterKilled and SetCurrentWaves, and are written to labels only
 * by RefreshMonsterKillInfo and RefreshWaveInfo. Buff rows collect in mStageBuffInfos. OnOpen
 * swaps in any rows queued in mStageBuffInfosToAdd and then draws the buff grid.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One buff row. InfoId is what RemoveStageBuffInfo matches on, and AddStageBuffs always sets it to
/// 0. The description is handed to the battle window, and the atlas and sprite name set the grid
/// icon.
/// </summary>
public class StageBuffShowInfo
{
    public int InfoId { get; set; }
    public string BuffDescription { get; set; }
    public string BuffIconAtlas { get; set; }
    public string BuffIconName { get; set; }
}

public class StageScenarioUIHelp
{
    /// <summary>
    /// A wave of 0 or less hides the wave banner in ShowWaveInfo.
    /// </summary>
    int mCurrentWave = 0;

    /// <summary>
    /// String-table id of the wave subtitle format; 0 or less hides the subtitle. The three params
    /// below fill placeholders {0} to {2} in it.
    /// </summary>
    int mWaveTip = 0;

    int mWaveTipParam1 = 0;

    int mWaveTipParam2 = 0;

    int mWaveTipParam3 = 0;

    int mTotalMonsters = 0;

    /// <summary>
    /// When 0, kills of any monster with a positive index count. Any other value must equal the
    /// killed index. A negative value is also the negated prop config id used for the face icon.
    /// </summary>
    int mTargetMonsterIndex = 0;

    int mCurrentKilled = 0;

    /// <summary>
    /// String-table id of a format shown as a top message on each counted kill; 0 disables it.
    /// </summary>
    int mHintTextId = 0;

    public List<StageBuffShowInfo> mStageBuffInfos = new List<StageBuffShowInfo>();

    /// <summary>
    /// This class only reads, clears and swaps this list. OnOpen makes it the active list.
    /// </summary>
    public List<StageBuffShowInfo> mStageBuffInfosToAdd = new List<StageBuffShowInfo>();

    private BattleWindow mBattleWindow = null;
    public StageScenarioUIHelp(BattleWindow battleWin)
    {
        mBattleWindow = battleWin;
    }

    GameObject GetUIPart(string name)
    {
        return mBattleWindow.GetSub(name);
    }

    //For total monsters bar
    void SetTotalMonstersBarVisible(bool visible)
    {
        mBattleWindow.SetVisible("activety_monster_count", visible); 

            if (visible)
            {
                GameObject monFaceObj = mBattleWindow.GetSub("activety_monster_sprite");
                if (monFaceObj == null)
                {
                    return;
                }
                monFaceObj.SetActiveBetter(false);

                DataTable.DataRecord config = null;
                if (mTargetMonsterIndex < 0)
                {
                    config = DataCenter.mPropConfig.GetRecord(-mTargetMonsterIndex);
                    if (config == null)
                    {
                        LOG.logError("PropConfig DataRecord is null >>> " + (-mTargetMonsterIndex).ToString());
                        return;
                    }
                }

                else
                {
                    config = DataCenter.mMonsterConfigTable.GetRecord(mTargetMonsterIndex);
                    if (config == null)
                    {
                        LOG.logError("MonsterConfigTable DataRecord is null >>> " + mTargetMonsterIndex.ToString());
                        return;
                    }
                }

                monFaceObj.SetActiveBetter(true);
                string faceAtlas = (string)config["FACE_ATLAS"];
                string faceSprite = (string)config["FACE_ID"];
                GameCommon.SetSprite(monFaceObj, faceAtlas, faceSprite, false);
            }
    }

    public void ShowStageBuffs()
    {
        // The grid is sized to the list count before its children are read, so child i is used for
        // entry i. The time label of each cell is hidden.
        UIGrid grid = mBattleWindow.GetComponent<UIGrid>("battle_buffer_info_grid");
        // An empty list hides the whole buff panel.
        if (mStageBuffInfos.Count <= 0)
        {
            mBattleWindow.SetVisible(false, "battle_buffer_info");
            return;
        }

        grid.MaxCount = mStageBuffInfos.Count;
        List<Transform> gridChildren = grid.GetChildList();

        for (int i = 0; i < mStageBuffInfos.Count; i++)
        {
            StageBuffShowInfo info = mStageBuffInfos[i];
            GameObject buffObj = gridChildren[i].gameObject;
            if (buffObj != null)
            {
                buffObj.SetActiveBetter(true);
                GameCommon.SetUISprite(buffObj, "icon", info.BuffIconAtlas, info.BuffIconName);
                GameCommon.SetUIVisiable(buffObj, false, "time");
            }
       }

        mBattleWindow.SetVisible(true, "battle_buffer_info");
    }

    /// <summary>
    /// The red clock and red text follow the countdown widget. Showing also hides the normal clock
    /// and text, but hiding does not bring them back.
    /// </summary>
    public void ShowTimeCounter(bool show)
    {
        GameObject wdg = GetUIPart("time_manager_code"); ;
        if (wdg != null)
        {
            wdg.SetActiveBetter(show);
        }
        mBattleWindow.SetVisible("time_text_red", show); 
        mBattleWindow.SetVisible("red_clock", show); 

        if (show)
        {
            mBattleWindow.SetVisible("time_text_normal", !show);
            mBattleWindow.SetVisible("common_clock", !show);
        }
    }

    public void SetCountDownTitle(string title)
    {
    }

    /// <summary>
    /// The widget is activated even when CountDownEx is missing, in which case only an error is
    /// logged. The final false argument is fixed for every caller.
    /// </summary>
    public void StartCountDown(long countToServerTime, System.Action onCountDownEnd, System.Action onBlinkStart = null)
    {
        GameObject wdg = GetUIPart("time_manager_code"); ;
        if (wdg != null)
        {
            wdg.SetActiveBetter(true);
            CountDownEx cd = wdg.GetComponent<CountDownEx>();
            if (cd != null)
            {
                cd.StartCountDown(countToServerTime, onCountDownEnd, onBlinkStart, false);
            }
            else
                EditorLOG.logError("UI error: UI component \"CountDownEx\"  not found at activety_time_parent");
        }
    }

	/// <summary>
	/// Unlike HideSpecialCountDown, this stops the timer but leaves the widget and clocks visible.
	/// </summary>
	public void StopCountDown()
	{
        GameObject wdg = GetUIPart("time_manager_code"); 
        if (wdg != null)
        {
            CountDownEx cd = wdg.GetComponent<CountDownEx>();
            if(cd != null)
            {
                cd.StopContDown();
            }
        }
	}
    
    public void ShowSpecialCountDown(string title, long countToServerTime, System.Action onCountDownEnd, System.Action onBlinkStart = null)
    {
        ShowTimeCounter(true);
        StartCountDown(countToServerTime, onCountDownEnd, onBlinkStart);
        // SetCountDownTitle has an empty body, so the title argument has no effect.
        SetCountDownTitle(title);
    }

    public void HideSpecialCountDown()
    {
        GameObject wdg = GetUIPart("time_manager_code"); 
        if (wdg != null)
        {
            wdg.SetActiveBetter(false);
            CountDownEx cd = wdg.GetComponent<CountDownEx>();
            if (cd != null)
            {
                cd.StopContDown();
            }
        }

        ShowTimeCounter(false);
    }

    /// <summary>
    /// The subtitle object is looked up under the banner label. Its text is set only when the
    /// string-table entry is non-empty, so an empty entry leaves the old text visible. The fade's
    /// completion callback deactivates the banner again.
    /// </summary>
    void ShowWaveInfo(int showTime)
    {
        UILabel wdg = mBattleWindow.GetComponent<UILabel>("wave_count_text");
        if (wdg == null)
            return;

        wdg.gameObject.SetActiveBetter(mCurrentWave > 0);
        if (mCurrentWave > 0)
        {
            string str = string.Format("#{0}$", mCurrentWave);
            wdg.text = str;

            GameObject subWdg = GameCommon.FindObject(wdg.gameObject, "wave_count_des");
            if (subWdg != null)
            {
                subWdg.SetActiveBetter(mWaveTip > 0);
            }
            if (mWaveTip > 0)
            {
                str = (string)DataCenter.mStringList.GetData(mWaveTip, "DESCRIBE");

                if(!string.IsNullOrEmpty(str))
                {
                    str = string.Format(str, mWaveTipParam1, mWaveTipParam2, mWaveTipParam3);
                    GameCommon.SetUIText(subWdg, str);
                }
            }

            FadeInOut fadeInOut = wdg.GetComponent<FadeInOut>();
            if(fadeInOut != null)
            {
                fadeInOut.StartFadeInOut(showTime, 0.5f, true, 0.0f, delegate
                {
                    GameObjectExt.SetActiveBetter(wdg.gameObject, false);
                }, null);
            }
        }
    }

    /// <summary>
    /// Resets the wave, discards any rows already in mStageBuffInfos, hides the countdown and hides
    /// the buff button.
    /// </summary>
    public void OnOpen()
    {
        mCurrentWave = 0;
        mStageBuffInfos.Clear();
        HideSpecialCountDown();
        mBattleWindow.SetVisible(false, "battle_buffer_info_button");

        if (mStageBuffInfosToAdd.Count > 0)
        {
            // Swapping the two references makes the queue active. The just-cleared list becomes
            // the new empty queue, so nothing is copied and nothing is queued twice.
            List<StageBuffShowInfo> t = mStageBuffInfosToAdd;
            mStageBuffInfosToAdd = mStageBuffInfos;
            mStageBuffInfos = t;

            foreach (StageBuffShowInfo info in mStageBuffInfos)
            {
                mBattleWindow.AddBufferDes(info.BuffDescription);
            }
        }

        ShowStageBuffs();        
    }

    /// <summary>
    /// Zeroes all stage state and empties both buff lists without touching any widget; OnOpen or
    /// the setters must run before the UI shows new data.
    /// </summary>
    public void Release()
    {
        mCurrentWave = 0;
        mWaveTip = 0;
        mWaveTipParam1 = 0;
        mWaveTipParam2 = 0;
        mWaveTipParam3 = 0;
        mTotalMonsters = 0;
        mTargetMonsterIndex = 0;
        mCurrentKilled = 0;
        mHintTextId = 0;
        mStageBuffInfos.Clear();
        mStageBuffInfosToAdd.Clear();
    }

    /// <summary>
    /// Removes every matching row from both lists. Stepping i back re-checks the slot that RemoveAt
    /// shifted down. The grid is not redrawn here; ShowStageBuffs does that.
    /// </summary>
    public void RemoveStageBuffInfo(int showId)
    {
        for (int i = 0; i < mStageBuffInfosToAdd.Count; ++i)
        {
            if (mStageBuffInfosToAdd[i].InfoId == showId)
            {
                mStageBuffInfosToAdd.RemoveAt(i);
                --i;
            }
        }

        for (int i = 0; i < mStageBuffInfos.Count; ++i)
        {
            if (mStageBuffInfos[i].InfoId == showId)
            {
                mStageBuffInfos.RemoveAt(i);
                --i;
            }
        }
    }

    /// <summary>
    /// Each of the two slots uses the scene's STATE_DESC text. When that text is empty, it starts a
    /// buff event from the buff config's TYPE key and takes its main attribute description. A slot
    /// still empty is skipped. Rows are appended without clearing, so calling twice duplicates
    /// them, and the grid is not redrawn.
    /// </summary>
    public void AddStageBuffs(DataTable.DataRecord sceneConfig, DataTable.NiceTable buffCfgTable)
    {
        int buff1 = (int)sceneConfig["BUFF_1"];
        int buff2 = (int)sceneConfig["BUFF_2"];
        string descStr1 = (string)sceneConfig["STATE_DESC_1"];
        string descStr2 = (string)sceneConfig["STATE_DESC_2"];
        DataTable.DataRecord buffCfg = null;

        if (string.IsNullOrEmpty(descStr1))
        {
            buffCfg = buffCfgTable.GetRecord(buff1);
            if (buffCfg != null)
            {
                string buffKey = (string)buffCfg["TYPE"];
                GameBuffer buff1Event = Logic.EventCenter.Start(buffKey) as GameBuffer;
                if (buff1Event != null)
                {
                    buff1Event.mConfigId = buff1;
                    buff1Event.mConfig = buffCfg;
                    descStr1 = buff1Event.GetMainAttrDesc(null);
                }
            }
        }
        if (!string.IsNullOrEmpty(descStr1))
        {
            mBattleWindow.AddBufferDes(descStr1);
            mStageBuffInfos.Add(new StageBuffShowInfo()
            {
                InfoId = 0,
                BuffDescription = descStr1,
                BuffIconAtlas = (string)sceneConfig["STATE_ATLAS_1"],
                BuffIconName = (string)sceneConfig["STATE_ICON_1"],
            });
        }
        
        if (string.IsNullOrEmpty(descStr2))
        {
            buffCfg = buffCfgTable.GetRecord(buff2);
            if (buffCfg != null)
            {
                string buffKey = (string)buffCfg["TYPE"];
                GameBuffer buff2Event = Logic.EventCenter.Start(buffKey) as GameBuffer;
                if (buff2Event != null)
                {
                    buff2Event.mConfigId = buff2;
                    buff2Event.mConfig = buffCfg;
                    descStr2 = buff2Event.GetMainAttrDesc(null);
                }
            }
        }
        if (!string.IsNullOrEmpty(descStr2))
        {
            mBattleWindow.AddBufferDes(descStr2);
            mStageBuffInfos.Add(new StageBuffShowInfo()
            {
                InfoId = 0,
                BuffDescription = descStr2,
                BuffIconAtlas = (string)sceneConfig["STATE_ATLAS_2"],
                BuffIconName = (string)sceneConfig["STATE_ICON_2"],
            });
        }
    }

    /// <summary>
    /// Restarts the kill count at 0. A count of 0 or less hides the counter bar. The counter text
    /// changes only on RefreshMonsterKillInfo.
    /// </summary>
    public void SetTotalMonsters(int monsterCount, int targetMonsterIndex = 0, int hintId = 0)
    {
        mTotalMonsters = monsterCount;
        mTargetMonsterIndex = targetMonsterIndex;
        mCurrentKilled = 0;
        mHintTextId = hintId;

        if (mTotalMonsters > 0)
        {
            SetTotalMonstersBarVisible(true);
        }

        else
            SetTotalMonstersBarVisible(false);
    }

    public void AddMonsterKilled(int increments, int monIndex)
    {
        // With target 0, monIndex 12 counts and -3 does not. With target 12, only monIndex 12
        // counts.
        if (
            ((mTargetMonsterIndex == 0) && (monIndex > 0)) ||
            (mTargetMonsterIndex == monIndex)
            )
        {
            mCurrentKilled += increments;           
            if (mHintTextId > 0)
            {
                string hintText = (string)DataCenter.mStringList.GetData(mHintTextId, "DESCRIBE");
                // Remaining kills are clamped at zero: total 10 and killed 12 show 0 remaining.
                hintText = string.Format(hintText, mCurrentKilled, (mCurrentKilled < mTotalMonsters) ? (mTotalMonsters - mCurrentKilled) : 0);
                UI.ShowTopMessage(hintText);
            }
        }
    }

    /// <summary>
    /// Writes "killed/total", for example "3/10". The killed count can exceed the total.
    /// </summary>
    public void RefreshMonsterKillInfo()
    {
        mBattleWindow.SetText("activety_monster_count", mCurrentKilled.ToString() + "/" + mTotalMonsters.ToString()); 
    }

    /// <summary>
    /// Only stores the values; RefreshWaveInfo shows them.
    /// </summary>
    public void SetCurrentWaves(int currentWaves, int tipInfoId = 0, int param1 = 0, int param2 = 0, int param3 = 0)
    {
        mCurrentWave = currentWaves;
        mWaveTip = tipInfoId;
        mWaveTipParam1 = param1;
        mWaveTipParam2 = param2;
        mWaveTipParam3 = param3;
    }

    public void RefreshWaveInfo()
    {
        // The banner fade always gets a show time of 3.
        ShowWaveInfo(3);
    }
}
