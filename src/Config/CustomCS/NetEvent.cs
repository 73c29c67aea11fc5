/// <summary>
/// Runs the UDP handshake for the main character. TM_NotifyUDPInfoEvent reopens UDP to the TCP
/// server's IP and port and sends the negated character DBID. SC_NotifyReceiveUDPInfo is the
/// server's reply: it finishes that notify event and either disables UDP or marks it ready. When
/// ready, it starts TM_SkipUDPStateEvent, which resends an int zero every 3 seconds. Both running
/// events are kept in SC_CreateMainCharacter's static fields so that a later reply can finish them.
/// </summary>
public class TM_NotifyUDPInfoEvent : Logic.CEvent	// 定时通知UDP连接信息
{
    private int mCount = 0;

	public override bool _DoEvent()
	{
		Character.mbUDPReadyOK = false;
        Logic.TcpClientNet tcpNet = Net.gNetEventCenter.mNetTool as Logic.TcpClientNet;
        if (tcpNet == null)
            return true;

		UDPMessageNet.Close();
		UDPMessageNet.Init(new PlayerUDPNet());
        UDPMessageNet.Connect(tcpNet.GetIP(), tcpNet.GetPort());
        
		_OnTimeOver();
		return true;
	}

	public override void _OnTimeOver()
	{
		DataBuffer buffer = new DataBuffer(16);
		buffer.write(-Character.Self.mDBID);
		UDPMessageNet.Send(buffer, 0, buffer.tell());
        // mCount counts sends: _DoEvent makes the first, and WaitTime(3) schedules up to five
        // more, six in all. After the sixth, no further wait is set, and failure is shown if UDP
        // is still not ready.
        if (++mCount < 6)
        {
            WaitTime(3);
        }
        else if (!Character.mbUDPReadyOK)
        {
            GameMain.Show(GameCommon.Translate("UDP 未准备成功"));
        }
    }

    public override bool _OnFinish()
    {
        if (Character.mbUDPReadyOK)
        {
            GameMain.Show(GameCommon.Translate("UDP 准备OK"));
        }
        else
        {
            GameMain.Show(GameCommon.Translate("UDP 连接失败"));
        }
        return true;
    }
}

public class TM_SkipUDPStateEvent : Logic.CEvent	// 定时跳过UDP状态
{
	private DataBuffer mSendData = new DataBuffer(8);

	public override bool _DoEvent()
	{
		mSendData.seek(0);
		mSendData.write((int)0);
		_OnTimeOver();
		return true;
	}

	public override void _OnTimeOver()
	{
		UDPMessageNet.Send(mSendData, 0, mSendData.tell());
		WaitTime(3);
	}
}

public class SC_NotifyReceiveUDPInfo : Logic.CEvent	// 确认收到UDP连接信息
{
	public override bool _DoEvent()
	{
		//停止通知
		if (SC_CreateMainCharacter.mNotifyUDPInfoEvent != null)
		{
			SC_CreateMainCharacter.mNotifyUDPInfoEvent.Finish();
			SC_CreateMainCharacter.mNotifyUDPInfoEvent = null;
		}

		//停止上一个SkipUDPState
		if (SC_CreateMainCharacter.mSkipUDPStateEvent != null)
		{
			SC_CreateMainCharacter.mSkipUDPStateEvent.Finish();
		}

		if( ( bool )@get( "NO_USE_UDP" ) == true )
		{
			//不使用UDP
			Character.mbUDPReadyOK = false;
			LOG.log("Stop use udp");
		}
		else
		{
			Character.mbUDPReadyOK = true;
			LOG.log("UDP ready ok");

			//SkipUDPState
			SC_CreateMainCharacter.mSkipUDPStateEvent = Net.gNetEventCenter.StartEvent("TM_SkipUDPStateEvent");
			SC_CreateMainCharacter.mSkipUDPStateEvent.DoEvent();
		}

		return true;
	}
}
