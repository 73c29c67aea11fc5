/*
 * Passes a task-finish notice, with its name, result flag and this event, to the client task data.
 */
using UnityEngine;
using DataTable;

public class SC_NodifyTaskFinish : Logic.CEvent
{
	public SC_NodifyTaskFinish()
	{ }

	public override bool _DoEvent()
	{
		string taskName = getString("TASK_NAME");
		bool result= getBool("RESULT");

		CharacterGameData.Self.mClientTaskData.FinishOneTask(taskName, result,this);
	
		return true;
	}
}
