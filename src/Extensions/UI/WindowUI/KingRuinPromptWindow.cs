/*
 * Shows a prompt texture at full opacity and plays a scale animation on the window. After a
 * one-second timer the texture fades out over two seconds, and the window closes when the fade
 * ends; with no texture it closes at once.
 */
using UnityEngine;

public class KingRuinPromptWindow : tWindow
{
    public KingRuinPromptWindow()
    {
    }


    public override void OnOpen()
    {
        var texture = GetComponent<UITexture>("tween_sprite");

        if ( null == texture )
        {
            TweenWindowClose();

            return;
        }

        texture.alpha = 1;

        //播放弹框震动效果
        PlayTweenScaleAnim( mWinPrefabName,true,() => 
        {
            //1秒后淡出
            WaitTime(1f);
        });
    }

    public override void _OnTimeOver()
    {
        // Reached once the WaitTime(1f) timer set after the scale animation in OnOpen expires.
        TweenFadeIn();
    }

    //Tween渐入动画
    void TweenFadeIn()
    {
        var texture = GetComponent<UITexture>("tween_sprite");

        var tweenAlpha = texture.GetComponent<TweenAlpha>();
        // Any earlier TweenAlpha is destroyed so the new tween starts cleanly from alpha 1 toward
        // 0.
        if (null != tweenAlpha)
        {
            NGUITools.Destroy(tweenAlpha);
        }
        texture.alpha = 1;
        tweenAlpha = TweenAlpha.Begin(texture.gameObject, 2f, 0f);
        //添加完成回调事件
        tweenAlpha.AddOnFinished(new EventDelegate.Callback(TweenWindowClose));
        tweenAlpha.PlayForward();

        //注意窗口界面需要正常关闭
    }
}
