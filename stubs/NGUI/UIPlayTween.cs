// Stands in for NGUI's UIPlayTween: plays the tweens of its target when clicked.
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;

    void OnClick()
    {
        if (!enabled)
            return;
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        foreach (UITweener tw in go.GetComponents<UITweener>())
        {
            tw.ResetToBeginning();
            tw.PlayForward();
        }
    }
}
