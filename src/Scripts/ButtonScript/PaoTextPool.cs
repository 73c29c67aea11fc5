/*
 * Pools floating-text effects in a static grid of lists indexed by PAOTEXT_TYPE and PAOTEXT_HINT.
 * OnCreateText registers a new effect under its pair; FindFinishText hands back a finished one for
 * reuse, or an active one once the list is long enough; FinishAll calls Finish on each live
 * effect. Both lookups drop entries whose effect or text object has been destroyed.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 飘字对象池
/// </summary>
public class PaoTextPool
{
    /// <summary>
    /// Lists are created lazily; enum values must stay below 7 and 38 or indexing throws
    /// IndexOutOfRangeException.
    /// </summary>
    private static List<UI_PaoPaoText>[,] msPool = new List<UI_PaoPaoText>[7, 38];

    public static void OnCreateText(UI_PaoPaoText txtEffect, PAOTEXT_TYPE textType, PAOTEXT_HINT hint)
    {
        List<UI_PaoPaoText> lst = msPool[(int)textType, (int)hint];
        if (lst == null)
        {
            lst = new List<UI_PaoPaoText>();
            msPool[(int)textType, (int)hint] = lst;
        }

        lst.Add(txtEffect);
    }

    //查找完成的飘字Effect，不存在返回NULL
    public static UI_PaoPaoText FindFinishText(PAOTEXT_TYPE textType, PAOTEXT_HINT hint)
    {
        List<UI_PaoPaoText> lst = msPool[(int)textType, (int)hint];
        if (lst != null)
        {
            // The index advances only when an entry is kept, since RemoveAt shifts the next entry
            // into slot i.
            for (int i = 0; i < lst.Count; )
            {
                UI_PaoPaoText txtEffect = lst[i];
                if (txtEffect == null ||
                    txtEffect.mTextObject == null)
                {
                    lst.RemoveAt(i);
                    continue;
                }

                if (txtEffect.GetFinished())
                {
                    return txtEffect;
                }
                i++;
            }

            // No finished entry: a non-heal list with 5 or more live entries returns the
            // still-running fifth one (lst[4]) for reuse instead of growing; heals allow up to 20.
            if (hint != PAOTEXT_HINT.PAOTEXT_HINT_HUIFU       //治疗
                && lst.Count >= 5)
            {
                return lst[4];//返回1个创建后的飘字
            }

            if (hint == PAOTEXT_HINT.PAOTEXT_HINT_HUIFU
                && lst.Count >= 20)
            {
                return lst[19];//返回1个创建后的飘字
            }
        }

        // Null tells the caller to create a new effect and register it with OnCreateText.
        return null;//null表示没有完成的飘字
    }


    //与池中的每个飘字类都调用Finish()方法
    public static void FinishAll()
    {
        List<UI_PaoPaoText> lst;
        List<UI_PaoPaoText>[,] pool = msPool;
        int rows = pool.GetLength(0);
        int cols = pool.GetLength(1);
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                lst = pool[i, j];
                if (lst != null)
                {
                    // Same in-place removal as FindFinishText, so destroyed entries are also
                    // purged here.
                    for (int k = 0; k < lst.Count; )
                    {
                        UI_PaoPaoText txtEffect = lst[k];
                        if (txtEffect == null ||
                            txtEffect.mTextObject == null)
                        {
                            lst.RemoveAt(k);
                            continue;
                        }

                        txtEffect.Finish();
                        k++;
                    }
                }
            }
        }
    }
}
