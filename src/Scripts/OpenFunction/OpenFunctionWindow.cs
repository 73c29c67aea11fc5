/*
 * Plays a two-stage unlock animation for one function button. Start copies the button's sprite
 * onto an icon at the world origin and waits one second. The first timeout tweens the icon to the
 * button's position over 1.5 seconds. The second timeout closes the window, reveals the real
 * button and reruns OpenFunction.CheckOpen for the next queued unlock.
 */
using System.Diagnostics;

using Process = System.Diagnostics.Process;

using UnityEngine;
using LuaInterface;
using Logic;
using DataTable;

public class OpenFunctionWindow : tWindow 
{
	
	public GameObject mButton;
    private tWindow mBtnWindow = null;
	public UISprite mButtonSprite;
	private bool mbOpen = false;

	public OpenFunctionWindow() {}

	public void Start(GameObject buttonObj, tWindow btnWindow)
	{
		mbOpen = false;
		mButton = buttonObj;
        mBtnWindow = btnWindow;

		GameObject icon = this.GetSub("button_icon");
		
		//Button obj is other GameObject, need set 0,0
		icon.transform.position = Vector3.zero;
		UISprite sprite = icon.GetComponent<UISprite>();
		sprite.atlas = mButtonSprite.atlas;
		sprite.spriteName = mButtonSprite.spriteName;
		sprite.MakePixelPerfect();

		this.WaitTime(1f);
	}

	public void _Start()
	{
		GameObject icon = this.GetSub("button_icon");
		if (mButtonSprite != null && icon != null)
		{
			//Button obj is other GameObject, need set 0,0
			icon.transform.position = Vector3.zero;

			TweenPosition tScale = TweenPosition.Begin( icon, 1.5f, mButtonSprite.transform.position, true);
			mbOpen = true;
			this.WaitTime(1.5f);
		}
	}

	public override void _OnTimeOver()
	{
		// mbOpen separates the two timeouts; false means the icon has not yet moved.
		if (!mbOpen)
		{
			mbOpen = true;
			_Start();
		}
		else
		{
			Close();
            if (mBtnWindow != null)
            {
                mBtnWindow.OpenFuncVisibleButton(mButton, true);
            }
		    OpenFunction.CheckOpen();
		}
	}
}
