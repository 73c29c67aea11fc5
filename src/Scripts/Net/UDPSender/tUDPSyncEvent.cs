/*
 * Sends an event over UDP from one shared static 1400-byte buffer: it writes the player's DBID,
 * the scene ID and a placeholder short, serializes the event through Net.gNetEventCenter, appends
 * the incremented scene UDP message code, then patches the length. Nothing is sent when UDP is not
 * ready, when there is no scene, or when serialization fails.
 */
using Logic;

/// <summary>
/// 负责代替发出事件的发送
/// </summary>
public class tUDPSyncEvent
{
	static DataBuffer mSendData = new DataBuffer(1400);
    static int UDPMSG_HEAD_SIZE = 10;	// UDP的头的大小， ObjectID, SceneId, UPDMsgCode, MsgSize

    public static void Start(Logic.tEvent evt)
    {
        if (!Character.mbUDPReadyOK)
        {
            LOG.logError("UDP 未准备好, 就使用UDP发送事件");
            return;
        }

		mSendData.seek(0);
		mSendData.write(Character.Self.mDBID);
		
		if (GameScene.Self != null)
		{
			mSendData.write(GameScene.Self.mSceneID);
			mSendData.write((short)0);		// UPDMSGCODE
			if (Net.gNetEventCenter.SerializeMsg(evt, ref mSendData))
            {
                mSendData.write(++GameScene.Self.mUDPMsgCode);
                int writeTell = mSendData.tell();
                if (writeTell > 1400) // UDP的大小是1400
                {
                    LOG.logError(evt.GetEventName() + "UDP send size more then 1400");
                }
                // Offset 8 assumes the DBID and scene ID fill the first 8 bytes; for example,
                // writeTell 58 stores a length of 48.
                mSendData.seek(8);
                mSendData.write((short)(writeTell - UDPMSG_HEAD_SIZE));
                UDPMessageNet.Send(mSendData, 0, writeTell);
            }
			else
			{
				LOG.logError("序列事件失败 >" + evt.GetEventName());
			}
		}
    }
}
