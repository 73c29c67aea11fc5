/*
 * Two-dimensional joystick for town walking. Drags accumulate into an offset whose normalized x
 * and y become the static direction. Update walks the character each frame while pressed, and
 * NeedMove reports what UpdateTownMove returns.
 */
using UnityEngine;

/// <summary>
/// 主城摇杆: 按住并拖动时主角朝拖动方向行走
/// </summary>
public class UIYaoGanButton : MonoBehaviour
{
    static protected bool msbPressed = false;
    static protected Vector3 msMoveDir = Vector3.zero;

    private Vector2 mDragOffset = Vector2.zero;

    void OnPress(bool isPressed)
    {
        msbPressed = isPressed && enabled;
        mDragOffset = Vector2.zero;
        msMoveDir = Vector3.zero;
    }

    void OnDrag(Vector2 delta)
    {
        if (!msbPressed)
        {
            return;
        }
        mDragOffset += delta;
        // Normalizing removes drag length from speed: an offset of (30, 40) gives (0.6, 0.8, 0),
        // and a zero offset stays zero.
        msMoveDir = new Vector3(mDragOffset.x, mDragOffset.y, 0).normalized;
    }

    void OnDisable()
    {
        msbPressed = false;
        msMoveDir = Vector3.zero;
    }

    void Update()
    {
        if (msbPressed && msMoveDir != Vector3.zero && Character.Self != null)
        {
            // A copy is passed, so UpdateTownMove cannot change the stored direction.
            Vector3 dir = msMoveDir;
            Character.Self.UpdateTownMove(ref dir, false);
        }
    }

    // 摇杆还按着时继续行走, 返回是否继续
    static public bool NeedMove()
    {
        if (!msbPressed || msMoveDir == Vector3.zero || Character.Self == null)
        {
            return false;
        }
        Vector3 dir = msMoveDir;
        return Character.Self.UpdateTownMove(ref dir, true);
    }
}
