/*
 * Shows the pending guild join applications in a scrolling list and lets the player accept or
 * refuse them, one at a time or all at once. Init binds four button events to the public handlers,
 * and OnOpen lays out the list from mApplyDic in the player's guild data. Each handler sends
 * CS_GuildAcceptApply requests. On success it updates the local guild data and marks the slot, and
 * the bulk handlers rebuild the list once their last response arrives. A successful action sets a
 * flag, so OnClose re-fetches guild data and refreshes the new-item markers in the other guild
 * windows.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildApplyWindow : tWindow
{
    /// <summary>
    /// The server returns this result when the applicant has already joined a different guild.
    /// Accepting then drops the application, while refusing treats it as done.
    /// </summary>
    private const int ALREADY_JOINED_OTHER_GUILD_RESULT = 358;

    /// <summary>
    /// This is set when an accept or refuse succeeds while the window is open. OnClose reads it to
    /// decide whether to re-fetch, and OnOpen clears it.
    /// </summary>
    bool mbNeedRefresGuildApplyData = false;

    public override void Init()
    {
        // The second argument names the handler method on this window as a string, so it has to
        // keep matching the public methods below.
        Logic.EventCenter.StaticRegister("Button_guild_apply_agree_button", new WindowEventFactory(this, "GuildApplyArgeeButton"));

        Logic.EventCenter.StaticRegister("Button_guild_agree_all_button", new WindowEventFactory(this, "GuildArgeeAllButton"));

        Logic.EventCenter.StaticRegister("Button_guild_apply_refuse_button", new WindowEventFactory(this, "GuildApplyRefuseButton"));

        Logic.EventCenter.StaticRegister("Button_guild_refuse_all_button", new WindowEventFactory(this, "GuildRefuseAllButton"));
    }

    public override void OnOpen()
    {
        PlayTweenAlphaAnim("black_background", true, null, null);
        PlayTweenScaleAnim(mWinPrefabName, true);

        mbNeedRefresGuildApplyData = false;

        InitLabel();

        Refresh();
    }

    public override void OnClose()
    {
        // The flag is cleared at once rather than in the callback, so closing again before the
        // server answers does not start a second fetch.
        if (mbNeedRefresGuildApplyData)
        {
            CharacterGameData.Self.mRoleGuildData.RefershGuildDataFromServer((Logic.tEvent response, Logic.tEvent request) =>
                {
                    // The red-point refresh waits for the fetch callback, so the other windows
                    // read the re-fetched data.
                    RefreshRedPoint();
                });
            mbNeedRefresGuildApplyData = false;
        }
    }

    private void InitLabel()
    {
        SetAllLabels(GetSub("guild_agree_all_button"), GameCommon.Translate("一键同意"));
        SetAllLabels(GetSub("guild_refuse_all_button"), GameCommon.Translate("一键拒绝"));
    }

    public override bool Refresh(object param = null)
    {
        ShowApplyList();
        return true;
    }

    private void ShowApplyList()
    {
        RoleGuildData roleGuildData = CharacterGameData.Self.mRoleGuildData;

        // The dictionary values are copied into a list so that slots can look up their application
        // by position.
        List<GuildApplyData> applyList = new List<GuildApplyData>();

        foreach (var kvPair in roleGuildData.mApplyDic)
        {
            applyList.Add(kvPair.Value);
        }

        //刷新
        int maxCount = applyList.Count;
        UIWrapContent wrap = GetComponent<UIWrapContent>("apply_wrap");
        wrap.cullContent = false;
        // Indices run downward here. With 3 applications minIndex is -2, and realIndex takes 0, -1
        // and -2, which are negated to list positions 0, 1 and 2. With none, minIndex is 1 and any
        // slot that is initialized falls into the hiding branch.
        wrap.minIndex = (1 - maxCount);
        wrap.maxIndex = 0;

        // The callback captures this call's applyList and maxCount, and every rebuild replaces it,
        // so slots read the latest snapshot.
        wrap.onInitializeItem = (GameObject go, int wrapIndex, int realIndex) =>
        {
            if (-realIndex >= 0 && -realIndex < maxCount)
            {
                GameObject obj = go;
                obj.SetActiveBetter(true);
                SetSingleSlotInfo(obj, applyList[-realIndex]);
            }
            else
            {
                GameObject obj = go;
                obj.SetActiveBetter(false);
            }
        };

        // This repositions the child slots, which runs the initialize callback above for each of
        // them.
        wrap.SortAlphabetically();

        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(wrap.gameObject);
        if (null != scrollView)
        {
            // The scroll view goes back to its start, so a rebuilt list is shown from its first
            // application.
            scrollView.ResetPosition();
        }
    }

    private void SetSingleSlotInfo(GameObject obj, GuildApplyData data)
    {
        UICommon.SetRoleHeadIcon(obj, "head_icon", (CHAR_PROFESSION)data.mProfession, data.mHeadIconIndex);
        GameCommon.SetUIText(obj, "name", data.mName);
        GameCommon.SetUIText(obj, "level", "Lv." + data.mLevel);

        string genderName = UICommon.GetProfessionNameByEnum((CHAR_PROFESSION)data.mProfession);
        GameCommon.SetUIText(obj, "profession", genderName);

        // Slots are reused, so both result icons are hidden and both buttons are shown again
        // before this application's state is applied.
        GameCommon.SetUIVisiable(obj, false, new string[] { 
                                                            "already_agree_icon",
                                                            "already_refues_icon",
                                                        });

        GameObject buttonObj = GameCommon.FindObject(obj, "guild_apply_agree_button");
        if (buttonObj != null)
        {
            buttonObj.SetActiveBetter(true);
            GameCommon.SetAllLabelText(buttonObj, GameCommon.Translate("同意"));
            // The application is attached to the button under DATA, and the click handlers read it
            // back from there.
            GameCommon.GetButtonData(buttonObj).set("DATA", data);
        }

        buttonObj = GameCommon.FindObject(obj, "guild_apply_refuse_button");
        if (buttonObj != null)
        {
            buttonObj.SetActiveBetter(true);
            GameCommon.SetAllLabelText(buttonObj, GameCommon.Translate("拒绝"));
            GameCommon.GetButtonData(buttonObj).set("DATA", data);
        }

        // An application that was already handled shows its result icon instead of buttons.
        // buttonObj is the refuse button at this point, but AgreeOrRefuseResult only uses its
        // parent.
        if(data.mbHadHandel)
        {
            AgreeOrRefuseResult(buttonObj, data.mbIsRefuse);
        }
    }

    private void AgreeOrRefuseResult(GameObject buttonObj, bool isRefuse)
    {
        if (buttonObj != null)
        {
            // The parent is taken to be the slot holding both buttons and both icons, which are
            // then found by name inside it.
            GameObject parentObj = buttonObj.transform.parent.gameObject;
            GameCommon.SetUIVisiable(parentObj, false, new string[] { 
                                                            "guild_apply_agree_button",
                                                            "guild_apply_refuse_button",
                                                        });
            if (isRefuse)
            {
                GameCommon.SetUIVisiable(parentObj, true, new string[] { 
                                                            "already_refues_icon",});
            }
            else
            {
                GameCommon.SetUIVisiable(parentObj, true, new string[] { 
                                                            "already_agree_icon",});
            }
        }
    }

    private void RefreshRedPoint()
    {
        // Only windows that are open get their markers updated; closed ones are left untouched.
        MyGuildMemberInfoWindow memberInfoWin = UI.GetWindow("MyGuildMemberInfoWindow") as MyGuildMemberInfoWindow;
        if (null != memberInfoWin && memberInfoWin.IsOpen())
        {
            memberInfoWin.ShowApplyButtonNewIcon();
        }
        
        MyGuildWindow win = UI.GetWindow("MyGuildWindow") as MyGuildWindow;
        if (null != win)
        {
            if (win.IsOpen())
            {
                win.ShowMemberButtonNewIcon();
            }
        }
    }

    // btn
    public void GuildApplyArgeeButton(NiceData data)
    {
        // Normal members are turned away before any request is sent.
        if (CharacterGameData.Self.mRoleGuildData.IsNormalMember())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_GUILD_POSITION_APPLY);
            return;
        }

        // A single accept is rejected up front when the guild is full. The bulk accept works from
        // the count of free places instead.
        if (CharacterGameData.Self.mRoleGuildData.IsFullStarffed())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_GUILD_FULL);
            return;
        }

        GuildApplyData target = data.getObject("DATA") as GuildApplyData;
        if (target != null)
        {
            NetRequest reqEvt = Net.StartEvent("CS_GuildAcceptApply") as NetRequest;
            reqEvt.set("PLAYER_ID", target.mID);
            reqEvt.set("IS_REFUSE", 0);
            reqEvt.Start((rsp) =>
            {
                // A result of 1 means success.
                int ret = (int)rsp.get("RESULT");
                if (1 == ret)
                {
                    CharacterGameData.Self.mRoleGuildData.AgreeOrRefuseApplySuccess(target.mID, false);

                    // The member count is raised locally even if the window has closed. This way
                    // later full checks and free-place counts include the new member before any
                    // re-fetch.
                    CharacterGameData.Self.mRoleGuildData.mMemberCount += 1;
                    if (this.IsOpen())
                    {
                        // The GameObject stored under BUTTON in the click data is used to find the
                        // slot to mark.
                        GameObject buttonObj = data.getObject("BUTTON") as GameObject;
                        AgreeOrRefuseResult(buttonObj, false);
                        // The flag is only set while the window is open. Once it has closed,
                        // OnClose has already run, and OnOpen clears the flag anyway.
                        mbNeedRefresGuildApplyData = true;
                    }
                }
                else if (ALREADY_JOINED_OTHER_GUILD_RESULT == ret)
                {
                    // The application is removed rather than marked, so the list is rebuilt
                    // without it. The markers in other windows are refreshed now rather than on
                    // close.
                    CharacterGameData.Self.mRoleGuildData.RemoveApply(target.mID);
                    UI.ShowTopMessage(eUIMessageCode.UIM_ALREADY_JOINED_OTHER_GUILD);
                    RefreshRedPoint();

                    if (this.IsOpen())
                    {
                        ShowApplyList();
                    }
                }
                else
                {
                    UI.ShowTopMessage((ERROR_CODE)ret);
                }
            });
        }
        else
        {
            LOG.logError("GuildApplyData is null");
        }
    }

    public void GuildArgeeAllButton(NiceData data)
    {
        RoleGuildData roleGuildData = CharacterGameData.Self.mRoleGuildData;

        if (roleGuildData.IsNormalMember())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_GUILD_POSITION_APPLY);
            return;
        }

        // This is the number of free places, for example a maximum of 30 with 28 members gives 2.
        int surplusCount = roleGuildData.mMaxMemberCount - roleGuildData.mMemberCount;
        
        int index = 0;
        int resutlCount = 0;
        foreach (var value in roleGuildData.mApplyDic.Values)
        {
            if (value.mbHadHandel)
            {
                continue;
            }

            //超出公会剩余人数
            if (index >= surplusCount)
            {
                UI.ShowTopMessage(ERROR_CODE.ERROR_GUILD_FULL);
                break;
            }

            NetRequest reqEvt = Net.StartEvent("CS_GuildAcceptApply") as NetRequest;
            reqEvt.set("PLAYER_ID", value.mID);
            reqEvt.set("IS_REFUSE", 0);
            reqEvt.Start((rsp) =>
            {
                // The response callbacks share resutlCount and index through the closure.
                resutlCount += 1;

                int ret = (int)rsp.get("RESULT");
                if (1 == ret)
                {
                    CharacterGameData.Self.mRoleGuildData.AgreeOrRefuseApplySuccess(value.mID, false);

                    CharacterGameData.Self.mRoleGuildData.mMemberCount += 1;
                    if (this.IsOpen())
                    {
                        mbNeedRefresGuildApplyData = true;
                    }
                }
                else if (ALREADY_JOINED_OTHER_GUILD_RESULT == ret)
                {
                    CharacterGameData.Self.mRoleGuildData.RemoveApply(value.mID);
                }

                // index is read when a response arrives, after the loop has ended. In the example
                // above Min(2, 2) is 2, so the list is rebuilt when the second response comes in.
                if (this.IsOpen() && resutlCount == Mathf.Min(index, surplusCount))
                {
                    ShowApplyList();
                }
            });

            ++index;
        }

        // No request was sent, either because nothing was unhandled or because there were no free
        // places.
        if (0 == index)
        {
            UI.ShowTopMessage(GameCommon.Translate("无未处理的申请"));
        }     
    }

    public void GuildApplyRefuseButton(NiceData data)
    {
        if (CharacterGameData.Self.mRoleGuildData.IsNormalMember())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_GUILD_POSITION_APPLY);
            return;
        }

        GuildApplyData target = data.getObject("DATA") as GuildApplyData;
        if (target != null)
        {
            NetRequest reqEvt = Net.StartEvent("CS_GuildAcceptApply") as NetRequest;
            reqEvt.set("PLAYER_ID", target.mID);
            reqEvt.set("IS_REFUSE", 1);
            reqEvt.Start((rsp) =>
            {
                int ret = (int)rsp.get("RESULT");
                // For a refusal, the already-joined result also counts as done. The message is
                // shown, but the application is still marked refused locally.
                if (1 != ret && ALREADY_JOINED_OTHER_GUILD_RESULT != ret)
                {
                    UI.ShowTopMessage((ERROR_CODE)ret);
                    return;
                }

                if (ALREADY_JOINED_OTHER_GUILD_RESULT == ret)
                {
                    UI.ShowTopMessage(eUIMessageCode.UIM_ALREADY_JOINED_OTHER_GUILD);
                }
                CharacterGameData.Self.mRoleGuildData.AgreeOrRefuseApplySuccess(target.mID, true);
                if (this.IsOpen())
                {
                    GameObject buttonObj = data.getObject("BUTTON") as GameObject;
                    AgreeOrRefuseResult(buttonObj, true);
                    mbNeedRefresGuildApplyData = true;
                }
            }); 
        }
        else
        {
            LOG.logError("GuildApplyData is null");
        }
    }

    public void GuildRefuseAllButton(NiceData data)
    {
        RoleGuildData roleGuildData = CharacterGameData.Self.mRoleGuildData;

        if (roleGuildData.IsNormalMember())
        {
            UI.ShowTopMessage(ERROR_CODE.ERROR_GUILD_POSITION_APPLY);
            return;
        }

        int resultCount = 0;
        int totalCount = 0;
        foreach (var value in roleGuildData.mApplyDic.Values)
        {
            if (value.mbHadHandel)
            {
                continue;
            }
            // totalCount is final before the loop ends, and the last response compares against it
            // to trigger a single rebuild.
            totalCount += 1;
            NetRequest reqEvt = Net.StartEvent("CS_GuildAcceptApply") as NetRequest;
            reqEvt.set("PLAYER_ID", value.mID);
            reqEvt.set("IS_REFUSE", 1);
            reqEvt.Start((rsp) =>
            {
                resultCount += 1;

                int ret = (int)rsp.get("RESULT");
                if (1 != ret && ALREADY_JOINED_OTHER_GUILD_RESULT != ret)
                {
                    // A failure still counts towards resultCount, so the rebuild still happens
                    // when some refusals fail.
                    UI.ShowTopMessage((ERROR_CODE)ret);
                }
                else
                {
                    CharacterGameData.Self.mRoleGuildData.AgreeOrRefuseApplySuccess(value.mID, true);
                    if (this.IsOpen())
                    {
                        mbNeedRefresGuildApplyData = true;
                    }
                }

                if (this.IsOpen() && resultCount == totalCount)
                {
                    ShowApplyList();
                }
            });
        }

        // No unhandled application was found, so no request went out.
        if (0 == totalCount)
        {
            UI.ShowTopMessage(GameCommon.Translate("无未处理的申请"));
        }
    }
}
