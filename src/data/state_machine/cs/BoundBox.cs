using UnityEngine;

/// <summary>
/// 技能的矩形打击范围 (场景平面上, mX 为横向, mZ 为纵向)
/// </summary>
public class BoundBox
{
    public POS mMin;
    public POS mMax;

    public POS GetCenter()
    {
        return new POS((mMin.mX + mMax.mX) * 0.5f, (mMin.mZ + mMax.mZ) * 0.5f);
    }

    public bool InBox(POS pos)
    {
        return pos.mX >= mMin.mX && pos.mX <= mMax.mX
            && pos.mZ >= mMin.mZ && pos.mZ <= mMax.mZ;
    }

    /// <summary>
    /// 把位置移到范围里 (击中特效不出打击范围)
    /// </summary>
    public void ModifyInPosition(ref Vector3 pos)
    {
        pos.x = Mathf.Clamp(pos.x, mMin.mX, mMax.mX);
        pos.y = Mathf.Clamp(pos.y, mMin.mZ, mMax.mZ);
    }
}
