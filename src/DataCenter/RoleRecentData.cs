/*
 * Tracks recent contacts with the newest first, each with a flag for unread messages. WriteBack
 * moves the given entries to the front in their given order. HaveNewMessage scans the flags, and
 * SelectOneRecentData clears the flag for a player matched by reference.
 */
using UnityEngine;
using System.Collections.Generic;

//最近联系人的单条数据
public class SingleRecentData {
    public PlayerBasicInfo mPlayerInfo;
    public bool mbNewMessage;
    public SingleRecentData(PlayerBasicInfo info, bool newMessage = false) {
        mPlayerInfo = info;
        mbNewMessage = newMessage;
    }
}

//最近联系人数据
public class RecentData : object {
    //名单数据
    public List<SingleRecentData> mRecentDataList = new List<SingleRecentData>();
    public RecentData() {

    }

    //回写数据
    public void WriteBack(List<SingleRecentData> recentList) {
        if (recentList == null || recentList.Count <= 0) {
            // A null or empty input leaves the list unchanged.
            return;
        }
        SingleRecentData findIt = null;
        //倒序
        for (int i = recentList.Count - 1; i >= 0; --i) {
            // The match is by reference, so only the same SingleRecentData object is removed.
            // Another object for the same player stays in the list.
            findIt = mRecentDataList.Find(delegate(SingleRecentData lhs) { return lhs == recentList[i]; });
            if (findIt != null) {
                mRecentDataList.Remove(findIt);
            }
            // Walking backward while inserting at 0 keeps the input order. For example, with
            // existing [X, B] and input [A, B], step i=1 removes B and inserts it, giving [B, X],
            // and step i=0 inserts A, giving [A, B, X].
            mRecentDataList.Insert(0, recentList[i]);
        }
    }

    //从最近联系人中移除
    public void Remove(SingleRecentData info) {
        if (mRecentDataList.Contains(info)) {
            mRecentDataList.Remove(info);
        }
    }

    //是否拥有数据
    public bool HaveData() {
        return (mRecentDataList != null && mRecentDataList.Count > 0);
    }

    //是否有新消息
    public bool HaveNewMessage() {
        if (!HaveData()) {
            return false;
        }
        foreach (SingleRecentData info in mRecentDataList) {
            if (info.mbNewMessage) {
                return true;
            }
        }
        return false;
    }

    //选择一个角色后，重置其状态
    public void SelectOneRecentData(PlayerBasicInfo info) {
        if (!HaveData() || info == null) {
            return;
        }
        foreach (SingleRecentData lhs in mRecentDataList) {
            // PlayerBasicInfo is compared by reference, and only the first match is cleared.
            if (lhs.mPlayerInfo == info) {
                lhs.mbNewMessage = false;
                break;
            }
        }
    }
}
