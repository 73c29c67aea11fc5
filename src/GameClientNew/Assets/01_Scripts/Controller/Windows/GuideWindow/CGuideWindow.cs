/*
 * Guide overlay windows that point at one trigger button in another window. While an overlay is
 * open, Update moves its "location" marker onto the button and closes the overlay once something
 * outside it covers the button. A click on the overlay closes it and raycasts again. A hit on the
 * trigger button forwards the click and advances the main guide; anything else reopens the
 * overlay. The eight subclasses differ only in the event name they bind to OnClickGuide, and
 * Guide.OpenGuide picks one per corner and layout. Button_click_guide is a separate event that
 * hides a mask and forwards a click to whatever is under the mouse.
 */
using UnityEngine;
using Logic;

class Button_click_guide : CEvent
{
    public Button_click_guide()
    {

    }

    /// <summary>
    /// The TestPanelMask object is hidden before the raycast, so the mask is out of the way and the
    /// click goes to the object beneath it.
    /// </summary>
    public override bool _DoEvent()
    {
        GameObject maskobj = GameObject.Find("TestPanelMask");
        maskobj.SetActiveBetter(false);

        if ( UICamera.Raycast(Input.mousePosition))
        {
            UICamera.Notify(UICamera.hoveredObject, "OnClick", null);
        }
        
        return true;
    }
}

public class tGuideWindow : tWindow
{
    public GameObject mTriggerButton;
    public int mUpdateCount;
    public GameObject mLocationObj;

    /// <summary>
    /// Close runs first so this overlay no longer sits over the real window when the raycast is
    /// made. A hit on the trigger button forwards the click and finishes the step. Any other hit,
    /// or no hit, reopens the overlay with mbNowOpen set true again, so the guide stays on the same
    /// step.
    /// </summary>
    public void OnClickGuide(object p)
    {
        Close();
        
        if (UICamera.Raycast(Input.mousePosition))
        {
            if (UICamera.hoveredObject == mTriggerButton)
            {
                Guide.msMainGuide.mbNowOpen = false;
                UICamera.Notify(UICamera.hoveredObject, "OnClick", null);
                Guide.msMainGuide.OnFinishCurrentGuide();
            }
            else
            {
                Guide.msMainGuide.mbNowOpen = false;

                Open();
                Guide.msMainGuide.mbNowOpen = true;
            }
        }
        else
        {
            Guide.msMainGuide.mbNowOpen = false;
            
            Open();
            Guide.msMainGuide.mbNowOpen = true;
        }
    }
    
	/// <summary>
	/// Resets the frame counter and hides the main window's friendship tip while a guide is
	/// showing; OnClose shows it again.
	/// </summary>
	public override void OnOpen()
    {
        base.OnOpen();

        mUpdateCount = 0;

        MainWindow win = UI.GetWindow("MainWindow") as MainWindow;
        if(null != win && win.IsOpen())
            win.GuideVisibleFalseFriendshipTip();
    }

    public override void OnClose()
    {
        base.OnClose();
        // Clearing mbNowOpen lets Guide.UpdateCheck go back to checking for the next step.
        Guide.msMainGuide.mbNowOpen = false;

        MainWindow win = UI.GetWindow("MainWindow") as MainWindow;
        if (null != win && win.IsOpen())
            win.GuideVisibleTrueFriendshipTip();
    }

    /// <summary>
    /// Returns false when the window is closed or the trigger is found covered, and true otherwise.
    /// </summary>
    public override bool Update(float secondTime)
    {
        if (false == IsOpen())
            return false;

        if (mTriggerButton != null)
        {
            Vector3 pos = Vector3.zero;

            //引导窗口， 资源里特殊指向的层级，用来控制复杂的情景指引，可不设。
            if ( mLocationObj != null )
            {
                // An explicit location object takes precedence over the button's collider. With
                // neither a location nor any collider, the marker goes to the world origin.
                pos = mLocationObj.transform.position;
            }
            else
            {
                // A 2D collider is checked before a 3D one.
                UnityEngine.Collider2D col2d = mTriggerButton.GetComponent<UnityEngine.Collider2D>();
                if ( col2d )
                {
                    pos = col2d.bounds.center;
                }
                else
                {
                    UnityEngine.Collider col = mTriggerButton.GetComponent<UnityEngine.Collider>();
                    if ( col != null )
                        pos = col.bounds.center;
                }
            }

            //箭头的朝向锚点， 为锚点朝向，为了点击的优先级最高，保证失去可点击状态时箭头隐藏，优先点击该朝向的窗口。
            GameObject arrow = GameCommon.FindObject(mGameObjUI, "location");
            // The marker and the raycast below use this same point.
            arrow.transform.position = pos;

            // The point is turned into screen space with the main guide's UI camera. If the top
            // hit there is not an active object of this overlay, found by the same name, the
            // trigger counts as covered. The overlay then closes and clears mbNowOpen so the guide
            // can check again. A raycast that hits nothing leaves the overlay open.
            if ( UICamera.Raycast(Guide.msMainGuide.GetUICamera().WorldToScreenPoint(pos)))
            {
                GameObject hoveredObj = GameCommon.FindObject(mGameObjUI, UICamera.hoveredObject.name);
                if (hoveredObj == null || !hoveredObj.activeSelf || hoveredObj != UICamera.hoveredObject)
                {
                    Close();
                    Guide.msMainGuide.mbNowOpen = false;
                    return false;
                }
            }
        }

        return true;
    }
}

/// <summary>
/// Each subclass registers its own button event, so the shared OnClickGuide handler serves the
/// overlay prefab for that corner.
/// </summary>
public class GuideWindowRDown : tGuideWindow
{
	public override void Init()
	{
		EventCenter.StaticRegister("Button_click_guide_rdown", new WindowEventFactory(this, "OnClickGuide"));
	}
}

public class GuideWindowRTop : tGuideWindow
{
	public override void Init()
	{
		EventCenter.StaticRegister("Button_click_guide_rtop", new WindowEventFactory(this, "OnClickGuide"));
	}
}

public class GuideWindowLDown : tGuideWindow
{
	public override void Init()
	{
		EventCenter.StaticRegister("Button_click_guide_ldown", new WindowEventFactory(this, "OnClickGuide"));
	}
}

public class GuideWindowLTop : tGuideWindow
{
	public override void Init()
	{
		EventCenter.StaticRegister("Button_click_guide_ltop", new WindowEventFactory(this, "OnClickGuide"));
	}
}
public class GuideWindowRDown2 : tGuideWindow
{
    public override void Init()
    {
        EventCenter.StaticRegister("Button_click_guide_rdown2", new WindowEventFactory(this, "OnClickGuide"));
    }
}

public class GuideWindowRTop2 : tGuideWindow
{
    public override void Init()
    {
        EventCenter.StaticRegister("Button_click_guide_rtop2", new WindowEventFactory(this, "OnClickGuide"));
    }
}

public class GuideWindowLDown2 : tGuideWindow
{
    public override void Init()
    {
        EventCenter.StaticRegister("Button_click_guide_ldown2", new WindowEventFactory(this, "OnClickGuide"));
    }
}

public class GuideWindowLTop2 : tGuideWindow
{
    public override void Init()
    {
        EventCenter.StaticRegister("Button_click_guide_ltop2", new WindowEventFactory(this, "OnClickGuide"));
    }
}
