using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DataTable;

public class AdjustAutoDoTask
{
        public static int mAutoDoTaskFlag = 0;
        public static void ResetAutoDoTaskFlag()
	{
		mAutoDoTaskFlag = 0;
		CheckDoTask();
	}

	// seted silence
	public static void SetAutoDoTaskSilent()
	{
		mAutoDoTaskFlag = 1;
	}

	// check and do referred task 
	public static void CheckDoTask()
	{
		// auto find path to do task
		if( 0 == mAutoDoTaskFlag )
		{
			// if no need to do auto task , just return
			if( string.IsNullOrEmpty(CharacterGameData.Self.mClientTaskData.NeedDoTaskName) )
			{
				return;
			}

			// cant do at team state
			if( CharacterGameData.Self.mRoleTroopData.HaveTroop() && false == CharacterGameData.Self.mRoleTroopData.mbIsLeader )
			{
				return;
			}

            // can only work in town
            if ((GameScene.Self as TownScene) != null && MainStart.msSceneNode != null)
            {
                CoroutineHelper tCoroutineHelper = MainStart.msSceneNode.GetComponent<CoroutineHelper>();
                if (tCoroutineHelper == null)
                {
                    tCoroutineHelper = MainStart.msSceneNode.AddComponent<CoroutineHelper>();
                }

                tCoroutineHelper.StartCoroutine(DefferCall(1.0f, () => CharacterGameData.Self.mClientTaskData.GoToDoTask()));
            }
		}
	}

	private static System.Collections.IEnumerator DefferCall(float second, Action call)
    {
        yield return new WaitForSeconds(second);
        if (null != call)
        {
            call();
        }
    }
}
