/*
 * Holds inspector-set values for a guide flag; it has no behaviour of its own.
 */
using UnityEngine;

public class GuideFlagEditConfig : MonoBehaviour 
{
    public bool mNeedLockArea = false;
    public int mResetPosX;
    public int mResetPosY;
    public int mAwakeNextGuide = 0;
    public bool mAwakeOnStart = false;
    public int mCheckGuideId = 0;
    public int mDeferredTime = 0;
}
