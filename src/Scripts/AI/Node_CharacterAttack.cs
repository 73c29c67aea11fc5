/*
 * Guides the character into the next area of a stage. Run widens the camera and movement bounds
 * stored statically on Character to cover both the current area and this node's area, starts
 * update polling and shows the direction hint straight away. Update then checks the owner's
 * position each frame until it is inside this node's area. At that point it narrows the bounds to
 * that area, fires the boss alert, stage talk or alert and a guide notification, and finishes.
 * _OnFinish closes the hint window.
 */
using UnityEngine;

public class Node_CharacterAttack : Node_RoleAINode
{
};

public class Node_CharacterStartEnterArea : Node_CharacterAttack
{
    public Vector2 mAreaMin;
    public Vector2 mAreaMax;
    public eGoDirection mNextAreaDir;
    public int mStageTalk;

    public static void SetCameraRange(Vector2 min, Vector2 max)
    {
        CameraTrack camtrack = Camera.main.GetComponent<CameraTrack>();
        Vector3[] camLeftRightDown = NGUITools.GetWorldCorners(Camera.main);

        // NGUITools.GetWorldCorners gives bottom-left, top-left and top-right at indices 0, 1 and
        // 2, so these differences are the visible width and height. Insetting by half of each
        // keeps the view edges inside the area; for example, min.x 0 with a 20-unit-wide view
        // gives a camera min.x of 10.
        camtrack.min.x = min.x + (camLeftRightDown[2].x - camLeftRightDown[1].x) * 0.5f;
        camtrack.min.y = min.y + (camLeftRightDown[1].y - camLeftRightDown[0].y) * 0.5f;

        camtrack.max.x = max.x - (camLeftRightDown[2].x - camLeftRightDown[1].x) * 0.5f;
        camtrack.max.y = max.y - (camLeftRightDown[1].y - camLeftRightDown[0].y) * 0.5f;

        // The raw bounds are also kept on Character and locked, and Run reads them back as the
        // current area.
        Character.mAreaMin = min;
        Character.mAreaMax = max;
        Character.mbLockAreaRange = true;
    }

    public override void Run()
    {
        // With eDummy there is no next area, so the bounds are left as they are.
        if (mNextAreaDir != eGoDirection.eDummy)
        {
            Vector2 min = Character.mAreaMin;
            Vector2 max = Character.mAreaMax;

            // This takes the union of the current and next areas: current (0,0)-(20,10) and next
            // (15,0)-(40,10) give (0,0)-(40,10), so the player can walk across.
            if (mAreaMin.x < min.x)
                min.x = mAreaMin.x;
            if (mAreaMin.y < min.y)
                min.y = mAreaMin.y;
            if (mAreaMax.x > max.x)
                max.x = mAreaMax.x;
            if (mAreaMax.y > max.y)
                max.y = mAreaMax.y;

            SetCameraRange(min, max);
        }

        // StartUpdate begins the Update polling, and the direct _OnTimeOver call opens the hint
        // without waiting.
        StartUpdate();
        _OnTimeOver();
    }

    public override void Next()
    {
    }

    public override bool Update(float secondTime)
    {
        Vector3 pos = GetOwner().GetPosition();

        // The comparisons are strict, so a position exactly on the area's edge does not count as
        // inside.
        if (pos.x > mAreaMin.x && pos.x < mAreaMax.x && pos.y > mAreaMin.y && pos.y < mAreaMax.y)
        {
            SetCameraRange(mAreaMin, mAreaMax);

            Character character = GetOwner() as Character;
            if (character != null && character.mShouldBeAlert)
            {
                character.mShouldBeAlert = false;
                character.ShowBossAlert();
            }

            // The sign selects the action: a positive value is a talk id, a negative value is an
            // alert id with the sign removed (-3 gives alert 3), and zero does nothing.
            if (mStageTalk > 0)
            {
                UI.StartStageTalk(mStageTalk, null);
            }
            else if (mStageTalk < 0)
            {
                UI.StartStageAlert(-mStageTalk);
            }

            if (BattleGuide.NeedGuideNotify)
            {
                var notifyEntry = BattleGuide.PrepairBattleEventEntry();
                notifyEntry.mEventType = ClientLocalMessages.LocalEventType.ENTER_NEW_AREA;
                notifyEntry.mEventParam.set("AREA_ID", Character.Self.mAreaID);
                BattleGuide.NotifyBattleEvent(notifyEntry);
            }

            // Returning false stops the polling after Finish; returning true keeps checking on the
            // next frame.
            Finish();
            return false;
        }

        return true;
    }

    public override void _OnTimeOver()
    {
        GoDirWindow wnd = UI.GetWindow("GoDirWindow") as GoDirWindow;
        if (wnd != null)
        {
            wnd.mGoDir = mNextAreaDir;
            wnd.Open();
        }

        // Each call reopens the hint with the target direction and then starts a 3-second wait.
        WaitTime(3.0f);
    }

    public override bool _OnFinish()
    {
        UI.CloseWindow("GoDirWindow", true);
        return true;
    }
};
