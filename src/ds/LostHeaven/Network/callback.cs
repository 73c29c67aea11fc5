/*
 * Defines client handlers for game network messages. Classes deriving from CEvent act on server
 * pushes in _DoEvent: they read named or indexed fields with get and update objects held by
 * ObjectManager.Self, GameScene.Self, CharacterGameData.Self or UI windows. Classes deriving from
 * tNetEvent are requests whose _OnResp reads the reply's RESULT code, then refreshes cached friend
 * or mail data or shows a top message. NetRequest lets callers attach response, timeout and
 * send-failure callbacks instead of subclassing. Some handlers start further requests, and the two
 * transform events run timed steps through WaitTime and _OnTimeOver.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using DataTable;
using GameDefine;
using ClientLocalMessages;

public class SC_SucceedUseProp : CEvent
{
    public SC_SucceedUseProp()
        : base()
    {
    }

    /// <summary>
    /// Finds the prop by the event's ID field and runs its success hook, then its finish hook with
    /// this event as argument; an unknown ID is ignored and the event still reports success.
    /// </summary>
    public override bool _DoEvent()
    {
        StageObject propObj = ObjectManager.Self.GetObject(get("ID")) as StageObject;
        if (null != propObj)
        { 
            propObj.OnSucceedUse();
            propObj.OnFinishUse(this);
        }
        return true;
    }
}

class SC_LockEnemy: CEvent
{
    public SC_LockEnemy() :
        base()
    {
    }
    
    /// <summary>
    /// Logs an error and returns true, so the message is consumed without touching any game object.
    /// </summary>
    public override bool _DoEvent()
    {
        LOG.logError("此消息已经不再使用");
        return true;
    }
}

/// <summary>
/// Spawns drop objects from a table of items sent by the server; the shared static msDropTable
/// supplies the column layout the received data is restored into.
/// </summary>
class SC_DropItems: tArrayDataNetEvent
{
    /// <summary>
    /// Positions must match the first four columns of msDropTable, since rows are read by these
    /// indices; CheckDropTable verifies this.
    /// </summary>
    enum EDropTable
    {
        ID,
        RES_TYPE,
        ITEM_ID,
        ITEM_NUM,
    }

    /// <summary>
    /// Indices of this event's own array fields, read positionally with get and getObject.
    /// </summary>
    enum EPropItems
    { 
        X,
        Y,
        OBJID,
        ITEMS,
    }

    /// <summary>
    /// Must be assigned before any SC_DropItems event arrives, otherwise _DoEvent logs and returns
    /// false; it is reused and cleared for every drop event.
    /// </summary>
    static public NiceTable msDropTable = null;

    /// <summary>
    /// Returns false if the table is unset or has fewer than four columns, and false after logging
    /// both orders if any of the first four column names, parsed case-insensitively, maps to a
    /// different enum position. For example, columns "id,item_id,res_type,..." fail at index 1,
    /// because ITEM_ID parses to 2. A column name that is no EDropTable name makes Enum.Parse throw
    /// instead of returning false.
    /// </summary>
    static public bool CheckDropTable()
    {
        if (null == SC_DropItems.msDropTable)
            return false;
        bool haveErr = false;
        FieldIndex fi = SC_DropItems.msDropTable.GetField();
        for (int i = (int)EDropTable.ID; i <= (int)EDropTable.ITEM_NUM; ++i)
        {
            if (i >= fi.Count())
            {
                LOG.logError("msDropTable 字段数据不够");
                return false;
            }
            EDropTable e = (EDropTable)System.Enum.Parse(typeof(EDropTable), fi.GetField(i).getName(), true);
            if (e != (EDropTable)i)
            {
                LOG.logError(fi.GetField(i).getName() + " Check enum fail >" + i);
                string fail_log = string.Empty;
                // Builds a comma-joined list of every table column, then of every enum name, so
                // the log shows the two orders side by side.
                for (int jj = 0; jj < fi.Count(); ++jj)
                {
                    if (jj > 0)
                        fail_log += ",";
                    fail_log += fi.GetField(jj).getName();
                }
                string fail_log_e = string.Empty;
                for (int jj = (int)EDropTable.ID; jj <= (int)EDropTable.ITEM_NUM; ++jj)
                {
                    if (jj > 0)
                        fail_log_e += ",";
                    fail_log_e += ((EDropTable)jj).ToString();
                }
                LOG.logError("TABLE>" + fail_log + "\r\nENUM>" + fail_log_e);
                haveErr = true;
                break;
            }
        }
        return !haveErr;
    }

    /// <summary>
    /// Restores the received buffer into the shared table and spawns one drop object per record.
    /// The drops are spread left and right of the source object, or of the sent X and Y when that
    /// object is gone.
    /// </summary>
    public override bool _DoEvent()
    {
        if (null == msDropTable)
        {
            LOG.logError("msDropTable is not Init");
            return false;
        }
        // X and Y are only a fallback; they are overwritten below when the object with OBJID still
        // exists.
        int obj_id = get((int)EPropItems.OBJID);
        float xx = (float)get((int)EPropItems.X);
        float yy = (float)get((int)EPropItems.Y);
        DataBuffer db =  getObject((int)EPropItems.ITEMS) as DataBuffer;
        // drop_table and msDropTable are the same instance, so clearing here empties the rows left
        // by the previous drop event before restoring the new data.
        NiceTable drop_table = msDropTable;
        msDropTable.ClearAll();
        if (null != db)
        {
            // Rewinds the buffer so restore reads the table data from its start.
            db.seek(0);
            if (!drop_table.restore(ref db))
            {
                LOG.logError("msDropTable restore fail");
                return false;
            }
        }
        else
        {
            LOG.logError("DropTable data ITEMS is not send");
            return false;
        }
        ActiveObject obj = ObjectManager.Self.GetObject(obj_id) as ActiveObject;

        if (null != obj)
        {
            xx = obj.GetPosition().x;
            yy = obj.GetPosition().y;
        }
        if (null != drop_table)
        {
            // With no source object the first drop goes to the negative side; otherwise the first
            // goes negative when the object's direction.x is positive.
            bool is_left = true;
            if (null != obj)
            {
                is_left = obj.GetDirection().x > 0;
            }
            foreach (KeyValuePair<int, DataRecord> tempKvp in drop_table.GetAllRecord())
            {
                DataRecord dr = tempKvp.Value;
                // Each record gets its own random horizontal distance between the pool's min and
                // max; end_x is where the drop will land.
                float offsetX = UnityEngine.Random.Range(DropValuePool.Self.mDropMinX, DropValuePool.Self.mDropMaxX);
                float end_x = xx + (is_left ? -offsetX : offsetX);

                // Flips the side for the next record, so drops alternate, e.g. offsets 1.2 and 0.8
                // from x=10 give 8.8, then 10.8, then negative again for the third.
                is_left = !is_left;

                int restype = (int)dr[(int)EDropTable.RES_TYPE];
                int id = (int)dr[(int)EDropTable.ITEM_ID];
                RESOURCE_TYPE rt = (RESOURCE_TYPE)restype;
                // Resource types other than equipment and item spawn as money drops.
                int type = (int)OBJECT_TYPE.OBJ_DROP_MONEY;

                if (rt == RESOURCE_TYPE.RESOURCE_EQUIP)
                    type = (int)OBJECT_TYPE.OBJ_DROP_EQUIP;
                else if (rt == RESOURCE_TYPE.RESOURCE_ITEM)
                    type = (int)OBJECT_TYPE.OBJ_DROP_ITEM;
                else
                    id = restype;/////针对游戏币、金币等资源ID和表中ITEM_ID相同的关系

                // Looks for a free object ID from -301 down to -399, 99 slots. The first unused ID
                // that CreateObject turns into an ItemDropObject receives this record; if creation
                // returns null the next ID is tried, and if every slot is taken the record spawns
                // nothing.
                for (int i = -301; i > -400; --i)
                {
                    if (null == ObjectManager.Self.GetObject(i))
                    {
                        ItemDropObject idro = ObjectManager.Self.CreateObject(type, i) as ItemDropObject;
                        if (null != idro)
                        {
                            idro.SetType((RESOURCE_TYPE)restype);
                            // The count comes from the ITEM_NUM column; the drop starts at the
                            // source position and moves toward end_x once started.
                            idro.Init(id, (int)dr[(int)EDropTable.ITEM_NUM]);
                            idro.SetPositionByServer(new Vector3(xx, yy, 0));
                            idro.SetEndX(end_x);
                            idro.Start();
                            break;
                        }
                    }
                }

            }
        }
        return true;
    }
}

class SC_TimeLimit: CEvent
{
    public SC_TimeLimit():
        base()
    { 
    }

    /// <summary>
    /// Only END_TIME is passed to the scene; TIME_LIMIT is read but not used.
    /// </summary>
    public override bool _DoEvent()
    {
        int time = get("TIME_LIMIT");
        long endTime = get("END_TIME");
        GameScene.Self.SetEndTime(endTime);
        return true;
    }
}

class SC_TotaWaves : CEvent
{
    public override bool _DoEvent()
    {
        int waves = get("WAVES");
        GameScene.Self.SetTotalWaves(waves);
        return true;
    }
}

class SC_WavesStart: CEvent
{
    public override bool _DoEvent()
    {
        // Forwards the wave number, tip and three generic parameters unchanged to the scene, which
        // decides how to present them.
        int wave = get("WAVE");
        int tip = get("TIP");
        int param1 = get("PARAM_1");
        int param2 = get("PARAM_2");
        int param3 = get("PARAM_3");
        GameScene.Self.NotifyNextWaveStart(wave, tip, param1, param2, param3);
        return true;
    }
}

class SC_StageState : CEvent
{
    public override bool _DoEvent()
    {
        // Passes the whole data block of the event, not single fields, to the scene.
        tNiceData state = getData();
        GameScene.Self.SetStageCurrentRunState(state);
        return true;
    }
}

/// <summary>
/// These GM request classes do nothing when sent and ignore the reply, so sending and responding
/// have no client-side effect beyond the base event machinery.
/// </summary>
class CS_GM_SetRoleLevel : tNetEvent
{
    public CS_GM_SetRoleLevel() : base()
    {
    }

    public override bool _DoEvent()
    {
        return true;
    }

    public override void _OnResp(Logic.tEvent respEvent)
    {
    }
}

class CS_GM_SetSkillPoint : tNetEvent
{
    public CS_GM_SetSkillPoint()
        : base()
    {
    }

    public override bool _DoEvent()
    {
        return true;
    }

    public override void _OnResp(Logic.tEvent respEvent)
    {
    }
}

class CS_GM_AddExp : tNetEvent
{
    public CS_GM_AddExp()
        : base()
    {
    }

    public override bool _DoEvent()
    {
        return true;
    }

    public override void _OnResp(Logic.tEvent respEvent)
    {
    }
}

class CS_GM_AddEquip : tNetEvent
{
    public CS_GM_AddEquip()
        : base()
    {
    }

    public override bool _DoEvent()
    {
        return true;
    }

    public override void _OnResp(Logic.tEvent respEvent)
    {
    }
}

class SC_PlayAnimation: CEvent
{
	/// <summary>
	/// Plays a named animation on any object found by ID; a DIR whose absolute value is 0.001 or
	/// less leaves the facing as it is, so 0 means "keep direction".
	/// </summary>
	public override bool _DoEvent()
	{	
		int id = get("ID");
        BaseObject obj = ObjectManager.Self.GetObject(id);
		if( obj!=null )
		{
            string animname = get("ANIM_NAME");
            float dir = get("DIR");
            if (Mathf.Abs(dir) > 0.001f)
            {
                obj.SetDirection(dir, false);
            }

            // LOOP is read straight from the event and decides whether the animation repeats.
            obj.PlayAnim(animname, get("LOOP"));

		}
		return true;
	}
}

class SC_PlayEffect : CEvent
{
    /// <summary>
    /// Plays an effect on the object; SCALE of 0.01 or less, including an absent value read as 0,
    /// keeps the effect's default size.
    /// </summary>
    public override bool _DoEvent()
    {
        int objID = get("ID");
        int effecetID = get("EFFECT");
        float scale = get("SCALE");
        BaseObject obj = ObjectManager.Self.GetObject(objID);
        if (null != obj)
        {
            BaseEffect effect = obj.PlayEffect(effecetID);
            if (null != effect)
            {
                if (scale > 0.01f)
                    effect.Scale(scale);
            }
        }
        return true;
    }
}

class SC_AutoSearchPath : CEvent
{
    /// <summary>
    /// Starts automatic path movement toward X,Y for the object with the given ID, showing the
    /// auto-move marker when that object is a role.
    /// </summary>
    public override bool _DoEvent()
    {
        int id = get("ID");
        float x = get("X");
        float y = get("Y");

        ActiveObject active_obj = null;
        // Scans every object rather than looking the key up; if several share the ID, the last one
        // enumerated wins, and a match that is not an ActiveObject leaves null.
        foreach (BaseObject obj in ObjectManager.Self.mObjectMap.Values)
        {
            if (obj.mID == id)
            {
                active_obj = obj as ActiveObject;
            }
        }
        if (null != active_obj)
        {
            RoleObject role = (active_obj as RoleObject);
            if (role != null)
            {
                role.ShowAutoMovePathLogo(true);
            }

            // StartAI returns the AI by name; only the AI_AutoMovePath case gets a target and is
            // kicked off with DoEvent.
            AI_AutoMovePath ap = active_obj.StartAI("AI_AutoMovePath") as AI_AutoMovePath;

            if (null != ap)
            {
                ap.SetTargetPosition(x, y, 0);
                ap.DoEvent();
            }
        }
        return true;
    }
}

class SC_UnloadPassengers : CEvent
{
    /// <summary>
    /// Makes a carrier vehicle idle and unload passengers across a horizontal span centered on its
    /// current position.
    /// </summary>
    public override bool _DoEvent()
    {
        int id = get("ID");

        BaseObject obj;
        if (ObjectManager.Self.mObjectMap.TryGetValue(id, out obj))
        {
            CarrierVehicle cv = obj as CarrierVehicle;
            if (null != cv)
            {
                cv.UnloadPos = cv.GetPosition();

                int widthx = get("OFF_WIDTH");
                float speed = get("OFF_SPEED");

                // The span is OFF_WIDTH wide and centered: width 200 at x=50 gives start x=-50 and
                // end x=150, with y and z unchanged.
                cv.UnloadRange = widthx;

                Vector3 pos = cv.UnloadPos;
                pos.x -= widthx * 0.5f;
                Vector3 posEnd = cv.UnloadPos;
                posEnd.x += widthx * 0.5f;
                
                cv.PlayAnim(CommonParam.IdleAnimName);
                cv.StartUnloadPassengers(
                    pos,
                    posEnd,
                    speed);
            }
        }

        // Unlike most handlers here, the result comes from the base implementation instead of a
        // plain true.
        return base._DoEvent();
    }
}

class SC_HuntPrey: CEvent
{
    /// <summary>
    /// Starts the hunting AI on the hunter, giving it the skill to use and the prey object; a
    /// missing hunter ends the event quietly.
    /// </summary>
    public override bool _DoEvent()
    {
        int hunter_id = get("HUNTER_ID");
        int skill_id = get("SKILL_ID");
        int prey_id = get("PREY_ID");

        BaseObject hunter_obj = ObjectManager.Self.GetObject(hunter_id);
        if (null == hunter_obj)
            return true;
        AI_HuntPrey ap = hunter_obj.StartAI("AI_HuntPrey") as AI_HuntPrey;
        if (null != ap)
        {
            ap.mDevoiurSkillId = skill_id;
            // The prey lookup is passed as is, so the AI may receive null when the prey ID is
            // unknown.
            ap.SetTarget(ObjectManager.Self.GetObject(prey_id));
            ap.DoEvent();
        }
        return true;
    }
}

class SC_EatPrey: CEvent
{
    /// <summary>
    /// The hunter must exist as well, though only the prey is changed.
    /// </summary>
    public override bool _DoEvent()
    {
        int hunter_id = get("HUNTER_ID");
        int skill_id = get("SKILL_ID");
        int prey_id = get("PREY_ID");

        BaseObject hunter_obj = ObjectManager.Self.GetObject(hunter_id);
        if (null == hunter_obj)
            return true;
        BaseObject prey_obj = ObjectManager.Self.GetObject(prey_id);
        if (null == prey_obj)
            return true;
        // Subtracting the prey's maximum HP brings any HP at or below the maximum to zero or less.
        prey_obj.ChangeHp(-prey_obj.GetMaxHp());
        return true;
    }
}

class SC_PetInfo : CEvent
{
    /// <summary>
    /// Loads or unloads the pet of the role given by USER_ID; an unknown role is logged and the
    /// event still succeeds.
    /// </summary>
    public override bool _DoEvent()
    {
        RoleObject roleObj = ObjectManager.Self.GetObject(get("USER_ID")) as RoleObject;
        if (roleObj == null)
        {
            LOG.logError("can not find BaseObject >>> ID == "+(string)get("USER_ID"));
            return true;
        }
        int petID;
        // A missing PET_ID field and a PET_ID of 0 both unload the pet; any other ID loads it with
        // the sent evolve stage, level, name and tip.
        if ( get("PET_ID", out petID))
        {
            if (petID != 0)
            {
                int petEvo = get("PET_EVOLVE");
                string petName = get("PET_NAME");
                string petTip = get("PET_TIP");
                int petLevel = get("PET_LEVEL");
                roleObj.InitPet(petID, petEvo, petLevel, petName, petTip);
            }
            else 
            {
                roleObj.UnloadPet();
            }
        }
        else 
        {
            roleObj.UnloadPet();
        }
        return true;
    }
}

class CS_RequestFriendList : tNetEvent
{
    /// <summary>
    /// Sets TARGET_DB_FLAG on the request before it is sent.
    /// </summary>
    public override bool _DoEvent()
    {
        set(TARGET_DB_FLAG, true);
        return true;
    }

    /// <summary>
    /// On success the whole reply goes into the cached friend data; on failure the error code is
    /// shown. The base handler runs in both cases.
    /// </summary>
    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE errCode = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (errCode == ERROR_CODE.ERROR_NONE)
        {
            CharacterGameData.Self.mFriendData.UpdateDataFromServer(respEvent);
        }
        else
        {
            UI.ShowTopMessage(errCode);
        }
        base._OnResp(respEvent);
    }

}

class CS_RequestRecommendFriend: tNetEvent
{ 
    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        base._OnResp(respEvent);
    }
}

class CS_RequestSearchFriend : tNetEvent
{
    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        base._OnResp(respEvent);
    }
}

class CS_RequestAddFriend : tNetEvent
{
    /// <summary>
    /// CLICK_NAME is read from this request, not from the reply, so the caller must set it when
    /// sending; with no name, success shows nothing.
    /// </summary>
    public override void _OnResp(Logic.tEvent respEvent)
    { 
        respEvent.Dump();
        ERROR_CODE errCode = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (errCode == ERROR_CODE.ERROR_NONE)
        {
            string name = getString("CLICK_NAME");
            if (!string.IsNullOrEmpty(name))
            {
                UI.ShowTopMessage(string.Format(GameCommon.Translate("你已申请添加{0}为好友"), name));
            }
        }
        else
        { 
            UI.ShowTopMessage(GameCommon.Translate("申请添加好友失败"));
        }
        base._OnResp(respEvent);
    }
}

class CS_RequestDeleteFriend : tNetEvent
{
    /// <summary>
    /// On success, the open chat window asks again for the friend list so the deleted friend
    /// disappears; no base handler call follows.
    /// </summary>
    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE errCode = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (errCode == ERROR_CODE.ERROR_NONE)
        {
            FriendChatWindow chatWindow = UI.GetWindow("FriendChatWindow") as FriendChatWindow;
            if (chatWindow != null)
            {
                chatWindow.RequestFriendList();
            }
        }
    }
}

class CS_SendFlower : tNetEvent
{
    public override bool _DoEvent()
    {     
        return true;
    }
    /// <summary>
    /// DIAMOND and FRIEND_NAME are read from the request that was sent, so both must be set before
    /// sending. DIAMOND picks which gift word appears in both the success and failure messages.
    /// </summary>
    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE errCode = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (errCode == ERROR_CODE.ERROR_NONE)
        {
            string item = ((bool)get("DIAMOND")) ? GameCommon.Translate("砖石") : GameCommon.Translate("花");
            string friendName = get("FRIEND_NAME").ToString();
            UI.ShowTopMessage(string.Format(GameCommon.Translate("你成功送{0}给[ff0012]{1}[-]"), item , friendName));
            FriendChatWindow chatView = UI.GetWindow("FriendChatWindow") as FriendChatWindow;
            // The chat window is refreshed only when it exists and is open.
            if (chatView != null && chatView.IsOpen())
            {
                chatView.UpdateDataAndUI();
            }
        }
        else
        {
            UI.ShowTopMessage(string.Format(GameCommon.Translate("送{0}失败"), (bool)get("DIAMOND")? GameCommon.Translate("砖石") : GameCommon.Translate("花") ));
        }
    }
}

class CS_RequestFriendRequestData : tNetEvent
{
    /// <summary>
    /// On success, RESULT_TABLE from the reply replaces the applier list in the cached character
    /// data.
    /// </summary>
    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE errCode = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (errCode == ERROR_CODE.ERROR_NONE)
        {
            NiceTable table = respEvent.getTable("RESULT_TABLE");
            CharacterGameData.Self.mFriendApplierData.UpdateList(table);
            
        }
        base._OnResp(respEvent);
    }
}

class CS_AcceptFriend: tNetEvent
{    
    /// <summary>
    /// Only failures are shown; a successful accept produces no message here.
    /// </summary>
    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE errCode = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (errCode != ERROR_CODE.ERROR_NONE)
        {
            UI.ShowTopMessage(errCode);            
        }
        base._OnResp(respEvent);
    }
}



//-----notify---//
public class SC_NotifyAddFriend : CEvent
{
    /// <summary>
    /// An empty NAME rejects the notice with false and skips the flag, message and refetch.
    /// Otherwise it marks that an application is pending and starts CS_RequestFriendRequestData,
    /// whose reply updates the applier list.
    /// </summary>
    public override bool _DoEvent()
    {   
        int id = getInt("PLAYER_ID");
        string name = getString("NAME");
        if (name == string.Empty)
            return false;
        CharacterGameData.Self.mFriendApplierData.HaveApplyChar = true;
        UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家{0}申请添加你为好友"), name));
        tEvent petition = Net.StartEvent("CS_RequestFriendRequestData");
        petition.Start();
        return true;
    }
}

public class SC_NotifyAcceptFriend : CEvent
{
    /// <summary>
    /// IS_REFUSE picks the word for refused or agreed in the shown message. The event then
    /// refreshes the friend list if the chat window exists, removes the player from the cached
    /// applicants, and fetches the application list again.
    /// </summary>
    public override bool _DoEvent()
    {
        int id = getInt("PLAYER_ID");
        string name = getString("NAME");
        bool isRefuse = getBool("IS_REFUSE");

        string opinion = isRefuse ? GameCommon.Translate("拒绝") : GameCommon.Translate("同意");

        // The check only returns false when the translated word comes back empty.
        if (opinion == string.Empty)
            return false;
        UI.ShowTopMessage(string.Format(GameCommon.Translate("玩家{0}{1}了你的申请"), name, opinion));

        FriendChatWindow chatView = UI.GetWindow("FriendChatWindow") as FriendChatWindow;

        if (chatView != null)
        {
            chatView.RequestFriendList();
        }
        CharacterGameData.Self.mFriendApplierData.DeleteOneApplyer((ulong)id);
        tEvent petition = Net.StartEvent("CS_RequestFriendRequestData");
        petition.Start();

        return true;
    }
    
}

public class SC_NotifyDeleteFriend : CEvent
{
    /// <summary>
    /// Shows who removed you only if that player is in the cached friend set, matched by ID cast to
    /// int; the friend list refresh below runs either way.
    /// </summary>
    public override bool _DoEvent()
    {
        int id = getInt("PLAYER_ID");
        if (CharacterGameData.Self.mFriendData.FriendDataSet == null || CharacterGameData.Self.mFriendData.FriendDataSet.Count == 0)
        {}
        else
        {
            foreach (PlayerBasicInfo data in CharacterGameData.Self.mFriendData.FriendDataSet)
            {
                if (id == (int)data.mID)
                {
                    UI.ShowTopMessage(string.Format( GameCommon.Translate("玩家{0}删除了你的好友"), data.mName));
                    break;
                }
            }
        }
        FriendChatWindow chatView = UI.GetWindow("FriendChatWindow") as FriendChatWindow;
        if (chatView != null)
        {
            chatView.RequestFriendList();
        }
        return true;
    }
}


public class SC_FriendLogin : CEvent
{
    public override bool _DoEvent()
    {
        // The second argument of FriendLoginOrLogout is 1 here and 2 in SC_FriendLogout, telling
        // the window which change happened; closed windows are not updated.
        int friendId = get("ID");

        FriendChatWindow chatView = UI.GetWindow("FriendChatWindow") as FriendChatWindow;
        if (chatView != null && chatView.IsOpen())
        {
            chatView.FriendLoginOrLogout(friendId, 1);
        }

        return true; 
    }
}

public class SC_FriendLogout : CEvent
{
    public override bool _DoEvent()
    {
        int friendId = get("ID");

        FriendChatWindow chatView = UI.GetWindow("FriendChatWindow") as FriendChatWindow;
        if (chatView != null && chatView.IsOpen())
        {
            chatView.FriendLoginOrLogout(friendId, 2);
        }

        return true;
    }
}

//-------mail----//
public class CS_RequestMailList : tNetEvent
{
    /// <summary>
    /// On success the reply replaces the cached mail data; otherwise the error code is shown; the
    /// base handler runs in both cases.
    /// </summary>
    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        ERROR_CODE errCode = (ERROR_CODE)(int)respEvent.get("RESULT");
        if (errCode == ERROR_CODE.ERROR_NONE)
        {
            CharacterGameData.Self.mMailData.UpdateDataFromServer(respEvent);
            
        }
        else
        {
            UI.ShowTopMessage(errCode);
        }
        base._OnResp(respEvent);
    }
}

public class CS_ReadedMail : tNetEvent
{
    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        base._OnResp(respEvent);
    }
}

public class CS_DeleteMail : tNetEvent
{
    public override void _OnResp(Logic.tEvent respEvent)
    {
        base._OnResp(respEvent);
    }
}


public class CS_SaveItemFromMail : tNetEvent
{           
    public override void _OnResp(Logic.tEvent respEvent)
    {
        respEvent.Dump();
        base._OnResp(respEvent);
    }
}
//-----notify---//
public class SC_NotifyMailNum : CEvent
{
    /// <summary>
    /// Plays the new-mail sound, whose ID comes from the VALUE column of the "RecieveNewMail"
    /// global config row, shows a notice and sets the unread flag. NUM is read but not used.
    /// </summary>
    public override bool _DoEvent()
    {
        int num = get("NUM");
        int mailSoundId = (int)DataCenter.mGlobalConfig.GetData("RecieveNewMail", "VALUE");
        Sound.PlayAudioInMainCamera(mailSoundId, "_RecieveNewMail");
        UI.ShowTopMessage(GameCommon.Translate("你有新邮件未读取"));
        CharacterGameData.Self.mMailData.HaveUnReadMail = true;

        FriendChatWindow chatView = UI.GetWindow("FriendChatWindow") as FriendChatWindow;
        if (chatView != null && chatView.IsOpen())
        {
            // An open chat window gets the notification event itself so it can read its fields.
            chatView.OnNewMailNotified(this);
        }

        return true;
    }

}

public class SC_StarDeduct : CEvent
{
    /// <summary>
    /// Hands the whole event to BattleWindow's StarInfoChange action, which reads the fields it
    /// needs.
    /// </summary>
    public override bool _DoEvent()
    {
        UI.RunActive("BattleWindow", "StarInfoChange", this);

        return true;
    }
}

public class SC_PaymentSuccess : CEvent
{
    public override bool _DoEvent()
    {
        // GOODS is passed through as the purchased goods type to the payment success handler.
        int goodsType = get("GOODS");
        callPellarel.Self.OnPaySuccess(goodsType);
        return true;
    }
}


/// <summary>
/// A request whose reply, timeout and send failure are handled by delegates given at Start, so
/// request types need no subclass logic.
/// </summary>
public class NetRequest : tNetEvent
{
    protected System.Action<Logic.tEvent> mOnResponse;
    protected System.Action mOnTimeOver;
    protected System.Action<SEND_RESULT> mOnSendFailed;
    /// <summary>
    /// Clears the delegates when the event data is initialized, so a handler given to an earlier
    /// Start is not called for a later one.
    /// </summary>
    public override void InitData()
    {
        mOnResponse = null;
        mOnSendFailed = null;
        mOnTimeOver = null;
        base.InitData();
    }

    /// <summary>
    /// Calls the response delegate if set, then Finish; the base _OnResp is not called, so the
    /// delegate is the only reply handling.
    /// </summary>
    public override void _OnResp(Logic.tEvent respEvent)
    {
        if( mOnResponse != null )
        {
            mOnResponse(respEvent);
        }
        Finish();
    }
    /// <summary>
    /// The failure delegate runs before the base handling, so it sees the state from before the
    /// base reacts.
    /// </summary>
    public override void OnSendFail(SEND_RESULT errorResult)
    {
        if (mOnSendFailed != null)
        {
            mOnSendFailed(errorResult);
        }
        base.OnSendFail(errorResult);
    }
    public override void _OnTimeOver()
    {
        if (null != mOnTimeOver)
        {
            mOnTimeOver();
        }
        base._OnTimeOver();
    }

    /// <summary>
    /// Stores all three delegates before sending, so a reply, timeout or failure that follows Start
    /// finds them; the two optional ones default to null and are then skipped.
    /// </summary>
    public void Start(System.Action<Logic.tEvent> onResponse, System.Action onTimeOver = null, System.Action<SEND_RESULT> onSendFailed = null)
    {
        mOnResponse = onResponse;
        mOnTimeOver = onTimeOver;
        mOnSendFailed = onSendFailed;
        Start();
    }
}


/// <summary>
/// Carries no logic of its own; callers handle the reply through NetRequest.Start callbacks, as for
/// the other empty request classes below.
/// </summary>
public class CS_RequestGeniusLevelUp : NetRequest
{
}

public class CS_RequestGeniusUnlock : NetRequest
{
}

public class CS_RequestUpgradeClassStep: NetRequest
{
}


public class SC_GeniusTaskRunning : CEvent
{
	public override bool _DoEvent()
	{
        // Tells the talent window that unlocking of GENIUS_ID has started.
        int talentID = get("GENIUS_ID");

        TalentWindow.OnTalentUnlockStart(talentID);
		return true;
	}
}

public class SC_GeniusTaskComplete : CEvent
{
	/// <summary>
	/// STATE 1 marks the talent unlock as successful in the cached talent data; any other value,
	/// including 0 or a missing field, marks it as failed. TASK_ID is read but not used.
	/// </summary>
	public override bool _DoEvent()
	{
		int talentID = get("GENIUS_ID");
		int taskID = get("TASK_ID");
		int state = get("STATE");

		if (state == 1)
		{
			CharacterGameData.Self.mRoleTalentData.TalentDataUnlockSuccess(talentID);
		}
		else
		{
			CharacterGameData.Self.mRoleTalentData.TalentDataUnlcokFail(talentID);
		}

		return true;
	}
}

public class SC_OccupationTaskComplete : CEvent
{
	/// <summary>
	/// Handles only STATE 1: the occupation change is raised as a local event, unless one for this
	/// ID already exists, and the main window's work is queued.
	/// </summary>
	public override bool _DoEvent()
	{
		int newOccupationID = get("OCCUPATION");
		int state = get("STATE");

		if (state == 1)
		{
			if (!ClientLocalMessages.GameLogicEventMessage.IsEventExists(ClientLocalMessages.LocalEventType.CHAR_OCCUPATION_CHANGED, newOccupationID))
			{
				ClientLocalMessages.GameLogicEventMessage.NotifyEvent(ClientLocalMessages.LocalEventType.CHAR_OCCUPATION_CHANGED, newOccupationID);
			}
            // Deferred through CallActionOnce with the main window; the stored occupation level is
            // the ID mod 100, e.g. 1203 gives level 3, followed by the transfer callback and the
            // success window.
            MainWindow.CallActionOnce((MainWindow mainWin)=>{
                CharacterGameData.Self.mRoleBaseData.mOccupationLevel = newOccupationID % 100;
                CharacterGameData.Self.OnCharacterOccupationTransfered();
                UI.OpenWindow("OccupationTransferSuccessWindow");
            });
		}

		return true;
	}
}

public class CS_RequestStageData : NetRequest
{
}

public class CS_RequestMapReward:NetRequest
{
}

public class CS_RequestStateOpenReward : NetRequest
{
}

public class CS_RequestBuyPhyPower : NetRequest
{
}

public class SC_AddEquip : CEvent
{
    /// <summary>
    /// Keeps only positive values of ATTR_1, ATTR_2 and ATTR_3, so absent or zero attributes are
    /// dropped, then adds one equipment by DBID and EQUIP_INDEX.
    /// </summary>
    public override bool _DoEvent()
    {
        List<int> attri = new List<int>();
        for (int i = 1; i < 4; ++i)
        {
            int iattri = get("ATTR_" + i);
            if (iattri > 0)
            {
                attri.Add(iattri);
            }
        }

        UICommon.AddCharacterItemAndEquipBag(RESOURCE_TYPE.RESOURCE_EQUIP, get("DBID"), get("EQUIP_INDEX"), 1, true, attri);
        
        return true;
    }
}

public class SC_RemoveEquip : CEvent
{
    public override bool _DoEvent()
    {
        // Equipment is removed by DBID alone; the index and count are passed as 0.
        UICommon.ReduceCharacterItemAndEquipBag(RESOURCE_TYPE.RESOURCE_EQUIP, get("DBID"), 0, 0, true);
        return true;
    }
}

public class SC_AddItem : CEvent
{
    public override bool _DoEvent()
    {
        // Items are added by ITEM_INDEX and NUM, with DBID 0, since items are counted by index.
        UICommon.AddCharacterItemAndEquipBag(RESOURCE_TYPE.RESOURCE_ITEM, 0, get("ITEM_INDEX"), get("NUM"), true);
        return true;
    }
}

public class SC_RemoveItem : CEvent
{
    public override bool _DoEvent()
    {
        UICommon.ReduceCharacterItemAndEquipBag(RESOURCE_TYPE.RESOURCE_ITEM, 0, get("ITEM_INDEX"), get("NUM"),true);
        return true;
    }
}

/// <summary>
/// Replaces a monster with a transformed one in timed steps. _DoEvent picks the monster and waits
/// 0.1s. The first timeout builds the new monster under the same ID, and the second deletes the old
/// object and finishes. The fields carry state between these calls.
/// </summary>
public class SC_StartTransForm : CEvent
{
    private GameMonster mTtransformObj;
    private GameMonster mOldMonObj;
    private DataRecord mTransInfo;
    private float mWaitToDestroyOld;
    /// <summary>
    /// 0 before the new monster is built, 1 after, while waiting to delete the old one.
    /// </summary>
    private int mStatus;
    /// <summary>
    /// Creates the new monster from the server record, copying position, facing, attack ID and
    /// attack target from the old one, then plays the transform effect and animation. Any exception
    /// is logged and the state machine still moves on.
    /// </summary>
    private void TransformToNewMonster()
    {
        try
        {
            int mid = mOldMonObj.GetID();
            int type = (int)mOldMonObj.GetObjectType();
            // The old object is taken out of the manager and given ID -1, freeing its ID so
            // CreateObject can reuse it for the new monster; the old object itself stays alive
            // until the second timeout.
            ObjectManager.Self.RemoveObject(mOldMonObj.GetID());
            mOldMonObj.SetID(-1);
            mOldMonObj.ClearAllBuffers();
            mOldMonObj.ClearEffect();
            
            GameMonster gm = ObjectManager.Self.CreateObject(type, mid) as GameMonster;
			if (gm == null)
			{
				LOG.logError("error creating object of type " + type);
				return;
			}

            gm.Init((int)mTransInfo["CONFIG"], gm.GetLevel());
            gm.mAttackID = mOldMonObj.mAttackID;
            gm.SetMaxHp((int)mTransInfo["MAX_HP"]);
            // HP is set twice, first from the old monster's HP plus one and then to the record's
            // HP, so the record's value is the final one.
            gm.SetHp(mOldMonObj.GetHp() + 1);
            gm.SetHp((int)mTransInfo["HP"]);
            gm.SetLevel((int)mTransInfo["LEVEL"]);
            gm.SetMoveSpeed((float)mTransInfo["MOVE_SPEED"]);
            gm.SetVisible(true);
            gm.InitPosition(mOldMonObj.GetPosition());
            gm.SetDirection(mOldMonObj.GetDirection().x, true);
            gm.SetCamp((int)mTransInfo["CAMP"]);
            gm.SetArea((int)mTransInfo["AREA_ID"]);
            
            ActiveObject ao = gm as ActiveObject;
            if (null != ao)
            {
                // W and Z seed the object's random generator, stored as int in the record and
                // reinterpreted as uint.
                uint w = (uint)(int)mTransInfo["W"];
                uint z = (uint)(int)mTransInfo["Z"];
                ao.mRandom.SetSeed(w, z);
                NiceData nice_data = mTransInfo.getObject("DATA") as NiceData;
                if (null != nice_data)
                {
                    ao.UpdateAttributeData(nice_data);
                }
            }

			// If the player was attacking the old monster, the attack target moves to the new one
			// and the new monster's attack ID is set to the player.
			if (Character.Self.GetCurrentAttackMonster() == mOldMonObj)
			{
				gm.mAttackID = Character.Self.GetID();
				Character.Self.SetCurrentAttackMonster(gm, false);
			}

            // A monster already dead on creation stays hidden; otherwise it is restarted for the
            // transform.
            if(gm.IsDead())
            {
                gm.SetVisible(false);
            }else
            {
                gm.ReStartAtTransform();
            }
            mTtransformObj = gm;
            //播放特效
            int effectId = (int)mTtransformObj.mConfigRecord["TRANS_EFFECT"];
            if (effectId > 0)
            {
                BaseEffect be = mTtransformObj.PlayEffect(effectId);
                if (null != be)
                {
                    float scale = (float)mTtransformObj.mConfigRecord["TRANS_EFFECT_SCALE"];
                    if (scale > 0f)
                    {
                        be.Scale(scale);
                    }
                }
            }

            // When TRANS_ANIM_A is set, the new monster is put in IDLE state, plays it once, then
            // queues the idle animation.
            string animName = (string)mTtransformObj.mConfigRecord["TRANS_ANIM_A"];
            if (!string.IsNullOrEmpty(animName))
            {
                mTtransformObj.mState = EObjectState.IDLE;
                mTtransformObj.PlayAnim(animName, false);
                mTtransformObj.PlayNextAnim(CommonParam.IdleAnimName);
            }
        }
        catch(Exception ce)
        {
            LOG.logError("RereshAttr failed: " + ce.Message);
        }
    }

    /// <summary>
    /// Uses the first OBJECT_LIST record whose ID is a live GameMonster; with no match the event
    /// finishes right away.
    /// </summary>
    public override bool _DoEvent()
    {
        NiceTable nt = getTable("OBJECT_LIST");
        if (null != nt)
        {
            foreach (DataRecord dr in nt.GetAllRecord().Values)
            {
                int mid = (int)dr["ID"];
                OBJECT_TYPE ot = (OBJECT_TYPE)(int)dr["TYPE"];
                GameMonster gMON = ObjectManager.Self.GetObject(mid) as GameMonster;
                if (null == gMON)
                    continue;
                mTransInfo = dr;
                mOldMonObj = gMON;
                break;
            }
        }
        if (mOldMonObj == null)
        {
            Finish();
            return true;
        }

        // Stops the old monster's AI so it does not act during the transform.
        mOldMonObj.StopAI();
        float timewait = 0.1f;
        mStatus = 0;
        float delay = (float)mOldMonObj.mConfigRecord["TRANS_ANIM_TIME_D"];
        // A positive TRANS_ANIM_TIME_D keeps the old object for 0.5s after the swap; otherwise
        // TRANS_ANIM_D is played and its length is the wait. GetAnimTime is called even when the
        // name is empty.
        if (delay > 0)
        {            
            mWaitToDestroyOld = 0.5f;
        }
        else 
        {
            string transName = (string)mOldMonObj.mConfigRecord["TRANS_ANIM_D"];
            if (!string.IsNullOrEmpty(transName))
            {
                mOldMonObj.PlayAnim(transName);
            }
            float wait = mOldMonObj.mAnim.GetAnimTime(transName);
            mWaitToDestroyOld = wait;
        }
        // The first timeout, 0.1s later, builds the new monster.
        WaitTime(timewait); 
        return true;
    }

    /// <summary>
    /// State 0 swaps in the new monster and waits mWaitToDestroyOld; on the next timeout state 1
    /// deletes the old object and the event finishes.
    /// </summary>
    public override void _OnTimeOver()
    {
        base._OnTimeOver();
        if (0 == mStatus)
        {
            TransformToNewMonster();
            mStatus = 1;
            WaitTime(mWaitToDestroyOld);

        }else
        {
            if( 1 == mStatus)
            {
                ObjectManager.Self.DeleteObject(mOldMonObj);

                mOldMonObj = null;
            }
            Finish();
        }
        
    }
}

public class SC_StartTransFormAnim : CEvent
{
    private ActiveObject mTargetObj;
    /// <summary>
    /// Plays the transform start animation once on the target, with its AI stopped, and shows a
    /// progress bar over TRANS_ANIM_TIME_D seconds.
    /// </summary>
    public override bool _DoEvent()
    {
        mTargetObj = ObjectManager.Self.GetObject(get("OBJ_ID")) as ActiveObject;
        if (null != mTargetObj)
        {
            string animName = get("ANIM_NAME");
            mTargetObj.StopAI();
            mTargetObj.PlayAnim(animName, false);
            float timewait = (float)mTargetObj.mConfigRecord["TRANS_ANIM_TIME_D"];
            // Waits 0.5s less than the animation time, e.g. 2.0 gives a 1.5s wait; times of 0.5 or
            // less start no wait.
            if (timewait > 0.5f)
                WaitTime(timewait - 0.5f);
            if (timewait > 0)
            {
                mTargetObj.ShowLittleTimeSlide(timewait, true, true);
            }
        }

        return true;
    }


    public override void _OnTimeOver()
    {
        base._OnTimeOver();
        if (null != mTargetObj && !mTargetObj.IsDead())
        {
        }
    }
}
