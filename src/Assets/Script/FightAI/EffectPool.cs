/*
 * Keeps one shared pool of effect models keyed by effect index: AllocObject reuses a freed model
 * or creates one under the effect main node, and FreeObject hides a model and pushes it back. A
 * list tracks the effects that are playing so they can all be finished at once. ClearAllEffect
 * finishes them and then destroys every pooled model.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 特效池: 结束的特效模型收起来, 同一特效再创建时取回; 记录正在播放的特效
/// 预读取 (mbPreload) 时创建的模型不显示
/// </summary>
public class EffectPool
{
    static public EffectPool Self = new EffectPool();

    public bool mbPreload = false;

    private Dictionary<int, Stack<GameObject>> mFreeObjects = new Dictionary<int, Stack<GameObject>>();
    private List<BaseEffect> mEffectList = new List<BaseEffect>();

    public GameObject AllocObject(int effectIndex, string model)
    {
        GameObject obj = null;
        Stack<GameObject> freeList;
        if (mFreeObjects.TryGetValue(effectIndex, out freeList))
        {
            // Pooled entries that were destroyed meanwhile compare equal to null in Unity and are
            // skipped until a live one is found.
            while (obj == null && freeList.Count > 0)
            {
                obj = freeList.Pop();
            }
        }
        if (obj == null)
        {
            obj = GameCommon.CreateObject(model, BaseEffect.mEffectMainNode);
            if (obj == null)
            {
                return null;
            }
        }
        // Reused and new models are hidden while preloading and visible otherwise.
        obj.SetActive(!mbPreload);
        return obj;
    }

    public void FreeObject(int effectIndex, GameObject obj)
    {
        obj.SetActive(false);
        Stack<GameObject> freeList;
        if (!mFreeObjects.TryGetValue(effectIndex, out freeList))
        {
            freeList = new Stack<GameObject>();
            mFreeObjects.Add(effectIndex, freeList);
        }
        freeList.Push(obj);
    }

    public void Append(BaseEffect effect)
    {
        mEffectList.Add(effect);
    }

    public void Remove(BaseEffect effect)
    {
        mEffectList.Remove(effect);
    }

    /// <summary>
    /// 结束全部正在播放的特效, 模型回到池中
    /// </summary>
    public void FinishAll()
    {
        // Iterates over a copy so the list can change while effects finish; the list is cleared
        // afterwards in any case.
        foreach (BaseEffect effect in mEffectList.ToArray())
        {
            effect.Finish();
        }
        mEffectList.Clear();
    }

    /// <summary>
    /// 结束全部特效并销毁池中的模型
    /// </summary>
    public void ClearAllEffect()
    {
        FinishAll();
        foreach (Stack<GameObject> freeList in mFreeObjects.Values)
        {
            foreach (GameObject obj in freeList)
            {
                if (obj != null)
                {
                    GameObject.Destroy(obj);
                }
            }
        }
        mFreeObjects.Clear();
    }
}
