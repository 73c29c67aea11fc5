/*
 * Sends the client version and resource MD5, then waits up to 10 seconds for a reply. On a reply
 * it saves every returned file that carries data and restarts the game. A reply without the table
 * only shows a failure message, while a timeout shows a message and restarts.
 */
using Core;
using Logic;

/// <summary>
/// 向资源服务器请求更新资源
/// 回复的表 RESOURCES_LIST 每行: NAME 文件名, DATA 文件数据; 保存后重启游戏
/// </summary>
public class CS_RequestResourcesList : tNetEvent
{
    public override bool _DoEvent()
    {
        set("VER", CommonParam.ClientVer);
        set("RES_MD5", ResourceManager.GetResourcesMD5());
        WaitTime(10f);
        return true;
    }

    public override void _OnResp(tEvent respEvent)
    {
        // Stops the wait timer so _OnTimeOver does not also run after a reply.
        StopWaitTime();

        DataTable.NiceTable resList = respEvent.getTable("RESOURCES_LIST");
        if (resList == null)
        {
            UI.ShowTopMessage(GameCommon.Translate("资源更新失败"));
            return;
        }

        GlobalModule.ReadyUpdateResources();
        foreach (DataTable.DataRecord record in resList.GetAllRecord().Values)
        {
            DataBuffer data = record.getObject("DATA") as DataBuffer;
            // Rows whose DATA is not a DataBuffer are skipped.
            if (data != null)
            {
                ResourceManager.Self.SaveUpdateFile(record.getString("NAME"), data.mData);
            }
        }

        UI.ShowTopMessage(GameCommon.Translate("资源更新完成"));
        GlobalModule.RestartGame();
    }

    public override void _OnTimeOver()
    {
        UI.ShowTopMessage(GameCommon.Translate("资源更新超时"));
        GlobalModule.RestartGame();
    }
}
