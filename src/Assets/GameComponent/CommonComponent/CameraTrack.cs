/*
 * Makes the camera follow one ActiveObject. Each frame it aims ahead of the object by mOffsetX in
 * the direction the object faces, clamps that aim to min/max, and eases toward it.
 * AttachToCharater sets the tracked object directly. Two coroutines set it after a delay by
 * searching ObjectManager's map, and AttachToCharater stops any pending search so a late search
 * cannot overwrite its choice. InitMoveObj finds the scene's sky and far-background objects.
 * LateUpdate shifts them by a fraction of each camera step for parallax, and InitMoveObjPos puts
 * them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraTrack : MonoBehaviour {

    /// <summary>
    /// Assigned in Start, so it is null until this component has started.
    /// </summary>
    public static CameraTrack Self = null;
    public Vector3 offset;
    public Vector3 min;
    public Vector3 max;
    public float smoothing = 5f;
    public int mOffsetX = 200;
    public ActiveObject mTraceActObj;
	void Start () 
    {
        Self = this;
	}

    public void AttachToCharater()
    {
        // Stopping pending delayed searches keeps one that completes later from replacing the
        // character as the target.
        if (mRandomPlayerView != null)
        {
            StopCoroutine(mRandomPlayerView);
            mRandomPlayerView = null;
        }
        if (mElseView != null)
        {
            StopCoroutine(mElseView);
            mElseView = null;
        }

        mTraceActObj = Character.Self;
    }

    private IEnumerator AttachToRandomPlayerViewDelay(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);
        // Picks the first living character or role in the map's iteration order.
        foreach (BaseObject obj in ObjectManager.Self.mObjectMap.Values)
        {
            if(obj != null)
            {
                if(obj.GetObjectType() == OBJECT_TYPE.eCHARACTER || obj.GetObjectType() == OBJECT_TYPE.eROLE)
                {
                    if(!obj.IsDead())
                    {
                        // A failed cast leaves mTraceActObj null for one frame while the scan
                        // continues.
                        mTraceActObj = obj as ActiveObject;
                        if (mTraceActObj != null)
                            break;
                        yield return null;
                    }
                }
            }
        }
      
    }
    
    /// <summary>
    /// Holds only the most recently started search, which AttachToCharater cancels.
    /// </summary>
    private Coroutine mRandomPlayerView;
    public void AttachToRandomPlayerView(float timeDelay)
    {
        mRandomPlayerView = StartCoroutine(AttachToRandomPlayerViewDelay(timeDelay));
    }


    private IEnumerator AttachToElseViewDelay(float timeDelay, int id)
    {
        yield return new WaitForSeconds(timeDelay);
        foreach (BaseObject obj in ObjectManager.Self.mObjectMap.Values)
        {
            if (obj != null)
            {
                // Matches on mID, so only a living object with exactly that ID becomes the target.
                // If none matches, the target is left as it was.
                if(obj.mID == id && !obj.IsDead())
                {
                    mTraceActObj = obj as ActiveObject;
                    if (mTraceActObj != null)
                        break;
                    yield return null;
                }
            }
        }
    }

    private Coroutine mElseView;
    // 绑定到其他玩家视角
    public void AttachToElseView(float timeDelay, int id)
    {
        mElseView = StartCoroutine(AttachToElseViewDelay(timeDelay, id));
    }
    void LateUpdate()
    {
        if (mTraceActObj == null || mTraceActObj.mMainObject == null)
            return;

        // Example: a target at x=1000 facing right, with offset.x 0 and mOffsetX 200, gives 1200,
        // which is then clamped to [min.x, max.x]. z is not clamped here and is forced to 0 below.
        Vector3 targetCamPos = mTraceActObj.mMainObject.transform.position + offset;
        if (mTraceActObj.GetDirection().x > 0)
            targetCamPos.x += mOffsetX;
        else
            targetCamPos.x -= mOffsetX;
        targetCamPos.x = Mathf.Clamp(targetCamPos.x, min.x, max.x);
        targetCamPos.y = Mathf.Clamp(targetCamPos.y, min.y, max.y);
        
        // Within one unit on both axes the camera stays still, which avoids endless tiny steps.
        // Lerp covers smoothing*deltaTime of the gap per frame, e.g. 5*0.02 = 0.1 of it.
        if (Mathf.Abs(transform.position.x - targetCamPos.x) > 1 || Mathf.Abs(transform.position.y - targetCamPos.y) > 1)
        {
            Vector3 pos = Vector3.Lerp(transform.position, targetCamPos, smoothing * Time.deltaTime);
            pos.z = 0;
            // The parallax layers are moved before transform.position changes, because
            // SetDynamicPosition measures the step from the current camera position.
            if (GameScene.Self != null)
            {                
                if (GameScene.Self is TownScene)
                {
                    SetDynamicPosition(pos, mSkyObj, 0.75f);
                    SetDynamicPosition(pos, mFarBgObj, 0.75f);
    
                    // 新手技能窗口如果打开, 则UI跟随镜头移动
                    if (RoleSkillWindow.Self.IsOpen())
                    {
                        // Returning here also skips this frame's camera move, not only the UI
                        // update.
                        if (RoleSkillWindow.Self.mUIRole == null)
                            return;
                        RoleSkillWindow.Self.mUIRole.SetPosition(RoleSkillWindow.Self.mUIRole.mMainObject.transform.position);
                    }
                }
                else
                {
                    // Outside towns the sky moves by the whole camera step and so stays fixed on
                    // screen, while the far background moves half as much.
                    SetDynamicPosition(pos, mSkyObj, 1.0f);
                    SetDynamicPosition(pos, mFarBgObj, 0.5f);
                }
            }
            transform.position = pos;
        }
    }

    private GameObject mSkyObj;
    private Vector3 mMoveObjInitPos1;
    private GameObject mFarBgObj;
    private Vector3 mMoveObjInitPos2;
    // 设置随镜头移动的场景
    private void SetDynamicPosition(Vector3 pos, GameObject obj, float rate)
    {
        if (obj != null)
        {
            // Only x is shifted. For example, a camera step of 40 with rate 0.75 moves the layer
            // by 30.
            float distance = (pos.x - transform.position.x) * rate;
            Vector3 objPos = obj.transform.position;
            objPos.x += distance;
            obj.transform.position = objPos;
        }
    }

    /// <summary>
    /// 摇杆初始化镜头
    /// </summary>
    public void InitCameraPostition()
    {
        // Snaps at once, with no easing and no one-unit threshold. Unlike LateUpdate it also
        // clamps z, and it does nothing while RoleSkillWindow is open.
        if (mTraceActObj == null || mTraceActObj.mMainObject == null)
            return;
        if ((UI.GetWindow("RoleSkillWindow")).IsOpen())
            return;

        Vector3 targetCamPos = mTraceActObj.mMainObject.transform.position + offset;
        if (mTraceActObj.GetDirection().x > 0)
            targetCamPos.x += mOffsetX;
        else
            targetCamPos.x -= mOffsetX;
        targetCamPos.x = Mathf.Clamp(targetCamPos.x, min.x, max.x);
        targetCamPos.y = Mathf.Clamp(targetCamPos.y, min.y, max.y);
        targetCamPos.z = Mathf.Clamp(targetCamPos.z, min.z, max.z);
        transform.position = targetCamPos;
    }

    #region=========动态相机动画物件==========
    public void InitMoveObj(GameObject sceneObj)
    {
        // Clearing first keeps layers from a previous scene when the new scene lacks either child.
        ReleaseMoveObj();
        mSkyObj = GameCommon.FindObject(sceneObj, "sky");
        mFarBgObj = GameCommon.FindObject(sceneObj, "far_background");
        if (mSkyObj != null)
        {
            // The starting positions are kept so InitMoveObjPos can undo the accumulated parallax
            // drift.
            mMoveObjInitPos1 = mSkyObj.transform.position;
        }
        if (mFarBgObj != null)
        {
            mMoveObjInitPos2 = mFarBgObj.transform.position;
        }
    }

    public void InitMoveObjPos()
    {
        if (mSkyObj != null)
            mSkyObj.transform.position = mMoveObjInitPos1;
        if (mFarBgObj != null)
            mFarBgObj.transform.position = mMoveObjInitPos2;
    }

    private void ReleaseMoveObj()
    {
        mSkyObj = null;
        mFarBgObj = null;
    }
    #endregion
}
