/*
 * Turns a horizontal drag into a "Drag" call on StageInfoWindow: drag start records the touch x,
 * and release sends whether the finger moved right.
 */
using UnityEngine;
using Logic;

public class StageDrag : MonoBehaviour 
{
    bool                mbStartDrag = false;         // 控制不是点击操作触发的拖拽事件
    float               mStartDragPosX = 0;          // 拖拽事件开始时, 手的位置

    void OnDragStart()
    {
        if ( enabled )
        {
            mbStartDrag = true;
            mStartDragPosX = UICamera.currentTouch.pos.x;
        }
    }

    void OnPress(bool press)
    {
        if ( enabled )
        {
            if (!press)
            {
                // Only a release after a drag start counts, so a plain tap does nothing.
                if (mbStartDrag)
                {
                    mbStartDrag = false;
                    float pos = UICamera.currentTouch.pos.x - mStartDragPosX;
                    // Example: start at 100 and release at 180 gives 80, which is sent as true;
                    // release at 130 gives 30, which is ignored.
                    if (Mathf.Abs(pos) > 50)
                    { 
                        UI.RunActive("StageInfoWindow","Drag", pos > 0);
                    }
                }
            }
        }
    }
}
