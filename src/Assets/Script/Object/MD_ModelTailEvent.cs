/*
 * Renders one fading afterimage ("tail") of a character. When the event starts, it creates a
 * GameObject under the scene node and copies the main object's transform, current mesh and
 * materials, switched to the Spine/Tail shader and tinted with c. Each update then lowers the
 * alpha until it reaches zero and finishes the event. ResetMesh can be called again to reuse a
 * tail at a new position: it destroys the old mesh and materials before replacing them. The static
 * settings are shared by all tails, and msRenderOlder is overwritten with the source renderer's
 * sorting order on each reset.
 */
using UnityEngine;
using Logic;


/// <summary>
/// 显示角色尾巴特效单个渲染Event
/// </summary>
public class MD_ModelTailEvent : CEvent
{   
    /// <summary>
    /// 尾巴最大显示个数
    /// </summary>
    public static int msTailMaxCount = 6;
    /// <summary>
    /// 每多少距离创建一个尾巴
    /// </summary>
    public static float msOnceLength = 60.0f;
    /// <summary>
    /// 渲染深度计算起始位尾巴片渲染深度
    /// </summary>
    public static int msRenderOlder = 0;
    /// <summary>
    /// Tint shared by all tails; its alpha of 0.3 is the starting alpha for id 0.
    /// </summary>
    public static Color c = new Color(0.6f, 0.73f, 0.96f,0.3f);    // 尾巴片渲染颜色(偏白蓝色)
    /// <summary>
    /// 主角对象
    /// </summary>
    public GameObject mMainObject;
    /// <summary>
    /// 尾巴对象
    /// </summary>
    public GameObject mTailObject;
    /// <summary>
    /// 当前尾巴序号ID
    /// </summary>
    public int mID;
    /// <summary>
    /// 位置
    /// </summary>
    public Vector3 mPos;

    //初始化
    public override bool _DoEvent()
    {
        // The name combines the main object's name and the tail id.
        var path = mMainObject.name + "_TAIL_" + mID.ToString();
        mTailObject = new GameObject(path);
        mTailObject.transform.parent = MainStart.msSceneNode.transform;

        //克隆粘贴主人的尾巴
        ResetMesh(mPos, mID);

        return true;
    }


    /// <summary>
    /// 重置尾巴位置和材质
    /// </summary>
    /// <param name="pos">位置</param>
    /// <param name="id">当前序号</param>
    public void ResetMesh( Vector3 pos, int id)
    {
        if (mTailObject == null)
        {
            var path = mMainObject.name + "_TAIL_" + mID.ToString();
            mTailObject = new GameObject(path);
            mTailObject.transform.parent = MainStart.msSceneNode.transform;
        }

        //设置尾巴位置和角度
        mTailObject.transform.position = pos;
        // Copies scale and local rotation so the afterimage keeps the character's size and facing.
        mTailObject.transform.localScale = mMainObject.transform.localScale;
        mTailObject.transform.localRotation = mMainObject.transform.localRotation;

        //查找主角的渲染器
        var renderer = GameCommon.GetComponentTryChild<MeshRenderer>(mMainObject, true);
        if (renderer)
        {
            // Stored in the shared static, so the last tail reset wins.
            msRenderOlder = renderer.sortingOrder;
            var meshFilter = renderer.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                //粘贴到尾巴上
                MeshFilter mf = null;
                try
                {
                    mf = mTailObject.GetComponent<MeshFilter>();
                }
                catch { }
                if (mf == null)
                {
                    mf = mTailObject.AddComponent<MeshFilter>();
                }
                // Destroys the previous mesh copy first, so repeated resets do not pile up meshes.
                if (mf.sharedMesh != null)
                {
                    GameObject.Destroy(mf.sharedMesh);
                }
                // Instantiating the source mesh freezes the character's current pose into the
                // tail.
                mf.mesh = GameObject.Instantiate(meshFilter.mesh);

                //重建渲染
                MeshRenderer mr = null;
                try
                {
                    mr = mTailObject.GetComponent<MeshRenderer>();
                }
                catch { }
                if (mr == null)
                {
                    mr = mTailObject.AddComponent<MeshRenderer>();
                }
                DestroyMaterials(mr);
                // Single tinted material; it is replaced below whenever the source renderer has
                // materials.
                mr.material = new Material(renderer.material);
                mr.material.shader = Shader.Find("Spine/Tail");
                mr.material.color = c;

                //粘贴角色的多贴图
                if (renderer.materials != null && renderer.materials.Length > 0)
                {
                    Material[] materials = new Material[renderer.materials.Length];
                    for (int i = 0; i < renderer.materials.Length; i++)
                    {
                        materials[i] = new Material(renderer.materials[i]);
                        materials[i].shader = Shader.Find("Spine/Tail");
                        //粘贴到尾巴上
                        materials[i].mainTexture = renderer.materials[i].mainTexture;
                        // Later tails start fainter. With c.a of 0.3 and msTailMaxCount of 6, the
                        // step is (0.3 - 0.01) / 6, about 0.048, so id 0 gets 0.3, id 2 about
                        // 0.203 and id 6 0.01.
                        materials[i].color = new Color(c.r, c.g, c.b, c.a - id * ((c.a - 0.01f) / msTailMaxCount));
                    }
                    DestroyMaterials(mr);
                    mr.materials = materials;
                }
            }
            // The update starts only when a source renderer was found; otherwise the tail never
            // fades.
            this.StartUpdate();
        }
    }

    public override bool Update(float secondTime)
    {
        if (mMainObject == null || mTailObject == null)
        {
            return false;
        }

        //逐渐减低透明度
        MeshRenderer r = mTailObject.GetComponent<MeshRenderer>();
        if (r.materials != null && r.materials.Length > 0)
        {
            for (int i = 0; i < r.materials.Length; ++i)
            {
                Material m = r.materials[i];
                if (m.color.a > 0)
                {
                    float a = m.color.a;
                    // Fades 0.6 alpha per second, so a tail starting at 0.3 reaches zero in 0.5
                    // seconds.
                    a -= secondTime * 0.6f;
                    if (a < 0)
                    {
                        a = 0;
                        // Finish is called when alpha clamps to zero; the update still returns
                        // true this frame.
                        Finish();
                    }
                    // RGB is reset to c on every frame, so only the alpha changes.
                    m.color = new Color(c.r, c.g, c.b, a);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 设置渲染层级
    /// </summary>
    /// <param name="older">深度</param>
    /// <param name="code">渲染层级复用值</param>
    public void SetRenderOlder(int older,int code)
    {
        if (mTailObject != null)
        {
            MeshRenderer r = mTailObject.GetComponent<MeshRenderer>();
            r.sortingOrder = older;
        }
    }

    /// <summary>
    /// Destroys every non-null shared material on the renderer; it is called before new materials
    /// are assigned.
    /// </summary>
    private static void DestroyMaterials(MeshRenderer mr)
    {
        var olds = mr.sharedMaterials;
        if (olds == null) return;
        for (int i = 0; i < olds.Length; i++)
        {
            if (olds[i] != null) GameObject.Destroy(olds[i]);
        }
    }

    /// <summary>
    /// When the event's time runs out, the tail finishes even if it has not fully faded.
    /// </summary>
    public override void _OnTimeOver()
    {
        Finish();
    }

    public override bool _OnFinish()
    {
        return true;
    }
}
