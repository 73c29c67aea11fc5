/*
 * Drives movement while held: press and drag events set mbPressed, Update pushes mMoveDir to the
 * player character whenever its move state differs, and release stops movement. While the player
 * follows a troop all presses and releases are ignored, so a held move is not stopped by
 * releasing.
 */
using UnityEngine;

public class MoveButton : UIButton
{
    bool mbPressed = false;

    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren = false;

    //按钮方向
    public ActionState mMoveDir = ActionState.eMoveRight;


    void OnPress(bool isPressed)
    {
		if (CharacterGameData.Self.mRoleTroopData.HaveTroop () && CharacterGameData.Self.mRoleTroopData.mbIsFollowing) {
			return;
		}
        mbPressed = isPressed;

        // A disabled button counts as released, so pressing it still stops movement.
        if (enabled == false)
        {
            mbPressed = false;
        }

        if (!mbPressed)
        {
            Character.Self.mMoveState = ActionState.eMoveStop;
            Character.Self.ChangeAction(ActionState.eMoveStop);
        }
    }


    void Update()
    {
        //移动的判断放到碰撞中针对摇杆控制
        if (mbPressed && Character.Self.mMoveState != mMoveDir)
        {
            Character.Self.mMoveState = mMoveDir;
            Character.Self.ChangeAction(mMoveDir);
        }
    }

    /// <summary>
    /// Dragging back onto the button resumes movement; dragging off only clears the flag and leaves
    /// the move state for the next OnPress release.
    /// </summary>
    protected override void OnDragOver()
    {
        if (enabled)
            mbPressed = true;
    }

    protected override void OnDragOut()
    {
        if (enabled)
            mbPressed = false;
    }


    void SetScale(float fScale)
    {
        UISprite spr = transform.GetComponentInChildren<UISprite>();
        // Scale 1 tints the child sprite white, any other scale red; throws if no child UISprite
        // exists.
        spr.color = fScale == 1 ? Color.white : Color.red;
        gameObject.transform.localScale = fScale * Vector3.one;
    }


}
