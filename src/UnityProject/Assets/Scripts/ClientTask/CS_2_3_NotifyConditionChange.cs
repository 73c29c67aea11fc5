/*
 * Passes a change to a task's condition info, keyed by task name, to the client task data.
 */
using UnityEngine;

public class SC_NotifyConditionChange : Logic.CEvent
{
    public SC_NotifyConditionChange()
    { }

    public override bool _DoEvent()
    {

        string taskName = getString("NAME");
        string info = getString("INFO");

        CharacterGameData.Self.mClientTaskData.ChangeTaskNumInfo(taskName, info);

        return true;
    }
}
