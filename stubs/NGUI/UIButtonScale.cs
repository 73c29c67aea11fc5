// Stands in for NGUI's UIButtonScale: scales the button up while it is pressed.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
    private readonly Vector3 mPressed = new Vector3(1.05f, 1.05f, 1.05f);
    private const float mDuration = 0.2f;
    private Vector3 mScale;
    private bool mStarted;

    void OnPress(bool isPressed)
    {
        OnPressFeedBack(isPressed);
    }

    public void OnPressFeedBack(bool isPressed)
    {
        if (!enabled)
            return;
        if (!mStarted)
        {
            mStarted = true;
            mScale = transform.localScale;
        }
        TweenScale.Begin(gameObject, mDuration, isPressed ? Vector3.Scale(mScale, mPressed) : mScale);
    }
}
