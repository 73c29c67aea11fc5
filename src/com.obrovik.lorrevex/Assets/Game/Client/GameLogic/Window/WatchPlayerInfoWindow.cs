/*
 * Shows player cards for a clicked player. The window opens with one RoleObject and can switch
 * between that single entry and a list that adds nearby players. mRoleObjList is the only list
 * state. Refresh rebuilds the grid rows, the background height and the nearby button position from
 * it. Each row's head button carries the player data and an ACTION callback. The background and
 * nearby buttons toggle between single and list mode, and OnClose finishes any click effects on
 * the listed roles.
 */
using System;
using System.Collections.Generic;
using Logic;
using UnityEngine;
using DataTable;

public class WatchPlayerInfoWindow : tWindow
{
    private List<RoleObject> mRoleObjList = new List<RoleObject>();
    private float mNearbyRange = 0;

    public override void Init()
    {
        EventCenter.StaticRegister("Button_watch_player_background_button", new WindowEventFactory(this, "WatchPlayerBackgroundButton"));
        EventCenter.StaticRegister("Button_watch_player_nearby_button", new WindowEventFactory(this, "WatchPlayerNearbyButton"));
    }

    public override void Open(object param)
    {
        base.Open(param);
        // param must be non-null. Anything other than a RoleObject logs an error and closes the
        // window.
        if (param.GetType() == typeof(RoleObject))
        {
            // The nearby radius is read from global config once per open.
            mNearbyRange = (float)DataCenter.mGlobalConfig.GetData("NEARBY_RANGE", "VALUE");

            mRoleObjList.Clear();
            mRoleObjList.Add((RoleObject)param);
            Refresh();
        }
        else
        {
            LOG.logError("param typeof is not RoleObject");
            Close();
        }
    }

    public override bool Refresh(object param)
    {
        int count = mRoleObjList.Count;

        UIGrid grid = this.GetComponent<UIGrid>("grid");
        grid.MaxCount = count;
        List<Transform> childTrans = grid.GetChildList();
        for (int i = 0; i < count; i++)
        {
            GameObject itemObj = childTrans[i].gameObject;
            RoleObject roleObj = mRoleObjList[i];

            GameCommon.SetUIText(itemObj, "name", roleObj.mName);
            GameCommon.SetUIText(itemObj, "level", "Lv." + roleObj.mLevel);
            string occupation = UICommon.GetProfessionNameByEnum(roleObj.mProfession);
            GameCommon.SetUIText(itemObj, "occupation", occupation);
            UICommon.SetRoleHeadIcon(itemObj, "icon", roleObj.mProfession, roleObj.GetUsingFashionHeadIndex(), false);
            NiceData data = GameCommon.GetButtonData(itemObj, "player_head_icon_button");
            data.set("ID", roleObj.mDBID);
            data.set("LEVEL", roleObj.mLevel);
            data.set("PLAYER_NAME", roleObj.mName);
            data.set("PROFESSION", (int)roleObj.mProfession);
            data.set("GENDER", (int)roleObj.mCharGender);
            data.set("TEAM_ID", roleObj.mTeamID);
            data.set("ON_LINE", true);
            data.set("HEAD_INDEX", roleObj.GetUsingFashionHeadIndex());
            // In single mode the action does nothing. In list mode, clicking a head collapses the
            // list to that player. At the end of the frame it then moves the popup window onto the
            // head button of the one remaining row.
            Action action = () => { };
            if (count != 1)
            {
                action = () =>
                {
                    mRoleObjList.Clear();
                    mRoleObjList.Add(roleObj);
                    Refresh();
                    this.StartCoroutine(WaitForEndOfFrame(() =>
                    {
                        ClickHeadPopupListWindow window = UI.GetWindow("ClickHeadPopupListWindow") as ClickHeadPopupListWindow;
                        window.mGameObjUI.transform.position = GameCommon.FindObject(childTrans[0].gameObject, "player_head_icon_button").transform.position;
                    }));
                };
            }
            data.set("ACTION", action);
        }

        // Example: with cellHeight 70, three rows give 88 + 140 = 228. Seven rows would give 508,
        // which is capped at 438.
        int height = 88 + (int)grid.cellHeight * (count - 1);
        height = Mathf.Min(height, 438);

        UISprite backgroundSprite = this.GetComponent<UISprite>("watch_player_background_button");
        // The background height is reduced by its own y offset, and the nearby button sits at
        // -height, just below the list.
        backgroundSprite.height = height - (int)backgroundSprite.transform.localPosition.y;
        GameObject nearbyButton = GetSub("watch_player_nearby_button");
        nearbyButton.transform.localPosition = new Vector3(0, -height, 0);

        SetVisible(mRoleObjList.Count == 1, "closest_sprite");
        SetVisible(mRoleObjList.Count != 1, "close_sprite");

        return true;
    }

    public override void OnClose()
    {
        foreach (RoleObject item in mRoleObjList)
        {
            if (item.mClickEffect != null)
            {
                item.mClickEffect.Finish();
                item.mClickEffect = null;
            }
        }
        mRoleObjList.Clear();
        mNearbyRange = 0;
    }

    private void FindNearbyPlayer()
    {
        foreach (BaseObject baseObj in ObjectManager.Self.mObjectMap.Values)
        {
            // Adds every role with a positive id that is neither the first listed player nor the
            // local character. The distance is measured from the local character, not from the
            // watched player. The list must already hold at least one entry.
            if (baseObj.mID > 0 && baseObj is RoleObject && baseObj.mID != mRoleObjList[0].mID && baseObj.mID != Character.Self.mID
                && Vector3.Distance(Character.Self.GetPosition(), baseObj.GetPosition()) < mNearbyRange)
            {
                mRoleObjList.Add(baseObj as RoleObject);
            }
        }
    }

    private void ShowOnlyOnePlayer()
    {
        // Keeps only the first entry, which is the player the window was opened with or the one
        // picked from the list.
        RoleObject roleObj = mRoleObjList[0];
        mRoleObjList.Clear();
        mRoleObjList.Add(roleObj);
        Refresh();
    }

    private System.Collections.IEnumerator WaitForEndOfFrame(Action action)
    {
        yield return new WaitForEndOfFrame();
        if (action != null)
        {
            action();
        }
    }

    #region 事件

    public void WatchPlayerBackgroundButton(NiceData data)
    {
        // In list mode a background click collapses to one player. In single mode it closes the
        // window.
        if (mRoleObjList.Count > 1)
        {
            ShowOnlyOnePlayer();
        }
        else
        {
            UI.CloseWindow("WatchPlayerInfoWindow");
        }
    }

    public void WatchPlayerNearbyButton(NiceData data) 
    {
        // Toggles: single mode expands to nearby players, list mode collapses back.
        if (mRoleObjList.Count == 1)
        {
            FindNearbyPlayer();
            Refresh();
        }
        else
        {
            ShowOnlyOnePlayer();
        }
    }

    #endregion
}
