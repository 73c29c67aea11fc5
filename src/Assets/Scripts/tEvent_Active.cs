/*
 * Applies server-to-client network events to the scene objects: it creates them, moves and stops
 * them, makes them jump, damages them, changes their equipment and attributes, adds and removes
 * buffs, and removes them; it also handles the reply to a stage-entry request. Each event class
 * overrides _DoEvent (or _OnResp) and reads its fields from mData. Most fields are read by name,
 * and some array events read them by enum index. Most handlers look up their target through
 * ObjectManager.Self and skip the work when it is absent. SC_CreateActive restores the shared
 * static msCreateTable from the packet, and CheckObjectTableEnum verifies that its column order
 * matches ECREATE_OBJECT. SC_ApplySkillStiff replays nested records through one reused
 * SC_SkillHitObjectJump event, and both buff-add events hand off to GameBuffer.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DataTable;
using Logic;

// 某个对象消失
public class SC_SyncRemoveActive : CEvent
{
    public override bool _DoEvent()
    {
        // The object is found by its runtime ID. If no object has that ID, the event still reports
        // success, so a repeated remove is harmless.
        int nObjId = (int)mData["ID"];
        
        BaseObject obj = ObjectManager.Self.GetObject(nObjId);
        if (obj != null)
        {
            // 标记对象死亡
            obj.mDied = true;
            // mDied is set before Destroy, so anything that checks the flag while the object is
            // being torn down already sees it as dead.
            obj.Destroy();
        }

        return true;
    }
};

// 产生活动对象
public class SC_CreateActive : tArrayDataNetEvent
{
    /// <summary>
    /// checkout table field order equal enum order , return false if error
    /// </summary>
    /// <returns></returns>
    static public bool CheckObjectTableEnum()
    {
        // Returns false in three cases: the table has not been assigned, it has fewer fields than
        // the checked enum range, or a field name parses to a different position. A field name
        // that is not an ECREATE_OBJECT member makes Enum.Parse throw instead of returning false.
        if (msCreateTable != null)
        {
            bool isError = false;
            FieldIndex index = msCreateTable.GetField();
            // Only positions 0 up to CARRIER_ID are checked, because the bound is AREA_ID
            // exclusive. With the enum as declared that is 23 columns, and the AREA_ID column
            // itself is never compared.
            for (int i = 0; i < (int)ECREATE_OBJECT.AREA_ID; i++)
            {
                if (i < index.Count())
                {
                    // Parsing ignores case, so a column named "id" still maps to ID. The parsed
                    // value must equal the column position, or every
                    // tableRecord[(int)ECREATE_OBJECT.X] lookup in _DoEvent would read the wrong
                    // column.
                    ECREATE_OBJECT e = (ECREATE_OBJECT)Enum.Parse(typeof(SC_CreateActive.ECREATE_OBJECT), index.GetField(i).getName(), true);
                    if ((int)e != i)
                    {
                        LOG.logError(index.GetField(i).getName() + " Check enum fail >" + i.ToString());
                        // On the first mismatch, both the full column list and the expected enum
                        // order are logged as comma-separated lists, so the two sequences can be
                        // compared side by side.
                        string tableString = string.Empty;
                        for (int k = 0; k < index.Count(); k++)
                        {
                            if (k > 0)
                            {
                                tableString += ",";
                            }
                            tableString += index.GetField(k).getName();
                        }
                        string enumString = string.Empty;
                        for (int n = 0; n < (int)ECREATE_OBJECT.AREA_ID; n++)
                        {
                            if (n > 0)
                            {
                                enumString += ",";
                            }
                            enumString += ((ECREATE_OBJECT)n).ToString();
                        }
                        LOG.logError("TABLE>" + tableString + "\r\nENUM>" + enumString);
                        isError = true;
                        break;
                    }
                }
                else
                {
                    LOG.logError("msCreateTable 字段数据不够");
                    return false;
                }
            }
            return !isError;
        }
        return false;        
    }

    /// <summary>
    /// Shared by every SC_CreateActive event and reused for each packet. _DoEvent clears it and
    /// restores it from the packet buffer, so its field layout must already be set before the first
    /// event arrives.
    /// </summary>
    public static NiceTable msCreateTable = null;
    /// <summary>
    /// Each member's value is the column index used to read a msCreateTable record. Reordering
    /// members without matching the table breaks every record read; CheckObjectTableEnum detects
    /// this.
    /// </summary>
    enum ECREATE_OBJECT
    {
        ID,
        TEAM_ID,
        IS_LEADER,
        TEAM_TYPE,
        DBID,
        NAME,
        GENDER,
        TYPE,
        CONFIG,
        MOVE_SPEED,
        MAX_HP,
        HP,
        LEVEL,
        X,
        Y,
        DIR,
        W,
        Z,
        DATA,
        ENEMY,
        CAMP,
        FOLLOW_ID,
        CARRIER_ID,
        AREA_ID,
    }
    /// <summary>
    /// Names the fields of the event itself. _DoEvent reads those fields by string key, and uses
    /// getObject(0) for the packed object list.
    /// </summary>
    enum ECreateActive
    {
        OBJECT_LIST,
        OBJECT_COUNT,
        IS_TREASURE,
        PLAYER_ID,
        PLAYER_MAXHP,
        QUALIFIED,
        X,
        Y,
        W,
        Z,
        RAND_SEED,
        PLAYER_WORLD_BATTLE_STAR,
        NEED_UDP,
    }
    public override bool _DoEvent()
    {
		if(msCreateTable == null)
		{
			LOG.logError("msCreateTable is not init, check CS_RequestEnterGame::_OnResp()");
			return false;
		}

        // 初始化本场景的兔子抽风计数器
        ulong dwSeed = (ulong)mData["RAND_SEED"];
        // The 64-bit seed is split into two 32-bit halves: the high half goes first and the low
        // half second. For example, 0x0000000500000007 becomes SetSeed(5, 7).
        DataCenter.mSkillRandTool.SetSeed((uint)(dwSeed >> 32), (uint)(dwSeed & 0xffffffff));

        int nPlayerID = (int)mData["PLAYER_ID"];
        // A non-positive PLAYER_ID skips every change to the local character, and only the other
        // objects in the table are created.
        if (nPlayerID > 0)
        {
            Character.msClientActionCount = 0;
            if (Character.Self == null)
            {
                LOG.logError("character obj missed !!!");
                // If no local character exists, a new one is created under the server's ID so the
                // rest of this block has an object to configure.
                Character.Self = ObjectManager.Self.CreateObject(OBJECT_TYPE.eCHARACTER, nPlayerID) as Character;
            }
            else if (Character.Self.GetID() != nPlayerID)
            {
                // 如果和服务器上主角id不一致,需要破坏掉原来的
                ObjectManager.Self.RemoveObject(Character.Self.GetID());

                Character.Self.SetID(nPlayerID);
                ObjectManager.Self.AppendObject(Character.Self, nPlayerID);
            }
            // 这个是为了更新血条用的
            int playerMaxHp = (int)mData["PLAYER_MAXHP"];
            // Max HP and current HP are both set to the server's max, so the character enters the
            // scene at full health.
            Character.Self.SetMaxHp(playerMaxHp);
            Character.Self.SetHp(playerMaxHp);
            Character.Self.mAttributeData.mBaseAttr.set(3, playerMaxHp);
            Character.Self.StopMove(true, true);
            Character.Self.InitPosition(new Vector3((float)mData["X"], (float)mData["Y"], 0));

			// The packet holds signed ints. The (uint)(int) cast keeps the bit pattern, so -1
			// becomes 4294967295 rather than throwing.
			uint seedw = (uint)(int)mData["W"];
			uint seedz = (uint)(int)mData["Z"];
			Character.Self.mRandom.SetSeed(seedw, seedz);

            // 是否有资格获得战利品
            Character.Self.mIsQualified = (bool)mData["QUALIFIED"];

            Character.Self.mWorldBattleStar = (int)mData["PLAYER_WORLD_BATTLE_STAR"];
            // From here the character is reset in order: name display, position notification, AI
            // stop, idle animation, Start, and pet initialisation. All of this runs before the
            // scene UI is refreshed below.
            Character.Self.ShowTitleAndName();
            Character.Self.OnPositionChanged();
            Character.Self.StopAI();
            Character.Self.PlayAnim(CommonParam.IdleAnimName, true);
            Character.Self.Start();
            Character.Self.InitPet();

            // 必须先刷新自己 否则原来黄框轮换 角色位置的UI不会显示
            if (GameScene.Self != null)
            {
                GameScene.Self.InitUI();
            }

			// The UDP-ready flag is cleared on every entry. The UDP connect starts again only when
			// the server asks for it with NEED_UDP.
			Character.mbUDPReadyOK = false;
			bool needUDP = (bool)mData["NEED_UDP"];
			if(needUDP)
			{
				SC_CreateMainCharacter._OnEnterSceneStartUDPConnect();
			}
        }

        bool isTreasure = (bool)mData["IS_TREASURE"];

        // The battle window's prompt button is shown only when the character is not qualified for
        // loot.
        if (Character.Self.GetID() == nPlayerID)
        {
            // 刷新自动战斗按钮的章节
            CommonBattleWindow.Self.UpdateAutoBattleButton();

            // 根据角色是否够资格，刷新按钮的显示
            if (nPlayerID == Character.Self.GetID())
            {
                BattleWindow battleWindow = UI.GetWindow("BattleWindow") as BattleWindow;
                if (battleWindow != null && battleWindow.IsOpen())
                {
                    battleWindow.VisiblePromptButton(!Character.Self.mIsQualified);
                }
            }
        }    

        // The object list arrives as a packed DataBuffer in slot 0. If that slot holds no buffer,
        // the object creation and linking steps are skipped and the event still returns true.
        DataBuffer dataBuffer = getData().getObject(0) as DataBuffer;
        if (dataBuffer != null)
        {
            // The buffer is rewound before the restore, and the table is cleared so that rows from
            // the previous packet cannot survive.
            dataBuffer.seek(0);
            msCreateTable.ClearAll();
            if (!msCreateTable.restore(ref dataBuffer))
            {
                LOG.logError("Restore object list table fail");
                return false;
            }

            // Collects every object created or reused in this packet, so the visibility pass below
            // touches only these objects.
            List<BaseObject> activeObjectList = new List<BaseObject>();
            foreach (DataRecord tableRecord in msCreateTable.GetAllRecord().Values)
            {
                // Each record is wrapped in its own try, so one malformed row is logged and the
                // remaining rows are still created.
                try
                {
                    int nID = (int)tableRecord[(int)ECREATE_OBJECT.ID];
                    OBJECT_TYPE eType = (OBJECT_TYPE)(int)tableRecord[(int)ECREATE_OBJECT.TYPE];
                    BaseObject obj = null;
                    // The local player's own role row reuses the object registered under that ID
                    // instead of creating a duplicate.
                    if (eType == OBJECT_TYPE.eROLE && Character.Self != null && nID == nPlayerID)
                    {
                        // 游戏里主角上面, 如果是角色
                        obj = ObjectManager.Self.GetObject(nID);

                        // 避免跟随角色在场景中处于死亡状态
                        obj.mDied = false;
                    }

                    if (obj == null)
                    {
                        // Any object that was not reused is created by type and ID. A null result
                        // means the type is unknown, and that row is skipped after logging.
                        obj = ObjectManager.Self.CreateObject(eType, nID);
                    }

                    if (obj == null)
                    {
                        LOG.logError("No exist object type >" + eType.ToString());
                        continue;
                    }

                    if (obj != null)
                    {
                        activeObjectList.Add(obj);

                        // 配置
                        obj.Init((int)tableRecord[(int)ECREATE_OBJECT.CONFIG], (int)tableRecord[(int)ECREATE_OBJECT.LEVEL]);

                        GameMonster mobj = obj as GameMonster;
                        if (mobj != null)
                        {
                            // Every monster created from the table has its mAttackID reset to
                            // -100.
                            mobj.mAttackID = -100;
                        }

                        Vector3 position = new Vector3((float)tableRecord[(int)ECREATE_OBJECT.X],(float)tableRecord[(int)ECREATE_OBJECT.Y], 0);
                        obj.InitPosition(position);
                        float kDir = (float)tableRecord[(int)ECREATE_OBJECT.DIR];
                         
                        obj.SetDirection(kDir);
                        if (eType == OBJECT_TYPE.eMONSTER_BOSS)
                        {
                            LOG.log("** boss >" + obj.GetID() + " dir >" + kDir);
                        }
                        obj.SetMaxHp((int)tableRecord[(int)ECREATE_OBJECT.MAX_HP]);
                        obj.SetHp((int)tableRecord[(int)ECREATE_OBJECT.HP]);
                        obj.SetLevel((int)tableRecord[(int)ECREATE_OBJECT.LEVEL]);

                        obj.SetMoveSpeed((float)tableRecord[(int)ECREATE_OBJECT.MOVE_SPEED]);

                        // Every object starts hidden. The pass below decides visibility per scene
                        // type once all rows exist.
                        obj.SetVisible(false);
                        obj.SetCamp((int)tableRecord[(int)ECREATE_OBJECT.CAMP]);
                        obj.SetArea((int)tableRecord[(int)ECREATE_OBJECT.AREA_ID]);

                        ActiveObject activeObj = obj as ActiveObject;
                        if (activeObj != null)
                        {
                            uint seedw = (uint)(int)tableRecord[(int)ECREATE_OBJECT.W];
                            uint seedz = (uint)(int)tableRecord[(int)ECREATE_OBJECT.Z];
                            // Each object's random generator is seeded with its own W and Z from
                            // the row, using the same signed-to-unsigned cast as the local
                            // character.
                            activeObj.mRandom.SetSeed(seedw, seedz);

                            // The DATA column holds an optional nested NiceData. It is stored on
                            // the object and, for non-role objects, is checked for IS_TARGET.
                            NiceData data = tableRecord.getObject((int)ECREATE_OBJECT.DATA) as NiceData;
                            if (data != null)
                            {
                                activeObj.SetReceievedData(data);
                            }

                            // Active里面最大血量是单独维护的, 而不是使用固定值
                            activeObj.SetMaxHp((int)tableRecord[(int)ECREATE_OBJECT.MAX_HP]);

                            RoleObject roleObj = activeObj as RoleObject;
                            if (roleObj != null)
                            {
								// Only role objects carry DBID, name, team and gender. These are
								// read from the row here, and expression 100 is played once they
								// are set.
								obj.mDBID = (int)tableRecord[(int)ECREATE_OBJECT.DBID];
								obj.mName = (string)tableRecord[(int)ECREATE_OBJECT.NAME];

                                roleObj.mTeamID = (int)tableRecord[(int)ECREATE_OBJECT.TEAM_ID];
								int gender = (int)tableRecord[(int)ECREATE_OBJECT.GENDER];
								roleObj.mCharGender = (CHAR_GENDER)gender;

                                roleObj.PlayExpression(100);
                            }
                            else if(data != null)
                            {
                                bool isTerget = false;
                                data.get("IS_TARGET",out isTerget);
                                // A non-role object flagged IS_TARGET gets a marker through
                                // BattleWindow.StartMonsterJianTou.
                                if(isTerget)
                                {
                                    BattleWindow.StartMonsterJianTou(activeObj);
                                }
                            }

                            activeObj.ShowTitleAndName();
                            if (roleObj != null)
                            {
                                // The captain logo and team tag are applied after
                                // ShowTitleAndName, so they display on top of the freshly shown
                                // title.
                                bool isLeader = (bool)tableRecord[(int)ECREATE_OBJECT.IS_LEADER];
                                roleObj.ShowCaptainLogo(isLeader);

                                int teamType = (int)tableRecord[(int)ECREATE_OBJECT.TEAM_TYPE];
                                roleObj.ShowTeamTag(teamType);
                            }
                        }

                        // 如果是宝箱类物体
                        if (isTreasure)
                        {
                            PropObject prop = obj as PropObject;
                            if (prop != null)
                            {
                                prop.mbIsTreasure = true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LOG.logError("Create object error >" + e.ToString());
                }
                catch
                {
                    // Logs the row's TYPE and ID by column name when the thrown object is not an
                    // Exception.
                    LOG.logError("Create object error > Type" + tableRecord["TYPE"] + ", ID = " + tableRecord["ID"]);
                }
            }


            // 更新可视对象
            int nSceneIndex = GameScene.Self.GetSceneIndex();
            // The scene type is read from the scene config once and used in the switch for every
            // object.
            DataRecord rec = DataCenter.mSceneConfig.GetRecord(nSceneIndex);
            int nSceneType = (int)rec["TYPE"]; 

            foreach (BaseObject obj in activeObjectList)
            {
                if (obj != null)
                {
                    // Dead objects stay hidden and are never started, whatever the scene type.
                    if (obj.IsDead())
                    {
                        obj.SetVisible(false);
                    }
                    else if (GameScene.Self is TownScene)
                    {
                        // 每次进入城市地图时特殊处理，如果某怪物正好挡着进入点，那么暂时设置不可见
                        if (Character.Self != null)
                        {
                            // In a town scene, _CheckVisibleObject runs for each object before
                            // that object starts.
                            Character.Self._CheckVisibleObject();
                        }
                        obj.Start();
                    }
                    else
                    {
                        switch (nSceneType)
                        {
                            case (int)SCENE_TYPE.eARENA:
                                {
                                    // In the arena, only role objects are shown and started. Every
                                    // object, shown or not, is passed to OnAttackerEnterArena.
                                    if (obj is RoleObject)
                                    {
                                        obj.SetVisible(true);
                                        obj.Start();
                                    }
                                    else
                                    {
                                        obj.SetVisible(false);
                                    }
                                    ArenaScene arenaScene = GameScene.Self as ArenaScene;
                                    arenaScene.OnAttackerEnterArena(obj as ActiveObject);
                                }
                                break;

                            case (int)SCENE_TYPE.eWORLD_BATTLE:
                                {
                                    // In world battle, every object is shown, started and passed
                                    // to the scene's OnAttackerEnter.
                                    obj.SetVisible(true);
                                    obj.Start();
                                    WorldBattleScene wsc = GameScene.Self as WorldBattleScene;
                                    wsc.OnAttackerEnter(obj as ActiveObject);
                                }
                                break;

                            case (int)SCENE_TYPE.JIEQIZU:
                                {
                                    // 节气组与竞技场处理类似
                                    obj.SetVisible(true);
                                    obj.Start();
                                }
                                break;

                            default:
                                {
                                    // Outside these scene types, roles are always visible, and
                                    // other objects are visible only if their area does not exceed
                                    // the local character's. For example, a monster in area 3
                                    // stays hidden while the character is in area 2.
                                    bool bIsVisible = obj is RoleObject || (obj.mAreaID <= Character.Self.mAreaID); // 服务器上非角色对象在地图的某区域出生就保证该区域内的角色已完成加载.
                                    obj.SetVisible(bIsVisible);
                                    if (bIsVisible)
                                    {
                                        obj.Start();
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            // 其他数据初始化
			foreach (DataRecord tableRecord in msCreateTable.GetAllRecord().Values)
			{
                int nID = (int)tableRecord[(int)ECREATE_OBJECT.ID];
                ActiveObject act = ObjectManager.Self.GetObject(nID) as ActiveObject;
                if (act == null)
                {
                    continue;
                }

				int nEnemyID = (int)tableRecord[(int)ECREATE_OBJECT.ENEMY];
                // An ENEMY of 0 means no target. A non-zero ID is applied only if that object
                // exists, and the object is then started to act on it.
                if (nEnemyID != 0)
                {
                    BaseObject target = ObjectManager.Self.GetObject(nEnemyID);
                    if (target != null)
                    {
                        act.SetCurrentEnemy(target);
                        act.Start();
                    }
                }

				int nFOLLOW_ID = (int)tableRecord[(int)ECREATE_OBJECT.FOLLOW_ID];
                // FOLLOW_ID is a leader DBID. If the leader exists, following starts now;
                // otherwise the follower is parked in TownScene.mFollowerList with its wanted
                // DBID.
                if (nFOLLOW_ID > 0)
                {
                    ActiveObject lead = ObjectManager.Self.FindObjectByDBID(nFOLLOW_ID) as ActiveObject;
                    if (lead != null)
                    {
                        act.FollowStart(nFOLLOW_ID);
                    }
                    else
                    {
                        // 这个时候还没有创建出来
                        act.mFollowedDBID = nFOLLOW_ID;
                        TownScene.mFollowerList.Add(act);
                    }
                }
				else
				{
                    // 这个时候leader 活着 但是进入该地图才创建
                    for (int i = 0; i < TownScene.mFollowerList.Count; ++i)
					{
						ActiveObject other = TownScene.mFollowerList[i];
						if (other.mFollowedDBID == act.mDBID)
						{
							other.FollowStart(act.mDBID);
                            TownScene.mFollowerList.RemoveAt(i);
                            // i is decremented after RemoveAt because the next follower shifts
                            // into slot i. Without this, adjacent matches would be skipped.
                            --i;
                        }
                    }
                }

				int nCARRIER_ID = (int)tableRecord[(int)ECREATE_OBJECT.CARRIER_ID];
				// Zero counts as a valid carrier ID here. The object boards only if that ID
				// resolves to a CarrierVehicle.
				if (nCARRIER_ID >= 0)
				{
					CarrierVehicle carrier = ObjectManager.Self.GetObject(nCARRIER_ID) as CarrierVehicle;
					if (carrier != null)
					{
						carrier.AddPassenger(act);
					}
				}
			}

            // 需要强制刷新下
            if (CharacterGameData.Self.mRoleTroopData.HaveTroop())
            {
                MainWindow mainWindow = UI.GetWindow("MainWindow") as MainWindow;
                if (mainWindow != null && mainWindow.IsOpen())
                {
                    mainWindow.SetMemeberInfo();
                }

                // 队长处理
                if (!CharacterGameData.Self.mRoleTroopData.mbIsLeader && !CharacterGameData.Self.mRoleTroopData.mbIsFollowing)
                {
                    // A troop member who is neither leader nor already following starts following
                    // the troop leader's ID.
                    Character.Self.FollowStart(CharacterGameData.Self.mRoleTroopData.mTroopData.mLeaderID);
                }
            }
        }
        return true;
    }
};

//synax:SC_ActiveMove
/*
ID, ID, int ,当前移动对象的ID
X, X, int ,停止点的世界坐标X
Y, Y, int ,停止点的世界坐标Z
PATH, PATH, int ,停止时所在的路径ID
DEST_X, DEST_X, int ,目标点的世界坐标X
DEST_Y, DEST_Y, int ,目标点的世界坐标Z
DEST_SPEED, DEST_SPEED, float ,目标速度，如果小于0.001则保持行走原速度
DEST_DIR, DEST_DIR, int ,朝向 1右 -1左
ANIM, ANIM, string ,先现定位置，播放完动画在移动DEST_X, DEST_Y的位置.如果不要任何动画为null
STOP, STOP, bool ,立刻停应该值true
 */


// 某个对象开始移动
public class SC_ActiveMove : tArrayDataNetEvent
{
    public override bool _DoEvent()
    {
        // The position and destination fields are applied only when the ID resolves to an
        // ActiveObject.
        ActiveObject act = ObjectManager.Self.GetObject((int)mData["ID"]) as ActiveObject;
        if (act != null)
        {
            // A role running an unfinished AI_Follow rejects the move and returns false.
            if ((act is RoleObject) && act.mCurrentAI !=null
                && (act.mCurrentAI is AI_Follow) && !act.mCurrentAI.GetFinished())
            {
                // 前来救助命令中不能移动停止
                return false;
            }
            // STOP ends the current AI unconditionally. Otherwise, an unfinished hit-fly that
            // cannot be broken rejects the move.
            if ((bool)mData["STOP"])
            {
                act.StopAI();
            }
            else
            {
                // 受击停滞移动中
                AI_HitFlyStiff hit = act.mCurrentAI as AI_HitFlyStiff;
                if (hit != null && !hit.GetFinished() && !hit.mbCanBreak)
                {
                    return false;
                }
            }

            float fNowX = (float)mData["X"];
            float fNowY = (float)mData["Y"];
            // The object is snapped to the server's stop position before its new path and
            // destination are set.
            act.SetPositionByServer(new Vector3(fNowX, fNowY));

            WalkPath targetPath = null;

            int nTargetPath = (int)mData["PATH"];
            float fTargetY = (float)mData["DEST_Y"];
            // A PATH of 0 or less leaves the walk ground alone. A positive ID switches path only
            // if the object is not already on it, and JUSTCHGPATH inverts the second argument of
            // ResetWalkPath.
            if (nTargetPath > 0)
            {
                // 当对象行走到某个轨道
                if (act.mWalkGround == null || act.mWalkGround.mWalkPath.mID != nTargetPath)
                {
                    bool justChgPath = (bool)mData["JUSTCHGPATH"];
                    if (!act.ResetWalkPath(nTargetPath, !justChgPath))
                    {
                        LOG.logError("x >" + fNowX + " can not on Walk path >" + nTargetPath);
                    }
                }
            }
            // The path is taken from the object's walk ground after any reset, so a failed reset
            // leaves the previous path or null.
            targetPath = act.mWalkGround != null ? act.mWalkGround.mWalkPath : null;

            float fTargetX = (float)mData["DEST_X"];

            float fSpeed = (float)mData["DEST_SPEED"];
            // A speed under 0.001 keeps the current speed; for example, DEST_SPEED 0 with a
            // current 120 moves at 120. If both are near zero, SetMoveSpeed is skipped.
            if (fSpeed < 0.001f)
            {
                fSpeed = act.GetMoveSpeed();
            }
            if (fSpeed > 0.001f)
            {
                act.SetMoveSpeed(fSpeed);
            }

            string anim = (string)mData["ANIM"];
            Skill sk = act.mCurrentAI as Skill;
            // A running skill keeps its AI only if it has not finished applying and allows
            // movement; any other current AI is stopped before MoveTo.
            if (sk == null || sk.mbApplyFinish || !sk.AllowMove())
            {
                act.StopAI();
            }
            act.MoveTo(new Vector3(fTargetX, fTargetY), null, targetPath);

            // The animation is played immediately with its second argument true whenever ANIM
            // differs from the empty string.
            if (anim != string.Empty)
            {
                act.ImmPlayAnim(anim, true);
            }
        }

        return true;
    }
};  // class SC_ActiveMove

/*
ID, ID, int ,跳跃对象ID
DIR, DIR, int ,跳跃方向 1右 -1左
DIS, DIS, float ,跳跃距离
JUMP_ANIM, JUMP_ANIM, string ,跳跃动画，为null表示不要动画
TARGET_LINE, TARGET_LINE, int ,目标轨道ID
DROP_X, DROP_X, float ,落地坐标点X 照理是在轨道上 则无需Y
JUMP_POSX, JUMP_POSX, float ,冲刺姿态点X
JUMP_POSY, JUMP_POSY, float ,冲刺姿态点Y
JUMP_TIME, JUMP_TIME, float ,跳跃时间 */
// 某个对象开始跳跃
public class SC_JumpToPath : Logic.CEvent 
{
    public LinePath mTargetLine = null;

    public override bool _DoEvent()
    {
        ActiveObject act = ObjectManager.Self.GetObject((int)mData["ID"]) as ActiveObject;
        if (act != null)
        {
            // The jump AI is started first, then filled with the jump point, the drop point and
            // the duration.
            AI_JumpToTargetPath jump = act.StartAI("AI_JumpToTargetPath") as AI_JumpToTargetPath;
            if (jump != null)
            {
                jump.jumpX = (float)mData["JUMP_POSX"];
                jump.jumpY = (float)mData["JUMP_POSY"];
                jump.dropX = (float)mData["DROP_X"];
                jump.dropY = (float)mData["DROP_Y"];
                jump.mTime = (float)mData["JUMP_TIME"];

                // TARGET_LINE is looked up in the scene's walk lines. When none matches, the event
                // logs, returns true, and never calls jump.DoEvent.
                LinePath line = GameScene.Self.FindWalkLine((int)mData["TARGET_LINE"]);
                if (line == null)
                {
                    LOG.logError("No exist path line >" + (string)mData["TARGET_LINE"]);
                    return true;
                }
                jump.mTargetLine = line;
                // DoEvent runs only after every field, including the target line, has been
                // assigned.
                jump.DoEvent();
            }
        }
        return true;
    }
};

// 伤害生命值
internal class SC_DamageHp : tArrayDataNetEvent
{
    /// <summary>
    /// Gives the field positions that _DoEvent uses for indexed reads from mData; the object ID is
    /// read by name.
    /// </summary>
    enum EDamageHp
    {
        ID,
        DAMAGE_HP,
        NOW_HP,
        MAX_HP,
        ATTACKER_ID,
        HIT_NUM,
        SELF_ALTER,
        SELF_DAMAGE,
        IS_STAGE_END,
    }
    
    public override bool _DoEvent()
    {
        int objID = (int)mData["ID"];
        ActiveObject obj = ObjectManager.Self.GetObject(objID) as ActiveObject;
        if (obj != null)
        {
            // NOW_HP is the server's authoritative health, and DAMAGE_HP is only the amount to
            // display.
            int nowHP = (int)mData[(int)EDamageHp.NOW_HP];

            int damageHP = (int)mData[(int)EDamageHp.DAMAGE_HP];

            int maxHP = (int)mData[(int)EDamageHp.MAX_HP];
            // Max HP is updated before current HP, so SetHp below works against the new maximum.
            obj.SetMaxHp(maxHP);
            obj.mLastAttackerId = (int)mData[(int)EDamageHp.ATTACKER_ID];
            GameMonster mobj = obj as GameMonster;
            if (mobj != null)
            {
                // Monsters also record the attacker ID and hit count on their own fields.
                mobj.mAttackID = obj.mLastAttackerId;
                mobj.mDamageHitNum = (int)mData[(int)EDamageHp.HIT_NUM];
            }

            // 先刷新血量
            obj.SetHp(nowHP);
            
            if (damageHP != 0)
            {
                // 伤害数值客户端会自己飘
                obj.ApplyDamage(damageHP);             
            }

            obj.mTempTotalDamage = 0;
            // If the object still has HP but its hit-fly AI was started in dead mode, that AI is
            // stopped.
            if (obj.GetHp() > 0)
            {
                // 如果是受击滞空中 定身态的 live!
                AI_HitFlyStiff hit = obj.mCurrentAI as AI_HitFlyStiff;
                if (hit != null && hit.mbDead)
                {
                    obj.StopAI();
                }
            }

            int nAttackerID = (int)mData[(int)EDamageHp.ATTACKER_ID];
            // A positive attacker ID applies SELF_DAMAGE and then SELF_ALTER to the attacker; each
            // non-zero value gets its own ApplyDamage call.
            if (nAttackerID > 0)
            {
                // 打人
                ActiveObject attacker = ObjectManager.Self.GetObject(nAttackerID) as ActiveObject;
                if (attacker != null)
                {
                    int nSelfAlter = (int)mData[(int)EDamageHp.SELF_ALTER];
                    int nSelfDamage = (int)mData[(int)EDamageHp.SELF_DAMAGE];

                    Vector3 targetPos = attacker.GetPosition();
                    targetPos.y += 70f;

                    if (nSelfDamage != 0)
                    {
                        attacker.ApplyDamage(nSelfDamage);
                    }

                    if (nSelfAlter != 0)
                    {
                        attacker.ApplyDamage(nSelfAlter);
                    }
                }
            }
        }
        return true;
    }
};  // class SC_DamageHp

//synax:SC_AddjustWZ
/*
ID, ID, int ,主动对象的ID
W, W, int ,种子
Z, Z, int ,种子
 */

// 调整对象wz
internal class SC_AddjustWZ : CEvent
{
    public override bool _DoEvent()
    {
        int objID = (int)mData["ID"];
        ActiveObject obj = ObjectManager.Self.GetObject(objID) as ActiveObject;
        if (obj != null)
        {
			// W and Z are written straight onto the object's random generator. The (uint)(int)
			// cast keeps the bit pattern of negative values.
			uint w = (uint)(int)mData["W"];
			uint z = (uint)(int)mData["Z"];
            // 服务器强制调整现在随机数的值
			obj.mRandom.W = w;
			obj.mRandom.Z = z;
        }
        return true;
    }
}


//synax:SC_ActiveStop
/*
ID, ID, int ,当前移动对象的ID
X, X, int ,停止点的世界坐标X
Y, Y, int ,停止点的世界坐标Z
PATH, PATH, int ,停止时所在的路径ID
 */

// 某个对象停止
internal class SC_ActiveStop : CEvent
{
    public override bool _DoEvent()
    {
        ActiveObject act = ObjectManager.Self.GetObject((int)mData["ID"]) as ActiveObject;
        if (act != null)
        {
            // 受击停滞移动中
            AI_HitFlyStiff hit = act.mCurrentAI as AI_HitFlyStiff;
            // An unfinished hit-fly that cannot be broken rejects the stop, and the event returns
            // false.
            if (hit != null && !hit.GetFinished() && !hit.mbCanBreak)
            {
                return false;
            }

            // This event reads the stop point from NOW_X and NOW_Y.
            float fNowX = (float)mData["NOW_X"];
            float fNowY = (float)mData["NOW_Y"];
            // Movement is stopped before the position snap, so no pending move can carry the
            // object away from the server point.
            act.StopMove(true, true);
            act.SetPositionByServer(new Vector3(fNowX, fNowY));

            int nPath = (int)mData["PATH"];
            // A positive PATH puts the object back on that walk path. Otherwise the ground height
            // is reset with null.
            if (nPath > 0)
            {
                act.ResetWalkPath(nPath, true);
            }
            else
            {
                act.ModifyGroundHeight(null);
            }
            act.ResetAnim();
        }
        return true;
    }
};  // class SC_ActiveStop

//synax:SC_ActiveAttack
/*
ID, ID, int ,主动对象的ID
TARGET, TARGET, int ,攻击的目标 -1表示没有目标
 */

// 主动触发攻击
public class SC_ActiveAttack : CEvent
{
    public override bool _DoEvent()
    {
        ActiveObject op = ObjectManager.Self.GetObject((int)mData["ID"]) as ActiveObject;
        ActiveObject target = ObjectManager.Self.GetObject((int)mData["TARGET"]) as ActiveObject;
        // The attack happens only when both the attacker and the target resolve to ActiveObjects;
        // a TARGET of -1 finds no object.
        if (op != null && target != null)
        {
            op.PlayAnim(CommonParam.AttackAnimName, false);
            // Every server-triggered attack plays the generic attack animation and casts skill
            // 1000 on the target.
            op.DoSkill(1000, target, null, 1);            
        }

        return true;
    }
};  // class SC_ActiveAttack

// 服务器对外发送人物自身的无关属性调整 
public class SC_CharPublic : CEvent
{
    /// <summary>
    /// Reports whether the event's own data contains the named field.
    /// </summary>
    bool HaveValue(string filedName)
    {
        return this.getData().Contains(filedName);
    }
    /// <summary>
    /// Reports only whether the key is present in the given data; the value itself is discarded.
    /// </summary>
    bool NiceDataHaveValue(tNiceData data, string key)
    {
        object val;
        bool have = data.getData(key, out val);
        return have;
    }
    public override bool _DoEvent()
    {
        int id = (int)mData["ID"];
        ActiveObject obj = ObjectManager.Self.GetObject(id) as ActiveObject;
        if (obj != null)
        {
            RoleObject roleObj = obj as RoleObject;
            if (roleObj != null)
            {
                // 服务器统一发过来统一变更队长
                bool isLeader = false;
                // Each optional field is applied only when get reports it, so a packet can update
                // any subset of team and VIP state.
                if (get("IS_LEADER",out isLeader))
                {
                    roleObj.ShowCaptainLogo(isLeader);
                }

                // 服务器统一发过来统一变更组队类型
                int teamType = 0;
                if (get("TEAM_TYPE",out teamType))
                {
                    roleObj.ShowTeamTag(teamType);
                }

                // 服务器统一发过来统一变更队伍ID
                int teamID = 0;
                if (get("TEAM_ID",out teamID))
                {
                    roleObj.mTeamID = teamID;
                }
                
                // 服务器统一发过来统一变更VIP等级
                int vip = 0;
                if (get("VIP_LEVEL", out vip))
                {
                    // The VIP display refreshes only when the level actually changes.
                    if (roleObj.mVipLevel != vip)
                    {
                        roleObj.mVipLevel = vip;
                        roleObj.ShowVipLevel();
                    }
                }
            }

            // 服务器统一发过来统一变更等级
            int level = 0;
            if (get("LEVEL", out level))
            {
                // Level changes apply only to roles and only when the level rises. HP is set to
                // the packet's HP value as the new maximum before the level.
                if (obj is RoleObject)
                {
                    int maxHp;
                    get("HP", out maxHp);

                    if (level > obj.GetLevel())
                    {
                        // 先变血量避免特效偏移
                        obj.SetMaxHp(maxHp);
						obj.SetHp(maxHp);
						obj.SetLevel(level);

                        if(obj is Character && LoginProcess.mSelectServerInfo != null)
                        {
                            // For the local character, the new level is reported to QuickListener
                            // along with the selected server's ID and name.
                            QuickListener.onUpdateRoleInfo((int)LoginProcess.mSelectServerInfo["ID"], (string)LoginProcess.mSelectServerInfo["SERVER_NAME"], level);
                        }

                        int MeshRenderSortingOrder = 0;

                        // The sorting order of the object's "dragon" mesh is read first, so the
                        // effect can be drawn one order above it.
                        MeshRenderer selfMeshRender = GameCommon.FindComponent<MeshRenderer>(obj.mMainObject,"dragon");
                        if (selfMeshRender != null)
                        {
                            MeshRenderSortingOrder = selfMeshRender.sortingOrder;
                        }
                        else
                        {
                            LOG.logError("obj MeshRenderer is null >>> " + obj.mID);
                        }

                        // Effect 10216 is played on the object and scaled by 150. Its own "dragon"
                        // mesh gets sortingOrder + 1; for example, a character at 5 puts the
                        // effect at 6.
                        BaseEffect eff = ((ActiveObject)obj).PlayEffect(10216,null);
                        if (eff != null)
                        {
                            eff.Scale((float)150);

                            MeshRenderer meshRender = GameCommon.FindComponent<MeshRenderer>(eff.GetMainNode(),"dragon");
                            if (meshRender != null)   
                            {
                                meshRender.sortingOrder = MeshRenderSortingOrder + 1;
                            }
                            else
                            {
                                LOG.logError("effect MeshRenderer is null >>> " + 10216);
                            }
                        }
                    }
                }
            }


            // 人物的数据更改
            NiceData kNiceData = getData() as NiceData;
            if (kNiceData != null)
            {
                // The old move speed is saved so the change can be detected after the attribute
                // update.
                int oldMoveSpeed = obj.mAttributeData.mMoveSpeed;
                obj.UpdateAttributeData(kNiceData);

                // 优先更新刷新属性面板中的移动速度
                if (oldMoveSpeed != obj.mAttributeData.mMoveSpeed 
                    || obj.GetMoveSpeed() != obj.mAttributeData.mMoveSpeed)
                {
                    obj.SetMoveSpeed(obj.mAttributeData.mMoveSpeed);
                }
            }

            // 变更跟随
            int nFollowedID = 0;
            if (get("FOLLOW_ID", out nFollowedID))
            {
                // FOLLOW_ID of 0 or less ends following, and a positive value starts following
                // that ID.
                if (nFollowedID <= 0)
                {
                    obj.FollowEnd();
                }
                else
                {
                    obj.FollowStart(nFollowedID);
                }
            }

            int nPower = 0;
            if (get("POWER",out nPower))
            {
                // POWER needs POWER_FRUSH_TIME in the same packet, and physical power is refreshed
                // only for the local character.
                long nFrushTime = (long)mData["POWER_FRUSH_TIME"];
                if (Character.Self!=null && obj.GetID() == Character.Self.GetID())
                {
                    CharacterGameData.Self.mPhysicalPower.FrushByServer(nPower, nFrushTime);
                }
            }
        }

        // 主角的数据更改
        bool isSelf = false;
        // The IS_SELF section runs whether or not the ID matched an object, and feeds the whole
        // packet into the player's base role data.
        if (get("IS_SELF", out isSelf))
        {
            int oldLevel = CharacterGameData.Self.mRoleBaseData.mLevel;
            CharacterGameData.Self.mRoleBaseData.UpdateRoleData(getData() as NiceData);
            // OnCharacterLevelUp fires only when the stored level rises.
            if (oldLevel < CharacterGameData.Self.mRoleBaseData.mLevel)
            {
                CharacterGameData.Self.OnCharacterLevelUp();
            }

            if (GameScene.Self != null)
            {
                GameScene.Self.UpdateUIOnCharPublicChanged();
            }
        }

        return true;
    }
};  // class SC_CharPublic

// 某个对象装备发生改变
public class SC_Equipment : CEvent
{
    public override bool _DoEvent()
    {
        RoleObject obj = ObjectManager.Self.GetObject((int)mData["ID"]) as RoleObject;
        if (obj != null)
        {
			// The CHANGE table holds one row per slot change, and rows are applied in table order.
			DataTable.NiceTable table = getTable("CHANGE");

            foreach (DataRecord tableRecord in table.GetAllRecord().Values)
            {
                int nNewEquipIndex = (int)tableRecord["EQUIP_INDEX"];
                // The sign carries the action: a positive index equips, and a negative one
                // unequips. For example, -12 looks up config 12 and calls RemoveUseEquip(type,
                // 12).
                bool isEquip = (nNewEquipIndex > 0);

                DataRecord rec = DataCenter.mEquipConfig.GetRecord(Mathf.Abs(nNewEquipIndex));
                if (rec != null)
                {
                    int type = (int)rec["TYPE"];
                    // The display priority is taken from the equipment type, and every model-part
                    // change in this row uses it.
                    eEquipShowPriority priority = UICommon.GetEquipShowPriority(type);

                    /////////////////////////////////////
                    // 属性更新
                    {
                        // 替换原有装备
                        if (isEquip)
                        {
                            // When a different item of the same type is equipped, the old item's
                            // model part is cleared (index 0) before the new one is added.
                            int nOldEquipIndex = obj.GetEquipIndexByType(type);
                            if (nOldEquipIndex != 0)
                            {
                                DataRecord oldEquipRec = DataCenter.mEquipConfig.GetRecord(nOldEquipIndex);
                                if (oldEquipRec != null)
                                {
                                    int oldPart = (int)oldEquipRec["CHANGE_PART"];
                                    if (oldPart != 0)
                                    {
                                        obj.AddOrRemoveChangeModelPartData(oldPart, priority, 0);
                                        obj.StartChangeModelPart(oldPart);
                                    }
                                }
                                else
                                {
                                    Logic.EventCenter.LogError("Unknown equip>" + nNewEquipIndex);
                                }
                            }
                            obj.AddUseEquip(type, nNewEquipIndex);
                        }
                        else
                        {
                            obj.RemoveUseEquip(type, -nNewEquipIndex);
                        }

                        bool isTroopMember = CharacterGameData.Self.mRoleTroopData.IsTroopMember(obj.mDBID);

                        // A costar change on a troop member refreshes the member info in the main
                        // window.
                        if (isTroopMember && type == (int)ITEM_TYPE.ITEM_TYPE_COSTAR)
                        {
                            MainWindow mainWindow = UI.GetWindow("MainWindow") as MainWindow;
                            if (mainWindow != null && mainWindow.IsOpen())
                            {
                                mainWindow.SetMemeberInfo();
                            }
                        }

                        obj.ShowEquipEffect();
                    /////////////////////////////////////
                    // 外形变更
                        int nChangePart = (int)rec["CHANGE_PART"];
                        if (nChangePart != 0)
                        {
                            // Equipping applies the config's CHANGE_INDEX to the model part, and
                            // unequipping passes 0.
                            int newIndex = isEquip ? (int)rec["CHANGE_INDEX"] : 0;
                            obj.AddOrRemoveChangeModelPartData(nChangePart, priority, newIndex);
                            obj.StartChangeModelPart(nChangePart);
                        }
                    }
                }
                else
                {
                    Logic.EventCenter.LogError("Unknown equip>" + nNewEquipIndex);
                }
            }
        }   

        return true;
    }
}

//synax:SC_CharSelf
/* ID, ID, int , 角色对象ID

 NAME, 名称, string ,,,9 ,,,,
TYPE, 职业, int ,,,9 ,,,,
GENDER, 性别, int ,,,9 ,,,,
VIP_LEVEL, %VIP等级, int ,,,7,0,15,,

 */
// 人物包含自身的属性调整 只更新属性，显示应该下个同步更新来触发 
public class SC_CharSelf : CEvent
{
    public override bool _DoEvent()
    {

        int id = (int)mData["ID"];
        ActiveObject obj = ObjectManager.Self.GetObject(id) as ActiveObject;
        if (obj != null)
        {
            int fightPower;
            // The fight-power window opens before UpdateAttributeData, so the comparison is made
            // against the old stored value.
            if (obj == Character.Self && get("FIGHT_POWER", out fightPower) && fightPower != obj.mAttributeData.mFightPower)
            {
                UI.OpenWindow("FightingNumChangeWindow", fightPower);
            }
            // The attributes are updated first, then the role base data, and a level-up is raised
            // only if the stored level went up.
            obj.UpdateAttributeData(getData() as NiceData);
          
            int oldLevel = CharacterGameData.Self.mRoleBaseData.mLevel;
            CharacterGameData.Self.mRoleBaseData.UpdateRoleData(getData() as NiceData);
            if (oldLevel<CharacterGameData.Self.mRoleBaseData.mLevel)
            {
                CharacterGameData.Self.OnCharacterLevelUp();
            }

            int nPower = 0;
            if (get("POWER", out nPower))
            {
                long nFrushTime = (long)mData["POWER_FRUSH_TIME"];

                if (Character.Self != null && obj.GetID() == Character.Self.GetID())
                {
                    CharacterGameData.Self.mPhysicalPower.FrushByServer(nPower, nFrushTime);
                }
            }

            int vipLevel = 0;
            if (get("VIP_LEVEL", out vipLevel))
            {
                // The VIP level is written only for the local character and only when it differs.
                if (Character.Self != null && obj.GetID()==Character.Self.GetID() && Character.Self.mVipLevel != vipLevel)
                {
                    Character.Self.mVipLevel = vipLevel;
                    Character.Self.ShowVipLevel();
                }
            }

		    if(GameScene.Self != null)
            {
                GameScene.Self.UpdateUIOnCharPublicChanged();
            }
        }

        return true;
    }
};  // class SC_CharSelf

// 某个对象触发连携技
internal class SC_ApplySkillStiff : tArrayDataNetEvent
{
    /// <summary>
    /// One SC_SkillHitObjectJump event is created on first use and shared by every
    /// SC_ApplySkillStiff call.
    /// </summary>
    static Logic.tEvent sHitEvent = null;
    public override bool _DoEvent()
    {
        if (sHitEvent == null)
        {
            sHitEvent = this.GetEventCenter().StartEvent("SC_SkillHitObjectJump");
        }

        int i = 0;
        // Nested records are read from index 0 upward until a slot is not a tNiceData. Each record
        // is loaded into the shared event and run in turn.
        while (true)
        {
            tNiceData data = mData.getData(i++).mObj as tNiceData;
            if (data != null)
            {
                sHitEvent.setData(data);
                sHitEvent._DoEvent();
            }
            else
            {
                break;
            }
        }
        return true;
    }
};

/*
 ID, ID, int ,技能释放者ID
 X, X, int ,释放技能的世界坐标X
 Y, Y, int ,释放技能的世界坐标Y
 HIT_ID, HIT_ID, int ,技能被承受者ID 
 HIT_X, HIT_X, int ,技能目标的世界坐标X DOMAGE, DOMAGE, int ,伤害值
 V, V, int ,水印识别码
 DROP_X, DROP_X, int ,滞空落地点世界坐标X
 DROP_Y, DROP_Y, int ,滞空落地点世界坐标Y
 NAME, NAME, string ,技能名
 TYPE, TYPE, int ,技能所属类型
 WINDY_STIFF_TIME, WINDY_STIFF_TIME, int ,滞空后停滞时间
 DROP_SPEED, DROP_SPEED, float ,下降快慢控制
 DELAY_TIME, DELAY_TIME, int ,滞空滑行后再滞空停顿
 STIFF_TIME, STIFF_TIME, int ,受击定身时间
 HEIGHT, HEIGHT, int ,最大滞空高度
 */
// 技能击飞击晕滑翔
public class SC_SkillHitObjectJump : tArrayDataNetEvent
{
    public override bool _DoEvent()
    {
        int targetID = (int)mData["HIT_ID"];
        ActiveObject target = ObjectManager.Self.GetObject(targetID) as ActiveObject;
        int type = (int)mData["TYPE"];

        int v = (int)mData["V"];
        // A negative V or a missing target skips the hit and calls Dump instead.
        if (target != null && v >= 0)
        {
            float nowX = (float)mData["X"];
            float nowY = (float)mData["Y"];
            float h = (float)mData["HEIGHT"];
            float t = (float)mData["STIFF_TIME"];

            
            
            AI_HitFlyStiff hit = target.mCurrentAI as AI_HitFlyStiff;
            
            // An unfinished hit-fly that cannot be broken ignores the new hit. A breakable one is
            // stopped so the new hit can start.
            if (hit != null && !hit.GetFinished())
            {
                if (!hit.mbCanBreak)
                {
                    // 上次的击飞还不能破
                    return true;
                }
                else
                {
                    target.StopAI();
                }
            }
            
            // ge当硬直恶心特殊处理
            int beatmode = (int)mData["HIT_MODE"];
            string aiName = "AI_HitFlyStiff";
            // GE beat mode starts the AI named "AssaultWindMoveTool". If the started AI is not an
            // AI_HitFlyStiff, the event returns false.
            if (beatmode == (int)BEAT_MODE.GE)
            {
                aiName = "AssaultWindMoveTool";
            }

            AI_HitFlyStiff kHitFlyStiff = target.StartAI(aiName) as AI_HitFlyStiff;
            if (kHitFlyStiff == null)
            {
                return false;
            }

            kHitFlyStiff.mBeatMode = (BEAT_MODE)beatmode;
            // The local client is asked to send the fell-ground report only when FALLED_GROUND_OBJ
            // equals its own character's DBID.
            kHitFlyStiff.mbNeedSendFellGround = (int)mData["FALLED_GROUND_OBJ"] == Character.Self.mDBID;
            kHitFlyStiff.mbResetDropPos = false;
            kHitFlyStiff.mbCanBreak = true;  // 客户端自己判断这个滞空技能/硬直能不能被特别的打断 没服务器同步事业 !!!
            kHitFlyStiff.mHeight = h;
            kHitFlyStiff.mBeatTime = t;
            kHitFlyStiff.mStiffTime = (float)mData["WINDY_STIFF_TIME"];
            kHitFlyStiff.mDelayTime = (float)mData["DELAY_TIME"];
            kHitFlyStiff.mDropSpeed = (float)mData["DROP_SPEED"];
            kHitFlyStiff.mDropPosition.x = (float)mData["DROP_X"];
            kHitFlyStiff.mDropPosition.y = (float)mData["DROP_Y"];
            kHitFlyStiff.mDropPosition.z = 0;
            // Beat mode 2 marks the hit as dead, and mode 5 sets mbIsGeDangHit.
            kHitFlyStiff.mbDead = (2 == beatmode);
            kHitFlyStiff.mbIsGeDangHit = (5 == beatmode);

            // 正式起飞的地点
            target.SetPositionByServer(new Vector3(nowX, nowY, 0));

            // 左右偏移量
            kHitFlyStiff.mOffsetX = kHitFlyStiff.mDropPosition.x - nowX; 
            kHitFlyStiff.DoEvent();
            return true;
        }

		Dump();

		return true;
    }
};  // class SC_SkillHitObjectJump

// 通知某个对象已经死亡
internal class SC_NotifyDead : CEvent
{
    public override bool _DoEvent()
    {
        int id = (int)mData["ID"];
        BaseObject obj = ObjectManager.Self.GetObject(id);
        // An object already dead is left as it is. Otherwise its HP is changed by its own negative
        // value; for example, 40 HP gets ChangeHp(-40).
        if (obj != null && !obj.IsDead())
        {
            int nHp = obj.GetHp();
            obj.ChangeHp(-nHp);
        } 
        return true;
    }
};  // class SC_NotifyDead

//synax:SC_AppendBuffer
/*
ID, ID, int ,加入buffer 对象的ID
BUFF, BUFF, int ,新的buffer配置ID
INSTANCE_ID,INSTANCE_ID,uint8, buff加入到当前怪物的INSTANCE_ID
MASTER_ID, MASTER_ID, int ,buff主人的ID
OWNER_DBID, OWNER_DBID, int ,施法者DBID 为0表示没有施法者
SKILL_INDEX, SKILL_INDEX, int ,施放者对这个Buff了解
CAN_BE_REMOVED, CAN_BE_REMOVED, bool ,客户端是否可以移除
LEFT_TIME, LEFT_TIME, int ,剩余时间 如果还有
 */

/**
 * 加入一个附加buffer到某个对象 
 */
internal class SC_AppendBuffer : CEvent
{    
    public override bool _DoEvent()
    {
        // 使用NewBuffer模块
        GameBuffer.OnServerBuffNotify(this);
        return true;
    }
};  // class SC_AppendBuffer

//synax:SC_SelfOverlapBuffer
/*
ID, ID, int ,加入buffer 对象的ID
BUFF, BUFF, int ,新的buffer配置ID
INSTANCE_ID,INSTANCE_ID,uint8, buff加入到当前怪物的INSTANCE_ID
MASTER_ID, MASTER_ID, int ,buff主人的ID
OWNER_DBID, OWNER_DBID, int ,施法者DBID 为0表示没有施法者
SKILL_INDEX, SKILL_INDEX, int ,施放者对这个Buff了解
CAN_BE_REMOVED, CAN_BE_REMOVED, bool ,客户端是否可以移除
LEFT_TIME, LEFT_TIME, int ,剩余时间 如果还有
 */

internal class SC_SelfOverlapBuffer : Logic.CEvent
{
    public override bool _DoEvent()
    {
        // 使用NewBuffer模块
        GameBuffer.OnServerBuffNotify(this);
        return true;
    }
}

/**
 * 从某个对象移除buffer
 */
internal class SC_RemoveBuffer : CEvent
{
    public override bool _DoEvent()
    {
        int id = (int)mData["ID"];

        ActiveObject obj = ObjectManager.Self.GetObject(id) as ActiveObject;
        if (obj != null)
        {
            // INSTANCE_ID arrives as a byte and is widened to uint to compare with mInstanceId.
            uint instanceId = (byte)mData["INSTANCE_ID"];

            // Only the first buff with a matching instance ID is finished, and then finished
            // buffers are purged from the object.
            AffectBuffer buff = obj.mAffectList.Where(b => b.mInstanceId == instanceId).FirstOrDefault();
            if (buff != null)
            {                
                buff.Finish();
                obj.RemoveFinishedAffectedBuffer();
            }
        }
        return true;
    }

};  // class SC_RemoveBuffer

/*
RESULT, 处理结果 , int ,,,,,,,
*/
public class CS_RequestEnterStage : tNetEvent
{
    public override void _OnResp(tEvent respEvent)
    {
        ERROR_CODE theResult = (ERROR_CODE)(int)respEvent["RESULT"];

		if(theResult == ERROR_CODE.ERROR_NONE)
		{
            int mapId = (int)@get("SCENE_INDEX");
            int actID = (int)DataCenter.mSceneConfig.GetData(mapId, "ACT");

            eTroopType type = eTroopType.eStage;
            // The troop type follows the act ID of the scene config: 501 and above is guild, 101
            // to 500 is elite stage, and anything lower is a normal stage. For example, act 150
            // gives eEliteStage.
            if (actID >= 501)
            {
                type = eTroopType.eGuild;
            }
            else if (actID >= 101)
            {
                type = eTroopType.eEliteStage;
            }
            UICommon.ModifyTeam(mapId, type);

            // A failure while unlocking a chapter is only logged, so Finish still runs after it.
            try
            {
                if (!(bool)@get("IS_ACTIVE"))
                {
                    UI.RunActive("StageInfoWindow", "UnlockNewChapter", false);
                }
            }
            catch (Exception e)
            {
                EditorLOG.logError("CS_RequestEnterStage Error : " + e.Message);
            }

            Finish();
            return;
		}

		// Finish is called before the error message is shown, on this path as on the success path.
		Finish();
		
        // The error text is looked up by the result code. When the reply names a player, that name
        // is formatted into the text.
        string errMsg = (string)DataCenter.mStringList.GetData((int)theResult, "DESCRIBE");

        string playerName = (string)respEvent["PALYER_NAME"];
        if (!String.IsNullOrEmpty(playerName))
        {
            UI.ShowTopMessage(string.Format(errMsg,playerName));
        }
        else
        {
            UI.ShowTopMessage(errMsg);
        }

        UI.CloseWindow("LoadingWindow");
        
        // After the loading window closes, an open stage info window is left in place; otherwise a
        // closed main window is reopened.
        tWindow stageInfoWnd = UI.GetWindow("StageInfoWindow");
        if (stageInfoWnd != null && stageInfoWnd.IsOpen())
            return;

        MainWindow mainWnd = UI.GetWindow("MainWindow") as MainWindow;
		if (mainWnd != null && !mainWnd.IsOpen())
        {
            mainWnd.Open();
        }
    }
};  // class CS_RequestEnterStage       
