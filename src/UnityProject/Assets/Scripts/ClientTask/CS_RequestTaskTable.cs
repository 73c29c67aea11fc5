/*
 * Reads TASK_TABLE from the response into the current character's accepted task list, then
 * finishes the request.
 */
using DataTable;

// 请求已接任务列表 (进入城镇时), 服务器回复 TASK_TABLE
public class CS_RequestTaskTable : Logic.tNetEvent
{
    public override void _OnResp(Logic.tEvent respEvent)
    {
        NiceTable taskTable = respEvent.getTable("TASK_TABLE");
        CharacterGameData.Self.mClientTaskData.UpdateAcceptedList(taskTable);
        Finish();
    }
}
