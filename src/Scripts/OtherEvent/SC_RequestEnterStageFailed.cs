/*
 * Handles a refused stage entry by closing the loading window if it is open and showing the
 * server's error code as a top message.
 */
using Logic;
using UnityEngine;

public class SC_RequestEnterStageFailed : CEvent
{
    public override bool _DoEvent()
    {
        int sceneIndex = get("SCENE_INDEX");
        // 关闭播放完成的提示框 一些合并到一起的消息需要逐一处理才行
        LoadingWindow loading = UI.GetWindow("LoadingWindow") as LoadingWindow;
        bool bIsLoadingShow = false;
        if (loading != null)
        {
            bIsLoadingShow = loading.IsOpen();
        }
        if (bIsLoadingShow)
        {
            loading.Close();
        }

        ERROR_CODE res = (ERROR_CODE)(int)get("RESULT");
        UI.ShowTopMessage(res);

        return true;
    }
};
