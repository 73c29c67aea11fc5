/*
 * Handles presses on the background mask, only in the town scene: it turns the mouse position into
 * a world point, passes a press-down only to active objects whose 2D box collider contains that
 * point, passes a release to every active object, and on press-down also hands the point to the
 * town scene's hang-up effect.
 */
using UnityEngine; 
using System;
using Logic;

public class BackMaskButton : UIButtonEvent
{
    public BackMaskButton()
    { }

    override public void OnPressed(bool bPress)
    {
        mPlaySound = false;
        if((GameScene.Self is TownScene) == false)
        { return; }
        
        Vector3 clickPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // z is zeroed before the bounds test, because ScreenToWorldPoint keeps a depth taken from
        // the camera.
        clickPoint.z = 0f;

        //通知 所有npc, player 鼠标点击
        ObjectManager mgr = ObjectManager.Self;

        foreach (BaseObject obj in mgr.mObjectMap.Values)
        {
            ActiveObject actObj = obj as ActiveObject;
            if (actObj == null)
            { continue; }
            // Objects with no main object, or on the UI layer, never receive the press or release.
            if (actObj.mMainObject == null || actObj.mMainObject.layer == CommonParam.UILayer)
            { continue; }
            if(bPress)
            {
                BoxCollider2D boxCollider2d = GameCommon.GetComponentTryChild<BoxCollider2D>(actObj.mMainObject, false);
                if (boxCollider2d != null)
                { 
                    if(boxCollider2d.bounds.Contains(clickPoint))
                    { actObj.OnPress(bPress); } 
                }
            }
            else
            { actObj.OnPress(bPress); }
        }

		
		if(bPress && ( GameScene.Self is TownScene))
		{
			TownScene townScene = GameScene.Self as TownScene;
			townScene.OnClickHangUpEffect( clickPoint );
		}
    }
}
