/*
 * Lets the player pick a game server from LoginProcess.mServerInfoTable. Open finds the highest
 * server ID, then fills the left grid with a recommended tab plus one tab for each group of ten
 * IDs that holds a server, highest group first. It fills the right grid with recommendations. Tabs
 * carry INDEX, which is -1 for the recommended tab, and SelectPage reads it to refill the right
 * grid. Server entries carry SERVER_ID, and SelectServer reads it to store and save the choice,
 * close this window and open LoginWindow.
 */
using UnityEngine;

public class ServerSelectWindow : tWindow
{
    private int mMaxServerID = 0;

    public override void Init()
    {
        Logic.EventCenter.StaticRegister("Button_select_server_button", new WindowEventFactory(this, "SelectServer"));
        Logic.EventCenter.StaticRegister("Button_change_server_type_button", new WindowEventFactory(this, "SelectPage"));
    }

    public override void Close()
    {
        // base.Close runs only in the finish callback of the scale-out tween.
        PlayTweenScaleAnim(mWinPrefabName, false, null, () => { base.Close(); });
    }

    /// <summary>
    /// Setting MaxCount to 0 empties both grids; Open uses this when the server table is missing or
    /// empty.
    /// </summary>
    public void Clear()
    {
        UIGrid leftGrid = GameCommon.FindComponent<UIGrid>(mGameObjUI, "left_grid");
        if (leftGrid != null)
        {
            leftGrid.MaxCount = 0;
        }

        UIGrid rightGrid = GameCommon.FindComponent<UIGrid>(mGameObjUI, "right_grid");
        if (rightGrid != null)
        {
            rightGrid.MaxCount = 0;
        }
    }

    public override void Open(object param)
    {
        base.Open(param);

        PlayTweenScaleAnim(mWinPrefabName, true, null, null);

        if (LoginProcess.mServerInfoTable == null || LoginProcess.mServerInfoTable.GetRecordCount() <= 0)
        {
            Clear();
            return;
        }

        int maxServerID = 0;
        foreach (DataTable.DataRecord record in LoginProcess.mServerInfoTable.GetAllRecord().Values)
        {
            // Column 0 of each record is taken as the server ID.
            int id = record[0];

            if (id > maxServerID)
                maxServerID = id;
        }
        
        mMaxServerID = maxServerID;
        
        UIGrid leftGrid = GameCommon.FindComponent<UIGrid>(mGameObjUI, "left_grid");
        UIGrid rightGrid = GameCommon.FindComponent<UIGrid>(mGameObjUI, "right_grid");
        if (leftGrid == null || rightGrid == null)
        {
            LOG.logError("UIGrid 未找到");
            return;
        }

        leftGrid.hideInactive = true;
        rightGrid.hideInactive = true;
        int needServerCountHaveAll = (LoginProcess.mServerInfoTable.GetRecordCount() + 10 - 1) / 10;

        // Slot 0 of the left grid is the recommended tab, tagged INDEX -1.
        leftGrid.MaxCount = 1;
        GameObject allGameObject = leftGrid.GetChild(0).gameObject;

        SetBtnData(allGameObject, "change_server_type_button", "INDEX", -1);
        {
            UILabel[] labelNames = allGameObject.GetComponentsInChildren<UILabel>(true);
            foreach (UILabel labelName in labelNames)
            {
                labelName.text = GameCommon.Translate("推荐");
            }
        }

        // Pages hold ten IDs each and the count rounds up: a highest ID of 23 gives 3 pages, for
        // 21–30, 11–20 and 1–10, and the tabs are added from the highest page down.
        int maxPageCount = (maxServerID + 9) / 10;
        for (int i = maxPageCount; i > 0; --i)
        {
            int curPageStartIndex = i * 10;

            bool bHaveData = false;

            // A page gets a tab only if at least one ID in its range has a record; the scan stops
            // at the first hit.
            for (int startIndex = curPageStartIndex; startIndex > curPageStartIndex - 10; --startIndex)
            {
                DataTable.DataRecord record = LoginProcess.mServerInfoTable.GetRecord(startIndex);

                if (record != null)
                {
                    bHaveData = true;
                    break;
                }
            }

            if (bHaveData)
            {
                leftGrid.MaxCount = leftGrid.MaxCount + 1;

                Transform tGridItem = leftGrid.GetChild(leftGrid.MaxCount - 1);
                if (tGridItem != null)
                {
                    GameObject goItem = tGridItem.gameObject;

                    {
                        UILabel[] labelNames = goItem.GetComponentsInChildren<UILabel>(true);
                        foreach (UILabel labelName in labelNames)
                        {
                            // For example, page 3 is labeled with 21 and 30 through the translated
                            // range format.
                            labelName.text = string.Format(GameCommon.Translate("{0}~{1}区"), curPageStartIndex - 9, curPageStartIndex);
                        }
                    }

                    SetBtnData(goItem, "change_server_type_button", "INDEX", i);
                }
            }
        }

        ShowTuiJianServerInfo(rightGrid);
    }

    /// <summary>
    /// Fills one grid item from a server record. With a null record, the item shows an empty number
    /// and a translated "none" name, and the state badge is hidden.
    /// </summary>
    void ShowServerInfo(UIGrid gird, int itemIndex, DataTable.DataRecord serverInfo)
    {
        Transform tGridItem = gird.GetChild(itemIndex);
        if (tGridItem != null && serverInfo != null)
        {
            string maintainStr = string.Empty;
            // A GS_COUNT of zero or less appends a translated maintenance tag to the name.
            if (serverInfo.GetInt("GS_COUNT") <= 0)
            {
                maintainStr = GameCommon.Translate("[维护中]");
            }


            GameCommon.SetUIText(tGridItem.gameObject, "server_num", string.Format("{0}", serverInfo.GetString("ID")));
            GameCommon.SetUIText(tGridItem.gameObject, "server_nmae", serverInfo.GetString("SERVER_NAME") + maintainStr);
            GameCommon.SetUISprite(tGridItem.gameObject, "state_icon", "LoginUIAtlas", GetServerStateIcon(serverInfo.GetInt("GS_COUNT"), serverInfo.GetInt("ONLINE")));
            SetBtnData(tGridItem.gameObject, "select_server_button", "SERVER_ID", serverInfo.GetInt("ID"));

            int tempState = serverInfo.GetInt("STATE");
            // The four listed states get a badge sprite named after the numeric state value; any
            // other state hides the badge.
            switch ((SERVER_SHOW_STATE)tempState)
            {
                case SERVER_SHOW_STATE.SHOW_STATE_NEW:
                case SERVER_SHOW_STATE.SHOW_STATE_TUIJIAN:
                case SERVER_SHOW_STATE.SHOW_STATE_FULL:
                case SERVER_SHOW_STATE.SHOW_STATE_HOT:
                    {
                        GameCommon.SetUISpriteEx(tGridItem.gameObject, "show_state", "LoginUIAtlas", string.Format("dl3_jb{0}", tempState), true);
                        GameCommon.SetUIVisiable(tGridItem.gameObject, "show_state", true);
                    }
                    break;
                default:
                    {
                        GameCommon.SetUIVisiable(tGridItem.gameObject, "show_state", false);
                    }
                    break;
            }
        }
        else if (tGridItem != null)
        {
            GameCommon.SetUIText(tGridItem.gameObject, "server_num", string.Empty);
            GameCommon.SetUIText(tGridItem.gameObject, "server_nmae", GameCommon.Translate("无"));

            GameCommon.SetUIVisiable(tGridItem.gameObject, "show_state", false);
        }
    }

    /// <summary>
    /// No game servers gives dl3_12. Otherwise the online count decides: up to 50 gives dl3_15, 51
    /// to 399 gives dl3_13, and 400 or more gives dl3_14.
    /// </summary>
    public static string GetServerStateIcon(int gsCount,int onlineCount)
    {
        string icon = "dl3_13";
        if (gsCount <= 0)
        {
            icon = "dl3_12";
        }
        else
        {
            int onlineCountStandDraw = onlineCount;
            if (onlineCountStandDraw <= 50)
            {
                icon = "dl3_15";
            }
            else if (onlineCountStandDraw < 400)
            {
                icon = "dl3_13";
            }
            else
            {
                icon = "dl3_14";
            }
        }
        return icon;
    }

    void ShowTuiJianServerInfo(UIGrid rightGrid)
    {
        rightGrid.MaxCount = 0;

        // 上次登陆的服务器
        if (LoginProcess.mSelectServerInfo != null)
        {
            rightGrid.MaxCount = 1;
            ShowServerInfo(rightGrid, 0, LoginProcess.mSelectServerInfo);
        }

        // After the remembered server, the highest IDs are added in descending order until four
        // entries exist. For example, with server 7 selected and a highest ID of 10, the list is
        // 7, 10, 9, 8.
        for (int i = mMaxServerID; i > 0; --i)
        {
            if (rightGrid.MaxCount >= 4)
                break;

            DataTable.DataRecord record = LoginProcess.mServerInfoTable.GetRecord(i);
            // The record is compared by reference with the selected one, so the remembered server
            // is not listed twice.
            if (record != null && record != LoginProcess.mSelectServerInfo)
            {
                rightGrid.MaxCount = rightGrid.MaxCount + 1;
                ShowServerInfo(rightGrid, rightGrid.MaxCount - 1, record);
            }
        }
    }

    void ShowServerArea(int index)
    {
        UIGrid rightGrid = GameCommon.FindComponent<UIGrid>(mGameObjUI, "right_grid");
        if (rightGrid == null || LoginProcess.mServerInfoTable == null)
            return;

        rightGrid.MaxCount = 0;

        // The page number times ten is the top ID of the page; page 2 lists every existing server
        // from ID 20 down to 11.
        int curPageStartIndex = index * 10;
        for (int startIndex = curPageStartIndex; startIndex > curPageStartIndex - 10; --startIndex)
        {
            DataTable.DataRecord record = LoginProcess.mServerInfoTable.GetRecord(startIndex);

            if (record != null)
            {
                rightGrid.MaxCount = rightGrid.MaxCount + 1;
                ShowServerInfo(rightGrid, rightGrid.MaxCount - 1, record);
            }
        }
    }

    public void SelectPage(tNiceData butData)
    {
        int page = (int)butData["INDEX"];
        // A negative INDEX is the recommended tab.
        if (page < 0)
        {
            UIGrid rightGrid = GameCommon.FindComponent<UIGrid>(mGameObjUI, "right_grid");
            if (rightGrid != null)
            {
                ShowTuiJianServerInfo(rightGrid);
            }
        }
        else
        {
            ShowServerArea(page);
        }
    }

    public void SelectServer(tNiceData butData)
    {
        int serverID = (int)butData["SERVER_ID"];

        if (LoginProcess.mServerInfoTable != null)
        {
            // Looks up the chosen record by ID and stores it for the login window; the ID is saved
            // as well. The window closes and LoginWindow opens even when the table is null.
            LoginProcess.mSelectServerInfo = LoginProcess.mServerInfoTable.GetRecord(serverID);

            LoginGameServerEvent.SaveSelectServerID(serverID);
        }
        
        Close();

        UI.OpenWindow("LoginWindow");
    }
}
