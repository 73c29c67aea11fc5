/*
 * Arena defense waiting scene built on the arena town scene. It opens the waiting UI and drives
 * five flame props named flame_1 to flame_5. InitUI hides all of them. ResetSceneFlame lights each
 * newly reached flame: it shows the light child at once, and OnLightFlame swaps to the fire child
 * one second later. mNowFlameCount records how many flames are lit, so repeated calls touch only
 * the new ones.
 */
using UnityEngine;

public class ArenaDefenseScene : ArenaTownScene
{
    private int mNowFlameCount = 0;

    public override void InitUI()
    {
        UI.CloseAllWindow();
        UI.OpenWindow("RoleInfoCommonWindow");
        UI.OpenWindow("ArenaDefenseWaitWindow");
        UI.OpenWindow("TownYaoganWindow");
        // Runs the configured client script as an event, if one is set.
        string clientScript = (string)mConfig["CLIENT_SCRIPT"];
        if (clientScript != string.Empty)
        {
            Logic.tEvent evt = Logic.EventCenter.Start(clientScript);
            if (evt != null)
                evt.DoEvent();
        }

        for (int i = 1; i <= 5; ++i )
        {
            GameObject flame = GameCommon.FindObject(mSceneObject, "flame_" + i);
            if (flame != null)
                flame.SetActive(false);
        }
    }

    /// <summary>
    /// The count only goes up. A count not above mNowFlameCount changes nothing, and this method
    /// never hides lit flames. Example: with 2 lit, ResetSceneFlame(4) handles flames 3 and 4.
    /// </summary>
    public void ResetSceneFlame(int flameCount)
    {
        if (mNowFlameCount >= flameCount)
            return;

        for (int i = mNowFlameCount + 1; i <= flameCount; ++i)
        {
            GameObject flame = GameCommon.FindObject(mSceneObject, "flame_" + i);
            if (flame != null)
            {
                flame.SetActive(true);

                GameObject flame_light = GameCommon.FindObject(flame, "flame_light");
                if (flame_light != null)
                    flame_light.SetActive(true);

                GameObject flame_fire = GameCommon.FindObject(flame, "flame_fire");
                if (flame_fire != null)
                    flame_fire.SetActive(false);
            }
            // This is scheduled even when the flame object is missing, in which case OnLightFlame
            // finds nothing and does nothing.
            Logic.EventCenter.WaitAction(this, "OnLightFlame", i, 1.0f);
        }
        mNowFlameCount = flameCount;
    }

    public void OnLightFlame(object flameIndex)
    {
        // The boxed argument is the int index that ResetSceneFlame passes through WaitAction.
        int index = (int)flameIndex;
        GameObject flame = GameCommon.FindObject(mSceneObject, "flame_" + index);
        if (flame != null)
        {
            GameObject flame_light = GameCommon.FindObject(flame, "flame_light");
            if (flame_light != null)
                flame_light.SetActive(false);

            GameObject flame_fire = GameCommon.FindObject(flame, "flame_fire");
            if (flame_fire != null)
                flame_fire.SetActive(true);
        }
    }
}
