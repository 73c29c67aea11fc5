/*
 * Shows queued server notices one at a time as a single scrolling line of text. AddNotify opens
 * the window if needed, queues the event and calls ShowText. ShowText builds the text for the
 * front entry through GetNotify and scrolls it with a TweenPosition when it is wider than the clip
 * region. It then schedules an unscaled-time callback that drops the front entry and shows the
 * next one or closes the window. The mbCanShow flag gates ShowText, and Open and OnClose set and
 * clear the timings that ShowText depends on.
 */
using Logic;
using UnityEngine;
using System.Collections.Generic;
using DataTable;

public class NotifyWindow : tWindow
{
    /// <summary>
    /// True while no entry is on screen; ShowText clears it before displaying, and the timed
    /// callback sets it again.
    /// </summary>
    private bool mbCanShow = false;
    /// <summary>
    /// Pending notices; index 0 is the entry currently displayed and is removed only when its
    /// display time ends.
    /// </summary>
    protected List<CEvent> mNotifyList = new List<CEvent>();

    private UILabel mTextLabel = null;
    /// <summary>
    /// Visible width taken from the panel's clip region (z is its width); text wider than this is
    /// scrolled.
    /// </summary>
    private float mScrollViewWight = 0f;
    /// <summary>
    /// Seconds each entry stays before the next one; it starts at 3 in Open and is only ever raised
    /// by Mathf.Max, so one long entry lengthens every later entry until the window is reopened.
    /// </summary>
    private float mTotalTime = 0f;
    private float mBeforeStayTime = 0f;
    private float mAfterStayTime = 0f;
    //------------------------------------------------------------------------------
	public NotifyWindow() : base()
	{
	}

    //---------------------------------------------------------------------------
    public override void Init()
    {
        Net.Register("SC_NotifyNotice", new DefineFactory<SC_NotifyNotice>(0, true));
    }

	//----------------------------------------------------------------------------
    public override void Open(object param)
    {
        base.Open(param);
        // Moves the window off screen if the skill window is open at this moment.
        CheckToRemoveScreen(true);

        mbCanShow = true;
        mTotalTime = 3f;
        mBeforeStayTime = 1f;
        mAfterStayTime = 1f;

        mTextLabel = GetComponent<UILabel>("text");
        UIPanel scrollView = GetComponent<UIPanel>("scroll_view");
        if (scrollView != null)
        {
            mScrollViewWight = scrollView.baseClipRegion.z;
        }
        else
        {
            LOG.logError("UIPanel is null >>> " + mWinPrefabName + "/scroll_view");
        }
    }

    /// <summary>
    /// Zeroes the timings and label, so ShowText does nothing until Open runs again.
    /// </summary>
    public override void OnClose()
    {
        mbCanShow = false;
        mTextLabel = null;
        mScrollViewWight = 0f;
        mTotalTime = 0f;
        mBeforeStayTime = 0f;
        mAfterStayTime = 0f;
    }

    public void AddNotify(object obj)
    {
        if(obj == null)
        {
            return;
        }

        CEvent cEvent = obj as CEvent;
        if (cEvent != null)
        {
            if (!IsOpen())
            {
                Open(true);
            }

            mNotifyList.Add(cEvent);
            // Caps the queue at 10 by dropping index 1, the oldest waiting entry, so the one on
            // screen at index 0 keeps its slot; adding an 11th entry removes the second.
            if (mNotifyList.Count > 10)
            {
                mNotifyList.RemoveAt(1);
                // 通知过多
            }
            // When an entry is already showing, mbCanShow is false and this call does nothing; the
            // new entry waits for the timed callback.
            ShowText();
        }
    }

    private void ShowText()
    {
        if (mbCanShow && IsOpen() && mTextLabel != null)
        {
            mbCanShow = false;

            // 文本拼接
            string strShowText = GetNotify();
            // An entry with no text is dropped at once, and the next one is tried recursively; the
            // window closes when none remain.
            if (string.IsNullOrEmpty(strShowText))
            {
                LOG.logError("notify show text isNullOrEmpty");
                if (mNotifyList.Count > 0)
                {
                    mNotifyList.RemoveAt(0);
                }
                mbCanShow = true;
                if (mNotifyList.Count == 0)
                {
                    Close();
                }
                else
                {
                    ShowText();
                }
                return;
            }

            // 最外层节点位移复位
            mTextLabel.transform.parent.localPosition = Vector3.zero;
            mTextLabel.text = strShowText;

            // 文本移动
            int labelWidth = mTextLabel.width;
            // Example: label 600 wide, view 400 gives duration 2 s, target x = -(600+5-400) =
            // -205, and total time max(3, 2+1+1) = 4 s.
            if(labelWidth > mScrollViewWight)
            {
                float duration = (labelWidth - mScrollViewWight) / 100f;

                TweenPosition tweenPos = mTextLabel.transform.parent.GetComponent<TweenPosition>();
                if(tweenPos == null)
                {
                    tweenPos = mTextLabel.transform.parent.gameObject.AddComponent<TweenPosition>();
                }
                tweenPos.from = Vector3.zero;
                tweenPos.to = new Vector3(-(labelWidth + 5 - mScrollViewWight), 0, 0);
                tweenPos.delay = mBeforeStayTime;
                tweenPos.duration = duration;
                tweenPos.ResetToBeginning();
				tweenPos.PlayForward();

                // 总时间
                mTotalTime = Mathf.Max(mTotalTime, duration + mBeforeStayTime + mAfterStayTime);
            }

            
			// Runs after mTotalTime seconds of unscaled time, so pausing or slowing game time does
			// not hold up the queue.
			MainStart.Instance.WaitActionInUnScaledTime(()=>{
                mNotifyList.RemoveAt(0);
                if(mNotifyList.Count == 0)
                {
                    Close();
                }
                else
                {
                    mbCanShow = true;
                    if (!IsOpen())
                    {
                        Open(true);
                    }
                    ShowText();
                }
            }, mTotalTime);
        }
    }

    /// <summary>
    /// Builds the text for the front entry. It returns null for an empty queue or a null event, and
    /// an empty string for a missing config row; ShowText skips the entry in all these cases.
    /// </summary>
    protected virtual string GetNotify()
    {
        if(mNotifyList.Count == 0)
        {
            LOG.logError("mNotifyList count == 0");
            return null;
        }

        CEvent cEvent = mNotifyList[0];
        if(cEvent == null)
        {
            LOG.logError("CEvent is null >>> mNotifyList[0]");
            return null;
        }

        // The DATA payload carries the player name and a RESULT index whose meaning depends on the
        // notice type; INDEX selects the NotifyConfig row.
        NiceData niceData = cEvent.getObject("DATA") as NiceData;
        string strPlayerName = null;
        int playerID = (int)niceData.get("PLAYER_ID");
        strPlayerName = (string)niceData.get("PLAYER_NAME");

		int resultIndex = (int)niceData.get("RESULT");

        int index = (int)cEvent.get("INDEX");
        DataRecord record = DataCenter.mNotifyConfig.GetRecord(index);
        if(record == null)
        {
            LOG.logError("NotifyConfig DataRecord is null >>> " + index.ToString());
            return string.Empty;
        }

        // TEXT is a string.Format template, and TYPE chooses which arguments fill it.
        string content = (string)record["TEXT"];
        string strResName = string.Empty;
        string strParam2 = string.Empty;
        string wabaoType = string.Empty;
        int quality = 0;
		int type = (int)record["TYPE"];

		switch((NOTICE_TYPE)type)
		{
		case NOTICE_TYPE.NOTICE_SKILL:
			strResName = (string)DataCenter.mSkillConfigTable.GetData(resultIndex, "NAME");
			break;
		case NOTICE_TYPE.NOTICE_GAIN_ITEM:
			// For item notices the row's PARAM2 names the resource type to look up.
			strResName = GetNameByIndexAndType(resultIndex, (int)record["PARAM2"], ref quality);
			break;
		case NOTICE_TYPE.NOTICE_GAIN_FASHION:
			strResName = GetNameByIndexAndType(resultIndex, (int)RESOURCE_TYPE.RESOURCE_EQUIP, ref quality);
			break;
		case NOTICE_TYPE.NOTICE_GAIN_PET:
			// Pet gains take the pet id from the config row instead of from RESULT.
			resultIndex = (int)record["PARAM1"];
			strResName = (string)DataCenter.mPetConfig.GetData(resultIndex, "NAME");
			quality = (int)DataCenter.mPetConfig.GetData(resultIndex, "QUALITY");
			break;
        case NOTICE_TYPE.NOTICE_PET_STAR_LVUP:
        case NOTICE_TYPE.NOTICE_PET_EVOLVE:
            strResName = (string)DataCenter.mPetConfig.GetData(resultIndex, "NAME");
            quality = (int)DataCenter.mPetConfig.GetData(resultIndex, "QUALITY");
            strParam2 = (string)record["PARAM1"];
            wabaoType = "9999";
            break;
		case NOTICE_TYPE.NOTICE_CHANGE_OCCUPATION:
			strResName = (string)DataCenter.mOccupationTransfer.GetData(resultIndex, "PROFESSION_NAME");
			break;
		case NOTICE_TYPE.NOTICE_LEVEL_UP:
			strResName = (string)record["PARAM1"];
			break;
		case NOTICE_TYPE.NOTICE_POWER_UP:
			strResName = resultIndex.ToString();
			break;
		case NOTICE_TYPE.NOTICE_EQUIP_FORGE:
			strResName = GetNameByIndexAndType (resultIndex, (int)RESOURCE_TYPE.RESOURCE_EQUIP, ref quality);
			strParam2 = (string)record["PARAM1"];
			break;
		case NOTICE_TYPE.NOTICE_EQUIP_INTENSIFY:
			strResName = GetNameByIndexAndType (resultIndex, (int)RESOURCE_TYPE.RESOURCE_EQUIP, ref quality);
			int strengthenLevel = (int)record["PARAM1"];
			strParam2 = UICommon.GetStrengthenNameAndLevelWithColor (strengthenLevel);
			// Closes the colour tag opened by the strengthen-level text.
			strParam2 += "[-]";
			break;
        case NOTICE_TYPE.NOTICE_GM:
            break;
        case NOTICE_TYPE.NOTICE_WABAO:
            {
                int modelID = (int)DataCenter.mTreasureMapRealm.GetData(resultIndex, "MODEL_ID");
                strResName = (string)DataCenter.mMonsterConfigTable.GetData(modelID, "NAME");
            }
            break;
        case NOTICE_TYPE.NOTICE_MONSTER:
            {
                break;
            }
        case NOTICE_TYPE.NOTICE_ONLINE:
            {
                strResName = resultIndex.ToString();
                break;
            }
        case NOTICE_TYPE.NOTICE_ARENA_RESULT:
            {
                strResName = (string)niceData["OTHER_NAME"];
                strParam2 = (string)niceData["ARENA_ID"];
                break;
            }
		}

		// Any lookup that found a quality wraps the {1} slot of the template in that quality's
		// colour.
		if(quality != 0)
		{
			string strQualityColor = GetColorByQualtiy(quality);
            InsertParamColor(ref content, strQualityColor);
		}

		// Arguments are {0} player name, then the name, extra parameter and fixed code in that
		// order. Empty ones are skipped, which shifts later ones down; for example an equip forge
		// gives {0} player, {1} equip name, {2} PARAM1.
		List<string> paramList = new List<string>();
		paramList.Add(strPlayerName);
		if(strResName != string.Empty){
			paramList.Add(strResName);
		}
		if(strParam2 != string.Empty){
			paramList.Add(strParam2);
		}
        if(wabaoType != string.Empty)
        {
            paramList.Add(wabaoType);
        }
		string[] param = paramList.ToArray();
		content = string.Format(content, param);

        return content;
    }

	/// <summary>
	/// Looks up an equip or item name and writes its quality through the ref parameter. Other
	/// types, or a missing row, return an empty name and leave quality unchanged.
	/// </summary>
	private string GetNameByIndexAndType(int index, int type, ref int quality)
	{
		string strName = string.Empty;
		DataRecord subRecord = null;
		switch((RESOURCE_TYPE)type)
		{
		case RESOURCE_TYPE.RESOURCE_EQUIP:
			subRecord = DataCenter.mEquipConfig.GetRecord(index);
			if(subRecord != null)
			{
				strName = (string)subRecord["NAME"];
				quality = (int)subRecord["QUALITY"];
			}
			else
			{
				LOG.logError("EquipConfig DataRecord is null >>> " + index.ToString());
			}
			break;
		case RESOURCE_TYPE.RESOURCE_ITEM:
			subRecord = DataCenter.mItemConfig.GetRecord(index);
			if (subRecord != null)
			{
				strName = (string)subRecord["NAME"];
				quality = (int)subRecord["QUALITY"];
			}
			else
			{
				LOG.logError("ItemConfig DataRecord is null >>> " + index.ToString());
			}
			break;
		}
		return strName;
	}

    private string GetColorByQualtiy(int quality)
    {
        return UICommon.GetStrColorByQuality(quality);
    }

    private void InsertParamColor(ref string text, string strColor)
    {
        // Example: "A【{1}】B" gives index 1. "[-]" goes in at 5, just before 】, and then the colour
        // goes in at 2, just after 【, giving "A【colour{1}[-]】B". The later position is inserted
        // first so the earlier offset stays valid.
        int index = text.IndexOf("【{1}】");
        text = text.Insert(index + 4, "[-]");
        text = text.Insert(index + 1, strColor);
    }

    public void CheckToRemoveScreen(bool bRemove = true)
    {
        if (mGameObjUI == null)
        {
            return;
        }

        // Parks the window 1000 units along each axis while the skill window is open, so notices
        // keep running without being seen; otherwise it goes back to the origin.
        if (RoleSkillWindow.Self.IsOpen() && bRemove)
        {
            mGameObjUI.transform.localPosition = Vector3.one * 1000f;
        }
        else
        {
            mGameObjUI.transform.localPosition = Vector3.zero;
        }
    }
}
