/*
 * A comparison variant of TipsWindow that works together with the window registered as TipsWindow.
 * It replaces the base button setup by storing actions in each button's data. The gain-way button
 * hides this window's weapon extras, its background and the other tips window, and a close
 * callback brings that window back. The weapon-type button shows the extras, moves the center
 * panel and hides the other window. Closing this window also closes GainWayWindow and destroys
 * both tips windows.
 */
using System;
using UnityEngine;

public class TipsComparWindow : TipsWindow
{
    public TipsComparWindow()
    {
    }

    public override void Init()
    {
    }

    public override void OnClose()
    {
        GainWayWindow item = UI.GetWindow("GainWayWindow") as GainWayWindow;
        if (item != null && item.IsOpen())
        {
            item.Close();
        }
        this.ReleaseData();
        // Both this window and the TipsWindow instance are destroyed, not only hidden.
        this.Destroy();
        TipsWindow window = UI.GetWindow("TipsWindow") as TipsWindow;
        if (window != null)
        {
            window.Destroy();
        }
    }

    public override void ShowComparEquipInfo(object param)
    {
        // This override only hides the dark background.
        string[] strArrays = new string[] { "black_background" };
        this.SetVisible(false, strArrays);
    }

    protected override void SetGainWayButtonAcions(GameObject buttonObj)
    {
        NiceData mData = buttonObj.GetComponent<UIButtonEvent>().mData;
        {
            // Looked up once when the button is set up and captured by both actions below, so both
            // act on this same instance.
            TipsWindow window = UI.GetWindow("TipsWindow") as TipsWindow;
            System.Action value = () =>
            {
                GainWayWindow window1 = UI.GetWindow("GainWayWindow") as GainWayWindow;
                // The GainWayWindow result decides what follows. False closes this window and
                // RoleEquipWindow; true sets EQUIP_TYPE to 1 and reopens RoleEquipWindow.
                window1.mCallBack = (bool lhs) =>
                {
                    tWindow equipWindow = UI.GetWindow("RoleEquipWindow");
                    if (!lhs)
                    {
                        this.Close();
                        equipWindow.Close();
                    }
                    else
                    {
                        equipWindow.set("EQUIP_TYPE", 1);
                        equipWindow.Open(true);
                    }
                };
                this.VisibleWeaponExtra(false);
                this.SetVisible("black_background", false);
                if (window != null)
                {
                    window.mGameObjUI.SetActiveBetter(false);
                }
            };
            // Stored as CLOSE_CALL_BACK so the other tips window becomes visible again when that
            // callback runs.
            System.Action value1 = () =>
            {
                if (window != null)
                {
                    window.mGameObjUI.SetActiveBetter(true);
                }
            };
            mData.set("ACTION", value);
            mData.set("CLOSE_CALL_BACK", value1);
        }
    }

    protected override void SetWeaponTypeButtonData(GameObject buttonObj)
    {
        NiceData mData = buttonObj.GetComponent<UIButtonEvent>().mData;
        System.Action value = () =>
        {
            this.VisibleWeaponExtra(true);
            GameObject sub = this.GetSub("center_background");
            if (sub != null)
            {
                Vector3 localPosition = sub.transform.localPosition;
                // Only x changes, to -170; y and z keep their current values.
                sub.transform.localPosition = new Vector3(-170f, localPosition.y, localPosition.z);
            }
            string[] strArrays = new string[] { "black_background" };
            this.SetVisible(true, strArrays);
            TipsWindow window = UI.GetWindow("TipsWindow") as TipsWindow;
            if (window != null && window.IsOpen())
            {
                window.mGameObjUI.SetActiveBetter(false);
            }
            // An open GainWayWindow is closed whenever the weapon-type view is shown.
            GainWayWindow item = UI.GetWindow("GainWayWindow") as GainWayWindow;
            if (item != null && item.IsOpen())
            {
                item.Close();
            }
        };
        mData.set("ACTION", value);
    }
}
