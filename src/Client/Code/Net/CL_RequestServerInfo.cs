/*
 * Requests the server list and announcements from the login server and installs them. _DoEvent
 * sends the channel, IOS=false, the client version and the version code with a 10-second wait. The
 * reply's INFO buffer starts with two ints, the unpacked and packed lengths, and the packed data
 * follows from byte 8. It is unpacked, restored as a NiceTable and stored in
 * LoginProcess.mServerInfoTable before LoginWindow opens. An unpack or restore failure restarts
 * the game, as does a missing INFO with a RESULT other than 105. Announcements from ANNO_DATA then
 * replace the AnnouncementWindow state.
 */
using Logic;
using MyTest;
using Core;
using UnityEngine;

public class CL_RequestServerInfo:tNetEvent
{
    public override bool _DoEvent()
    {
        set("QU_DAO",CommonParam.channelType());
        set("IOS",false);
        set("VER",CommonParam.ClientVer);
        set("CODE",CommonParam.VesionCode);
        WaitTime(10f);
        return true;
    }

    public override void _OnResp(tEvent respEvent)
    {
        DataBuffer tempBuffer = respEvent.getObject("INFO") as DataBuffer;
        if(tempBuffer != null)
        {
            tempBuffer.seek(0);
            int nCompressUnSignLen = 0;
            int nCompressCompressSignLen = 0;
            tempBuffer.read(out nCompressUnSignLen);
            tempBuffer.read(out nCompressCompressSignLen);
            // The target buffer is sized by the unpacked length from the header; e.g. a header of
            // 4096 and 1200 sizes it to 4096 and unpacks 1200 bytes starting at offset 8.
            DataBuffer NiceTableBuffer = new DataBuffer(nCompressUnSignLen);
            if (MyTest.ZipTool.RestoreZipData(tempBuffer.mData, 8, nCompressCompressSignLen, ref NiceTableBuffer.mData, nCompressUnSignLen) == false)
            {
                UI.ShowTopMessage(GameCommon.Translate("游戏分区信息数据解压失败"));
                LOG.logError("游戏分区信息数据解压失败");
                GlobalModule.RestartGame();
                return;
            }
            NiceTableBuffer.seek(0);
            DataTable.NiceTable tempNetTable = new DataTable.NiceTable();
            if (tempNetTable.restore(ref NiceTableBuffer))
            {
                LoginProcess.mServerInfoTable = tempNetTable;
                UI.OpenWindow("LoginWindow");
            }
            else
            {
                UI.ShowTopMessage(GameCommon.Translate("登陆服务器回复分区信息错误"));
                LOG.logError("登陆服务器回复分区信息错误");
                GlobalModule.RestartGame();
                return;
            }
        }
        else
        {
            int nResult = (int)respEvent["RESULT"];
            // Code 105 only shows a message, then falls through to the announcement step without
            // opening LoginWindow or restarting.
            if(nResult == 105) 
            {
                UI.ShowTopMessage(GameCommon.Translate("服务器维护中"));
            }
            else 
            {
                UI.ShowTopMessage(GameCommon.Translate("登陆服务器未回复分区信息"));
                LOG.logError("登陆服务器未回复分区信息");
                GlobalModule.RestartGame();
                return;
            }
        }
        // Old announcements are cleared before reading, so a reply without ANNO_DATA leaves none.
        AnnouncementWindow.msAnnouncementTableFromServer = null;
        AnnouncementWindow.msValidAnnouncements.Clear();
        DataBuffer announcementBuffer = respEvent.getData("ANNO_DATA") as DataBuffer;
        if (announcementBuffer != null)
        {
            DataTable.NiceTable tmpAnnTable = new DataTable.NiceTable();
            announcementBuffer.seek(0);
            tmpAnnTable.restore(ref announcementBuffer);
            // Only a table with at least one record is installed; filtering runs before the
            // display and button refresh that depend on it.
            if (tmpAnnTable.GetRecordCount() > 0)
            {
                AnnouncementWindow.msAnnouncementTableFromServer = tmpAnnTable;
                AnnouncementWindow.FilterOutValidAnnouncementAtCurrentMoment();
                AnnouncementWindow.ShowAnnouncementInfExists();
                LoginWindow.RefreshAnnouncementButton();
                RegisterAccountWindow.RefreshAnnouncementButton();
            }
        }
    }
}
