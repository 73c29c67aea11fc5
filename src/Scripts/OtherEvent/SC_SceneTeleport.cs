/*
 * Switches the client to another scene on server order. Matching stops, following ends and all
 * windows close; the loading window is reshown if it was open. The scene then changes and loads
 * its data from this event. The response carries RESULT 1 and the player's position on success, or
 * 0 if the change fails.
 */
using Logic;
using UnityEngine;

// 转地图

public class SC_SceneTeleport : tClientEvent
{
    public override void SetRespData(ref Logic.tEvent evt)
    {

    }

    public override bool _DoEvent()
    {
        if (CharacterGameData.Self.mRoleTroopData.IsMatching())
            CharacterGameData.Self.mRoleTroopData.StopMatch(true);

        // 跟随者跟着一起进场景
        if (CharacterGameData.Self.mRoleTroopData.mbIsFollowing)
        {
            Character.Self.FollowEnd();
        }

        // 关闭播放完成的提示框 一些合并到一起的消息需要逐一处理才行
        LoadingWindow loading = UI.GetWindow("LoadingWindow") as LoadingWindow;
        // Open state is read before CloseAllWindow, so an open loading window can be reshown
        // instead of reopened.
        bool bIsLoadingShow = false;
        if (loading != null)
        {
            bIsLoadingShow = loading.IsOpen();
        }
        UI.CloseAllWindow();

        int sceneIndex = get("SCENE_INDEX");
        if (bIsLoadingShow)
        {
            loading.mGameObjUI.SetActive(true);
        }
        else
        {
            UI.OpenWindow("LoadingWindow", sceneIndex);
        }

        UI.RunActive("LoadingWindow", "ServerReady", true);

        get("TEAM_MODE", out CharacterGameData.Self.mIsTeamMode);

        if (GameScene.ChangeScene(sceneIndex))
        {
            GameScene.Self.mSceneID = get("SCENE_ID");
            GameScene.Self.InitData(getData());

            // Auto-battle follows the server flag only in stage scenes; elsewhere it is switched
            // off.
            if (GameScene.Self is StageScene)
                Character.msNowAutoBattle = get("IS_AUTOATTACK");
            else
                Character.msNowAutoBattle = false;


            this.GetRespEvent().set("RESULT", 1);

            if (Character.Self != null)
            {
                this.GetRespEvent().set("X", Character.Self.GetPosition().x);
                this.GetRespEvent().set("Y", Character.Self.GetPosition().y);
            }

        }
        else
        {
            // 1 成功
            this.GetRespEvent().set("RESULT", 0);
        }
        Finish();
        return true;
    }
};
