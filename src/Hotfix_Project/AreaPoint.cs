using System;
using UnityEngine;

public class AreaPoint : MonoBehaviour
{
    // Index of current point in the stage talk.
    public int mStageTalkIndex;

    // AI to be activated when leaving this point.
    public string mAIName = string.Empty;
    public eGoDirection mNextGoDir = eGoDirection.eGoRight;
}
