/*
 * Marks where the main camera should be placed. On start it moves the camera's parent there,
 * removes itself and closes the loading window.
 */
using UnityEngine;
using DataTable;
using GameDefine;

public class MainCameraPoint : MonoBehaviour
{
    int mLineCount = 20;
    float mLineHeight = 0.05f;

    void Start()
    {
        GameObject cameraObj = Camera.main.gameObject;
        // Camera.main must exist and have a parent; moving the parent keeps the camera's local
        // offset.
        GameObject cameraParentObj = cameraObj.transform.parent.gameObject;
        cameraParentObj.transform.position = this.transform.position;

        Destroy(this.gameObject); // 这类点只用来标记点位置 不用了 可以移除了
        UI.CloseWindow("LoadingSceneWindow");
    }
}
