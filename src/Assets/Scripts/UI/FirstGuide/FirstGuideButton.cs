/*
 * Relays pointer input received by this object to a separate target object, so a guide layer can
 * pass presses through to the control beneath it. OnPress, OnDrag and OnClick each convert the
 * mouse position to world space, and they forward the event with UICamera.Notify only when that
 * point lies inside the target's Collider2D bounds. Presses also drive the target's UIButtonScale
 * feedback and the FirstGuideWindow. mbPressed keeps the press state between calls, so a release
 * outside the target can still end the forwarded press through StopGuiding.
 */
using UnityEngine;

public class FirstGuideButton : MonoBehaviour {

    [HideInInspector]
    public GameObject mTargetObj;

    /// <summary>
    /// True while a press that began inside the target's bounds has not been released yet; it lets
    /// a release that lands outside the bounds still undo that press.
    /// </summary>
    private bool mbPressed = false;// 是否曾出发过点击事件 为跨界面引导使用 

    /// <summary>
    /// Forces the released state everywhere a press was forwarded: the target's OnPress handler,
    /// its UIButtonScale feedback and the FirstGuideWindow. When mTargetObj is null the target is
    /// skipped, but the window is still notified.
    /// </summary>
    public void StopGuiding()
    {
        if (mTargetObj != null)
        {
            UICamera.Notify(mTargetObj, "OnPress", false);

            UIButtonScale script = mTargetObj.GetComponent<UIButtonScale>();
            if (script != null)
            {
                script.OnPressFeedBack(false);
            }
        }
        UI.RunActive("FirstGuideWindow", "OnPress", false);
    }

    void OnPress(bool isPressed)
    {
        if (mTargetObj != null)
        {
            Vector3 v3 = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
            // Set to zero so only x and y count in the bounds test below.
            v3.z = 0;
            Collider2D col = mTargetObj.GetComponent<Collider2D>();
            if (col != null)
            {
                if (col.bounds.Contains(v3))
                {//打开的界面和引导的界面相同用这种方法弹起
                    mbPressed = isPressed;
                    UICamera.Notify(mTargetObj, "OnPress", isPressed);

                    UIButtonScale script = mTargetObj.GetComponent<UIButtonScale>();
                    if (script != null)
                    {
                        script.OnPressFeedBack(isPressed);
                    }
                    UI.RunActive("FirstGuideWindow", "OnPress", isPressed);
                }
                else if (!isPressed && mbPressed)
                {//打开的界面和引导的界面不同用这种方法弹起
                    // This branch handles a release outside the bounds after an earlier press
                    // inside. It clears the flag and releases the target, which would otherwise
                    // stay in the pressed state it was sent. A press-down outside the bounds, or a
                    // release with no earlier press, falls through and does nothing.
                    mbPressed = isPressed;
                    StopGuiding();
                }
            }
        }
    }

    void OnDrag()
    {
        if (mTargetObj != null)
        {
            Vector3 v3 = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
            v3.z = 0;
            Collider2D col = mTargetObj.GetComponent<Collider2D>();
            if (col != null)
            {
                if (col.bounds.Contains(v3))
                {
                    UICamera.Notify(mTargetObj, "OnDrag", null);
                }
            }
        }
    }

    void OnClick()
    {
        if (mTargetObj != null)
        {
            Vector3 v3 = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
            v3.z = 0;
            Collider2D col = mTargetObj.GetComponent<Collider2D>();
            if (col != null)
            {
                if (col.bounds.Contains(v3))
                {
                    UICamera.Notify(mTargetObj, "OnClick", null);
                }
            }
        }
    }
}
