/*
 * Reads TASK_TABLE from the response into the current character's can-accept task list, then
 * finishes the request.
 */
using DataTable;

// 请求可接任务列表, 服务器回复 TASK_TABLE
public class CS_RequestCanAcceptTaskTable : Logic.tNetEvent
{
    public override void _OnResp(Logic.tEvent respEvent)
    {
        NiceTable taskTable = respEvent.getTable("TASK_TABLE");
        CharacterGameData.Self.mClientTaskData.UpdateCanAcceptList(taskTable);
        Finish();
    }
}
