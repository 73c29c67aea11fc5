/*
 * Applies server notices to the running scene and its windows: a forced logout message, a world
 * boss death, team-driven window opening and closing, stage buff start and end, and charge skill
 * hits. Each handler first checks what it needs, such as the scene type, window, object or skill
 * state, and stops early when something is missing. Stage buffs are queued while the battle window
 * is closed and shown at once when it is open.
 */
using DataTable;
using Logic;
using UnityEngine;

/// <summary>
/// 注销账号
/// </summary>
public class SC_Disconnect : Logic.CEvent
{
    public override bool _DoEvent()
    {
        UI.ShowTopMessage(GameCommon.Translate("你的帐号在其他设备上登录，你已被迫下线"));
        return true;
    }
}
/// <summary>
/// 世界Boss 死亡通知客户端
/// </summary>
public class SC_WorldBossDie : Logic.CEvent
{
    public override bool _DoEvent()
    {
        WorldBossScene scene = GameScene.Self as WorldBossScene;
        
        // Outside a world boss scene the notice is rejected with false instead of being ignored.
        if (scene == null)
        {
            return false;
        }

        // Because of the break, only the first WorldBoss found is killed. Its HP is set to zero
        // before Die is called.
        foreach (BaseObject obj in ObjectManager.Self.mObjectMap.Values)
        {
            if (obj is WorldBoss)
            {
                obj.SetHp(0);
                obj.Die();

                LuaWindow window = UI.GetWindow("WorldBossNpcWindow") as LuaWindow;
                if (window == null)
                {
                    LOG.logError("error : can not find lua window 'WorldBossNpcWindow'");
                }
                else if (window.IsOpen())
                {
                    // The script window is told about the death only while it is open; a missing
                    // window is logged instead.
                    window.RunLuaFun("BossDead");
                }


                break;
            }
        }

        return true;
    }
}

public class SC_NotifyWinOperate : CEvent
{
    public override bool _DoEvent()
    {
        string win_name = (string)this["WIN_NAME"];
        bool bOpen = (bool)this["IS_OPEN"];
        bool bInBattle = (bool)this["INBATTLE"];
        TeamWindow tw = UI.GetWindow(win_name) as TeamWindow;
        if (tw != null)
        {
            // The window is marked as team operated and not led by this player even when no open
            // or close follows.
            tw.mIsOperateByTeam = true;
            tw.mIsLeader = false;


            // Open and close fire only when the requested state differs from the current one, so a
            // repeated notice changes nothing further.
            if (bOpen && !tw.IsOpen())
            {
                tw.Open(null);
            }
            else if(!bOpen && tw.IsOpen())
            {
                tw.Close();
            }
        }
        
        return true;
    }
}

public class SC_StageBuffStart : Logic.CEvent
{
    public override bool _DoEvent()
    {
        int stage_id = (int)this["STAGE_ID"];

        StageScene scene = GameScene.Self as StageScene;
        // Buffs for any stage other than the current stage scene's config id are ignored.
        if (scene != null && scene.mConfigID == stage_id)
        {
            int config_id = (int)this["CONFIG_ID"];
            DataRecord record = DataCenter.mStageBuffConfig.GetRecord(config_id);
            if (record != null)
            {
                int info_id = (int)this["INSTANCE_ID"];
                BattleWindow window = UI.GetWindow("BattleWindow") as BattleWindow;
                if (window != null)
                {
                    string des = (string)record["SHOW_HINT"];
                    float param = (float)this["VIEW_VALUE"];
                    // SHOW_HINT is a format string whose {0} receives VIEW_VALUE.
                    des = string.Format(des, param);
                    string atlas = (string)record["ATLAS"];
                    string icon = (string)record["ICON"];
                    // An entry is kept when it has a description, or when both icon and atlas are
                    // set. An icon without its atlas does not count on its own.
                    if (!string.IsNullOrEmpty(des)
                        || !(string.IsNullOrEmpty(icon) || string.IsNullOrEmpty(atlas)))
                    {
                        // While the battle window is open the entry is shown and described at
                        // once. Otherwise it is queued in mStageBuffInfosToAdd.
                        if (window.IsOpen())
                        {
                            window.mScenarioUI.mStageBuffInfos.Add(
                                new StageBuffShowInfo
                                {
                                    InfoId = info_id,
                                    BuffDescription = des,
                                    BuffIconAtlas = atlas,
                                    BuffIconName = icon
                                });

                            window.mScenarioUI.ShowStageBuffs();
                            window.AddBufferDes(des);
                        }
                       
                        else
                        {
                            window.mScenarioUI.mStageBuffInfosToAdd.Add(
                                new StageBuffShowInfo
                                {
                                    InfoId = info_id,
                                    BuffDescription = des,
                                    BuffIconAtlas = atlas,
                                    BuffIconName = icon
                                });
                        }
                    }
                }
            }
        }

        return base._DoEvent();
    }
}

public class SC_StageBuffFinish : Logic.CEvent
{
    public override bool _DoEvent()
    {
        int stage_id = (int)this["STAGE_ID"];

        BattleWindow window = UI.GetWindow("BattleWindow") as BattleWindow;
        if (window != null)
        {
            int info_id = (int)this["INSTANCE_ID"];
            // The entry is removed by instance id whether or not the window is open, but only an
            // open window redraws the buff list.
            window.mScenarioUI.RemoveStageBuffInfo(info_id);
            if (window.IsOpen())
                window.mScenarioUI.ShowStageBuffs();

        }

        return base._DoEvent();
    }
}

public class SC_NotifyChargeHit : Logic.CEvent
{
    public override bool _DoEvent()
    {
        // 当一个charge攻击击中目标 通知各个客户端 , 只放在->HIT_LIST<- 制作游戏直接的联系
        DataBuffer databuffer = (DataBuffer)getData("HIT_LIST");
        if (databuffer == null)
            return true;

        int id = (int)this["ID"];

        // find object by id 
        ActiveObject activeObj = ObjectManager.Self.GetObject(id) as ActiveObject;
        if (null == activeObj)
            return true;

        ulong skill = (ulong)this["SKILL"];
        CombinationSkill combSkill = activeObj.mCurrentAI as CombinationSkill;
        if (combSkill == null)
            return true;

        // Hits are applied only to the combination skill run whose mIndexID matches SKILL, and
        // only while it has not finished applying.
        if (combSkill.mbApplyFinish || combSkill.mIndexID != skill)
            return true;

        int skillPart = (int)this["SKILL_PART"];
        // SKILL_PART is bounds-checked before indexing the part list, and that part must be a
        // ChargePart.
        if (skillPart < 0 || skillPart >= combSkill.mPartList.Length)
            return true;

        ChargePart chargePart = combSkill.mPartList[skillPart] as ChargePart;
        if (chargePart == null)
            return true;

        // HIT_LIST layout: a float time, an int count, then count pairs of an int object id and a
        // ulong hit id.
        databuffer.seek(0);
        float time;
        if(!databuffer.read(out time))
            return true;
        int count = 0;
        if (!databuffer.read(out count))
            return true;

        for (int index = 0; index < count; ++index)
        {
            int objid = 0;
            ulong hitID = 0;
            // A short buffer ends the loop early and keeps the hits read so far.
            if(!databuffer.read(out objid) || !databuffer.read(out hitID))
                break;
            BaseObject obj = ObjectManager.Self.GetObject(objid);
            // Ids of objects not found are skipped. For each known object, its hit id is recorded
            // under its object id and the object is added to the hit list.
            if (null != obj)
            {
                chargePart.mIDList[objid] = hitID;
                chargePart.mHitObjectList.Add(obj);
            }
        }

        return true;
    }
}
