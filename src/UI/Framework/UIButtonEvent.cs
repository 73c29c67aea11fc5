/*
 * Click handler that plays the shared click sound, stores the button object in its data and starts
 * an event named after the object, handing that data to it.
 */
using UnityEngine;
using Logic;

// 按钮: 点击时开始名为 Button_<物体名> 的事件, 事件的数据是按钮的数据 (其中 BUTTON 是按钮物体)
public class UIButtonEvent : MonoBehaviour
{
    public NiceData mData = new NiceData();
    public bool mPlaySound = true;

    public virtual void OnClick()
    {
        if (!enabled)
        {
            return;
        }
        if (mPlaySound && tWindow.mClickBtnSound != null)
        {
            tWindow.mClickBtnSound.Play();
        }
        // This is reset after every click, so setting it to false silences only the next click.
        mPlaySound = true;

        mData.set("BUTTON", gameObject);
        tEvent evt = EventCenter.Start("Button_" + gameObject.name);
        // When no event comes back for this name, the click does nothing more.
        if (evt == null)
        {
            return;
        }
        evt.setData(mData);
        evt.DoEvent();
    }

    void OnPress(bool isPressed)
    {
        if (enabled)
        {
            OnPressed(isPressed);
        }
    }

    public virtual void OnPressed(bool bPress)
    {
    }
}
