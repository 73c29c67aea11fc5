/// <summary>
/// Handles the server event that creates the main character. It builds an eCHARACTER object from
/// the event's ID, enables camera tracking, and copies gender, config, HP, level, position, speed,
/// camp, name and DBID from the event fields. For an ActiveObject it also seeds mRandom from W and
/// Z, applies any DATA payload, and rebuilds the model parts of worn equipment before setting the
/// captain logo. The static fields hold the UDP notify and skip events shared with the handlers in
/// NetEvent; _OnEnterSceneStartUDPConnect finishes any earlier notify event before starting a new
/// one.
/// </summary>
public class SC_CreateMainCharacter : Logic.CEvent
{
	public static Logic.tEvent mSkipUDPStateEvent = null;
	public static Logic.tEvent mNotifyUDPInfoEvent = null;

	public SC_CreateMainCharacter()
	{
	}

#region Old Code
	public static void StartUDPConnect()
	{

	}

	public static void _OnEnterSceneStartUDPConnect()
	{
		//关闭NotifyUDPInfo
		if (mNotifyUDPInfoEvent != null)
		{
			mNotifyUDPInfoEvent.Finish();
		}
		mNotifyUDPInfoEvent = Logic.EventCenter.Start("TM_NotifyUDPInfoEvent");
		mNotifyUDPInfoEvent.DoEvent();
	}
#endregion

	public override bool _DoEvent()
	{
		int id = (int)@get("ID");
		BaseObject ret = ObjectManager.Self.CreateObject(OBJECT_TYPE.eCHARACTER, id);
		if (ret != null)
		{
            ((CameraTrack)UnityEngine.Camera.main.GetComponent<CameraTrack>()).enabled = true;

			int gender = (int)@get("GENDER");
			if (ret is RoleObject)
			{
				((RoleObject)ret).mCharGender = (CHAR_GENDER)gender;
			}

			ret.Init((int)@get("CONFIG"), 1);
			ret.SetMaxHp((int)@get("MAX_HP"));
			ret.SetHp((int)@get("HP"));
			ret.SetLevel((int)@get("LEVEL"));

			float px = (float)@get("X");
			float py = (float)@get("Y");
			ret.SetPositionByServer(new UnityEngine.Vector3(px, py));
			ret.SetMoveSpeed((float)@get("MOVE_SPEED"));
            ret.SetConfigMoveSpeedX((float)@get("MOVE_SPEED"));
			ret.SetCamp((int)@get("CAMP"));
			ret.mName = (string)@get("NAME");
			ret.mDBID = (int)@get("DBID");

            // 开始主角UDP连接
			StartUDPConnect();

			ActiveObject active = ret as ActiveObject;
			if (active != null)
			{
				// W and Z are read as int and reinterpreted as uint, so negative values keep their
				// bit pattern.
				uint w = ( uint )( int )@get( "W" );
				uint z = ( uint )( int )@get( "Z" );
				active.mRandom.SetSeed( w, z );

				NiceData niceData = getObject("DATA") as NiceData;
				if (niceData != null)
				{
					active.SetReceievedData(niceData);
				}

				// 主角的时装等部件信息是放在NetObject里(看上面代码)的,不是在EquipData里
				Character.Self.InitChangeModelPartDataWhenEmpty();

				foreach (EquipData data in CharacterGameData.Self.mRoleEquipData.mRoleIsUsingEquipDataList)
				{
					DataTable.DataRecord equipRecord = data.mConfigRecord;
					if (equipRecord != null)
					{
						int changeIndex = (int)equipRecord["CHANGE_INDEX"];
						int changePart = (int)equipRecord["CHANGE_PART"];
						// Only equipment whose config has nonzero CHANGE_INDEX and CHANGE_PART
						// changes the model. Its part is registered with a priority taken from the
						// item TYPE and then applied at once.
						if (changeIndex != 0 && changePart != 0)
						{
							int itemType = (int)equipRecord["TYPE"];
							Character.Self.AddUseEquip(itemType, data.mIndex);
							Character.Self.AddOrRemoveChangeModelPartData(changePart, UICommon.GetEquipShowPriority(itemType), changeIndex);
							Character.Self.StartChangeModelPart(changePart);
						}
					}
					else
					{
						LOG.logError("EquipConfig DataRecord is null >>>" + data.mIndex.ToString());
					}
				}
			}

			Character.Self.ShowCaptainLogo((bool)@get("IS_LEADER"));
		}
		return true;
	}
}
