/*
 * Spawns one monster at this marker's position when the scene starts, then destroys the marker so
 * it spawns only once. IDs come from a static counter that every BirthPoint shares. It starts at
 * 1000 and rises by one per spawn, so markers in one scene get distinct IDs. Of the inspector
 * fields, only mConfigIndex is read here, and the object is always created as eMONSTER.
 */
using UnityEngine;

public class BirthPoint : MonoBehaviour 
{
    static int msBeginID = 1000;
    public OBJECT_TYPE Type = OBJECT_TYPE.eMONSTER;
    public int mConfigIndex = 1001;
    public int mRefreshCount = 0;
    public int mRefreshTime = 8;
    public int mLevel = 0;
    public eCAMP mCamp = eCAMP.eUnSetCamp;
    public bool mbIsRight = true;
    public int mSubMonsterNum = 0;
    public int mSubMonsterIndex = -1;
    public int mTag = 0;
    public int mAreaID = 0;
    public int mStartTalk = 0;
    public int mOnDeadTalk = 0;
    public int mTalkByHp = 0;
    public int mTalkHpRate = 0;
    public float mAssaultPosX = 0.0f;
    public string mAssaultAnim = string.Empty;
    public int mAssaultPath = 0;
    public float mAssaultPosX2 = 0.0f;
    public string mAssaultAnim2 = string.Empty;
    public int mAssaultPath2 = 0;

    void Start()
    {
        // The post-increment gives the first spawn 1000 and the next 1001. The counter is static,
        // so it is not reset between spawns.
        BaseObject obj = ObjectManager.Self.CreateObject(OBJECT_TYPE.eMONSTER, msBeginID++);
        obj.Init(mConfigIndex, 1);
        obj.InitPosition(transform.position);
        obj.SetVisible(true);
        obj.Start();
        Destroy(gameObject);
    }
}
