/*
 * Handles an incoming notice event by reading its "DATA" payload. GM notices go only to the GM
 * notify window. Every other notice is queued on the regular notify window, and arena notices
 * first append a record to the arena notice table.
 */
using Logic;
using UnityEngine;

public class SC_NotifyNotice : CEvent
{
    public SC_NotifyNotice() : base()
    {
    }
	public override bool _DoEvent()
	{
        NiceData niceData = getObject("DATA") as NiceData;
        // With no payload the event returns false and no window receives it.
        if(niceData == null)
        {
            return false;
        }

        // GM 公告
        bool isGm = (bool)niceData.get("GM");
        if(isGm)
        {
            NotifyGMWindow notifyWin = UI.GetWindow("NotifyGMWindow") as NotifyGMWindow;
            if (notifyWin != null)
            {
                notifyWin.AddNotify(this);
            }
            return true;
        }

        // ----------------------------------------------
        // 竞技跑马灯红点
        bool isArena = (bool)this.get("IS_ARENA");
        // IS_ARENA and INDEX come from the event itself, while the names and ARENA_ID come from
        // the payload.
        if(isArena)
        {
            DataTable.NiceTable noticeTable = DataCenter.GetArenaNoticeTable();
            int index = 0;
            // mTableIndex holds the next record key as a string, and an unparsable value restarts
            // it at 1. For example, "3" creates record 3 and stores "4" back.
            if(!int.TryParse(noticeTable.mTableIndex, out index))
            {
                index = 1;
            }

            DataTable.DataRecord arenaRecord = noticeTable.CreateRecord(index++);
            arenaRecord.set("ARENA_ID", (int)niceData["ARENA_ID"]);
            arenaRecord.set("PLAYER_NAME", (string)niceData["PLAYER_NAME"]);
            arenaRecord.set("OTHER_NAME", (string)niceData["OTHER_NAME"]);
            arenaRecord.set("NOTICE_INDEX", (int)this.get("INDEX"));

            noticeTable.mTableIndex = index.ToString();
        }

		NotifyWindow notifyWin2 = UI.GetWindow("NotifyWindow") as NotifyWindow;
		if(notifyWin2 != null)
		{
			notifyWin2.AddNotify(this);
		}
        return true;
    }
}
