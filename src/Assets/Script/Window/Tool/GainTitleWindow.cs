/*
 * Shows a popup announcing a newly gained player title. ShowPopup reuses the window if it is
 * already open and otherwise opens it, then plays its popup animation. Open plays a sound whose id
 * comes from global config and, when given an int, fills the icon and description from the
 * matching player title record.
 */
using UnityEngine;

public class GainTitleWindow : tWindow
{
	public static tWindow ShowPopup(int titleIndex)
	{
        tWindow win = UI.GetWindow("GainTitleWindow");
        if (win == null)
        {
            win = UI.OpenWindow("GainTitleWindow", titleIndex);
        }
        else
        {
            win.Open(titleIndex);
        }

        // A window may still not be obtained here; return null before touching its UI object.
        if(win ==null)
            return null;
        
        win.mGameObjUI.GetComponent<PopupWinAnim>().Show();

        return win;
	}

    void PlaySound()
    {       
        int iSoundID = (int)DataCenter.mGlobalConfig.GetData("GetNewTitle", "VALUE");        
        Sound.PlayAudioInMainCamera(iSoundID, "_GetNewTitle", 0.0f, true);
    }

    public override void Open(object param)
    {
        base.Open(param);
        PlaySound();

        // Only an int parameter fills the icon and text; the sound above plays whatever the
        // parameter is.
        if (param.GetType() == typeof(int))
        {
            int titleIndex = (int)param;

            DataTable.DataRecord dataRecord = DataCenter.mPlayerTitle.GetRecord(titleIndex);
            if (dataRecord == null)
            {
                LOG.logError("PlayerTitle DataRecord is null >>> " +titleIndex);
                return;
            }
            string atlasName = (string)dataRecord["ATLAS"];
            string spriteName =(string)dataRecord["SPRITE_NAME"];
            SetUISprite("title_icon", atlasName, spriteName, false);
            // Resizes the sprite to the native size of the sprite just set, so icons of different
            // sizes are not stretched.
            GetComponent<UISprite>("title_icon").MakePixelPerfect();

            SetText("way_describle", (string)dataRecord["DESCRIBE"]);
        }
    }


}
