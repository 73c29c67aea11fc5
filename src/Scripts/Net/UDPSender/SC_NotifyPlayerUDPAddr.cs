/// <summary>
/// Handles a player's UDP address notice: reads PLAYER_ID and UDP_ADDR and stores the address on
/// that RoleObject, skipping IDs that find no RoleObject.
/// </summary>
public class SC_NotifyPlayerUDPAddr : Logic.CEvent
{
	public SC_NotifyPlayerUDPAddr()
	{
		
	}

	/// <summary>
    // 玩家ID	xlong
    // 玩家UDP端口	xlong
	/// </summary>
	public override bool _DoEvent()
	{
		int nPlayerId = (int)get("PLAYER_ID");
		ulong nUDPAddr = (ulong)get("UDP_ADDR");
		RoleObject pObj = ObjectManager.Self.FindObjectByDBID(nPlayerId) as RoleObject;
		if (pObj != null)
		{
			pObj.mUDPAddr = nUDPAddr;
		}

		return true;
	}
};
