/*
 * Two button event handlers that each read an Action stored under "ACTION" in the event data,
 * invoke it when present, and always report the event as handled.
 */
using System;
using Logic;
using UnityEngine;

class Button_handbook_type_button : CEvent
{
    public override bool _DoEvent()
    {
        Action action = getObject("ACTION") as Action;
        if (action != null)
        {
            action();
        }
        return true;
    }
}

class Button_handbook_single_button : CEvent
{
    public override bool _DoEvent()
    {
        Action action = getObject("ACTION") as Action;
        if (action != null)
        {
            action();
        }
        return true;
    }
}
