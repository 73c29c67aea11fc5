/*
 * Batch form of the daily NPC spawn. It walks every record in RESULT_TABLE, each carrying NPC
 * index, NPC ID, position, TIME and TYPE, and creates each NPC in the town scene through
 * DailyActivity.CreateActivityNpc. Type 9 records each issue their own CS_RequestDamageList
 * request and create a world boss NPC when it answers; other types become realm activity NPCs at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

public class SC_NPCList : Logic.CEvent
{
    public SC_NPCList()
    {
    }

    public override bool _DoEvent()
    {
        DataTable.NiceTable table = getTable("RESULT_TABLE");
        if(table == null)
        {
            // Without a result table, nothing is spawned.
            return false;
        }

        Dictionary<int, DataTable.DataRecord> records = table.GetAllRecord();
		foreach (KeyValuePair<int,DataTable.DataRecord> iter in records)
        {
            DataTable.DataRecord resultRecord = iter.Value;
            if (resultRecord == null)
            {
                // Null records are skipped.
                continue;
            }
            int configID = (int)resultRecord["NPC_INDEX"];
            int id = (int)resultRecord["NPC_ID"];
            DataTable.DataRecord npcRecord = DataCenter.mTreasureMapRealm.GetRecord(configID);
            // An unknown config index stops the whole batch; NPCs already created for earlier
            // records remain.
            if (npcRecord == null)
            {
                LOG.logError("wrong config id of the treasuremaprealm");
                return false;
            }

            int monsterIndex = (int)npcRecord["MODEL_ID"];
            int posX = (int)resultRecord["X"];
            int posY = (int)resultRecord["Y"];
            // The show time comes from each record, not from the global WABAO_MONSTER_TIME
            // setting.
            int time = (int)resultRecord["TIME"];
            int type = (int)resultRecord["TYPE"];

            string name = (string)npcRecord["NAME"];
            string firstTalk = (string)npcRecord["TALK"];
            string portraitAtlas = (string)DataCenter.mMonsterConfigTable.GetData(monsterIndex, "PORTRAIT_ATLAS");
            string portraitSprite = (string)DataCenter.mMonsterConfigTable.GetData(monsterIndex, "PORTRAIT_ID");

            if (GameScene.Self is TownScene)//只有在citu场景有这个活动
            {
                if (type == 9)
                {
                    //获取世界boss的伤害
                    CS_RequestDamageList ret = Net.Start("CS_RequestDamageList") as CS_RequestDamageList;
                    // The locals are declared inside the loop body, so each callback captures the
                    // values of its own record.
                    ret.Start((Logic.tEvent resp) =>
                    {
                        ERROR_CODE errorCode = (ERROR_CODE)(int)resp.get("RESULT");

                        if (errorCode == ERROR_CODE.ERROR_NONE)
                        {
                            int damage = (int)resp["HP"];
                            int maxHp = (int)resp["MAX_HP"];
                            int level = (int)resp["LEVEL"];
                            // World boss level, damage and max HP are taken from the response.
                            DailyActivity.CreateActivityNpc(configID, monsterIndex, level, posX, posY, type, "World_Boss_Npc_Event", name, -1, time, id, firstTalk, damage, maxHp, portraitAtlas, portraitSprite);

                            // Positive damage triggers the world boss prompt now if the main
                            // window is open, or marks it for later.
                            if (damage > 0)
                            {
                                MainWindow mainWindow = UI.GetWindow("MainWindow") as MainWindow;
                                if (mainWindow != null)
                                {
                                    if (mainWindow.IsOpen())
                                    {
                                        mainWindow.JudgeActivityWorldBossPrompt();
                                    }
                                    else
                                    {
                                        mainWindow.NeedJudgeWorldBossPrompt();
                                    }
                                }
                            }
                        }
                        else
                        {
                            UI.ShowTopMessage(errorCode);
                        }
                    }, null, null);
                }
                else
                {
                    // Non-boss types use level 1 with zero damage and max HP.
                    DailyActivity.CreateActivityNpc(configID, monsterIndex, 1, posX, posY, type, "Activity_Realm_Npc_Event", name, -1, time, id, firstTalk, 0, 0, portraitAtlas, portraitSprite);
                }
            }
        }
        
        return false; //Logic发消息，只能_DoEvent一次，所以需要返回false，防止自己被回收
    }
}
