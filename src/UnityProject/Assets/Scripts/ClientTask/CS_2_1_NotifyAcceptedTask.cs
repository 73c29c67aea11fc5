/*
 * Handles a server notice of an accepted task: plays the sound configured under AcceptTask, then
 * passes the TASK_TABLE payload to the client task data.
 */
using UnityEngine;
using DataTable;

class SC_NotifyAcceptedTask : Logic.CEvent
{
    public SC_NotifyAcceptedTask()
    { }

    public override bool _DoEvent()
    {
        int soundId = (int)DataCenter.mGlobalConfig.GetData("AcceptTask", "VALUE");
        Sound.PlayAudioInMainCamera(soundId, "_AcceptTask", 0f, true);

        NiceTable receiveTable = getTable("TASK_TABLE");
        CharacterGameData.Self.mClientTaskData.AcceptOneTask(receiveTable);

        return true;
    }
}
