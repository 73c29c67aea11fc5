/*
 * Announces the chosen music: on open it shows the name and description, switches the background
 * music and runs a fade or a 2-second wait. When the timer ends, _OnTimeOver closes the window and
 * OnClose marks it finished.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
public class MusicNotifyWindow : tWindow
{
    private int mNowStatus;
    public string mMusicName;
    public string mMusicDesc;
    public int mBgMusicResourceName;

    public override void OnOpen()
    {
        base.OnOpen();
        SetFinished(false);
        SetText("name", this.mMusicName);
        SetText("des", this.mMusicDesc);
        this.PlayBgSound();
        FadeInOut component = mGameObjUI.GetComponent<FadeInOut>();
        if (component != null)
        {
            component.StartFadeInOut(1f, 1f, true, 0f, null, null);
        }
        else
        {
            WaitTime(2f);
        }
    }

    private void PlayBgSound()
    {
        // A negative resource id stops the current background music instead of playing one.
        if (this.mBgMusicResourceName < 0)
        {
            Sound.StopBgSound();
        }
        else
        {
            Sound.PlayBackGroundMusic(this.mBgMusicResourceName, true);
        }
    }

    public override void _OnTimeOver()
    {
        base._OnTimeOver();
        this.Close();
    }

    public override void OnClose()
    {
        base.OnClose();
        Finish();
    }
}
