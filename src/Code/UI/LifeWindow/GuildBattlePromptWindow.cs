/*
 * Shows the info prompt and fades it out. The prompt stays fully visible for 2 seconds, then fades
 * over 3 seconds, and is deactivated when the fade finishes.
 */
using UnityEngine;
public class GuildBattlePromptWindow : tWindow 
{
    public GuildBattlePromptWindow() {}
    #region 初始化
    public override void Open(object param)
    {
        base.Open( param );
        TweenWindowOpen("black_background");
        GameObject prompt_info = GetSub("info");
        if (prompt_info == null) {
            return;
        }
        GameObjectExt.SetActiveBetter(prompt_info, true);
        TweenAlpha tween = prompt_info.GetComponent<TweenAlpha>();
        // Without a TweenAlpha, the UIWidget is taken from the object or its parents, its alpha is
        // reset to 1 and a new fade to 0 is created. An existing tween is reset to its start
        // instead.
        if (tween == null) {
            UIWidget panel = prompt_info.GetComponent<UIWidget>();
            if (panel == null) {
                panel = NGUITools.FindInParents<UIWidget>(prompt_info);
                prompt_info = panel.transform.gameObject;
            }
            panel.alpha = 1f;
            tween = TweenAlpha.Begin(prompt_info, 3f, 0f);
            tween.delay = 2f;
        } else {
            tween.duration = 3f;
            tween.delay = 2f;
            tween.ResetToBeginning();
        }
        tween.AddOnFinished(new EventDelegate(delegate() {
            GameObjectExt.SetActiveBetter(prompt_info, false);
        }));
        tween.PlayForward();
    }
    #endregion
}
