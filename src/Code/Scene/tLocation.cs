/*
 * Turns an offset into a world point relative to an owner object. The offset's x is mirrored when
 * the chosen direction points left, and the result is then added to the owner point picked by
 * mType.
 */
using UnityEngine;

/// <summary>
/// 相对对象的位置: 按类型取对象的某个点, 再加上偏移 mPosition (偏移的 x 随方向翻转)
/// </summary>
public class tLocation
{
    public ELocationType mType = ELocationType.POSITION;
    public Vector3 mPosition = Vector3.zero;
    public EDirectionType mApplyDirection = EDirectionType.OWNER;
    public string mParam = string.Empty;

    public static tLocation Create(ELocationType type, Vector3 pos)
    {
        tLocation location = new tLocation();
        location.mType = type;
        location.mPosition = pos;
        return location;
    }

    public void SetApplyDirection(EDirectionType dirType)
    {
        mApplyDirection = dirType;
    }

    // 骨骼位置时为骨骼节点名
    public void SetParam(string param)
    {
        mParam = param;
    }

    public Vector3 Update(BaseObject owner, BaseObject target = null)
    {
        if (owner == null)
        {
            // Without an owner the raw offset is returned, never mirrored.
            return mPosition;
        }

        Vector3 offset = mPosition;
        bool bLeft = false;
        // OWNER follows the owner's facing, and OTHER mirrors when the target stands left of the
        // owner. Any other value, or OTHER with no target, keeps x. Example: offset (1, 2, 0) on
        // an owner facing x = -1 gives (-1, 2, 0).
        if (mApplyDirection == EDirectionType.OWNER)
        {
            bLeft = owner.GetDirection().x < 0;
        }
        else if (mApplyDirection == EDirectionType.OTHER && target != null)
        {
            bLeft = target.GetPosition().x < owner.GetPosition().x;
        }
        if (bLeft)
        {
            offset.x = -offset.x;
        }

        switch (mType)
        {
            case ELocationType.BONE:
                {
                    GameObject bone = string.IsNullOrEmpty(mParam) ? null : GameCommon.FindObject(owner.mMainObject, mParam);
                    if (bone != null)
                    {
                        return bone.transform.position + offset;
                    }
                    // A missing or empty bone name, or a bone that is not found, falls back to the
                    // top of the body.
                    return owner.GetBodyTopPos() + offset;
                }
            case ELocationType.OBJECT_POS:
                return owner.GetPosition() + offset;
            case ELocationType.OBJECT_BOX:
                return owner.GetBodyPos() + offset;
            case ELocationType.CENTER:
                return owner.GetBodyCenter() + offset;
            default:
                return mPosition;
        }
    }
}
