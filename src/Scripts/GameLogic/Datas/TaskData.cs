/*
 * Keeps the client's copy of the player's quests: an accepted list and a can-accept list, each
 * rebuilt from server tables or edited one task at a time. Changes to the accepted list end in
 * AcceptedListChanged, which in town marks NPCs, refreshes task windows, calls
 * AdjustAutoDoTask.CheckDoTask and asks the server for a new can-accept table. AddOneTask stores
 * NeedDoTaskName when a task's data has AUTO_DO equal to 1. GoToDoTask later looks that task up,
 * picks one action from its data keys in a fixed order, and clears the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataTable;

/// <summary>
/// These values match ClientTask.mType; GoToDoTask checks only 7 and 6, for its NPC branch.
/// </summary>
public enum TASK_TYPE
{
    TASK_VIP    = 7,
    TASK_REDSTEP = 4,
    TASK_PROMPT = 5,
    TASK_OPERATE = 6,
}

public class ClientTask
{
	// task type : 4 red runing step 5 prompt task 6 operate task 7 vip task
	public int mType;
    public string mName = string.Empty;
    public string mInfo = string.Empty;
    /// <summary>
    /// Holds the server's NAME column and is the key for lookup, duplicate checks and auto-do;
    /// mName holds the LABLE column.
    /// </summary>
    public string mFileName = string.Empty;
    public string mNumInfo = string.Empty;
    /// <summary>
    /// Key-value data such as ACTIVITY_ID, DIALOGUE_DOTASK and AUTO_DO; UpdateAcceptedList stores
    /// it without a null check.
    /// </summary>
    public NiceData mData;

    //任务上面的npc编号 used to delete npc of having finished task
    public int mNpcID;

    public enum TaskType
    {
        MainTask = 1,
        Activity = 2,
    }
}

public class ClientTaskData
{
    /// <summary>
    /// Replaced wholesale by the AcceptedList setter, which runs AcceptedListChanged.
    /// </summary>
    private List<ClientTask> mAcceptedList = new List<ClientTask>();

    /// <summary>
    /// Set only by FinishOneTask when result is true.
    /// </summary>
    private ClientTask mFinishedTask;

    public string mLastTask = string.Empty;

    public string mAutoDoTask = string.Empty;
    /// <summary>
    /// Written by AddOneTask, read by CheckDoTask, and emptied by GoToDoTask.
    /// </summary>
    private string mNeedDoTaskName = string.Empty;
    public string NeedDoTaskName
    {
        get { return mNeedDoTaskName; }
        set { mNeedDoTaskName = value; }
    }

	public ClientTask FinishedTask
	{
		get { return mFinishedTask; }

		// Assigning also asks MainWindow, through CallActionOnce, to run OnFinishTask with the new
		// task.
		set
		{
			mFinishedTask = value;
            MainWindow.CallActionOnce((MainWindow mianWin) =>
            {
                mianWin.OnFinishTask(mFinishedTask);
            });
		}
	}

	public List<ClientTask> AcceptedList
	{
		get { return mAcceptedList; }
		set
		{
			// The change handler runs on every assignment, even when the same list is assigned
			// again.
			mAcceptedList = value;
			AcceptedListChanged();
		}
	}

	/// <summary>
	/// Everything after the town check runs only in a TownScene, so outside town no UI refresh,
	/// auto-do check or server request happens.
	/// </summary>
	private void AcceptedListChanged()
	{
		// 非城镇的场合下直接 return
		if(!(GameScene.Self is TownScene))
			return;
		
		// on accept task , path spot npc with havetask sign (show timer)
		if(null != AcceptedList)
		{
			// These locals are reused across loop iterations, and each get call overwrites them.
			string strNpcIdTarget = string.Empty;
			NpcObject npcTarget = null;
			int actID = 0;

			foreach(ClientTask tTask in AcceptedList)
			{
                // An ACTIVITY_ID above zero hands the task to DailyActivity for display.
                tTask.mData.get("ACTIVITY_ID", out actID);
                if (actID > 0)
                {
                	// 跳转到相应活动
                    DailyActivity.HandleActivityTaskShow(actID , tTask);
                }

                tTask.mData.get("DIALOGUE_DOTASK", out strNpcIdTarget);

				if( string.IsNullOrEmpty(strNpcIdTarget) )
					continue;

				// Convert.ToInt32 throws on text that is not a number, so DIALOGUE_DOTASK must
				// hold a numeric id here.
				int npcID = System.Convert.ToInt32(strNpcIdTarget);
				npcTarget = ObjectManager.Self.GetObject(npcID) as NpcObject;

				if( null == npcTarget )
					continue;
                
				// The flag tells ShowNpcTopInfo to draw the have-task sign above the NPC.
				npcTarget.mHaveDoTask = true;
				npcTarget.ShowNpcTopInfo(null);
			}
		} 

        // 通知界面刷新
        LuaWindow taskWin = UI.GetWindow("TaskWindow") as LuaWindow;
        // The Lua refresh runs only when the window exists and is open.
        if (null != taskWin && taskWin.IsOpen())
        {
            taskWin.RunLuaFun("RefreshAcceptedList", null);
        }

        // 通知TaskTroopWindow 刷新 
        TaskTroopWindow.CallActionOnce((TaskTroopWindow taskTroopWin) =>
        {
            taskTroopWin.UpdateTaskUI();
        });

        // This runs after the task UI refresh, so any scheduled GoToDoTask sees the updated list.
        AdjustAutoDoTask.CheckDoTask();

        // 请求刷新可接任务列表
        MainWindow.CallActionOnce((MainWindow mainWin) =>
        {    
            // Each accepted-list change requests the can-accept table again.
            Logic.tEvent cmd = Net.StartEvent("CS_RequestCanAcceptTaskTable");
            cmd.Start();
        });
	}

	/// <summary>
	/// get accepted task date from server
	/// </summary>
	/// <param name="table"></param>
	public void UpdateAcceptedList(NiceTable table)
	{
		if( null == table )
		{
			LOG.logError("accept task list table of server respone is null");
			return;
		}

		Dictionary<int , DataRecord> tTaskRecord = table.GetAllRecord();
		if (null == tTaskRecord)
		{
			return;
		}

		List<ClientTask> tNewTaskList = new List<ClientTask>();
		foreach (KeyValuePair<int, DataRecord> kvp in tTaskRecord)
		{   
			DataRecord record = kvp.Value;
			if (null == record)
			{
			    continue;
			}

			ClientTask tNewTask = new ClientTask();
			tNewTask.mData = record.getNice("DATA");
			tNewTask.mName = record.getString("LABLE");
			tNewTask.mFileName = record.getString("NAME");
			tNewTask.mInfo = record.getString("CONDI_INFO");
			tNewTask.mNumInfo = record.getString("NUM_INFO");
			tNewTask.mType = record.getInt("TYPE");

			// Duplicate NAME values keep the first record. For example, records A, B, A give the
			// list A, B and one warning.
			if( tNewTaskList.Exists( x=> x.mFileName == tNewTask.mFileName ) )
			{
				LOG.logWarn(string.Format("exist the same name task : {0}" , tNewTask.mFileName));
			}  
			else
			{
				tNewTaskList.Add(tNewTask);
			}
		}

		// Assigning through the property runs AcceptedListChanged once for the whole batch.
		AcceptedList = tNewTaskList;
	}

	public void AcceptOneTask( NiceTable table )
	{
		if( null == table )
		{
			LOG.logError("nice table is null");
			return;
		}

		// Only record 1 of the table is read.
		DataRecord record = table.GetRecord(1);
		if( null == record )
		{
			LOG.logError("data record is null");
			return;
		}

		string str = record.getString("NAME");
		if( string.IsNullOrEmpty(str) )
		{
			LOG.logError("accept one task but name is empty");
			return;
		}

		// Unlike the full-list rebuild, a task without DATA is refused here.
		NiceData tTaskData = record.getNice("DATA");
		if( null == tTaskData )
		{
			LOG.logError("accept one task but data is null");
			return;
		}

		ClientTask task = new ClientTask();
		task.mData = tTaskData;
		task.mFileName = str;
		task.mName = record.getString("LABLE");
		task.mInfo = record.getString("CONDI_INFO");
		task.mNumInfo = record.getString("NUM_INFO");
		task.mType = record.getInt("TYPE");

        AddOneTask(task);
	}

	public void FinishOneTask( string taskName , bool result, SC_NodifyTaskFinish deleteEvent)
	{
		if( string.IsNullOrEmpty(taskName) )
		{
			return;
		}

		if( null == AcceptedList )
		{
			LOG.logError("finishing one accepted task but accepted task list is null");
			return;
		}

		// Tasks are matched by mFileName; an unknown name returns without logging.
		ClientTask task = AcceptedList.Find( x => x.mFileName == taskName );
		if( null == task )
		{
			return;
		}

        // A task with null data is neither reported nor removed.
        if (null == task.mData)
        {
            return;
        }

        int actID = (int)task.mData.get("ACTIVITY_ID");
        if (actID > 0)
        {
            DailyActivity.HandleActivityTaskFinished(actID, task, deleteEvent);
		}

		// Only a true result sets FinishedTask and notifies the main window; both cases remove the
		// task.
		if( result )
		{
			FinishedTask = task;
		}

		// FinishedTask is notified before removal, and the removal then runs the change handler.
		DeleteOneTask(task);
	}
	public void ChangeTaskNumInfo(string taskName , string numInfo)
	{
		if( string.IsNullOrEmpty(taskName) || string.IsNullOrEmpty(numInfo) )
		{
			return;
		}

		if( null == AcceptedList )
		{
			LOG.logError("changing one accepted task but accepted task list is null");
			return;
		}

		ClientTask task = AcceptedList.Find( x => x.mFileName == taskName );
		if( null == task )
		{
			LOG.logError(string.Format("can not find task : {0}" , taskName));
			return;
		}

		// The task is changed in place, and the full change handler runs for it.
		task.mNumInfo = numInfo;

		AcceptedListChanged();
	}

	#region task

	public void AddOneTask( ClientTask task )
	{
		if( null == task )
		{
			return;
		}

        if (null == AcceptedList)
        {
            AcceptedList = new List<ClientTask>();
        }

		AcceptedList.Add(task);

		mLastTask = task.mFileName;

        if( null != task.mData )
        {
            // An AUTO_DO of 1 overwrites any earlier pending name, so the latest auto task wins.
            Int32 autoDo = task.mData.getInt("AUTO_DO");
            if ( autoDo == 1 )
            {
                NeedDoTaskName = task.mFileName;
            }
        }

		// In town this reaches CheckDoTask, which may schedule GoToDoTask one second later.
		AcceptedListChanged();
	}

	/// <summary>
	/// delete one task , maybe finished or giveup
	/// </summary>
	/// <param name="task"></param>
	/// destroy related  npc
	public void DeleteOneTask( ClientTask task )
	{
		if( null == task )
		{
			LOG.logError("delete one task but is null");
			return;
		}

		if( null == AcceptedList )
		{
			LOG.logError("delete one task but accept list is null");
			return;
		}

		// Remove compares references, so a different instance with the same name fails and logs.
		if( !AcceptedList.Remove(task)  )
		{
			LOG.logError("remove one accepted task faild");
			return;
		}

		// destory spot npc
		if( GameScene.Self is TownScene)
		{
            int npcID = task.mNpcID;
            // Only negative NPC ids are destroyed; mNpcID is never set in this class, so it keeps
            // its default of 0 unless assigned elsewhere.
            if (npcID < 0)
            {
                NpcObject npc = ObjectManager.Self.GetObject(npcID) as NpcObject;
                if (npc != null)
                {
                    // Destroy runs first, and then OnDestroy.
                    npc.Destroy();
                    npc.OnDestroy();
                }
            }
		}

        // 先刷新列表 onFinish里面有自动做任务 那个判断是找list第一个目标 有问题...
        AcceptedListChanged();
    }

	/// <summary>
	/// change one task ex  numinfo  
	/// </summary>
	/// <param name="task"></param>
	public void ChangeOneTask(ClientTask task)
	{
		if( null == task )
		{
			return;
		}

		if( null == AcceptedList )
		{
			LOG.logError("changing one accepted task but accepted task list is null");
			return;
		}

		ClientTask realTask = AcceptedList.Find( x=> x.mFileName == task.mFileName );
		if( null == realTask )
		{
			LOG.logError(string.Format("can not find task : {0}" , task.mFileName));
			return;
		}

		// Swapping at the found index keeps the task's position in the list.
		AcceptedList[AcceptedList.IndexOf(realTask)] = task;

		AcceptedListChanged();
	}

    #endregion

	#region can accept list

    /// <summary>
    /// Unlike AcceptedList, the setter only refreshes an open TaskWindow and runs no change
    /// handler.
    /// </summary>
    public List<ClientTask> CanAcceptList{
		get { return mCanAcceptList;}
		set
		{
			mCanAcceptList = value;
            LuaWindow taskWin = UI.GetWindow("TaskWindow") as LuaWindow;
            if (null != taskWin && taskWin.IsOpen())
            {
                taskWin.RunLuaFun("RefreshCanAcceptList", null);
            }
		}
	}

	/// <summary>
	/// can accept task list from sever
	/// </summary>
	/// <param name="table">Table.</param>
	private List<ClientTask> mCanAcceptList = new List<ClientTask>();
	public void UpdateCanAcceptList( NiceTable table )
	{
		if( null == table )
		{
			LOG.logError("can accept task list table of server respone is null");
			return;
		}

        Dictionary<int, DataRecord> tCanAcceptTaskRec = table.GetAllRecord();
        if (null == tCanAcceptTaskRec)
		{
			return;
		}

		List<ClientTask> tNewTaskList = new List<ClientTask>();
        foreach (KeyValuePair<int, DataRecord> kvp in tCanAcceptTaskRec)
		{
			DataRecord record = kvp.Value;
			if (null == record)
			{
				continue;
			}

			ClientTask tNewTask = new ClientTask();
			tNewTask.mData = record.getNice("DATA");
			tNewTask.mName = record.getString("LABLE");
			tNewTask.mFileName = record.getString("NAME");
			tNewTask.mInfo = record.getString("CONDI_INFO");
			tNewTask.mNumInfo = record.getString("NUM_INFO");
			tNewTask.mType = record.getInt("TYPE");

			// mData is used directly, so every can-accept record needs DATA. The NPC that gives
			// the task gets the accept sign, and this method never clears the flag.
			int npcID = tNewTask.mData.getInt("NPCID_GETTASK");
			NpcObject npc = ObjectManager.Self.GetObject(npcID) as NpcObject;
			if( null != npc )
			{
				npc.mHaveAcceptTask = true;
				npc.ShowNpcTopInfo(null);
			}

			// As in UpdateAcceptedList, the first task with a given NAME is kept and later ones
			// are dropped.
			if( tNewTaskList.Exists( x=> x.mFileName == tNewTask.mFileName ) )
			{
				LOG.logWarn("exist the same name task");
			}  
			else
			{
				tNewTaskList.Add(tNewTask);
			}
		}
        CanAcceptList = tNewTaskList;
	}

	#endregion	

	/// <summary>
	/// auto operate one task
	/// </summary>
	/// <returns>The task.</returns>
	public void GoToDoTask()
	{
        // While the main guide is open, the pending auto task is dropped, not deferred.
        if (Guide.msMainGuide.mbNowOpen)
        {
            NeedDoTaskName = string.Empty;
            return;
        }

        // Team members who are not the leader get a message, and the pending task is dropped.
        if(CharacterGameData.Self.mRoleTroopData.HaveTroop() && false == CharacterGameData.Self.mRoleTroopData.mbIsLeader)
        {
            UI.ShowTopMessage(GameCommon.Translate("自动跟随中...不能进行该操作"));
            NeedDoTaskName = string.Empty;
            return;
        }

        if (string.IsNullOrEmpty(NeedDoTaskName))
		{
            NeedDoTaskName = string.Empty;
			return;
		}

		if( null == AcceptedList )
		{
			LOG.logError("accepted task list is null");
            NeedDoTaskName = string.Empty;
            return;
		}

		ClientTask task = AcceptedList.Find( x=> x.mFileName == NeedDoTaskName );
		if( null == task )
		{
			LOG.logError(string.Format("in accepted task list can't find the task of :{0}" , NeedDoTaskName));
            NeedDoTaskName = string.Empty;
            return;
		}

		if( null == task.mData )
		{
			LOG.logError(string.Format("the task :{0} data is null" , NeedDoTaskName));
            NeedDoTaskName = string.Empty;
            return;
		}

        // Each key is read into a string that starts empty; an empty value means the key is
        // absent, and the first non-empty key in the chain below wins.
        int activityID = 0;
        task.mData.get("ACTIVITY_ID", out activityID);

		string STAGE = string.Empty;
		task.mData.get("CLEAR_STAGE_DOTASK" , out STAGE);

		string monsterID = string.Empty;
		task.mData.get("KILL_MONSTER_DOTASK" , out monsterID);

		string itemID = string.Empty;
		task.mData.get("GAIN_ITEM_DOTASK" , out itemID);

		string winName = string.Empty;
		task.mData.get("OPEN_WINDOW_DOTASK" , out winName);

		string posInfo = string.Empty;
		task.mData.get("MOVE_TO_TARGET_POS" , out posInfo);

		string npcID = string.Empty;
		task.mData.get("DIALOGUE_DOTASK" , out npcID);

		string winNFA = string.Empty;
		task.mData.get("OPEN_WIN_AND_FINISH_ACTIVITY_DOTASK" , out winNFA);

        string nonSense = string.Empty;
        task.mData.get("NONE_DOTASK", out nonSense);

		// auto find path to do task
		if( task.mType == (int)TASK_TYPE.TASK_VIP || task.mType == (int)TASK_TYPE.TASK_OPERATE)
		{
			// UseAgent
			int npcIdget = task.mData.getInt("NPCID_GETTASK");
            // VIP and operate tasks take priority over every data key, but they act only when
            // NPCID_GETTASK is negative; otherwise nothing runs and the name is still cleared.
            if (npcIdget < 0)
            {
                AINode tNode = Character.Self.StartAINode("Node_CharacterAuto");
                tNode.set("NPC_FUNC_GUIDE_TYPE", 0);
                tNode.set("NPC_TASK_GUIDE_NAME", NeedDoTaskName);
                tNode.set("NPCID_TARGET", npcIdget);
                tNode.Run();
            }
        }
        #region auto info
        else if(STAGE != string.Empty)
        {
            // Stage, monster and item tasks all reopen StageInfoWindow with their value under
            // STAGE; an open window is closed first so that Open starts fresh.
            StageInfoWindow win =  UI.GetWindow("StageInfoWindow") as StageInfoWindow;
            if( null != win )
            {
                if( win.IsOpen() )
                {
                    win.Close();
                }

                UI.CloseAllWindowExceptHostWindow();

                win.set("IS_TASK" , true);
                win.set("STAGE" , STAGE);
                win.Open(true);
            }
        }
        else if(monsterID != string.Empty)
        {
            StageInfoWindow win =  UI.GetWindow("StageInfoWindow") as StageInfoWindow;
            if( null != win )
            {
                if( win.IsOpen() )
                {
                    win.Close();
                }

                UI.CloseAllWindowExceptHostWindow();

                win.set("IS_TASK" , true);
                win.set("STAGE" , monsterID);
                win.Open(true);
            }
        }
        else if(itemID != string.Empty)
        {
            StageInfoWindow win =  UI.GetWindow("StageInfoWindow") as StageInfoWindow;
            if( null != win )
            {
                if( win.IsOpen() )
                {
                    win.Close();
                }

                UI.CloseAllWindowExceptHostWindow();

                win.set("IS_TASK" , true);
                win.set("STAGE" , itemID);
                win.Open(true);
            }
        }
        else if(winName != string.Empty)
        {
            // The default open parameter is the integer OPEN_WIN_PARAM. CreateTroopWindow becomes
            // MyTroopWindow when the player already has a troop; otherwise, with an activity, the
            // parameter becomes a team record.
            object openPrama = task.mData.getInt("OPEN_WIN_PARAM");

            UI.CloseAllWindowExceptHostWindow();

            if (winName == "CreateTroopWindow")
            {
                if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
                {
                    winName = "MyTroopWindow";
                }
                else if(activityID > 0)
                {
                    // This picks the first team config record whose ACTIVITY_INDEX equals
                    // activityID, or null if none matches.
                    DataRecord teamData = DataCenter.mTeamConfig.GetAllRecord().
                        Where(kv => (int)kv.Value.get("ACTIVITY_INDEX") == activityID).Select(kv => kv.Value).FirstOrDefault();
                    openPrama = teamData;
                }
            }

            if (winName == "ActivityCommonWindow")
            {
                // ActivityCommonWindow is opened with two extra flags, false and true; other
                // windows use the default overload.
                UICommon.OpenWindowByName(winName, openPrama, false, true);
            }
            else
            {
                UICommon.OpenWindowByName(winName, openPrama);
            }
        }
        else if(posInfo != string.Empty)
        {
            // The target position comes from NPC_POS_X and NPC_POS_Y, with Z fixed at 0, and is
            // handed to the WaBaoAINode node together with the activity id.
            int targetX = task.mData.getInt("NPC_POS_X");
            int targetY = task.mData.getInt("NPC_POS_Y");

            AINode tNode = Character.Self.StartAINode("WaBaoAINode");
            tNode.set("ACTIVITY_ID", activityID);
            tNode.set("TARGET_POS_X", targetX);
            tNode.set("TARGET_POS_Y", targetY);
            tNode.set("TARGET_POS_Z", 0);
            tNode.Run();
        }
        else if(npcID != string.Empty)
        {
            int npcIDTarget = 0;
            // A non-numeric value logs and returns early, so the clear at the end is skipped.
            if(!int.TryParse(npcID,out npcIDTarget))
            {
                EditorLOG.logError("[DIALOGUE_DOTASK] with invalid value: " + npcID);
                return;
            }

            // A positive configured id is replaced by NPC_OBJID, while zero or negative ids are
            // used as they are. For example, "12" becomes the NPC_OBJID value, and "-3" stays -3.
            if( npcIDTarget > 0 )
            {
                npcIDTarget = (int)task.mData.get("NPC_OBJID");
            }

            AINode tNode = Character.Self.StartAINode("Node_CharacterAuto");
            tNode.set("NPC_FUNC_GUIDE_TYPE", 0);
            tNode.set("NPC_TASK_GUIDE_NAME", NeedDoTaskName);
            tNode.set("NPCID_TARGET", npcIDTarget);
            tNode.Run();
        }
        else if(winNFA != string.Empty)
        {
            UI.CloseAllWindowExceptHostWindow();

            object openPrama = task.mData.getInt("OPEN_WIN_PARAM");
            if (winNFA == "ActivityCommonWindow")
            {
                UICommon.OpenWindowByName(winNFA, openPrama, false, true);
            }
            else
            {
                UICommon.OpenWindowByName(winNFA, openPrama);
            }
        }
        else if(nonSense!=string.Empty)
        {
            // Tasks with only NONE_DOTASK just show a message.
            UI.ShowTopMessage(GameCommon.Translate("这是一个无条件任务"));            
        }
        #endregion
       
        // The name is cleared so the same task is not run again by a later CheckDoTask.
        NeedDoTaskName = string.Empty;
	}
}
