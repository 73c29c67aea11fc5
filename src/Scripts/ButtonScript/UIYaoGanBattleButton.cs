/*
 * Horizontal-only joystick for battle. Press state and direction are static, so NeedMove reads
 * them without an instance. A press restarts from zero offset, drags accumulate, and the direction
 * is only the sign of the accumulated x. Update moves the character each frame while pressed;
 * release, disabling, or auto battle at press time stops it.
 */
using UnityEngine;

/// <summary>
/// 战斗摇杆: 按住并左右拖动时主角向该方向移动
/// </summary>
public class UIYaoGanBattleButton : MonoBehaviour
{
    static protected bool msbPressed = false;
    static protected Vector3 msMoveDir = Vector3.zero;

    private Vector2 mDragOffset = Vector2.zero;

    void OnPress(bool isPressed)
    {
        msbPressed = isPressed && enabled && !Character.msNowAutoBattle;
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
        // A total x under 0.01 in size means no move. An accumulated -35 gives (-1, 0, 0).
        msMoveDir = Mathf.Abs(mDragOffset.x) < 0.01f ? Vector3.zero : new Vector3(Mathf.Sign(mDragOffset.x), 0, 0);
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
            Character.Self.UpdateMoveInBattle(ref msMoveDir, false);
        }
    }

    // 摇杆还按着时继续移动, 返回是否继续
    static public bool NeedMove()
    {
        if (!msbPressed || msMoveDir == Vector3.zero || Character.Self == null)
        {
            return false;
        }
        Vector3 dir = msMoveDir;
        // A copy is passed, so the stored direction is unchanged.
        Character.Self.UpdateMoveInBattle(ref dir, true);
        return true;
    }
}
