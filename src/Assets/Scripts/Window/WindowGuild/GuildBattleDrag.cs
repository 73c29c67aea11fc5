/*
 * Turns horizontal touch drags into per-event x deltas and passes each nonzero delta to
 * mWindow.Drag.
 */
using UnityEngine;

public class GuildBattleDrag : MonoBehaviour
{
    private float mStartDragPosX = 0f;

    public GuildBattleWindow mWindow;

    void OnDragStart()
    {
        if (enabled)
        {
            mStartDragPosX = UICamera.currentTouch.pos.x;
        }
    }

    void OnDrag()
    {
        Move();
    }

    void Move()
    {
        float move = UICamera.currentTouch.pos.x - mStartDragPosX;
        // Resetting the start to the current x makes each call report only the movement since the
        // last one.
        mStartDragPosX = UICamera.currentTouch.pos.x;
        if (move != 0f && mWindow != null)
        {
            mWindow.Drag(move);
        }
    }
}
