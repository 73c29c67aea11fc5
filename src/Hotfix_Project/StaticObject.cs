/*
 * Object fixed on the map. Its position is kept as a grid POS and pushed to the base only when the
 * cell changes, and look direction and move end are ignored. It loads stand points around itself
 * from a model prefab and hands them out to objects that want to stand beside it: the least-used
 * points are considered first, then the one nearest the caller.
 */
using System.Collections.Generic;
using UnityEngine;

public class StaticObject : BaseObject
{
    /// <summary>
    /// Current grid cell; world placement is derived from it through POS.To3D.
    /// </summary>
    public POS mMapPos;
    public StandPoint[] mStandPointList;

    public StaticObject()
    {
    }

    public override POS GetMapPos()
    {
        return mMapPos;
    }

    public override float GetTopHeight()
    {
        return (float)GetConfig("TOP_HEIGHT", true);
    }

    public override int GetMaxHp()
    {
        return (int)mConfigRecord["BASE_HP"];
    }

    public override void OnInitModelObject()
    {
        base.OnInitModelObject();

        SetCastShadow(false);
        SetLayer(CommonParam.StaticLayer);

        ReadyStandPoint();
    }

    public override void SetPosition(UnityEngine.Vector3 pos)
    {
        POS newMapPos = new POS(pos);
        // POS inequality compares truncated cells, so moves within the same cell change nothing
        // and do not fire OnPositionChanged.
        if (mMapPos != newMapPos)
        {
            mMapPos = newMapPos;
            // The POS converts implicitly to a Vector3 at the cell centre, so the object snaps to
            // the middle of its cell.
            base.SetPosition(mMapPos);

            OnPositionChanged();
        }
    }

    public void SetPosition(POS mapPos)
    {
        if (mMapPos != mapPos)
        {
            mMapPos = mapPos;
            base.SetPosition(mMapPos);

            OnPositionChanged();
        }
    }

    public override void SetLookDirection(UnityEngine.Vector3 lookPos, bool AlwaySet = false)
    {

    }

    public override void OnMoveEnd()
    {

    }

    public override bool ChangeData(NiceData objectData)
    {
        Data xData = objectData.get("POSX");
        Data zData = objectData.get("POSZ");
        // Position changes only when both POSX and POSZ are present; the method returns true
        // either way.
        if (!xData.Empty() && !zData.Empty())
        {
            SetPosition(new POS((float)xData, (float)zData));
        }
        return true;
    }

    public override void _UpdateHpBarPos()
    {
        if (mShowHpBar == null || mMainObject == null)
        {
            return;
        }
        Vector3 pos = mMainObject.transform.position;
        // The HP bar sits TOP_HEIGHT above the model's world position.
        mShowHpBar.SetPos(new Vector3(pos.x, pos.y + GetTopHeight(), pos.z));
    }

    public void ReadyStandPoint()
    {
        // Stand points stay null without a config record, with an empty POINT path, or when the
        // prefab fails to load.
        if (mConfigRecord == null)
        {
            return;
        }
        int modelId = (int)mConfigRecord["MODEL"];
        string findPath = (string)DataCenter.mModelTable.GetData(modelId, "POINT");
        if (findPath == string.Empty)
        {
            return;
        }
        GameObject pointRoot = Resources.Load<GameObject>(findPath);
        if (pointRoot == null)
        {
            return;
        }

        // One stand point per direct child of the prefab root.
        mStandPointList = new StandPoint[pointRoot.transform.childCount];
        int index = 0;
        foreach (Transform child in pointRoot.transform)
        {
            StandPoint newPoint = new StandPoint();
            mStandPointList[index++] = newPoint;
            // The offset is the child's local position scaled by the model's local scale, and is
            // later added to the object's position.
            newPoint.mPointPos = Vector3.Scale(child.localPosition, mMainObject.transform.localScale);
        }
    }

    public override bool UseStandPos(BaseObject useObject, Vector3 currentPos, out Vector3 standPos)
    {
        if (mStandPointList == null || mStandPointList.Length <= 0)
        {
            // Without stand points, callers get this object's own position and false.
            standPos = GetPosition();
            return false;
        }

        List<StandPoint> findPointList = new List<StandPoint>();
        int minCount = -1;
        // First pass keeps only the points with the lowest GetCount; counts 2, 1, 1 leave the last
        // two as candidates.
        foreach (StandPoint iter in mStandPointList)
        {
            int iterCount = iter.GetCount();
            if (minCount < 0 || iterCount < minCount)
            {
                findPointList.Clear();
                minCount = iterCount;
                findPointList.Add(iter);
            }
            else
            {
                if (iterCount == minCount)
                {
                    findPointList.Add(iter);
                }
            }
        }

        StandPoint findPoint = null;
        float minValue = -1.0f;
        // Second pass picks the candidate nearest to currentPos.
        foreach (StandPoint iter in findPointList)
        {
            float distance = Vector3.Distance(currentPos, GetPosition() + iter.mPointPos);
            if (minValue < 0 || distance < minValue)
            {
                minValue = distance;
                findPoint = iter;
            }
        }
        if (minValue > 0.0f)
        {
            standPos = findPoint.mPointPos + GetPosition();
            // On success, the chosen point records useObject in mObjList.
            findPoint.mObjList.Add(useObject);
            return true;
        }

        standPos = GetPosition();
        return false;
    }
}
