/*
 * Shows the boss-appearance window, closes it after the BossAppearEffectTime config seconds, then
 * destroys its UI and fires the close callback once.
 */
using UnityEngine;
using System.Collections;

public class BossAppearWindow : tWindow
{
    public override void OnOpen()
    {
        // Clearing earlier timers keeps a reopened window from being closed early.
        tWindowExtend.StopAllCoroutine(this);
        tWindowExtend.StartCoroutine(this, CloseWindow());
    }

    IEnumerator CloseWindow()
    {
        float temp = (float)DataCenter.mGlobalConfig.GetData("BossAppearEffectTime", "VALUE");
        yield return new WaitForSeconds(temp);
        Close();
    }

    public override void OnClose()
    {
        UnityEngine.Object.Destroy(mGameObjUI);

        if (mClickCloseCallBack != null)
        {
            mClickCloseCallBack();
            mClickCloseCallBack = null;
        }
    }
}
