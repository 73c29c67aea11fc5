/*
 * Shows the event log of the player's current treasure hunt as numbered, colored text lines.
 * Refresh sorts the shared event list in place by occurrence time, ranks the entries, builds one
 * sentence for each event according to its type, and stacks the sentences vertically. It reuses
 * the des label for the first line and existing des_N labels or clones of des for the others.
 * Without hunt data the window closes itself.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class GuildTreasureEventWindow : tWindow
{
    public override void OnOpen()
    {
        TweenWindowOpen("black_background");
        Refresh(null);
    }

    /// <summary>
    /// Returns false and closes when there is no hunt data; returns false and leaves the old labels
    /// when the list is empty.
    /// </summary>
    public override bool Refresh(object param)
    {
        if (CharacterGameData.Self.mRoleGuildData.mTreasureData == null)
        {
            // 可能因为该玩家被打劫后, 服务器没有事件
            TweenWindowClose();
            return false;
        }

        List<GuildTreasureEventData> eventList = CharacterGameData.Self.mRoleGuildData.mTreasureData.mEventList;
        if (eventList == null || eventList.Count <= 0)
        {
            return false;
        }

        #region 排序

        // Sort reorders the shared list itself, and mRanking is written into each entry, so ranks
        // follow the sorted order; for example, three events get 1, 2, 3.
        eventList.Sort(SortTime);
        for (var i = 0; i < eventList.Count; i++)
        {
            eventList[i].mRanking = i + 1;
        }

        #endregion

        List<string> allDes = new List<string>();

        // The starter's name is replaced by a second-person word when it equals the player's own
        // name; the match is by name, not by DBID.
        string myName = CharacterGameData.Self.mRoleGuildData.mTreasureData.mSuonerName;
        if (myName == CharacterGameData.Self.mRoleBaseData.mName)
        {
            myName = GameCommon.Translate("您");
        }
        string greenColor = GameCommon.GetStrColorByRGB(130, 250, 130);
        string redColor = GameCommon.GetStrColorByRGB(255, 55, 55);
        string globalColor = GameCommon.GetStrColorByRGB(225, 200, 240);

        for (var i = 0; i < eventList.Count; i++)
        {
            int nType = eventList[i].mType;
            string singleDes = string.Empty;
            
            if (nType == (int)GuildTreasureEventData.eType.OccurEvent)
            {
                #region 触发事件

                // Events with no config record are logged and skipped; since ranks were assigned
                // before this, they leave a gap in the numbering.
                DataTable.DataRecord record = DataCenter.mGuildTreasureEventConfig.GetRecord(eventList[i].mIndex);
                if (record == null)
                {
                    LOG.logError("GuildTreasureEventConfig DataRecord is null >>> " + eventList[i].mIndex);
                    continue;
                }

                singleDes = (string)record["EVENT_LOG_STR"];

                // A zero percent adds no gain or loss clause. Positive values are green and
                // negative values red, printed as an absolute value, so -20 shows 20%.
                if (eventList[i].mChangePercent != 0)
                {
                    string changeDes = eventList[i].mChangePercent > 0 ? string.Format(GameCommon.Translate("{0}获得"), greenColor) : string.Format(GameCommon.Translate("{0}损失"), redColor);
                    singleDes = string.Format(GameCommon.Translate("{0}, [-]{1}资源{2}%"), singleDes, changeDes, Math.Abs(eventList[i].mChangePercent));
                }

                #endregion
            }
            else
            {
                // Every non-trigger event uses the hunt's own resource name. Unknown types leave
                // singleDes empty and are dropped below.
                int treasureType = (int)CharacterGameData.Self.mRoleGuildData.mTreasureData.mRecord["TREASURE_TYPE"];
                int treasureIndex = (int)CharacterGameData.Self.mRoleGuildData.mTreasureData.mRecord["TREASURE_INDEX"];
                string resName = UICommon.GetResourceName(treasureType, treasureIndex);

                // For this type mChangePercent is printed as an amount after the resource name,
                // not as a percent.
                if (nType == (int)GuildTreasureEventData.eType.OtherPickupMe)
                {
                    // 其他玩家帮我拾取
                    singleDes = string.Format(GameCommon.Translate("玩家{0}帮您拾取了遗落的资源, [-]{1}获得{2}x{3}"), eventList[i].mOpName, greenColor, resName, eventList[i].mChangePercent);
                }
                else if (nType == (int)GuildTreasureEventData.eType.RobSuccessed)
                {
                    // 打劫成功(打劫其他人)
                    singleDes = string.Format(GameCommon.Translate("{0}带领大家打劫了{1}的寻宝团, 大家平分了资源"), myName, eventList[i].mTreasureName);
                }
                else if (nType == (int)GuildTreasureEventData.eType.RobFailed)
                {
                    // 打劫失败(打劫其他人)
                    singleDes = string.Format(GameCommon.Translate("{0}带领大家打劫了{1}的寻宝团, 但被打的鼻青脸肿, 什么都没得到"), myName, eventList[i].mTreasureName);
                }
                else if (nType == (int)GuildTreasureEventData.eType.DagovernorSuccessed)
                {
                    // 被打劫成功(被打劫)
                    singleDes = string.Format(GameCommon.Translate("玩家{0}带领成员打劫了您的寻宝团, [-]{1}损失资源{2}%"), eventList[i].mOpName ,redColor, Math.Abs(eventList[i].mChangePercent));
                }
                else if (nType == (int)GuildTreasureEventData.eType.DagovernorFailed)
                {
                    // 被打劫失败(被打劫)
                    singleDes = string.Format(GameCommon.Translate("玩家{0}带领成员打劫了您的寻宝团, 但被狠狠修理了一顿, 什么都没有得到"), eventList[i].mOpName);
                }
            }

            if (!string.IsNullOrEmpty(singleDes))
            {
                allDes.Add(String.Format("{0}{1}:{2}", globalColor, eventList[i].mRanking, singleDes));
            }
        }

        // 取出原始的所有记录
        GameObject goTmp = null;
        // Hides every existing des_1, des_2, and so on, up to the first missing one (at most 99),
        // so a shorter list leaves no stale lines visible.
        for (var i=1; i<100; i++)
        {
            goTmp = GetSub(string.Format("des_{0}", i));
            if (goTmp == null)
            {
                break;
            }

            goTmp.SetActiveBetter(false);
        }

        // 显示
        GameObject goDes = GetSub("des");
        string strDes = string.Empty;
        UILabel labelDes = null;
        float nSumHeight = 0f;
        int nSpace = 15;
        int nCount = allDes.Count;
        goDes.SetActiveBetter(nCount > 0);
        for (var i = 0; i < nCount; i++)
        {
            strDes = allDes[i];
            if (i == 0)
            {
                labelDes = goDes.GetComponent<UILabel>();
            }
            else
            {
                labelDes = GetComponent<UILabel>(string.Format("des_{0}", i));
            }

            if (!string.IsNullOrEmpty(strDes))
            { 
                if (labelDes == null)
                {
                    labelDes = UnityEngine.Object.Instantiate<GameObject>(goDes).GetComponent<UILabel>();
                    labelDes.transform.parent = goDes.transform.parent;
                    labelDes.transform.localScale = Vector3.one;
                    labelDes.transform.name = string.Format("des_{0}", i);
                }

                labelDes.gameObject.SetActiveBetter(true);
                labelDes.text = strDes;
                labelDes.transform.localPosition = new Vector3(0f, -nSumHeight, 0f);
                nSumHeight += labelDes.height + nSpace;
            }
        }

        return true;
    }

    /// <summary>
    /// Orders by mOccurTime, with the direction set by the true flag passed to UICommon.SortList.
    /// </summary>
    int SortTime(GuildTreasureEventData a, GuildTreasureEventData b)
    {
        SortListParam sortTime = new SortListParam(a.mOccurTime, b.mOccurTime, true);
        return UICommon.SortList(new SortListParam[] { sortTime });
    }
}
