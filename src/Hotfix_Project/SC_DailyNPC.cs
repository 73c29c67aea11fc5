/*
 * Handles a server event that spawns one daily activity NPC. It reads the NPC's config index, ID,
 * position and type from the event, looks up name, model and first talk in mTreasureMapRealm, and
 * takes the portrait from the monster table. Display time comes from global config. NPCs are
 * created only in the town scene; type 9 becomes a world boss whose level and damage come from a
 * separate server request.
 */
using UnityEngine;

public class SC_DailyNPC : Logic.CEvent
{
    public SC_DailyNPC()
    {
    }

    public override bool _DoEvent()
    {
        int showTime;//每次显示时间是多长，单位秒

        int configID = getInt("NPC_INDEX");
        int id = getInt("ID");
        DataTable.DataRecord npcRecord = DataCenter.mTreasureMapRealm.GetRecord(configID);
        // An unknown config index logs an error and fails the event.
        if(npcRecord == null)
        {
            LOG.logError("wrong config id of the treasuremaprealm");
            return false;
        }

        int monsterIndex = (int)npcRecord["MODEL_ID"];
        string name = (string)npcRecord["NAME"];
        int posX = getInt("X");
        int posY = getInt("Y");
        int type = getInt("TYPE");
        string portraitAtlas = (string)DataCenter.mMonsterConfigTable.GetData(monsterIndex, "PORTRAIT_ATLAS");
        string portraitSprite = (string)DataCenter.mMonsterConfigTable.GetData(monsterIndex, "PORTRAIT_ID");

        string firstTalk = (string)npcRecord["TALK"];

        string npcShowTime = (string)DataCenter.mGlobalConfig.GetData("WABAO_MONSTER_TIME", "VALUE");
        // WABAO_MONSTER_TIME must parse as an int, otherwise the event fails.
        if (!int.TryParse(npcShowTime, out showTime))
        {
            LOG.logError("global config wrong at field WABAO_MONSTER_TIME ");
            return false;
        }

        if (GameScene.Self is TownScene)//只有在citu场景有这个活动
        {
            // For type 9 the NPC is created inside the response callback, so it appears only after
            // CS_RequestDamageList answers.
            if (type == 9)
            {
                //获取世界boss的伤害
                CS_RequestDamageList ret = Net.Start("CS_RequestDamageList") as CS_RequestDamageList;
                ret.Start((Logic.tEvent resp) =>
                {
                    ERROR_CODE errorCode = (ERROR_CODE)(int)resp.get("RESULT");

                    // On any other result code, a top message is shown and no NPC is created.
                    if (errorCode == ERROR_CODE.ERROR_NONE)
                    {
                        int damage = (int)resp["HP"];
                        int maxHp = (int)resp["MAX_HP"];
                        int level = (int)resp["LEVEL"];
                        DailyActivity.CreateActivityNpc(configID, monsterIndex, level, posX, posY, type, "World_Boss_Npc_Event", name, -1, showTime,id, firstTalk, damage, maxHp, portraitAtlas, portraitSprite);

                        // With damage above zero, the main window checks the world boss prompt now
                        // if it is open, otherwise it is flagged to check later.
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
                // All other types use Activity_Realm_Npc_Event with level 1 and zero damage and
                // max HP.
                DailyActivity.CreateActivityNpc(configID, monsterIndex, 1, posX, posY, type, "Activity_Realm_Npc_Event", name, -1, showTime, id, firstTalk, 0, 0, portraitAtlas, portraitSprite);
            }
        }
        // Returns true even outside the town scene, where nothing is spawned.
        return true;
    }
}
