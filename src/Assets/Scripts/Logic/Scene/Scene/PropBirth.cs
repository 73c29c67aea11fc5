/*
 * Holds per-instance fields set in the scene and destroys its own GameObject on Start, so none
 * survives into play.
 */
using UnityEngine;
using LuaInterface;


public class PropBirth : MonoBehaviour
{
    public int mConfigIndex = 1001;
    public int mTag = 0;
    public bool mbIsRight = true;

    static int msBeginID = 2000;
    public int mAreaID = 0;
    public bool mRandPosition = false;

    void Start()
    {
        Destroy(gameObject);
    }
}
