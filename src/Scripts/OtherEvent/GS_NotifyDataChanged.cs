/*
 * Reads the ID field, narrowed to a byte, then reports the event handled.
 */
using Logic;
using UnityEngine;
using DataTable;

public class GS_NotifyDataChanged : DefaultEvent
{
    public override bool _DoEvent()
    {
        uint result = (byte)get("ID");
        return true;
    }
};
