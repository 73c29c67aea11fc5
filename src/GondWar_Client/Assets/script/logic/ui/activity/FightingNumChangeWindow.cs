/// <summary>
/// Plays a short fight-power change effect. The number label counts from the character's current
/// fight power to the int passed to Open while it fades in and rises; then the whole widget fades
/// out and the window closes itself. Tween components are added on the first open, and later opens
/// reset and replay the existing ones.
/// </summary>
public class FightingNumChangeWindow : tWindow
{
    public FightingNumChangeWindow()
    {
    }

    public override void Open(object param)
    {
        // A parameter of any other type ends Open before the window is opened.
        if (param.GetType() != typeof(int))
        {
            return;
        }

        base.Open(param);
        int fromF = Character.Self.mAttributeData.mFightPower;
        int toF = (int)param;

        float minDuration = 0.5f;
        float maxDuration = 0.8f;
        float tempDuration = 20;
        // Duration is the gain divided by 20, clamped to 0.5–0.8 s. A change from 1000 to 1012
        // gives 0.6 s, a gain of 100 gives 0.8 s, and any drop gives 0.5 s.
        float duration = (toF - fromF) / tempDuration;
        duration = UnityEngine.Mathf.Max(duration, minDuration);
        duration = UnityEngine.Mathf.Min(duration, maxDuration);

        UnityEngine.GameObject fightingBox = GetSub("widget");
        if (fightingBox == null)
        {
            return;
        }

        // Restores full opacity, since the fade-out below leaves the box transparent.
        fightingBox.GetComponent<UIWidget>().alpha = 1;

        ChangeNumber(mGameObjUI, "num", fromF, toF, duration);

        UILabel label = GetComponent<UILabel>("num");
        label.alpha = 0;
        label.transform.localPosition = UnityEngine.Vector3.zero;
        var tweenAlpha = label.GetComponent<TweenAlpha>();
        if(tweenAlpha == null)
        {
            tweenAlpha = label.gameObject.AddComponent<TweenAlpha>();
            tweenAlpha.from = 0;
            tweenAlpha.to = 1;
            tweenAlpha.duration = duration;
            tweenAlpha.PlayForward();
        }
        else
        {
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
        }
        
        // The label rises 100 units from the centre while the number counts.
        var tweenPosition = label.GetComponent<TweenPosition>();
        if (tweenPosition == null)
        {
            tweenPosition = label.gameObject.AddComponent<TweenPosition>();
            tweenPosition.from = UnityEngine.Vector3.zero;
            tweenPosition.to = new UnityEngine.Vector3(0, 100, 0);
            tweenPosition.duration = duration;
            tweenPosition.PlayForward();
        }
        else
        {
            tweenPosition.ResetToBeginning();
            tweenPosition.PlayForward();
        }

        var tweenAlpha1 = fightingBox.GetComponent<TweenAlpha>();
        if(tweenAlpha1 == null)
        {
            tweenAlpha1 = fightingBox.AddComponent<TweenAlpha>();
            tweenAlpha1.from = 1;
            tweenAlpha1.to = 0;
            // The box stays visible for one second after the count ends, then fades over one
            // second, and the finished callback closes the window.
            tweenAlpha1.delay = duration + 1f;
            tweenAlpha1.duration = 1f;
			tweenAlpha1.AddOnFinished(() => { Close(); });
            tweenAlpha1.PlayForward();
        }
        else
        {
            tweenAlpha1.ResetToBeginning();
            tweenAlpha1.PlayForward();
        }
    }
}
