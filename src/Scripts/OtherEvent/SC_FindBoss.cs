/*
 * Handles a boss notice that carries a boss id and a bounding box. If the player's position lies
 * outside the box, the boss id is stored on the player for a later alert. Otherwise the battle
 * window shows the alert at once.
 */
using Logic;
using UnityEngine;

public class SC_FindBoss : CEvent
{
    public override bool _DoEvent()
    {
        int bossId = get("BOSS_ID");
        int clientMinX = get("MIN_X");
        int clientMinY = get("MIN_Y");
        int clientMaxX = get("MAX_X");
        int clientMaxY = get("MAX_Y");

        // Boss在屏幕外告警
        Vector3 worldCharPos = Character.Self.GetPosition();

        if (worldCharPos.x > clientMaxX || worldCharPos.x < clientMinX ||
            worldCharPos.y > clientMaxY || worldCharPos.y < clientMinY)
        {
            Character.Self.mShouldBeAlert = true;
            Character.Self.mCurBossID = bossId;
        }
        else
        {
            UI.RunActive("BattleWindow", "ShowBossAlert", bossId);
        }

        return true;
    }
};
