/*
 * Adds or removes another player in the current scene on server notice. Entering creates and
 * starts a role object at the sent position. Leaving ends its followers or following, stops its AI
 * and destroys it.
 */
using Logic;
using UnityEngine;

public class SC_NotifyPlayerEnterScene : CEvent
{
    public override bool _DoEvent()
    {
        RoleObject obj = ObjectManager.Self.CreateObject(OBJECT_TYPE.eROLE, get("ID")) as RoleObject;
        obj.Init(get("CONFIG_INDEX"), 1);
        obj.SetPosition(new Vector3((float)get("X"), (float)get("Y"), 0));
        obj.SetHp(9999);
        obj.Start();
        return true;
    }
}

public class SC_NotifyPlayerLeaveScene : CEvent
{
    public override bool _DoEvent()
    {
        int i_id = get("ID");
        int sceneIndex = get("SCENE_INDEX");
        // Leave notices for a scene other than the loaded one are ignored but still count as
        // handled.
        if (sceneIndex != GameScene.Self.GetSceneIndex())
            return true;

        ActiveObject obj = ObjectManager.Self.GetObject(i_id) as ActiveObject;
        if (obj != null)
        {
            bool hasTeam = obj.mFollowerObjList != null && obj.mFollowerObjList.Count != 0;
            // 主角会卡死在门口这个问题
            if (hasTeam)
                obj.AllFollowerEnd();
            else
                obj.FollowEnd();
            obj.StopAI();
            obj.Destroy();
        }
        return true;
    }
};
