/*
 * Shows GM notices. GetNotify returns the "TEXT" string from the payload of the first queued
 * event. It logs and returns null when the queue is empty or that entry is null.
 */
using Logic;
using UnityEngine;

public class NotifyGMWindow : NotifyWindow
{
    public NotifyGMWindow() : base()
    {
    }

    //---------------------------------------------------------------------------
    public override void Init()
    {
    }

    protected override string GetNotify()
    {
        if (mNotifyList.Count == 0)
        {
            LOG.logError("mNotifyList count == 0");
            return null;
        }

        CEvent cEvent = mNotifyList[0];
        if (cEvent == null)
        {
            LOG.logError("CEvent is null >>> mNotifyList[0]");
            return null;
        }

        NiceData niceData = cEvent.getObject("DATA") as NiceData;
        string strNotify = (string)niceData.get("TEXT");

        return strNotify;
    }
}
