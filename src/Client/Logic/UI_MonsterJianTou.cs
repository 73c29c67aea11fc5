/*
 * Shows an arrow pointing toward a target object that has left the screen. When the event runs, it
 * clones the battle window's "jian_tou" element. Each update then hides the clone while the target
 * sits inside the camera's visible area minus a margin. Otherwise it turns the clone along the
 * direction from the target toward the main camera, flattened to the screen plane, and places it
 * where that direction meets a box sized from the "jian_tou_bound" element. Finishing the event
 * destroys the clone.
 */
using UnityEngine;

class UI_MonsterJianTou : Logic.CEvent
{
    /// <summary>
    /// Margin pulled in from every side of the camera corners, in the same units as those corners;
    /// the target must be this far inside to count as on screen.
    /// </summary>
    static float sOff = 60f;
    public BaseObject mTarget = null;
    GameObject boundFlag;
    GameObject mJianTou;
    Bounds mBounds;
    Ray mRay = new Ray();
    public override bool _DoEvent()
    {
        if (mTarget == null)
        {
            return true;
        }

        // The ray always starts at zero, and the box built in Update is centred on zero, so the
        // hit distance measures straight out from the centre.
        mRay.origin = Vector3.zero;
        tWindow ui = UI.GetWindow("BattleWindow");
        GameObject jt = ui.GetSub("jian_tou");
        if (jt == null)
        {
            LOG.logError("Jian tou no exist in BattleWindow");
            return true;
        }
        // The clone takes the template's parent so it shares its layout; the scale is reset
        // because assigning transform.parent keeps the world scale rather than the local one.
        mJianTou = GameObject.Instantiate(jt) as GameObject;
        GameObjectExt.SetActiveBetter(mJianTou, true);
        mJianTou.transform.parent = jt.transform.parent;
        mJianTou.transform.localScale = Vector3.one;

        boundFlag = ui.GetSub("jian_tou_bound");

        StartUpdate();
        return true;
    }

    
    public override bool Update(float secondTime)
    {
        // Without the bound element the clone is never shown, hidden or moved after creation.
        if (boundFlag != null && mJianTou != null)
        {
            Vector3 selfPos = mTarget.GetPosition();

            // NGUI returns the corners as bottom-left, top-left, top-right, bottom-right, so index
            // 0 is the minimum and index 2 the maximum.
            Vector3[] corners = NGUITools.GetWorldCorners(UnityEngine.Camera.main);
            Vector3 min = corners[0];
            min.x += sOff;
            min.y += sOff;
            Vector3 max = corners[2];
            max.x -= sOff;
            max.y -= sOff;


            // The lower edges count as inside and the upper edges do not.
            if (selfPos.x >= min.x && selfPos.x < max.x &&
                selfPos.y >= min.y && selfPos.y < max.y)
            {
                if (mJianTou.activeSelf)
                {
                    mJianTou.SetActive(false);
                }

                return true;
            }
            else
            {
                if (!mJianTou.activeSelf)
                {
                    mJianTou.SetActive(true);
                }
            }


            Vector3 dir = UnityEngine.Camera.main.transform.position;
            dir -= selfPos;
            dir.z = 0f;
            dir.Normalize();

            mRay.direction = dir;
            
            Quaternion q = new Quaternion();
            q.SetFromToRotation(Vector3.down, dir);
            mJianTou.transform.rotation = q;

            // The bound element's position is used as a half-size, with signs dropped so the box
            // is symmetric: a position of (-300, 200) gives a box from (-300, -200) to (300, 200).
            Vector3 p = boundFlag.transform.position;
            p.z = 0f;
            p.x = Mathf.Abs(p.x);
            p.y = Mathf.Abs(p.y);
            mBounds.min = -p;
            mBounds.max = p;

            float t = 0f;
            if (mBounds.IntersectRay(mRay, out t))
            {
                // The arrow is placed at 90% of the hit distance so it sits just inside the box
                // edge.
                mJianTou.transform.position = mRay.direction * t * 0.9f;
            }

        }
        return true;
    }

    public override bool _OnFinish()
    {
        if (mJianTou != null)
        {
            // Only the clone is destroyed; the template in BattleWindow is left alone.
            GameObject.Destroy(mJianTou);
        }
        return true;
    }
}
