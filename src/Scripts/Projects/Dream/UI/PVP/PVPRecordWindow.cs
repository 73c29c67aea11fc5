/*
 * Lists the player's PVP battle history. On open it empties the grid and sends
 * CS_RequestPVPRecord; the reply reaches OnRequestData through the handler registered in Init. A
 * coroutine then fills the grid: first up to seven visible rows, then the rest after a short wait.
 * SetOneSlot builds each row's sentence from the record's mode, result and ranking change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using System.ComponentModel;
using Utility;
using DataTable;

class PVPRecordWindow : tWindow
{
    public override void Init()
    {
        Net.Register("CS_RequestPVPRecord", new WindowNetEventFactory(this, "OnRequestData"));
        Net.Register("Button_pvp_record_back_button", new WindowEventFactory(this, "OnReturnPVPWindow"));
    }

    /// <summary>
    /// Back button: closes this window, restores the PVP window's buttons if that window is open,
    /// and opens PVPPlayerWindow.
    /// </summary>
    public void OnReturnPVPWindow(object p)
    {
        Close();
        PVPWindow wnd = UI.GetWindow("PVPWindow") as PVPWindow;
        if (wnd != null && wnd.IsOpen())
        {
            wnd.VisibleButton(true);
        }
        UI.OpenWindow("PVPPlayerWindow");
    }

    public override void OnOpen()
    {
        UIGrid grid = GetComponentInChildren<UIGrid>("grid");
        if (grid != null)
        {
            grid.MaxCount = 0;
        }
        var e = Net.StartEvent("CS_RequestPVPRecord");
        e.Start();
    }

    public void OnRequestData(Logic.tEvent resp, Logic.tEvent request)
    {
        NiceTable recordTable = resp.getTable("RCORD_TABLE");
        if (recordTable != null)
        {
            this.StartCoroutine(SetGrid(recordTable));
        }
        else
        {
            LOG.logError("error :pvp record is null");
        }       
    }

    private IEnumerator SetGrid(NiceTable recordTable)
    {
        UIScrollView scrollView = GetComponent<UIScrollView>("scroll_view");
        if(scrollView == null)
        {
            LOG.logError("error :get not UIScrollView Component");
            yield break;
        }
        // The scroll view and its clipping panel are returned to the start before rows are
        // rebuilt, so a new list begins at its first row.
        scrollView.ResetPosition();
        UIPanel panel = scrollView.gameObject.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.clipOffset = Vector2.zero;
            panel.transform.localPosition = new Vector3(100, -67, 0);
        }
        UIGrid grid = GetComponent<UIGrid>("grid");
        if (grid == null)
        {
            LOG.logError("error :get not UIGrid Component");
            yield break;
        }

        List<DataRecord> recordList = new List<DataRecord>();
        foreach(DataRecord data in recordTable.GetAllRecord().Values)
        {
            recordList.Add(data);
        }
        int count = recordTable.GetRecordCount();
        // Only up to seven rows are filled before the wait. For example, 12 records gives 7 rows
        // now and 5 after the pause.
        int maxCount = Math.Min(count, 7);
        List<Transform> trans = grid.GetChildList();
        // The first seven existing children are moved back to the origin so their old positions do
        // not show before Reposition.
        for (int i = 0; i < 7; i++)
        {
            if (i < trans.Count)
            {
                trans[i].localPosition = Vector3.zero;
            }
        }
        grid.MaxCount = maxCount;
        
        trans = grid.GetChildList();  
        for (int i = 0; i < maxCount; i++)
        {
            GameObject obj = trans[i].gameObject;
            // Rows take records in reverse of the table's enumeration order. With 12 records, row
            // 0 shows recordList[11] and row 11 shows recordList[0]. This relies on the grid
            // having at least MaxCount children once MaxCount is set.
            DataRecord re = recordList[count - i - 1];
            if (obj == null || re == null) 
            {
                continue;
            }
            SetOneSlot(obj, re);            
        }

        // A single short wait comes before Reposition and before the grid grows to the full record
        // count.
        yield return new WaitForSeconds(0.05f);
        grid.Reposition();
        grid.MaxCount = count;
        trans = grid.GetChildList();
        for (int i = maxCount; i < count; i++)
        {
            GameObject obj = trans[i].gameObject;
            DataRecord re = recordList[count - i - 1];
            if (obj == null || re == null)
            {
                continue;
            }
            SetOneSlot(obj, re);            
        }
    }

    private void SetOneSlot(GameObject obj, DataRecord re)
    {
        // A RESULT of 1 is a win. A MODE of 1 means the player issued the challenge; any other
        // mode means the player was challenged.
        bool isWin  = (int)re["RESULT"] == 1;
        string name = (string)re["OTHER_NAME"];
        // The opponent's name is wrapped in NGUI colour markup, as are the ranking numbers below.
        name = string.Format("[FAC33CFF]{0}[-]", name);
        string text;
        if ((int)re["MODE"] == 1)
        {
            text = GameCommon.Translate("您挑战了玩家 ") + name + ",";
            if (isWin)
            {
                text += GameCommon.Translate("并战胜了对手,");
            }
            else
            {
                text += GameCommon.Translate("输掉了战斗,");
            }
        }
        else 
        {
            text = GameCommon.Translate("玩家 ") + name + GameCommon.Translate(" 向您挑战,");
            if (isWin)
            {
                text +=GameCommon.Translate("您获得胜利,");
            }
            else
            {
                text += GameCommon.Translate("您输掉了战斗,");
            }
        }
        // The sign of RANKING gives the direction. Positive means the rank rose to that value,
        // negative means it fell to the absolute value (-15 shows 15), and zero means no change.
        int recordCount = (int)re["RANKING"];
        if(recordCount != 0)
        {
            if (recordCount > 0)
            {
                text += GameCommon.Translate("名次上升到") + string.Format("[FAC33CFF]{0}[-]", recordCount);
            }
            else
            {
                text += GameCommon.Translate("名次下降到") + string.Format("[FAC33CFF]{0}[-]", -recordCount);
            }
        }
        else
        {
            text += GameCommon.Translate("名次没有变化");
        }
        GameCommon.SetUIText(obj, "describle_info", text); 
        // Exactly one of the win and fail icons ends up visible.
        GameCommon.SetUIVisiable(obj, isWin, new string[] { "win_icon" });
        GameCommon.SetUIVisiable(obj, !isWin, new string[] { "fail_icon" });
    } 
}
