/*
 * Handles the server notice that a daily mission finished: marks the mission at CONFIG_INDEX
 * complete and, if the main window is open, shows its new-mission icon.
 */
using UnityEngine;
using Logic;

public class SC_DailyMissionCompleted : CEvent
{
    public override bool _DoEvent()
    {
        var index = (int)get("CONFIG_INDEX");

        CharacterGameData.Self.mDailyMission.DailyMissionComplete(index);
        
        var winMain = UI.GetWindow("MainWindow") as MainWindow;
        if (winMain != null && winMain.IsOpen())
        {
            winMain.DailyMissionsNewIcon();
        }
        return true;
    }
}
